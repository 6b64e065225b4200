/*
 * Estimates how many bytes the user's current selection will take when recovered to the PC, and
 * passes per-type item counts to DataRecoverVM while sending analytics reports. CalcSizeAndCount
 * walks the checked entries of DataTypeItems, then those of ThreePartDataTypeItems, and reads each
 * type's selection from that type's singleton view model. Media types add real byte sizes to a
 * running total. Record-style types only add a count, but they raise a flag that adds a fixed
 * 104857600 bytes to the result once. Attachment types hand the running total by reference to
 * GetAttachmentCount, and a "Type(count);" label built along the way goes into one closing report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TS.Foundation.Data.Backup;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.CallRecording;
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
using UltData.ViewModels.RecoverFromDevice;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.ViewModels.RecoverFromiTunes;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : AppService.VVM.ViewModelBase
    {
        #region 下一步
        /// <summary>
        /// Result is the selected media bytes plus 104857600 if any record-style type was selected.
        /// Example: two photos of 3000 and 5000 bytes plus some contacts give 8000 + 104857600 =
        /// 104865600. fromRightMenu only changes Label4 of the closing report.
        /// </summary>
        private long CalcSizeAndCount(bool fromRightMenu)
        {

            // Running byte total. Media cases add to it directly, and attachment cases add to it
            // through the ref parameter of GetAttachmentCount.
            long downloadSize = 0;
            // Once any record-style case sets this, it stays true. The fixed 104857600 is then
            // added once, however many such types are selected.
            bool isRequiredPwd = false;
            // Starts null, and C# string concatenation treats null as empty, so the first append
            // yields for example "Photos(3);". It stays null if no case below matches, and that
            // null is what Label1 carries.
            string fileCountGALable = null;

            // This "All" report is sent only when the whole list is select-all, in addition to the
            // per-type reports sent inside the loop.
            if (SelectAllSelectType == DataSelectedType.AllSelect)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FunctionRecoverType, GAction.RecoverType, GALabel.GetInstance().UserEntryFunctionalModules + "_" + "All");
            }

            // Partially selected types count as well as fully selected ones; only UnSelect is
            // skipped. A type with no case in the switch below only triggers the two reports.
            foreach (var dataModel in DataTypeItems.Where(x => !object.Equals(DataSelectedType.UnSelect, x.SelectedType)))
            {
                // Recomputed for every checked type. The multi-type report is suppressed whenever
                // IsBackRestoreModule returns true for this source.
                var dataTypeAll = GAHelper.GetAllCoreFuncSource();
                if (!GAHelper.IsBackRestoreModule(dataTypeAll))
                {
                    // Label1 carries the mapped name from ThereMap unless that mapping is
                    // GAShowDataType.None, in which case the SwitchType name itself is used.
                    var showMoreType = DataTypeMapHelper.ThereMap(dataModel.SwitchType);
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(dataTypeAll, null, 0, GACategory.FunctionRecoverType, GAction.Multiple, new Dictionary<string, string>() { { "Label1", (!object.Equals(GAShowDataType.None, showMoreType)) ? showMoreType.ToString() : dataModel.SwitchType.ToString() } });
                }

                var type = dataModel.SwitchType;
                // Per-type report whose label is the entry module joined to the type name, for
                // example "<module>_Photos".
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FunctionRecoverType, GAction.RecoverType,
                GALabel.GetInstance().UserEntryFunctionalModules + "_" + type.ToString());
                switch (type)
                {
                    case DataManageType.Photos:
                        {
                            // Deferred LINQ query. The foreach, Count and Sum each walk the
                            // filtered list again and reapply the IsSelected filter.
                            var photoSelected = PhotoManagerVM.Instance.ListPhotoFileter.Where(x => x.IsSelected);

                            foreach (var photoModel in photoSelected)
                            {
                                // Size precedence: use the recorded filesize when it is positive.
                                // Otherwise measure the original file if it exists on disk, else
                                // the thumbnail path; a photo with filesize 0 and no original file
                                // contributes its thumbnail's size.
                                if (photoModel.Data.filesize > 0)
                                {
                                    downloadSize += photoModel.Data.filesize;
                                }
                                else
                                {
                                    var fileExists = File.Exists(photoModel.Data.origin_file_path) ? photoModel.Data.origin_file_path : photoModel.Data.thumb_file_path;
                                    downloadSize += FileSizeHelper.GetSortSize(fileExists);
                                }
                            }
                            // The count and size handed to DataRecoverVM come from the FileSize
                            // property, not from the filesize values summed into downloadSize
                            // above, so the two totals are computed separately.
                            DataRecoverVM.Instance.AddFileCount(photoSelected.Count(), photoSelected.Sum(x => x.FileSize));
                            // Appends this type's selected count to the analytics label, for
                            // example "Photos(3);".
                            fileCountGALable += $"{type}({photoSelected.Count()});";
                            break;
                        }
                    case DataManageType.PhotoVideo:
                        {
                            // Same size precedence as photos (recorded size, then original file,
                            // then thumbnail), applied to the combined photo-and-video list.
                            var photoVideoSelected = PhotoVideoManageVM.Instance.ListPhotoVideoFileter.Where(x => x.IsSelected);

                            foreach (var photoModel in photoVideoSelected)
                            {
                                if (photoModel.Data.filesize > 0)
                                {
                                    downloadSize += photoModel.Data.filesize;
                                }
                                else
                                {
                                    var fileExists = File.Exists(photoModel.Data.origin_file_path) ? photoModel.Data.origin_file_path : photoModel.Data.thumb_file_path;
                                    downloadSize += FileSizeHelper.GetSortSize(fileExists);
                                }
                            }
                            DataRecoverVM.Instance.AddFileCount(photoVideoSelected.Count(), photoVideoSelected.Sum(x => x.FileSize));
                            fileCountGALable += $"{type}({photoVideoSelected.Count()});";
                            break;
                        }
                    case DataManageType.Videos:
                        {
                            // Videos use the item's own FileSize when it is positive, and
                            // otherwise measure the file at its Path.
                            var videos = VideoManagerVM.Instance.VideoList.Where(x => x.IsSelected);
                            foreach (var videoInfo in videos)
                            {
                                if (videoInfo.FileSize > 0)
                                {
                                    downloadSize += videoInfo.FileSize;
                                }
                                else
                                {
                                    downloadSize += FileSizeHelper.GetSortSize(videoInfo.Path);
                                }
                            }
                            DataRecoverVM.Instance.AddFileCount(videos.Count(), videos.Sum(x => x.FileSize));
                            fileCountGALable += $"{type}({videos.Count()});";
                            break;
                        }
                    case DataManageType.Music:
                        {
                            // Music follows the same rule as videos: stored FileSize first,
                            // measured file at Path only when that size is zero or less.
                            var musicInfos = MusicManagerVM.Instance.MusicList.Where(x => x.IsSelected);
                            foreach (var musicInfo in musicInfos)
                            {
                                if (musicInfo.FileSize > 0)
                                {
                                    downloadSize += musicInfo.FileSize;
                                }
                                else
                                {
                                    downloadSize += FileSizeHelper.GetSortSize(musicInfo.Path);
                                }
                            }
                            DataRecoverVM.Instance.AddFileCount(musicInfos.Count(), musicInfos.Sum(x => x.FileSize));
                            fileCountGALable += $"{type}({musicInfos.Count()});";
                            break;
                        }
                    // Contacts add no bytes and report a size of 0. They send an extra
                    // RecoverProportion report and set the password flag that adds the fixed
                    // amount.
                    case DataManageType.Contacts:
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverProportion, GAction.Contact, "RecoverToPC");
                        isRequiredPwd = true;
                        // Only contacts in the filtered list whose IsSelected is true are counted.
                        var contactsSelect = ContactsVM.Instance.ContactsFileterList.Count(x => x.IsSelected);
                        DataRecoverVM.Instance.AddFileCount(contactsSelect, 0);
                        fileCountGALable += $"{type}({contactsSelect});";
                        break;
                    case DataManageType.Messages:
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverProportion, GAction.Message, "RecoverToPC001");
                        isRequiredPwd = true;
                        // A chat counts once whenever its SelectedType is not UnSelect, so a
                        // partly selected conversation adds 1, the same as a fully selected one.
                        var messagesSelect = MessageVM.Instance.ChatsFileterList.Where(x => !object.Equals(DataSelectedType.UnSelect, x.SelectedType)).Count();
                        DataRecoverVM.Instance.AddFileCount(messagesSelect, 0);
                        fileCountGALable += $"{type}({messagesSelect});";
                        break;
                    case DataManageType.MessagesAttachment:
                        // GetAttachmentCount receives downloadSize by ref, so it can add
                        // attachment bytes to the running total; its return value becomes the
                        // count in the label. No AddFileCount call is made here for attachments.
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.MessageAttachItems)});";
                        break;

                    case DataManageType.CallHistory:
                        {
                            // Call history is a record-style type: it sets the fixed-amount flag,
                            // counts selected rows and reports a size of 0.
                            isRequiredPwd = true;
                            var callSelect = UltData.ViewModels.Manager.Call.CallVM.Instance.CallFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(callSelect, 0);
                            fileCountGALable += $"{type}({callSelect});";
                            break;
                        }
                    case DataManageType.Voicemails:
                        {
                            // Voicemail bytes come only from media_backup files that exist on
                            // disk. A selected voicemail whose file is missing adds 0 bytes but is
                            // still counted below.
                            var voiceMails = VoiceMailVM.Instance.VoiceMailFilterList.Where(x => x.IsSelected);
                            foreach (var voiceMailModel in voiceMails)
                            {
                                if (File.Exists(voiceMailModel.Data.media_backup))
                                {
                                    FileInfo fi = new FileInfo(voiceMailModel.Data.media_backup);
                                    downloadSize += fi.Length;
                                }
                            }
                            DataRecoverVM.Instance.AddFileCount(voiceMails.Count(), voiceMails.Sum(x => x.FileSize));
                            fileCountGALable += $"{type}({voiceMails.Count()});";
                            break;
                        }
                    case DataManageType.VoiceMemos:
                        {
                            var voiceMemos = VoiceMemoVM.Instance.VoiceMemoFilterList.Where(x => x.IsSelected);
                            foreach (var voiceMemoModel in voiceMemos)
                            {
                                // The recovery mode picks the size source: FromiTunes uses
                                // SortSize and FromDevice uses Data.filesize. In any other mode
                                // memos add no bytes, yet they are still counted and reported.
                                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                                {
                                    downloadSize += voiceMemoModel.SortSize;
                                }
                                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                                {
                                    downloadSize += voiceMemoModel.Data.filesize;
                                }

                            }

                            DataRecoverVM.Instance.AddFileCount(voiceMemos.Count(), voiceMemos.Sum(x => x.FileSize));
                            fileCountGALable += $"{type}({voiceMemos.Count()});";
                            break;
                        }
                    case DataManageType.Notes:
                        {
                            // Notes are record-style: flag set, selected notes counted, size 0.
                            isRequiredPwd = true;
                            var notesSelect = NoteVM.Instance.NoteFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(notesSelect, 0);
                            fileCountGALable += $"{type}({notesSelect});";
                            break;
                        }
                    case DataManageType.NotesAttachment:
                        // Note attachments use the same by-ref attachment path as message
                        // attachments.
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.NotesAttachItems)});";
                        break;
                    case DataManageType.Calculator:
                        {
                            // Only items whose IsSelected equals true are counted, because the
                            // comparison goes through object.Equals.
                            isRequiredPwd = true;
                            var calculatorSelect =
                            CalculatorVM.Instance.FilterList.Count(x => object.Equals(true, x.IsSelected));
                            DataRecoverVM.Instance.AddFileCount(calculatorSelect, 0);
                            fileCountGALable += $"{type}({calculatorSelect});";
                            break;
                        }
                    case DataManageType.CalculatorMathNotes:
                        {
                            // Math notes come from CalculatorMathNotesVM's own filter list and are
                            // counted apart from calculator records.
                            isRequiredPwd = true;
                            var calculatorMathNotesSelect = CalculatorMathNotesVM.Instance.NoteFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(calculatorMathNotesSelect, 0);
                            fileCountGALable += $"{type}({calculatorMathNotesSelect});";
                            break;
                        }
                    case DataManageType.CalculatorAttachement:
                        // Calculator attachments go through GetAttachmentCount like the other
                        // attachment types.
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.CalculatorAttachementItems)});";
                        break;
                    case DataManageType.CallRecording:
                        {
                            // Call recordings are counted from CalculatorVM's sibling,
                            // CallRecordingVM, using its NoteFilterList.
                            isRequiredPwd = true;
                            var recordingSelect = CallRecordingVM.Instance.NoteFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(recordingSelect, 0);
                            fileCountGALable += $"{type}({recordingSelect});";
                            break;
                        }
                    case DataManageType.CallRecordingAttachment:
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.CallRecordingAttachementItems)});";
                        break;
                    case DataManageType.Reminders:
                        {
                            isRequiredPwd = true;
                            // Reminders are record-style: flag set, selected items counted, size
                            // 0.
                            var remindersSelect = RemindersVM.Instance.ReminderFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(remindersSelect, 0);
                            fileCountGALable += $"{type}({remindersSelect});";
                            break;
                        }
                    case DataManageType.RemindersAttachment:
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.ReminderAttachItems)});";
                        break;
                    case DataManageType.Calendars:
                        {
                            isRequiredPwd = true;
                            // Calendars follow the same record-style rule as reminders.
                            var calendarsSelect =
                            CalendarVM.Instance.CalendarFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(calendarsSelect, 0);
                            fileCountGALable += $"{type}({calendarsSelect});";
                            break;
                        }
                    case DataManageType.CalendarsAttachment:
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.CalendarAttachItems)});";
                        break;
                    case DataManageType.SafariHistory:
                        {
                            isRequiredPwd = true;
                            // Safari history and bookmarks are counted from separate view models,
                            // and each sets the flag.
                            var safariHistorySelect =
                            SafariHistoryVM.Instance.SafariHistoryFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(safariHistorySelect, 0);
                            fileCountGALable += $"{type}({safariHistorySelect});";
                            break;
                        }
                    case DataManageType.Bookmarks:
                        {
                            isRequiredPwd = true;
                            var safariBookmarksSelect = SafariBookmarkVM.Instance.SafariBookmarkFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(safariBookmarksSelect, 0);
                            fileCountGALable += $"{type}({safariBookmarksSelect});";
                            break;
                        }
                    case DataManageType.FaceTime:
                        {
                            isRequiredPwd = true;
                            // FaceTime entries are counted from their filter list; no bytes are
                            // added.
                            var faceTimeSelect = FaceTimeVM.Instance.FaceTimeFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(faceTimeSelect, 0);
                            fileCountGALable += $"{type}({faceTimeSelect});";
                            break;
                        }
                    case DataManageType.iCloud:
                        {
                            // The flag is set before the lookup, so it stays set even when the
                            // continue below skips this type.
                            isRequiredPwd = true;
                            var item = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
                            // continue moves on to the next checked data type, so a missing iCloud
                            // entry gives no count and no label part. The reports above have
                            // already been sent by this point.
                            if (item is null) continue;

                            // Sums, over FilterList entries whose IsChecked is anything but false,
                            // the items that are iCloudFileModel with IsSelected true. Example:
                            // one unchecked entry with 5 selected files and one checked entry with
                            // 2 give 2.
                            var driveSelect = item.FilterList.Where(x => !object.Equals(false, x.IsChecked)).Sum(x => x.ItemsFilter.Count(o => (o is iCloudFileModel co) && object.Equals(true, co.IsSelected)));
                            DataRecoverVM.Instance.AddFileCount(driveSelect, 0);
                            // The label part gets a "Drive" suffix, for example "iCloudDrive(2);".
                            fileCountGALable += $"{type}Drive({driveSelect});";
                            break;
                        }
                }
            }

            // Second pass over the third-party types, with the same UnSelect filter and the same
            // two reports per type as the first loop.
            foreach (var dataModel in ThreePartDataTypeItems.Where(x => !object.Equals(DataSelectedType.UnSelect, x.SelectedType)))
            {
                var dataTypeAll = GAHelper.GetAllCoreFuncSource();
                if (!GAHelper.IsBackRestoreModule(dataTypeAll))
                {
                    var showMoreType = DataTypeMapHelper.ThereMap(dataModel.SwitchType);
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(dataTypeAll, null, 0, GACategory.FunctionRecoverType, GAction.Multiple, new Dictionary<string, string>() { { "Label1", (!object.Equals(GAShowDataType.None, showMoreType)) ? showMoreType.ToString() : dataModel.SwitchType.ToString() } });
                }

                var type = dataModel.SwitchType;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FunctionRecoverType, GAction.RecoverType, GALabel.GetInstance().UserEntryFunctionalModules + "_" + type.ToString());
                switch (type)
                {
                    case DataManageType.AppPhotos:
                        {
                            // p totals the selected photos across every checked app, for use in
                            // the label.
                            var p = 0;
                            // AppDataItems must contain an AppPhoto entry, since the
                            // FirstOrDefault result is dereferenced directly. Apps are included
                            // when their IsChecked is anything but false.
                            foreach (var appDataVm in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto).AppTypes.Where(appType => appType.IsChecked != false))
                            {
                                // Cast throws if an item is of another type. Null elements pass
                                // Cast and are then dropped by the null check.
                                var pp = appDataVm.Items.Cast<AttachPhotoModel>().Where(x => x != null && x.IsSelected);
                                foreach (var attachPhotoModel in pp)
                                {
                                    // With no Data the path is null, and File.Exists(null) returns
                                    // false, so such items add no bytes but are still counted.
                                    if (File.Exists(attachPhotoModel.Data?.backup_path))
                                    {
                                        FileInfo fi = new FileInfo(attachPhotoModel.Data?.backup_path);
                                        downloadSize += fi.Length;
                                    }
                                }
                                // AddFileCount is called once per app, with the sum of SortSize.
                                // Example: apps with 3 and 4 selected photos give two calls and a
                                // label of "AppPhotos(7);".
                                DataRecoverVM.Instance.AddFileCount(pp.Count(), pp.Sum(x => x.SortSize));
                                p += pp.Count();
                            }
                            fileCountGALable += $"{type}({p});";
                            break;
                        }
                    case DataManageType.AppVideos:
                        {
                            var p = 0;
                            // Same per-app scheme as app photos, for the AppVideo entry; that
                            // entry must exist, for the same reason.
                            foreach (var appDataVm in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo).AppTypes.Where(appType => appType.IsChecked != false))
                            {
                                var pp = appDataVm.Items.Cast<AttachVideoModel>().Where(x => x != null && x.IsSelected);
                                foreach (var attachAudioModel in pp)
                                {
                                    if (File.Exists(attachAudioModel.Data?.backup_path))
                                    {
                                        FileInfo fi = new FileInfo(attachAudioModel.Data?.backup_path);
                                        downloadSize += fi.Length;
                                    }
                                }
                                DataRecoverVM.Instance.AddFileCount(pp.Count(), pp.Sum(x => x.SortSize));
                                p += pp.Count();

                            }

                            fileCountGALable += $"{type}({p});";
                            break;
                        }
                    case DataManageType.AppAudios:
                        {
                            var p = 0;
                            // Same per-app scheme for the AppAudio entry: bytes come from existing
                            // backup files and the count from SortSize.
                            foreach (var appDataVm in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio).AppTypes.Where(appType => appType.IsChecked != false))
                            {
                                var pp = appDataVm.Items.Cast<AttachAudioModel>().Where(x => x != null && x.IsSelected);
                                foreach (var attachAudioModel in pp)
                                {
                                    if (File.Exists(attachAudioModel.Data?.backup_path))
                                    {
                                        FileInfo fi = new FileInfo(attachAudioModel.Data?.backup_path);
                                        downloadSize += fi.Length;
                                    }
                                }
                                DataRecoverVM.Instance.AddFileCount(pp.Count(), pp.Sum(x => x.SortSize));
                                p += pp.Count();
                            }
                            fileCountGALable += $"{type}({p});";
                            break;
                        }
                    case DataManageType.AppDocuments:
                        {
                            var p = 0;
                            // Same per-app scheme for the AppDocument entry.
                            foreach (var appDataVm in
                            AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument).AppTypes.Where(appType => appType.IsChecked != false))
                            {
                                var pp = appDataVm.Items.Cast<AttachDocumentModel>().Where(x => x != null && x.IsSelected);

                                foreach (var attachDocumentModel in pp)
                                {
                                    if (File.Exists(attachDocumentModel.Data?.backup_path))
                                    {
                                        FileInfo fi = new FileInfo(attachDocumentModel.Data?.backup_path);
                                        downloadSize += fi.Length;
                                    }
                                }
                                DataRecoverVM.Instance.AddFileCount(pp.Count(), pp.Sum(x => x.SortSize));
                                p += pp.Count();
                            }
                            fileCountGALable += $"{type}({p});";
                            break;
                        }
                    case DataManageType.WhatsApp:
                        {
                            // WhatsApp chats are counted from the currently selected account's
                            // chat list, and any SelectedType other than UnSelect counts.
                            isRequiredPwd = true;
                            var whatsAppSelect =
                            WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => !object.Equals(DataSelectedType.UnSelect, x.SelectedType))
                            .Count();
                            DataRecoverVM.Instance.AddFileCount(whatsAppSelect, 0);
                            fileCountGALable += $"{type}({whatsAppSelect});";
                            break;
                        }
                    case DataManageType.WhatsAppAttachment:
                        // WhatsApp attachments add bytes through the same by-ref call.
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.WhatsAppAttachItems)});";
                        break;
                    case DataManageType.KakaoTalk:
                        {
                            // KakaoTalk uses the same selected-account chat count as WhatsApp.
                            isRequiredPwd = true;
                            var kakaoTalkSelect =
                            KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.Where(x => !object.Equals(DataSelectedType.UnSelect, x.SelectedType))
                            .Count();
                            DataRecoverVM.Instance.AddFileCount(kakaoTalkSelect, 0);
                            fileCountGALable += $"{type}({kakaoTalkSelect});";
                            break;
                        }
                    case DataManageType.KakaoTalkAttachment:
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.KakaoTalkAttachItems)});";
                        break;
                    case DataManageType.Instagram:
                        {
                            // Instagram uses the same selected-account chat count.
                            isRequiredPwd = true;
                            var instagramSelect =
                            InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => !object.Equals(DataSelectedType.UnSelect, x.SelectedType))
                            .Count();
                            DataRecoverVM.Instance.AddFileCount(instagramSelect, 0);
                            fileCountGALable += $"{type}({instagramSelect});";
                            break;
                        }
                    case DataManageType.InstagramAttachment:
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.InstagramAttachItems)});";
                        break;
                    case DataManageType.ViberCall:
                        {
                            isRequiredPwd = true;
                            // Viber calls are counted from their own filter list and are separate
                            // from Viber chats below.
                            var viberCallSelect = ViberCallVM.Instance.ViberCallFilterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(viberCallSelect, 0);
                            fileCountGALable += $"{type}({viberCallSelect});";
                            break;
                        }
                    case DataManageType.Viber:
                        {
                            isRequiredPwd = true;
                            // Viber chats are counted from the selected account's chat list.
                            var viberSelect =
                            ViberAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => !object.Equals(DataSelectedType.UnSelect, x.SelectedType))
                            .Count();
                            DataRecoverVM.Instance.AddFileCount(viberSelect, 0);
                            fileCountGALable += $"{type}({viberSelect});";
                            break;
                        }
                    case DataManageType.ViberAttachment:
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.ViberAttachItems)});";
                        break;
                    case DataManageType.Line:
                        {
                            isRequiredPwd = true;

                            var lineSelect = 0;

                            // If the LINE entry in ThreePartDataTypeItems is AllSelect, every chat
                            // of every account is counted. Otherwise only the selected account's
                            // chosen chats are counted; a missing entry yields null and falls to
                            // the else branch.
                            if (object.Equals(DataSelectedType.AllSelect,
                            ThreePartDataTypeItems.FirstOrDefault(x => object.Equals(BackupOptionType.LINE, x.DataType))?.SelectedType))
                            {
                                // Example: two accounts holding 10 and 5 items give 15.
                                lineSelect = LineAccountVM.Instance.AccountItems.Sum(x => x.Items.Count);
                            }
                            else
                            {
                                lineSelect = LineAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => !object.Equals(DataSelectedType.UnSelect, x.SelectedType)).Count();
                            }
                            DataRecoverVM.Instance.AddFileCount(lineSelect, 0);
                            fileCountGALable += $"{type}({lineSelect});";
                        }
                        // This break sits outside the block, which is equivalent to the other
                        // cases.
                        break;
                    case DataManageType.LineAttachment:
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.LineAttachItems)});";
                        break;
                    case DataManageType.Messenger:
                        {
                            isRequiredPwd = true;
                            // Messenger counts selected entries of its contacts filter list.
                            var messageSelect =
                            MessengerVM.Instance.ContactsFileterList.Count(x => x.IsSelected);
                            DataRecoverVM.Instance.AddFileCount(messageSelect, 0);
                            fileCountGALable += $"{type}({messageSelect});";
                            break;
                        }
                    case DataManageType.WeChat:
                        {
                            isRequiredPwd = true;
                            // WeChat uses the same selected-account chat count as the other chat
                            // apps.
                            var weChatSelect = WeChatAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => !object.Equals(DataSelectedType.UnSelect, x.SelectedType)).Count();
                            DataRecoverVM.Instance.AddFileCount(weChatSelect, 0);
                            fileCountGALable += $"{type}({weChatSelect});";
                            break;
                        }
                    case DataManageType.WeChatAttachment:
                        // WeChat attachments go through GetAttachmentCount like the other
                        // attachment types.
                        fileCountGALable += $"{type}({GetAttachmentCount(ref downloadSize, AttachmentsVM.Instance.WeChatAttachItems)});";
                        break;
                }
            }

            // This closing report is sent once, after both loops, and is suppressed in the
            // back-restore module. Label1 is the full list, for example "Photos(3);Contacts(12);".
            var dataTypeAll1 = GAHelper.GetAllCoreFuncSource();
            if (!GAHelper.IsBackRestoreModule(dataTypeAll1))
            {
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(dataTypeAll1, null, 0, GACategory.DataRecover, GAction.ClickRecover, new Dictionary<string, string>() { { "Label1", fileCountGALable }, { "Label2", "PC" }, { "Label3", iCloudListVM.Instance.IsScanLocalFileGA }, { "Label4", fromRightMenu == true ? "RightClick" : "Recover" } });
            }
            // Example: 8000 media bytes plus any record-style type returns 104865600; without one
            // it returns 8000.
            return downloadSize + (isRequiredPwd == true ? 104857600 : 0);
        }
        #endregion
    }
}
