/*
 * Turns one recovered chat session into a chat-list entry and stores its messages. The constructor
 * runs AnalyzeDataToModel, which sets the display name, the preview text and time of the newest
 * message, and the group flag. It then builds one platform-specific message model per message,
 * oldest first, and passes them to InsertMsgToDB in batches of 500 plus a final remainder; a stop
 * flag on the shared DataSelectVM cuts this short. FormatSystemMsg and GetNameOrId turn group
 * events and account ids into readable, localized text. The avatar is handled apart: while a file
 * is assigned to Info, a finished download of that file copies its image into HeadImage.
 */
using AppService.Component;
using AppService.VVM;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using UltData.Enum;
using UltData.Helper;
using UltData.Model;
using UltDataLibs.DataAnalysis;
using System.Text;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using UltData.ViewModels.RecoverFromDevice;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace UltData.ViewModels.Manager.WeChat
{
    public class ChatVM : ViewModelBase
    {
        private readonly object _collectionLock = new object();

        /// <summary>
        /// Backing field for Info. Whichever file it holds is the only one whose PropertyChanged is
        /// handled by FileInfo_PropertyChanged.
        /// </summary>
        private InsFileInfo _info;

        private ObservableCollection<MsgModel> _messages;

        /// <summary>
        /// Optional id-to-name map that GetNameOrId checks first. While it is null, every id goes
        /// through the fallback, which keeps only the text before '@'.
        /// </summary>
        private Dictionary<string, string> dicId2Name;

        /// <summary>
        /// Starts as Valid, so a new chat entry is in that selection state until SelectedType is
        /// set.
        /// </summary>
        private DataSelectedType _selectedType = DataSelectedType.Valid;

        /// <summary>
        /// The SocialAppType code of each IMType, in the enum's order: WhatsApp, WeChat, Line,
        /// Viber, KakaoTalk, Kik, Instagram.
        /// </summary>
        private static readonly int[] _socialAppTypes = { 3, 1, 2, 4, 6, 7, 5 };

        /// <summary>
        /// Detaches the handler from the last assigned file when this object is finalized, so that
        /// file no longer refers back to it.
        /// </summary>
        ~ChatVM()
        {
            if (_info != null)
            {
                _info.PropertyChanged -= FileInfo_PropertyChanged;
            }
        }

        public ChatVM()
        {
        }

        /// <summary>
        /// The order of these steps matters. ImType must be set before AnalyzeDataToModel because
        /// it supplies the app code for messages without a valid one. ChatId must be set first as
        /// well, because every message model copies it into MsgKey. The checked-state entries are
        /// added only after analysis has finished.
        /// </summary>
        public ChatVM(StructWechatSession data, IMType type)
        {
            ImType = type;
            // The "N" format gives 32 hex digits with no hyphens. The same value is written to
            // each stored message's MsgKey, which ties those rows to this chat.
            ChatId = Guid.NewGuid().ToString("N");
            Data = data;
            AnalyzeDataToModel(data);
            // One unticked state per message, indexed by its unique id, as a cached scan loads them.
            data.messages.ForEach(m => Common.IMMessageCheckedStateDic[type].Add(false));
        }

        public IMType ImType { get; set; }

        private string _headImage { get; set; }

        /// <summary>
        /// Raises a change only when the new path differs from the stored one, so repeated download
        /// events with the same image do not refresh the view.
        /// </summary>
        public string HeadImage
        {
            get { return _headImage; }
            set
            {
                if (_headImage == value)
                {
                    return;
                }

                _headImage = value;
                RaisePropertyChanged("HeadImage");
            }
        }

        public InsFileInfo Info
        {
            get { return _info; }
            // Unsubscribes from the old file before switching, so a file that is no longer shown
            // cannot overwrite HeadImage. Assigning the same instance again does nothing and
            // raises no event.
            set
            {
                if (_info == value)
                {
                    return;
                }

                if (_info != null)
                {
                    _info.PropertyChanged -= FileInfo_PropertyChanged;
                }

                _info = value;
                if (_info != null)
                {
                    _info.PropertyChanged += FileInfo_PropertyChanged;
                }
                RaisePropertyChanged("Info");
            }
        }

        public string ChatId { get; set; }

        public StructWechatSession Data { get; set; }

        /// <summary>
        /// Raises a change on every assignment, including when the same collection is assigned
        /// again.
        /// </summary>
        public ObservableCollection<MsgModel> Messages
        {
            get { return _messages; }
            set
            {
                _messages = value;

                RaisePropertyChanged("Messages");
            }
        }


        public bool IsGroup { get; set; }

        public bool IsDeleted
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public DateTime LastMsgTime
        {
            get;
            set;
        }

        public string LastMsgContent
        {
            get;
            set;
        }

        public DataSelectedType SelectedType
        {
            get { return _selectedType; }
            // Raises a change on every set, even when the value stays the same.
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }

        public string SortStr
        {
            get;
            set;
        }

        /// <summary>
        /// Reacts only to Status or VideoImage changes. FileExpired passes the outer check but
        /// leaves HeadImage unchanged; only DownloadSuccess copies the file's image into HeadImage.
        /// </summary>
        private void FileInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var fileInfo = sender as InsFileInfo;
            if (fileInfo != null)
            {
                if (object.Equals("Status", e.PropertyName) || object.Equals("VideoImage", e.PropertyName))
                {
                    if (object.Equals(DownloadFileStatus.DownloadSuccess, fileInfo.Status) ||
                        object.Equals(DownloadFileStatus.FileExpired, fileInfo.Status))
                    {
                        //更新图片
                        if (object.Equals(DownloadFileStatus.DownloadSuccess, fileInfo.Status))
                        {
                            HeadImage = fileInfo.GetImage;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="data"></param>
        private void AnalyzeDataToModel(StructWechatSession data)
        {
            // Work buffer of built models. InsertMsgToDB empties it after each write, so it holds
            // at most one batch at a time.
            List<MsgModel> msgs = new List<MsgModel>();

            //群名称为空时，显示成员名称
            if (string.IsNullOrEmpty(data.name))
            {
                //群名称
                StringBuilder strDisPlayName = new StringBuilder();
                // Builds the name from the members, using a name if present and the id otherwise.
                // A member with neither is skipped without adding a separator. For example,
                // members ("Ann", no id), (no name, "x@y") and (neither) give "Ann;x@y;", which
                // becomes "Ann;x@y" after the trim below.
                foreach (StructSessionMember member in data.members)
                {
                    if (!string.IsNullOrEmpty(member.strName))
                    {
                        strDisPlayName.Append(member.strName);
                    }
                    else if (!string.IsNullOrEmpty(member.strId))
                    {
                        strDisPlayName.Append(member.strId);
                    }
                    else
                    {
                        continue;
                    }
                    strDisPlayName.Append(";");
                }

                // Removes the trailing separator. If no member had a name or id, the result is
                // empty and the localized "unknown" text is used.
                DisplayName = strDisPlayName.ToString().TrimEnd(';');
                if (string.IsNullOrEmpty(DisplayName))
                {
                    DisplayName = Components.LanSer.GetString("ListView_CallHistory_Unknown");
                }
            }
            else
            {
                // Removes line feeds, tabs and carriage returns, so a stored name with line breaks
                // still shows on one line.
                DisplayName = data.name.Replace("\n", "").Replace("\t", "").Replace("\r", "").Replace("\r\n", "");
            }

            // With no messages, only DisplayName is set. LastMsgTime keeps its default, IsGroup
            // stays false, LastMsgContent stays null, and nothing is written to the database.
            if (data.messages.Count == 0)
            {
                return;
            }

            // Date pattern yyyy-MM-dd and time pattern HH:mm:ss, passed as the format provider
            // when parsing each message's data_time.
            DateTimeFormatInfo format = new DateTimeFormatInfo();
            format.ShortDatePattern = "yyyy-MM-dd";
            format.LongTimePattern = "HH:mm:ss";

            foreach (StructWechatMessage sw in data.messages)
            {
                try
                {
                    // Checking pass. Any data_time that fails to parse is overwritten with the
                    // minimum date, so the ordering below can parse every value and those messages
                    // sort first.
                    Convert.ToDateTime(sw.data_time, format);
                }
                catch (Exception)
                {
                    sw.data_time = "0001-01-01 00:00:00";
                }
            }

            // A deferred query. Each Last() call below and the foreach loop each run the sort
            // again. OrderBy is stable, so messages with the same time keep their original order.
            IOrderedEnumerable<StructWechatMessage> wsmL2 = from x in data.messages
                                                            orderby Convert.ToDateTime(x.data_time, DateTimeFormatInfo.InvariantInfo)
                                                            select x;

            // Takes the newest message's time. Messages reset to the minimum date sort first, so
            // they only become the newest when every message failed to parse.
            LastMsgTime = DateTime.Parse(wsmL2.Last().data_time, DateTimeFormatInfo.InvariantInfo);
            // Only the exact string "1" marks a group; any other value, including null, means a
            // one-to-one chat.
            IsGroup = (data.is_group == "1");

            StructWechatMessage last = wsmL2.Last();
            // The preview comes from the newest message. Its media_type is mapped as "1" photo,
            // "2" audio, "3" video, "4" document, anything else Others. That result is used only
            // when the type is File.
            MsgType mType = MessageHelper.GetMessageType(last.content_type);
            AttachmentsType aType = AttachmentsType.Others;
            switch (last.media_type)
            {
                case "1":
                    aType = AttachmentsType.Photos;
                    break;

                case "2":
                    aType = AttachmentsType.Audios;
                    break;

                case "3":
                    aType = AttachmentsType.Videos;
                    break;

                case "4":
                    aType = AttachmentsType.Documents;
                    break;

                case "-1":
                    aType = AttachmentsType.Others;
                    break;

                default:
                    aType = AttachmentsType.Others;
                    break;
            }

            // System and group events show the sentence from FormatSystemMsg, or the raw text when
            // that comes back empty. Text also goes this way, and because FormatSystemMsg has no
            // Text case it returns "", so a text preview is last.text itself.
            switch (mType)
            {
                case MsgType.Text:
                case MsgType.System_Message:
                case MsgType.Group_ChangeGroupName:
                case MsgType.Group_Add:
                case MsgType.Group_OneToOneAdd:
                case MsgType.Group_Left:
                case MsgType.Group_CreateGroupNotice:
                case MsgType.Group_CreateGroup:
                case MsgType.Group_SelfAdd:
                case MsgType.Group_ChangeDescription:
                case MsgType.Group_ChangeProfile:
                case MsgType.Group_RemoveMember:
                    var sysmsg = FormatSystemMsg(last, data.MyOwn);
                    LastMsgContent = string.IsNullOrEmpty(sysmsg) ? last.text : sysmsg;
                    break;

                case MsgType.Video_Call:
                    LastMsgContent = Components.LanSer.GetString("ListView_Messages_VideoCall");
                    break;

                case MsgType.Video:
                case MsgType.Instant_Video:
                case MsgType.Video_Text:
                    LastMsgContent = Components.LanSer.GetString("ListView_Messages_Video");
                    break;

                case MsgType.Image:
                case MsgType.Sticker:
                case MsgType.Image_Text:
                case MsgType.Emoji:
                    LastMsgContent = Components.LanSer.GetString("ListView_Messages_Image");
                    break;

                case MsgType.Audio:
                    LastMsgContent = Components.LanSer.GetString("ListView_Messages_Audio");
                    break;

                case MsgType.Audio_Call:
                    LastMsgContent = Components.LanSer.GetString("ListView_Messages_VoiceCall");
                    break;

                case MsgType.Contact_Card:
                    LastMsgContent = Components.LanSer.GetString("ListView_Messages_ContactCard");
                    break;

                // For File messages the label depends on the attachment kind. Documents, Others
                // and any other value all share the attachment label.
                case MsgType.File:
                    switch (aType)
                    {
                        case AttachmentsType.Photos:
                            LastMsgContent = Components.LanSer.GetString("ListView_Messages_Image");
                            break;
                        case AttachmentsType.Videos:
                            LastMsgContent = Components.LanSer.GetString("ListView_Messages_Video");
                            break;
                        case AttachmentsType.Audios:
                            LastMsgContent = Components.LanSer.GetString("ListView_Messages_Audio");
                            break;
                        case AttachmentsType.Documents:
                            LastMsgContent = Components.LanSer.GetString("ListView_Messages_Attachment");
                            break;
                        case AttachmentsType.Others:
                            LastMsgContent = Components.LanSer.GetString("ListView_Messages_Attachment");
                            break;
                        default:
                            LastMsgContent = Components.LanSer.GetString("ListView_Messages_Attachment");
                            break;
                    }
                    break;

                case MsgType.Red_Packet:
                    LastMsgContent = Components.LanSer.GetString("ListView_Messages_RedPacket");
                    break;

                case MsgType.Money_Transfer:
                    LastMsgContent = Components.LanSer.GetString("ListView_Messages_WeChatTransfer");
                    break;

                case MsgType.Location:
                    LastMsgContent = Components.LanSer.GetString("ListView_Safari_Location");
                    break;

                // News and link previews show the message title as it is, without a localized
                // label.
                case MsgType.SubscribeNews:
                    LastMsgContent = last.title;
                    break;

                case MsgType.Url:
                    LastMsgContent = last.title;
                    break;

                // Any type not listed above gets the generic attachment label.
                default:
                    LastMsgContent = Components.LanSer.GetString("ListView_Messages_Attachment");
                    break;
            }

            // Walks the messages oldest first, so each batch is built in time order.
            foreach (StructWechatMessage sw in wsmL2)
            {
                MsgModel message = null;
                // A code outside 1 to 7, such as the unset -1, is taken from the chat's own app,
                // so the message is still made and stored with the rest of its chat.
                if (sw.SocialAppType < 1 || sw.SocialAppType > 7)
                {
                    sw.SocialAppType = _socialAppTypes[(int)ImType];
                }
                // Codes 1 to 7 select the WeChat, Line, WhatsApp, Viber, Instagram, KakaoTalk and
                // Kik models. Each model's Data points at the same source object as sw.
                switch (sw.SocialAppType)
                {
                    case 1:
                        message = new WeChatMessageModel()
                        {
                            Data = sw,
                        };
                        break;

                    case 2:
                        message = new LineMessageModel()
                        {
                            Data = sw,
                        };
                        break;

                    case 3:
                        message = new WhatsAppMessageModel()
                        {
                            Data = sw,
                        };
                        break;

                    case 4:
                        message = new ViberMessageModel()
                        {
                            Data = sw,
                        };
                        break;

                    case 5:
                        message = new InstagramMessageModel()
                        {
                            Data = sw,
                        };
                        break;
                    case 6:
                        message = new KakaoTalkMessageModel()
                        {
                            Data = sw,
                        };
                        break;
                    case 7:
                        message = new KikMessageModel()
                        {
                            Data = sw,
                        };
                        break;
                    default: break;
                }
                message.UniqId = sw.UniqueMsgId;
                // The JSON snapshot is taken here, before the KakaoTalk extension check below. A
                // media_type rewritten there is therefore missing from DataStruct, but it is seen
                // through Data and used for AttachType.
                message.DataStruct = JsonConvert.SerializeObject(sw);
                // Ties the message to this chat through the id generated in the constructor.
                message.MsgKey = ChatId;
                message.ShowSendTime = true;
                // The type is derived from content_type here. System and group types are changed
                // to Notify in the switch below.
                message.MessageType = MessageHelper.GetMessageType(sw.content_type);
                // A KakaoTalk message with media_type "-1" and a media path gets a type guessed
                // from its extension: images "1", video "3", audio "2", listed documents "4". The
                // match is case-sensitive, so "c.mp4" becomes "3" (Videos), while "c.MP4" or an
                // unlisted extension keeps "-1" and ends up as Others.
                if (sw.media_type == "-1" && sw.SocialAppType == 6 && sw.media_path != null)
                {
                    var extensin = Path.GetExtension(sw.media_path);
                    switch (extensin)
                    {
                        case ".jpg":
                        case ".png":
                        case ".jpeg":
                        case ".avif":
                        case ".pjpeg":
                        case ".pjp":
                        case ".jfif":
                        case ".webp":
                        case ".svg":
                        case ".gif":
                        case ".svgz":
                        case ".bmp":
                        case ".tif":
                        case ".tiff":
                        case ".psd":
                        case ".xbm":
                        case ".jpg2":
                        case ".ico":
                        case ".thumb":
                        case ".jep":
                        case ".srw":
                        case ".dng":
                            sw.media_type = "1";
                            break;
                        case ".mp4":
                        case ".vob":
                        case ".swf":
                        case ".flv":
                        case ".mpeg":
                        case ".mpg":
                        case ".rmvb":
                        case ".mov":
                        case ".wmv":
                        case ".avi":
                        case ".rm":
                        case ".asf":
                        case ".webm":
                        case ".ts":
                        case ".mts":
                        case ".mpe":
                        case ".3gp":
                        case ".mkv":
                        case ".dat":
                        case ".qt":
                            sw.media_type = "3";
                            break;
                        case ".wav":
                        case ".mp3":
                        case ".wma":
                        case ".ogg":
                        case ".m4a":
                        case ".mp2":
                        case ".aac":
                        case ".aiff":
                        case ".ac3":
                        case ".aa3":
                        case ".ape":
                        case ".mpa":
                        case ".m4r":
                        case ".dts":
                        case ".dac":
                        case ".caf":
                        case ".flac":
                            sw.media_type = "2";
                            break;
                        case ".vcf":
                        case ".mobi":
                        case ".rtf":
                        case ".mdz":
                        case ".csv":
                            sw.media_type = "4";
                            break;

                    }
                }
                // Fills Content, Tag and TitleContent as the chosen type needs. Types not listed
                // leave them unset.
                switch (message.MessageType)
                {
                    case UltData.Enum.MsgType.System_Message:
                    case UltData.Enum.MsgType.Group_ChangeGroupName:
                    case UltData.Enum.MsgType.Group_Add:
                    case UltData.Enum.MsgType.Group_OneToOneAdd:
                    case UltData.Enum.MsgType.Group_Left:
                    case UltData.Enum.MsgType.Group_CreateGroupNotice:
                    case UltData.Enum.MsgType.Group_CreateGroup:
                    case UltData.Enum.MsgType.Group_SelfAdd:
                    case UltData.Enum.MsgType.Group_ChangeDescription:
                    case UltData.Enum.MsgType.Group_ChangeProfile:
                    case UltData.Enum.MsgType.Group_RemoveMember:
                        var sysmsg = FormatSystemMsg(sw, data.MyOwn);
                        // Group and system events are shown as Notify rows, with the same
                        // formatted sentence in both Content and Tag.
                        message.MessageType = UltData.Enum.MsgType.Notify;
                        message.Content = string.IsNullOrEmpty(sysmsg) ? sw.text : sysmsg;
                        message.Tag = message.Content;
                        break;

                    case UltData.Enum.MsgType.Image:
                    case UltData.Enum.MsgType.Instant_Video:
                    case UltData.Enum.MsgType.Sticker:
                    case UltData.Enum.MsgType.Image_Text:
                        // Uses the full backup file when it exists on disk and otherwise the
                        // thumbnail path, whether or not that file exists.
                        message.Content = File.Exists(sw.media_backup) ? sw.media_backup : sw.thumb_backup;
                        break;

                    case UltData.Enum.MsgType.Video:
                        // Video keeps the media path as Content and the thumbnail path in Tag, so
                        // both are stored.
                        message.Content = sw.media_backup;
                        message.Tag = sw.thumb_backup;
                        break;

                    case UltData.Enum.MsgType.Location:
                    case UltData.Enum.MsgType.Coupons_Card:
                        message.TitleContent = sw.sub_title;
                        message.Content = sw.title;
                        break;

                    case UltData.Enum.MsgType.Audio:
                    case UltData.Enum.MsgType.Audio_Call:
                    case UltData.Enum.MsgType.Video_Call:
                        // Audio and call rows carry the duration string as their content.
                        message.Content = sw.duration;
                        break;

                    case UltData.Enum.MsgType.File:
                        long size = 0;
                        // A size that is empty or not a whole number is shown as the formatted
                        // size of 0.
                        if (long.TryParse(sw.file_size,out size))
                        {
                            message.FileSize = FileSizeHelper.GetFileSize(size);
                        }
                        else
                        {
                            message.FileSize = FileSizeHelper.GetFileSize(0);
                        }

                        message.Content = sw.title;
                        break;

                    case UltData.Enum.MsgType.Emoji:
                        message.Content = sw.url;
                        break;

                    case UltData.Enum.MsgType.Contact_Card:
                        // A name containing the separator is split with empty pieces dropped. The
                        // second piece is the contact name and duration holds a count, and the
                        // shown count is one less. For example, "A_$!<Name-Separator>!$_B" with
                        // duration "3" shows B and 2. "_$!<Name-Separator>!$_B" splits to just
                        // ["B"], so the whole raw name is shown instead.
                        if (sw.contact_name.Contains("_$!<Name-Separator>!$_"))
                        {
                            var auF = sw.contact_name.Split(new string[] { "_$!<Name-Separator>!$_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (auF.Length > 1)
                            {
                                var pname = auF[1];
                                var number = sw.duration;
                                message.Content = string.Format(Components.LanSer.GetString("WhatsApp_Add_One_Contact"), pname, int.Parse(number) - 1);
                            }
                            else
                            {
                                message.Content = sw.contact_name;
                            }
                        }
                        else
                        {
                            message.Content = sw.contact_name;
                        }
                        // The alias becomes the title line for all contact cards, whichever branch
                        // above set the content.
                        message.TitleContent = sw.alias;
                        break;

                    case UltData.Enum.MsgType.SubscribeNews:
                        message.TitleContent = sw.sub_title;
                        message.Content = sw.title;
                        message.Tag = sw.text;
                        break;

                    case UltData.Enum.MsgType.Url:
                        // A link without a subtitle shows its URL as the title line. Tag always
                        // keeps the URL.
                        if (string.IsNullOrEmpty(sw.sub_title))
                        {
                            message.TitleContent = sw.url;
                        }
                        else
                        {
                            message.TitleContent = sw.sub_title;
                        }
                        message.Content = sw.title;
                        message.Tag = sw.url;
                        break;

                    case MsgType.Text:
                        message.Tag = sw.text;
                        // Tag keeps the full text. Content is a width-limited version from
                        // GetMaxWidthString, using the default face and foreground.
                        message.Content = sw.text.GetMaxWidthString(TextWidthExtension.DefaultFace, TextWidthExtension.DefaultForeground, 2890, 13d);
                        break;

                    case MsgType.Red_Packet:
                        message.Content = sw.title;
                        break;

                    case MsgType.Money_Transfer:
                        message.Content = sw.title;
                        break;
                    case MsgType.BuiltImage:
                        // This type shows a bundled picture from the application's base directory
                        // rather than data from the message.
                        message.Content = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource\\heart.png");
                        break;

                    default: break;
                }

                // Uses media_type after the KakaoTalk rewrite above, with the same code mapping as
                // the preview.
                switch (sw.media_type)
                {
                    case "1":
                        message.AttachType = AttachmentsType.Photos;
                        break;

                    case "2":
                        message.AttachType = AttachmentsType.Audios;
                        break;

                    case "3":
                        message.AttachType = AttachmentsType.Videos;
                        break;

                    case "4":
                        message.AttachType = AttachmentsType.Documents;
                        break;

                    case "-1":
                        message.AttachType = AttachmentsType.Others;
                        break;

                    default:
                        message.AttachType = AttachmentsType.Others;
                        break;
                }
                // A message counts as deleted only when its tag is exactly "deleted"; the
                // comparison is case-sensitive.
                message.IsDelete = sw.tag.Equals("deleted");

                try
                {
                    // Parsed with the same date pattern as the checking pass. On failure the time
                    // falls back to the minimum date and the bad value is logged.
                    message.SendTime = Convert.ToDateTime(sw.data_time, format);

                }
                catch (Exception)
                {
                    message.SendTime = Convert.ToDateTime("0001-01-01 00:00:00");
                    Logger.Info("解析时间出错，错误时间：" + sw.data_time);
                }
                message.SenderDisplayName = GetNameOrId(sw.name_id);
                // A message is the user's own unless is_from_other is exactly "1".
                message.IsMine = sw.is_from_other == "1" ? false : true;
                // The user's own messages count as sent when send_state is "0" or empty, and any
                // other value marks them failed. Received messages always count as successful.
                message.IsSendOrRecSuccess = message.IsMine ? (sw.send_state == "0" ? true : (string.IsNullOrEmpty(sw.send_state) ? true : false)) : true;

                msgs.Add(message);
                // At 500 models the batch is written and the list emptied. If the stop flag is
                // already set, the loop ends instead, and the pending batch is never written.
                if (msgs.Count >= 500)
                {
                    if (DataSelectVM.Instance.m_bStopped)
                    {
                        break;
                    }

                    InsertMsgToDB(msgs);
                }
               
            }

            // Writes the remainder. For example, 1,234 messages with no stop give writes of 500,
            // 500 and then 234 here. After a stop nothing further is written.
            if (!DataSelectVM.Instance.m_bStopped)
            {
                //clear msg
                InsertMsgToDB(msgs);
            }
        }

        /// <summary>
        /// The model type of the first element decides which table is written, and every element is
        /// cast to it. A batch must therefore hold a single model type, or Cast throws at the first
        /// mismatch. Each batch is sorted by SendTime before it is inserted.
        /// </summary>
        private void InsertMsgToDB(List<MsgModel> msgs)
        {
            if (msgs?.Count > 0)
            {
                if (msgs.First() as WeChatMessageModel != null)
                {
                    SqliteDBHelper.Instance.InsertAll<WeChatMessageModel>(msgs.OrderBy(x => x.SendTime).Cast<WeChatMessageModel>());
                }
                else if (msgs.First() as LineMessageModel != null)
                {
                    SqliteDBHelper.Instance.InsertAll<LineMessageModel>(msgs.OrderBy(x => x.SendTime).Cast<LineMessageModel>());
                }
                else if (msgs.First() as WhatsAppMessageModel != null)
                {
                    SqliteDBHelper.Instance.InsertAll<WhatsAppMessageModel>(msgs.OrderBy(x => x.SendTime).Cast<WhatsAppMessageModel>());
                }
                else if (msgs.First() as KakaoTalkMessageModel != null)
                {
                    SqliteDBHelper.Instance.InsertAll<KakaoTalkMessageModel>(msgs.OrderBy(x => x.SendTime).Cast<KakaoTalkMessageModel>());
                }
                else if (msgs.First() as ViberMessageModel != null)
                {
                    SqliteDBHelper.Instance.InsertAll<ViberMessageModel>(msgs.OrderBy(x => x.SendTime).Cast<ViberMessageModel>());
                }
                else if (msgs.First() as KikMessageModel != null)
                {
                    SqliteDBHelper.Instance.InsertAll<KikMessageModel>(msgs.OrderBy(x => x.SendTime).Cast<KikMessageModel>());
                }
                else if (msgs.First() as InstagramMessageModel != null)
                {
                    // Instagram batches get two extra steps. Image, video and sticker content is
                    // reset to the backup media path, and repeated send times are spread apart
                    // before the insert.
                    DateTime tempTime = new DateTime();
                    int millisecond = 10;
                    foreach (var item in msgs)
                    {
                        switch (item.MessageType)
                        {
                            case MsgType.Image:
                            case MsgType.Video:
                            case MsgType.Sticker:
                                item.Content = item.Data.media_backup;
                                break;
                        }

                        // Consecutive equal times get 10 ms, 20 ms and so on added. For times T,
                        // T, T, U: the first T resets the counter to 10, the second becomes
                        // T+10ms, the third T+20ms, and U resets the counter. tempTime starts at
                        // the default DateTime, so a first message at the minimum date is also
                        // moved by 10 ms.
                        if (tempTime == item.SendTime)
                        {
                            tempTime = item.SendTime;
                            item.SendTime = item.SendTime.AddMilliseconds(millisecond);
                            millisecond = millisecond + 10;
                        }
                        else
                        {
                            millisecond = 10;
                            tempTime = item.SendTime;
                        }
                    }
                    SqliteDBHelper.Instance.InsertAll<InstagramMessageModel>(msgs.OrderBy(x => x.SendTime).Cast<InstagramMessageModel>());
                }
                // Empties the caller's list and releases its buffer, so the same list can be
                // reused for the next batch. FlushMemory runs after each write.
                msgs.Clear();
                msgs.TrimExcess();
                Common.FlushMemory();
            }
        }

        /// <summary>
        /// Builds a localized sentence for one group or system event. Any other type returns an
        /// empty string, and callers then show the raw text. An empty name_id, or one equal to
        /// myOwn, is treated as the user.
        /// </summary>
        private string FormatSystemMsg(StructWechatMessage msg, string myOwn)
        {
            string str = string.Empty;
            MsgType sType = MessageHelper.GetMessageType(msg.content_type);
            switch (sType)
            {
                case MsgType.System_Message:
                    // Text that IsTextCorrupted flags is replaced by a generic system-message
                    // label; otherwise the raw text is kept.
                    str = FilePathHelper.IsTextCorrupted(msg.text) ? Components.LanSer.GetString("text1031_chatmsg_systemmsg") : msg.text;
                    break;
                case MsgType.Group_ChangeGroupName:
                    var groupName = msg.text;
                    if (string.IsNullOrEmpty(msg.name_id) || msg.name_id.Equals(myOwn))
                    {
                        str = string.Format(Components.LanSer.GetString("ListView_WhatsApp_YOU_CHANGE_SUBJECT"), groupName);
                    }
                    else
                    {
                        str = string.Format(Components.LanSer.GetString("ListView_WhatsApp_XX_CHANGE_SUBJECT"), GetNameOrId(msg.name_id), groupName);
                    }
                    break;

                case MsgType.Group_Add:
                    var addmemberName = msg.text;
                    var addId = msg.name_id;
                    // Four branches. Both fields empty gives a fixed sentence. Text empty or equal
                    // to myOwn gives a sentence with only the added id. Only the id empty gives a
                    // sentence with only the text's name. Otherwise both names are used.
                    if (string.IsNullOrEmpty(addmemberName) && string.IsNullOrEmpty(addId))
                    {
                        str = Components.LanSer.GetString("ListView_WhatsApp_YOU_Add");
                    }
                    else if (string.IsNullOrEmpty(addmemberName) || addmemberName.Equals(myOwn))
                    {
                        str = string.Format(Components.LanSer.GetString("WhatsApp_YouAdded"), GetNameOrId(addId));
                    }
                    else if (string.IsNullOrEmpty(addId))
                    {
                        str = string.Format(Components.LanSer.GetString("WhatsApp_Who_Add_You"), GetNameOrId(addmemberName));
                    }
                    else
                    {
                        str = string.Format(Components.LanSer.GetString("WhatsApp_Who_Add_One"), GetNameOrId(addmemberName), GetNameOrId(addId));
                    }

                    break;
                case MsgType.Group_Left:
                    str = string.Format(Components.LanSer.GetString("ListView_WhatsApp_XX_Left"), GetNameOrId(msg.name_id));
                    break;
                case MsgType.Group_CreateGroupNotice:
                    // No actor id means the user created the group; otherwise the actor's name is
                    // shown.
                    if (string.IsNullOrEmpty(msg.name_id))
                    {
                        str = Components.LanSer.GetString("ListView_WhatsApp_YOU_CREATE_GROUP");
                    }
                    else
                    {
                        str = string.Format(Components.LanSer.GetString("ListView_WhatsApp_XX_CREATE_LIST"), GetNameOrId(msg.name_id));
                    }
                    break;
                case MsgType.Group_CreateGroup:
                    var createGroupTitle = msg.text;
                    // Picks one of four sentences, depending on whether a title exists and whether
                    // another member, with a known name_id, did the creation.
                    if (string.IsNullOrEmpty(createGroupTitle))
                    {
                        if (msg.is_from_other == "1" && !string.IsNullOrEmpty(msg.name_id))
                        {
                            str = string.Format(Components.LanSer.GetString("ListView_WhatsApp_XX_Creat_THIS_Group"), GetNameOrId(msg.name_id));
                        }
                        else
                        {
                            str = Components.LanSer.GetString("ListView_WhatsApp_You_Creat_THIS_Group");
                        }
                    }
                    else
                    {
                        if (msg.is_from_other == "1" && !string.IsNullOrEmpty(msg.name_id))
                        {
                            str = string.Format(Components.LanSer.GetString("ListView_WhatsApp_XX_Creat_Group_XXX"), GetNameOrId(msg.name_id), createGroupTitle);
                        }
                        else
                        {
                            str = string.Format(Components.LanSer.GetString("ListView_WhatsApp_You_Creat_Group_XXX"), createGroupTitle);
                        }
                    }
                    break;
                case MsgType.Group_SelfAdd:
                    // Takes the adder from from_id rather than name_id.
                    str = string.Format(Components.LanSer.GetString("WhatsApp_Who_Add_You"), GetNameOrId(msg.from_id));
                    break;
                case MsgType.Group_ChangeDescription:
                    var modifyNameId = msg.name_id;
                    if (string.IsNullOrEmpty(modifyNameId) || modifyNameId.Equals(myOwn))
                    {
                        str = Components.LanSer.GetString("WhatsApp_You_Modify_Introduction");
                    }
                    else
                    {
                        str = string.Format(Components.LanSer.GetString("WhatsApp_Who_Modify_Introduction"), GetNameOrId(modifyNameId));
                    }
                    break;
                case MsgType.Group_ChangeProfile:
                    var changeProfileID = msg.name_id;
                    if (string.IsNullOrEmpty(changeProfileID) || changeProfileID.Equals(myOwn))
                    {
                        str = Components.LanSer.GetString("ListView_WhatsApp_YOU_CHANGE_ICON");
                    }
                    else
                    {
                        str = string.Format(Components.LanSer.GetString("ListView_WhatsApp_XX_CHANGE_ICON"), GetNameOrId(changeProfileID));
                    }
                    break;
                case MsgType.Group_RemoveMember:
                    var removeWho = msg.text;
                    var removeId = msg.name_id;
                    // An empty or own remover text gives the "you removed" sentence. Otherwise
                    // both remover and removed are named.
                    if (string.IsNullOrEmpty(removeWho) || removeWho.Equals(myOwn))
                    {
                        str = string.Format(Components.LanSer.GetString("WhatsApp_YouRemoved"), GetNameOrId(removeId));
                    }
                    else
                    {
                        str = string.Format(Components.LanSer.GetString("ListView_WhatsApp_XX_Remove_XXX"), GetNameOrId(removeWho), GetNameOrId(removeId));
                    }
                    break;
            }

            return str;
        }
        /// <summary>
        /// Returns the mapped name when the lookup has one. Otherwise it cuts the account at the
        /// first '@': "abc@xyz" gives "abc", an id with no '@' is returned unchanged, and one
        /// starting with '@' gives an empty string.
        /// </summary>
        private string GetNameOrId(string strAccount)
        {
            if (dicId2Name != null && dicId2Name.ContainsKey(strAccount))
            {
                return dicId2Name[strAccount];
            }
            else
            {
                var str = string.Empty;
                var index = strAccount.IndexOf("@");

                if (index == -1)
                {
                    str = strAccount;
                }
                else
                {
                    str = strAccount.Substring(0, index);
                }

                return str;
            }
        }
    }
}
