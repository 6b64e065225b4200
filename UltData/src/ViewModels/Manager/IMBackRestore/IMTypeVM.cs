/*
 * Backs up one messaging app's data from a connected iOS device into a folder on the computer,
 * lists those backups together with matching entries of BackupItemsByiTunes, opens a backup's
 * contents for viewing, and restores a chosen backup to the device. Commands bound to the view
 * check device mode, trust, version and space, then hand off to BeginBackup or BeginRestore. Those
 * call DeviceManager on background tasks and report each outcome by setting State, the value that
 * picks the visible panel. A backup folder counts as finished only once a BackupInfo.txt marker is
 * written, and LoadBackupList deletes folders without it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using TS.Common.Helper;
using TS.Foundation;
using TS.Foundation.Data.Backup;
using TS.Foundation.Data.Device;
using TS.MvvmLight.Command;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.Themes.Controls;
using UltData.ViewModels.Activity;
using UltData.ViewModels.RecoverFromDevice;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.ViewModels.RecoverFromiTunes;
using UltData.Views;
using UltData.Views.Manager;
using UltData.Views.RecoverFromiTunes;
using UltDataLibs.DataAnalysis;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;

namespace UltData.ViewModels.Manager.IMBackRestore
{
    /// <summary>
    /// One instance serves one messaging app, chosen by IMType and IMIdentifyStr. IMIdentifyStr
    /// names the subfolder that holds that app's backups on each disk. Most work runs through the
    /// relay commands below. State shared with other pages lives in singletons such as
    /// IMBackRestoreVM.Instance, MainViewModel.Instance and DataManageVM.Instance, so this class
    /// changes what those pages show. Decrypted copies of encrypted backups are cached in
    /// IMBackRestoreVM.Instance.dicEncryptBackups and reused across commands.
    /// </summary>
    public class IMTypeVM : ViewModelBase
    {
        ILanguageService _languageSer;
        /// <summary>
        /// Device id recorded by BeginRestore when a restore starts. RestoreRetry compares the
        /// current device id with it and retries only on the same device. It stays empty until the
        /// first restore, so before then a retry matches only if the current id is also empty.
        /// </summary>
        string currentDeviceId = string.Empty;
        /// <summary>
        /// Starts true so the home/back button is usable until a backup begins. BeginBackup clears
        /// it and sets it back after five seconds, and the State setter recomputes it on every
        /// state change.
        /// </summary>
        private bool _isHomeBackBtnEnable = true;
        /// <summary>
        /// A new source is created by each BeginBackup. BackHome and BackPreview cancel it when the
        /// user abandons a running backup. The backup task checks its token after DeviceBackup
        /// returns, to tell a user cancel apart from a failure.
        /// </summary>
        private CancellationTokenSource cancelTS;

        /// <summary>
        /// IM初始名称
        /// </summary>
        public string BeginBackFoleder { get; set; }

        /// <summary>
        /// Stores the identifier and prepares an empty backup list. BackupInfoTip is formatted with
        /// IMName, which depends on IMType as it stands when the constructor runs. The language
        /// handler reformats it, and every other tip, whenever the language changes.
        /// </summary>
        public IMTypeVM(string imDentify)
        {
            IMIdentifyStr = imDentify;
            if (_items == null)
            {
                _items = new ObservableCollection<BackupModel>();
            }
            else
            {
                _items.Clear();
            }

            BackupInfoTip = string.Format(Components.LanSer.GetString("SocialApp_OneKeyToBackup"), IMName);
            _languageSer = IoC.Get<ILanguageService>();
            if (_languageSer != null)
            {
                // Removing before adding keeps at most one subscription from this instance, even
                // if the handler was already attached.
                _languageSer.LanguageChangedEvent -= _languageSer_LanguageChangedEvent;
                _languageSer.LanguageChangedEvent += _languageSer_LanguageChangedEvent;
            }
        }

        /// <summary>
        /// Rebuilds every localized, formatted string on the UI thread, because the setters raise
        /// change notifications that bound controls consume. Each string comes from a resource key
        /// formatted with IMName and, for the device lines, ConnectDeviceInfo, so both are reread
        /// in the new language. A new display string built from IMName must be added here as well,
        /// or it will stay in the old language after a switch.
        /// </summary>
        private void _languageSer_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            Execute.OnUIThread(() =>
            {
                IsbackupDeviceInfo = string.Format(Components.LanSer.GetString("SocialApp_DeviceHasConnect"), ConnectDeviceInfo, IMName);
                IsbackupDataTip = string.Format(Components.LanSer.GetString("SocialApp_DataWaitPatient"), IMName);
                BackupInfoTip = string.Format(Components.LanSer.GetString("SocialApp_OneKeyToBackup"), IMName);

                ReadyRestoreDeviceInfo = string.Format(Components.LanSer.GetString("SocialApp_RestoreAppDataInfo"), ConnectDeviceInfo, IMName);
                ReadyRestoreDataTip = string.Format(Components.LanSer.GetString("SocialApp_RestoreRiskTip"), IMName);
                ReadyRestoreRiskTip = string.Format(Components.LanSer.GetString("SocialApp_RestoreRiskClear"), IMName);

                IsRestoreDataTip = string.Format(Components.LanSer.GetString("SocialApp_IsRestoreAppData"), IMName, ConnectDeviceInfo);
                IsRestoreDataInfo = string.Format(Components.LanSer.GetString("SocialApp_RestoreBePatient"), IMName);

                BackRetoreListTitle = string.Format(Components.LanSer.GetString("SocialApp_SelectToBackResFromList"), IMName);

                // IMDescription's getter recomputes its text anyway. Calling the setter here is
                // what raises PropertyChanged, so the bound view rereads the text.
                UpdataIMDescription();
            }
            );
        }

        /// <summary>
        /// IM身份标识
        /// </summary>
        public string IMIdentifyStr { get; set; }
        /// <summary>
        /// IM应用类型
        /// </summary>
        public IMType IMType { get; set; }

        /// <summary>
        /// IM名称
        /// </summary>
        public string IMName
        {
            get
            {
                // Maps IMType to a localized display name. KakaoTalk uses a fixed literal rather
                // than a resource key. Any type without a case, such as IMType.Kik, falls through
                // to the same text as IMType.WhatsApp.
                switch (IMType)
                {
                    case IMType.WeChat:
                        return Components.LanSer.GetString("SocialApp_Wechat");
                    case IMType.WhatsApp:
                        return Components.LanSer.GetString("SocialApp_WhatsApp");
                    case IMType.KakaoTalk:
                        return "KakaoTalk";
                    case IMType.Line:
                        return Components.LanSer.GetString("SocialApp_Line");
                    case IMType.Viber:
                        return Components.LanSer.GetString("SocialApp_Viber");
                    case IMType.Instagram:
                        return Components.LanSer.GetString("SocialApp_Instagram");
                    default:
                        return Components.LanSer.GetString("SocialApp_WhatsApp");
                }
            }
        }

        /// <summary>
        /// IM说明
        /// </summary>
        private string _imDescription;
        public string IMDescription
        {
            get
            {
                // The getter ignores the stored value. Each read recomputes the text from IMType
                // through GetIMType and overwrites _imDescription, so a value set from outside
                // lasts only until the next read. The setter matters only for its change
                // notification.
                return _imDescription = GetIMType();
            }
            set
            {
                _imDescription = value;
                base.RaisePropertyChanged("IMDescription");
            }
        }
        /// <summary>
        /// Returns the localized tip for the current IMType. KakaoTalk gets a fixed literal, and
        /// types without a case, such as IMType.Instagram and IMType.Kik, get the IMType.WhatsApp
        /// tip. UpdataIMDescription repeats this mapping, so a change to one must be made in both.
        /// </summary>
        private string GetIMType()
        {
            switch (IMType)
            {
                case IMType.WhatsApp:
                    return Components.LanSer.GetString("Back_Restore_WhatsApp_tips");
                case IMType.KakaoTalk:
                    return "KakaoTalk";
                case IMType.Line:
                    return Components.LanSer.GetString("Back_Restore_Line_tips");
                case IMType.Viber:
                    return Components.LanSer.GetString("Back_Restore_Viber_tips");
                case IMType.WeChat:
                    return Components.LanSer.GetString("Back_Restore_WeChat_tips");
                default:
                    return Components.LanSer.GetString("Back_Restore_WhatsApp_tips");
            }
        }

        /// <summary>
        /// Pushes the same text as GetIMType through the IMDescription setter so that
        /// PropertyChanged fires. It is called after a language change.
        /// </summary>
        private void UpdataIMDescription()
        {
            switch (IMType)
            {
                case IMType.WhatsApp:
                    IMDescription = Components.LanSer.GetString("Back_Restore_WhatsApp_tips");
                    break;
                case IMType.KakaoTalk:
                    IMDescription = "KakaoTalk";
                    break;
                case IMType.Line:
                    IMDescription = Components.LanSer.GetString("Back_Restore_Line_tips");
                    break;
                case IMType.Viber:
                    IMDescription = Components.LanSer.GetString("Back_Restore_Viber_tips");
                    break;
                case IMType.WeChat:
                    IMDescription = Components.LanSer.GetString("Back_Restore_WeChat_tips");
                    break;
                default:
                    IMDescription = Components.LanSer.GetString("Back_Restore_WhatsApp_tips");
                    break;
            }
        }

        /// <summary>
        /// 备份进度
        /// </summary>
        private double _backUpPercent;
        /// <summary>
        /// Backup progress bound to the view. BeginBackup resets it to 0 and InitBackupTimer raises
        /// it by 0.5 each second for ten seconds. BackPreview sends the current value with the stop
        /// event when the user cancels.
        /// </summary>
        public double BackUpPercent
        {
            get { return _backUpPercent; }
            set { _backUpPercent = value; base.RaisePropertyChanged("BackUpPercent"); }
        }

        /// <summary>
        /// 恢复进度
        /// </summary>
        private double _restorePercent;
        /// <summary>
        /// Reset to 0 by BeginRestore before a restore starts; this class sets no other value.
        /// </summary>
        public double RestorePercent
        {
            get { return _restorePercent; }
            set { _restorePercent = value; base.RaisePropertyChanged("RestorePercent"); }
        }

        /// <summary>
        /// 备份恢复按钮是否可见
        /// </summary>
        private bool _isRestoreBtnVisible;
        /// <summary>
        /// Follows State: the State setter makes it true only in ViewBackupHistory.
        /// </summary>
        public bool IsRestoreBtnVisible
        {
            get { return _isRestoreBtnVisible; }
            set { _isRestoreBtnVisible = value; base.RaisePropertyChanged("IsRestoreBtnVisible"); }
        }

        /// <summary>
        /// 返回按钮是否可用
        /// </summary>
        public bool IsHomeBackBtnEnable
        {
            get { return _isHomeBackBtnEnable; }
            set { _isHomeBackBtnEnable = value; base.RaisePropertyChanged("IsHomeBackBtnEnable"); }
        }

        //备份前
        private string _backupInfoTip;
        public string BackupInfoTip
        {
            get { return _backupInfoTip; }
            set { _backupInfoTip = value; base.RaisePropertyChanged("BackupInfoTip"); }
        }

        private string _isbackupDeviceInfo;
        /// <summary>
        /// Text shown during a backup, naming the device model and the app. Set by BeginBackup and
        /// again on a language change.
        /// </summary>
        public string IsbackupDeviceInfo
        {
            get { return _isbackupDeviceInfo; }
            set { _isbackupDeviceInfo = value; base.RaisePropertyChanged("IsbackupDeviceInfo"); }
        }

        private string _isbackupDataTip;
        /// <summary>
        /// Wait text shown during a backup, set together with IsbackupDeviceInfo.
        /// </summary>
        public string IsbackupDataTip
        {
            get { return _isbackupDataTip; }
            set { _isbackupDataTip = value; base.RaisePropertyChanged("IsbackupDataTip"); }
        }

        //恢复前
        private string _readyRestoreDeviceInfo;
        /// <summary>
        /// Pre-restore texts, set when Restore reaches ReadyToRestore and rebuilt on a language
        /// change.
        /// </summary>
        public string ReadyRestoreDeviceInfo
        {
            get { return _readyRestoreDeviceInfo; }
            set { _readyRestoreDeviceInfo = value; base.RaisePropertyChanged("ReadyRestoreDeviceInfo"); }
        }

        private string _readyRestoreDataTip;
        public string ReadyRestoreDataTip
        {
            get { return _readyRestoreDataTip; }
            set { _readyRestoreDataTip = value; base.RaisePropertyChanged("ReadyRestoreDataTip"); }
        }

        private string _backRetoreListTitle;
        /// <summary>
        /// List heading. The State setter refreshes it each time the page enters ViewBackupHistory.
        /// </summary>
        public string BackRetoreListTitle
        {
            get { return _backRetoreListTitle; }
            set { _backRetoreListTitle = value; base.RaisePropertyChanged("BackRetoreListTitle"); }
        }

        private string _readyRestoreRiskTip;
        public string ReadyRestoreRiskTip
        {
            get { return _readyRestoreRiskTip; }
            set { _readyRestoreRiskTip = value; base.RaisePropertyChanged("ReadyRestoreRiskTip"); }
        }

        private string _isRestoreDataTip;
        /// <summary>
        /// Restore-in-progress texts, set by BeginRestore before the restore call.
        /// </summary>
        public string IsRestoreDataTip
        {
            get { return _isRestoreDataTip; }
            set { _isRestoreDataTip = value; base.RaisePropertyChanged("IsRestoreDataTip"); }
        }

        private string _isRestoreDataInfo;
        public string IsRestoreDataInfo
        {
            get { return _isRestoreDataInfo; }
            set { _isRestoreDataInfo = value; base.RaisePropertyChanged("IsRestoreDataInfo"); }
        }

        /// <summary>
        /// 连接的设备的型号
        /// </summary>
        public string ConnectDeviceInfo
        {
            get
            {
                // Read from DeviceManager on every access, so strings formatted from it name the
                // device connected at that moment, not the one connected at construction.
                return DeviceManager.GetInstance().GetCurDeviceModel(3);
            }
        }

        /// <summary>
        /// 备份列表
        /// </summary>
        private ObservableCollection<BackupModel> _items;
        /// <summary>
        /// Backups shown in the history list, newest first. It is filled only by LoadBackupList and
        /// shrunk by DeleteBackup. As an ObservableCollection bound to the view, its changes belong
        /// on the UI thread.
        /// </summary>
        public ObservableCollection<BackupModel> Items
        {
            get { return _items; }
            set { _items = value; base.RaisePropertyChanged("Items"); }
        }

        /// <summary>
        /// 状态转换
        /// </summary>
        private BackUpOrRestoreState _state = new BackUpOrRestoreState();
        public BackUpOrRestoreState State
        {
            get { return _state; }
            // The single switch for which panel the page shows. Besides storing the value it
            // derives two button flags. The restore button shows only in ViewBackupHistory, and
            // the home/back button is disabled only in IsRestore. Background tasks in BeginBackup
            // and BeginRestore assign State too, so these derived properties can change from a
            // worker thread.
            set
            {
                _state = value;
                IsRestoreBtnVisible = value == BackUpOrRestoreState.ViewBackupHistory ? true : false;
                IsHomeBackBtnEnable = (value == BackUpOrRestoreState.IsRestore || value == BackUpOrRestoreState.IsRestore) ? false : true;
                if (value == BackUpOrRestoreState.ViewBackupHistory)
                {
                    BackRetoreListTitle = string.Format(Components.LanSer.GetString("SocialApp_SelectToBackResFromList"), IMName);
                }
                base.RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Stamped just before BeginBackup runs. BackPreview and the success path in BeginBackup
        /// subtract it from backupEndTime to build timing events.
        /// </summary>
        private DateTime backupStartTime = new DateTime();
        private DateTime backupEndTime = new DateTime();

        /// <summary>
        /// 当前选中的备份Model
        /// </summary>
        private BackupModel _currentBackModel;
        /// <summary>
        /// The backup being worked on. It is a new model while a backup runs, the chosen backup
        /// while its data is viewed, and the restored item during a restore. DeleteUnCompleteBackup
        /// deletes whatever folder its BackupPath names, so that path must point at the abandoned
        /// backup before the call.
        /// </summary>
        public BackupModel CurrentBackModel
        {
            get { return _currentBackModel; }
            set { _currentBackModel = value; RaisePropertyChanged("CurrentBackModel"); }
        }

        /// <summary>
        /// 是否显示备份列表空视图
        /// </summary>
        private bool _isShowEmptyView;

        /// <summary>
        /// True when Items is empty. LoadBackupList sets it true first and clears it once items
        /// exist. DeleteBackup sets it when the last item goes.
        /// </summary>
        public bool IsShowEmptyView
        {
            get { return _isShowEmptyView; }
            set { _isShowEmptyView = value; RaisePropertyChanged("IsShowEmptyView"); }
        }

        private BackupModel _selectedItem;

        /// <summary>
        /// The backup chosen for restore or viewing. LoadBackupList preselects the newest entry.
        /// RestoreImmedieately replaces it with CurrentBackModel when the restore did not start
        /// from the list. Restore and RestoreImmedieately rewrite its BackupPath to a decrypted
        /// folder when the backup is encrypted.
        /// </summary>
        public BackupModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                base.RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Records which flow led to a device-state page: 1 from backup, 2 from restore. It is set
        /// before most switches to the disconnect, special-mode or trust guide pages. This class
        /// only writes it.
        /// </summary>
        public int DisConnectState; //(1：从备份开始2：从恢复开始)

        #region 命令

        /// <summary>
        /// 加载/卸载页面
        /// </summary>
        private RelayCommand _viewLoadedCommand;

        /// <summary>
        /// Built on first read and reused afterwards, like the other command properties in this
        /// region.
        /// </summary>
        public RelayCommand ViewLoadedCommand
        {
            get
            {
                if (_viewLoadedCommand == null)
                {
                    _viewLoadedCommand = new RelayCommand(ViewLoaded);
                }
                return _viewLoadedCommand;
            }
        }

        /// <summary>
        /// Attaches the device connect and disconnect handlers when the view loads. Removing each
        /// handler before adding it keeps a single subscription even if the view loads several
        /// times. ViewUnLoaded detaches both.
        /// </summary>
        private void ViewLoaded(object para)
        {
            DeviceManager.GetInstance().eventDeviceConnect -= DeviceConnectEvent;
            DeviceManager.GetInstance().eventDeviceConnect += DeviceConnectEvent;
            DeviceManager.GetInstance().eventDeviceDisconnect -= DeviceDisconnectEvent;
            DeviceManager.GetInstance().eventDeviceDisconnect += DeviceDisconnectEvent;
        }

        private RelayCommand _viewUnLoadedCommand;

        public RelayCommand ViewUnLoadedCommand
        {
            get
            {
                if (_viewUnLoadedCommand == null)
                {
                    _viewUnLoadedCommand = new RelayCommand(ViewUnLoaded);
                }
                return _viewUnLoadedCommand;
            }
        }

        private void ViewUnLoaded(object para)
        {
            DeviceManager.GetInstance().eventDeviceConnect -= DeviceConnectEvent;
            DeviceManager.GetInstance().eventDeviceDisconnect -= DeviceDisconnectEvent;
        }

        /// <summary>
        /// 开始备份
        /// </summary>
        private RelayCommand _backupCommand;

        public RelayCommand BackupCommand
        {
            get
            {
                if (_backupCommand == null)
                {
                    _backupCommand = new RelayCommand(BackUp);
                }
                return _backupCommand;
            }
        }

        /// <summary>
        /// Entry for the backup button, routed by device mode. DFU and Recovery show the
        /// special-state page, and no device shows the disconnect page. Any other mode must be
        /// trusted and unlocked before the version, app, space and password checks run. Those later
        /// checks and BeginBackup run on a background task so the UI stays responsive. A non-null
        /// para marks a press from the page itself and adds function-select events.
        /// </summary>
        private void BackUp(object para)
        {
            // Marks the backup flow; ViewBackupHistory sets the same flag to true.
            Common.isImHistoryMode = false;
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.BeforeConnect, "Null");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.ClickeBackup, $"{IMType}");

            if (para != null)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.FunctionSelect, "Backup");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppFunctionSelect, GALabel.GetInstance().AppFunctionSelect + "_Backup");
            }

            // Device states other than DFU, Recovery and Unknown (no device) fall to default, which is the
            // connected state that can back up.
            var mode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
            switch (mode)
            {
                case TS.Foundation.Data.Device.DeviceMode.DFU:
                    DisConnectState = 1;
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                    RecoveryModeVM.Instance.RecovMode = DeviceModeState.DFU;
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "DFU");
                    }
                    // The special-state page binds to the shared RecoveryModeVM singleton.
                    // IsShowBackBtn and RecovMode are set before the view is created, so it opens
                    // in the right mode.
                    MainViewModel.Instance.MainView = new SpecialDeviceStateView() { DataContext = RecoveryModeVM.Instance };
                    break;
                case TS.Foundation.Data.Device.DeviceMode.Recovery:
                    DisConnectState = 1;
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                    RecoveryModeVM.Instance.RecovMode = DeviceModeState.RecoveryExitPrepair;
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "Recovery");
                    }
                    MainViewModel.Instance.MainView = new SpecialDeviceStateView() { DataContext = RecoveryModeVM.Instance };
                    break;
                case TS.Foundation.Data.Device.DeviceMode.Unknown:
                    GALabel.GetInstance().UserClickPage = "BackupNoConnect";
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                    DisConnectState = 1;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.ConnectPage, $"{IMType}");
                    MainViewModel.Instance.MainView = new DisConnectView() { DataContext = RecoveryModeVM.Instance };
                    break;
                default:

                    if (para != null)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupConnectSuccess, "");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupConnectSituation, GALabel.GetInstance().AppFunctionSelect + "_BackupConnectSuccess");
                    }

                    // Trust and unlock are read once. The event branches and the guard below both
                    // use these values, so the event sent and the page shown always agree.
                    var deviceObj = DeviceManager.GetInstance().GetCurDeviceObj();
                    var isDeviceUnlock = DeviceManager.GetInstance().IsDeviceRestartUnlock();
                    // The three inner branches only choose which connection event to send:
                    // untrusted and locked, untrusted only, or locked only. The guard after them
                    // does the navigation.
                    if (!(deviceObj.IsTrust && isDeviceUnlock))
                    {
                        if (!deviceObj.IsTrust && !isDeviceUnlock)
                        {
                            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "DeviceNeedTrustAndUnlock");
                            }
                        }
                        else if (!deviceObj.IsTrust && isDeviceUnlock == true)
                        {
                            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "Untrusted");
                            }
                        }
                        else if (deviceObj.IsTrust && !isDeviceUnlock)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "NotUnlocked");
                        }
                    }
                    else
                    {
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.ConnectionSucc, "Null");
                        }
                    }

                    // An untrusted or locked device goes to the trust guide and the backup does
                    // not start. The user must start it again after trusting or unlocking.
                    if (!(deviceObj.IsTrust && isDeviceUnlock))
                    {
                        DisConnectState = 1;
                        BelieveInVM.Instance.IsShowBackBtn = true;
                        MainViewModel.Instance.MainView = new BelieveInGuide() { DataContext = BelieveInVM.Instance };

                        return;
                    }

                    // An empty or missing ProductVersion becomes 99.0.0, so an unknown version
                    // passes the below-10 check. Example: "9.3.5" gives Version 9.3.5, which is
                    // below 10.0, so the dialog shows and nothing is backed up.
                    var iOSVersion = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj()?.Property?.ProductVersion ?? string.Empty;
                    var exVersion = new Version(string.IsNullOrWhiteSpace(iOSVersion) ? "99.0.0" : iOSVersion);

                    if (exVersion < new Version(10, 0))
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "BackupUnder10");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_BackupUnder10");
                        OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_UpdateOptSystem"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                        return;
                    }

                    // The rest runs on a thread-pool task because the install, disk and password
                    // checks query the device. Each dialog is therefore marshalled with
                    // Execute.OnUIThread. Each failed check returns from the task without changing
                    // State.
                    Task.Run(() =>
                    {
                        if (!SocialAppHelper.CheckIsIOSAppInstall(AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId()))
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "DeviceNoInstallApp");
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_DeviceNoInstallApp");
                            Execute.OnUIThread(() =>
                            {
                                OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_NotInstallApp"), IMName), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                            });
                            return;
                        }

                        // Needs at least 1024*1024*100 = 104,857,600 bytes (100 MiB) free under
                        // the path from DiskSpaceHelper.GetUltdataSavePath. With 104,857,599 free
                        // bytes the backup is refused.
                        if (DiskHelper.GetSpecifyDirectoryFreeSpace(DiskSpaceHelper.GetUltdataSavePath()) < (1024 * 1024 * 100))
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "NoEnoughSpace");
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_NoEnoughSpace");
                            Execute.OnUIThread(() =>
                            {
                                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_ComputerSpcaeNotEnougth"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                            });
                            return;
                        }

                        // Device free space must also reach 100 MiB, and the 100 passed to the
                        // message is the figure it shows. When disk info is null, this check is
                        // skipped and the backup goes ahead.
                        DeviceDiskInfo deviceDisk = DeviceManager.GetInstance().GetCurDeviceDiskInfo();
                        if (deviceDisk != null)
                        {
                            if (deviceDisk.TotalDataAvailable < (1024 * 1024 * 100))
                            {
                                Execute.OnUIThread(() =>
                                {
                                    OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_DeviceSpcaeNotEnougth"), 100), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                                });
                                return;
                            }
                        }
                        // A device with a backup password set must have it removed through
                        // RemoveDeviceBackupPwd before backing up. If the dialog does not report
                        // IsOperateSuccess, BeginBackup is not called and State does not change.
                        bool backupEncrypt = AppService.Core.Singleton<DeviceManager>.GetInstance().DeviceHaveBackupPassword();
                        if (backupEncrypt)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "DeviceHasEncrypt");
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_DeviceHasEncrypt");
                            bool removeResult = false;
                            Execute.OnUIThread(() =>
                            {
                                RemoveDeviceBackupPwd RemoveDeviceBackPwdDlg = new RemoveDeviceBackupPwd();
                                RemoveDeviceBackPwdDlg.Owner = App.Current.MainWindow;
                                RemoveDeviceBackPwdDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                RemoveDeviceBackPwdDlg.ShowDialog();
                                removeResult = RemoveDeviceBackPwdDlg.IsOperateSuccess;
                            });
                            if (removeResult)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "DeviceHasDecryptSuccess");
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_DeviceHasDecryptSuccess");
                                // The start time is stamped right before BeginBackup, so the
                                // timing events measure the backup itself.
                                backupStartTime = DateTime.Now;
                                BeginBackup();
                            }
                        }
                        else
                        {
                            backupStartTime = DateTime.Now;
                            BeginBackup();
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// 备份失败的重试
        /// </summary>
        private RelayCommand _backUpFailedRetryCommand;

        public RelayCommand BackUpFailedRetryCommand
        {
            get
            {
                if (_backUpFailedRetryCommand == null)
                {
                    _backUpFailedRetryCommand = new RelayCommand(BackUpFailedRetry);
                }
                return _backUpFailedRetryCommand;
            }
        }

        /// <summary>
        /// Retry only returns the page to ReadyToBackUp. The user presses backup again, which
        /// reruns every check in BackUp.
        /// </summary>
        private void BackUpFailedRetry(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.ClickRetry, $"{IMType}");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.UserOperate, GAction.BackupFailedTryAgain, GALabel.GetInstance().AppFunctionSelect);
            State = BackUpOrRestoreState.ReadyToBackUp;
        }

        /// <summary>
        /// 恢复备份
        /// </summary>
        private RelayCommand _restoreCommand;

        public RelayCommand RestoreCommand
        {
            get
            {
                // This call runs on every read of the property, including the first read that
                // builds the command. It does not run when the command executes.
                DiscountDialogVM.FunctionClickShowDiscount(); // Item 2 用户每进入历史备份点击次数，触发第二个弹窗
                if (_restoreCommand == null)
                {
                    _restoreCommand = new RelayCommand(Restore);
                }
                return _restoreCommand;
            }
        }

        /// <summary>
        /// Moves from the backup list to the pre-restore panel. It requires a selected item and
        /// decrypts it if needed. It then sets ReadyToRestoreFrom to 1 and routes on device mode
        /// the way BackUp does. Only a trusted, unlocked device in Normal mode reaches
        /// ReadyToRestore. Normal2 and any other unlisted mode leave the page as it is.
        /// </summary>
        private void Restore(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.SelectBackupRestore, $"{IMType}");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.BeforeConnect, "Null");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackuplistToRestore, GALabel.GetInstance().AppFunctionSelect);
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.FromPrevioustoRestorePage, "BackupList");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppFromPrevioustoRestorePage, GALabel.GetInstance().AppFunctionSelect + "_BackupList");
            if (SelectedItem == null)
            {
                OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_SelectBackupToRestore"), IMName), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                return;
            }
            else
            {
                // Decryption happens before the device checks. A wrong password or a cancelled
                // dialog ends the method with the page unchanged.
                if (SelectedItem.IsEncrypted)
                {
                    var backupInfo = new BackupFileInfo();
                    var folder = SelectedItem.BackupPath;
                    backupInfo.Path = SelectedItem.BackupPath;
                    backupInfo.Date = TimeHelper.ToStr(SelectedItem.BackupDate, "yyyy-MM-dd");
                    backupInfo.Size = (ulong)DiskHelper.GetFolderSize(folder);
                    backupInfo.IsEncrypted = true;
                    var decryptedFolder = string.Empty;
                    // dicEncryptBackups maps an encrypted folder to its decrypted copy and is
                    // shared through IMBackRestoreVM. A cached copy counts only if its folder
                    // still exists and contains Manifest.mbdb or Manifest.db; otherwise the dialog
                    // asks again. Here a hit only fills the local. RestoreImmedieately later
                    // rewrites SelectedItem to the cached folder.
                    if (IMBackRestoreVM.Instance.dicEncryptBackups.ContainsKey(folder))
                    {
                        var existDecryptFolder = IMBackRestoreVM.Instance.dicEncryptBackups[folder];
                        if (Directory.Exists(existDecryptFolder))
                        {
                            bool isDecrypted = File.Exists(Path.Combine(existDecryptFolder, "Manifest.mbdb")) || File.Exists(Path.Combine(existDecryptFolder, "Manifest.db"));
                            if (isDecrypted)
                            {
                                decryptedFolder = existDecryptFolder;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(decryptedFolder))
                    {
                        var dlg = new BackupDecryptDialog(backupInfo, false);
                        dlg.Owner = Application.Current.MainWindow;
                        dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dlg.ShowDialog();
                        if (!dlg.IsDecrypted)
                        {
                            return;
                        }
                        // After a fresh decrypt, the item points at the decrypted copy and is no
                        // longer marked encrypted, so later steps use it directly. The cache is
                        // keyed by the original encrypted path, so a model rebuilt by the next
                        // list load still finds the copy.
                        SelectedItem.IsEncrypted = false;
                        SelectedItem.BackupPath = dlg.DecryptedFolder;
                        decryptedFolder = dlg.DecryptedFolder;
                        IMBackRestoreVM.Instance.dicEncryptBackups[folder] = dlg.DecryptedFolder;
                    }
                }
            }

            // The value 1 tells RestoreImmedieately and BackPreview that the restore started from
            // this page's list. With other values, RestoreImmedieately uses CurrentBackModel, and
            // BackPreview goes to the data view or the start panel.
            IMBackRestoreVM.Instance.ReadyToRestoreFrom = 1;
            var deviceMode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
            switch (deviceMode)
            {
                case TS.Foundation.Data.Device.DeviceMode.DFU:
                    DisConnectState = 2;
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                    RecoveryModeVM.Instance.RecovMode = DeviceModeState.DFU;
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "DFU");
                    }
                    MainViewModel.Instance.MainView = new SpecialDeviceStateView() { DataContext = RecoveryModeVM.Instance };
                    break;
                case TS.Foundation.Data.Device.DeviceMode.Recovery:
                    DisConnectState = 2;
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                    RecoveryModeVM.Instance.RecovMode = DeviceModeState.RecoveryExitPrepair;
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "Recovery");
                    }
                    MainViewModel.Instance.MainView = new SpecialDeviceStateView() { DataContext = RecoveryModeVM.Instance };
                    break;
                case TS.Foundation.Data.Device.DeviceMode.Unknown:
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                    DisConnectState = 2;
                    MainViewModel.Instance.MainView = new DisConnectView() { DataContext = RecoveryModeVM.Instance };
                    break;
                // Normal2 does nothing: no page change and no message.
                case TS.Foundation.Data.Device.DeviceMode.Normal2:
                    break;
                case TS.Foundation.Data.Device.DeviceMode.Normal:
                    var deviceObj = DeviceManager.GetInstance().GetCurDeviceObj();
                    var isDeviceUnlock = DeviceManager.GetInstance().IsDeviceRestartUnlock();
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreConnectSuccess, GALabel.GetInstance().AppFunctionSelect);
                    // This is the same trust and unlock event logic and guard as in BackUp, with 2
                    // marking the restore flow.
                    if (!(deviceObj.IsTrust && isDeviceUnlock))
                    {
                        if (!deviceObj.IsTrust && !isDeviceUnlock)
                        {
                            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "DeviceNeedTrustAndUnlock");
                            }
                        }
                        else if (!deviceObj.IsTrust && isDeviceUnlock == true)
                        {
                            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "Untrusted");
                            }
                        }
                        else if (deviceObj.IsTrust && !isDeviceUnlock)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "NotUnlocked");
                        }
                    }
                    else
                    {
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.ConnectionSucc, "Null");
                        }
                    }
                    if (!(deviceObj.IsTrust && isDeviceUnlock))
                    {
                        DisConnectState = 2;
                        BelieveInVM.Instance.IsShowBackBtn = true;
                        MainViewModel.Instance.MainView = new BelieveInGuide() { DataContext = BelieveInVM.Instance };
                        return;
                    }
                    if (SelectedItem == null)
                    {
                        OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_SelectBackupToRestore"), IMName), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                        return;
                    }
                    // Setting State first shows the pre-restore panel. Its texts are then
                    // formatted with the connected device model.
                    State = BackUpOrRestoreState.ReadyToRestore;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.RestorePage, $"{IMType}");
                    GALabel.GetInstance().UserClickPage = "RestoreButton";
                    ReadyRestoreDeviceInfo = string.Format(Components.LanSer.GetString("SocialApp_RestoreAppDataInfo"), ConnectDeviceInfo, IMName);
                    ReadyRestoreDataTip = string.Format(Components.LanSer.GetString("SocialApp_RestoreRiskTip"), IMName);
                    ReadyRestoreRiskTip = string.Format(Components.LanSer.GetString("SocialApp_RestoreRiskClear"), IMName);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 查看备份历史
        /// </summary>
        private RelayCommand _viewBackupHistoryCommand;

        public RelayCommand ViewBackupHistoryCommand
        {
            get
            {
                if (_viewBackupHistoryCommand == null)
                {
                    _viewBackupHistoryCommand = new RelayCommand(ViewBackupHistory);
                }
                return _viewBackupHistoryCommand;
            }
        }

        /// <summary>
        /// Shows the backup list. para is the string tag of the button used, and it only selects
        /// which GA events and labels are recorded. A null para reaches the default case; a
        /// non-string para makes the cast throw. Whatever the tag, the list is reloaded from disk
        /// before State switches.
        /// </summary>
        private void ViewBackupHistory(object para)
        {
            Common.isImHistoryMode = true;
            if (para != null)
            {
                GALabel.GetInstance().UserClickPage = "BackupFilesToRestore";
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppFunctionSelect, GALabel.GetInstance().AppFunctionSelect + "_Restore");
            }
            switch ((string)para)
            {
                case "readyRestore":
                    GALabel.GetInstance().ViewBackupHistoryEntry = "Restore";
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.FunctionSelect, "Restore");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.RestoreSelect, $"{IMType}");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.BackupList, $"{IMType}");
                    break;
                case "readyRestoreView":
                    GALabel.GetInstance().ViewBackupHistoryEntry = "ToViewThePreviousBackupFiles";
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.FunctionSelect, "ViewBackupFile");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.BackupList, $"{IMType}");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.UserOperate, GAction.ToViewPreviousBackupList, GALabel.GetInstance().AppFunctionSelect);
                    break;
                case "backupSuccess":
                    GALabel.GetInstance().ViewBackupHistoryEntry = "ToBackupSuccessVIewBackupFiles";
                    GALabel.GetInstance().UserClickPage = "VIewBackupFiles";
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.ViewBackupList, $"{IMType}");
                    //BackupEnd to BackupList
                    break;
                case "backupFailed":
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.UserOperate, GAction.TryAgainToViewBackupList, GALabel.GetInstance().AppFunctionSelect);
                    //BackupFailed to BackupList
                    break;
                default:
                    break;
            }

            // Order matters. LoadBackupList fills Items and SelectedItem first, and the State
            // setter then refreshes the list title.
            LoadBackupList();
            State = BackUpOrRestoreState.ViewBackupHistory;
        }

        /// <summary>
        /// 返回首页
        /// </summary>
        private RelayCommand _backHomeCommand;

        public RelayCommand BackHomeCommand
        {
            get
            {
                if (_backHomeCommand == null)
                {
                    _backHomeCommand = new RelayCommand(BackHome);
                }
                return _backHomeCommand;
            }
        }

        /// <summary>
        /// Returns to the main view. Only a running backup needs confirmation: No keeps it running
        /// and stays on the page, while Yes cancels it and deletes its partial folder. In every
        /// other state, shared data in DataManageVM is cleared and the main view is restored
        /// without asking.
        /// </summary>
        private void BackHome(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.UsersChurn, GAction.ButtonSelect, GALabel.GetInstance().AppFunctionSelect + "_" + GALabel.GetInstance().UserClickPage + "_Home");
            switch (State)
            {
                //没备份完成主动Back，删除此次备份
                case BackUpOrRestoreState.IsBackUp:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "BackupingCancelTip");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_BackupingCancelTip");
                    MessageBoxResult result = YesNoMessageDialogCustom.ShowMessage(Components.LanSer.GetString("Public_Running_CloseTips"), "", Components.LanSer.GetString("btn_yes"), Components.LanSer.GetString("btn_no"), MessageBoxImage.Question, App.Current.MainWindow);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Cancelling the token makes the backup task take its cancelled path when
                        // DeviceBackup returns. StopBackUp asks the device layer to stop.
                        // CurrentBackModel.BackupPath is pointed at BeginBackFoleder first, so
                        // DeleteUnCompleteBackup removes that folder. If cancelTS is null, this
                        // instance never ran BeginBackup, and only StopBackUp and the delete run.
                        if (cancelTS != null)
                        {
                            cancelTS.Cancel();
                            if (CurrentBackModel != null)
                            {
                                CurrentBackModel.BackupPath = BeginBackFoleder;
                            }
                        }
                        DeviceManager.GetInstance().StopBackUp();
                        DeleteUnCompleteBackup();
                    }
                    else
                    {
                        return;
                    }
                    break;
                default:
                    break;
            }
            DataManageVM.Instance.ClearAllData(true);
            MainViewModel.Instance.MainView = CommonVar.MainView;
        }

        /// <summary>
        /// 立即恢复
        /// </summary>
        RelayCommand _restoreImmedieatelyCmd;
        public RelayCommand RestoreImmedieatelyCmd
        {
            get
            {
                if (_restoreImmedieatelyCmd == null)
                {
                    _restoreImmedieatelyCmd = new RelayCommand(RestoreImmedieately);
                }
                return _restoreImmedieatelyCmd;
            }
        }

        /// <summary>
        /// Runs every pre-restore check in order and, if all pass, calls BeginRestore. The order
        /// is: device mode and trust, selection and decryption, device presence, license, device
        /// limit, iOS version, and the overwrite confirmation. Then come app installed, login
        /// confirmation, app version, device free space and the findMyIphone status. A device watch
        /// timer runs from the selection step on, and every later early return stops it.
        /// </summary>
        private void RestoreImmedieately(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.ClickRestoreNow, GALabel.GetInstance().AppFunctionSelect);
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.RestoreNowClick, $"{IMType}");
            var deviceMode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
            switch (deviceMode)
            {
                // The DFU, Recovery and no-device branches return before the watch timer is
                // created, so nothing needs stopping.
                case TS.Foundation.Data.Device.DeviceMode.DFU:
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                    RecoveryModeVM.Instance.RecovMode = DeviceModeState.DFU;
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "DFU");
                    }
                    MainViewModel.Instance.MainView = new SpecialDeviceStateView() { DataContext = RecoveryModeVM.Instance };
                    return;
                case TS.Foundation.Data.Device.DeviceMode.Recovery:
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                    RecoveryModeVM.Instance.RecovMode = DeviceModeState.RecoveryExitPrepair;
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "Recovery");
                    }
                    MainViewModel.Instance.MainView = new SpecialDeviceStateView() { DataContext = RecoveryModeVM.Instance };
                    return;
                case TS.Foundation.Data.Device.DeviceMode.Unknown:
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                    DisConnectState = 2;
                    MainViewModel.Instance.MainView = new DisConnectView() { DataContext = RecoveryModeVM.Instance };
                    return;
                case TS.Foundation.Data.Device.DeviceMode.Normal:
                    var deviceObj = DeviceManager.GetInstance().GetCurDeviceObj();
                    var isDeviceUnlock = DeviceManager.GetInstance().IsDeviceRestartUnlock();
                    if (!(deviceObj.IsTrust && isDeviceUnlock))
                    {
                        if (!deviceObj.IsTrust && !isDeviceUnlock)
                        {
                            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "DeviceNeedTrustAndUnlock");
                            }
                        }
                        else if (!deviceObj.IsTrust && isDeviceUnlock == true)
                        {
                            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "Untrusted");
                            }
                        }
                        else if (deviceObj.IsTrust && !isDeviceUnlock)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "NotUnlocked");
                        }
                    }
                    else
                    {
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.ConnectionSucc, "Null");
                        }
                    }

                    if (!(deviceObj.IsTrust && isDeviceUnlock))
                    {
                        DisConnectState = 2;
                        BelieveInVM.Instance.IsShowBackBtn = true;
                        MainViewModel.Instance.MainView = new BelieveInGuide() { DataContext = BelieveInVM.Instance };
                        return;
                    }
                    break;
                default:
                    break;
            }

            // The timer checks the device every 500 ms while the pre-restore dialogs are shown. It
            // is stopped just before BeginRestore or when the restore is abandoned.
            if (deviceTimer == null)
            {
                deviceTimer = new System.Timers.Timer(500);
                deviceTimer.Enabled = true;
                deviceTimer.Elapsed += DeviceTimer_Elapsed;
                deviceTimer.Start();
                // AutoReset keeps it firing every 500 ms until KillDeviceTimer. Because of the
                // null check, a second call while a timer exists reuses it instead of adding
                // another.
                deviceTimer.AutoReset = true;
            }

            var decryptedFolder = string.Empty;
            // A restore from the list requires SelectedItem to exist and to be decrypted.
            // Otherwise the source is CurrentBackModel, the backup whose data was being viewed. It
            // is copied into SelectedItem so the later steps read one place.
            if (IMBackRestoreVM.Instance.ReadyToRestoreFrom == 1)
            {
                if (SelectedItem == null)
                {
                    OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_SelectBackupToRestore"), IMName), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                    KillDeviceTimer();
                    return;
                }
                if (SelectedItem.IsEncrypted)
                {
                    var backupInfo = new BackupFileInfo();
                    var folder = SelectedItem.BackupPath;
                    backupInfo.Path = SelectedItem.BackupPath;
                    backupInfo.Date = TimeHelper.ToStr(SelectedItem.BackupDate, "yyyy-MM-dd");
                    backupInfo.Size = (ulong)DiskHelper.GetFolderSize(folder);
                    backupInfo.IsEncrypted = true;
                    // Unlike Restore, a cache hit here also rewrites SelectedItem to the decrypted
                    // folder. BeginRestore and AnalysisAppBackupInfo read SelectedItem.BackupPath,
                    // so they get the decrypted copy.
                    if (IMBackRestoreVM.Instance.dicEncryptBackups.ContainsKey(folder))
                    {
                        var existDecryptFolder = IMBackRestoreVM.Instance.dicEncryptBackups[folder];
                        if (Directory.Exists(existDecryptFolder))
                        {
                            bool isDecrypted = File.Exists(Path.Combine(existDecryptFolder, "Manifest.mbdb")) || File.Exists(Path.Combine(existDecryptFolder, "Manifest.db"));
                            if (isDecrypted)
                            {
                                decryptedFolder = existDecryptFolder;
                                SelectedItem.IsEncrypted = false;
                                SelectedItem.BackupPath = existDecryptFolder;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(decryptedFolder))
                    {
                        var dlg = new BackupDecryptDialog(backupInfo, false);
                        dlg.Owner = Application.Current.MainWindow;
                        dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dlg.ShowDialog();
                        if (!dlg.IsDecrypted)
                        {
                            KillDeviceTimer();
                            return;
                        }
                        SelectedItem.IsEncrypted = false;
                        SelectedItem.BackupPath = dlg.DecryptedFolder;
                        decryptedFolder = dlg.DecryptedFolder;
                        IMBackRestoreVM.Instance.dicEncryptBackups[folder] = dlg.DecryptedFolder;
                    }
                }
            }
            else
            {
                SelectedItem = CurrentBackModel;
            }

            // The dialogs above can take a while, so device presence is checked again before the
            // license checks. A missing device goes to the disconnect page in the restore flow.
            if (!AppService.Core.Singleton<DeviceManager>.GetInstance().HasDevice())
            {
                RecoveryModeVM.Instance.IsShowBackBtn = true;
                DisConnectState = 2;
                MainViewModel.Instance.MainView = new DisConnectView() { DataContext = RecoveryModeVM.Instance };
                KillDeviceTimer();
                return;
            }

            // Both ids are read once. deviceId serves the app checks, and deviceUuid serves the
            // device limit check.
            var deviceId = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
            var deviceUuid = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceUuid();
            // When CanUseFeatureAccountCenterV3 returns false, purchase events are sent and
            // RegisterLimitDialog opens with the restore source. The restore stops after the
            // dialog closes, whatever happens in it.
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out var isPass))
            {
                var isHistoryBackup = Common.IsHistoryBackup();
                GAHelper.Click_Buy_Label1 = "Upgrade";
                // Label2 tells a restore of a historical backup apart from one of the current
                // backup, based on Common.IsHistoryBackup.
                GAHelper.Click_Buy_Label2 = isHistoryBackup ? "Upgrade_Restore_Historical" : "Upgrade_Restore_Current";

                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(
                        GAHelper.GetAllCoreFuncSource(),
                        null,
                        0,
                        GACategory.AllPurchase,
                        GAction.Show_Buy,
                        new Dictionary<string, string>()
                        {
                                    { "Label1", "Upgrade"},
                                    { "Label2", isHistoryBackup ? "Upgrade_Restore_Historical" : "Upgrade_Restore_Current" }
                        },
                        null);
                RegisterLimitDialog copy = new RegisterLimitDialog
                {
                    LimitValue = "SocialAppResBack",
                    Owner = App.Current.MainWindow,
                    GetShowPageSource = ShowUpgradePageSource.Restore,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                }
                copy.GetShowUpgradeSource = ShowUpgradeSource.ClickRestore;
                copy.ShowDialog();
                KillDeviceTimer();
                return;
            }
            // The device UUID is checked against the device limit. If that check failed for
            // network reasons, a network error is shown instead of the limit dialog. Either way
            // the restore stops.
            if (ComRegisterHelper.IsExceedDeviceLimit(new[] { deviceUuid }, out var isNetWorkLimit))
            {
                if (isNetWorkLimit)
                {
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_NetWorkError"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                }
                else
                {
                    ComRegisterHelper.ShowDeviceLimitDialog();
                }
                KillDeviceTimer();
                return;
            }

            // This is the same 99.0.0 fallback as in BackUp, but here an unknown version counts as
            // 99.0, which is at least 27.0. So the unsupported dialog shows and the restore stops.
            // Examples: 9.3 stops with the below-10 message, 17.4.1 continues, and 27.0 stops.
            var iOSVersion = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj()?.Property?.ProductVersion ?? string.Empty;
            var exVersion = new Version(string.IsNullOrWhiteSpace(iOSVersion) ? "99.0.0" : iOSVersion);

            if (exVersion < new Version(10, 0))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreSituation, "RestoreUnder10");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppRestoreSituation, GALabel.GetInstance().AppFunctionSelect + "_RestoreUnder10");
                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_NotSupportIOS10Below"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                KillDeviceTimer();
                return;
            }
            else if (exVersion >= new Version(27, 0))
            {
                Logger.Info("Recover " + IMIdentifyStr + " to device, iOS version equal or greater than 27.0: " + iOSVersion);
                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("text1051_ios27_not_support_im_to_device"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                KillDeviceTimer();
                return;
            }
            //备份和安装了目标应用的比较
            //如果恢复时未登录目标应用，或则恢复时的应用版本低于备份时候的应用版本，则弹窗提示
            MessageBoxResult result = YesNoMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_RestoreRiskCover"), IMName), "", Components.LanSer.GetString("btn_yes"), Components.LanSer.GetString("btn_no"), MessageBoxImage.Question, App.Current.MainWindow);
            // Any answer but Yes to the overwrite warning cancels. ContinueRestore1 is sent only
            // after Yes.
            if (result != MessageBoxResult.Yes)
            {
                KillDeviceTimer();
                return;
            }
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreSituation, "ContinueRestore1");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppRestoreSituation, GALabel.GetInstance().AppFunctionSelect + "_ContinueRestore1");
            // The install check comes after the confirmation, so the user may see the warning
            // before learning the app is missing.
            if (!SocialAppHelper.CheckIsIOSAppInstall(deviceId))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreSituation, "DeviceHasNoInstallApp");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppRestoreSituation, GALabel.GetInstance().AppFunctionSelect + "_DeviceHasNoInstallApp");
                OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_NotInstallApp"), IMName), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                KillDeviceTimer();
                return;
            }

            // Both variants ask the user to confirm being logged in to the app on the device, and
            // only a result of OK continues. The IMType.Line variant uses its own text and sends
            // no ContinueRestore2 event.
            if (IMType == IMType.Line)
            {
                if (OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_BesureLoginLine"), "", Components.LanSer.GetString("SocialApp_HasLogin"), MessageBoxImage.Exclamation, App.Current.MainWindow) != MessageBoxResult.OK)
                {
                    KillDeviceTimer();
                    return;
                }
            }
            else
            {
                if (OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_MakeSureLogin"), IMName), "", Components.LanSer.GetString("SocialApp_HasLogin"), MessageBoxImage.Exclamation, App.Current.MainWindow) != MessageBoxResult.OK)
                {
                    KillDeviceTimer();
                    return;
                }

                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreSituation, "ContinueRestore2");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppRestoreSituation, GALabel.GetInstance().AppFunctionSelect + "_ContinueRestore2");
            }

            // Compares the installed app version with the one recorded in the backup. The restore
            // stops only when both strings parse and the device's version is lower. Example:
            // 2.23.1 on the device with 2.24.0 in the backup stops, while 2.24.0 against 2.23.1
            // continues. A missing or unparsable value on either side is only logged, and the
            // restore continues.
            var curInfo = SocialAppHelper.GetCurrentAppInfo(deviceId);
            BackupFileInfo backFileInfo = SocialAppHelper.AnalysisAppBackupInfo(IMBackRestoreVM.Instance.ReadyToRestoreFrom == 1 ? SelectedItem.BackupPath : CurrentBackModel.BackupPath);
            var curBundleVersion = curInfo.CFBundleVersion;
            // backFileInfo can be null, and then backBundleVersion is null. The comparison is
            // skipped and only the log line runs.
            var backBundleVersion = backFileInfo?.SocialAppVersion;
            if (!string.IsNullOrEmpty(curBundleVersion) && !string.IsNullOrEmpty(backBundleVersion))
            {
                Version beginVersion = new Version("0.0");
                Version backVersion = new Version("0.0");
                if (Version.TryParse(curBundleVersion, out beginVersion) && Version.TryParse(backBundleVersion, out backVersion))
                {
                    if (beginVersion < backVersion)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreSituation, "AppVersionIsLow");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppRestoreSituation, GALabel.GetInstance().AppFunctionSelect + "_AppVersionIsLow");
                        OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_AppVersionTooLow"), IMName), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                        KillDeviceTimer();
                        return;
                    }
                }
                else
                {
                    Logger.Info("设备App版本号" + curBundleVersion + ",备份App版本号" + backBundleVersion);
                }
            }
            else
            {
                Logger.Info("设备App版本号" + curBundleVersion + ",备份App版本号" + backBundleVersion);
            }

            // The restore needs 1024*1024*200 = 209,715,200 bytes (200 MiB) free on the device,
            // twice the backup threshold. Unlike BackUp, missing disk info also stops here, with
            // the same not-enough-space text.
            DeviceDiskInfo deviceDisk = DeviceManager.GetInstance().GetCurDeviceDiskInfo();
            if (deviceDisk != null)
            {
                if (deviceDisk.TotalDataAvailable < (1024 * 1024 * 200))
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreSituation, "RestoreNoEnoughDeviceSpace");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppRestoreSituation, GALabel.GetInstance().AppFunctionSelect + "_RestoreNoEnoughDeviceSpace");
                    OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_DeviceSpcaeNotEnougth"), 200), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                    KillDeviceTimer();
                    return;
                }
            }
            else
            {
                OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_DeviceSpcaeNotEnougth"), 200), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                KillDeviceTimer();
                return;
            }

            // If Find My iPhone is on, restore continues only after the dialog reports that it was
            // turned off. The device watch timer is stopped once the dialog closes.
            if (DeviceManager.GetInstance().iCloudOpenStatus(TS.Foundation.Data.iCloud.iCloudType.findMyIphone))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreSituation, "CloseFindiPhone");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppRestoreSituation, GALabel.GetInstance().AppFunctionSelect + "_CloseFindiPhone");
                CloseFindiPhone closefindphone = new CloseFindiPhone(Components.LanSer.GetString("SocialApp_CloseFMIBeforeRestore"), CloseFmiType.Default)
                {
                    Owner = App.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                closefindphone.ShowDialog();
                KillDeviceTimer();
                // Any result other than IsSuccess ends here without a message and leaves the page
                // as it is.
                if (closefindphone.IsSuccess)
                {
                    KillDeviceTimer();
                    BeginRestore();
                }
            }
            else
            {
                KillDeviceTimer();
                BeginRestore();
            }
        }

        /// <summary>
        /// Stops and disposes the watch timer and clears the field. With no timer, a call does
        /// nothing, and RestoreImmedieately can create a fresh timer next time.
        /// </summary>
        private void KillDeviceTimer()
        {
            if (deviceTimer != null)
            {
                deviceTimer.Stop();
                deviceTimer.Dispose();
                deviceTimer = null;
            }
        }

        /// <summary>
        /// Non-null only while RestoreImmedieately's checks run. Its null test there decides
        /// whether to create one.
        /// </summary>
        System.Timers.Timer deviceTimer;
        /// <summary>
        /// Elapsed runs on a thread-pool thread, so the mode check and all UI work are posted to
        /// the UI thread. ShowDialog keeps the UI thread pumping messages, so this runs even while
        /// a pre-restore dialog is open.
        /// </summary>
        private void DeviceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Execute.OnUIThread(() =>
            {
                // If the device leaves Normal mode, every window owned by the main window is
                // closed, which ends any pending pre-restore dialog, and the page returns to
                // ReadyToBackUp.
                if (AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode() != TS.Foundation.Data.Device.DeviceMode.Normal)
                {
                    foreach (Window window in Application.Current.MainWindow.OwnedWindows)
                    {
                        window.Close();
                    }
                    KillDeviceTimer();
                    // The page goes back to ReadyToBackUp before the reconnect message, so the
                    // user starts again from the first panel.
                    State = BackUpOrRestoreState.ReadyToBackUp;
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_ReConnectDeviceRetry"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                }
            });
        }

        /// <summary>
        /// 返回上一级
        /// </summary>
        RelayCommand _backPreviewCommand;
        public RelayCommand BackPreviewCommand
        {
            get
            {
                if (_backPreviewCommand == null)
                {
                    _backPreviewCommand = new RelayCommand(BackPreview);
                }
                return _backPreviewCommand;
            }
        }

        /// <summary>
        /// Steps back one level according to State. ReadyToBackUp leaves for the main view, and a
        /// running backup asks, then cancels and deletes its partial folder. Finished, failed or
        /// list states return to ReadyToBackUp. Restore panels return to where the restore came
        /// from, using ReadyToRestoreFrom. IsRestore and other unlisted states do nothing.
        /// </summary>
        private void BackPreview(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.UsersChurn, GAction.ButtonSelect, GALabel.GetInstance().AppFunctionSelect + "_" + GALabel.GetInstance().UserClickPage + "_Back");
            switch (State)
            {
                case BackUpOrRestoreState.ReadyToBackUp:
                    DataManageVM.Instance.ClearAllData(true);
                    MainViewModel.Instance.MainView = CommonVar.MainView;
                    break;
                case BackUpOrRestoreState.IsBackUp:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "BackupingCancelTip");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_BackupingCancelTip");
                    MessageBoxResult result = YesNoMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_AppIsRunCancelTip"), "", Components.LanSer.GetString("btn_yes"), Components.LanSer.GetString("btn_no"), MessageBoxImage.Question, App.Current.MainWindow);
                    if (result == MessageBoxResult.Yes)
                    {
                        if (cancelTS != null)
                        {
                            // This is the same cancel sequence as in BackHome, with a stop event
                            // added before the delete.
                            cancelTS.Cancel();
                            if (CurrentBackModel != null)
                            {
                                CurrentBackModel.BackupPath = BeginBackFoleder;
                            }
                        }
                        DeviceManager.GetInstance().StopBackUp();
                        backupEndTime = DateTime.Now;
                        // TimeSpan.Seconds is the seconds component, 0 to 59, of the span, and a
                        // zero is sent as 1. Example: a span of 2 min 12 s gives 12, sent with the
                        // percent as "4.5&12".
                        int diffMinute = Convert.ToInt32((backupEndTime - backupStartTime).Seconds) == 0 ? 1 : Convert.ToInt32((backupEndTime - backupStartTime).Seconds);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.BackupStop, $"{BackUpPercent}&{diffMinute}");

                        DeleteUnCompleteBackup();
                    }
                    else
                    {
                        return;
                    }
                    break;
                case BackUpOrRestoreState.BackupSuccess:
                case BackUpOrRestoreState.BackUpFailed:
                case BackUpOrRestoreState.ViewBackupHistory:
                    State = BackUpOrRestoreState.ReadyToBackUp;
                    break;
                case BackUpOrRestoreState.ReadyToRestore:
                case BackUpOrRestoreState.ReStoreSuccess:
                case BackUpOrRestoreState.ReStoreFailed:
                    // A value of 1 returns to the list, and 2 reopens the DataManageView the user
                    // came from. Anything else falls back to the start panel.
                    if (IMBackRestoreVM.Instance.ReadyToRestoreFrom == 1)
                    {
                        State = BackUpOrRestoreState.ViewBackupHistory;
                    }
                    else if (IMBackRestoreVM.Instance.ReadyToRestoreFrom == 2)
                    {
                        MainViewModel.Instance.MainView = new DataManageView() { DataContext = DataManageVM.Instance };
                    }
                    else
                    {
                        State = BackUpOrRestoreState.ReadyToBackUp;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 分享
        /// </summary>
        RelayCommand _shareCommand;
        public RelayCommand ShareCommand
        {
            get
            {
                if (_shareCommand == null)
                {
                    _shareCommand = new RelayCommand(Share);
                }
                return _shareCommand;
            }
        }

        private void Share(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.UserOperate, GAction.Share, GALabel.GetInstance().AppFunctionSelect);
            // Opens an external link through AgentSupportImpl with the given link type and key.
            TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.OJKHF, "Facebook");
        }

        /// <summary>
        /// NaviguidePage
        /// </summary>
        RelayCommand _naviguidePageCommand;
        public RelayCommand NaviguidePageCommand
        {
            get
            {
                if (_naviguidePageCommand == null)
                {
                    _naviguidePageCommand = new RelayCommand(NaviguidePage);
                }
                return _naviguidePageCommand;
            }
        }

        private void NaviguidePage(object para)
        {
            TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.OJKHF, "NaviFAQ");
        }

        /// <summary>
        /// 联系我们
        /// </summary>
        RelayCommand _contactUsCommand;
        public RelayCommand ContactUsCommand
        {
            get
            {
                if (_contactUsCommand == null)
                {
                    _contactUsCommand = new RelayCommand(ContactUs);
                }
                return _contactUsCommand;
            }
        }

        /// <summary>
        /// Exceptions from the feedback dialog are logged with their message and otherwise ignored,
        /// so a failure leaves the page as it was.
        /// </summary>
        private void ContactUs(object para)
        {
            try
            {
                UltData.Helper.FeedBackCommonHepler.ShowFeedBackDialog("");
            }
            catch (Exception e)
            {
                Logger.Info("反馈接口出问题了，问题是" + e.Message);
            }
        }

        /// <summary>
        /// 删除备份
        /// </summary>
        RelayCommand _deleteBackupCommand;
        public RelayCommand DeleteBackupCommand
        {
            get
            {
                if (_deleteBackupCommand == null)
                {
                    // CanExecute rejects a null parameter, so through this command DeleteBackup
                    // gets a non-null argument. It must still be a BackupModel, because the
                    // as-cast yields null for anything else.
                    _deleteBackupCommand = new RelayCommand(DeleteBackup, o => o != null);
                }
                return _deleteBackupCommand;
            }
        }

        /// <summary>
        /// Deletes one backup after confirmation. The BackupInfo.txt marker is removed
        /// synchronously first, then the folder is deleted on a background task, and the item
        /// leaves Items at once. LoadBackupList deletes any folder without the marker, so a folder
        /// whose background delete stopped partway is removed on the next list load. A folder
        /// already missing on disk is only removed from the list.
        /// </summary>
        private void DeleteBackup(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.UserOperate, GAction.delete, GALabel.GetInstance().AppFunctionSelect + "_" + GALabel.GetInstance().ViewBackupHistoryEntry);
            var model = para as BackupModel;
            MessageBoxResult result = YesNoMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_DeleteTip"), "", Components.LanSer.GetString("iCloud_Continue"), Components.LanSer.GetString("btn_cancel"), MessageBoxImage.Question, App.Current.MainWindow);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            if (Directory.Exists(model.BackupPath))
            {
                try
                {
                    //原来的是直接移动文件夹到回收站，感觉直接删除文件会比较容易出现数据残留
                    if (Directory.Exists(model.BackupPath))
                    {
                        var infoFile = Path.Combine(model.BackupPath, "BackupInfo.txt");
                        if (File.Exists(infoFile))
                        {
                            File.Delete(infoFile);
                        }
                        Task.Run(() =>
                        {
                            try
                            {
                                // Only UnauthorizedAccessException is caught here and logged; by
                                // then the item has already left Items.
                                DiskHelper.DeleteDirectory(model.BackupPath);
                            }
                            catch (UnauthorizedAccessException ex)
                            {
                                Logger.Info(ex.Message);
                            }
                        });
                    }
                    // If deleting the marker throws, the list removal is skipped and the exception
                    // ignored, so the item stays visible. The empty-view check below still runs.
                    Items.Remove(model);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                Items.Remove(model);
            }
            if (Items.Count == 0)
            {
                IsShowEmptyView = true;
            }
        }

        /// <summary>
        /// 查看备份的数据
        /// </summary>
        RelayCommand _viewBackUpDataCommand;
        public RelayCommand ViewBackUpDataCommand
        {
            get
            {
                // As with RestoreCommand, this runs on every read of the property, not when the
                // command executes.
                DiscountDialogVM.FunctionClickShowDiscount(); // Item 2 用户每进入历史备份点击次数，触发第二个弹窗
                if (_viewBackUpDataCommand == null)
                {
                    _viewBackUpDataCommand = new RelayCommand(ViewBackUpData);
                }
                return _viewBackUpDataCommand;
            }
        }

        /// <summary>
        /// Opens a backup's contents in DataManageView. para must be a dictionary whose "context1"
        /// is the BackupModel and whose "context2" is "1" to view data directly, or another string
        /// to view files; the choice goes into DataDisplayFrom. Scan state is reset, the backup is
        /// decrypted if needed, the message database is dropped, and ScanData starts the analysis.
        /// Any exception, including a missing key, ends the method silently.
        /// </summary>
        private void ViewBackUpData(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.UserOperate, GAction.View, GALabel.GetInstance().AppFunctionSelect + "_" + GALabel.GetInstance().ViewBackupHistoryEntry);
            try
            {
                Dictionary<string, object> disDic = para as Dictionary<string, object>;
                BackupModel Model = disDic["context1"] as BackupModel;
                if (((string)disDic["context2"]).Equals("1"))//直接查看数据
                {
                    IMBackRestoreVM.Instance.DataDisplayFrom = 1;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.ViewBackup, $"{IMType}");
                }
                else//查看文件
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.ViewFIles, $"{IMType}");
                    IMBackRestoreVM.Instance.DataDisplayFrom = 2;
                }
                // Both properties now refer to the same model. The path change below affects both,
                // so a later restore from the data view uses the decrypted folder.
                SelectedItem = Model;
                CurrentBackModel = Model;
                DataManageVM dataManageVM = DataManageVM.Instance;
                // Counters and flags shared with the scan in DataSelectVM and DataManageVM are
                // reset, so values from an earlier scan do not carry into this one.
                Common.WritingDBCount = 0;
                DataSelectVM.Instance.m_UndoneTasks = 0;
                DataSelectVM.Instance.m_iAnalysisError = 0;
                DataSelectVM.Instance.m_bStopped = false;
                DataManageVM.Instance.StopAnalysisBtnEnable = true;
                DataManageVM.Instance.IsStopping = false;
                DataManageVM.Instance.ScanDownDataTip = Components.LanSer.GetString("RecoverDevice_Analysis_Scaning");

                var decryptedFolder = string.Empty;
                if (Model.IsEncrypted)
                {
                    var backupInfo = new BackupFileInfo();
                    var folder = SelectedItem.BackupPath;
                    backupInfo.Path = SelectedItem.BackupPath;
                    backupInfo.Size = (ulong)DiskHelper.GetFolderSize(folder);
                    backupInfo.Date = TimeHelper.ToStr(SelectedItem.BackupDate, "yyyy-MM-dd");
                    backupInfo.IsEncrypted = true;
                    if (IMBackRestoreVM.Instance.dicEncryptBackups.ContainsKey(folder))
                    {
                        var existDecryptFolder = IMBackRestoreVM.Instance.dicEncryptBackups[folder];
                        if (Directory.Exists(existDecryptFolder))
                        {
                            bool isDecrypted = File.Exists(Path.Combine(existDecryptFolder, "Manifest.mbdb")) || File.Exists(Path.Combine(existDecryptFolder, "Manifest.db"));
                            if (isDecrypted)
                            {
                                decryptedFolder = existDecryptFolder;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(decryptedFolder))
                    {
                        var dlg = new BackupDecryptDialog(backupInfo, false);
                        dlg.Owner = Application.Current.MainWindow;
                        dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dlg.ShowDialog();
                        if (!dlg.IsDecrypted)
                        {
                            return;
                        }
                        Model.IsEncrypted = false;
                        decryptedFolder = dlg.DecryptedFolder;
                        IMBackRestoreVM.Instance.dicEncryptBackups[folder] = dlg.DecryptedFolder;
                    }
                }
                else
                {
                    // An unencrypted model may still have a decrypted copy cached under its path,
                    // and that copy is scanned instead. Example: after Restore rewrote BackupPath
                    // to the decrypted folder, no key matches it and that folder is scanned as is.
                    if (IMBackRestoreVM.Instance.dicEncryptBackups.ContainsKey(Model.BackupPath))
                    {
                        decryptedFolder = IMBackRestoreVM.Instance.dicEncryptBackups[Model.BackupPath];
                    }
                    else
                    {
                        decryptedFolder = Model.BackupPath;
                    }

                }
                // The shared message database is deleted before the new scan. ScanData recreates
                // it with InitDb on its background task.
                SqliteDBHelper.Instance.DeleteDatabase("messges");
                // For a model decrypted just now, this is where its path moves to the decrypted
                // folder, which is then scanned.
                CurrentBackModel.BackupPath = string.IsNullOrEmpty(decryptedFolder) ? Model.BackupPath : decryptedFolder;
                var scanfolder = decryptedFolder;
                // The backup's UUID is handed to DataSelectVM before the scan starts.
                DataSelectVM.Instance.iTunesBackupUUID = Model.UUID;
                ScanData(scanfolder, Model.BackupDeviceName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 直接查看备份文件
        /// </summary>
        /// <param name="backUpPath"></param>
        private void ScanData(string backUpPath, string deviceName)
        {
            try
            {
                // Resets DataManageVM to an empty result and adds one to three data-type entries
                // for IMType. It then switches the main view to DataManageView in scanning state
                // and starts the analysis on a background task. An IMType with no case adds no
                // entries.
                DataManageVM.Instance.Title = deviceName;
                DataManageVM.Instance.ClearAllData(true);
                Common.InitMessageChecked();
                Common.IsNeedExecuteSearch = true;
                switch (IMType)
                {
                    case IMType.WeChat:
                        // Attachment entries for most types carry only SwitchType and no DataType.
                        // IMType.Viber and IMType.Kik set DataType on every entry.
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_WeChatMessage"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/WeChat.png",
                            DataType = BackupOptionType.WeChat,
                            SwitchType = DataManageType.WeChat
                        });
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_WeChatAttachements"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/WeChat.png",
                            SwitchType = DataManageType.WeChatAttachment
                        });
                        break;
                    case IMType.WhatsApp:
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_WhatsAppMessage"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/WhatsApp.png",
                            DataType = BackupOptionType.WhatsApp,
                            SwitchType = DataManageType.WhatsApp
                        });
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_WhatsAppAttachements"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/WhatsApp.png",
                            SwitchType = DataManageType.WhatsAppAttachment
                        });
                        break;
                    case IMType.KakaoTalk:
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("kakaotalk"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/Kakaotalk.png",
                            DataType = BackupOptionType.KakaoTalk,
                            SwitchType = DataManageType.KakaoTalk
                        });
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("kakaotalk_attachments"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/Kakaotalk.png",
                            SwitchType = DataManageType.KakaoTalkAttachment
                        });
                        break;
                    case IMType.Line:
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_LINEMessage"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/LINE.png",
                            DataType = BackupOptionType.Line,
                            SwitchType = DataManageType.Line
                        });
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_LINEAttachements"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/LINE.png",
                            SwitchType = DataManageType.LineAttachment
                        });
                        break;
                    case IMType.Viber:
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_ViberCalls"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/Viber.png",
                            DataType = BackupOptionType.Viber,
                            SwitchType = DataManageType.ViberCall
                        });
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_ViberMessages"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/Viber.png",
                            DataType = BackupOptionType.Viber,
                            SwitchType = DataManageType.Viber
                        });
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_ViberAttachements"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/Viber.png",
                            DataType = BackupOptionType.Viber,
                            SwitchType = DataManageType.ViberAttachment
                        });
                        break;
                    case IMType.Instagram:
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_InstagramMessage"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/Instagram.png",
                            DataType = BackupOptionType.Instagram,
                            SwitchType = DataManageType.Instagram
                        });
                        break;
                    case IMType.Kik:
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_KikMessages"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/Kik.png",
                            DataType = BackupOptionType.Kik,
                            SwitchType = DataManageType.Kik,
                            DataCategoryType = DataCategory.ThirdApp
                        });
                        DataManageVM.Instance.ThreePartDataTypeItems.Add(new DataModel()
                        {
                            TypeName = Components.LanSer.GetString("ListView_Parameter_KikAttachements"),
                            ImgPath = "/UltData;component/Themes/Images/DataTypes/Kik.png",
                            DataType = BackupOptionType.Kik,
                            SwitchType = DataManageType.KikAttachment,
                            DataCategoryType = DataCategory.ThirdApp
                        });
                        break;
                }

                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppScan, GAction.ScanStart, "");
                // The view is switched before the analysis starts, so the scanning panel is
                // visible while it runs.
                MainViewModel.Instance.MainView = new DataManageView() { DataContext = DataManageVM.Instance };
                DataManageVM.Instance.SelectedDataTypeView = new ScanEmptyView();
                DataManageVM.Instance.RecoverTypes.Clear();
                DataManageVM.Instance.ButtonsEnable = false;
                DataManageVM.Instance.ScanResult = ScanResultType.Scanning;
                DataManageVM.Instance.SetSacnTitleKey(iCloudListVM.Instance.IsScanLocalFile ? "LoadingRecord" : "Scanning");
                DataManageVM.Instance.IncreaseTimer(scanInterval: 100);
                // The analysis runs on a background task. The switch below mirrors the one above
                // and maps IMType to EnumScanType, with IMType.WhatsApp as the fallback.
                Task.Factory.StartNew(() =>
                {
                    // InitDb recreates the database that ViewBackUpData deleted, on this same
                    // task, so it exists before StartAnalysis runs.
                    SqliteDBHelper.Instance.InitDb("messges");
                    var helper = new DataAnalysisHelper(DataAnalysisHelper.AnalysisMode.BackupFolder, DataSelectVM.Instance);
                    EnumScanType imScanType = EnumScanType.WhatsApp;
                    switch (IMType)
                    {
                        case IMType.WeChat:
                            imScanType = EnumScanType.WeChat;
                            break;
                        case IMType.WhatsApp:
                            imScanType = EnumScanType.WhatsApp;
                            break;
                        case IMType.KakaoTalk:
                            imScanType = EnumScanType.KakaoTalk;
                            break;
                        case IMType.Line:
                            imScanType = EnumScanType.Line;
                            break;
                        case IMType.Viber:
                            imScanType = EnumScanType.Viber;
                            break;
                        case IMType.Instagram:
                            imScanType = EnumScanType.Instagram;
                            break;
                        case IMType.Kik:
                            imScanType = EnumScanType.Kik;
                            break;
                        default:
                            imScanType = EnumScanType.WhatsApp;
                            break;
                    }
                    if (imScanType == EnumScanType.KakaoTalk)
                    {
                        // KakaotalkDBMessageDectypt runs on the backup path before the analysis
                        // type is added. Its result is only logged, and the analysis starts
                        // whatever it returns.
                        int ret = AppService.Core.Singleton<DeviceManager>.GetInstance().KakaotalkDBMessageDectypt(backUpPath);
                        Logger.Info(string.Format("IMBack KakaotalkDBMessageDectypt is :{0}", ret));
                    }
                    helper.AddAnalysisType(imScanType);
                    DataRecoverVM.Instance.strDeviceName = deviceName;
                    // Both finished flags are cleared before StartAnalysis, so a previous scan's
                    // completion is not mistaken for this one.
                    DataSelectVM.Instance.AnalysisFinished = false;
                    DataSelectVM.Instance.AnalysisFinished_Dll = false;
                    helper.StartAnalysis(backUpPath);
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 单选显示
        /// </summary>
        RelayCommand _selectedCurrentCommand;
        public RelayCommand SelectedCurrentCommand
        {
            get
            {
                if (_selectedCurrentCommand == null)
                {
                    _selectedCurrentCommand = new RelayCommand(SelectedCurrent, o => o != null);
                }
                return _selectedCurrentCommand;
            }
        }

        /// <summary>
        /// Makes one list entry the only one marked IsSelected by clearing every item first.
        /// SelectedItem is not changed here.
        /// </summary>
        private void SelectedCurrent(object para)
        {
            var model = para as BackupModel;
            foreach (var item in Items)
            {
                item.IsSelected = false;
            }
            model.IsSelected = true;
        }

        RelayCommand _restoreRetryCommand;
        public RelayCommand RestoreRetryCommand
        {
            get
            {
                if (_restoreRetryCommand == null)
                {
                    _restoreRetryCommand = new RelayCommand(RestoreRetry);
                }
                return _restoreRetryCommand;
            }
        }

        /// <summary>
        /// Retries only on the device that the last BeginRestore recorded. With another device, or
        /// none, the user is told to reconnect and is sent back to the data view when
        /// ReadyToRestoreFrom is 2, otherwise to the backup list. A retry calls BeginRestore
        /// directly, without RestoreImmedieately's checks.
        /// </summary>
        private void RestoreRetry(object obj)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.UserOperate, GAction.RestoreFailedTryAgain, GALabel.GetInstance().AppFunctionSelect);
            var deviceId2 = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
            bool hasDevice = AppService.Core.Singleton<DeviceManager>.GetInstance().HasDevice();
            if (deviceId2.Equals(currentDeviceId))
            {
                BeginRestore();
            }
            else
            {
                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_ReConnectDeviceRetry"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                if (IMBackRestoreVM.Instance.ReadyToRestoreFrom == 2)
                {
                    MainViewModel.Instance.MainView = new DataManageView() { DataContext = DataManageVM.Instance };
                }
                else
                {
                    State = BackUpOrRestoreState.ViewBackupHistory;
                }
            }
        }

        #endregion
        /// <summary>
        /// 开始IM备份
        /// </summary>
        private void BeginBackup()
        {
            // Creates the target folder and starts the backup on a long-running task tied to a new
            // cancelTS. The task sets up progress and texts and calls DeviceManager.DeviceBackup,
            // which returns when the backup ends. The return code then leads to the cancelled,
            // success, password-error or failure outcome through State. Only the success path
            // writes BackupInfo.txt, the marker LoadBackupList needs.
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.BackupStart, $"{IMType}");
            // The device id is recorded before the backup, so a device change can be told apart
            // from other failures afterwards.
            var deviceId = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
            var hardestDisk = DiskHelper.GetHardDiskLargestFreeSpace(true);
            // New backups go under "Peldabex UltData\<IMIdentifyStr>" on the disk with the most
            // free space. LoadBackupList searches the same relative path on every fixed disk, so
            // the backup is found whichever disk was picked.
            var backDirectSave = Path.Combine(hardestDisk, "Peldabex UltData", IMIdentifyStr);

            if (!System.IO.Directory.Exists(backDirectSave))
            {
                System.IO.Directory.CreateDirectory(backDirectSave);
            }
            //开始备份
            cancelTS = new CancellationTokenSource();
            // The token is also passed to StartNew, so a cancel before the task begins means it
            // never runs.
            Task.Factory.StartNew(() =>
            {
                // GA labels differ per app; KakaoTalk, Kik and any other type keep empty labels.
                string beginGa = string.Empty;
                string succGa = string.Empty;
                string failGa = string.Empty;
                switch (IMType)
                {
                    case IMType.WeChat:
                        beginGa = "BackupWechat";
                        succGa = "BackupWechatSuccess";
                        failGa = "BackupWechatFailed";
                        break;
                    case IMType.WhatsApp:
                        beginGa = "BackupWhatsApp";
                        succGa = "BackupWhatsAppSuccess";
                        failGa = "BackupWhatsAppFailed";
                        break;
                    case IMType.Line:
                        beginGa = "BackupLINE";
                        succGa = "BackupLINESuccess";
                        failGa = "BackupLINEFailed";
                        break;
                    case IMType.Viber:
                        beginGa = "BackupViber";
                        succGa = "BackupViberSuccess";
                        failGa = "BackupViberFailed";
                        break;
                    case IMType.Instagram:
                        beginGa = "BackupInstagram";
                        succGa = "BackupInstagramSuccess";
                        failGa = "BackupInstagramFailed";
                        break;
                    default:
                        break;
                }
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BeginBackup, beginGa);
                // Progress restarts at 0, and the timer alone brings it to 5 after ten seconds.
                BackUpPercent = 0;

                InitBackupTimer(10);//模拟备份进度
                State = BackUpOrRestoreState.IsBackUp;
                GALabel.GetInstance().UserClickPage = "Backup";
                IsHomeBackBtnEnable = false;
                IsbackupDeviceInfo = string.Format(Components.LanSer.GetString("SocialApp_DeviceHasConnect"), ConnectDeviceInfo, IMName);
                IsbackupDataTip = string.Format(Components.LanSer.GetString("SocialApp_DataWaitPatient"), IMName);
                // A SocialAppBackupRetoreHelper is built with this view model, and no reference to
                // it is kept here.
                new SocialAppBackupRetoreHelper(this);
                // The model for this backup becomes CurrentBackModel before DeviceBackup runs. Its
                // BackupPath is set only after the call, from BeginBackFoleder, which this class
                // reads but never assigns.
                var model = new BackupModel();
                model.BackupDeviceName = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceModel();
                model.BackupDate = DateTime.Now;
                CurrentBackModel = model;
                model.UUID = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceUuid();
                Stopwatch jsonSw = new Stopwatch();
                jsonSw.Start();
                // The home/back button stays disabled for the first 5000 ms. A thread-pool
                // continuation then enables it, and from then on the user can cancel.
                Task.Delay(5000).ContinueWith(t =>
                {
                    IsHomeBackBtnEnable = true;
                    return true;
                });
                // Runs beside DeviceBackup and may show the passcode dialog. ForceCloseWindow
                // after DeviceBackup returns closes that dialog if it is still open.
                Task.Factory.StartNew(() =>
                {
                    var curDevice = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj();
                    if (curDevice != null)
                    {
                        var iOSVersion = curDevice?.Property?.ProductVersion;
                        if (!string.IsNullOrWhiteSpace(iOSVersion))
                        {
                            var exVersion = new Version(iOSVersion);

                            // && binds tighter than ||, so the dialog shows for 16.1 and later, or
                            // for 15.7.1 up to but not including 16.0. Examples: 16.0.3 gets no
                            // dialog, 15.7.2 and 17.0 get it, and 15.7 does not. Closing it
                            // without success calls StopBackUp.
                            if (exVersion >= new Version(16, 1) || exVersion >= new Version(15, 7, 1) && exVersion < new Version(16, 0))
                            {

                                Execute.OnUIThread(() =>
                                {
                                    ShowInputPwdDialog input = ShowInputPwdDialog.GetInstance(2);
                                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                                    {
                                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputPass, "Null");
                                    }
                                    input.ShowDialog();
                                    if (!input.IsOperateSucces)
                                    {
                                        Logger.Info("User closed 16.1 passcode dialog_2");
                                        AppService.Core.Singleton<DeviceManager>.GetInstance().StopBackUp();
                                    }
                                });
                            }
                        }
                    }
                });
                // DeviceBackup blocks this task until the backup ends, and its return code decides
                // the outcome below. The second argument is the per-app value from
                // GetBackOrRestoreNum.
                int ret = AppService.Core.Singleton<DeviceManager>.GetInstance().DeviceBackup(backDirectSave, GetBackOrRestoreNum());
                ShowInputPwdDialog.ForceCloseWindow();
                jsonSw.Stop();
                // Backup time in whole minutes with halves rounded up: 2.5 minutes becomes 3 and
                // 2.4 becomes 2.
                double duration = Math.Round(jsonSw.Elapsed.TotalMinutes, 0, MidpointRounding.AwayFromZero);
                //不要使用this.cancelTS.IsCancellationRequested 会使 taskcanceledexcepitn
                if (cancelTS.Token.IsCancellationRequested)
                {
                    // A cancelled backup returns to ReadyToBackUp without success or failure
                    // events. Its folder is handled by the code that cancelled it.
                    Logger.Info("Social App Backup has Canceled!");
                    State = BackUpOrRestoreState.ReadyToBackUp;
                    return;
                }
                //备份成功
                if (ret == 0)
                {
                    Logger.Info("Social App Backup Success!");

                    var deviceObj = DeviceManager.GetInstance().GetCurDeviceObj();
                    var iOSVersion = deviceObj == null ? string.Empty : deviceObj.Property.ProductVersion;
                    // This uses the same 99.0.0 fallback, so an unknown version counts as 13 or
                    // later for the timing event.
                    var exVersion = new Version(string.IsNullOrWhiteSpace(iOSVersion) ? "99.0.0" : iOSVersion);
                    if (exVersion.Major < 13)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.UnderiOS13AppBackupTime, $"{duration}min");
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.iOS13AppBackupTime, $"{duration}min");
                    }

                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSuccess, succGa);

                    // 备份成功后，写一个备份的信息文件
                    if (Directory.Exists(BeginBackFoleder))
                    {
                        // Writing BackupInfo.txt into BeginBackFoleder marks the folder as
                        // complete, because LoadBackupList lists only folders containing it and
                        // deletes the rest. If BeginBackFoleder does not exist, no marker is
                        // written, and the folder is not listed on the next load.
                        CurrentBackModel.BackupPath = BeginBackFoleder;

                        var infoFile = Path.Combine(BeginBackFoleder, "BackupInfo.txt");

                        if (!File.Exists(infoFile))
                        {
                            // File.Create opens a stream, and closing it releases the handle so
                            // the empty marker file is not held open.
                            var fs = File.Create(infoFile);
                            fs.Close();
                            fs.Dispose();
                        }
                    }

                    State = BackUpOrRestoreState.BackupSuccess;
                    backupEndTime = DateTime.Now;
                    // As in BackPreview, TimeSpan.Seconds gives only the 0 to 59 seconds part of
                    // the span.
                    int diffMinute = Convert.ToInt32((backupEndTime - backupStartTime).Seconds);
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.BackupSucc, $"{IMType}");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.BackupTime, $"{IMType}&{diffMinute}");
                }
                else if (ret == (int)EnumBackupError.InputPasswordError)
                {
                    //输入密码出错
                }
                else
                {
                    if (!Common.IsBackupFailedByCloseApp)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupFailed, failGa);
                    }

                    Logger.Info(string.Format("Social App Backup Failed,the Backup failed code is {0}!", ret));
                    // Waits 1000 ms before reading the device id again. A different or null id
                    // counts as a disconnect, because Equals returns false for it.
                    Thread.Sleep(1000);
                    var hasDevice = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
                    if (!deviceId.Equals(hasDevice))
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "DeviceHasDisconnect");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_DeviceHasDisconnect");
                        GALabel.GetInstance().UserClickPage = "BackupFailed";
                        // The path is set from BeginBackFoleder so that DeleteUnCompleteBackup
                        // below removes this backup's partial data.
                        CurrentBackModel.BackupPath = BeginBackFoleder;
                        State = BackUpOrRestoreState.BackUpFailed;
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.BackupFailedPage, $"{IMType}");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.BackupErrorCode, $"{IMType}&DeviceIsnull&error{ret}");
                        Execute.OnUIThread(() =>
                        {
                            OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_ReConnectDeviceRetry"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                        });
                        DeleteUnCompleteBackup();
                    }
                    else
                    {
                        // A device-space failure only shows the message. State is not changed in
                        // this branch, and the partial folder is not deleted.
                        if (ret == (int)EnumBackupError.DeviceNotEnoughSpace)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "NoEnoughDeviceSpace");
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_NoEnoughDeviceSpace");
                            Execute.OnUIThread(() =>
                            {
                                OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_DeviceSpcaeNotEnougth"), 100), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                            });
                        }
                        else if (ret == (int)EnumBackupError.ComputerNotEnoughSpace)
                        {
                            // A computer-space failure returns to ReadyToBackUp and deletes the
                            // partial folder, but only after the user presses OK on the message.
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "NoEnoughDiskSpace");
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_NoEnoughDiskSpace");
                            Execute.OnUIThread(() =>
                            {
                                if (OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_ComputerSpcaeNotEnougth"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow) == MessageBoxResult.OK)
                                {
                                    State = BackUpOrRestoreState.ReadyToBackUp;
                                    DeleteUnCompleteBackup();
                                }
                            });
                        }
                        else
                        {
                            // Any other code shows the failed panel and records the device type
                            // with the code. It also deletes the partial folder, so the failed
                            // backup is never listed.
                            State = BackUpOrRestoreState.BackUpFailed;
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.BackupFailedPage, $"{IMType}");
                            if (AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj() != null)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.BackupErrorCode, $"{IMType}&{AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj().DeviceType}&error{ret}");
                            }
                            else
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppBackup, GAction.BackupErrorCode, $"{IMType}&DeviceIsnull&error{ret}");
                            }

                            DeleteUnCompleteBackup();
                        }
                    }
                }
            }, cancelTS.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// 开始IM恢复
        /// </summary>
        private void BeginRestore()
        {
            // Runs the restore on a thread-pool task. It records the device id for RestoreRetry,
            // shows the IsRestore panel, copies SelectedItem into CurrentBackModel, and calls
            // DeviceRestoerApp with SelectedItem.BackupPath. The return code leads to
            // ReStoreSuccess or ReStoreFailed. The try covers only scheduling the task, not
            // exceptions inside it.
            try
            {
                Task.Run(() =>
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.RestoreStart, $"{IMType}");
                    RestorePercent = 0;
                    // 开始恢复IM数据
                    var deviceId = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
                    // Stored for RestoreRetry, which retries only while the same device id is
                    // current.
                    currentDeviceId = deviceId;
                    IsRestoreDataTip = string.Format(Components.LanSer.GetString("SocialApp_IsRestoreAppData"), IMName, ConnectDeviceInfo);
                    IsRestoreDataInfo = string.Format(Components.LanSer.GetString("SocialApp_RestoreBePatient"), IMName);
                    // Setting IsRestore also clears IsHomeBackBtnEnable through the State setter.
                    State = BackUpOrRestoreState.IsRestore;
                    new SocialAppBackupRetoreHelper(this);
                    CurrentBackModel = SelectedItem;
                    RestoreAppType appType = RestoreAppType.WhatsApp;
                    string beginGa = string.Empty;
                    string sucGa = string.Empty;
                    string failGa = string.Empty;
                    // IMType maps to RestoreAppType. Any type without a case, such as
                    // IMType.KakaoTalk, IMType.Instagram or IMType.Kik, is restored as
                    // RestoreAppType.WhatsApp with empty GA labels.
                    switch (IMType)
                    {
                        case IMType.WeChat:
                            appType = RestoreAppType.WeChat;
                            beginGa = "BeginRestoreWechat";
                            sucGa = "RestoreWechatSuccess";
                            break;
                        case IMType.WhatsApp:
                            appType = RestoreAppType.WhatsApp;
                            beginGa = "BeginRestoreWhatsApp";
                            sucGa = "RestoreWhatsAppSuccess";
                            break;
                        case IMType.Line:
                            appType = RestoreAppType.LINE;
                            beginGa = "BeginRestoreLINE";
                            sucGa = "RestoreLINESuccess";
                            break;
                        case IMType.Viber:
                            appType = RestoreAppType.Viber;
                            beginGa = "BeginRestoreViber";
                            sucGa = "RestoreViberSuccess";
                            break;
                        default:
                            break;
                    }
                    // RestoreImmedieately may already have rewritten SelectedItem's path to a
                    // decrypted folder, so the decrypted copy is what gets restored.
                    string backPath = SelectedItem.BackupPath;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RestoreSocialApp, GAction.SocialAppRecoveryStart);
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BeginRestore, beginGa);
                    // DeviceRestoerApp blocks this task until the restore ends and returns 0 on
                    // success. Non-zero codes are compared with EnumBackupError values below.
                    int ret = AppService.Core.Singleton<DeviceManager>.GetInstance().DeviceRestoerApp(backPath, appType);
                    if (ret == 0)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RestoreSocialApp, GAction.SocialAppRecoverySuccess);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreSuccess, sucGa);
                        Logger.Info("Social App Restore Success！");
                        State = BackUpOrRestoreState.ReStoreSuccess;
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.RestoreSucc, $"{IMType}");
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.RestoreFailed, $"{IMType}");
                        Logger.Info(string.Format("Social App Restore Failed，Restore Code is {0}！", ret));
                        // This uses the same 1000 ms wait and id comparison as BeginBackup to tell
                        // a disconnect from other failures.
                        Thread.Sleep(1000);
                        var hasDevice = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
                        if (!deviceId.Equals(hasDevice))
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.RestoreSituation, "RestoreDeviceHasDisconnect");
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppRestoreSituation, GALabel.GetInstance().AppFunctionSelect + "_RestoreDeviceHasDisconnect");
                            State = BackUpOrRestoreState.ReStoreFailed;
                            Execute.OnUIThread(() =>
                            {
                                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_ReConnectDeviceRetry"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                            });
                        }
                        else
                        {
                            // The two space failures set State inside the UI-thread callback,
                            // together with the message. Other codes set it directly from the
                            // task.
                            if (ret == (int)EnumBackupError.DeviceNotEnoughSpace)
                            {
                                Execute.OnUIThread(() =>
                                {
                                    State = BackUpOrRestoreState.ReStoreFailed;
                                    OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_DeviceSpcaeNotEnougth"), 100), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                                });
                            }
                            else if (ret == (int)EnumBackupError.ComputerNotEnoughSpace)
                            {
                                Execute.OnUIThread(() =>
                                {
                                    State = BackUpOrRestoreState.ReStoreFailed;
                                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_ComputerSpcaeNotEnougth"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, App.Current.MainWindow);
                                });
                            }
                            else
                            {
                                State = BackUpOrRestoreState.ReStoreFailed;
                            }
                        }
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        private int GetBackOrRestoreNum()
        {
            // Returns the value passed to DeviceBackup for each IMType; a type without a case gets
            // the same value as IMType.WhatsApp. Only BeginBackup uses it.
            switch (IMType)
            {
                case IMType.WeChat:
                    return 8388608;
                case IMType.WhatsApp:
                    return 8192;
                case IMType.Line:
                    return 16777216;
                case IMType.Viber:
                    return 32768;
                case IMType.Instagram:
                    return 536870912;
                case IMType.KakaoTalk:
                    return 268435456;
                case IMType.Kik:
                    return 65536;
                default:
                    return 8192;
            }
        }

        /// <summary>
        /// 设备断开
        /// </summary>
        /// <param name="obj"></param>
        private void DeviceDisconnectEvent(IDeviceContext obj)
        {
        }

        /// <summary>
        /// 设备连接
        /// </summary>
        /// <param name="obj"></param>
        private void DeviceConnectEvent(IDeviceContext obj)
        {
        }

        /// <summary>
        /// 获取电脑硬盘的根文件夹目录
        /// </summary>
        /// <returns>电脑所有硬盘的根文件夹目录</returns>
        private List<string> GetHardDisksRoots(bool ignoreExternal)
        {
            // Returns root names such as "C:\" for ready drives that are not CD-ROM, network, RAM
            // or rootless. With ignoreExternal true, removable drives and those listed by
            // GetExternalHardDisks are also dropped. LoadBackupList passes false, so backups on
            // external disks are listed too.
            var externalHards = DiskHelper.GetExternalHardDisks();
            return DriveInfo.GetDrives()
                .Where(p => p.DriveType != DriveType.CDRom
                && p.DriveType != DriveType.Network
                && p.DriveType != DriveType.NoRootDirectory
                && p.DriveType != DriveType.Ram
                && p.IsReady
                && (!ignoreExternal || (p.DriveType != DriveType.Removable && !externalHards.Contains(p.Name))) // 忽略所有外置硬盘
                ).Select(p => p.RootDirectory.Name).ToList();
        }

        /// <summary>
        /// 加载备份列表
        /// </summary>
        private void LoadBackupList()
        {
            // Rebuilds Items from disk. It looks in the app's backup folder on every drive root
            // and deletes subfolders without BackupInfo.txt. It skips folders whose analysis fails
            // or whose system version is below 10.0, and adds qualifying entries from
            // BackupItemsByiTunes. Everything is sorted newest first and the first entry is
            // selected. Folder sizes are computed afterwards on a background task.
            Items.Clear();

            var disks = GetHardDisksRoots(false);

            var filePaths = new List<string>();
            foreach (var disk in disks)
            {
                var filePath = Path.Combine(disk, "Peldabex UltData", IMIdentifyStr);
                if (Directory.Exists(filePath))
                {
                    filePaths.Add(filePath);
                }
            }
            // Set true before the scan so the empty view shows while loading; the check at the end
            // sets the final value.
            IsShowEmptyView = true;

            var backList = new List<BackupModel>();
            foreach (var path in filePaths)
            {
                var direcs = Directory.GetDirectories(path);
                if (direcs.Length == 0)
                {
                    continue;
                }

                foreach (var item in direcs)
                {
                    // Folders whose marker was never written or was removed are deleted here
                    // rather than listed. A folder that cannot be deleted is logged and still
                    // skipped.
                    if (!File.Exists(Path.Combine(item, "BackupInfo.txt")))
                    {
                        try
                        {
                            DiskHelper.DeleteDirectory(item);
                        }
                        catch (Exception ex)
                        {
                            Logger.Info(ex.ToString());
                        }
                        continue;
                    }

                    var backupModel = new BackupModel();
                    backupModel.IsiTunesBackup = false;
                    var info = SocialAppHelper.AnalysisAppBackupInfo(item);
                    var version = SocialAppHelper.GetSysVersionFromBackupData(item);
                    if (info == null || string.IsNullOrEmpty(version))
                    {
                        continue;
                    }

                    // Only major and minor are compared: "9.3.5" gives 9.3 and is skipped, while
                    // "10.0" gives 10.0 and is kept.
                    var versionSplit = version.Split('.');
                    if (new Version(int.Parse(versionSplit[0]), int.Parse(versionSplit[1])) < new Version(10, 0))
                    {
                        continue;
                    }
                    // If a field fails, such as a date that does not parse with the invariant
                    // culture, the error is logged and the partly filled model is still added.
                    try
                    {
                        backupModel.BackupPath = item;
                        backupModel.AppVersion = info.SocialAppVersion;
                        backupModel.BackupDate = DateTime.Parse(info.Date, DateTimeFormatInfo.InvariantInfo);
                        backupModel.BackupDeviceName = info.Name;
                        backupModel.SysVersion = info.Model;
                        backupModel.UUID = info.Uuid;
                        backupModel.IsEncrypted = info.IsEncrypted;
                    }
                    catch (Exception)
                    {
                        Logger.Error("SocialApp : Failed to Convert DateTime: " + info.Date);
                    }
                    backList.Add(backupModel);
                }
            }
            // Entries from BackupItemsByiTunes join only when IsHasBackupAppDataFromPlist returns
            // true, and its out value becomes AppVersion. These are the same model objects held by
            // IMBackRestoreVM, so changes to AppVersion and IsSelected show there too.
            foreach (var item in IMBackRestoreVM.Instance.BackupItemsByiTunes)
            {
                var path = string.Empty;
                if (SocialAppHelper.IsHasBackupAppDataFromPlist(item.BackupPath, out path))
                {
                    item.AppVersion = path;
                    backList.Add(item);
                }
            }
            backList.ForEach(x => x.IsSelected = false);

            // OrderByDescending on BackupDate puts the newest backup first.
            foreach (var item in backList.OrderByDescending(x => x.BackupDate))
            {
                Items.Add(item);
            }

            // The newest backup is preselected and marked, so Restore has a selection as soon as
            // the list appears. An empty list leaves SelectedItem null, which Restore reports with
            // a message.
            SelectedItem = Items.Count > 0 ? Items.First() : null;
            if (SelectedItem != null)
            {
                SelectedItem.IsSelected = true;
            }

            // HasCaculatedSize is set even when the calculation fails, so each model is measured
            // at most once. A model kept across reloads, such as an entry of BackupItemsByiTunes,
            // is not measured again.
            Task.Run(() =>
            {
                foreach (var item in backList)
                {
                    if (!item.HasCaculatedSize)
                    {
                        try
                        {
                            item.BackupSize = DiskHelper.GetFolderSize(item.BackupPath);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("SocialApp : Failed to Calculate Backup File Size. {0}", ex);
                        }
                        item.HasCaculatedSize = true;
                    }
                }
            });
            if (Items.Count > 0)
            {
                IsShowEmptyView = false;
            }
            else
            {
                IsShowEmptyView = true;
            }
        }

        /// <summary>
        /// 模拟备份的进度
        /// </summary>
        System.Timers.Timer _backupTimer;

        /// <summary>
        /// Stops, closes and disposes the progress timer and clears the field; with no timer it
        /// does nothing.
        /// </summary>
        public void KillBackupTimer()
        {
            if (_backupTimer != null)
            {
                _backupTimer.Stop();
                _backupTimer.Close();
                _backupTimer.Dispose();
                _backupTimer = null;
            }
        }

        /// <summary>
        /// 初始化备份定时器
        /// </summary>
        /// <param name="duration">定时器时长-秒</param>
        private void InitBackupTimer(int duration)
        {
            // Replaces any running progress timer with one that ticks every 1000 ms. Each tick
            // while duration is above 0 lowers it by one and adds 0.5 to BackUpPercent, and the
            // next tick kills the timer. With duration 10 the percent climbs 0.5, 1.0 and so on up
            // to 5.0 over ten seconds, and the eleventh tick stops it.
            KillBackupTimer();
            _backupTimer = new System.Timers.Timer(1000);
            _backupTimer.Elapsed += (x, y) =>
            {
                if (duration > 0)
                {
                    duration--;
                    // Elapsed runs on a thread-pool thread, so this change notification is raised
                    // from there.
                    BackUpPercent += 0.5;
                }
                else
                {
                    duration = 0;
                    KillBackupTimer();
                }
            };
            _backupTimer.AutoReset = true;
            _backupTimer.Enabled = true;
            _backupTimer.Start();
        }

        /// <summary>
        /// 如果是取消备份的情况下，就立即清理当前备份的文件夹；
        /// 之前只是把BackupPath修改回原来的路径，后续可以清理本次创建的备份文件夹
        /// </summary>
        public void DeleteUnCompleteBackup()
        {
            // Deletes the folder that CurrentBackModel.BackupPath names, if it exists, so callers
            // such as BackHome point the path at the unfinished backup first. _lock is static, so
            // calls from the UI thread and from the backup tasks of every instance run one at a
            // time. Exceptions from the delete are ignored, and the folder may remain.
            // LoadBackupList removes it later if it has no marker.
            lock (_lock)
            {
                if (CurrentBackModel != null && System.IO.Directory.Exists(CurrentBackModel.BackupPath))
                {
                    try
                    {
                        var backFolder = CurrentBackModel.BackupPath;
                        if (System.IO.Directory.Exists(backFolder))
                        {
                            DiskHelper.DeleteDirectory(backFolder);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
        private static readonly object _lock = new object();
    }
}
