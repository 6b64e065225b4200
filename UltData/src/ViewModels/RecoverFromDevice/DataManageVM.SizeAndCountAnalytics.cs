/*
 * Builds and sends analytics reports for a recovery started from a device, based on what the user
 * has selected. GA_SizeAndCount walks the selected built-in data types and then the selected
 * third-party app types. For each one it may send a per-type report, then appends a "Type(n);"
 * segment to a running label. Each n is read from that type's singleton view model, either as a
 * count of selected entries or from GetAttachmentSize. After both loops, one final report carries
 * the combined label, so the values reflect the selection state at the moment of the call.
 */
using System.Linq;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : AppService.VVM.ViewModelBase
    {
        #region GA

        /// <summary>
        /// Builds label1 one segment per selected type, in the order the two collections list them.
        /// For example, 3 selected photos followed by 2 selected contacts gives
        /// "Photos(3);Contacts(2);". A selected type that no case handles adds no segment, but it
        /// still triggers the per-type reports.
        /// </summary>
        private void GA_SizeAndCount()
        {
            // Starts as null. In C#, += on a null string treats it as empty, so the first segment
            // needs no special case. If no case appends anything, Label1 in the final report is
            // null.
            string label1 = null;
            // Any SelectedType other than UnSelect counts as selected, so a partly selected type
            // is included just like a fully selected one.
            foreach (var item in DataTypeItems.Where(x => x.SelectedType != UltData.Enum.DataSelectedType.UnSelect))
            {
                // The source is re-read for each item. The per-type report below is skipped
                // whenever IsBackRestoreModule returns true for it, but the label segment is still
                // built.
                var allCoreFuncSource = Helper.GAHelper.GetAllCoreFuncSource();
                if (!Helper.GAHelper.IsBackRestoreModule(allCoreFuncSource))
                {
                    // When ThereMap returns GAShowDataType.None, Label1 falls back to the enum
                    // name of SwitchType; otherwise the mapped value's name is used.
                    var gaData = Helper.DataTypeMapHelper.ThereMap(item.SwitchType);
                    // Sends one Info_ClickRecover report per selected type. This is separate from
                    // the single ClickRecover report that is sent after both loops.
                    UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(allCoreFuncSource
                        , null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Info_ClickRecover, new System.Collections.Generic.Dictionary<string, string>() {
                            { "Label1", object.Equals(UltData.Enum.GAShowDataType.None, gaData) ? item.SwitchType.ToString() : gaData.ToString() }
                        });
                }
                // Every case appends the same "{0}({1});" shape. The value in brackets is either a
                // count of selected rows or the result of GetAttachmentSize, depending on the
                // type.
                switch (item.SwitchType)
                {
                    case Enum.DataManageType.Photos:
                        // Where is deferred, so the filtered list is only enumerated when Count()
                        // runs on the next line.
                        var photo = Manager.Photos.PhotoManagerVM.Instance.ListPhotoFileter.Where(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, photo.Count());
                        break;
                    case Enum.DataManageType.PhotoVideo:
                        var photoVideo = Manager.PhotoVideo.PhotoVideoManageVM.Instance.ListPhotoVideoFileter.Where(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, photoVideo.Count());
                        break;
                    //Contacts
                    case Enum.DataManageType.Contacts:
                        // Counts rows whose IsSelected flag is set in the contacts filter list.
                        int contact = Manager.Contacts.ContactsVM.Instance.ContactsFileterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, contact);
                        break;
                    //Messages
                    case Enum.DataManageType.Messages:
                        // Counts chats rather than individual messages. A chat whose state is
                        // anything but UnSelect, including a partly selected chat, adds exactly
                        // one.
                        int message = Manager.Message.MessageVM.Instance.ChatsFileterList.Where(x => x.SelectedType != Enum.DataSelectedType.UnSelect).Count();
                        label1 += string.Format("{0}({1});", item.SwitchType, message);
                        break;
                    case Enum.DataManageType.MessagesAttachment:
                        // Attachment types report GetAttachmentSize on the matching attachment
                        // collection instead of a row count.
                        label1 += string.Format("{0}({1});", item.SwitchType, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.MessageAttachItems));
                        break;
                    //CallHistory
                    case Enum.DataManageType.CallHistory:
                        int call = Manager.Call.CallVM.Instance.CallFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, call);
                        break;
                    case Enum.DataManageType.Voicemails:
                        var voicemails = Manager.Voice.VoiceMailVM.Instance.VoiceMailFilterList.Where(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, voicemails.Count());
                        break;
                    //VoiceMemos
                    case Enum.DataManageType.VoiceMemos:
                        var voiceMemos = Manager.Voice.VoiceMemoVM.Instance.VoiceMemoFilterList.Where(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, voiceMemos.Count());
                        break;
                    //Notes
                    case Enum.DataManageType.Notes:
                        int note = Manager.Note.NoteVM.Instance.NoteFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, note);
                        break;
                    case Enum.DataManageType.NotesAttachment:
                        label1 += string.Format("{0}({1});", item.SwitchType, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.NotesAttachItems));
                        break;
                    //Calculator
                    case Enum.DataManageType.Calculator:
                        // Only rows whose IsSelected equals true are counted; any other value is
                        // treated as not selected.
                        int calc = Manager.Calculator.CalculatorVM.Instance.FilterList.Count(x => true == x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, calc);
                        break;
                    //CalculatorMathNotes
                    case Enum.DataManageType.CalculatorMathNotes:
                        int calcNote = Manager.Calculator.CalculatorMathNotesVM.Instance.NoteFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, calcNote);
                        break;
                    //CalculatorAttachement
                    case Enum.DataManageType.CalculatorAttachement:
                        label1 += string.Format("{0}({1});", item.SwitchType, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.CalculatorAttachementItems));
                        break;
                    case Enum.DataManageType.CallRecording:
                        // CallRecordingVM exposes its rows through a list named NoteFilterList,
                        // and the selected rows in it are counted here.
                        int callRecording = Manager.CallRecording.CallRecordingVM.Instance.NoteFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, callRecording);
                        break;
                    case Enum.DataManageType.CallRecordingAttachment:
                        label1 += string.Format("{0}({1});", item.SwitchType, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.CallRecordingAttachementItems));
                        break;
                    //Reminders
                    case Enum.DataManageType.Reminders:
                        int reminders = Manager.Reminders.RemindersVM.Instance.ReminderFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, reminders);
                        break;
                    case Enum.DataManageType.RemindersAttachment:
                        label1 += string.Format("{0}({1});", item.SwitchType, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.ReminderAttachItems));
                        break;
                    //Calendars
                    case Enum.DataManageType.Calendars:
                        int calendars = Manager.Calendar.CalendarVM.Instance.CalendarFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, calendars);
                        break;
                    case Enum.DataManageType.CalendarsAttachment:
                        label1 += string.Format("{0}({1});", item.SwitchType, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.CalendarAttachItems));
                        break;
                    //Safari
                    case Enum.DataManageType.SafariHistory:
                        // Counts selected history rows and, in the next case, selected bookmark
                        // rows. Each comes from its own Safari view model.
                        int safaryHistory = Manager.Safari.SafariHistoryVM.Instance.SafariHistoryFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, safaryHistory);
                        break;
                    case Enum.DataManageType.Bookmarks:
                        int safaryBookmark = Manager.Safari.SafariBookmarkVM.Instance.SafariBookmarkFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, safaryBookmark);
                        break;
                    case Enum.DataManageType.FaceTime:
                        int faceTime = Manager.Call.FaceTimeVM.Instance.FaceTimeFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", item.SwitchType, faceTime);
                        break;
                    case Enum.DataManageType.iCloud:
                        // Looks for the AppDataItems entry whose media type is iCloud. If there is
                        // none, this type appends nothing.
                        var backupitem = Manager.Attachments.AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.iCloud);
                        if (backupitem != null)
                        {
                            // Walks the groups whose IsChecked is not false and counts items that
                            // are iCloudFileModel with IsSelected equal to true; items of other
                            // types are ignored. For example, two checked groups holding 3 and 1
                            // selected files give 4.
                            var cloudFiles = backupitem.FilterList.Where(x => x.IsChecked != false).Sum(x => x.ItemsFilter.Count(o => (o is ViewModels.Manager.Attachments.iCloudFileModel) && object.Equals(true, (o as ViewModels.Manager.Attachments.iCloudFileModel).IsSelected)));
                            // The format inserts "Drive" after the type name, so this segment
                            // reads "iCloudDrive(n);" rather than "iCloud(n);".
                            label1 += string.Format("{0}Drive({1});", item.SwitchType, cloudFiles);
                        }
                        break;
                }
            }

            // Handles third-party app types with the same per-type report and the same label
            // building as the first loop.
            foreach (var item in ThreePartDataTypeItems.Where(x => x.SelectedType != UltData.Enum.DataSelectedType.UnSelect))
            {
                var allCoreFuncSource = Helper.GAHelper.GetAllCoreFuncSource();
                if (!Helper.GAHelper.IsBackRestoreModule(allCoreFuncSource))
                {
                    var gaData = Helper.DataTypeMapHelper.ThereMap(item.SwitchType);
                    UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(allCoreFuncSource
                    , null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Info_ClickRecover, new System.Collections.Generic.Dictionary<string, string>() {
                            { "Label1", object.Equals(UltData.Enum.GAShowDataType.None, gaData) ? item.SwitchType.ToString() : gaData.ToString() }
                    });
                }

                var dt = item.SwitchType;
                // Third-party types also send a FunctionRecoverType report. Its label is
                // UserEntryFunctionalModules, then "_", then the type name.
                UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.FunctionRecoverType, UltData.Manager.GAction.RecoverType
                    , UltData.Manager.GALabel.GetInstance().UserEntryFunctionalModules + "_" + dt.ToString());

                switch (dt)
                {
                    case Enum.DataManageType.AppPhotos:
                        int photosCount = 0;
                        // Takes the AppPhoto entry of AppDataItems and sums the selected photos
                        // across each app group whose IsChecked is not false. Cast expects every
                        // element of Items to be AttachPhotoModel; any other type would throw when
                        // the sequence is enumerated.
                        foreach (ViewModels.Manager.Attachments.AppDataVM item1 in Manager.Attachments.AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.AppPhoto).AppTypes.Where(p => p.IsChecked != false))
                        {
                            var tt = item1.Items.Cast<ViewModels.Manager.Attachments.AttachPhotoModel>().Where(x => x.IsSelected);
                            photosCount += tt.Count();
                        }
                        label1 += string.Format("{0}({1});", dt, photosCount);
                        break;
                    case Enum.DataManageType.AppVideos:
                        int vidosCount = 0;
                        // Same summing as for photos, but over the AppVideo entry, with items cast
                        // to AttachVideoModel.
                        foreach (ViewModels.Manager.Attachments.AppDataVM item1 in Manager.Attachments.AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.AppVideo).AppTypes.Where(p => p.IsChecked != false))
                        {
                            var tt = item1.Items.Cast<ViewModels.Manager.Attachments.AttachVideoModel>().Where(x => x.IsSelected);
                            vidosCount += tt.Count();
                        }
                        label1 += string.Format("{0}({1});", dt, vidosCount);
                        break;
                    case Enum.DataManageType.AppAudios:
                        int audiosCount = 0;
                        // Same summing, over the AppAudio entry, with items cast to
                        // AttachAudioModel.
                        foreach (ViewModels.Manager.Attachments.AppDataVM item1 in Manager.Attachments.AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.AppAudio).AppTypes.Where(p => p.IsChecked != false))
                        {
                            var tt = item1.Items.Cast<ViewModels.Manager.Attachments.AttachAudioModel>().Where(x => x.IsSelected);
                            audiosCount += tt.Count();

                        }
                        label1 += string.Format("{0}({1});", dt, audiosCount);
                        break;
                    case Enum.DataManageType.AppDocuments:
                        int docsCount = 0;
                        // Same summing, over the AppDocument entry, with items cast to
                        // AttachDocumentModel.
                        foreach (ViewModels.Manager.Attachments.AppDataVM item1 in Manager.Attachments.AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.AppDocument).AppTypes.Where(p => p.IsChecked != false))
                        {
                            var tt = item1.Items.Cast<ViewModels.Manager.Attachments.AttachDocumentModel>().Where(x => x.IsSelected);
                            docsCount += tt.Count();

                        }
                        label1 += string.Format("{0}({1});", dt, docsCount);
                        break;
                    //WhatsApp
                    case Enum.DataManageType.WhatsApp:
                        // Chat apps count entries in SelectedChatListVM.FilterItems whose state is
                        // not UnSelect. One chat counts once, whether it is fully or partly
                        // selected.
                        int whatsApp = Manager.WeChat.WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.SelectedType != Enum.DataSelectedType.UnSelect).Count();
                        label1 += string.Format("{0}({1});", dt, whatsApp);
                        break;
                    case Enum.DataManageType.WhatsAppAttachment:
                        label1 += string.Format("{0}({1});", dt, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.WhatsAppAttachItems));
                        break;
                    //KakaoTalk
                    case Enum.DataManageType.KakaoTalk:
                        int kakaoTalk = Manager.WeChat.KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.SelectedType != Enum.DataSelectedType.UnSelect).Count();
                        label1 += string.Format("{0}({1});", dt, kakaoTalk);
                        break;
                    case Enum.DataManageType.KakaoTalkAttachment:
                        label1 += string.Format("{0}({1});", dt, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.KakaoTalkAttachItems));
                        break;
                    //Instagram
                    case Enum.DataManageType.Instagram:
                        int instagram = Manager.WeChat.InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.SelectedType != Enum.DataSelectedType.UnSelect).Count();
                        label1 += string.Format("{0}({1});", dt, instagram);
                        break;
                    case Enum.DataManageType.InstagramAttachment:
                        label1 += string.Format("{0}({1});", dt, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.InstagramAttachItems));
                        break;
                    //Viber
                    case Enum.DataManageType.ViberCall:
                        // Viber calls come from ViberCallVM and count selected rows, which is
                        // separate from the Viber chat count in the next case.
                        int viberCall = Manager.Call.ViberCallVM.Instance.ViberCallFilterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", dt, viberCall);
                        break;
                    case Enum.DataManageType.Viber:
                        int viber = Manager.WeChat.ViberAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.SelectedType != Enum.DataSelectedType.UnSelect).Count();
                        label1 += string.Format("{0}({1});", dt, viber);
                        break;
                    case Enum.DataManageType.ViberAttachment:
                        label1 += string.Format("{0}({1});", dt, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.ViberAttachItems));
                        break;
                    //Line
                    case Enum.DataManageType.Line:
                        int line = 0;
                        // If the ThreePartDataTypeItems entry with DataType Line is AllSelect, the
                        // count totals Items across every Line account. Otherwise only
                        // non-UnSelect chats in SelectedChatListVM are counted. If no such entry
                        // exists, ?. yields null, Equals returns false, and the else branch runs.
                        if (object.Equals(UltData.Enum.DataSelectedType.AllSelect, ThreePartDataTypeItems.FirstOrDefault(x => object.Equals(TS.Foundation.Data.Backup.BackupOptionType.Line, x.DataType))?.SelectedType))
                        {
                            line = Manager.WeChat.LineAccountVM.Instance.AccountItems.Sum(x => x.Items.Count);
                        }
                        else
                        {
                            line = Manager.WeChat.LineAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.SelectedType != Enum.DataSelectedType.UnSelect).Count();
                        }
                        label1 += string.Format("{0}({1});", dt, line);
                        break;
                    case Enum.DataManageType.LineAttachment:
                        label1 += string.Format("{0}({1});", dt, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.LineAttachItems));
                        break;
                    //Messgenger
                    case Enum.DataManageType.Messenger:
                        // Messenger is counted from the selected rows of
                        // MessengerVM.ContactsFileterList.
                        int messenger = Manager.Contacts.MessengerVM.Instance.ContactsFileterList.Count(x => x.IsSelected);
                        label1 += string.Format("{0}({1});", dt, messenger);
                        break;
                    //Wechat
                    case Enum.DataManageType.WeChat:
                        int weChat = Manager.WeChat.WeChatAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.SelectedType != Enum.DataSelectedType.UnSelect).Count();
                        label1 += string.Format("{0}({1});", dt, weChat);
                        break;
                    case Enum.DataManageType.WeChatAttachment:
                        label1 += string.Format("{0}({1});", dt, this.GetAttachmentSize(Manager.Attachments.AttachmentsVM.Instance.WeChatAttachItems));
                        break;
                    // Types without a case add no label segment. Both reports for them were
                    // already sent above.
                    default:
                        break;
                }
            }
            // Sends one ClickRecover report after both loops. It carries the combined label as
            // Label1, fixed "Device" and "Recover" values as Label2 and Label4, and
            // IsScanLocalFileGA from the iCloudListVM singleton as Label3. Unlike the per-type
            // reports, this one is sent without the IsBackRestoreModule check.
            var gaSources = Helper.GAHelper.GetAllCoreFuncSource();
            UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(gaSources
                , null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.ClickRecover, new System.Collections.Generic.Dictionary<string, string>() {
                    { "Label1", label1 },
                    { "Label2", "Device" },
                    { "Label3", ViewModels.RecoverFromiCloud.iCloudListVM.Instance.IsScanLocalFileGA },
                    { "Label4", "Recover" }
                });

        }
        #endregion
    }
}
