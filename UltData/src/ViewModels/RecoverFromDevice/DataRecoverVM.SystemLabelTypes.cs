/*
 * Decides whether contact field labels are built-in label names, and turns recovered chats into
 * plain lists of strings and flags for export. The label checks lowercase the label before
 * matching it against fixed words or angle-bracketed forms, and all but the IM and social checks
 * also strip spaces first. A null or empty label counts as built-in for the six field checks but
 * not for IMs or socials. ConvertMessageStruct copies the selected text-only messages of an SMS
 * chat into a MessageInfoWrapper. DealWithIMChatSort orders the chats through their default
 * collection view and reads each chat's messages from the SQLite helper, writing HTML fragments
 * and copying attachments into the given folder; it appends one string list and one flag list per
 * chat to the caller's lists, then empties the chat list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using TS.Foundation.Data.Message;
using TS.Service.Core;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.WeChat;

namespace UltData.ViewModels.RecoverFromDevice
{

    internal partial class DataRecoverVM : AppService.VVM.ViewModelBase, IProgressor
    {
        /// <summary>
        /// Returns true when an email label is a built-in one. After lowercasing and removing
        /// spaces, a label matches if it equals a bare word or contains that word in angle
        /// brackets. For example, "Home" becomes "home" and matches, while "My Home" becomes
        /// "myhome" and does not.
        /// </summary>
        public bool IsSystemLabelType_emails(string strType)
        {
            // Null and empty both become the empty string, which the last check treats as
            // built-in.
            string str = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            if (str.Contains("<home>") || str.Equals("home"))
            {
                return true;
            }
            if (str.Contains("<work>") || str.Equals("work"))
            {
                return true;
            }
            if (str.Contains("<school>") || str.Equals("school"))
            {
                return true;
            }
            // Unlike the other words, icloud needs no brackets: any label containing it matches,
            // such as "My iCloud", which becomes "myicloud".
            if (str.Contains("icloud") || str.Equals("icloud"))
            {
                return true;
            }
            // The "default" test is a plain substring test, so "Default Email" becomes
            // "defaultemail" and returns true.
            if ((str.Contains("<other>") || str.Contains("default") || str.Equals("other")))
            {
                return true;
            }
            // Reached for null, empty or all-space labels, since each of these normalizes to the
            // empty string; "   " is not caught by IsNullOrEmpty above but becomes empty after the
            // space removal.
            if (string.IsNullOrEmpty(str))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Uses the same matching scheme as the email check, plus the phone words. "Home Fax"
        /// normalizes to "homefax" and matches, while "Fax" alone returns false.
        /// </summary>
        public bool IsSystemLabelType_phones(string strType)
        {
            string str = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            if (str.Contains("<home>") || str.Equals("home"))
            {
                return true;
            }
            if (str.Contains("<work>") || str.Equals("work"))
            {
                return true;
            }
            if (str.Contains("<school>") || str.Equals("school"))
            {
                return true;
            }
            if (str.Contains("<iphone>") || str.Equals("iphone"))
            {
                return true;
            }
            if (str.Contains("<mobile>") || str.Equals("mobile"))
            {
                return true;
            }
            if (str.Contains("<main>") || str.Equals("main"))
            {
                return true;
            }
            if (str.Contains("<homefax>") || str.Equals("homefax"))
            {
                return true;
            }
            if (str.Contains("<workfax>") || str.Equals("workfax"))
            {
                return true;
            }
            if (str.Contains("<pager>") || str.Equals("pager"))
            {
                return true;
            }
            // Any phone label containing "default" anywhere returns true here.
            if ((str.Contains("<other>") || str.Contains("default") || str.Equals("other")))
            {
                return true;
            }
            if (string.IsNullOrEmpty(str))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same scheme for web addresses; "Home Page" normalizes to "homepage" and matches
        /// the first test.
        /// </summary>
        public bool IsSystemLabelType_urls(string strType)
        {
            string str = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            if (str.Contains("<homepage>") || str.Equals("homepage"))
            {
                return true;
            }
            if (str.Contains("<home>") || str.Equals("home"))
            {
                return true;
            }
            if (str.Contains("<school>") || str.Equals("school"))
            {
                return true;
            }
            if (str.Contains("<work>") || str.Equals("work"))
            {
                return true;
            }
            if ((str.Contains("<other>") || str.Contains("default") || str.Equals("other")))
            {
                return true;
            }
            if (string.IsNullOrEmpty(str))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every label containing both "&lt;" and "&gt;" counts, so the named cases matter mainly
        /// for bare words. For example, "&lt;Cousin&gt;" becomes "&lt;cousin&gt;" and is true
        /// through that rule, while "cousin" is false.
        /// </summary>
        public bool IsSystemLabelType_relatenames(string strType)
        {
            string str = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            if (str.Contains("<parent>") || str.Equals("parent"))
            {
                return true;
            }
            if (str.Contains("<brother>") || str.Equals("brother"))
            {
                return true;
            }
            if (str.Contains("<mother>") || str.Equals("mother"))
            {
                return true;
            }
            if (str.Contains("<father>") || str.Equals("father"))
            {
                return true;
            }
            // This test looks only for the opening bracket and the word, so any text containing
            // "<sister" matches here.
            if (str.Contains("<sister") || str.Equals("sister"))
            {
                return true;
            }
            if (str.Contains("<elderbrother>") || str.Equals("elderbrother"))
            {
                return true;
            }
            if (str.Contains("<eldersister>") || str.Equals("eldersister"))
            {
                return true;
            }
            if (str.Contains("<youngerbrother>") || str.Equals("youngerbrother"))
            {
                return true;
            }
            if (str.Contains("<youngersister>") || str.Equals("youngersister"))
            {
                return true;
            }
            if (str.Contains("<husband>") || str.Equals("husband"))
            {
                return true;
            }
            if (str.Contains("<wife>") || str.Equals("wife"))
            {
                return true;
            }
            if (str.Contains("<colleague>") || str.Equals("colleague"))
            {
                return true;
            }
            if (str.Contains("<son>") || str.Equals("son"))
            {
                return true;
            }
            if (str.Contains("<daughter>") || str.Equals("daughter"))
            {
                return true;
            }
            if (str.Contains("<child>") || str.Equals("child"))
            {
                return true;
            }
            if (str.Contains("<friend>") || str.Equals("friend"))
            {
                return true;
            }
            if (str.Contains("<spouse>") || str.Equals("spouse"))
            {
                return true;
            }
            if (str.Contains("<partner>") || str.Equals("partner"))
            {
                return true;
            }
            if (str.Contains("<assistant>") || str.Equals("assistant"))
            {
                return true;
            }
            if (str.Contains("<manager>") || str.Equals("manager"))
            {
                return true;
            }
            if ((str.Contains("<other>") || str.Contains("default") || str.Equals("other")))
            {
                return true;
            }
            // The two characters need not be in order or next to each other: "a>b<c" also passes.
            if (str.Contains("<") && str.Contains(">"))
            {
                return true;
            }
            if (string.IsNullOrEmpty(str))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only anniversary, the other/default forms and empty labels count, so "Birthday" returns
        /// false.
        /// </summary>
        public bool IsSystemLabelType_dates(string strType)
        {
            string str = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            if (str.Contains("<anniversary>") || str.Equals("anniversary"))
            {
                return true;
            }
            if ((str.Contains("<other>") || str.Contains("default") || str.Equals("other")))
            {
                return true;
            }
            if (string.IsNullOrEmpty(str))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Addresses accept home, work and school plus the shared other/default/empty cases.
        /// </summary>
        public bool IsSystemLabelType_addresses(string strType)
        {
            string str = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            if (str.Contains("<home>") || str.Equals("home"))
            {
                return true;
            }
            if (str.Contains("<work>") || str.Equals("work"))
            {
                return true;
            }
            if (str.Contains("<school>") || str.Equals("school"))
            {
                return true;
            }
            if ((str.Contains("<other>") || str.Contains("default") || str.Equals("other")))
            {
                return true;
            }
            if (string.IsNullOrEmpty(str))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only lowercases; spaces are kept and the match is exact. "Skype" is true, but "Google
        /// Talk" becomes "google talk" and is false. A null or empty service becomes empty and
        /// returns false, unlike the field label checks.
        /// </summary>
        public bool IsSystemLabelType_ims(string para)
        {
            string str = string.IsNullOrEmpty(para) ? string.Empty : para.ToLower();
            if (str.Equals("qq"))
            {
                return true;
            }
            if (str.Equals("skype"))
            {
                return true;
            }
            if (str.Equals("msn"))
            {
                return true;
            }
            if (str.Equals("googletalk"))
            {
                return true;
            }
            if (str.Equals("facebook"))
            {
                return true;
            }
            if (str.Equals("aim"))
            {
                return true;
            }
            if (str.Equals("yahoo"))
            {
                return true;
            }
            if (str.Equals("icq"))
            {
                return true;
            }
            if (str.Equals("jabber"))
            {
                return true;
            }
            if (str.Equals("gadugadu"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same exact, lowercase-only matching as the IM check: "SinaWeibo" is true while
        /// "Sina Weibo" is false. Facebook appears in both lists.
        /// </summary>
        public bool IsSystemLabelType_socials(string para)
        {
            string str = string.IsNullOrEmpty(para) ? string.Empty : para.ToLower();
            if (str.Equals("twitter"))
            {
                return true;
            }
            if (str.Equals("facebook"))
            {
                return true;
            }
            if (str.Equals("flickr"))
            {
                return true;
            }
            if (str.Equals("linkedin"))
            {
                return true;
            }
            if (str.Equals("myspace"))
            {
                return true;
            }
            if (str.Equals("sinaweibo"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the export wrapper for one SMS chat. The chat identifier becomes the phone, email
        /// and local account are set empty, and the name comes from the first member. Only messages
        /// without media whose matching view-model entry is selected become text contents.
        /// </summary>
        private MessageInfoWrapper ConvertMessageStruct(UltData.ViewModels.Manager.Message.ChatModel modelData)
        {
            MessageInfoWrapper modelPlm = new MessageInfoWrapper();
            UltDataLibs.DataAnalysis.StructSMSData struSMSDataContent = modelData.Data;
            modelPlm.Phone = struSMSDataContent.chat_identifier;
            modelPlm.Email = "";
            modelPlm.LocalAccount = "";
            // Name is assigned only inside this branch, so a chat with no members leaves it unset.
            UltDataLibs.DataAnalysis.StructSMSMember firstMember = struSMSDataContent.members.FirstOrDefault<UltDataLibs.DataAnalysis.StructSMSMember>();
            if (firstMember != null)
            {
                string strFirst = firstMember.first;
                string strLast = firstMember.last;
                string strName = string.Empty;
                // Blank parts become empty and the trim drops the joining space: first "Ann" with
                // a blank last name gives "Ann", and two blank parts give an empty name.
                strName = (string.IsNullOrWhiteSpace(strFirst) ? "" : strFirst) + " " + (string.IsNullOrWhiteSpace(strLast) ? "" : strLast);
                modelPlm.Name = strName.Trim();
            }
            if (struSMSDataContent.messages != null && struSMSDataContent.messages.Count > 0)
            {
                // Contents is created only when at least one message has no media, so for a chat
                // whose messages all carry media this method never sets Contents.
                if (struSMSDataContent.messages.Any(x => x.medias.Count == 0))
                {
                    modelPlm.Contents = new List<MessageContentWrapper>();
                    foreach (UltDataLibs.DataAnalysis.StructSMSItem item in struSMSDataContent.messages.Where(y => y.medias.Count == 0))
                    {
                        // The view-model message is found by matching text, original send date
                        // string and guid together; its IsSelected flag decides whether the
                        // message is exported.
                        UltData.ViewModels.Manager.Message.MessageModel messageModel = modelData.Messages.FirstOrDefault(model => model.Content == item.text && model.OriginTime == item.send_date && model.MsgId == item.guid);
                        if (messageModel.IsSelected)
                        {
                            MessageContentWrapper contetntWrapper = new MessageContentWrapper();
                            contetntWrapper.Content = item.text;
                            contetntWrapper.Title = item.subject.Length > 0 ? item.subject : string.Empty;
                            // A message sent from this phone is Out when send_status is 0 and
                            // Failed for any other status; every message whose is_from_me is not 1
                            // is In.
                            contetntWrapper.Type = (item.is_from_me == 1 ? (item.send_status == 0 ? TS.Foundation.Data.Message.MessageType.Out : TS.Foundation.Data.Message.MessageType.Failed) : TS.Foundation.Data.Message.MessageType.In);
                            contetntWrapper.ContentTypeFlag = TS.Foundation.Data.Message.MessageContentType.Text;
                            // The send date is parsed with invariant culture. A string without an
                            // offset gets an unspecified kind, which ToUniversalTime treats as
                            // local time before converting.
                            contetntWrapper.Date = DateTime.Parse(item.send_date, System.Globalization.DateTimeFormatInfo.InvariantInfo).ToUniversalTime();
                            modelPlm.Contents.Add(contetntWrapper);
                        }

                    }

                }
            }
            return modelPlm;
        }

        /// <summary>
        /// Fills chatSessions and chatFlags in step, one entry each per chat in view order, with
        /// attachments written into strAttachDir so the HTML bodies can link to them under
        /// Attachments/.
        /// </summary>
        private void DealWithIMChatSort(List<ChatVM> chats, List<List<string>> chatSessions, List<List<int>> chatFlags, string strAttachDir, IMType imtype)
        {
            // HTML line break used in place of newline characters in message text.
            String strNewLine = "<br/>";
            // The grouping and sorting set on the list's default view give the order chats are
            // written in: SortStr ascending, then newest LastMsgTime first. For SortStr/time pairs
            // A 10:00, A 12:00, B 11:00 the order is A 12:00, A 10:00, B 11:00.
            ICollectionView lview = CollectionViewSource.GetDefaultView(chats);
            lview.GroupDescriptions.Add(new PropertyGroupDescription() { PropertyName = "SortStr" });
            lview.SortDescriptions.Add(new SortDescription() { PropertyName = "SortStr", Direction = ListSortDirection.Ascending });
            lview.SortDescriptions.Add(new SortDescription() { PropertyName = "LastMsgTime", Direction = ListSortDirection.Descending });
            foreach (ChatVM chat in lview)
            {
                // Each session starts with four header entries: head image, display name and two
                // empty strings. Each included message then adds four more: send time, "Sent" or
                // "Received", an HTML body and an empty string.
                List<string> chatSession = new List<string>();
                List<int> chatFlag = new List<int>();
                chatSession.Add(chat.HeadImage);
                chatSession.Add(chat.DisplayName);
                chatSession.Add("");
                chatSession.Add("");
                // The first flag marks the chat itself as deleted (1) or not (0). Each included
                // message adds its own flag, so flag n+1 belongs to message group n.
                chatFlag.Add(chat.IsDeleted ? 1 : 0);
                Type msgModeltype = null;
                UltData.Enum.IMType imType = UltData.Enum.IMType.WeChat;
                // Picks the message model type for the database query and the key into the
                // checked-state dictionary; an IM type not listed leaves the type null and the key
                // WeChat.
                switch (imtype)
                {
                    case IMType.WeChat:
                        msgModeltype = typeof(WeChatMessageModel);
                        imType = UltData.Enum.IMType.WeChat;
                        break;
                    case IMType.WhatsApp:
                        msgModeltype = typeof(WhatsAppMessageModel);
                        imType = UltData.Enum.IMType.WhatsApp;
                        break;
                    case IMType.KakaoTalk:
                        msgModeltype = typeof(KakaoTalkMessageModel);
                        imType = UltData.Enum.IMType.KakaoTalk;
                        break;
                    case IMType.Viber:
                        msgModeltype = typeof(ViberMessageModel);
                        imType = UltData.Enum.IMType.Viber;
                        break;
                    case IMType.Line:
                        msgModeltype = typeof(LineMessageModel);
                        imType = UltData.Enum.IMType.Line;
                        break;
                    case IMType.Instagram:
                        msgModeltype = typeof(InstagramMessageModel);
                        imType = UltData.Enum.IMType.Instagram;
                        break;
                    case IMType.Kik:
                        msgModeltype = typeof(KikMessageModel);
                        imType = UltData.Enum.IMType.Kik;
                        break;
                }
                // Messages are read from the SQLite helper by chat id rather than taken from the
                // chat view model.
                var msgs = UltData.Helper.SqliteDBHelper.Instance.GetMessageListByChatId(chat.ChatId, msgModeltype);
                foreach (MsgModel msg in msgs)
                {
                    // Without a checked-state list for this IM type, the loop stops before any
                    // message is added, but the chat's header still goes into chatSessions below.
                    if (!Common.IMMessageCheckedStateDic.ContainsKey(imType))
                    {
                        break;
                    }
                    List<bool> boolList = Common.IMMessageCheckedStateDic[imType];
                    // UniqId indexes the checked-state list; a message whose id is past its end is
                    // skipped even when the whole chat is selected.
                    if (boolList.Count <= msg.UniqId)
                    {
                        continue;
                    }
                    msg.IsSelected = boolList[msg.UniqId];
                    // A fully selected chat exports every message that passed the index check;
                    // otherwise only messages whose stored flag is true are exported.
                    if (chat.SelectedType == DataSelectedType.AllSelect || msg.IsSelected)
                    {
                        chatSession.Add(msg.SendTime.ToString());
                        chatSession.Add(msg.IsMine ? "Sent" : "Received");
                        // Text messages and group or system notices export msg.Tag, HTML-encoded
                        // with newlines turned into <br/>.
                        if (msg.MessageType == MsgType.Text
                            || msg.MessageType == MsgType.System_Message
                            || msg.MessageType == MsgType.Notify
                            || msg.MessageType == MsgType.Group_RemoveMember
                            || msg.MessageType == MsgType.Group_SelfAdd
                            || msg.MessageType == MsgType.Group_OneToOneAdd
                            || msg.MessageType == MsgType.Group_Left
                            || msg.MessageType == MsgType.Group_CreateGroupNotice
                            || msg.MessageType == MsgType.Group_CreateGroup
                            || msg.MessageType == MsgType.Group_ChangeProfile
                            || msg.MessageType == MsgType.Group_ChangeGroupName
                            || msg.MessageType == MsgType.Group_ChangeDescription
                            || msg.MessageType == MsgType.Group_Add)
                        {
                            string strMessage = System.Net.WebUtility.HtmlEncode(msg.Tag).Replace("\n", strNewLine);
                            chatSession.Add(strMessage);
                        }

                        else if (msg.MessageType == MsgType.Image
                            || msg.MessageType == MsgType.Image_Text
                            || msg.MessageType == MsgType.Instant_Video
                            || msg.MessageType == MsgType.Sticker)
                        {
                            var wechatStruct = msg.Data;
                            string strMediaPath = wechatStruct.media_path;
                            // The file name is the last segment of media_path after "/", or the
                            // whole path when there is no "/"; a blank path gives a timestamp with
                            // .jpg. Invalid characters become "_". For "Media/ab/123.jpg" the name
                            // is "123.jpg".
                            string strFileName = FilePathHelper.ReplaceInvalidChars(string.IsNullOrWhiteSpace(strMediaPath) ? TimeHelper.ToStr(DateTime.Now, "yyyy-MM-dd HH-mm-ss") + ".jpg" : strMediaPath.Substring(strMediaPath.LastIndexOf("/") + 1), "_");
                            string realPath = TS.Common.Helper.DiskHelper.GenerateLoadFileName(System.IO.Path.Combine(strAttachDir, strFileName), 0);
                            // The name is read back from the path GenerateLoadFileName returned,
                            // so the HTML link points at the file actually copied to realPath.
                            strFileName = System.IO.Path.GetFileName(realPath);

                            string strRelativePath = System.Net.WebUtility.HtmlEncode("Attachments/" + strFileName);
                            // The thumbnail links to the same relative file under Attachments and
                            // is drawn at 160 by 160.
                            string strMessage = "<A HREF=\"" + strRelativePath + "\" target=\"_blank\"><img src=\"" + strRelativePath + "\" width=\"160\" height=\"160\" align=\"middle\"/></A>";
                            chatSession.Add(strMessage);
                            // Copy errors are swallowed, so a missing or locked source leaves the
                            // link without its file instead of stopping the export.
                            try
                            {
                                if (System.IO.File.Exists(msg.Content))
                                {
                                    System.IO.File.Copy(msg.Content, realPath, true);
                                }
                            }
                            catch
                            {

                            }
                        }
                        else if (msg.MessageType == MsgType.Video)
                        {
                            var wechatStruct = msg.Data;
                            string strMediaPath = wechatStruct.media_path;
                            // Named as for images but with .mp4 and without the
                            // GenerateLoadFileName step, so a file of the same name already in the
                            // folder is overwritten.
                            string strFileName = FilePathHelper.ReplaceInvalidChars(string.IsNullOrWhiteSpace(strMediaPath) ? TimeHelper.ToStr(DateTime.Now, "yyyy-MM-dd HH-mm-ss") + ".mp4" : strMediaPath.Substring(strMediaPath.LastIndexOf("/") + 1), "_");
                            string strMessage = "[" + System.Net.WebUtility.HtmlEncode(strFileName) + "]";
                            chatSession.Add(strMessage);
                            try
                            {
                                // The source is msg.Content, or msg.Tag when Content does not
                                // point at an existing file.
                                if (System.IO.File.Exists(msg.Content))
                                {
                                    System.IO.File.Copy(msg.Content, System.IO.Path.Combine(strAttachDir, strFileName), true);
                                }
                                else if (System.IO.File.Exists(msg.Tag))
                                {
                                    System.IO.File.Copy(msg.Tag, System.IO.Path.Combine(strAttachDir, strFileName), true);
                                }
                            }
                            catch
                            {

                            }
                        }
                        else if (msg.MessageType == MsgType.Url)
                        {
                            string strMessage = System.Net.WebUtility.HtmlEncode(msg.Content) + strNewLine + System.Net.WebUtility.HtmlEncode(msg.TitleContent);
                            string strLink = string.IsNullOrWhiteSpace(msg.Tag) ? msg.Data.text : msg.Tag;
                            int linkIndex = strLink.IndexOf("http");
                            if (linkIndex != -1)
                            {
                                strLink = strLink.Substring(linkIndex);
                            }
                            strMessage = "<A HREF=\"" + System.Net.WebUtility.HtmlEncode(strLink) + "\" target=\"_blank\">" + strMessage + "</A>";
                            chatSession.Add(strMessage);
                        }
                        else if (msg.MessageType == MsgType.SubscribeNews)
                        {
                            // Content, a <br/>, then the title, with any newline in either turned
                            // into <br/>.
                            string strMessage = (System.Net.WebUtility.HtmlEncode(msg.Content) + strNewLine + System.Net.WebUtility.HtmlEncode(msg.TitleContent)).Replace("\n", strNewLine);
                            chatSession.Add(strMessage);
                        }
                        else if (msg.MessageType == MsgType.Location)
                        {
                            // The map picture is copied from the application's Resource folder on
                            // every location message, overwriting the earlier copy. This copy sits
                            // outside any try block, so an exception here leaves the whole method.
                            System.IO.File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Resource", "Map.png"), strAttachDir + "\\Map.png", true);
                            string strMessage = (System.Net.WebUtility.HtmlEncode(msg.Content) +
                                strNewLine + System.Net.WebUtility.HtmlEncode(msg.TitleContent) + "<img src=\"Attachments/Map.png\" width=\"198\" height=\"108\" align=\"middle\"/>").Replace("\n", strNewLine);
                            chatSession.Add(strMessage);
                        }
                        else if (msg.MessageType == MsgType.Audio)
                        {
                            var wechatStruct = msg.Data;
                            string strMediaPath = wechatStruct.media_path;

                            // Like images and videos, an empty media path falls back to a
                            // timestamp name, keeping the extension of the backup file.
                            string strFileName = FilePathHelper.ReplaceInvalidChars(string.IsNullOrWhiteSpace(strMediaPath) ? TimeHelper.ToStr(DateTime.Now, "yyyy-MM-dd HH-mm-ss") + System.IO.Path.GetExtension(msg.Data.media_backup) : strMediaPath.Substring(strMediaPath.LastIndexOf("/") + 1), "_");

                            string strMessage = System.Net.WebUtility.HtmlEncode(msg.Content) + "\"";
                            chatSession.Add(strMessage);
                            try
                            {
                                // The audio file is copied from media_backup rather than from
                                // Content.
                                if (System.IO.File.Exists(msg.Data.media_backup))
                                {
                                    System.IO.File.Copy(msg.Data.media_backup, System.IO.Path.Combine(strAttachDir, strFileName), true);
                                }
                            }
                            catch
                            {

                            }
                        }
                        else if (msg.MessageType == MsgType.File)
                        {
                            // The attachment keeps the name in msg.Content, with invalid path
                            // characters replaced by "_", and is copied from media_backup.
                            string strFileName = FilePathHelper.ReplaceInvalidChars(msg.Content, "_");
                            string strMessage = "[" + System.Net.WebUtility.HtmlEncode(strFileName) + "]";
                            chatSession.Add(strMessage);
                            try
                            {
                                if (System.IO.File.Exists(msg.Data.media_backup))
                                {
                                    System.IO.File.Copy(msg.Data.media_backup, System.IO.Path.Combine(strAttachDir, strFileName), true);
                                }
                            }
                            catch
                            {

                            }
                        }
                        else if (msg.MessageType == MsgType.Audio_Call)
                        {
                            string strCalled = null;
                            // With no duration the label follows Data.text: start_call,
                            // missed_call or end_call. Any other text leaves the label null, so
                            // the body begins with ": ". With a duration, the plain voice-call
                            // label is used.
                            if (string.IsNullOrEmpty(msg.Data.duration))
                            {
                                switch (msg.Data.text)
                                {
                                    case "start_call":
                                        strCalled = App.GetLang("ListView_Messages_VoiceCall");
                                        break;
                                    case "missed_call":
                                        strCalled = App.GetLang("MissedVoiceCall");
                                        break;
                                    case "end_call":
                                        strCalled = App.GetLang("VoiceCallEnd");
                                        break;
                                }
                            }
                            else
                            {
                                strCalled = App.GetLang("ListView_Messages_VoiceCall");
                            }
                            string strMessage = strCalled + ": " + System.Net.WebUtility.HtmlEncode(msg.Content) + "\"";
                            chatSession.Add(strMessage);
                        }
                        else if (msg.MessageType == MsgType.Video_Call)
                        {
                            string strCalled = null;
                            // Chooses the label by the same rule as voice calls, using the
                            // video-call texts.
                            if (string.IsNullOrEmpty(msg.Data.duration))
                            {
                                switch (msg.Data.text)
                                {
                                    case "start_call":
                                        strCalled = App.GetLang("ListView_Messages_VideoCall");
                                        break;
                                    case "missed_call":
                                        strCalled = App.GetLang("MissedVideoCall");
                                        break;
                                    case "end_call":
                                        strCalled = App.GetLang("VideoCallEnd");
                                        break;
                                }
                            }
                            else
                            {
                                strCalled = App.GetLang("ListView_Messages_VideoCall");
                            }
                            string strMessage = strCalled + ": " + System.Net.WebUtility.HtmlEncode(msg.Content) + "\"";
                            chatSession.Add(strMessage);
                        }
                        else if (msg.MessageType == MsgType.Contact_Card)
                        {
                            string strMessage = "[" + System.Net.WebUtility.HtmlEncode(msg.Content) + "]";
                            chatSession.Add(strMessage);
                            // The contact card is saved as the contact's name plus .vcf, with
                            // invalid characters replaced by "_".
                            string strFileName = FilePathHelper.ReplaceInvalidChars(msg.Content + ".vcf", "_");
                            try
                            {
                                if (System.IO.File.Exists(msg.Data.media_backup))
                                {
                                    System.IO.File.Copy(msg.Data.media_backup, System.IO.Path.Combine(strAttachDir, strFileName), true);
                                }
                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            // Remaining typed messages are shown bracketed, while MsgType.None
                            // shows its content plainly; both are HTML-encoded with <br/> line
                            // breaks.
                            if (msg.MessageType != MsgType.None)
                            {
                                string strMessage = System.Net.WebUtility.HtmlEncode(msg.Content).Replace("\n", strNewLine);
                                chatSession.Add("[" + strMessage + "]");
                            }
                            else if (msg.MessageType == MsgType.None)
                            {
                                string strMessage = System.Net.WebUtility.HtmlEncode(msg.Content).Replace("\n", strNewLine);
                                chatSession.Add(strMessage);
                            }
                        }
                        // Empty fourth entry that closes this message's group of four.
                        chatSession.Add("");
                        chatFlag.Add(msg.IsDelete ? 1 : 0);
                    }
                }
                // A chat is appended even when none of its messages were included, leaving just
                // its four header entries and one flag.
                chatSessions.Add(chatSession);
                chatFlags.Add(chatFlag);
            }
            // Empties the caller's chat list once every session is built; after this the chats
            // survive only as the strings and flags written above.
            chats.Clear();
        }
    }
}
