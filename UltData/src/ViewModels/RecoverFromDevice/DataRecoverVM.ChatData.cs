/*
 * Builds the export model for the selected chat sessions and runs the Instagram attachment
 * download that comes before export. GetChatDatas walks the selected ChatVM items and loads each
 * one's messages from the database. It registers member names and avatars with AnalysisUtil and
 * turns every message into an AnalysisChatMessageInfo, whose text and media path depend on the
 * download records kept by InsFileRecordSqliteHelper. InsFileDownload collects avatar and media
 * keys from the selected Instagram chats, sends analytics and starts a batch download.
 * FileHelper_DownloadProgressChanged copies progress into the view-model and calls RecoverDataToPC
 * when the current count reaches the total. GetChatType maps content types to display categories
 * through ChatTypes and WhatsAppGroupEventTypes.
 */
using AppService.Component;
using AppService.VVM;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Extends;
using DeviceProcessor.Models.Converts;
using DeviceProcessor.Models.Infos.Interlayers;
using DeviceProcessor.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using TS.Service.Core;
using UltData.Base;
using UltData.CustomizeEventArgs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.ViewModels.Manager.WeChat;
using UnionCommData.GlobalTypes;
using UltDataLibs.DataAnalysis;
using static AppService.Component.Components;

namespace UltData.ViewModels.RecoverFromDevice
{
    partial class DataRecoverVM : ViewModelBase, IProgressor
    {
        /// <summary>
        /// Always returns a list with exactly one AnalysisChatInfo, whose Sessions hold one entry
        /// per selected session; with nothing selected the list still has that one object, with
        /// empty Sessions. strAttachDir receives copies of downloaded Instagram avatars and media,
        /// named by their source file names.
        /// </summary>
        List<AnalysisChatInfo> GetChatDatas(List<ChatVM> selectItems, string strAttachDir)
        {
            var _chatInfo = new AnalysisChatInfo();
            foreach (var session in selectItems)
            {
                // Both fully and partly selected sessions pass this test; only UnSelect sessions
                // are skipped.
                if (session.SelectedType != DataSelectedType.UnSelect)
                {
                    List<MsgModel> msgModels;
                    AppType _appType;
                    // The app type returned here chooses the Instagram-specific avatar copying and
                    // message overrides further down.
                    msgModels = Common.GetFullChatContentFromDB(session, out _appType);
                    if (session.IsGroup)
                    {
                        // Each group member is registered under member.strId; the avatar prefers
                        // profile_backup_path and falls back to the thumbnail path when the full
                        // path is null or empty.
                        foreach (var member in session.Data.members)
                        {
                            var memberInfo = new MemberInfo()
                            {
                                Name = member.strName,
                                HeadImg = string.IsNullOrEmpty(member.profile_backup_path) ? member.profile_thumb_backup_path : member.profile_backup_path
                            };
                            if (AppType.Instagram.Equals(_appType))
                            {
                                // For Instagram, HeadImg is used as the key of a download record;
                                // only a DownloadSuccess record replaces it with a copy in
                                // strAttachDir, otherwise HeadImg keeps its original value.
                                InsFileInfo headFile = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.FirstOrDefault(memberInfo.HeadImg);
                                if (DownloadFileStatus.DownloadSuccess.Equals(headFile?.Status))
                                {
                                    var headPath = Path.Combine(strAttachDir, Path.GetFileName(headFile.Path));
                                    FileHelper.CopyFile(headFile.Path, headPath);
                                    memberInfo.HeadImg = headPath;
                                }
                            }
                            AnalysisUtil.AddOrUpldateMemberInfo(_appType, member.strId, memberInfo);
                        }
                    }
                    else
                    {
                        // A one-to-one chat registers only the other party, under the session's
                        // ChatId, with the session's display name and head image.
                        var memberInfo = new MemberInfo()
                        {
                            Name = session.DisplayName,
                            HeadImg = session.HeadImage
                        };
                        if (AppType.Instagram.Equals(_appType))
                        {
                            InsFileInfo headFile = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.FirstOrDefault(memberInfo.HeadImg);
                            if (DownloadFileStatus.DownloadSuccess.Equals(headFile?.Status))
                            {
                                var headPath = Path.Combine(strAttachDir, Path.GetFileName(headFile.Path));
                                FileHelper.CopyFile(headFile.Path, headPath);
                                memberInfo.HeadImg = headPath;
                            }
                        }
                        AnalysisUtil.AddOrUpldateMemberInfo(_appType, session.ChatId, memberInfo);
                    }
                    AnalysisChatSessionInfo _session = new AnalysisChatSessionInfo();
                    _session.Id = session.ChatId;
                    _session.Title = session.DisplayName;
                    _session.SessionType = session.IsGroup ? DeviceProcessor.Enums.Interlayers.SessionType.Group : DeviceProcessor.Enums.Interlayers.SessionType.Single;
                    // The avatar is resolved through the download record store, with a group or
                    // person headshot image path passed as the second argument depending on
                    // IsGroup.
                    _session.HeadImg = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.GetPath(session.HeadImage, session.IsGroup ? "images\\GroupHeadshot.png" : "images\\PersonHeadshot.png");
                    _session.IsDelete = session.IsDeleted;
                    foreach (var item in msgModels)
                    {
                        string tmpImg = null;
                        var _type = item.Data.content_type.ToChatContentType();
                        // 如果是图片类型：
                        // 一，从数据库中提取，附件数据有效，相对路径可能有效，缩略图路径无效；
                        // 二，从备份目录中提取，缩略图路径有效，附件数据和相对路径无效；
                        // 三，从远程服务器中下载，相对路径有效，附件数据 和 缩略图路径无效。
                        if (!string.IsNullOrEmpty(item.Data.media_backup)
                            || !string.IsNullOrEmpty(item.Data.file_size)
                            || !string.IsNullOrEmpty(item.Data.duration))
                        {
                            // Size and duration are registered whenever any of media_backup,
                            // file_size or duration is set. When media_backup is empty, a new GUID
                            // is written into the model as the key and kept in tmpImg so the
                            // message built below can point at the same key. Duration is scaled by
                            // 1000, so "12" is passed as 12000.
                            if (string.IsNullOrEmpty(item.Data.media_backup))
                            {
                                tmpImg = Guid.NewGuid().ToString();
                                item.Data.media_backup = tmpImg;
                            }
                            AnalysisUtil.SetFileSizeAndDuration(item.Data.media_backup, item.Data.file_size.TryLong(), item.Data.duration.TryLong() * 1000);
                        }

                        // For audio calls, the raw text start_call, end_call or missed_call picks
                        // a localized label. Any other value treats Content as a number for
                        // NumberToDuration and prefixes it with the duration label and a space.
                        if (MsgType.Audio_Call.Equals(item.MessageType))
                        {
                            switch (item.Data.text)
                            {
                                case "start_call":
                                    item.Content = App.GetLang("ListView_Messages_VoiceCall");
                                    break;
                                case "end_call":
                                    item.Content = App.GetLang("VoiceCallEnd");
                                    break;
                                case "missed_call":
                                    item.Content = App.GetLang("MissedVoiceCall");
                                    break;
                                default:
                                    item.Content = App.GetLang("ListView_CallHistory_Duration") + " " + TimeHelper.NumberToDuration(item.Content);
                                    break;
                            }
                        }
                        // Same mapping as for audio calls, with the video call labels.
                        if (MsgType.Video_Call.Equals(item.MessageType))
                        {
                            switch (item.Data.text)
                            {
                                case "start_call":
                                    item.Content = App.GetLang("ListView_Messages_VideoCall");
                                    break;
                                case "end_call":
                                    item.Content = App.GetLang("VideoCallEnd");
                                    break;
                                case "missed_call":
                                    item.Content = App.GetLang("MissedVideoCall");
                                    break;
                                default:
                                    item.Content = App.GetLang("ListView_CallHistory_Duration") + " " + TimeHelper.NumberToDuration(item.Content);
                                    break;
                            }
                        }

                        // Url messages show their raw text, which the Instagram Url rule below
                        // extends with the link.
                        if (MsgType.Url.Equals(item.MessageType))
                        {
                            item.Content = item.Data.text;
                        }

                        AnalysisChatMessageInfo _message = null;
                        // The lookup uses media_backup, which may now be the GUID set above. A
                        // DownloadSuccess record gives the message the downloaded local path as
                        // its media and assigns no Content in that branch.
                        InsFileInfo insFile = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.FirstOrDefault(item.Data.media_backup);
                        if (DownloadFileStatus.DownloadSuccess.Equals(insFile?.Status))
                        {
                            _message = new AnalysisChatMessageInfo(_appType, item.SenderDisplayName)
                            {
                                Id = item.Id.ToString(),
                                ContentType = _type,
                                MediaBackup = insFile.Path,
                                SendTime = item.SendTime,
                                IsMe = item.IsMine,
                                SendState = item.IsDelete ? SendState.Deleted : SendState.Normal
                            };
                        }
                        else
                        {
                            // Without a successful download, a non-empty Tag takes the place of
                            // Content, and MediaBackup is the backup file if it exists on disk,
                            // otherwise the thumbnail backup path.
                            _message = new AnalysisChatMessageInfo(_appType, item.SenderDisplayName)
                            {
                                Id = item.Id.ToString(),
                                ContentType = _type,
                                Content = string.IsNullOrEmpty(item.Tag) ? item.Content : item.Tag,
                                RelativePath = item.Data.media_path,
                                MediaBackup = File.Exists(item.Data.media_backup) ? item.Data.media_backup : item.Data.thumb_backup,
                                SendTime = item.SendTime,
                                IsMe = item.IsMine,
                                SendState = item.IsDelete ? SendState.Deleted : SendState.Normal
                            };
                            // For BuiltImage messages the message Content is used as the media
                            // path instead.
                            if (MsgType.BuiltImage.Equals(item.MessageType))
                            {
                                _message.MediaBackup = item.Content;
                            }
                            // The generated GUID key wins over both values above, so the message
                            // matches the size and duration entry registered under that key.
                            if (!string.IsNullOrEmpty(tmpImg))
                            {
                                _message.MediaBackup = tmpImg;
                            }
                            // For image, sticker, emoji, video and voice messages the shown text
                            // becomes the file name of the relative path, or null when there is
                            // none; for example "Media/abc.jpg" gives "abc.jpg".
                            if (ChatContentType.Image.Equals(_message.ContentType)
                                || ChatContentType.Sting.Equals(_message.ContentType)
                                || ChatContentType.Emjo.Equals(_message.ContentType)
                                || ChatContentType.Video.Equals(_message.ContentType)
                                || ChatContentType.Voice.Equals(_message.ContentType))
                            {
                                _message.Content = string.IsNullOrEmpty(_message.RelativePath) ? null : Path.GetFileName(_message.RelativePath);
                            }
                        }

                        // Applies in both branches: an Instagram Url message gets its text, a
                        // CR-LF line break and then the url.
                        if (ChatContentType.Url.Equals(_type)
                            && AppType.Instagram.Equals(_appType))
                        {
                            _message.Content = item.Content + "\r\n" + item.Data.url;
                        }

                        // Instagram messages without any download record get the FileExpired text
                        // for media types only and keep their media path. Messages with a record
                        // are set by status.
                        if (AppType.Instagram.Equals(_appType))
                        {
                            if (insFile == null)
                            {
                                if (ChatContentType.Image.Equals(_message.ContentType)
                                    || ChatContentType.Sting.Equals(_message.ContentType)
                                    || ChatContentType.Emjo.Equals(_message.ContentType)
                                    || ChatContentType.Video.Equals(_message.ContentType)
                                    || ChatContentType.Voice.Equals(_message.ContentType))
                                {
                                    _message.Content = LanSer.GetString("FileExpired");
                                }
                            }
                            else
                            {
                                switch (insFile.Status)
                                {
                                    // On success the file is copied into strAttachDir. If the
                                    // record has a VideoImage, that image is copied too and
                                    // MediaBackup points at the image copy instead of the video.
                                    // Any status not listed below leaves the message as built
                                    // above.
                                    case DownloadFileStatus.DownloadSuccess:
                                        var filePath = Path.Combine(strAttachDir, Path.GetFileName(insFile.Path));
                                        FileHelper.CopyFile(insFile.Path, filePath);
                                        if (!string.IsNullOrEmpty(insFile.VideoImage))
                                        {
                                            filePath = Path.Combine(strAttachDir, Path.GetFileName(insFile.VideoImage));
                                            FileHelper.CopyFile(insFile.VideoImage, filePath);
                                        }
                                        _message.MediaBackup = filePath;
                                        break;
                                    // Downloading, DownloadFailed and NetworkError show a status
                                    // text with the bundled exportFailed image; FileExpired uses
                                    // the expired image instead.
                                    case DownloadFileStatus.Downloading:
                                        _message.Content = LanSer.GetString("Downloading");
                                        _message.MediaBackup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource\\exportFailed.png");
                                        break;
                                    case DownloadFileStatus.DownloadFailed:
                                        _message.Content = LanSer.GetString("DownloadFailed");
                                        _message.MediaBackup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource\\exportFailed.png");
                                        break;
                                    case DownloadFileStatus.FileExpired:
                                        _message.Content = LanSer.GetString("FileExpired");
                                        _message.MediaBackup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource\\expired.png");
                                        break;
                                    case DownloadFileStatus.NetworkError:
                                        _message.Content = LanSer.GetString("NetworkError");
                                        _message.MediaBackup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource\\exportFailed.png");
                                        break;
                                    case DownloadFileStatus.LackOfSpace:
                                        // The LackOfSpace text is formatted with the first
                                        // character of the application base directory, so a base
                                        // directory of "D:\App\" gives "D".
                                        _message.Content = string.Format(LanSer.GetString("LackOfSpace"), AppDomain.CurrentDomain.BaseDirectory.Substring(0, 1));
                                        _message.MediaBackup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource\\exportFailed.png");
                                        break;
                                }
                            }
                        }
                        _session.Messages.Add(_message);
                    }

                    // The last message in list order sets LastTime and the summary line. The
                    // listed content_type codes map to localized labels, "30" uses the message
                    // title, and other codes use the message Content. A session with no messages
                    // gets the current time.
                    var msgModel = msgModels.LastOrDefault();
                    if (msgModel != null)
                    {
                        _session.LastTime = msgModel.SendTime;
                        switch (msgModel.Data.content_type)
                        {
                            case "1":
                            case "6":
                            case "17":
                            case "82":
                                _session.LastMessage = LanSer.GetString("ListView_Messages_Image");
                                break;
                            case "2":
                                _session.LastMessage = LanSer.GetString("ListView_Messages_Audio");
                                break;
                            case "3":
                                _session.LastMessage = LanSer.GetString("ListView_Messages_Video");
                                break;
                            case "4":
                                _session.LastMessage = LanSer.GetString("ListView_Messages_Attachment");
                                break;
                            case "7":
                                _session.LastMessage = LanSer.GetString("ListView_Safari_Location");
                                break;
                            case "8":
                                _session.LastMessage = LanSer.GetString("ListView_Messages_ContactCard");
                                break;
                            case "30":
                                _session.LastMessage = msgModel.Data.title;
                                break;
                            case "9":
                                _session.LastMessage = LanSer.GetString("ListView_Messages_VoiceCall");
                                break;
                            case "10":
                                _session.LastMessage = LanSer.GetString("ListView_Messages_VideoCall");
                                break;
                            default:
                                _session.LastMessage = msgModel.Content;
                                break;
                        }
                    }
                    else
                    {
                        _session.LastTime = DateTime.Now;
                    }
                    _chatInfo.Sessions.Add(_session);
                }
            }
            return new List<AnalysisChatInfo>() { _chatInfo };
        }

        /// <summary>
        /// Text and Url return Message before the dictionary is consulted, so the Url entry in
        /// ChatTypes does not decide the result here. Types missing from the dictionary but found
        /// in the group event list return System. Anything else is logged and returns None, while
        /// ChatContentType.None itself maps to None through the dictionary without logging.
        /// </summary>
        public ChatType GetChatType(ChatContentType type)
        {
            // 文本消息,iOS系统通过Url消息下载的类型也是Text。
            if (ChatContentType.Text.Equals(type)
                || ChatContentType.Url.Equals(type))
            {
                return ChatType.Message;
            }
            if (ChatTypes.ContainsKey(type))
            {
                return ChatTypes[type];
            }
            else
            {
                //群组
                if (WhatsAppGroupEventTypes.Contains(type))
                {
                    return ChatType.System;
                }
            }
            LogUtil.Info("ChatContentType:" + type.ToString());
            return ChatType.None;
        }

        /// <summary>
        /// A new dictionary is built on every read, so GetChatType's ContainsKey check and its
        /// indexer each build their own copy. Sticker and emoji types fall into the Image category.
        /// </summary>
        public Dictionary<ChatContentType, ChatType> ChatTypes
        {
            get
            {
                return new Dictionary<ChatContentType, ChatType>()
                {
                    { ChatContentType.Text, ChatType.Message },
                    { ChatContentType.Image, ChatType.Image },
                    { ChatContentType.Sting, ChatType.Image },
                    { ChatContentType.Emjo , ChatType.Image },
                    { ChatContentType.Video, ChatType.Video },
                    { ChatContentType.Position, ChatType.Location },
                    { ChatContentType.Voice, ChatType.Audio },
                    { ChatContentType.File, ChatType.File },
                    { ChatContentType.Profile, ChatType.ContactSingle },
                    { ChatContentType.Url, ChatType.Url },
                    { ChatContentType.AudioCall, ChatType.AudioCall },
                    { ChatContentType.VideoCall, ChatType.VideoCall },
                    { ChatContentType.None, ChatType.None }
                };
            }
        }

        /// <summary>
        /// Also rebuilt on every read; membership in this list is what makes GetChatType return
        /// System for group and member events.
        /// </summary>
        public List<ChatContentType> WhatsAppGroupEventTypes
        {
            get
            {
                return new List<ChatContentType>()
                {
                    ChatContentType.GroupCreated,
                    ChatContentType.GroupRenamed,
                    ChatContentType.GroupIconChanged,
                    ChatContentType.GroupRoleChanged,
                    ChatContentType.MemberJoined,
                    ChatContentType.MemberInvited,
                    ChatContentType.MemberLeft,
                    ChatContentType.MemberRemoved,
                    ChatContentType.GroupCreatedYourName,
                    ChatContentType.GroupCreatedYourFriends,
                    ChatContentType.GroupRenamedSiri,
                    ChatContentType.NewGroupDiscussionLinkCreatedSiri,
                    ChatContentType.NewGroupDiscussionChangeSiri,
                    ChatContentType.NewGroupDiscussionRenameSiri,
                    ChatContentType.MemberLeftSiri,
                    ChatContentType.MemberAdded,
                    ChatContentType.MemberAddedNameNumber,
                    ChatContentType.MemberAddedNameCode,
                    ChatContentType.MemberRemovedNameNumber,
                    ChatContentType.MemberRemovedNameCode
                };
            }
        }


        #region 附件

        /// <summary>
        ///  附件下载
        /// </summary>
        private bool InsFileDownload()
        {
            // Any running transfer is stopped first. The method returns true only when
            // DownloadRange reports more than zero items; export then continues from the progress
            // handler. It returns false when Instagram is not a selected type, no keys were
            // collected, or nothing was queued.
            FileHelper.Stop();

            if (!SelectedTypes.Any(x => DataManageType.Instagram.Equals(x)))
                return false;

            // Progress fields are reset before any key is collected, so the view shows a fresh
            // calculation state.
            RecoverTip = LanSer.GetString("ExportingDataIsBeingCalculated");
            ExportTitle = LanSer.GetString("RecoveringDataTip");
            RecoverPercent = 0;
            Current = 0;
            Total = 0;

            var urls = new List<string>();
            List<ChatVM> selectItems = new List<ChatVM>();
            // Label1 is always "chat"; Label2, Label3 and Label4 are each added at most once, when
            // an image-like, video or audio message with media is present.
            var dataGaDic = new Dictionary<string, string>();
            dataGaDic.Add("Label1", "chat");
            // Every selected chat adds its HeadImage to the key list without checking whether it
            // is empty, and both full and partial selections count.
            InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.ForEach(y =>
            {
                if (y.SelectedType != DataSelectedType.UnSelect)
                {
                    selectItems.Add(y);
                    urls.Add(y.HeadImage);
                }
            });
            foreach (var chat in selectItems)
            {
                // All stored messages of the chat are read as InstagramMessageModel, then narrowed
                // below when only part of the chat is selected.
                var dbAllMsgModels = SqliteDBHelper.Instance.GetMessageListByChatId(chat.ChatId, typeof(InstagramMessageModel));
                // For partial selection, the checked-state list is indexed by each message's
                // UniqId. Messages whose UniqId is not below the list length are dropped, and
                // those that remain get IsSelected set from the list.
                if (DataSelectedType.PartSelect.Equals(chat.SelectedType))
                {
                    // When no checked-state list exists for the chat's ImType, break leaves the
                    // loop over chats, so this chat and all later chats add no message keys.
                    if (!Common.IMMessageCheckedStateDic.ContainsKey(chat.ImType))
                        break;
                    var checkedStateList = Common.IMMessageCheckedStateDic[chat.ImType];
                    var curChatMessageList = new List<MsgModel>();
                    foreach (var msg in dbAllMsgModels)
                    {
                        if (checkedStateList.Count > msg.UniqId)
                        {
                            msg.IsSelected = checkedStateList[msg.UniqId];
                            if (msg.IsSelected)
                            {
                                curChatMessageList.Add(msg);
                            }
                        }
                    }
                    dbAllMsgModels = curChatMessageList;
                }
                foreach (var msg in dbAllMsgModels)
                {
                    // Every message with a media_backup adds its key, whatever its type; the type
                    // checks below only choose analytics labels.
                    if (!string.IsNullOrEmpty(msg.Data.media_backup))
                    {
                        urls.Add(msg.Data.media_backup);
                        if (MsgType.Image.Equals(msg.MessageType) || MsgType.Sticker.Equals(msg.MessageType) || MsgType.Emoji.Equals(msg.MessageType))
                        {
                            if (!dataGaDic.ContainsKey("Label2"))
                                dataGaDic.Add("Label2", "Image");
                        }
                        else if (MsgType.Video.Equals(msg.MessageType))
                        {
                            if (!dataGaDic.ContainsKey("Label3"))
                                dataGaDic.Add("Label3", "Video");
                        }
                        else if (MsgType.Audio.Equals(msg.MessageType))
                        {
                            if (!dataGaDic.ContainsKey("Label4"))
                                dataGaDic.Add("Label4", "Audio");
                        }
                    }
                }
            }
            // The selection report is sent even when no keys were collected.
            SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.InstagramAttachment, GAction.SelectTypeReocvery, dataGaDic);

            if (urls.Any())
            {
                var gaDic = new Dictionary<string, string>();
                gaDic.Add("Label1", urls.Count.ToString());
                gaDic.Add("Label2", TimeHelper.ToStr(DateTime.Now, "yyyyMMddHHmmss"));
                SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.InstagramAttachment, GAction.InsAttachExport, gaDic);

                // The handler is attached before DownloadRange starts, so no progress event is
                // missed. It is detached here when nothing was queued, otherwise by the handler
                // itself on completion.
                FileHelper.DownloadProgressChanged += FileHelper_DownloadProgressChanged;

                RecoverTip = LanSer.GetString("DownloadingInsFileTip");
                if (SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.DownloadRange(urls) > 0)
                    return true;
                FileHelper.DownloadProgressChanged -= FileHelper_DownloadProgressChanged;
            }
            return false;
        }

        public void FileHelper_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Progress values are copied into the bound properties, and the failure count is kept
            // in _downFailNum. FailTip is updated only when failures are above zero, so an earlier
            // tip remains otherwise.
            RecoverPercent = e.ProgressValue;
            Current = e.CurrentProgress;
            Total = e.TotalProgress;
            _downFailNum = e.FailProgress;
            if (e.FailProgress > 0)
                FailTip = string.Format(LanSer.GetString("InsFileDownFailedTip1"), e.FailProgress);
            // Completion means the current count equals the total and is above zero. Detaching
            // first stops later events from starting RecoverDataToPC a second time. Label1 counts
            // successes, so a total of 10 with 2 failures reports "8".
            if (e.CurrentProgress > 0 && e.CurrentProgress == e.TotalProgress)
            {
                FileHelper.DownloadProgressChanged -= FileHelper_DownloadProgressChanged;
                var gaDic = new Dictionary<string, string>();
                gaDic.Add("Label1", (e.TotalProgress - e.FailProgress).ToString());
                gaDic.Add("Label2", TimeHelper.ToStr(DateTime.Now, "yyyyMMddHHmmss"));
                gaDic.Add("Label3", FileSizeHelper.GetFileSize(e.FileSize));
                SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.InstagramAttachment, GAction.InsAttachExportSucc, gaDic);
                RecoverDataToPC();
            }
        }

        private void ExportFailed()
        {
            // FailTip changes only for a positive _exportFailNum; with zero failures any earlier
            // tip is left as it was.
            if (_exportFailNum > 0)
                FailTip = string.Format(LanSer.GetString("ExportFailedTip"), _exportFailNum);
        }
        #endregion

        /// <summary>
        /// 复制文件操作
        /// </summary>
        /// <param name="sourceFileName">源文件</param>
        /// <param name="destFileName">目标文件</param>
        /// <param name="overwrite">是否覆盖</param>
        private void CopyFile(string sourceFileName, string destFileName, bool overwrite = true)
        {
            // Any exception from File.Copy is caught and ignored, so a missing source or an
            // unwritable target leaves no copy and gives the caller no error. overwrite defaults
            // to true, replacing an existing target.
            try
            {
                File.Copy(sourceFileName, destFileName, overwrite);
            }
            catch (Exception)
            {
            }
        }

    }
}
