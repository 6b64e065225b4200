/*
 * Turns the user's data-type choices into bit masks, counts and scan-type lists for a device
 * backup, runs the export and backup work on a background task, handles the backup's return code,
 * and sends analytics events about the choices. GetDataTypeDetail reads DataTypeItems and
 * ThreePartDataTypeItems and refills the shared ScanDataTypeIOS13 and ScanDataTypeOthers lists, so
 * it must run before anything reads those lists. DoBackup hands its masks to
 * ExportVoiceMemo_Photos on a new task. StartBackup runs the helper's backup, reports the code,
 * and shows a dialog for some failures unless m_bStopped is set. It then sets BackupFinished and
 * chooses the next step from BackupSolution and EncryptMode. GA_StartScan and GA_ClickScanBut
 * report the current choices, and GA_StartScan also stamps _startBackupTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UltData.Views;
using UltDataLibs.DataAnalysis;
using UltData.ViewModels;
using UltData.Manager;
using UltData.Enum;
using TS.Service.Core;
using AppService.VVM;
using UltData.ViewModels.RecoverFromiTunes;
using UltData.Dialogs;
using UltData.ViewModels.RecoverFromiCloud;
using TS.Foundation.Data.Device;
using TS.Foundation.Data.Backup;
using UltData.Helper;
using TS.Foundation.Message;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Foundation;
using AppService.Core;
using TS.Common.Helper;

using MEF = System.ComponentModel.Composition;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using CYSAREX.Preview;
using System.IO;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonRegister;
using TS.Common;
using Array = System.Array;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, IProgressor
        , IHandle<iTunesBackupDecryptBeginMessage>
        , IHandle<iTunesBackupDecryptEndMessage>
        , IHandle<iTunesBackupDecryptProgressMessage>
        , IHandle<iTunesBackupDecryptErrorMessage>
    {
        // 分析数据
        private void GetDataTypeDetail(out uint typeIOS13, out uint typeOthers, out uint nIOS13, out uint nOthers)
        {
            // Every call zeroes all four outputs and clears both scan lists, so the result is
            // rebuilt from the current choices each time. typeIOS13 and nIOS13 collect the
            // device-app and backup-files types, and typeOthers and nOthers collect the rest. A
            // counter rises only when a type is added with its own increment. A bit ORed in as a
            // side effect, such as Attachment for WhatsApp, changes the mask but not the count.
            typeIOS13 = 0;
            typeOthers = 0;
            nIOS13 = 0;
            nOthers = 0;

            ScanDataTypeIOS13.Clear();
            ScanDataTypeOthers.Clear();

            // Photos, the photo library's videos, TV videos, music and voice memos set the bits
            // ScanDataFromDevice reads to export them from the device. The photo library is one
            // scan for both photo items; ExportVoiceMemo_Photos takes its types and the voice memo
            // type out of the list once the files are exported.
            var photoType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Photos);
            if (true == photoType?.IsSelected)
            {
                typeOthers |= (uint)photoType.DataType;
                nOthers++;
            }
            var photoVideoType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.PhotoVideo);
            if (true == photoVideoType?.IsSelected)
            {
                typeOthers |= (uint)photoVideoType.DataType;
                nOthers++;
            }
            // The album scan types are added once, under either photo item. For example, with
            // Photos and PhotoVideo both selected, typeOthers is Photos|PhotoVideo and nOthers is
            // 2, but the list gains OldAlbum and ProcessedPhoto only once.
            if (true == photoType?.IsSelected || true == photoVideoType?.IsSelected)
            {
                ScanDataTypeOthers.Add(EnumScanType.OldAlbum);
                ScanDataTypeOthers.Add(EnumScanType.ProcessedPhoto);
            }
            // TV videos and music add only their bits and counts, with no scan type. Here, as with
            // the photo items, the bits are what the export step reads.
            var tvVideoType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Videos);
            if (true == tvVideoType?.IsSelected)
            {
                typeOthers |= (uint)tvVideoType.DataType;
                nOthers++;
            }
            var musicType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Music);
            if (true == musicType?.IsSelected)
            {
                typeOthers |= (uint)musicType.DataType;
                nOthers++;
            }
            var voiceMemoType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.VoiceMemos);
            if (true == voiceMemoType?.IsSelected)
            {
                typeOthers |= (uint)voiceMemoType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.VoiceMemos);
            }
            var calendarType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Calendar);
            if (calendarType.IsSelected)
            {
                typeOthers |= (uint)calendarType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.calendar);
            }
            var remindersType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Reminders);
            if (remindersType.IsSelected)
            {
                typeOthers |= (uint)remindersType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.Reminders);
            }
            var bookMarkType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Bookmark);
            // Types the two lists may not hold (Bookmark, History, Attachment, the chat apps and
            // others) are tested through ?. so that a missing item is simply skipped, because
            // FirstOrDefault returns null when nothing matches.
            if (true == bookMarkType?.IsSelected)
            {
                typeOthers |= (uint)bookMarkType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.SafariBookmark);
            }
            var historyType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.History);
            if (true == historyType?.IsSelected)
            {
                typeOthers |= (uint)historyType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.SafariHistory);
            }
            var noteType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Note);
            if (noteType.IsSelected)
            {
                typeOthers |= (uint)noteType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.note);
            }
            var calculatorType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Calculator);
            if (true == calculatorType?.IsSelected)
            {
                typeOthers |= (uint)calculatorType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.ST_Calculator);
            }
            var attachmentType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Attachment);
            if (true == attachmentType?.IsSelected)
            {
                typeOthers |= (uint)attachmentType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.notes_attachment);
            }
            var whatsAppType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.WhatsApp);
            if (true == whatsAppType?.IsSelected)
            {
                // Along with its own bit, count and scan type, WhatsApp also ORs in the Attachment
                // bit, without a count or the notes_attachment scan type. Because this is a
                // bitwise OR, it changes nothing if Attachment was already selected.
                typeOthers |= (uint)whatsAppType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.whatsapp);
                typeOthers |= (uint)BackupOptionType.Attachment;
            }
            var lineType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Line);
            if (true == lineType?.IsSelected)
            {
                // Line does the same as WhatsApp: its own bit, count and scan type, plus the
                // Attachment bit with no count.
                typeOthers |= (uint)lineType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.line);
                typeOthers |= (uint)BackupOptionType.Attachment;
            }
            var messageAndAttachmentType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (uint)BackupOptionType.MessageAndAttachment);
            if (true == messageAndAttachmentType?.IsSelected)
            {
                // When MessageAndAttachment is selected, the Message bit and the message scan type
                // are added as well, whatever the Message item's own selection is. nOthers rises
                // by 2 here, and the Message item is not checked again in the else branch.
                typeOthers |= (uint)messageAndAttachmentType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.app_attachmemnt);
                var messageType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Message);
                typeOthers |= (uint)messageType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.message);
            }
            else
            {
                // This item is found by SwitchType, not by DataType like the others. If call
                // recording is selected, the message scan type is added under the call-recording
                // bit, and the Message item is not consulted. For example, with call recording and
                // Message both selected, nOthers rises by 1 and the Message bit stays clear.
                var callRecordingType = DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CallRecording);
                if (callRecordingType.IsSelected)
                {
                    typeOthers |= (uint)callRecordingType.DataType;
                    nOthers++;
                    ScanDataTypeOthers.Add(EnumScanType.message);
                }
                else
                {
                    var messageType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Message);
                    if (messageType.IsSelected)
                    {
                        typeOthers |= (uint)messageType.DataType;
                        nOthers++;
                        ScanDataTypeOthers.Add(EnumScanType.message);
                    }
                }
            }
            var contactType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Contact);
            if (contactType.IsSelected)
            {
                typeOthers |= (uint)contactType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.contacts);
            }
            var callHistoryType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.CallHistory);
            if (true == callHistoryType?.IsSelected)
            {
                typeOthers |= (uint)callHistoryType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.callhistory);
            }
            // FaceTime calls come from the call history scan.
            var faceTimeType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.FaceTime);
            if (true == faceTimeType?.IsSelected)
            {
                typeOthers |= (uint)faceTimeType.DataType;
                nOthers++;
                // The Contains check keeps callhistory in the list once when both Call History and
                // FaceTime are selected. Both still count, so nOthers rises by 2 for that pair.
                if (!ScanDataTypeOthers.Contains(EnumScanType.callhistory))
                {
                    ScanDataTypeOthers.Add(EnumScanType.callhistory);
                }
            }
            var voicemailType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Voicemail);
            if (true == voicemailType?.IsSelected)
            {
                typeOthers |= (uint)voicemailType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.VoiceMail);
            }
            var wechatType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Wechat);
            if (true == wechatType?.IsSelected)
            {
                typeOthers |= (uint)wechatType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.wechat);
            }
            var deviceType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.DeviceApp);
            if (null != deviceType && deviceType.IsSelected)
            {
                // Device apps go to the iOS13 outputs instead of the others. Like the chat apps,
                // they also OR in the Attachment bit without counting it.
                typeIOS13 |= (uint)deviceType.DataType;
                nIOS13++;
                ScanDataTypeIOS13.Add(EnumScanType.APP);
                typeIOS13 |= (uint)BackupOptionType.Attachment;
            }
            var deviceMusicType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.DeviceAppMusic);
            if (null != deviceMusicType && deviceMusicType.IsSelected)
            {
                typeIOS13 |= (uint)deviceMusicType.DataType;
                nIOS13++;
                // DeviceApp and DeviceAppMusic both add EnumScanType.APP with no Contains check.
                // With both selected, ScanDataTypeIOS13 holds APP twice, while nIOS13 is 2.
                ScanDataTypeIOS13.Add(EnumScanType.APP);
                typeIOS13 |= (uint)BackupOptionType.Attachment;
            }
            var backupFilesType = DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.BackupFiles);
            if (null != backupFilesType && backupFilesType.IsSelected)
            {
                // Backup files is the third type that goes to the iOS13 outputs. Everything after
                // it returns to typeOthers.
                typeIOS13 |= (uint)backupFilesType.DataType;
                nIOS13++;
                ScanDataTypeIOS13.Add(EnumScanType.BackupFiles);
            }
            var appPhotoType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.AppPhoto);
            if (appPhotoType.IsSelected)
            {
                // One AppPhoto selection expands into four types: photo, video, audio and
                // document. Each gets its own bit, count increment and scan type, so selecting it
                // alone gives nOthers 4 and four entries in ScanDataTypeOthers.
                typeOthers |= (uint)appPhotoType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.app_photo);
                typeOthers |= (uint)BackupOptionType.AppVideo;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.app_video);
                typeOthers |= (uint)BackupOptionType.AppAudio;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.app_audio);
                typeOthers |= (uint)BackupOptionType.AppDocument;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.app_document);
            }
            var viberType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Viber);
            if (viberType.IsSelected)
            {
                typeOthers |= (uint)viberType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.viber);
            }
            var instagramType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Instagram);
            if (true == instagramType?.IsSelected)
            {
                typeOthers |= (uint)instagramType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.Instagram);
            }
            var kakaoTalkType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.KakaoTalk);
            if (true == kakaoTalkType?.IsSelected)
            {
                typeOthers |= (uint)kakaoTalkType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.KakaoTalk);
            }
            var kikType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Kik);
            if (true == kikType?.IsSelected)
            {
                typeOthers |= (uint)kikType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.kik);
            }
            var skypeType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Skype);
            if (true == skypeType?.IsSelected)
            {
                typeOthers |= (uint)skypeType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.skype);
                typeOthers |= (uint)calendarType.DataType;
            }
            var tangoType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Tango);
            if (true == tangoType?.IsSelected)
            {
                typeOthers |= (uint)tangoType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.tango);
            }
            var messengerType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Messenger);
            if (messengerType.IsSelected)
            {
                typeOthers |= (uint)messengerType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.messenger);
            }
            var qqType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.QQ);
            if (true == qqType?.IsSelected)
            {
                typeOthers |= (uint)qqType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.qq);
            }
            var snapchatType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Snapchat);
            if (true == snapchatType?.IsSelected)
            {
                typeOthers |= (uint)snapchatType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.snapchat);
            }
            var hikeType = ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.Hike);
            if (true == hikeType?.IsSelected)
            {
                typeOthers |= (uint)hikeType.DataType;
                nOthers++;
                ScanDataTypeOthers.Add(EnumScanType.hike);
            }
        }

        private void DoBackup(uint uiDataType, bool bGetVoiceMemo, bool bGetPhotos, bool bChangeView, int iBackupType, bool EncryptMode = false, uint uiSecondDataType = 0)
        {
            // The task is created and then started, so the continuation is attached before it can
            // run. The caller returns at once while the export and backup run in the background.
            // The arguments are passed straight through to ExportVoiceMemo_Photos, and
            // uiSecondDataType defaults to 0 when left out.
            Task t = new Task(() =>
            {
                Thread.Sleep(100); // wait for thread run, because long operation

                // The voice memos and photos are exported first; the backup and its analysis
                // follow from there.
                ExportVoiceMemo_Photos(bGetVoiceMemo, bGetPhotos, uiSecondDataType, EncryptMode, uiDataType, iBackupType);
            });
            t.ContinueWith((e) =>
            {
            });
            t.Start();
        }

        private void StartBackup(bool EncryptMode, DeviceMode curMode, double dbAnalysisRatio, DeviceBackupHelper backupHelper)
        {
            // This blocks until the helper's backup returns. The integer it returns is treated as
            // an error code, with 0 as success, and is kept as a string in _errorCode.
            int iBackupRet = backupHelper.StartBackup();
            _errorCode = iBackupRet.ToString();
            try
            {
                // On a failed run in from-device mode with a device object present, the report
                // carries the device type, product version and code. Otherwise, including on
                // success, it carries only the code. The try keeps an analytics error from
                // stopping the post-backup handling below.
                if (iBackupRet != 0 && MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromDevice && null != DeviceManager.GetInstance().GetCurDeviceObj())
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ScanErrorCode, $"{((IDeviceContext)DeviceManager.GetInstance().GetCurDeviceObj()).DeviceType}&{DeviceManager.GetInstance().GetCurDeviceObj().Property.ProductVersion}&error{iBackupRet}");
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ScanErrorCode, $"error{iBackupRet}");
                }
            }
            catch (Exception)
            {
                Logger.Error("SendGA");
            }
            backupHelper.DeleteEvents();

            // BackupFinished is set and any password prompt is force-closed before a result dialog
            // opens, so a pending prompt is not left over the failure views.
            BackupFinished = true;
            ShowInputPwdDialog.ForceCloseWindow();
            Logger.Info("Backup return " + iBackupRet.ToString() + ", " + FinalBackupPath);
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BackupCode, iBackupRet.ToString());
            // Solution 2 without encryption, or solution 5 with it, counts as a second backup
            // completing. Any other combination reports BackupComplete. Both events are sent
            // whatever iBackupRet is.
            if (BackupSolution == 2 && !EncryptMode)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.SecondBackupComplete);
            }
            else if (BackupSolution == 5 && EncryptMode)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.SecondBackupComplete);
            }
            else
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BackupComplete);
            }
            // The free space on the save path decides whether codes 11, 28 and 33 are shown as a
            // disk-space problem. The threshold 1024 * 1024 * 100 is 104,857,600.
            long freeSpace = DiskHelper.GetSpecifyDirectoryFreeSpace(DiskSpaceHelper.GetUltdataSavePath());
            DeviceMode curdeviceMode = DeviceManager.GetInstance().GetCurDeviceMode();
            // Because this is an else-if chain, at most one dialog opens, and none does when
            // m_bStopped is set. Each dialog is created through Execute.OnUIThread. Code 20 also
            // needs a known device mode. Codes 11, 28 and 33 with enough free space fall through
            // to the generic failure dialog. For example, code 28 with 500 MB free shows
            // BackFailureDialogView.
            if (iBackupRet == 20 && curdeviceMode != DeviceMode.Unknown && !m_bStopped)
            {
                Execute.OnUIThread(() =>
                {
                    InterceptMessageView interceptMessageView = new InterceptMessageView();
                    interceptMessageView.ShowDialog();
                });
            }
            else if (iBackupRet == 23 && !m_bStopped)// iphone没有备份文件
            {
                Execute.OnUIThread(() =>
                {

                    NoBackFileView noback = new NoBackFileView();
                    noback.ShowDialog();

                });
            }
            else if ((iBackupRet == 11 || iBackupRet == 28 || iBackupRet == 33) && freeSpace < 1024 * 1024 * 100 && !m_bStopped)
            {
                Execute.OnUIThread(() =>
                {
                    //提示信息
                    FreeDiskDialogView freeDiskDilog = new FreeDiskDialogView();
                    freeDiskDilog.ShowDialog();
                });
            }
            else if (iBackupRet != 0 && !m_bStopped)
            {
                Execute.OnUIThread(() =>
                {
                    //失败
                    BackFailureDialogView backFailure = new BackFailureDialogView();
                    backFailure.ShowDialog();
                });
            }

            // For solution 0, or solution 2 in encrypt mode, a failed backup goes back to the data
            // view at once and skips the decryption.
            if (BackupSolution == 0 || (EncryptMode && BackupSolution == 2))
            {
                if (iBackupRet != 0)
                {
                    BeginShowDataView();
                    return;
                }
                // On success, a BackupFileInfo is built from FinalBackupPath, using the folder's
                // size on disk. IsEncrypted is set to true for every backup on this path.
                BackupFileInfo bfi = new BackupFileInfo();
                bfi.Path = FinalBackupPath;
                bfi.Size = (ulong)DiskHelper.GetFolderSize(FinalBackupPath);
                bfi.IsEncrypted = true;

                // The encrypted backup is decrypted with the user's password and then analysed.
                Execute.OnUIThread(new DecryptAndAnalyse { bfi = bfi, context = new AnalysisContext { owner = this, dbAnalysisRatio = dbAnalysisRatio } }.Run);
            }
            else if (BackupSolution == 3 || (EncryptMode && BackupSolution == 5))
            {
                // When the device mode is anything other than Unknown, this logs curMode and
                // returns without going further. The data view is opened only if the main view is
                // a DataManageView.
                if (DeviceManager.GetInstance().GetCurDeviceMode() != DeviceMode.Unknown)
                {
                    Logger.Info("DoBackup abort because of no device: " + curMode.ToString());

                    if (MainViewModel.Instance.MainView is DataManageView)
                    {
                        BeginShowDataView();
                    }
                    return;
                }

                Execute.OnUIThread(() =>
                {
                });
            }
            else if (BackupSolution == 1 || BackupSolution == 4)
            {
                // For solutions 1 and 4, the data view opens here only if the analysis has already
                // finished. Otherwise this method does nothing more.
                if (AnalysisFinished)
                {
                    BeginShowDataView();
                }
            }
        }


        /// <summary>
        /// 根据选择了的数据，用于发GA
        /// </summary>
        private void GA_StartScan(CoreFunc coreFunc)
        {
            // isNormal is true when any of the SMS, iMessage or CallRecording items exists and is
            // selected. A missing item counts as not selected.
            DataModel firstData1 = Instance.DataTypeItems.FirstOrDefault(x => x.DataType == BackupOptionType.SMS);
            DataModel firstData2 = Instance.DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.iMessage);
            DataModel firstData3 = Instance.DataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)BackupOptionType.CallRecording);
            bool isNormal = false;
            if (firstData1 != null && firstData1.IsSelected)
                isNormal = true;
            else if (firstData2 != null && firstData2.IsSelected)
                isNormal = true;
            else if (firstData3 != null && firstData3.IsSelected)
                isNormal = true;
            // isSpecial is true if any selected standard item is something other than those three.
            // isThree is true if any third-party item is selected. Together they form isBoth.
            bool isSpecial = Instance.DataTypeItems.Where(a => a.IsSelected)
                .Any(n => n.DataType != BackupOptionType.SMS && (int)n.DataType != (int)BackupOptionType.iMessage && (int)n.DataType != (int)BackupOptionType.CallRecording);
            bool isThree = Instance.ThreePartDataTypeItems.Where(b => b.IsSelected).Any();
            bool isBoth = isSpecial || isThree;
            // For an iTunes scan, the name comes from the selected backup's info through
            // null-propagation, so it can be null. Any other core function uses the current device
            // model.
            string deviceName = (CoreFunc.Device_iTunes == coreFunc ? BackupBrowserViewModel.Instance?.ViewData?.SelectedInfo?.Info?.Name : DeviceManager.GetInstance().GetCurDeviceModel());
            string type = string.Empty;
            // The label is chosen from the two flags. For example, SMS plus WhatsApp sets both
            // flags and gives "Both_NAS", and SMS alone gives "Only_Special". With nothing
            // selected, type stays empty.
            if (isNormal && isBoth)
            {
                type = "Both_NAS";
            }
            else if (isNormal)
            {
                type = "Only_Special";
            }
            else if (isBoth)
            {
                type = "Only_Normal";
            }

            // The label lists the SwitchType of every selected item, standard items first and then
            // third-party ones. string.Join turns the enum values into their names, separated by
            // semicolons, for example "Calculator;AppPhotos".
            List<DataManageType> labelList = new List<DataManageType>();
            labelList.AddRange(Instance.DataTypeItems.Where(x => x.IsSelected).Select(x => x.SwitchType));
            labelList.AddRange(Instance.ThreePartDataTypeItems.Where(x => x.IsSelected).Select(x => x.SwitchType));

            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0, GACategory.DataRecover, GAction.TriggerScanBegin,
                new Dictionary<string, string>()
                {
                    { "Label1",string.Join(";",labelList)},
                    { "Label2",iCloudListVM.Instance.IsScanLocalFileGA},
                    {"Label3",deviceName},
                    {"Label4",type }
                }, null);
            // The scan start time is stamped after the event is queued, when the scan is about to
            // begin.
            _startBackupTime = DateTime.Now;
        }

        /// <summary>
        /// 根据数据类型
        /// </summary>
        private void GA_ClickScanBut(CoreFunc coreFunc)
        {
            // The same semicolon-joined list of selected SwitchTypes is built here for the summary
            // event sent at the end.
            List<DataManageType> labelList = new List<DataManageType>();
            labelList.AddRange(Instance.DataTypeItems.Where(x => x.IsSelected).Select(x => x.SwitchType));
            labelList.AddRange(Instance.ThreePartDataTypeItems.Where(x => x.IsSelected).Select(x => x.SwitchType));

            //发送数据点击扫描的信息
            foreach (var item in Instance.DataTypeItems.Where(x => x.IsSelected))
            {
                // One Info_ClickScan event is sent for each selected standard item. ThereMap picks
                // the reported category, but Calculator is forced to GAShowDataType.Calculator.
                // When the category is None, the raw SwitchType name is sent instead.
                GAShowDataType dataType = UltData.Helper.DataTypeMapHelper.ThereMap(item.SwitchType);
                if (UltData.Enum.DataManageType.Calculator.Equals(item.SwitchType))
                {
                    dataType = GAShowDataType.Calculator;
                }
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0, GACategory.DataRecover, GAction.Info_ClickScan,
                    new Dictionary<string, string>()
                    {
                        { "Label1",GAShowDataType.None.Equals(dataType)? item.SwitchType.ToString():dataType.ToString()},
                    }, null);
            }
            foreach (var item in Instance.ThreePartDataTypeItems.Where(x => x.IsSelected))
            {
                // Third-party items follow the same rule, except that AppPhotos is always reported
                // as OthersApps.
                GAShowDataType dataType = UltData.Helper.DataTypeMapHelper.ThereMap(item.SwitchType);
                if (UltData.Enum.DataManageType.AppPhotos.Equals(item.SwitchType))
                {
                    dataType = GAShowDataType.OthersApps;
                }
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0, GACategory.DataRecover, GAction.Info_ClickScan,
                    new Dictionary<string, string>()
                    {
                        { "Label1",GAShowDataType.None.Equals(dataType)? item.SwitchType.ToString():dataType.ToString()},
                    }, null);
            }
            // After the per-item events, one ClickScan event carries the full list and the
            // local-file flag from iCloudListVM.
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0, GACategory.DataRecover, GAction.ClickScan,
            new Dictionary<string, string>()
            {
                { "Label1",string.Join(";",labelList)},
                {"Label2",iCloudListVM.Instance.IsScanLocalFileGA}
            }, null);
        }
    }
}
