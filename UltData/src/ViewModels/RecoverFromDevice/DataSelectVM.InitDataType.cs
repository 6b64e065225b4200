/*
 * Builds the lists of data types offered for recovery, choosing entries by the current recovery
 * mode and, for iTunes backups, by the backup's iOS version and encryption state. It also
 * implements the progress and iTunes-decrypt message callbacks, of which only the decrypt-end
 * handler does work: on the UI dispatcher it consumes a one-shot ReceiveDecryptEnd flag, stops the
 * DataManageVM timer, and then either starts a background analysis of the decrypted backup folder
 * or shows the data view. The remaining helpers close open dialogs and downgrade "all selected"
 * states in DataManageVM to "partly selected".
 */
using AppService.Component;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using TS.Foundation;
using AppService.Core;
using TS.Foundation.Data.Backup;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Service.Core;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.RecoverFromiTunes;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, IProgressor, IHandle<iTunesBackupDecryptBeginMessage>, IHandle, IHandle<iTunesBackupDecryptEndMessage>, IHandle<iTunesBackupDecryptProgressMessage>, IHandle<iTunesBackupDecryptErrorMessage>
    {
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Rebuilds the lists from scratch on every call. Existing collection instances are kept
        /// and cleared rather than replaced, so anything already holding a reference to them sees
        /// the new items. ScanDataTypeOthers and ScanDataTypeIOS13 are only emptied here, never
        /// filled.
        /// </summary>
        public void InitDataType()
        {
            // If any one of the four lists is null, all four are recreated, including the ones
            // that were not null.
            if (DataTypeItems is null || ThreePartDataTypeItems is null || ScanDataTypeOthers is null || ScanDataTypeIOS13 is null)
            {
                DataTypeItems = new BindableCollection<DataModel>();
                ThreePartDataTypeItems = new BindableCollection<DataModel>();
                ScanDataTypeOthers = new List<EnumScanType>();
                ScanDataTypeIOS13 = new List<EnumScanType>();
            }
            else
            {
                DataTypeItems.Clear();
                ThreePartDataTypeItems.Clear();
                ScanDataTypeOthers.Clear();
                ScanDataTypeIOS13.Clear();
            }
            // Each entry pairs a localized name, an image resource, the BackupOptionType used for
            // scanning, the DataManageType that UpdateMainCheckStatus matches on, and a category
            // used for grouping. Items appear in the order they are added.
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Photo"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Photos.png", DataType = BackupOptionType.Photos, SwitchType = DataManageType.Photos, DataCategoryType = DataCategory.VideoPhoto });
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_PhotoVideo"), ImgPath = "/UltData;component/Themes/Images/DataTypes/PhotoVideo.png", DataType = BackupOptionType.PhotoVideo, SwitchType = DataManageType.PhotoVideo, DataCategoryType = DataCategory.VideoPhoto });
            // Videos and Music are offered only in FromDevice or Backup mode. In FromiTunes mode,
            // for example, both are left out.
            if ((Equals(DataRecoveryMode.FromDevice, MainViewModel.Instance.DataRecoveryMode) || Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode)))
            {
                DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("TvVideo"), ImgPath = "/UltData;component/Themes/Images/DataTypes/TvVideo.png", DataType = BackupOptionType.Videos, SwitchType = DataManageType.Videos, DataCategoryType = DataCategory.VideoPhoto });
                DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("MusicAudio"), ImgPath = "/UltData;component/Themes/Images/DataTypes/MusicAudio.png", DataType = BackupOptionType.Music, SwitchType = DataManageType.Music, DataCategoryType = DataCategory.VideoPhoto });
            }
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Messages"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Messages.png", DataType = BackupOptionType.Messages, SwitchType = DataManageType.Messages, DataCategoryType = DataCategory.SmsCallHistory });
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Contacts"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Contacts.png", DataType = BackupOptionType.Contacts, SwitchType = DataManageType.Contacts, DataCategoryType = DataCategory.SmsCallHistory });
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Voicemail"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Voicemail.png", DataType = BackupOptionType.Voicemail, SwitchType = DataManageType.Voicemails, DataCategoryType = DataCategory.SmsCallHistory });
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Notes"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Notes.png", DataType = BackupOptionType.Notes, SwitchType = DataManageType.Notes, DataCategoryType = DataCategory.MemOther });
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_VoiceMemos"), ImgPath = "/UltData;component/Themes/Images/DataTypes/VoiceMemos.png", DataType = BackupOptionType.VoiceMemos, SwitchType = DataManageType.VoiceMemos, DataCategoryType = DataCategory.MemOther });
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Reminders"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Reminders.png", DataType = BackupOptionType.Reminders, SwitchType = DataManageType.Reminders, DataCategoryType = DataCategory.MemOther });
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Calendar"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Calendar.png", DataType = BackupOptionType.Calendars, SwitchType = DataManageType.Calendars, DataCategoryType = DataCategory.MemOther });
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("Calculator"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Calculator.png", DataType = BackupOptionType.Calculator, SwitchType = DataManageType.Calculator, DataCategoryType = DataCategory.MemOther, IsNewAppFlag = true });
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_SafariBookmarks"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Safari.png", DataType = BackupOptionType.Bookmarks, SwitchType = DataManageType.Bookmarks, DataCategoryType = DataCategory.MemOther });
            // Applies only to an iTunes backup with a selected backup. Every other mode, and
            // FromiTunes with nothing selected, takes the else branch and always gets the three
            // entries.
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes && BackupBrowserViewModel.Instance.SelectedBackInfo != null)
            {
                string model = BackupBrowserViewModel.Instance.SelectedBackInfo.Model;
                // Takes the text after the last '(' and trims a trailing ')'. For example, "iPhone
                // (12.4.1)" gives "12.4.1", which parses to Version 12.4.1. With no '(' the index
                // is -1+1 = 0, so the whole model string is parsed, and the three entries below
                // are skipped if that fails.
                bool versionParse = Version.TryParse(model.Substring(model.LastIndexOf('(') + 1).TrimEnd(')'), out Version version);
                // The backup counts as encrypted if its path is a key in dicEncryptBackups or its
                // own IsEncrypted flag is set.
                bool isEncptd = BackupBrowserViewModel.Instance.dicEncryptBackups.ContainsKey(BackupBrowserViewModel.Instance.SelectedBackInfo.Path) || BackupBrowserViewModel.Instance.SelectedBackInfo.IsEncrypted;
                // For example, 12.4 is included whether encrypted or not, and 14.2 is included
                // only when encrypted. A two-part "13.0" has Build -1, so it compares below 13.0.0
                // and is also included.
                if (versionParse && (isEncptd || version < new Version("13.0.0")))
                {
                    DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_SafariHistory"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Safari.png", DataType = BackupOptionType.SafariHistory, SwitchType = DataManageType.SafariHistory, DataCategoryType = DataCategory.MemOther });
                    DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_CallHistory"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Phone.png", DataType = BackupOptionType.CallHistory, SwitchType = DataManageType.CallHistory, DataCategoryType = DataCategory.SmsCallHistory });
                    DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_FaceTime"), ImgPath = "/UltData;component/Themes/Images/DataTypes/FaceTime.png", DataType = BackupOptionType.Faceupload, SwitchType = DataManageType.FaceTime, DataCategoryType = DataCategory.SmsCallHistory });
                }
            }
            else
            {
                DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_SafariHistory"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Safari.png", DataType = BackupOptionType.SafariHistory, SwitchType = DataManageType.SafariHistory, DataCategoryType = DataCategory.MemOther });
                DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_CallHistory"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Phone.png", DataType = BackupOptionType.CallHistory, SwitchType = DataManageType.CallHistory, DataCategoryType = DataCategory.SmsCallHistory });
                DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_FaceTime"), ImgPath = "/UltData;component/Themes/Images/DataTypes/FaceTime.png", DataType = BackupOptionType.Faceupload, SwitchType = DataManageType.FaceTime, DataCategoryType = DataCategory.SmsCallHistory });
            }
            // Appended last in every mode. Its scan option is the same BackupOptionType.Notes used
            // by the Notes entry, and only its SwitchType sets it apart.
            DataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("CallRecording"), ImgPath = "/UltData;component/Themes/Images/DataTypes/CallRecording.png", DataType = BackupOptionType.Notes, SwitchType = DataManageType.CallRecording, DataCategoryType = DataCategory.SmsCallHistory, IsNewAppFlag = true });

            // Third-party app entries do not depend on the recovery mode. The final "other apps"
            // entry maps to AppPhotos.
            ThreePartDataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_WhatsApp"), ImgPath = "/UltData;component/Themes/Images/DataTypes/WhatsApp.png", DataType = BackupOptionType.WhatsApp, SwitchType = DataManageType.WhatsApp, DataCategoryType = DataCategory.ThirdApp, IsNewAppFlag = false });
            ThreePartDataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Line"), ImgPath = "/UltData;component/Themes/Images/DataTypes/LINE.png", DataType = BackupOptionType.Line, SwitchType = DataManageType.Line, DataCategoryType = DataCategory.ThirdApp, IsNewAppFlag = false });
            ThreePartDataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("ListView_Parameter_Messenger"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Messenger.png", DataType = BackupOptionType.FB_Messager, SwitchType = DataManageType.Messenger, DataCategoryType = DataCategory.ThirdApp });
            ThreePartDataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Instagram"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Instagram.png", DataType = BackupOptionType.Instagram, SwitchType = DataManageType.Instagram, DataCategoryType = DataCategory.ThirdApp, IsNewAppFlag = false });
            ThreePartDataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("kakaotalk"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Kakaotalk.png", DataType = BackupOptionType.KakaoTalk, SwitchType = DataManageType.KakaoTalk, DataCategoryType = DataCategory.ThirdApp, IsNewAppFlag = false });
            ThreePartDataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_WeChat"), ImgPath = "/UltData;component/Themes/Images/DataTypes/WeChat.png", DataType = BackupOptionType.WeChat, SwitchType = DataManageType.WeChat, DataCategoryType = DataCategory.ThirdApp });
            ThreePartDataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Viber"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Viber.png", DataType = BackupOptionType.Viber, SwitchType = DataManageType.Viber, DataCategoryType = DataCategory.ThirdApp });
            ThreePartDataTypeItems.Add(new DataModel { TypeName = Components.LanSer.GetString("other_apps"), ImgPath = "/UltData;component/Themes/Images/DataTypes/OtherApp.png", DataType = BackupOptionType.AppPhotos, SwitchType = DataManageType.AppPhotos, DataCategoryType = DataCategory.ThirdApp });
        }

        #region 进度
        /// <summary>
        /// The IProgressor callbacks do nothing in this class. DataAnalysisHelper receives this
        /// instance as its progressor.
        /// </summary>
        public void OnProgressStarted(object obj)
        {
        }
        public void OnProgressCompleted(object obj)
        {
        }
        /// <summary>
        /// Invoke runs the empty action synchronously on the UI thread, so the calling thread waits
        /// until the dispatcher processes it.
        /// </summary>
        public void OnProgressUpdated(double dblProgress, ProgressMsgArgs args)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
            }));
        }
        public void OnProgressFailured(int iError, object obj)
        {
        }
        public void OnProgressSucceed(object obj)
        {
        }
        /// <summary>
        /// Always reports "not cancelled", so progress sources querying this never see a cancel
        /// request.
        /// </summary>
        public bool OnProgressCancelled()
        {
            return false;
        }
        #endregion
        #region 消息处理

        /// <summary>
        /// Begin, progress and error messages are accepted but ignored. Only the end message
        /// changes state.
        /// </summary>
        public void Handle(iTunesBackupDecryptBeginMessage message)
        {
        }

        /// <summary>
        /// 解析结束信息
        /// </summary>
        /// <param name="message"></param>
        public void Handle(iTunesBackupDecryptEndMessage message)
        {
            // BeginInvoke queues the work on the UI thread and returns at once. The flag check and
            // the state changes therefore run on the UI thread, one message at a time.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // ReceiveDecryptEnd is a one-shot guard: once an end message has been processed,
                // further ones are dropped until the flag is set true again.
                if (ReceiveDecryptEnd == false)
                {
                    return;
                }
                ReceiveDecryptEnd = false;
                // The timer is stopped before the result is looked at, on both success and
                // failure.
                DataManageVM.Instance.KillTimer();
                Logger.Info("Auto Decrypt End: " + (message.DecryptResult ? "1" : "0"));
                if (message.DecryptResult == true)
                {
                    // A successful decrypt with any BackupSolution other than 3 or 5 ends here
                    // with no further action.
                    if (BackupSolution == 3 || BackupSolution == 5)//密码&IOS13直接默认新版扫描解密后文件夹
                    {
                        // The analysis runs on a thread-pool task so the dispatcher callback
                        // returns immediately. BackupSolution is read again when the task runs.
                        Task.Factory.StartNew(new Action(() =>
                        {
                            // The decrypted files are expected in a "BackupDecrypt" folder under
                            // the app's save path. The helper is built in folder mode with this
                            // instance as progressor and a value of 0.2 for solution 3, otherwise
                            // 0.15.
                            string backupFilesPath = System.IO.Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "BackupDecrypt");
                            //使用Dll分析
                            DataAnalysisHelper dataAnalysis = new DataAnalysisHelper(DataAnalysisHelper.AnalysisMode.BackupFolder, this, BackupSolution == 3 ? 0.2 : 0.15, false);
                            // Only the types in ScanDataTypeIOS13 are analysed. InitDataType
                            // empties this list, so if nothing refilled it, StartAnalysis runs
                            // with no types added.
                            foreach (var xx in ScanDataTypeIOS13)
                            {
                                dataAnalysis.AddAnalysisType(xx);
                            }
                            // Both finished flags are reset and the folder is recorded before
                            // StartAnalysis, so they describe the new run rather than a previous
                            // one.
                            AnalysisFinished = false;
                            AnalysisFinished_Dll = false;
                            FolderToAnalysis = backupFilesPath;
                            dataAnalysis.StartAnalysis(backupFilesPath);
                        }));
                    }
                }
                else
                {
                    // A failed decrypt skips analysis and goes straight to the data view.
                    BeginShowDataView();
                }
            }));
        }

        public void Handle(iTunesBackupDecryptProgressMessage message)
        {
        }

        public void Handle(iTunesBackupDecryptErrorMessage message)
        {
        }
        #endregion
        /// <summary>
        /// The field is cleared after closing, so later calls do nothing until a new dialog is
        /// stored.
        /// </summary>
        public void CloseInputPwdDialog()
        {
            if (inputPwdDialog != null)
            {
                inputPwdDialog.Close();
                inputPwdDialog = null;
            }
        }
        /// <summary>
        /// Same close-then-clear pattern as CloseInputPwdDialog, for the remove-backup-password
        /// dialog.
        /// </summary>
        public void CloseRemoveDeviceBackupPwdDialog()
        {
            if (removeDeviceBackupPwdDialog != null)
            {
                removeDeviceBackupPwdDialog.Close();
                removeDeviceBackupPwdDialog = null;
            }
        }
        public void CloseYesNoMessageDialogCustom()
        {
            // Delegates to the control's static close method; no reference is held here.
            UltData.Themes.Controls.YesNoMessageDialogCustom.CloseDialog();
        }
        /// <summary>
        /// 当5个子项从All转为Partial后除如照片/Safari书签等不在数据管理上即Main中UI管理的DataManageType全不会自动调用此项函数
        /// 故需要手动执行此函数转变Main中的深度管理类型 （此类型由Main统一管理不重复）
        /// </summary>
        /// <param name="dmt">主页面类型</param>
        public void UpdateMainCheckStatus(DataManageType dmt)
        {
            // Searches DataManageVM's lists, not this view model's. It checks DataTypeItems first,
            // then ThreePartDataTypeItems, and takes the first item whose SwitchType matches.
            DataModel dm = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == dmt);
            if (dm==null)
            {
                dm= DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == dmt);
            }
            // Only AllSelect is downgraded; NoSelect and PartSelect items keep their state. For
            // example, Photos at AllSelect becomes PartSelect.
            if (dm!=null && dm.SelectedType==DataSelectedType.AllSelect)
            {
                dm.SelectedType = DataSelectedType.PartSelect;
            }
            // The overall select-all state is downgraded even when no matching item was found
            // above.
            if (DataManageVM.Instance.SelectAllSelectType == DataSelectedType.AllSelect)
            {
                DataManageVM.Instance.SelectAllSelectType = DataSelectedType.PartSelect;
            }
        }
    }
}
