/*
 * Writes the current scan results into an on-disk cache on a background task, decides whether a
 * data-type mask requires a device backup, and drives stopping and the password-gated second
 * backup pass. AddCache reads filtered lists from many singleton view models, copies photo
 * thumbnails into the cache folder and rewrites their paths, then hands everything to a
 * DataCacheHelper that it closes at the end. StopOperate sets stop flags and halts UI-side
 * analysis, DLL analysis and device backup, depending on which of them is still unfinished.
 * DoBackupSecond switches to the UI thread, checks the device mode, asks for a password and
 * restarts DoBackup with the second data type, or otherwise returns to the data view.
 */
using AppService.Core;
using AppService.VVM;
using DeviceProcessor.Utils;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TS.Foundation;
using TS.Foundation.Data.Device;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Service.Core;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Themes.Controls;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.Music;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Videos;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels.Manager.Calculator;
using UltData.Views;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, IProgressor,
        IHandle<iTunesBackupDecryptBeginMessage>,
        IHandle<iTunesBackupDecryptEndMessage>,
        IHandle<iTunesBackupDecryptProgressMessage>,
        IHandle<iTunesBackupDecryptErrorMessage>
    {
        /// <summary>
        /// Returns at once and does all work on a Task.Run task. An exception at any step stops the
        /// remaining adds and skips Close; only its message is logged, so the caller never learns
        /// of the failure.
        /// </summary>
        public void AddCache(string path)
        {
            Task.Run(() =>
            {
                try
                {
                    DataCacheHelper _ = new DataCacheHelper(path);

                    // ToList hands the helper new List copies of the two type collections, not the
                    // live collections.
                    _.AddDataTypeItems(DataManageVM.Instance.DataTypeItems.ToList());
                    _.AddThreePartDataTypeItems(DataManageVM.Instance.ThreePartDataTypeItems.ToList());

                    // Thumbnails are gathered in a SaveImage folder inside the cache path; the
                    // folder is created here when absent.
                    string photoThumbPath = null;
                    string photoThumbDir = Path.Combine(path, "SaveImage");
                    if (!Directory.Exists(photoThumbDir))
                    {
                        Directory.CreateDirectory(photoThumbDir);
                    }

                    // Each thumbnail keeps its file name under SaveImage, e.g. with path D:\cache
                    // a thumbnail C:\tmp\a.jpg becomes D:\cache\SaveImage\a.jpg. Thumbnail is
                    // rewritten only when FileUtil.Copy reports success, so a failed copy leaves
                    // the original path on the item.
                    foreach (PhotoModel item in PhotoManagerVM.Instance.ListPhotoFileter)
                    {
                        photoThumbPath = Path.Combine(photoThumbDir, Path.GetFileName(item.Thumbnail));
                        if (FileUtil.Copy(item.Thumbnail, photoThumbPath, false))
                        {
                            item.Thumbnail = photoThumbPath;
                        }
                    }

                    // Same copy-and-rewrite step for the photo-video list, sharing the same
                    // SaveImage folder and the same temporary path variable.
                    foreach (PhotoModel item in PhotoVideoManageVM.Instance.ListPhotoVideoFileter)
                    {
                        photoThumbPath = Path.Combine(photoThumbDir, Path.GetFileName(item.Thumbnail));
                        if (FileUtil.Copy(item.Thumbnail, photoThumbPath, false))
                        {
                            item.Thumbnail = photoThumbPath;
                        }
                    }


                    // Runs after both copy loops, so the items handed over already carry the
                    // rewritten thumbnail paths wherever copying succeeded.
                    _.AddAttachs(DataCacheType.Photo, PhotoManagerVM.Instance.ListPhotoFileter);
                    _.AddAttachs(DataCacheType.VideoInPhoto, PhotoVideoManageVM.Instance.ListPhotoVideoFileter);

                    _.AddAttachs(DataCacheType.TvVideo, VideoManagerVM.Instance.VideoList);
                    _.AddAttachs(DataCacheType.Music, MusicManagerVM.Instance.MusicList);

                    _.AddAttachs(DataCacheType.MessageAttach, AttachmentsVM.Instance.MessageAttachItems);
                    _.AddAttachs(DataCacheType.CallRecordingAttach, AttachmentsVM.Instance.CallRecordingAttachementItems);
                    _.AddAttachs(DataCacheType.NotesAttach, AttachmentsVM.Instance.NotesAttachItems);
                    _.AddAttachs(DataCacheType.ReminderAttach, AttachmentsVM.Instance.ReminderAttachItems);
                    _.AddAttachs(DataCacheType.CalendarAttach, AttachmentsVM.Instance.CalendarAttachItems);
                    _.AddAttachs(DataCacheType.CalculatorAttach, AttachmentsVM.Instance.CalculatorAttachementItems);
                    _.AddAttachs(DataCacheType.WhatsAppAttach, AttachmentsVM.Instance.WhatsAppAttachItems);
                    _.AddAttachs(DataCacheType.LINEAttach, AttachmentsVM.Instance.LineAttachItems);
                    _.AddAttachs(DataCacheType.KakaoTalkAttach, AttachmentsVM.Instance.KakaoTalkAttachItems);
                    _.AddAttachs(DataCacheType.WeChatAttach, AttachmentsVM.Instance.WeChatAttachItems);
                    _.AddAttachs(DataCacheType.ViberAttach, AttachmentsVM.Instance.ViberAttachItems);

                    // Each app media group is routed to a cache type by its AppmediaType. The
                    // iCloud, Videos and Music cases add nothing, and any other value matches no
                    // case and is skipped too.
                    foreach (AppMediaFilesVM item in AttachmentsVM.Instance.AppDataItems)
                    {
                        switch (item.AppmediaType)
                        {
                            case  FileMediaType.AppPhoto:
                                _.AddAttachs(DataCacheType.AppPhoto, item.AppTypes.ToList());
                                break;
                            case FileMediaType.AppVideo:
                                _.AddAttachs(DataCacheType.AppVideo, item.AppTypes.ToList());
                                break;
                            case FileMediaType.AppAudio:
                                _.AddAttachs(DataCacheType.AppAudio, item.AppTypes.ToList());

                                break;
                            case FileMediaType.AppDocument:
                                _.AddAttachs(DataCacheType.AppDocument, item.AppTypes.ToList());
                                break;
                            case FileMediaType.iCloud:
                                break;
                            case FileMediaType.Videos:
                                break;
                            case FileMediaType.Music:
                                break;
                        }
                    }

                    // Record-style lists go through AddChats with the item type given explicitly,
                    // each paired with its own DataCacheType.
                    _.AddChats<ContactModel>(DataCacheType.Contacts, ContactsVM.Instance.ContactsFileterList);
                    _.AddChats<ChatModel>(DataCacheType.Message, MessageVM.Instance.ChatsFileterList);
                    _.AddChats<NoteModel>(DataCacheType.CallRecording, CallRecordingVM.Instance.NoteFilterList);
                    _.AddChats<CallModel>(DataCacheType.CallHistory, CallVM.Instance.CallFilterList);
                    _.AddChats<NoteModel>(DataCacheType.Notes, NoteVM.Instance.NoteFilterList);
                    
                    _.AddChats<VoiceMemoModel>(DataCacheType.VoiceMemos, VoiceMemoVM.Instance.VoiceMemoFilterList);
                    _.AddChats<RemindersModel>(DataCacheType.Reminder, RemindersVM.Instance.ReminderFilterList);
                    _.AddChats<CalendarModel>(DataCacheType.Calendar, CalendarVM.Instance.CalendarFilterList);

                    _.AddChats<CalculatorInfo>(DataCacheType.CalculatorHistory, CalculatorVM.Instance.FilterList);

                    _.AddChats<NoteModel>(DataCacheType.CalculatorMathNotes, CalculatorMathNotesVM.Instance.NoteFilterList);

                    _.AddChats<CallModel>(DataCacheType.FaceTime, FaceTimeVM.Instance.FaceTimeFilterList);
                    _.AddChats<SafariBookmarkModel>(DataCacheType.Safari, SafariBookmarkVM.Instance.SafariBookmarkFilterList);
                    _.AddChats<SafariHistoryModel>(DataCacheType.SafariHistory, SafariHistoryVM.Instance.SafariHistoryFilterList);
                    // When no chat list is selected, the null-conditional passes null instead of a
                    // list.
                    _.AddChats<ChatVM>(DataCacheType.WhatsApp, WhatsAppAccountVM.Instance.SelectedChatListVM?.FilterItems);
                    // LINE and WeChat use the overload that takes the account list together with
                    // the number filter items.
                    _.AddChats(DataCacheType.LINE, LineAccountVM.Instance.AccountFileterList, LineAccountVM.Instance.NumberFiltersItems);
                    _.AddChats(DataCacheType.WeChat, WeChatAccountVM.Instance.AccountFileterList, WeChatAccountVM.Instance.NumberFiltersItems);
                    _.AddChats<ChatVM>(DataCacheType.KakaoTalk, KakaoTalkVM.Instance.SelectedChatListVM?.FilterItems);
                    _.AddChats<ViberCallModel>(DataCacheType.ViberCallRecording, ViberCallVM.Instance.ViberCallFilterList);
                    _.AddChats<ChatVM>(DataCacheType.Viber, ViberAccountVM.Instance.SelectedChatListVM?.FilterItems);
                    // Reached only when every add above completed without throwing.
                    _.Close();
                }
                catch (Exception e)
                {
                    LogUtil.Error(e.Message, e);
                }
            });
        }

        /// <summary>
        /// Returns true when the mask has any bit outside the allowed set. The base set 1048832 is
        /// 0x100100 (bits 8 and 20); CanExportVoiceMemo also allows 2048 (bit 11). Example: 256
        /// gives 256 &amp; ~0x100100 = 0, so false; 257 leaves bit 0, so true; 0 gives false; 2048
        /// gives true only when CanExportVoiceMemo is false.
        /// </summary>
        private bool NeedBackup(uint uiDataType)
        {
            uint uiTotalOne = 1048832u;
            if (this.CanExportVoiceMemo)
            {
                uiTotalOne |= 2048u;
            }
            if ((uiDataType & ~uiTotalOne) != 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Only the increment is used; ori and sender are ignored and the increment goes to
        /// DataManageVM's progress.
        /// </summary>
        public void SetProgressInfo(double inc, double ori, object sender)
        {
            DataManageVM.Instance.ProgressIncrease(inc);
        }

        /// <summary>
        /// True when the tracked OK dialog field is set or any open window has the type name
        /// SingleChildWindow.
        /// </summary>
        public bool HaveBackupFailMsg()
        {
            if (_okMessageDialogCustom != null)
            {
                return true;
            }

            if (WindowsHelper.GetWindowByTypeName("SingleChildWindow") != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes both kinds of window; clearing the field makes HaveBackupFailMsg stop counting
        /// the OK dialog.
        /// </summary>
        public void CloseBackupFailMsg()
        {
            if (_okMessageDialogCustom != null)
            {
                _okMessageDialogCustom.Close();
                _okMessageDialogCustom = null;
            }

            Window win = WindowsHelper.GetWindowByTypeName("SingleChildWindow");
            if (win != null)
            {
                win.Close();
                win = null;
            }
        }

        public void StopOperate()
        {
            Logger.Info("Stop begin...at " + DataManageVM.Instance.ScanPercent);
            // The stop flag is set on the shared Instance, not necessarily on this object.
            Instance.m_bStopped = true;
            // The export-stop flag is raised only while an export is running.
            if (m_bIsExporting)
            {
                m_bStopExport = true;
            }
            // Analysis is stopped only when it has not finished; the UI side is stopped first, on
            // the calling thread.
            if (!AnalysisFinished)
            {
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.ScaniTunesProgress, "ScanClickStop001");
                }
                DataAnalysisWrapper _ = new DataAnalysisWrapper(0);
                if (_ != null)
                {
                    Logger.Info("Stop UI");
                    _.StopAnalysis_UI();
                    Logger.Info("Stop UI finish");
                }

                // When the DLL side has already finished, the timer is killed and the analysis is
                // completed directly, but only when no tasks remain undone, no database writes are
                // pending and ObjSender is set.
                if (AnalysisFinished_Dll)
                {
                    DataManageVM.Instance.KillTimer();
                    if (AnalysisFinished_Dll && Instance.m_UndoneTasks == 0 && Common.WritingDBCount == 0)
                    {
                        if (ObjSender != null)
                            this.ActualFinishOneAnalysis(ObjSender);
                    }
                }
                else
                {
                    // Otherwise the DLL-side stop goes through Task.Factory.StartNew, so
                    // StopOperate does not wait for it to finish.
                    Task.Factory.StartNew(() =>
                    {
                        DataAnalysisWrapper _1 = new DataAnalysisWrapper(0);
                        if (_1 != null)
                        {
                            Logger.Info("Stop Dll");
                            _1.StopAnalysis_Dll();
                            Logger.Info("Stop Dll finish");
                        }
                    });
                }
            }
            // Checked independently of the analysis branch, so one call can stop both analysis and
            // device backup.
            if (!BackupFinished)
            {
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ScanDeviceProgress, "ScanClickStop");
                }
                DeviceManager.GetInstance().StopBackupDevice();
            }
            Logger.Info("Stop end...");
        }

        /// <summary>
        /// Only BackupSolution values 2 and 5 do anything; other values return without action. Both
        /// branches marshal to the UI thread because the password dialog is shown modally there.
        /// </summary>
        public void DoBackupSecond()
        {
            if (this.BackupSolution == 2)
            {
                Execute.OnUIThread(delegate ()
                {
                    DeviceMode aa = DeviceManager.GetInstance().GetCurDeviceMode();
                    // Any device mode other than 0 aborts the second pass; the data view is shown
                    // only when the main view is a DataManageView.
                    if (aa != 0)
                    {
                        Logger.Info("DoBackupSecond abort because of no device: " + aa.ToString());
                        if (MainViewModel.Instance.MainView != null && MainViewModel.Instance.MainView is DataManageView)
                        {
                            BeginShowDataView();
                        }
                    }
                    else
                    {
                        // Solution 2 opens the dialog in mode 0, prefilled with m_strPwd.
                        inputPwdDialog = ShowInputPwdDialog.GetInstance(0, m_strPwd);
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputPass, "Null");
                        }
                        inputPwdDialog.ShowDialog();
                        // ShowDialog blocks until the dialog closes. On success the backup
                        // restarts with m_iSecondDataType and final argument 2; otherwise the data
                        // view is shown. The dialog reference is cleared after either outcome.
                        if (inputPwdDialog != null && inputPwdDialog.IsOperateSucces)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.SecondAnalyDevice, "");
                            this.DoBackup(this.m_iSecondDataType, false, false, false, 2);
                       }
                        else
                        {
                            BeginShowDataView();
                        }
                        inputPwdDialog = null;
                    }
                });
            }
            else if (this.BackupSolution == 5)
            {
                Execute.OnUIThread(delegate ()
                {
                    DeviceMode aa = DeviceManager.GetInstance().GetCurDeviceMode();
                    if (aa != 0)
                    {
                        Logger.Info("DoBackupSecond abort because of no device: " + aa.ToString());
                        if (MainViewModel.Instance.MainView != null && MainViewModel.Instance.MainView is DataManageView)
                        {
                            BeginShowDataView();
                        }
                    }
                    else
                    {
                        // Solution 5 opens the dialog in mode 1, prefilled with the preset
                        // password from DeviceManager.
                        inputPwdDialog = ShowInputPwdDialog.GetInstance(1, DeviceManager.GetInstance().GetPresetPassword());
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputPass, "Null");
                        }
                        inputPwdDialog.ShowDialog();
                        // On success an extra Encrypt1Success report is sent, and the backup
                        // restarts with argument 1 and a trailing true; otherwise the data view is
                        // shown.
                        if (inputPwdDialog != null && inputPwdDialog.IsOperateSucces)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.Encrypt1Success, "");
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.SecondAnalyDevice, "");
                            this.DoBackup(this.m_iSecondDataType, false, false, false, 1, true);
                        }
                        else
                        {
                            BeginShowDataView();
                        }
                        inputPwdDialog = null;
                    }
                });
            }
        }
    }
}
