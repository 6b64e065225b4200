/*
 * Empties every scan result held by the data-manager view models, so that a new scan or a switch
 * of recovery mode starts from an empty state. When not forced, and the app is in iCloud mode
 * without a local-file scan, it first sends an analytics event and stamps the current time into
 * SaveTime.txt under the download item's backup folder. It then walks DataTypeItems and
 * ThreePartDataTypeItems, and for each entry's SwitchType zeroes the matching counters on
 * DataSelectVM. It also clears the item, filter and attachment collections held by that type's
 * singleton view model and by AttachmentsVM. Only after both walks does it empty the two type
 * lists, reset progress and selection, and force memory reclamation.
 */
using AppService.Component;
using DeviceProcessor;
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Music;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Videos;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels.RecoverFromiCloud;
using static UltData.Helper.GAHelper;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM
    {
        /// <summary>
        /// 清除数据
        /// </summary>
        public bool  ClearAllData(bool bForce=false)
        {
            // Logs the force flag on entry, so a log shows whether the iCloud reporting branch
            // below was bypassed.
            Logger.Info(string.Format("ClearAllData:{0}",bForce));
            // The report and timestamp run only when all three hold: bForce is false, the mode is
            // FromiCloud, and the iCloud list is not scanning a local file. Passing bForce = true
            // skips straight to the reset, whatever the mode.
            if (!bForce&&MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud && !iCloudListVM.Instance.IsScanLocalFile)
            {
                // The core-function source goes into the multi-label event together with three
                // labels: the trigger label from GetTriggerRecoverLabel1, the fixed platform "PC",
                // and the local-file scan flag from iCloudListVM.
                CoreFunc cfs = UltData.Helper.GAHelper.GetAllCoreFuncSource();
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(cfs,null,0, GACategory.DataRecover, GAction.TriggerRecover, new Dictionary<string, string>() 
                {{"label1",GetTriggerRecoverLabel1()},{"label2","PC"},{"Label3",iCloudListVM.Instance.IsScanLocalFileGA} },null);
                // With no download item there is no backup folder to stamp, so only the event is
                // sent and the timestamp is skipped.
                if (iCloudListVM.Instance.DownLoadItem != null)
                {
                    ////SaveTime
                    if (!System.IO.Directory.Exists(iCloudListVM.Instance.DownLoadItem.BackupPath))
                        System.IO.Directory.CreateDirectory(iCloudListVM.Instance.DownLoadItem.BackupPath);
                    // The time is kept in SaveTime.txt directly inside BackupPath, which the two
                    // lines above create first if it is missing.
                    var filepath = System.IO.Path.Combine(iCloudListVM.Instance.DownLoadItem.BackupPath, "SaveTime.txt");
                    // An empty file is created and its stream released only when none exists yet.
                    // An existing file is left in place and then written by WriteData.
                    if (!System.IO.File.Exists(filepath))
                    {
                        var fs = System.IO.File.Create(filepath);
                        fs.Close();
                        fs.Dispose();
                    }
                    // Records the moment the results are cleared, formatted by TimeHelper.ToStr,
                    // into the SaveTime file.
                    UltData.Helper.WriteReadDataHelper.WriteData(filepath, UltData.Helper.TimeHelper.ToStr(DateTime.Now));
                }
            }
            // IsClose, the search flag and the cache-read flag are reset before any collection is
            // touched, so the following data load starts with these cleared.
            IsClose = false;
            Common.IsNeedExecuteSearch = false;
            this.IsReadCache = false;

            // Message check marks, the iCloud data type selection and the overall select-all state
            // are reset once, ahead of the per-type loop, because they span all types.
            Common.ClearMessageChecked();
            iCloudDataSelectVM.Instance.InitSelectType();
            Instance.SelectAllSelectType = DataSelectedType.UnSelect;
            // The loop reads DataTypeItems, so it must finish before DataTypeItems.Clear further
            // down. Each entry's TypeDataCount is zeroed, and only the case matching its
            // SwitchType runs. Types with no case, or entries missing from the list, are left
            // untouched.
            foreach (var item in Instance.DataTypeItems)
            {
                item.TypeDataCount = 0;
                switch (item.SwitchType)
                {
                    case DataManageType.Contacts:
                        {
                            // Moves the filter selection back to the first filter entry, or null
                            // if there are none, before the filter counts are zeroed and the lists
                            // emptied.
                            ContactsVM.Instance.SelectedFilterItem = ContactsVM.Instance.FiltersItems.FirstOrDefault();
                            DataSelectVM.Instance.contactCount = 0;
                            ContactsVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            ContactsVM.Instance.Items.Clear();
                            ContactsVM.Instance.ContactsFileterList.Clear();
                        }
                        break;
                    // Messages and MessagesAttachment share one block. If both entries are present
                    // the block runs twice, which is harmless because each step either clears or
                    // sets a fixed value.
                    case DataManageType.Messages:
                    case DataManageType.MessagesAttachment:
                        {
                            MessageVM.Instance.SelectedFilterItem = MessageVM.Instance.FiltersItems.FirstOrDefault();
                            DataSelectVM.Instance.smsCount = 0;
                            DataSelectVM.Instance.countAttSMS = 0;
                            DataSelectVM.Instance.countSMSPhoneNumber = 0;
                            MessageVM.Instance.Items.Clear();

                            MessageVM.Instance.ChatsFileterList.Clear();
                            MessageVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            MessageVM.Instance.NumberFiltersItems.Clear();
                            // After clearing, one "all phone numbers" entry with FiterType "0" is
                            // put back so the number filter keeps a default choice. With both
                            // message entries listed, the second pass clears again and re-adds, so
                            // still exactly one entry remains.
                            MessageVM.Instance.NumberFiltersItems.Add(new NumberFilterModel() { FiterType = "0", FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone") });
                            // Selects the entry just added, so the number filter points at an item
                            // that exists in the new list.
                            MessageVM.Instance.NumberSelectedFilter = MessageVM.Instance.NumberFiltersItems.FirstOrDefault();
                            MessageVM.Instance.ChatsFileterList.Clear();
                            // Each attachment group's own Items and ItemsFilter are emptied before
                            // the group list itself is cleared. A group object still referenced
                            // elsewhere then no longer holds old results.
                            foreach(var child in AttachmentsVM.Instance.MessageAttachItems)
                            {
                                child.Items.Clear();
                                child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.MessageAttachItems.Clear();
                        }
                        break;
                    case DataManageType.CallHistory:
                    // CallHistory and FaceTime share one block that resets both CallVM and
                    // FaceTimeVM. Either entry alone therefore clears both sets of calls.
                    case DataManageType.FaceTime:
                        {
                            DataSelectVM.Instance.countCallHistory = 0;
                            DataSelectVM.Instance.countCallHisPhoneNumber = 0;
                            DataSelectVM.Instance.countFaceTimePhoneNumber = 0;

                            CallVM.Instance.SelectedFilterItem = CallVM.Instance.FiltersItems.FirstOrDefault();
                            CallVM.Instance.Items.Clear();
                            CallVM.Instance.CallFilterList.Clear();
                            CallVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            CallVM.Instance.NumberFiltersItems.Clear();
                            CallVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            // Same default as for messages: one "all phone numbers" filter with
                            // FiterType "0" is restored and then selected for call history.
                            CallVM.Instance.NumberFiltersItems.Add(new NumberFilterModel() { FiterType = "0", FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone") });
                            CallVM.Instance.NumberSelectedFilter = CallVM.Instance.NumberFiltersItems.FirstOrDefault();

                            DataSelectVM.Instance.countFaceTime = 0;
                            FaceTimeVM.Instance.SelectedFilterItem = FaceTimeVM.Instance.FiltersItems.FirstOrDefault();
                            FaceTimeVM.Instance.Items.Clear();
                            FaceTimeVM.Instance.FaceTimeFilterList.Clear();
                            FaceTimeVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            FaceTimeVM.Instance.NumberFiltersItems.Clear();
                            FaceTimeVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            // FaceTime gets its own default number filter entry, independent of
                            // CallVM's list.
                            FaceTimeVM.Instance.NumberFiltersItems.Add(new NumberFilterModel() { FiterType = "0", FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone") });
                            FaceTimeVM.Instance.NumberSelectedFilter = FaceTimeVM.Instance.NumberFiltersItems.FirstOrDefault();
                        }
                        break;
                    case DataManageType.Notes:
                    case DataManageType.NotesAttachment:
                        {
                            // Notes and their attachments are reset together. That covers the note
                            // counters, the selection state and every group in NotesAttachItems.
                            DataSelectVM.Instance.countNotes = 0;
                            NoteVM.Instance.SelectedFilterItem = NoteVM.Instance.FiltersItems.FirstOrDefault();
                            NoteVM.Instance.Items.Clear();
                            NoteVM.Instance.NoteFilterList.Clear();
                            NoteVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            NoteVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            DataSelectVM.Instance.countNotesAttachments = 0;
                            foreach (var child in AttachmentsVM.Instance.NotesAttachItems)
                            {
                                child.Items.Clear();
                                child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.NotesAttachItems.Clear();
                        }
                        break;
                    // The calculator data is split into three separate cases: items, attachments
                    // and math notes. Each is cleared only when its own entry is in DataTypeItems.
                    case DataManageType.Calculator:
                        {
                            DataSelectVM.Instance.countCalculator = 0;
                            CalculatorVM.Instance.Items.Clear();
                            CalculatorVM.Instance.FilterList.Clear();
                        }
                        break;
                    case DataManageType.CalculatorAttachement:
                        {
                            DataSelectVM.Instance.countCalculatorAttachments = 0;
                            foreach (var child in AttachmentsVM.Instance.CalculatorAttachementItems)
                            {
                                child.Items.Clear();
                                child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.CalculatorAttachementItems.Clear();
                        }
                        break;
                    case DataManageType.CalculatorMathNotes:
                        {
                            DataSelectVM.Instance.countCalculatorMathNotes = 0;
                            CalculatorMathNotesVM.Instance.Items.Clear();
                            CalculatorMathNotesVM.Instance.NoteFilterList.Clear();
                        }
                        break;
                    // Call recordings and their attachments are also separate cases, so clearing
                    // one leaves the other's collections as they were.
                    case DataManageType.CallRecording:
                        {
                            DataSelectVM.Instance.countCallRecording = 0;
                            CallRecordingVM.Instance.Items.Clear();
                            CallRecordingVM.Instance.NoteFilterList.Clear();
                        }
                        break;
                    case DataManageType.CallRecordingAttachment:
                        {
                            DataSelectVM.Instance.countCallRecordingAttachments = 0;
                            foreach (var child in AttachmentsVM.Instance.CallRecordingAttachementItems)
                            {
                                child.Items.Clear();
                                child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.CallRecordingAttachementItems.Clear();
                        }
                        break;
                    case DataManageType.Calendars:
                    case DataManageType.CalendarsAttachment:
                        {
                            // Four calendar counters are zeroed: events, attachments, invalid
                            // attachments and attachments without a path. A fifth attachment
                            // counter, countAttCalendar, is zeroed just before the group list is
                            // cleared.
                            DataSelectVM.Instance.countCalendar = 0;
                            DataSelectVM.Instance.countCalAttach = 0;
                            DataSelectVM.Instance.countCalAttachInvalid = 0;
                            DataSelectVM.Instance.countCalAttachNoPath = 0;

                            CalendarVM.Instance.SelectedFilterItem = CalendarVM.Instance.FiltersItems.FirstOrDefault();
                            CalendarVM.Instance.Items.Clear();
                            CalendarVM.Instance.CalendarFilterList.Clear();
                            CalendarVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            CalendarVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var child in AttachmentsVM.Instance.CalendarAttachItems)
                            {
                                child.Items.Clear();
                                child.ItemsFilter.Clear();
                            }
                            DataSelectVM.Instance.countAttCalendar = 0;
                            AttachmentsVM.Instance.CalendarAttachItems.Clear();
                        }
                        break;
                    case DataManageType.Reminders:
                    case DataManageType.RemindersAttachment:
                        {
                            // Reminders and their attachments are reset in one block, with the
                            // same steps as notes: counter, filter selection, items, filter list,
                            // selection state and then the attachment groups.
                            DataSelectVM.Instance.countReminders = 0;
                            RemindersVM.Instance.SelectedFilterItem = RemindersVM.Instance.FiltersItems.FirstOrDefault();
                            RemindersVM.Instance.Items.Clear();
                            RemindersVM.Instance.ReminderFilterList.Clear();
                            RemindersVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            RemindersVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            DataSelectVM.Instance.countAttReminder = 0;
                            foreach (var child in AttachmentsVM.Instance.ReminderAttachItems)
                            {
                                child.Items.Clear();
                                child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.ReminderAttachItems.Clear();
                        }
                        break;
                    case DataManageType.Bookmarks:
                        {
                            // Bookmarks are reset the same way as the other single list types:
                            // filter choice, counter, selection state, items, filter counts and
                            // filter list.
                            SafariBookmarkVM.Instance.SelectedFilterItem = SafariBookmarkVM.Instance.FiltersItems.FirstOrDefault();
                            DataSelectVM.Instance.countSafariBookmark = 0;
                            SafariBookmarkVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            SafariBookmarkVM.Instance.Items.Clear();
                            SafariBookmarkVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            SafariBookmarkVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            SafariBookmarkVM.Instance.SafariBookmarkFilterList.Clear();
                        }
                        break;
                    case DataManageType.Voicemails:
                        {
                            // Voicemails are reset likewise: counter, first filter choice, items,
                            // filter counts, selection state and filter list.
                            DataSelectVM.Instance.countVoiceMail = 0;
                            VoiceMailVM.Instance.SelectedFilterItem = VoiceMailVM.Instance.FiltersItems.FirstOrDefault();
                            VoiceMailVM.Instance.Items.Clear();
                            VoiceMailVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            VoiceMailVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            VoiceMailVM.Instance.VoiceMailFilterList.Clear();
                        }
                        break;
                    case DataManageType.Photos:
                    case DataManageType.PhotoVideo:
                        {
                            // Photos and PhotoVideo share one block that resets both
                            // PhotoManagerVM and PhotoVideoManageVM, including the deleted-item
                            // counters. It also clears DataSelectVM.LocalPhotos.
                            PhotoManagerVM.Instance.SelectedFilterItem = PhotoManagerVM.Instance.FiltersItems.FirstOrDefault();
                            DataSelectVM.Instance.countPhotos = 0;
                            DataSelectVM.Instance.countPhotosDelete = 0;
                            PhotoManagerVM.Instance.Groups.Clear();
                            PhotoManagerVM.Instance.Photos.Clear();
                            PhotoManagerVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            PhotoManagerVM.Instance.ListPhotoFileter.Clear();
                            DataSelectVM.Instance.LocalPhotos.Clear();

                            DataSelectVM.Instance.countPhotoVideos = 0;
                            DataSelectVM.Instance.countPhotoVideosDelete = 0;
                            PhotoVideoManageVM.Instance.SelectedFilterItem = PhotoVideoManageVM.Instance.FiltersItems.FirstOrDefault();
                            PhotoVideoManageVM.Instance.Groups.Clear();
                            PhotoVideoManageVM.Instance.VideosPhotos.Clear();
                            PhotoVideoManageVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            PhotoVideoManageVM.Instance.ListPhotoVideoFileter.Clear();
                        }
                        break;
                    case DataManageType.Videos:
                        {
                            // Videos and Music clear only their own view model's lists and filter
                            // counts; no DataSelectVM counter is zeroed in either case.
                            VideoManagerVM.Instance.SelectedFilterItem = VideoManagerVM.Instance.FiltersItems.FirstOrDefault();
                            VideoManagerVM.Instance.Videos.Clear();
                            VideoManagerVM.Instance.VideoList.Clear();
                            VideoManagerVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                        }
                        break;
                    case DataManageType.Music:
                        {
                            MusicManagerVM.Instance.SelectedFilterItem = MusicManagerVM.Instance.FiltersItems.FirstOrDefault();
                            MusicManagerVM.Instance.Musics.Clear();
                            MusicManagerVM.Instance.MusicList.Clear();
                            MusicManagerVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                        }
                        break;
                    case DataManageType.VoiceMemos:
                        {
                            // Voice memos reset their counter, first filter choice, items, filter
                            // counts, filter list and selection state.
                            VoiceMemoVM.Instance.SelectedFilterItem = VoiceMemoVM.Instance.FiltersItems.FirstOrDefault();
                            DataSelectVM.Instance.countVoiceMemo = 0;
                            VoiceMemoVM.Instance.Items.Clear();
                            VoiceMemoVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            VoiceMemoVM.Instance.VoiceMemoFilterList.Clear();
                            VoiceMemoVM.Instance.SelectedType = DataSelectedType.UnSelect;
                        }
                        break;
                    case DataManageType.SafariHistory:
                        {
                            // Safari history is reset in the same pattern as bookmarks, against
                            // its own view model and counter.
                            DataSelectVM.Instance.countSafariHistory = 0;
                            SafariHistoryVM.Instance.SelectedFilterItem = SafariHistoryVM.Instance.FiltersItems.FirstOrDefault();
                            SafariHistoryVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            SafariHistoryVM.Instance.Items.Clear();
                            SafariHistoryVM.Instance.SafariHistoryFilterList.Clear();
                            SafariHistoryVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                        }
                        break;
                    case DataManageType.iCloud:
                    {
                        // iCloud results sit in the AppDataItems entry whose AppmediaType is
                        // iCloud. If that entry is absent, nothing happens for this type.
                        var cloud = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
                        if (cloud != null)
                        {      
                            // Children in both AppTypes and FilterList are emptied first, and then
                            // the two lists themselves are cleared.
                            foreach(var child in cloud.AppTypes)
                            {
                                child.Items.Clear();
                                child.ItemsFilter.Clear();
                            }
                            foreach (var child in cloud.FilterList)
                            {
                                child.Items.Clear();
                                child.ItemsFilter.Clear();
                            }
                            cloud.AppTypes.Clear();
                            cloud.FilterList.Clear();
                        }
                        break;
                    }
                }
            }

            // The second loop walks ThreePartDataTypeItems, the third-party app types. As with the
            // first loop, each TypeDataCount is zeroed and only the matching case runs.
            foreach (var child in Instance.ThreePartDataTypeItems)
            {
                child.TypeDataCount = 0;
                switch (child.SwitchType)
                {
                    case DataManageType.AppPhotos:
                        {
                            DataSelectVM.Instance.countAppPhoto = 0;
                            // App photos are found as the AppDataItems entry with AppmediaType
                            // AppPhoto and emptied in two levels, as for iCloud. The video,
                            // document and audio cases below follow the same steps with their own
                            // media type and counter.
                            var cloud = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x =>x.AppmediaType==FileMediaType.AppPhoto);
                            foreach (var item in cloud.AppTypes)
                            {
                                item.Items.Clear();
                                item.ItemsFilter.Clear();
                            }
                            foreach (var item in cloud.FilterList)
                            {
                                item.Items.Clear();
                                item.ItemsFilter.Clear();
                            }
                            cloud.AppTypes.Clear();
                            cloud.FilterList.Clear();
                        }
                        break;
                    case DataManageType.AppVideos:
                        {
                            DataSelectVM.Instance.countAppVideo = 0;
                            var cloud = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo);
                            foreach (var item in cloud.AppTypes)
                            {
                                item.Items.Clear();
                                item.ItemsFilter.Clear();
                            }
                            foreach (var item in cloud.FilterList)
                            {
                                item.Items.Clear();
                                item.ItemsFilter.Clear();
                            }
                            cloud.AppTypes.Clear();
                            cloud.FilterList.Clear();
                        }
                        break;
                    case DataManageType.AppDocuments:
                        {
                            DataSelectVM.Instance.countAppDocument = 0;
                            var cloud = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument);
                            foreach (var item in cloud.AppTypes)
                            {
                                item.Items.Clear();
                                item.ItemsFilter.Clear();
                            }
                            foreach (var item in cloud.FilterList)
                            {
                                item.Items.Clear();
                                item.ItemsFilter.Clear();
                            }
                            cloud.AppTypes.Clear();
                            cloud.FilterList.Clear();
                        }
                        break;
                    case DataManageType.AppAudios:
                        {
                            DataSelectVM.Instance.countAppAudio = 0;
                            var cloud = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio);
                            foreach (var item in cloud.AppTypes)
                            {
                                item.Items.Clear();
                                item.ItemsFilter.Clear();
                            }
                            foreach (var item in cloud.FilterList)
                            {
                                item.Items.Clear();
                                item.ItemsFilter.Clear();
                            }
                            cloud.AppTypes.Clear();
                            cloud.FilterList.Clear();
                        }
                        break;

                    case DataManageType.WhatsApp:
                    case DataManageType.WhatsAppAttachment:
                        {
                            // WhatsApp messages and attachments reset both counters together. The
                            // open chat list is cleared only when SelectedChatListVM is set, since
                            // no conversation may have been opened.
                            DataSelectVM.Instance.countWhatsapp = 0;
                            DataSelectVM.Instance.countAttWhatsApp = 0;
                            WhatsAppAccountVM.Instance.SelectedFilterItem = WhatsAppAccountVM.Instance.FiltersItems.FirstOrDefault();
                            WhatsAppAccountVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            WhatsAppAccountVM.Instance.NumberFiltersItems.Clear();
                            if (WhatsAppAccountVM.Instance.SelectedChatListVM != null)
                            {
                                WhatsAppAccountVM.Instance.SelectedChatListVM.Items.Clear();
                                WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.Clear();
                            }
                            foreach (var _child in AttachmentsVM.Instance.WhatsAppAttachItems)
                            {
                                _child.Items.Clear();
                                _child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.WhatsAppAttachItems.Clear();
                        }
                        break;

                    case DataManageType.KakaoTalk:
                    case DataManageType.KakaoTalkAttachment:
                        {
                            // KakaoTalk uses the same steps as WhatsApp: counters, filter choice
                            // and counts, number filters, the open chat list if any, and then its
                            // attachment groups.
                            DataSelectVM.Instance.countKakaoTalk = 0;
                            DataSelectVM.Instance.countAttKakaoTalk = 0;
                            KakaoTalkVM.Instance.SelectedFilterItem = KakaoTalkVM.Instance.FiltersItems.FirstOrDefault();
                            KakaoTalkVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            KakaoTalkVM.Instance.NumberFiltersItems.Clear();
                            if (KakaoTalkVM.Instance.SelectedChatListVM != null)
                            {
                                KakaoTalkVM.Instance.SelectedChatListVM.Items.Clear();
                                KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.Clear();
                            }
                            foreach (var _child in AttachmentsVM.Instance.KakaoTalkAttachItems)
                            {
                                _child.Items.Clear();
                                _child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.KakaoTalkAttachItems.Clear();
                        }
                        break;
                    case DataManageType.Instagram:
                    case DataManageType.InstagramAttachment:
                        {
                            // Instagram additionally clears its account list and account filter
                            // list, on top of the steps used for WhatsApp.
                            DataSelectVM.Instance.countInstagram = 0;
                            DataSelectVM.Instance.countAttInstagram = 0;
                            InstagramAccountVM.Instance.SelectedFilterItem = InstagramAccountVM.Instance.FiltersItems.FirstOrDefault();
                            InstagramAccountVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            InstagramAccountVM.Instance.AccountItems.Clear();
                            InstagramAccountVM.Instance.AccountFileterList.Clear();
                            InstagramAccountVM.Instance.NumberFiltersItems.Clear();
                            if (InstagramAccountVM.Instance.SelectedChatListVM != null)
                            {
                                InstagramAccountVM.Instance.SelectedChatListVM.Items.Clear();
                                InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.Clear();
                            }
                            foreach (var _child in AttachmentsVM.Instance.InstagramAttachItems)
                            {
                                _child.Items.Clear();
                                _child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.InstagramAttachItems.Clear();
                        }
                        break;

                    // Viber calls, messages and attachments share one block. Any of the three
                    // entries therefore resets ViberCallVM, ViberAccountVM and the Viber
                    // attachment groups together.
                    case DataManageType.ViberCall:
                    case DataManageType.Viber:
                    case DataManageType.ViberAttachment:
                        {
                            DataSelectVM.Instance.countViberCall = 0;
                            ViberCallVM.Instance.Items.Clear();
                            ViberCallVM.Instance.ViberCallFilterList.Clear();
                            ViberCallVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            ViberCallVM.Instance.SelectedFilterItem = ViberCallVM.Instance.FiltersItems.FirstOrDefault();

                            ViberAccountVM.Instance.SelectedFilterItem = ViberAccountVM.Instance.FiltersItems.FirstOrDefault();
                            ViberAccountVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            ViberAccountVM.Instance.NumberFiltersItems.Clear();
                            if (ViberAccountVM.Instance.SelectedChatListVM != null)
                            {
                                ViberAccountVM.Instance.SelectedChatListVM.Items.Clear();
                                ViberAccountVM.Instance.SelectedChatListVM.FilterItems.Clear();
                            }
                            DataSelectVM.Instance.countViberMsg = 0;
                            DataSelectVM.Instance.countAttViber = 0;
                            foreach (var _child in AttachmentsVM.Instance.ViberAttachItems)
                            {
                                _child.Items.Clear();
                                _child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.ViberAttachItems.Clear();
                        }
                        break;
                    case DataManageType.WeChat:
                    case DataManageType.WeChatAttachment:
                        {
                            // WeChat resets its account and attachment counters, account lists,
                            // number filters, the open chat list if any, and its attachment
                            // groups.
                            DataSelectVM.Instance.countWeChatAccount = 0;
                            DataSelectVM.Instance.countAttWeChat = 0;

                            WeChatAccountVM.Instance.SelectedFilterItem = WeChatAccountVM.Instance.FiltersItems.FirstOrDefault();
                            WeChatAccountVM.Instance.AccountItems.Clear();
                            WeChatAccountVM.Instance.AccountFileterList.Clear();

                            WeChatAccountVM.Instance.NumberFiltersItems.Clear();
                            WeChatAccountVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            if (WeChatAccountVM.Instance.SelectedChatListVM != null)
                            {
                                WeChatAccountVM.Instance.SelectedChatListVM.Items.Clear();
                                WeChatAccountVM.Instance.SelectedChatListVM.FilterItems.Clear();
                            }

                            foreach (var _child in AttachmentsVM.Instance.WeChatAttachItems)
                            {
                                _child.Items.Clear();
                                _child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.WeChatAttachItems.Clear();
                        }
                        break;
                    case DataManageType.Line:
                    case DataManageType.LineAttachment:
                        {
                            // The Line block also zeroes countAttKik along with the Line counters.
                            DataSelectVM.Instance.countLine = 0;
                            DataSelectVM.Instance.countAttLine = 0;
                            DataSelectVM.Instance.countAttKik = 0;
                            LineAccountVM.Instance.SelectedFilterItem = LineAccountVM.Instance.FiltersItems.FirstOrDefault();
                            LineAccountVM.Instance.FiltersItems.ForEach(x => x.FilterCount = 0);
                            LineAccountVM.Instance.AccountItems.Clear();
                            LineAccountVM.Instance.AccountFileterList.Clear();
                            LineAccountVM.Instance.NumberFiltersItems.Clear();
                            if (LineAccountVM.Instance.SelectedChatListVM != null)
                            {
                                LineAccountVM.Instance.SelectedChatListVM.Items.Clear();
                                LineAccountVM.Instance.SelectedChatListVM.FilterItems.Clear();
                            }
                            foreach (var _child in AttachmentsVM.Instance.LineAttachItems)
                            {
                                _child.Items.Clear();
                                _child.ItemsFilter.Clear();
                            }
                            AttachmentsVM.Instance.LineAttachItems.Clear();
                        }
                        break;
                    case DataManageType.Messenger:
                        {
                            // Messenger clears only its counter, filter choice, items and contacts
                            // filter list; it has no attachment groups to empty.
                            DataSelectVM.Instance.countMessenger = 0;
                            MessengerVM.Instance.SelectedFilterItem = MessengerVM.Instance.FiltersItems.FirstOrDefault();
                            MessengerVM.Instance.Items.Clear();
                            MessengerVM.Instance.ContactsFileterList.Clear();
                        }
                        break;
                    case DataManageType.Kik:
                        {

                        }
                        break;
                    case DataManageType.KikAttachment:
                        {

                        }
                        break;
                }
            }
            // Both type lists are emptied only here, after the loops. Clearing a list while a
            // foreach is walking it would throw, and clearing it earlier would leave the loops
            // nothing to reset.
            DataTypeItems.Clear();
            ThreePartDataTypeItems.Clear();
            // Scan progress is put back to zero, so the next scan's progress display starts from
            // the beginning.
            ScanPercent = 0;
            PercentInternal = 0;

            PercentInternal = 0;
            // Runs once every result collection has been emptied. This way the memory flush and
            // the forced GC.Collect below can reclaim the objects that were just released.
            MultProcessUtil.FlushMemory();
            IsShowDataRevTip = false;
            // Drops the selected model and the filter view and hides the recover-to-device button,
            // so no view still points at results that were cleared.
            SelectedModel = null;
            ShowRecoverToDeviceBtn = Visibility.Collapsed;
            // Resets the running file-size total, so sizes found by the next scan are not added to
            // the old sum.
            _findFileSizeTmp = 0;
            Instance.DataFileterView = null;
            GC.Collect();
            // The only value this method returns is true.
            return true;
        }
    }
}
