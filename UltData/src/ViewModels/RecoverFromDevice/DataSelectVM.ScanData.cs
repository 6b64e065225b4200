/*
 * Starts a recovery scan for whichever data-recovery mode is selected in
 * MainViewModel.Instance.DataRecoveryMode, and holds small helpers used around that scan. ScanData
 * stores the command parameter and sends analytics events. It then deletes the shared "messges"
 * database, resets counters and stop flags on the singleton view models, and resolves a device or
 * backup identifier. Finally it hands off to the device, iTunes or iCloud scan routine. The
 * device-limit check runs on a background task and does not hold up that hand-off.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using System;
using System.Linq;
using System.Threading.Tasks;
using TS.Foundation;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Service.Core;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.RecoverFromiCloud;
using ConfigHelper = UltData.Helper.ConfigHelper;
using UltData.ViewModels.Activity;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, IProgressor, IHandle<iTunesBackupDecryptBeginMessage>, IHandle, IHandle<iTunesBackupDecryptEndMessage>, IHandle<iTunesBackupDecryptProgressMessage>, IHandle<iTunesBackupDecryptErrorMessage>
    {
        #region 开始扫描命令
        /// <summary>
        /// 开始扫描
        /// </summary>
        /// <param name="para"></param>
        private void ScanData(object para)
        {
            // A null or non-string parameter is stored as an empty string, so later readers of
            // scanCommandParam do not get null from this assignment.
            Instance.scanCommandParam = para as string ?? "";
            // The null-conditional counts make a null list compare false. The selection event is
            // therefore sent only when at least one of the two lists exists and has items.
            if (ThreePartDataTypeItems?.Count  > 0  ||  DataTypeItems?.Count > 0)
             {
                // 在全部点击开始后再发GA统计
                SendselectGA();
            }

            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.ClickScan, "Null");
            }

            DiskSpaceHelper.SetBackupTime(DateTime.Now);
            DiscountDialogVM.FunctionClickShowDiscount();
            var vm = DataManageVM.Instance;

            // The message check state and the database write counter are reset before anything is
            // scanned, so counts from a previous scan do not carry into this one.
            Common.InitMessageChecked();
            Common.WritingDBCount = 0;

            // The database is removed by the same name that InitLocalDB passes to InitDb, so the
            // two names must stay identical for the reset to reach the database that is later
            // initialised.
            SqliteDBHelper.Instance.DeleteDatabase("messges");
            // uuid stays empty in History and FromiCloud modes. In FromDevice and Backup it is the
            // connected device's id, and it is also copied into iTunesBackupUUID, so that field is
            // overwritten by the device id.
            string uuid = string.Empty;
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.Backup)
            {
                uuid = Singleton<DeviceManager>.GetInstance().GetCurDeviceUuid();
                iTunesBackupUUID = uuid;
            }
            else if(MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                // In iTunes mode the id comes from iTunesBackupUUID as it stands when the scan
                // starts.
                uuid = iTunesBackupUUID;
            }

            // 后台检查设备数量限制
            Task.Run(() =>
            {
                // This runs on a thread-pool task that is neither awaited nor observed, so the
                // scan below continues whatever the result. The closure captures uuid after the
                // mode branch above has assigned it. The out value isExceedLimit is not read in
                // this method.
                if (ComRegisterHelper.CanUseFeatureAccountCenterV3(out string featureMessage))
                {
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.Backup)
                    {
                        ComRegisterHelper.IsExceedDeviceLimit(new string[] { uuid }, out bool isExceedLimit);
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                    {
                        RegisterLimitHelper.isRegDeviceLimit(uuid);
                    }
                }
            });

            // These per-scan counters and the stop flag live on the shared Instance, so they are
            // zeroed here before any scan routine is started.
            Instance.m_UndoneTasks = 0;
            Instance.m_iAnalysisError = 0;
            Instance.m_bStopped = false;
            Instance.countCalAttach = 0;
            Instance.countCalAttachInvalid = 0;
            Instance.countCalAttachNoPath = 0;

            // The stop flags are cleared and the stop button is enabled, so a scan that was
            // stopped earlier does not leave the new one marked as stopping.
            iCloudDataSelectVM.Instance.IsStopped = false;
            iCloudListVM.Instance.IsScanLocalFile = false;
            DataManageVM.Instance.StopAnalysisBtnEnable = true;
            DataManageVM.Instance.IsStopping = false;
            DataManageVM.Instance.ScanDownDataTip = AppService.Component.Components.LanSer.GetString("RecoverDevice_Analysis_Scaning");

            ResetAnalysisCompleted();
            FinalBackupPath = null;

            // 保存此次选择的业务类型
            SaveCurTypes();

            #region GA统计，从设备扫描
            if (DataRecoveryMode.FromDevice.Equals(MainViewModel.Instance.DataRecoveryMode) || DataRecoveryMode.Backup.Equals(MainViewModel.Instance.DataRecoveryMode))
            {
                var device = Singleton<DeviceManager>.GetInstance().GetCurDeviceObj();
                var productVersion = device == null ? string.Empty : device.Property.ProductVersion;
                
                // An empty or missing product version becomes "99.0.0", so a device without a
                // reported version compares as newer than 13.0. Version parsing expects at least a
                // major.minor form.
                Version devVersion = new Version(string.IsNullOrWhiteSpace(productVersion) ? "99.0.0" : productVersion);
                // When all four group selectors are AllSelect, a single "All" event is sent
                // instead of one event per item.
                if (VideoPhotoSelectType == DataSelectedType.AllSelect && SmsCallHistorySelectType == DataSelectedType.AllSelect 
                    && MemOtherSelectType == DataSelectedType.AllSelect && ThirdPartAppSelectType == DataSelectedType.AllSelect)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromDeviceSelect, "All");
                }
                else
                {
                    if (devVersion >= new Version(13, 0) && VideoPhotoSelectType == DataSelectedType.AllSelect && SmsCallHistorySelectType == DataSelectedType.AllSelect
                    && MemOtherSelectType == DataSelectedType.AllSelect && ThirdPartAppSelectType == DataSelectedType.AllSelect
                    && !Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.SafariHistory).IsSelected
                    && !Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CallHistory).IsSelected
                    && !Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.FaceTime).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Photos).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.PhotoVideo).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Contacts).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Messages).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Voicemails).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Notes).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Reminders).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Calendars).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.VoiceMemos).IsSelected
                    && Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Bookmarks).IsSelected)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromDeviceSelect, "Default");
                    }
                    else
                    {
                        // Each selected item in both lists sends one event named by its
                        // SwitchType. For example, two selected built-in types plus one selected
                        // third-party type send three events.
                        var tmph1 = Instance.DataTypeItems.Where(x => x.IsSelected);
                        foreach (var item in tmph1)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromDeviceSelect, item.SwitchType.ToString());
                        }
                        var tmphh1 = Instance.ThreePartDataTypeItems.Where(x => x.IsSelected);
                        foreach (var item in tmphh1)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromDeviceSelect, item.SwitchType.ToString());
                        }
                    }
                }
                // These start events are sent only in FromDevice and Backup modes, because this
                // whole block is inside that mode check.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.StartScanDevice001, "");

                GA_ClickScanBut(GAHelper.GetAllCoreFuncSource());
                // The per-device scan count is kept in config under "DeviceScanCnt_" plus the
                // device id. A missing value counts as 0, so the first scan reports and stores "1"
                // and the next reports and stores "2". int.Parse throws if the stored text is not
                // a number.
                var scantimes = ConfigHelper.GetKeyValue("DeviceScanCnt_" + uuid);
                if (string.IsNullOrEmpty(scantimes))
                {
                    scantimes = "0";
                }
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ScanDeviceSituation, (int.Parse(scantimes) + 1).ToString());
                ConfigHelper.AddKey("DeviceScanCnt_" + uuid, (int.Parse(scantimes) + 1).ToString());
            }
            #endregion

            // FromDevice and Backup share the device scan routine, and FromiTunes and History
            // share the iTunes routine. Any other mode gets only the resets above.
            if (DataRecoveryMode.FromDevice.Equals(MainViewModel.Instance.DataRecoveryMode)
            || DataRecoveryMode.Backup.Equals(MainViewModel.Instance.DataRecoveryMode))
            {
                // The search flag is set before the scan routine starts, in both the device and
                // the iTunes branch.
                Common.IsNeedExecuteSearch = true;
                ScanDataFromDevice();
            }
            else if(DataRecoveryMode.FromiTunes.Equals(MainViewModel.Instance.DataRecoveryMode)
            || DataRecoveryMode.History.Equals(MainViewModel.Instance.DataRecoveryMode))
            {
                Common.IsNeedExecuteSearch = true;
                #region GA统计，从iTunes备份
                {
                    // This mirrors the device analytics above with iTunes event names. There is
                    // one "AlliTunes" event when all four groups are fully selected; otherwise
                    // there is one event per selected item.
                    if (VideoPhotoSelectType == DataSelectedType.AllSelect && SmsCallHistorySelectType == DataSelectedType.AllSelect
                        && MemOtherSelectType == DataSelectedType.AllSelect && ThirdPartAppSelectType == DataSelectedType.AllSelect)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromiTunesSelect
                            , "AlliTunes");
                    }
                    else
                    {
                        var tmph1 = Instance.DataTypeItems.Where(x => x.IsSelected);
                        foreach (var item in tmph1)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromiTunesSelect, item.SwitchType.ToString());
                        }
                        var tmphh1 = Instance.ThreePartDataTypeItems.Where(x => x.IsSelected);
                        foreach (var item in tmphh1)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromiTunesSelect, item.SwitchType.ToString());
                        }
                    }
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.ClickScan, "");
                    GA_ClickScanBut(CoreFunc.Device_iTunes);
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.ScanStart, "Null");
                }
                #endregion
                ScanDataFromiTunes();
            }
            else if (DataRecoveryMode.FromiCloud.Equals(MainViewModel.Instance.DataRecoveryMode))
            {
                ScanDataFromiCloud();
            }
        }
        #endregion

        #region iTunes
        /// <summary>
        /// Clears IsAnalysisCompleted on each of the fifteen per-type view model singletons listed
        /// here, so none of them shows results from an earlier scan as finished.
        /// </summary>
        private void ResetAnalysisCompleted()
        {
            ViberCallVM.Instance.IsAnalysisCompleted = false;
            VoiceMemoVM.Instance.IsAnalysisCompleted = false;
            VoiceMailVM.Instance.IsAnalysisCompleted = false;
            CallVM.Instance.IsAnalysisCompleted = false;
            FaceTimeVM.Instance.IsAnalysisCompleted = false;
            SafariBookmarkVM.Instance.IsAnalysisCompleted = false;
            ContactsVM.Instance.IsAnalysisCompleted = false;
            MessageVM.Instance.IsAnalysisCompleted = false;
            NoteVM.Instance.IsAnalysisCompleted = false;
            CalendarVM.Instance.IsAnalysisCompleted = false;
            RemindersVM.Instance.IsAnalysisCompleted = false;
            SafariHistoryVM.Instance.IsAnalysisCompleted = false;
            MessengerVM.Instance.IsAnalysisCompleted = false;
            PhotoManagerVM.Instance.IsAnalysisCompleted = false;
            PhotoVideoManageVM.Instance.IsAnalysisCompleted = false;
        }
        #endregion

        #region 分析数据库
        /// <summary>
        /// 初始化文件夹中db数据库文件
        /// </summary>
        /// <returns></returns>
        int InitLocalDB()
        {
            // The value returned by InitDb is passed back unchanged; callers interpret it as a
            // status code.
            int ret = SqliteDBHelper.Instance.InitDb("messges");
            return ret;
        }
        #endregion

        #region 耗时统计
        private void SendAnalyzetimeGA()
        {
            // Timing is reported only for FromDevice mode; Backup mode sends nothing even though
            // it shares the device scan path.
            if (DataRecoveryMode.FromDevice.Equals(MainViewModel.Instance.DataRecoveryMode))
            {
                endTime = DateTime.Now;
                // Convert.ToInt32 rounds the elapsed seconds to the nearest integer, with halves
                // going to the even neighbour. A 12.6-second analysis is sent as "13s" and a
                // 12.5-second one as "12s".
                int sendGAtimes = Convert.ToInt32((endTime - startTime).TotalSeconds);
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.AnalyzeDeviceSucc, string.Format("{0}s", sendGAtimes));
            }
        }
        /// <summary>
        /// 初始化开始备份时间
        /// </summary>
        public void UpdateStartTime()
        {
            // This sets _startBackupTime, which is a separate field from the startTime that
            // SendAnalyzetimeGA subtracts from endTime.
            this._startBackupTime = DateTime.Now;
        }
        #endregion
        #region iCloudScaner
        private void ScanDataFromiCloud()
        {
        }
        #endregion
    }
}
