/*
 * Builds one text label that names each data category the user has selected, with the number of
 * items chosen in it. It combines the category rows in DataTypeItems and ThreePartDataTypeItems,
 * skips unselected rows and handles each of the others in one of two ways. A fully selected row
 * reports its own TypeDataCount. A partly selected row asks the matching singleton view model
 * (read through its Instance property) how many of its filtered entries are selected. Attachment
 * categories and app media go to the two GetCheckedNum overloads, which walk groups of files and
 * count the selected ones.
 */
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Linq;
using UltData.Enum;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.WeChat;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : ViewModelBase
    {
        /// <summary>
        /// Returns entries of the form Name(count) joined by semicolons, in the order DataTypeItems
        /// then ThreePartDataTypeItems. For example, a fully selected Photos row with TypeDataCount
        /// 120 and a partly selected Contacts row with 3 ticked contacts produce
        /// "Photos(120);Contacts(3)". If no row is selected, the result is an empty string.
        /// </summary>
        public string GetTriggerRecoverLabel1()
        {
            // Works on a fresh list so the two source collections are only read, never changed.
            List<DataModel> allItems = new List<DataModel>();
            allItems.AddRange(DataTypeItems);
            allItems.AddRange(ThreePartDataTypeItems);
            List<string> tempItems = new List<string>();
            foreach (DataModel item in allItems)
            {
                // Rows whose SelectedType is UnSelect add nothing to the label. Every other row
                // adds exactly one entry.
                if (!Equals(DataSelectedType.UnSelect, item.SelectedType))
                {
                    // For a fully selected row, the row's own TypeDataCount is taken as the count,
                    // so no per-item lists are walked.
                    if (Equals(DataSelectedType.AllSelect, item.SelectedType))
                    {
                        // SwitchType is interpolated directly, so the entry shows the enum
                        // member's name, such as Photos(120).
                        tempItems.Add($"{item.SwitchType}({item.TypeDataCount})");
                    }
                    else
                    {
                        // Stays 0 for any SwitchType that has no case below, and for the Kik and
                        // KikAttachment cases, so a partly selected row of those types appears as
                        // Name(0).
                        int num = 0;
                        switch (item.SwitchType)
                        {
                            case DataManageType.iCloud:
                                // Each app-media case first picks the AppDataItems group whose
                                // AppmediaType matches the category, then counts the selected
                                // files inside it with the AppMediaFilesVM overload.
                                num = GetCheckedNum(AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud));
                                break;
                            case DataManageType.Photos:
                                num = PhotoManagerVM.Instance.ListPhotoFileter.Count(x => x.IsSelected);
                                break;
                            case DataManageType.PhotoVideo:
                                num = PhotoVideoManageVM.Instance.ListPhotoVideoFileter.Count(x => x.IsSelected);
                                break;
                            case DataManageType.Contacts:
                                num = ContactsVM.Instance.ContactsFileterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.Messages:
                                // Chats are counted by SelectedType rather than IsSelected. A chat
                                // with only some of its messages selected is not UnSelect, so it
                                // counts as one, the same as a fully selected chat.
                                num = MessageVM.Instance.ChatsFileterList.Count(x => x.SelectedType != DataSelectedType.UnSelect);
                                break;
                            case DataManageType.MessagesAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.MessageAttachItems);
                                break;
                            case DataManageType.CallHistory:
                                num = CallVM.Instance.CallFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.Voicemails:
                                num = VoiceMailVM.Instance.VoiceMailFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.VoiceMemos:
                                num = VoiceMemoVM.Instance.VoiceMemoFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.Notes:
                                num = NoteVM.Instance.NoteFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.NotesAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.NotesAttachItems);
                                break;
                            case DataManageType.Calculator:
                                // Equals compares the boxed IsSelected against true, so an entry
                                // counts only when its value is exactly true.
                                num = CalculatorVM.Instance.FilterList.Count(x => Equals(true, x.IsSelected));
                                break;
                            case DataManageType.CalculatorMathNotes:
                                num = CalculatorMathNotesVM.Instance.NoteFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.CalculatorAttachement:
                                num = GetCheckedNum(AttachmentsVM.Instance.CalculatorAttachementItems);
                                break;
                            case DataManageType.CallRecording:
                                num = CallRecordingVM.Instance.NoteFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.CallRecordingAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.CallRecordingAttachementItems);
                                break;
                            case DataManageType.Reminders:
                                num = RemindersVM.Instance.ReminderFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.RemindersAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.ReminderAttachItems);
                                break;
                            case DataManageType.Calendars:
                                num = CalendarVM.Instance.CalendarFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.CalendarsAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.CalendarAttachItems);
                                break;
                            case DataManageType.SafariHistory:
                                num = SafariHistoryVM.Instance.SafariHistoryFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.Bookmarks:
                                num = SafariBookmarkVM.Instance.SafariBookmarkFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.FaceTime:
                                num = FaceTimeVM.Instance.FaceTimeFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.AppPhotos:
                                num = GetCheckedNum(AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto));
                                break;
                            case DataManageType.AppVideos:
                                num = GetCheckedNum(AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo));
                                break;
                            case DataManageType.AppAudios:
                                num = GetCheckedNum(AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio));
                                break;
                            case DataManageType.AppDocuments:
                                num = GetCheckedNum(AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument));
                                break;
                            case DataManageType.WhatsApp:
                                // For chat apps, only the chat list of the account currently held
                                // in SelectedChatListVM is counted.
                                num = WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.Count(x => x.SelectedType != DataSelectedType.UnSelect);
                                break;
                            case DataManageType.WhatsAppAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.WhatsAppAttachItems);
                                break;
                            case DataManageType.ViberCall:
                                num = ViberCallVM.Instance.ViberCallFilterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.Viber:
                                num = ViberAccountVM.Instance.SelectedChatListVM.FilterItems
                                    .Count(x => x.SelectedType != DataSelectedType.UnSelect);
                                break;
                            case DataManageType.ViberAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.ViberAttachItems);
                                break;
                            case DataManageType.Line:
                                num = LineAccountVM.Instance.SelectedChatListVM.FilterItems
                                    .Count(x => x.SelectedType != DataSelectedType.UnSelect); ;
                                break;
                            case DataManageType.LineAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.LineAttachItems);
                                break;
                            case DataManageType.Messenger:
                                num = MessengerVM.Instance.ContactsFileterList.Count(x => x.IsSelected);
                                break;
                            case DataManageType.WeChat:
                                num = WeChatAccountVM.Instance.SelectedChatListVM.FilterItems.Count(x => x.SelectedType != DataSelectedType.UnSelect);
                                break;
                            case DataManageType.WeChatAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.WeChatAttachItems);
                                break;
                            case DataManageType.Instagram:
                                num = InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.Count(x => x.SelectedType != DataSelectedType.UnSelect);
                                break;
                            case DataManageType.InstagramAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.InstagramAttachItems);
                                break;
                            case DataManageType.KakaoTalk:
                                num = KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.Count(x => x.SelectedType != DataSelectedType.UnSelect); ;
                                break;
                            case DataManageType.KakaoTalkAttachment:
                                num = GetCheckedNum(AttachmentsVM.Instance.KakaoTalkAttachItems);
                                break;
                            case DataManageType.Kik:
                                break;
                            case DataManageType.KikAttachment:
                                break;
                        }
                        // A partly selected row always reports the computed number, which can
                        // differ from TypeDataCount.
                        tempItems.Add($"{item.SwitchType}({num})");
                    }
                }
            }
            // Joins the entries with semicolons and no trailing separator. One entry yields just
            // that entry.
            return string.Join(";", tempItems);
        }

        /// <summary>
        /// Counts the selected files across every attachment group in items by walking each group's
        /// ItemsFilter. A file counts only if it is a photo, video, audio, document or
        /// other-document attachment and its IsSelected is set. Any other file type is skipped even
        /// if it is selected. An empty list returns 0.
        /// </summary>
        private int GetCheckedNum(List<AttachmentsModelVM> items)
        {
            int cnt = 0;
            foreach (var item in items)
            {
                foreach (var file in item.ItemsFilter)
                {
                    // Each pattern both tests the runtime type and reads that type's IsSelected.
                    // The continue runs only when none of the five patterns matches a selected
                    // file.
                    if (!(file is AttachPhotoModel photo && photo.IsSelected)
                                && !(file is AttachVideoModel video && video.IsSelected)
                                && !(file is AttachAudioModel aud && aud.IsSelected)
                                && !(file is AttachDocumentModel doc && doc.IsSelected)
                                && !(file is AttachOtherDocModel oth && oth.IsSelected)
                                )
                    {
                        continue;
                    }
                    // Reached only for a selected file of one of the five attachment types, so
                    // each such file adds exactly one.
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Does the same count as the list overload, but over the AppDataVM entries in
        /// appMedias.FilterList. It also accepts iCloudFileModel files, which is why the iCloud
        /// category and the app photo, video, audio and document categories use it.
        /// </summary>
        private int GetCheckedNum(AppMediaFilesVM appMedias)
        {
            int cnt = 0;
            foreach (AppDataVM item in appMedias.FilterList)
            {
                foreach (var file in item.ItemsFilter)
                {
                    // The five attachment patterns match the other overload. The sixth adds iCloud
                    // files.
                    if (!(file is AttachPhotoModel photo && photo.IsSelected)
                                && !(file is AttachVideoModel video && video.IsSelected)
                                && !(file is AttachAudioModel aud && aud.IsSelected)
                                && !(file is AttachDocumentModel doc && doc.IsSelected)
                                && !(file is AttachOtherDocModel oth && oth.IsSelected)
                                && !(file is iCloudFileModel til && (bool)Equals(til.IsSelected, true))
                                )
                    {
                        continue;
                    }
                    // One increment per selected file of an accepted type. For example, two groups
                    // holding 3 and 1 selected photos, plus an unselected video, give 4.
                    cnt++;
                }
            }
            return cnt;
        }

    }
}
