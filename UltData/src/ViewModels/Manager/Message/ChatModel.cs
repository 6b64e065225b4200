/*
 * Turns one parsed chat record into a bindable conversation: a deleted flag, a display name, the
 * last message time and preview, and a time-ordered list of MessageModel items for the chat view.
 * The constructor does all of this once through AnalyzeDataToModel; after that, only SelectedType
 * and LastMsgTime raise change notifications. Each message becomes one MessageModel per
 * attachment, plus one more for its text when it has any, and MessageTypeHelper picks each
 * attachment's kind from its numeric type. Dates are parsed with invariant rules, and unreadable
 * ones fall back to the minimum date instead of failing.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using AppService.Component;
using AppService.VVM;
using UltData.Helper;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Message
{
    public class ChatModel : ViewModelBase
    {
        #region fields

        private DateTime _lastMsgTime;

        /// <summary>
        /// Starts as UnSelect; each change is announced so bound selection controls refresh.
        /// </summary>
        private Enum.DataSelectedType _selectedType = Enum.DataSelectedType.UnSelect;

        #endregion

        public StructSMSData Data { get; set; }


        public ObservableCollection<MessageModel> Messages { get; set; }


        public Enum.DataSelectedType SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                this.RaisePropertyChanged("SelectedType");
            }
        }

        public bool IsDeleted { get; set; }

        public string DisplayName { get; set; }

        public DateTime LastMsgTime
        {
            get => _lastMsgTime;
            set
            {
                _lastMsgTime = value;
                this.RaisePropertyChanged("LastMsgTime");
            }
        }

        public string LastMsgContent { get; set; }

        public string SortStr { get; set; }

        public bool IsGroup { get; set; }

        public ChatModel(StructSMSData data)
        {
            Data = data;
            // The chat counts as deleted when the chat itself, any of its messages, or any
            // attachment of any message has is_deleted equal to 1.
            if (data.is_deleted == 1 || data.messages.Any(x => x.is_deleted == 1) ||
                data.messages.Any(x => x.medias.Any(y => y.is_deleted == 1)))
            {
                IsDeleted = true;
            }
            else
            {
                IsDeleted = false;
            }

            // "a" orders before "b", so an ascending sort on SortStr puts chats with deleted
            // content first.
            SortStr = IsDeleted ? "a" : "b";
            AnalyzeDataToModel(data);
            IsGroup = data.is_group == 1;
        }

        private void AnalyzeDataToModel(StructSMSData data)
        {
            var myPhoneNumber = string.Empty;
            // Clearing instead of replacing keeps the same collection object when Messages already
            // exists.
            if (Messages == null)
            {
                Messages = new ObservableCollection<MessageModel>();
            }
            else
            {
                Messages.Clear();
            }

            if (data.members.Count == 1)
            {
                // Only for a one-member chat: myPhoneNumber gets that member's first and last name
                // joined by a space and trimmed, so first "X" with an empty last gives "X". It
                // stays empty when both are empty.
                if (!string.IsNullOrEmpty(data.members[0].first) || !string.IsNullOrEmpty(data.members[0].last))
                {
                    var first = string.IsNullOrEmpty(data.members[0].first) ? "" : data.members[0].first;
                    var last = string.IsNullOrEmpty(data.members[0].last) ? "" : data.members[0].last;
                    myPhoneNumber = (first + " " + last).Trim();
                }
            }

            var tmpSb = new StringBuilder();
            // Without a room name, each member adds its trimmed full name, or its phone number
            // when the name is blank, followed by a comma; a member with neither adds nothing.
            // first + " " + last is never empty, so a member with no name parts is caught by the
            // whitespace test.
            if (string.IsNullOrEmpty(data.room_name))
            {
                foreach (var m in data.members)
                {
                    var first = m.first;
                    var last = m.last;
                    var name = first + " " + last;
                    var number = m.phone_number;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        name = name.Trim();
                        tmpSb.Append(name);
                        tmpSb.Append(",");
                    }
                    else if (!string.IsNullOrEmpty(number))
                    {
                        tmpSb.Append(number);
                        tmpSb.Append(",");
                    }
                }
            }

            // The trailing comma is removed, so a member "X Y" and a nameless member "123" give "X
            // Y,123".
            var displayName = string.IsNullOrEmpty(data.room_name)
                ? tmpSb.ToString().EndsWith(",") ? tmpSb.ToString().TrimEnd(',') : tmpSb.ToString()
                : data.room_name;
            // With more than one member, the room name or the joined list is used. With exactly
            // one, the name found above is used, else that member's phone number. With no members
            // the name is empty and the next check replaces it with the localized unknown label.
            DisplayName = data.members.Count > 1
                ? displayName
                : data.members.Count == 1
                    ? string.IsNullOrEmpty(myPhoneNumber) ? data.members[0].phone_number : myPhoneNumber
                    : "";

            if (string.IsNullOrEmpty(DisplayName))
            {
                DisplayName = Components.LanSer.GetString("ListView_CallHistory_Unknown");
            }

            try
            {
                // Uses the last message in stored order, not the latest by date. If messages is
                // empty or that date does not parse, the exception is swallowed and LastMsgTime
                // keeps its previous value.
                LastMsgTime = DateTime.Parse(data.messages.Last().send_date, DateTimeFormatInfo.InvariantInfo);
            }
            catch (Exception)
            {
            }

            foreach (var member in data.members)
            {
                // Both image paths are replaced by JudgeHeicAndConvert results only when both are
                // non-blank; a member missing either path keeps both as they are.
                if (member != null && !string.IsNullOrWhiteSpace(member.image_path) &&
                    !string.IsNullOrWhiteSpace(member.thumb_path))
                {
                    member.image_path = ImageHelper.JudgeHeicAndConvert(member.image_path);
                    member.thumb_path = ImageHelper.JudgeHeicAndConvert(member.thumb_path);
                }
            }

            // An unparseable send_date here sorts as the minimum DateTime, like the fallback used
            // for SendTime below.
            var lastModel = data.messages
                .OrderBy(x => ParseSendDate(x.send_date))
                .Last();
            // OrderBy is stable, so among messages with equal times the one stored last wins;
            // Last() needs at least one message. The preview comes from that message's last
            // attachment, or from its text when it has no attachments.
            var lastMedia = lastModel.medias.Count > 0 ? lastModel.medias.Last() : null;

            if (lastMedia != null)
            {
                // Codes 9 and 10 get call labels; -1, 4 and every unlisted code get the attachment
                // label.
                switch (lastMedia.mediaType)
                {
                    case -1:
                        LastMsgContent = Components.LanSer.GetString("ListView_Messages_Attachment");
                        break;
                    case 1:
                        LastMsgContent = Components.LanSer.GetString("ListView_Messages_Image");
                        break;
                    case 2:
                        LastMsgContent = Components.LanSer.GetString("ListView_Messages_Audio");
                        break;
                    case 3:
                        LastMsgContent = Components.LanSer.GetString("ListView_Messages_Video");
                        break;
                    case 4:
                        LastMsgContent = Components.LanSer.GetString("ListView_Messages_Attachment");
                        break;
                    case 7:
                        LastMsgContent = Components.LanSer.GetString("ListView_Safari_Location");
                        break;
                    case 8:
                        LastMsgContent = Components.LanSer.GetString("ListView_Messages_ContactCard");
                        break;
                    case 9:
                        LastMsgContent = Components.LanSer.GetString("ListView_Messages_VoiceCall");
                        break;
                    case 10:
                        LastMsgContent = Components.LanSer.GetString("ListView_Messages_VideoCall");
                        break;
                    default:
                        LastMsgContent = Components.LanSer.GetString("ListView_Messages_Attachment");
                        break;
                }
            }
            else
            {
                LastMsgContent = lastModel.text;
            }

            var orderedMessages = data.messages
                .OrderBy(x => ParseSendDate(x.send_date));
            // Items are added oldest first. The same parse is used as above, so messages with
            // unreadable dates come first.
            foreach (var item in orderedMessages)
            {
                // A message with attachments yields one item per attachment, then a separate text
                // item after them only when its text is non-empty.
                if (item.medias.Count > 0)
                {
                    foreach (var media in item.medias)
                    {
                        var mediaModel = new MessageModel(media);
                        mediaModel.SenderDisplayName = item.sender_name;
                        // The kind comes from the numeric type through MessageTypeHelper, where
                        // codes 9 and 10 map to Text.
                        mediaModel.MsgType = MessageTypeHelper.GetMessageType(media.mediaType);
                        switch (mediaModel.MsgType)
                        {
                            case Enum.MessageContentType.None:
                                mediaModel.Content = media.transfer_name;
                                // For None, a zero total_bytes means the size is measured from the
                                // backup file path; otherwise the stored byte count is formatted.
                                if (media.total_bytes == 0)
                                {
                                    mediaModel.Tag = FileSizeHelper.GetFileSize(media.media_backup_path);
                                }
                                else
                                {
                                    mediaModel.Tag = FileSizeHelper.GetFileSize((long)media.total_bytes);
                                }
                                break;
                            case Enum.MessageContentType.Audio:
                                mediaModel.Content = media.transfer_name;
                                mediaModel.Tag = FileSizeHelper.GetFileSize((long)media.total_bytes);
                                break;
                            // Image and Video items carry the backup file path as Content and set
                            // no Tag; None, Audio, Location, File and PersonCard items carry
                            // transfer_name and a size Tag.
                            case Enum.MessageContentType.Image:
                                mediaModel.Content = media.media_backup_path;
                                break;
                            case Enum.MessageContentType.Location:
                                mediaModel.Content = media.transfer_name;
                                mediaModel.Tag = FileSizeHelper.GetFileSize((long)media.total_bytes);
                                break;
                            case Enum.MessageContentType.File:
                                mediaModel.Content = media.transfer_name;
                                mediaModel.Tag = FileSizeHelper.GetFileSize(media.media_backup_path);
                                break;
                            case Enum.MessageContentType.PersonCard:
                                mediaModel.Content = media.transfer_name;
                                mediaModel.Tag = FileSizeHelper.GetFileSize(media.media_backup_path);
                                break;
                            case Enum.MessageContentType.Video:
                                mediaModel.Content = media.media_backup_path;
                                break;
                            default:
                                mediaModel.Content = media.media_backup_path;
                                break;
                        }

                        try
                        {
                            // SendTime is the reformatted date, or the minimum-date string when
                            // send_date does not parse; OriginTime keeps the raw string either
                            // way.
                            mediaModel.SendTime = TimeHelper.ToStr(DateTime.Parse(item.send_date, DateTimeFormatInfo.InvariantInfo));
                        }
                        catch (Exception)
                        {
                            mediaModel.SendTime = "0001-01-01 00:00:00";
                        }

                        mediaModel.OriginTime = item.send_date;
                        mediaModel.MsgId = item.guid;
                        mediaModel.IsDeleted = media.is_deleted == 1;
                        mediaModel.IsShowTime = true;
                        mediaModel.IsMine = item.is_from_me == 1;
                        // Any service other than "sms", compared case-insensitively, marks the
                        // item as iMessage.
                        mediaModel.IsiMessage = !item.service.ToLower().Equals("sms");
                        // Only send_status 0 counts as sent or received successfully.
                        mediaModel.IsSendOrRecSuccess = item.send_status == 0;
                        Messages.Add(mediaModel);
                    }

                    if (!string.IsNullOrEmpty(item.text))
                    {
                        var textModel = new MessageModel(item);
                        textModel.SenderDisplayName = item.sender_name;
                        // A non-empty subject makes the item a Subject item and puts the subject
                        // in Tag.
                        if (string.IsNullOrEmpty(item.subject))
                        {
                            textModel.MsgType = Enum.MessageContentType.Text;
                        }
                        else
                        {
                            textModel.MsgType = Enum.MessageContentType.Subject;
                            textModel.Tag = item.subject;
                        }

                        textModel.Content = item.text;
                        try
                        {
                            textModel.SendTime = TimeHelper.ToStr(DateTime.Parse(item.send_date, DateTimeFormatInfo.InvariantInfo));
                        }
                        catch (Exception)
                        {
                            textModel.SendTime = "0001-01-01 00:00:00";
                        }

                        textModel.IsDeleted = item.is_deleted == 1;
                        textModel.MsgId = item.guid;
                        textModel.OriginTime = item.send_date;
                        textModel.IsMine = item.is_from_me == 1;
                        textModel.IsShowTime = true;
                        textModel.IsiMessage = !item.service.ToLower().Equals("sms");
                        textModel.IsSendOrRecSuccess = item.send_status == 0;
                        Messages.Add(textModel);
                    }
                }
                else
                {
                    // A message without attachments always yields exactly one item, even when its
                    // text is empty.
                    var model = new MessageModel(item);
                    if (string.IsNullOrEmpty(item.subject))
                    {
                        model.MsgType = Enum.MessageContentType.Text;
                    }
                    else
                    {
                        model.MsgType = Enum.MessageContentType.Subject;
                        model.Tag = item.subject;
                    }

                    model.SenderDisplayName = item.sender_name;
                    model.Content = item.text;
                    try
                    {
                        model.SendTime = TimeHelper.ToStr(DateTime.Parse(item.send_date, DateTimeFormatInfo.InvariantInfo));
                    }
                    catch (Exception)
                    {
                        model.SendTime = "0001-01-01 00:00:00";
                    }

                    model.IsDeleted = item.is_deleted == 1;
                    model.MsgId = item.guid;
                    model.OriginTime = item.send_date;
                    model.IsMine = item.is_from_me == 1;
                    model.IsShowTime = true;
                    model.IsiMessage = !item.service.ToLower().Equals("sms");
                    model.IsSendOrRecSuccess = item.send_status == 0;
                    Messages.Add(model);
                }
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue for null or unreadable input instead of throwing, which keeps
        /// the OrderBy calls above from failing on one bad date.
        /// </summary>
        private static DateTime ParseSendDate(string sendDate)
        {
            DateTime result;
            return DateTime.TryParse(sendDate, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowWhiteSpaces, out result)
                ? result
                : DateTime.MinValue;
        }
    }
}
