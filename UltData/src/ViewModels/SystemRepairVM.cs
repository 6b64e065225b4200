/*
 * Runs the device system-repair flow as one shared view model. It fetches firmware details for the
 * connected device, downloads or imports the firmware image, checks its SHA-1 and extracts it with
 * 7-Zip, then passes the extracted folder to RepairSystemHelper and reports progress and state
 * through bound properties. Commands swap MainViewModel.Instance.MainView between the guide,
 * firmware check, download and repair pages, usually with Instance as DataContext, so every page
 * reads the same state. The repair runs in this order: BeginVerify, VerifyFirmware,
 * ExtractorFirmware, Extractor_ExtractionFinished. After that, RepairSystemHelper status events
 * end the flow and RepairResultCallBack removes the extracted folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Timers;
using System.Net.NetworkInformation;
using System.Diagnostics;
using log4net;
using AppService.Core;
using AppService.Component;
using TS.MvvmLight.Command;
using TS.Foundation.Data.Device;
using UltData.Manager;
using UltData.Enum;
using UltData.Helper;
using UltData.Dialogs;
using UltData.Themes.Controls;
using UltData.Model;
using UltData.Views;
using UltData.Views.Manager;
using UltData.Views.SystemRepair;
using UltData.ViewModels.Activity;
using UltData.ViewModels.RecoverFromDevice;
using TS.Common.Helper;
using TS.Common.SevenZip;

namespace UltData.ViewModels
{
    /// <summary>
    /// Holds all repair-page state in one object. Views are created with DataContext = Instance, so
    /// property changes raised from worker tasks, timers or helper events reach whichever repair
    /// page is showing at the time.
    /// </summary>
    public class SystemRepairVM : ViewModelBaseOld, UltData.Base.IVM
    {
        //单例模式    
        private static SystemRepairVM _instance;
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Creates the shared object lazily with double-checked locking. The outer null test skips
        /// the lock once the object exists. The inner test, inside the lock, stops two threads that
        /// both saw null from building two objects. The constructor is public, so an object made
        /// with new is separate from this one.
        /// </summary>
        public static SystemRepairVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                            _instance = new SystemRepairVM();
                    }
                }
                return _instance;
            }
        }

        public Action Cancel { get; set; }
        public Action Close { get; set; }
        public Action OK { get; set; }

        public bool IsDownLoadPage { get; set; } = true;

        private ILanguageService _languageSer;

        //连接设备的状态显示
        private string _connectStateFrom = String.Empty;
        /// <summary>
        /// Localized text for the device's connection mode. LoadedListening and DeviceConnectEvent
        /// set it, and LanguageChangedEventHandler sets it again while the firmware check view is
        /// shown.
        /// </summary>
        public string ConnectStateFrom
        {
            get { return _connectStateFrom; }
            set
            {
                _connectStateFrom = value;
                this.RaisePropertyChanged("ConnectStateFrom");
            }
        }

        private bool _isBackAndHomeEnable = true;
        /// <summary>
        /// Turned off while firmware is downloading or being verified and flashed. It is turned
        /// back on when those steps end in success, failure or cancel, so navigation is blocked
        /// only during long operations.
        /// </summary>
        public bool IsBackAndHomeEnable
        {
            get
            {
                return _isBackAndHomeEnable;
            }
            set
            {
                _isBackAndHomeEnable = value;
                this.RaisePropertyChanged("IsBackAndHomeEnable");
            }
        }

        #region 主界面UI和方法
        private RepairMode _repairMode;
        public RepairMode RepairMode
        {
            get { return _repairMode; }
            set
            {
                _repairMode = value;
                this.RaisePropertyChanged("RepairMode");
            }
        }

        /// <summary>
        /// Moves through Preparing, Start and Repairing, then Succeed or Failed. Failures during
        /// verification and before the repair call set Failed directly. Succeed is set only after
        /// the 20-second delay in OnRepairStatusChangedEvent.
        /// </summary>
        private RepairSystemStatus _repairState;
        public RepairSystemStatus RepairState
        {
            get { return _repairState; }
            set
            {
                _repairState = value;
                this.RaisePropertyChanged("RepairState");
            }
        }

        /// <summary>
        /// Set on the UI thread after a failed repair when the restore log code from DeviceManager
        /// is one of three fixed values. Any other code clears it.
        /// </summary>
        private bool _isRepairFailedBySpaceNotEnougth;
        public bool IsRepairFailedBySpaceNotEnougth
        {
            get
            {
                return _isRepairFailedBySpaceNotEnougth;
            }
            set
            {
                _isRepairFailedBySpaceNotEnougth = value;
                this.RaisePropertyChanged("IsRepairFailedBySpaceNotEnougth");
            }
        }

        /// <summary>
        /// Stores the chosen download folder: the FirmwareDownloadPath setter writes the key
        /// firmware_lastSavePath to RepairSystem.config in the application's base directory.
        /// </summary>
        private AppConfigHelper repairConfigHelper = new AppConfigHelper(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "RepairSystem.config"), null, null);
        private ILog logger = LogManager.GetLogger("SystemRepairVM");

        /// <summary>
        /// Tracks whether the pipeline is verifying, decompressing or repairing.
        /// LanguageChangedEventHandler reads it to choose which tip text to reload.
        /// </summary>
        RepairSystemStep repairSysStep;
        /// <summary>
        /// Raised with false when a repair fails (except on the beta retry) or cannot start because
        /// the network is down, and with true after the delayed success. The constructor adds
        /// RepairDoneRemoveFirmware, so every raised result deletes the extracted firmware folder.
        /// </summary>
        public Action<bool> RepairResultCallBack;
        private UltDataLibs.RepairSystem.RepairSystemWrapper _sysRepairWrapper;
        private TSCommon.AgentSupportImpl _agentImp;

        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                RaisePropertyChanged("DeviceName");
            }
        }

        string _deviceName = String.Empty;

        public string ModelName
        {
            get { return _modelName; }
            set
            {
                _modelName = value;
                RaisePropertyChanged("ModelName");
            }
        }

        string _modelName = String.Empty;



        public string RepairModeStr
        {
            get { return _repairModeStr; }
            set
            {
                _repairModeStr = value;
                RaisePropertyChanged("RepairModeStr");
            }
        }
        string _repairModeStr = String.Empty;

        private bool _isShowGetDeviceVersion;

        public bool IsShowGetDeviceVersion
        {
            get { return _isShowGetDeviceVersion; }
            set
            {
                _isShowGetDeviceVersion = value;
                RaisePropertyChanged("IsShowGetDeviceVersion");
            }
        }

        private bool _isShowGetDeviceVersionFailed;

        public bool IsShowGetDeviceVersionFailed
        {
            get { return _isShowGetDeviceVersionFailed; }
            set
            {
                _isShowGetDeviceVersionFailed = value;
                RaisePropertyChanged("IsShowGetDeviceVersionFailed");
            }
        }

        private bool _isGetDeviceVersionSuccess = true;
        public bool IsGetDeviceVersionSuccess
        {
            get
            {
                return _isGetDeviceVersionSuccess;
            }
            set
            {
                _isGetDeviceVersionSuccess = value;
                this.RaisePropertyChanged("IsGetDeviceVersionSuccess");
            }
        }

        /// <summary>
        /// Starts at 1. TryEnterDFU sets 0 and TryEnterRecovery sets 1 when the current page is not
        /// one of the two lead-to-mode views.
        /// </summary>
        private int _diconnectType = 1;
        public int DiconnectType
        {
            get { return _diconnectType; }
            set
            {
                _diconnectType = value;
                RaisePropertyChanged("DiconnectType");
            }
        }
        private string _downloadedFirmwareFileSize = String.Empty;
        private string _totalFirmwareFileSize = String.Empty;
        /// <summary>
        /// Path of the partial download, which is the target .ipsw path with .cfg appended.
        /// StartDownloadFirmware measures this file to decide whether the download has already
        /// finished.
        /// </summary>
        private string _destdownLoadFilePath = String.Empty;
        private string _productVersionRecord = "";

        /// <summary>
        /// Becomes true only after firmware info for the current device has been fetched.
        /// SelectFirmware also refuses to import a local file while it is false.
        /// </summary>
        bool _isDownloadBtnEnable = false;

        public bool IsDownloadBtnEnable
        {
            get { return _isDownloadBtnEnable; }
            set
            {
                _isDownloadBtnEnable = value;
                RaisePropertyChanged("IsDownloadBtnEnable");
            }
        }

        bool updateFirmwareSucceed;
        public bool UpdateFirmwareSucceed
        {
            get { return updateFirmwareSucceed; }
            set
            {
                updateFirmwareSucceed = value;
                RaisePropertyChanged("UpdateFirmwareSucceed");
            }
        }

        bool updateButtonEnable;
        public bool UpdateButtonEnable
        {
            get { return updateButtonEnable; }
            set
            {
                updateButtonEnable = value;
                RaisePropertyChanged("UpdateButtonEnable");
            }
        }
        /// <summary>
        /// Firmware details for the current device: Url, Size as a whole-number string, and
        /// Sha1Sum. The download path, the size checks and the hash check all read it, so it must
        /// be filled before DownLoadFirmware or RepairCellPhone runs.
        /// </summary>
        FirmwareInfo firmwareVersion;
        public FirmwareInfo FirmwareVersion
        {
            get { return firmwareVersion; }
            set
            {
                firmwareVersion = value;
                RaisePropertyChanged("FirmwareVersion");
            }
        }
        /// <summary>
        /// True when the firmware came from SelectFirmware. RepairCellPhone then uses
        /// ImportLocalFirmwareFileName instead of the download path, and a failed hash check keeps
        /// the file instead of deleting it.
        /// </summary>
        bool isFirmwareFormLocal;
        public bool IsFirmwareFormLocal
        {
            get { return isFirmwareFormLocal; }
            set { isFirmwareFormLocal = value; }
        }

        private string firmwareDownloadPath;
        public string FirmwareDownloadPath
        {
            get { return firmwareDownloadPath; }
            set
            {
                // An unchanged value returns early, so reopening the page does not rewrite the
                // config file or raise a change notification.
                if (firmwareDownloadPath == value)
                    return;
                firmwareDownloadPath = value;
                repairConfigHelper.WriteConfig(new KeyValuePair<string, string>("firmware_lastSavePath", value));
                this.RaisePropertyChanged("FirmwareDownloadPath");
            }
        }

        private string importLocalFirmwareFileName;
        public string ImportLocalFirmwareFileName
        {
            get { return importLocalFirmwareFileName; }
            set
            {
                importLocalFirmwareFileName = value;
                this.RaisePropertyChanged("ImportLocalFirmwareFileName");
            }
        }


        /// <summary>
        /// Fetches firmware details again on a worker task. FirmwareVersion first gets an empty
        /// placeholder so bindings have an object, then the service result replaces it, and that
        /// result can be null. UpdateButtonEnable follows the result. UpdateFirmwareSucceed is set
        /// true in both cases, so it marks the fetch as finished, not as successful.
        /// </summary>
        private void UpdateFirmwareInfo()
        {
            UpdateFirmwareSucceed = false;
            UpdateButtonEnable = false;

            if (FirmwareVersion == null)
            {
                FirmwareVersion = new FirmwareInfo();
            }

            Task.Factory.StartNew(() =>
            {
                // The device object is read inside the task, so the product type is that of
                // whichever device is current when the task runs.
                var deviceProperty = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj().Property;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwarePageSituation, "BeginGetFirmware");
                FirmwareVersion = firmwareService.GetFirmwareInfo(deviceProperty.ProductType);
                if (FirmwareVersion != null)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwarePageSituation, "GetFirmwareSuccess");
                    UpdateButtonEnable = true;
                }
                else
                {
                    UpdateButtonEnable = false;
                }
                UpdateFirmwareSucceed = true;
            });

        }

        /// <summary>
        /// This getter builds a new RelayCommand on every read, instead of caching one as the other
        /// commands do.
        /// </summary>
        public RelayCommand RefreshFirmwareInfo
        {
            get
            {
                return new RelayCommand(p =>
                {
                    UpdateFirmwareInfo();
                    logger.Error("Click the firmware refresh button.");
                });
            }
        }

        IFirmwareService firmwareService;
        /// <summary>
        /// In-memory copy of Config\FirmwareConfig.json in the base directory, mapping string keys
        /// to string values. It is null until the file is loaded or the first entry is added.
        /// </summary>
        Dictionary<string, string> localFirmwareDic;

        /// <summary>
        /// Adds or overwrites one entry, creating the dictionary on first use, then rewrites the
        /// whole JSON file. The file therefore matches the full dictionary after each call.
        /// </summary>
        private void AddNewFirmwareToConfig(string key, string value)
        {
            if (localFirmwareDic == null)
                localFirmwareDic = new Dictionary<string, string>();
            localFirmwareDic[key] = value;

            TS.Common.Helper.ObjSerializer.ObjectToJson(localFirmwareDic, Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"Config\FirmwareConfig.json"));
        }

        /// <summary>
        /// When the JSON file is missing, the current dictionary is serialized to create the file
        /// and the field is left null. Otherwise the file is deserialized into the field. The
        /// constructor calls this before any entry can be added.
        /// </summary>
        private void InitFirmwareDic()
        {
            if (File.Exists(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"Config\FirmwareConfig.json")) == false)
            {

                TS.Common.Helper.ObjSerializer.ObjectToJson(localFirmwareDic, Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"Config\FirmwareConfig.json"));
                localFirmwareDic = null;
                return;
            }

            localFirmwareDic = (Dictionary<string, string>)TS.Common.Helper.ObjSerializer.JsonToObject(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"Config\FirmwareConfig.json"), typeof(Dictionary<string, string>));
        }
        #endregion

        #region 修复阶段

        /// <summary>
        /// Creates the firmware service, loads the local firmware map, and creates the repair
        /// wrapper and the support link helper. It then hooks RepairDoneRemoveFirmware onto the
        /// result callback. When an ILanguageService is registered, it subscribes to language
        /// changes, which Dispose removes.
        /// </summary>
        public SystemRepairVM()
        {
            firmwareService = new FirmwareService();
            InitFirmwareDic();
            _sysRepairWrapper = new UltDataLibs.RepairSystem.RepairSystemWrapper();
            _agentImp = new TSCommon.AgentSupportImpl();

            RepairResultCallBack += RepairDoneRemoveFirmware;
            _languageSer = AppService.Core.IoC.Get<ILanguageService>();

            if (_languageSer != null)
            {
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }
        }

        //解决修复系统正在unzip时，切换语言unzip文案没有随着地方语言，还是显示中文
        public override void Dispose()
        {
            if (_languageSer != null)
            {
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
            }
        }


        /// <summary>
        /// Reloads the language-dependent strings that are set in code: the progress tip for the
        /// current step, the repair mode label, and the connection text while FirmwareVerifyView is
        /// shown. Every step other than STEP_REPAIR, including verify and decompression, gets the
        /// verifying-and-unzipping text.
        /// </summary>
        public void LanguageChangedEventHandler(object sender, AppService.Component.LanguageChangedEventArgs args)
        {
            if (repairSysStep == RepairSystemStep.STEP_REPAIR)
            {
                VerifyRepairTip = AppService.Component.Components.LanSer.GetString("iOSRepair_FixSystem_ing");
            }
            else
            {
                VerifyRepairTip = AppService.Component.Components.LanSer.GetString("iOSRepair_VerifyingAndUnZip");
            }

            if (RepairMode == RepairMode.Advance)
            {
                RepairModeStr = AppService.Component.Components.LanSer.GetString("iOSRepair_Repairing_Deep");
            }
            else
            {
                RepairModeStr = AppService.Component.Components.LanSer.GetString("iOSRepair_Repairing_Standard");
            }

            // Device modes other than DFU, Recovery and Normal, such as UnKnow, leave
            // ConnectStateFrom unchanged.
            if (MainViewModel.Instance.MainView is FirmwareVerifyView)
            {
                DeviceMode mode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
                if (mode == DeviceMode.DFU)
                {
                    ConnectStateFrom = AppService.Component.Components.LanSer.GetString("iOSRepair_DeviceDFU");
                }
                else if (mode == DeviceMode.Recovery)
                {
                    ConnectStateFrom = AppService.Component.Components.LanSer.GetString("iOSRepair_DeviceRecovery");
                }
                else if (mode == DeviceMode.Normal)
                {
                    ConnectStateFrom = AppService.Component.Components.LanSer.GetString("iOSRepair_DeviceConnect");
                }
            }
        }

        private double _repairProgressValue = 0.00;

        public double RepairProgressValue
        {
            get { return _repairProgressValue; }
            set
            {
                // Stores the value rounded to two decimals, so 33.3333 becomes 33.33 and bound
                // text stays short.
                _repairProgressValue = Math.Round(value, 2);
                this.RaisePropertyChanged("RepairProgressValue");
            }
        }

        /// <summary>
        /// When true, the first Failed status starts one automatic retry in Advance mode and clears
        /// this flag, so a second failure takes the normal failure path.
        /// </summary>
        public bool IsBetaVersion { get; set; } = false;

        private bool _displayDfuStuckTip = false;

        /// <summary>
        /// Set by the DFU watchdog when flashing seems stuck. OnRepairProgressChangedEvent clears
        /// it once progress passes 50.
        /// </summary>
        public bool DisplayDFUStuckTip
        {
            get { return _displayDfuStuckTip; }
            set
            {
                _displayDfuStuckTip = value;
                this.RaisePropertyChanged("DisplayDFUStuckTip");
            }
        }

        /// <summary>
        /// Identifier of a message box to close when flashing progress arrives. Closing is skipped
        /// while the identifier is null or empty.
        /// </summary>
        private string _id;

        /// <summary>
        /// Handles progress from RepairSystemHelper. Any event, whatever its value, marks flashing
        /// as started for the DFU checks. Only values above 0 and up to 100 move the bar. If the
        /// device was first switched to recovery, the first 5% belong to that switch and the
        /// helper's percent is scaled into the rest: 50 becomes 5 + 47.5 = 52.5, and 100 becomes
        /// 100.
        /// </summary>
        private void OnRepairProgressChangedEvent(object sender, RepairProgressEventArgs args)
        {
            logger.Info("OnRepairProgressChangedEvent*************************");

            _isStartFlash = true;
            if (!string.IsNullOrEmpty(_id))
            {
                TS.ControlLibV2.Controls.MessageBox.Close(_id);
            }

            double pro = 0.0f;
            if (args.Progress > 0 && args.Progress <= 100)
            {
                if (_enterRecoveryForRepair)
                {
                    pro = 5.0f + args.Progress * 0.95;
                }
                else
                {
                    pro = args.Progress;
                }

                if (pro >= 100.0)
                {
                    pro = 100;
                }

                // Taking the maximum keeps the bar from moving backwards. If the bar shows 40 and
                // an event maps to 30, it stays at 40.
                RepairProgressValue = Math.Max(pro, RepairProgressValue);


                if (DisplayDFUStuckTip && _repairProgressValue > 50)
                {
                    Instance.DisplayDFUStuckTip = false;
                }

            }

            // The driver watchdog is armed only by the first progress event of a repair.
            // _fixDriveWatchSet is cleared when the helper's finished event fires or when a new
            // repair starts.
            RepairSystemHelper repairSysWrapper = sender as RepairSystemHelper;
            if (repairSysWrapper != null && _fixDriveWatchSet == false)
            {
                DetectFixDriveTimer(repairSysWrapper);
            }

        }

        /// <summary>
        /// One-second step counter for the DFU no-flash checks. Each loop increments it until it
        /// reaches 20, and because it is a field, its count carries over between loops.
        /// </summary>
        private int _num = 0;

        private bool _fixDriveWatchSet = false;

        /// <summary>
        /// Repeating three-minute watchdog, created only when a repair starts in DFU mode. The
        /// Failed and Succeed branches stop it and drop the reference while it is enabled.
        /// </summary>
        private Timer _dfuStuckTimer = null;

        /// <summary>
        /// True when the repair started from Normal mode and the device is sent to recovery first.
        /// It selects the 5–100 scaling of helper progress.
        /// </summary>
        private bool _enterRecoveryForRepair = false;

        /// <summary>
        /// Maps helper status to RepairState. Preparing, Start and Repairing are copied straight
        /// through. Failed and Succeed also stop the DFU watchdog, send analytics events and end
        /// the flow. Other statuses are ignored.
        /// </summary>
        private void OnRepairStatusChangedEvent(object sender, RepairStatusEventArgs args)
        {
            Console.WriteLine("RepairMode = {0}", args.Statue);

            switch (args.Statue)
            {
                case RepairSystemStatus.Preparing:
                    RepairState = RepairSystemStatus.Preparing;
                    break;
                case RepairSystemStatus.Start:
                    RepairState = RepairSystemStatus.Start;
                    break;
                case RepairSystemStatus.Repairing:
                    RepairState = RepairSystemStatus.Repairing;
                    break;
                case RepairSystemStatus.Failed:

                    // A failure sets the bar to 100 and turns navigation back on at once, so the
                    // failure view shows a full bar.
                    IsBackAndHomeEnable = true;
                    IsRepairing = false;
                    RepairState = RepairSystemStatus.Failed;
                    RepairProgressValue = 100;

                    if (_dfuStuckTimer != null && _dfuStuckTimer.Enabled)
                    {
                        _dfuStuckTimer.Stop();
                        _dfuStuckTimer = null;
                    }

                    // Beta retry: the bar is reset to 0, and after a three-second pause on a
                    // worker task the helper is reinitialised and repair restarts in Advance mode
                    // on the same extracted folder. RepairResultCallBack is not raised here, so
                    // the folder is still on disk for the retry.
                    if (IsBetaVersion)
                    {
                        IsBetaVersion = false;

                        RepairProgressValue = 0;

                        Task.Factory.StartNew(() =>
                        {
                            System.Threading.Thread.Sleep(3000);
                            RepairSystemHelper.GetInstance().Init();
                            int res = RepairSystemHelper.GetInstance().StartRepair(_extractorDirrectory, RepairMode.Advance);
                        });
                    }
                    else
                    {
                        RepairResultCallBack?.Invoke(false);
                        logger.Error("Repair failed in repair！");

                        UploadLogFile();
                    }

                    // The restore log of the last firmware-checked device is read in both
                    // branches. Its code goes into the error analytics label as
                    // "<mode>&error<code>", so Advance with code 14 gives "Advance&error14". The
                    // same code then sets the disk-space flag on the UI thread.
                    int failedCode = AppService.Core.Singleton<DeviceManager>.GetInstance().ReadRestoreLog(LastGetedDeviceGuid);
                    try
                    {
                        logger.Info(string.Format("Repair failed failedCode{0}", failedCode));
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairErrorCode, string.Format("{0}&error{1}", RepairMode, failedCode));
                    }
                    catch (Exception te)
                    {
                        logger.Error(string.Format("SendGa:{0}", te));
                    }
                    Execute.OnUIThread(() =>
                    {
                        IsBackAndHomeEnable = true;
                        // Three specific restore codes count as a lack of disk space. Both
                        // branches assign the flag, so every failure overwrites the value left by
                        // an earlier attempt.
                        if (failedCode == -1002 || failedCode == 14 || failedCode == 75)
                        {
                            IsRepairFailedBySpaceNotEnougth = true;
                        }
                        else
                        {
                            IsRepairFailedBySpaceNotEnougth = false;
                        }
                    });


                    break;
                case RepairSystemStatus.Succeed:
                    // A success first sends analytics labelled "Adv" or "Sta" for the mode, then
                    // stops the DFU watchdog if it is running.
                    if (RepairMode == RepairMode.Advance)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairSuccess, "Adv");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairSuccDevice, "Adv");
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairSuccess, "Sta");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairSuccDevice, "Sta");
                    }

                    if (_dfuStuckTimer != null && _dfuStuckTimer.Enabled)
                    {
                        _dfuStuckTimer.Stop();
                        _dfuStuckTimer = null;
                    }


                    // The success state appears only after a single-shot 20-second timer. When it
                    // fires, the UI-thread block clears IsRepairing, sets Succeed and the full
                    // bar, turns navigation on and raises RepairResultCallBack(true).
                    Timer timer = new Timer(20000);
                    timer.Enabled = true;
                    timer.AutoReset = false;
                    timer.Elapsed += (p, q) =>
                    {
                        Execute.OnUIThread(() =>
                        {
                            IsRepairing = false;
                            RepairState = RepairSystemStatus.Succeed;
                            IsBackAndHomeEnable = true;
                            RepairProgressValue = 100;
                            RepairResultCallBack?.Invoke(true);
                        }
                        );                        
                    };
                    break;
            }
        }

        /// <summary>
        /// Arms a single-shot 150-second timer that reinstalls the device driver if the helper
        /// stays in its first repair phase too long. It returns without arming when impl is null or
        /// when DeviceStateRecoderFor4013Helper reports IsHaveDeviceNormal. Otherwise it sets
        /// _fixDriveWatchSet, so OnRepairProgressChangedEvent arms the watch once per repair.
        /// </summary>
        private void DetectFixDriveTimer(RepairSystemHelper impl)
        {
            if (impl == null)
            {
                return;
            }

            if (DeviceStateRecoderFor4013Helper.Instance.IsHaveDeviceNormal == true)
            {
                return;
            }

            _fixDriveWatchSet = true;
            Timer timer = null;
            timer = new Timer(150000);
            timer.AutoReset = false;
            timer.Elapsed += (p, q) =>
            {
                iTunesRepairCommon.Helpers.iTunesFixHelper.ReInstallDriver(true);// 异常
            };

            // A helper value of 1 starts the timer if it is idle. Any other non-zero value stops
            // it, and 0 leaves it as it was. So 150 seconds at value 1 without a move to another
            // value triggers the reinstall on a timer thread.
            impl.RepairProgressEvent += (p, q) =>
            {
                if (q == 1)
                {
                    //开始修复阶段
                    if (timer != null)
                    {
                        if (timer.Enabled == false)
                            timer.Start();
                    }
                }
                else
                {
                    if (q != 0)
                    {
                        timer?.Stop();
                    }
                }
            };
            // When the helper finishes, the watch flag is cleared and the timer is stopped,
            // disposed and set to null, so the phase handler's null checks ignore any later
            // values.
            impl.RepairFinishedEvent += (p, q) =>
            {
                _fixDriveWatchSet = false;
                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    timer = null;
                }
            };
        }

        #region 清除已经解压的固件
        /// <summary>
        /// Runs for every raised repair result, success or failure. The delete is recursive and
        /// only runs for a non-empty path containing "Peldabex", the folder name that
        /// ExtractorFirmware builds. Delete errors are only logged.
        /// </summary>
        private void RepairDoneRemoveFirmware(bool success)
        {
            if (string.IsNullOrEmpty(_extractorDirrectory) == false && _extractorDirrectory.Contains("Peldabex"))
            {
                try
                {
                    Directory.Delete(_extractorDirrectory, true);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            }
        }
        #endregion

        #region 立即上传日志
        private void UploadLogFile()
        {
        }
        #endregion

        #endregion

        #region 下载固件

        bool _isFirmwareVertified;
        public bool IsFirmwareVertified
        {
            get { return _isFirmwareVertified; }
            set
            {
                _isFirmwareVertified = value;
                RaisePropertyChanged("IsFirmwareVertified");
            }
        }
        /// <summary>
        /// The current DownloadManager. UpdateDownloadObj replaces it for each fresh download, and
        /// StopDownloadFirmware stops it.
        /// </summary>
        private DownloadManager _downloadMgr;
        private double _downloadfirmwareProgressValue = 0.00;
        private long _downloadingSpeed = 0;
        

        public double DownloadfirmwareProgressValue
        {
            get { return _downloadfirmwareProgressValue; }
            set
            {
                _downloadfirmwareProgressValue = value;
                RaisePropertyChanged("DownloadfirmwareProgressValue");
            }
        }

        public string DownloadedFirmwareFileSize
        {
            get { return _downloadedFirmwareFileSize; }
            set
            {
                _downloadedFirmwareFileSize = value;
                RaisePropertyChanged("DownloadedFirmwareFileSize");
            }
        }

        public long DownloadingSpeed
        {
            get { return _downloadingSpeed; }
            set
            {
                _downloadingSpeed = value;
                RaisePropertyChanged("DownloadingSpeed");
            }
        }
        public string TotalFirmwareFileSize
        {
            get { return _totalFirmwareFileSize; }
            set
            {
                _totalFirmwareFileSize = value;
                RaisePropertyChanged("TotalFirmwareFileSize");
            }
        }

        public DownloadStatus DownloadState
        {
            get
            {
                return _downloadState;
            }
            set
            {
                _downloadState = value;
                this.RaisePropertyChanged("DownloadState");
            }
        }
        private bool _isDeepRepair = false;
        public bool IsDeepRepair
        {
            get { return _isDeepRepair; }
            set { _isDeepRepair = value; }
        }

        /// <summary>
        /// Moves the four download event handlers from the previous manager to the new one, so
        /// events from an abandoned manager no longer change this object's state. A null argument
        /// throws at the first subscription.
        /// </summary>
        public void UpdateDownloadObj(DownloadManager downloadMgr)
        {
            if (_downloadMgr != null)
            {
                _downloadMgr.DownloadStaredEvent -= OnDownloadStartedEventHandle;
                _downloadMgr.DownloadProgressEvent -= OnDownloadProgressChangedEventHandle;
                _downloadMgr.DownloadCompletedEvent -= OnDownloadCompletedEventHandle;
                _downloadMgr.DownloadCancelledEvent -= OnDownloadCancelledEventHandle;
            }

            _downloadMgr = downloadMgr;

            _downloadMgr.DownloadStaredEvent += OnDownloadStartedEventHandle;
            _downloadMgr.DownloadProgressEvent += OnDownloadProgressChangedEventHandle;
            _downloadMgr.DownloadCompletedEvent += OnDownloadCompletedEventHandle;
            _downloadMgr.DownloadCancelledEvent += OnDownloadCancelledEventHandle;
        }

        /// <summary>
        /// Starts or resumes the firmware download. It resets the bar, checks that the network is
        /// available and that a fixed web host answers a ping, and then picks one of three cases
        /// from the files in FirmwareDownloadPath: a finished .ipsw of the expected size, a .cfg
        /// partial file that already holds every byte, or a real transfer through a new
        /// DownloadManager.
        /// </summary>
        private void StartDownloadFirmware()
        {
            DownloadfirmwareProgressValue = 0;
            DownloadState = DownloadStatus.Downloading;
            Instance.IsDownLoadFirmware = true;

            // 检查网络状态
            if (!NetworkStatus.IsAvailable || !NetWorkHelper.NetworkPing("www.apple.com"))
            {
                // Yes calls this method again from the top, which repeats the network check. The
                // user gets the dialog until the check passes or they choose cancel, which marks
                // the download Failed and turns navigation on.
                if (YesNoMessageDialogCustom.ShowMessage(
                    AppService.Component.Components.LanSer.GetString("iOSRepair_DownloadFirm_NetFailed"),
                    "",
                    AppService.Component.Components.LanSer.GetString("iOSRepair_TryAgain"),
                    AppService.Component.Components.LanSer.GetString("btn_cancel"),
                    MessageBoxImage.Warning,
                    System.Windows.Application.Current.MainWindow) == TS.UI.Controls.MessageBoxResult.Yes)
                {
                    // 网络重连
                    StartDownloadFirmware();

                    logger.Info("network error and restart download.");
                    return;
                }
                else
                {
                    Instance.DownloadState = DownloadStatus.Failed;
                    Instance.IsBackAndHomeEnable = true;
                    return;
                }
            }

            // The local name is the URL's last segment with its extension replaced by .ipsw, so a
            // URL ending in /Restore.ipsw gives <FirmwareDownloadPath>\Restore.ipsw. The && keeps
            // FileInfo.Length, which throws for a missing file, from being read when the file is
            // absent.
            string path = System.IO.Path.Combine(FirmwareDownloadPath, System.IO.Path.GetFileNameWithoutExtension(FirmwareVersion.Url)) + ".ipsw";
            FileInfo fileInfo = new FileInfo(path);
            if (File.Exists(path) && fileInfo.Length == long.Parse(FirmwareVersion.Size))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.DownloadFirmwareSucess, "");
                Instance.DownloadState = DownloadStatus.Completed;
                Instance.IsDownLoadFirmware = false;
                Instance.IsBackAndHomeEnable = true;
            }
            else
            {
                // The partial file sits next to the target with .cfg appended. Its length is the
                // count of bytes already received, and 0 is used when it does not exist.
                _destdownLoadFilePath = path + ".cfg";
                Uri url = new Uri(FirmwareVersion.Url);
                TotalFirmwareFileSize = FirmwareVersion.Size;
                long downloaded = 0;
                if (File.Exists(_destdownLoadFilePath))
                {
                    downloaded = new FileInfo(_destdownLoadFilePath).Length;
                }
                // No bytes left means the partial file is complete, for example Size "6000" with a
                // 6000-byte .cfg file. It is then renamed without the .cfg part. An IOException,
                // such as the target already existing, is logged, and other exceptions are
                // ignored.
                if (long.Parse(FirmwareVersion.Size) - downloaded == 0)
                {
                    Instance.IsBackAndHomeEnable = true;
                    Instance.IsDownLoadFirmware = false;
                    DownloadState = DownloadStatus.Completed;

                    // fix mantis 30380
                    try
                    {
                        File.Move(_destdownLoadFilePath, _destdownLoadFilePath.Replace(".cfg", ""));
                    }
                    catch (Exception e)
                    {
                        if (e is IOException)
                        {
                            logger.Info(e.Message);
                        }
                    }
                }
                else
                {
                    // downStart timestamps the transfer for the duration analytics sent on
                    // completion or stop. The new manager is given only the folder and the URL.
                    downStart = DateTime.Now;          
                    var mgr = new DownloadManager();
                    UpdateDownloadObj(mgr);
                    mgr.StartDownload(this.FirmwareDownloadPath, this.FirmwareVersion.Url);
                }
            }
        }

        /// <summary>
        /// Hooks network-availability changes for the length of the download. Removing the handler
        /// before adding it keeps a single subscription across restarts, and a successful
        /// completion removes it again.
        /// </summary>
        private void OnDownloadStartedEventHandle(object obj, EventArgs args)
        {
            NetworkStatus.AvailabilityChanged -= NetworkStatus_AvailabilityChanged;
            NetworkStatus.AvailabilityChanged += NetworkStatus_AvailabilityChanged;
        }
        /// <summary>
        /// Copies the formatted sizes, the percentage rounded to two decimals, and the speed from
        /// each progress event. The total is reassigned only when its formatted text changes, so it
        /// does not raise a change notification on every event.
        /// </summary>
        private void OnDownloadProgressChangedEventHandle(object obj, TS.Downloader.DownloadProgressChangedEventArgs args)
        {
            if (TotalFirmwareFileSize != FileSizeHelper.GetFileSize(args.TotalBytes))
            {
                TotalFirmwareFileSize = FileSizeHelper.GetFileSize(args.TotalBytes);
            }
            DownloadedFirmwareFileSize = FileSizeHelper.GetFileSize(args.BytesReceived);
            DownloadfirmwareProgressValue = Math.Round(args.ProgressPercentage, 2);
            DownloadingSpeed = (long)args.Speed;
        }

        /// <summary>
        /// On success the network hook is removed and the duration analytics are sent.
        /// TimeSpan.Minutes is the minute component of the span (0–59), and 0 is reported as 1, so
        /// a 40-second download reports 1. On failure the state becomes Failed and the downloading
        /// flag is cleared.
        /// </summary>
        private void OnDownloadCompletedEventHandle(object obj, UltData.Manager.DownloadCompletedEventArgs args)
        {
            logger.Info(string.Format("args IsSuccess:{0},args ErrorCode:{1}", args.IsSuccess, args.ErrorCode));
            if (args.IsSuccess)
            {
                Instance.IsBackAndHomeEnable = true;
                Instance.IsDownLoadFirmware = false;
                DownloadState = DownloadStatus.Completed;
                NetworkStatus.AvailabilityChanged -= NetworkStatus_AvailabilityChanged;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.DownloadFirmwareSucess, "");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.DownloadFirmwareSucess, "");
                downEnd = DateTime.Now;
                int totalMintue = Convert.ToInt32((downEnd - downStart).Minutes) == 0 ? 1 : Convert.ToInt32((downEnd - downStart).Minutes);
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.DownTime, string.Format("{0}", totalMintue));
            }
            else
            {
                Instance.DownloadState = DownloadStatus.Failed;
                Instance.IsDownLoadFirmware = false;
            }
        }
        private DateTime downStart;
        private DateTime downEnd;
        /// <summary>
        /// A cancellation looks like a failure to the view: the state becomes Failed and the
        /// downloading flag is cleared.
        /// </summary>
        private void OnDownloadCancelledEventHandle(object obj, EventArgs args)
        {
            logger.Info("OnDownload CancelledEventHandle ---");
            Instance.DownloadState = DownloadStatus.Failed;
            Instance.IsDownLoadFirmware = false;
        }


        /// <summary>
        /// Runs on network changes while downloading. The change is only logged if the network is
        /// available and the fixed host answers a ping. Otherwise the retry dialog opens on the UI
        /// thread: Yes restarts StartDownloadFirmware, which makes a new manager, and No marks the
        /// download Failed and turns navigation on.
        /// </summary>
        private void NetworkStatus_AvailabilityChanged(object sender, NetworkStatusChangedArgs e)
        {
            if (NetworkStatus.IsAvailable && NetWorkHelper.NetworkPing("www.apple.com"))
            {
                logger.Info("network IsAvailable.");
            }
            else
            {
                logger.Info("network error and stop download.");

                Execute.OnUIThread(() =>
                {
                    if (YesNoMessageDialogCustom.ShowMessage(
                        AppService.Component.Components.LanSer.GetString("iOSRepair_DownloadFirm_NetFailed"),
                        "",
                        AppService.Component.Components.LanSer.GetString("iOSRepair_TryAgain"),
                        AppService.Component.Components.LanSer.GetString("btn_cancel"),
                        MessageBoxImage.Warning,
                        System.Windows.Application.Current.MainWindow) == TS.UI.Controls.MessageBoxResult.Yes)
                    {
                        // 网络重连
                        StartDownloadFirmware();

                        logger.Info("network error and restart download.");
                        return;
                    }
                    else
                    {
                        Instance.DownloadState = DownloadStatus.Failed;
                        Instance.IsDownLoadFirmware = false;
                        Instance.IsBackAndHomeEnable = true;
                        return;
                    }
                });

            }
        }
        #endregion

        #region 固件校验

        private DownloadStatus _downloadState;
        /// <summary>
        /// These three flags are plain auto-properties and raise no change notification.
        /// </summary>
        public bool IsDownLoadFirmware { get; set; } = false;
        /// <summary>
        /// True from BeginVerify until the hash check ends. VerifyFirmware's UI block does nothing
        /// once it is false, which is how the network-cancel path abandons a check in progress.
        /// </summary>
        public bool IsVerifyFirmware { get; set; } = false;
        /// <summary>
        /// Set just before the repair call starts. The Failed branch or the delayed success clears
        /// it.
        /// </summary>
        public bool IsRepairing { get; set; } = false;

        private string _verifyRepairTip;
        public string VerifyRepairTip
        {
            get { return _verifyRepairTip; }
            set
            {
                _verifyRepairTip = value;
                this.RaisePropertyChanged("VerifyRepairTip");
            }
        }

        /// <summary>
        /// One-second timer that moves a simulated bar during hash checking and extraction. The
        /// exits from that phase stop it, dispose it and set it to null, and BeginVerify creates a
        /// new one only when it is null.
        /// </summary>
        System.Timers.Timer VerifyFirmwareTimer;

        /// <summary>
        /// ID of the device whose firmware LoadedListening last fetched. RepairCellPhone refuses to
        /// repair a different device, disconnect events for other devices are ignored, and restore
        /// logs are read under this ID.
        /// </summary>
        private string LastGetedDeviceGuid = string.Empty;

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        private bool VerifyFirmware(string file)
        {
            // Computes the file's SHA-1 on the calling worker thread, then compares it on the UI
            // thread with FirmwareVersion.Sha1Sum, ignoring case. A mismatch stops the timer,
            // shows a warning, goes back to the firmware check view (the main view if no device is
            // connected), and deletes a downloaded file but keeps an imported one. A file named
            // VerifyFirmware in the current directory skips all of this and returns true.
            if (File.Exists("VerifyFirmware"))
            {
                return true;
            }

            bool isVerifySuccess = false;
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.CheckFirmware, "");
            string downloadFirmwareSHA1 = file.GetSHA1File();

            Execute.OnUIThread(() =>
            {
                // A check abandoned from the network dialog has already cleared IsVerifyFirmware,
                // so the block exits and the method returns false.
                if (IsVerifyFirmware == false)
                {
                    return;
                }
                if (downloadFirmwareSHA1.ToLower().Equals(FirmwareVersion.Sha1Sum.ToLower()) == false)//校验不通过
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairSituation, "NoMatchFirmware001");
                    if (VerifyFirmwareTimer != null)
                    {
                        VerifyFirmwareTimer.Stop();
                        VerifyFirmwareTimer.Dispose();
                        VerifyFirmwareTimer = null;
                    }

                    // 固件sha1可能因为网络问题下载不完整了
                    OkMessageDialogCustom.ShowMessage(
                        AppService.Component.Components.LanSer.GetString("iOSRepair_Firmware_DontMatch"),
                        "",
                        AppService.Component.Components.LanSer.GetString("btn_ok"),
                        MessageBoxImage.Warning,
                        System.Windows.Application.Current.MainWindow);

                    // fix mantis 30228 重新下载时，删除文件，与重新去官网下载固件文件夹选择不一样
                    if (AppService.Core.Singleton<DeviceManager>.GetInstance().HasDevice())
                    {
                        MainViewModel.Instance.MainView = new FirmwareVerifyView()
                        {
                            DataContext = Instance,
                        };
                    }
                    else
                    {
                        MainViewModel.Instance.MainView = CommonVar.MainView;
                    }

                    isVerifySuccess = false;
                    IsBackAndHomeEnable = true;
                    if (IsFirmwareFormLocal == false)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch { }
                    }
                }
                else
                {
                    // A match keeps navigation off, because extraction and repair follow straight
                    // away.
                    IsBackAndHomeEnable = false;
                    isVerifySuccess = true;
                }

                IsVerifyFirmware = false;
            });
            return isVerifySuccess;
        }

        /// <summary>
        /// Moves the simulated bar once per second on the UI thread: 0.83 per tick below 99, so 120
        /// ticks reach 99.6, then 0.01 per tick, then 100. It also watches the network. On loss the
        /// timer pauses and Yes resumes it. Cancel disposes the timer, clears IsVerifyFirmware and
        /// marks the repair Failed with the bar reset to 0.
        /// </summary>
        private void VerifyFirmwareProcess_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Execute.OnUIThread(() =>
            {
                if (RepairProgressValue < 99)
                {
                    RepairProgressValue = RepairProgressValue = RepairProgressValue + 0.83;
                }
                else if (RepairProgressValue < 100 && RepairProgressValue >= 99)
                {
                    RepairProgressValue = RepairProgressValue = RepairProgressValue + 0.01;
                }
                else
                {
                    RepairProgressValue = 100;
                }

                // 校验固件断网处理
                if (NetworkInterface.GetIsNetworkAvailable() == false)
                {
                    VerifyFirmwareTimer.Stop();

                    if (YesNoMessageDialogCustom.ShowMessage(
                        AppService.Component.Components.LanSer.GetString("iTunes_Download_NetworkError"),
                        "",
                        AppService.Component.Components.LanSer.GetString("iOSRepair_TryAgain"),
                        AppService.Component.Components.LanSer.GetString("btn_cancel"),
                        MessageBoxImage.Warning,
                        System.Windows.Application.Current.MainWindow) == TS.UI.Controls.MessageBoxResult.Yes)
                    {
                        VerifyFirmwareTimer.Start();
                        return;
                    }
                    else
                    {
                        if (VerifyFirmwareTimer != null)
                        {
                            VerifyFirmwareTimer.Dispose();
                            VerifyFirmwareTimer = null;
                        }

                        IsVerifyFirmware = false;
                        IsBackAndHomeEnable = true;
                        RepairState = RepairSystemStatus.Failed;
                        LogHelper.WriteLog("VerifyFirmwareFail");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairErrorCode, "Null");

                        RepairProgressValue = 0;
                    }
                }
            });
        }

        /// <summary>
        /// Target folder of the current extraction, &lt;drive root&gt;\Peldabex[_n]\&lt;firmware
        /// file name&gt;. Repair starts and the beta retry pass it to RepairSystemHelper, and
        /// RepairDoneRemoveFirmware deletes it.
        /// </summary>
        private string _extractorDirrectory = "";
        /// <summary>
        /// Picks an extraction folder on the firmware file's drive and starts an asynchronous 7-Zip
        /// extraction, which Extractor_ExtractionFinished continues. If the archive cannot be
        /// opened, the file counts as damaged: the timer is stopped, the file is deleted whether
        /// downloaded or imported, a warning is shown and the firmware check view returns.
        /// </summary>
        private void ExtractorFirmware(string file)
        {

            // For D:\fw\Restore.ipsw this tries D:\Peldabex\Restore, then D:\Peldabex_1\Restore,
            // and so on. A missing root is used at once. An existing root is used if
            // CreateDirectory succeeds, which includes a folder that already exists. Only an
            // exception moves the search on, and after 1000 failures the _999 candidate stays in
            // the field.
            for (int i = 0; i < 1000; i++)
            {
                string rootPath = Path.Combine(Path.GetPathRoot(file), "Peldabex");
                if (i > 0)
                {
                    rootPath += string.Format("_{0}", i);
                }
                _extractorDirrectory = Path.Combine(rootPath, Path.GetFileNameWithoutExtension(file));

                if (Directory.Exists(rootPath) == false)
                {
                    break;
                }
                try
                {
                    if (Directory.CreateDirectory(_extractorDirrectory).Exists)
                    {
                        break;
                    }
                }
                catch { }

            }

            // If the file has disappeared since the hash check, the step stays unchanged and no
            // extraction starts.
            if (File.Exists(file))
            {
                repairSysStep = RepairSystemStep.STEP_DECOMPRESSION;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwareCheckSuccess, "");

                // 7z资源加载v9.2.0
                SevenZipBase.SetLibraryPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"7z", "7z.dll"));
                SevenZipExtractor extractor = null;

                try
                {
                    extractor = new SevenZipExtractor(file);
                }
                catch
                {
                    if (VerifyFirmwareTimer != null)
                    {
                        VerifyFirmwareTimer.Stop();
                        VerifyFirmwareTimer.Dispose();
                        VerifyFirmwareTimer = null;
                    }

                    if (File.Exists(file))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                        }
                    }

                    Execute.OnUIThread(() =>
                    {
                        OkMessageDialogCustom.ShowMessage(
                        "Firmware Damaged",
                        "",
                        AppService.Component.Components.LanSer.GetString("btn_ok"),
                        MessageBoxImage.Warning,
                        System.Windows.Application.Current.MainWindow);

                        MainViewModel.Instance.MainView = new FirmwareVerifyView()
                        {
                            DataContext = Instance,
                        };
                    });
                    return;
                }
                extractor.Extracting += Extractor_Extracting;
                extractor.FileExtractionStarted += Extractor_FileExtractionStarted;
                extractor.FileExists += Extractor_FileExists;
                extractor.ExtractionFinished += Extractor_ExtractionFinished;
                // BeginExtractArchive returns at once, at background dispatcher priority, and the
                // ExtractionFinished handler carries the flow on from there.
                extractor.BeginExtractArchive(_extractorDirrectory, DispatcherPriority.Background);

            }
        }

        /// <summary>
        /// Second half of the pipeline, run after extraction. It ends the simulated progress,
        /// switches to the repair step and tip, resets the bar, then checks the device and the
        /// network before handing the folder to RepairSystemHelper. Any exception is logged and the
        /// flow stops where it was.
        /// </summary>
        void Extractor_ExtractionFinished(object sender, EventArgs e)
        {
            try
            {
                if (VerifyFirmwareTimer != null)
                {
                    VerifyFirmwareTimer.Stop();
                    VerifyFirmwareTimer.Dispose();
                    VerifyFirmwareTimer = null;
                }
                repairSysStep = RepairSystemStep.STEP_REPAIR;
                if (RepairMode == RepairMode.Advance)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.StartRepair, "adv");
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.StartRepair, "Sta");
                }

                RepairState = RepairSystemStatus.Repairing;
                VerifyRepairTip = AppService.Component.Components.LanSer.GetString("iOSRepair_FixSystem_ing");
                RepairProgressValue = 0;


                var deviceMode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();

                // No device: the Disconnect dialog is shown and the mode is read again. If there
                // is still no device, the repair fails with the error analytics label "Null". If a
                // device is back, any open Disconnect window is closed by setting its
                // DialogResult.
                if (deviceMode == DeviceMode.UnKnow)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairSituation, "ConnectDeviceTip001");

                    Disconnect.ShowDialogBox(System.Windows.Application.Current.MainWindow, LastGetedDeviceGuid);

                    //开始修复之前关闭弹窗
                    deviceMode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
                    if (deviceMode == DeviceMode.UnKnow)
                    {
                        IsBackAndHomeEnable = true;
                        RepairState = RepairSystemStatus.Failed;
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairErrorCode, "Null");
                        return;
                    }
                    else
                    {
                        var wOpen = UltData.Helper.WindowsHelper.GetWindowByTypeName("Disconnect");
                        if (wOpen != null)
                        {
                            var dlg = wOpen as Disconnect;
                            if (dlg != null)
                                dlg.DialogResult = true;
                        }
                    }
                }
                else
                {
                    // With a device present, a Disconnect window left open from an earlier prompt
                    // is closed the same way.
                    var wOpen = UltData.Helper.WindowsHelper.GetWindowByTypeName("Disconnect");
                    if (wOpen != null)
                    {
                        var dlg = wOpen as Disconnect;
                        if (dlg != null)
                            dlg.DialogResult = true;
                    }
                }

                // HasDevice is read twice, and the view switches to RepairView on the UI thread
                // only when both reads report no device. The flow goes on afterwards in either
                // case.
                bool checktrustId = true;
                if (AppService.Core.Singleton<DeviceManager>.GetInstance().HasDevice() == false)
                {
                    checktrustId = false;
                }
                if (!checktrustId)
                {
                    if (AppService.Core.Singleton<DeviceManager>.GetInstance().HasDevice() == false)
                    {
                        checktrustId = false;
                    }
                    else
                    {
                        checktrustId = true;
                    }
                    if (!checktrustId)
                    {
                        Execute.OnUIThread(() =>
                        {
                            MainViewModel.Instance.MainView = new RepairView() { DataContext = Instance };
                        });
                    }
                }

                // Repair needs the network. Without it, the callback reports failure, which also
                // deletes the extracted folder, and the state becomes Failed.
                if (NetworkInterface.GetIsNetworkAvailable() == false)
                {
                    RepairResultCallBack?.Invoke(false);
                    logger.Error("Before the brush, the device has been disconnected or the network has been disconnected. Brush failure");
                    IsBackAndHomeEnable = true;
                    RepairState = RepairSystemStatus.Failed;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairErrorCode, "Null");
                }
                else
                {
                    IsRepairing = true;//判断是否正在修复
                    _fixDriveWatchSet = false;
                    var mode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();

                    // Handlers are removed before they are added, so repeated repairs on this
                    // shared object keep a single subscription to the helper's events.
                    RepairSystemHelper.GetInstance().RepairProgressChangedEvent -= OnRepairProgressChangedEvent;
                    RepairSystemHelper.GetInstance().RepairProgressChangedEvent += OnRepairProgressChangedEvent;

                    RepairSystemHelper.GetInstance().RepairStatusChangedEvent -= OnRepairStatusChangedEvent;
                    RepairSystemHelper.GetInstance().RepairStatusChangedEvent += OnRepairStatusChangedEvent;
                    LogHelper.WriteLog("SystemRepairVMRepairStatusChangedEvent!!!!");
                    // Normal mode: the device is sent to recovery first. A one-second timer raises
                    // the bar by 1/6 per tick while it is under 5, so about 30 seconds fill the
                    // 0–5% kept for this step. The EnterRecovery callback stops the ramp and
                    // starts the repair whether or not the switch succeeded, and the outcome is
                    // only logged.
                    if (mode == DeviceMode.Normal)
                    {
                        _enterRecoveryForRepair = true;
                        System.Timers.Timer enterRecoveryTimer = new System.Timers.Timer(1000);
                        enterRecoveryTimer.Enabled = true;
                        enterRecoveryTimer.Start();
                        enterRecoveryTimer.Elapsed += (p, q) =>
                        {
                            if (RepairProgressValue < 5.0f)
                            {
                                RepairProgressValue = RepairProgressValue + 0.16666666666666666;
                            }
                        };
                        Task.Factory.StartNew(() =>
                        {
                            logger.Error("Call EnterRecovery");
                            AppService.Core.Singleton<DeviceManager>.GetInstance().EnterRecovery((obj, ex) =>
                            {
                                enterRecoveryTimer.Stop();
                                if (ex != null || obj == false)
                                {
                                    logger.Error("Enter into recovery mode failed before repair system!");
                                }
                                else
                                {
                                    logger.Error("Enter into recovery mode succeed before repair system!");
                                }
                                RepairSystemHelper.GetInstance().Init();
                                int res = RepairSystemHelper.GetInstance().StartRepair(_extractorDirrectory, RepairMode);
                            });
                        });

                    }
                    else
                    {
                        // DFU mode: a repeating three-minute watchdog checks whether flashing has
                        // moved. While progress is under 3, it reads the restore log. One specific
                        // code leads to a ReinstallKis attempt and a 20-step no-flash check for
                        // model names starting with two fixed prefixes, and straight to the stuck
                        // tip for other models. The timer stops after its fourth counted tick, so
                        // the watch lasts at most 12 minutes.
                        if (DeviceMode.DFU == mode)
                        {
                            logger.Info("RepairSystem、Device State————DFU");
                            int dfuTimerCount = 0;
                            _dfuStuckTimer = new Timer(180000);
                            _dfuStuckTimer.AutoReset = true;
                            _dfuStuckTimer.Elapsed += (p, q) =>
                            {
                                if (RepairProgressValue < 3)
                                {
                                    int err = RestoreLog.RestoreLogHelper.ReadRestoreLogCode(
                                        Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs"), LastGetedDeviceGuid);

                                    logger.Info(string.Format("ReadRestoreLog = {0}", err));

                                    if (err == -2147024891)
                                    {
                                        logger.Info($"DeviceVersion = {ModelName}");
                                        if (ModelName.ToLower().StartsWith("iphone 15") || ModelName.ToLower().StartsWith("iphone 16"))
                                        {
                                            _dfuStuckTimer.Stop();

                                            //尝试修复一次
                                            if (File.Exists("ReinstallKis") == false)
                                            {
                                                // This call is skipped when a file named
                                                // ReinstallKis exists in the current directory. A
                                                // non-zero return shows the stuck tip and ends this
                                                // tick before the tick count.
                                                int ret = new iTunesRepairCLR.iTunesRepairManager().ReinstallKis();

                                                logger.Info($"ReinstallKis = {ret}");
                                                if (ret != 0)
                                                {
                                                    DisplayDFUStuckTip = true;
                                                    return;
                                                }
                                            }

                                            //kis自身失败情况，检测dfu长时间无响应的情况
                                            Task.Run(() =>
                                            {
                                                // The no-flash check runs on a worker task and waits
                                                // in one-second steps until _num reaches 20. It
                                                // shows the tip only if no progress event has set
                                                // _isStartFlash by then.
                                                do
                                                {
                                                    System.Threading.Thread.Sleep(1000);
                                                    _num++;
                                                } while (_num < 20);
                                                if (_isStartFlash == false)
                                                {
                                                    DisplayDFUStuckTip = true;
                                                }
                                            });
                                        }
                                        else
                                        {
                                            DisplayDFUStuckTip = true;
                                            _dfuStuckTimer.Stop();
                                        }
                                    }
                                }

                                dfuTimerCount++;

                                if (dfuTimerCount > 3 && _dfuStuckTimer.Enabled)
                                {
                                    _dfuStuckTimer.Stop();
                                }
                            };
                            _dfuStuckTimer.Start();
                        }

                        // Recovery and DFU devices start the repair at once, with unscaled
                        // progress.
                        _enterRecoveryForRepair = false;
                        RepairSystemHelper.GetInstance().Init();
                        int res = RepairSystemHelper.GetInstance().StartRepair(_extractorDirrectory, RepairMode);
                    }
                }

            }
            catch (Exception ec)
            {
                logger.Error("Start Repair:" + ec.Message);
            }

        }
        void Extractor_Extracting(object sender, ProgressEventArgs e)
        {
        }
        /// <summary>
        /// Raises a change for RepairProgressValue as each archived file starts, so bindings read
        /// the simulated value again during extraction.
        /// </summary>
        void Extractor_FileExtractionStarted(object sender, FileInfoEventArgs e)
        {
            RaisePropertyChanged("RepairProgressValue");
        }
        void Extractor_FileExists(object sender, FileOverwriteEventArgs e)
        {
        }
        #endregion



        private RelayCommand _iTunesFixCommand;
        public RelayCommand iTunesFixCommand
        {
            get
            {
                if (_iTunesFixCommand == null)
                {
                    _iTunesFixCommand = new RelayCommand(ShowiTunesFix);
                }
                return _iTunesFixCommand;
            }
        }
        /// <summary>
        /// Sends an analytics event chosen by the lower-cased parameter, then opens the repair
        /// helper window with the current UI culture and the app name. Any exception, including one
        /// from a null parameter, is swallowed.
        /// </summary>
        private void ShowiTunesFix(object para)
        {
            try
            {
                switch (para.ToString().ToLower())
                {
                    case "recovery":
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesFix, GAction.FixSystem_DFU, "");
                        break;
                    case "dfu":
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesFix, GAction.FixSystem_Recovery, "");
                        break;
                    default:
                        break;
                }
                iTunesRepairCommon.Helpers.iTunesFixHelper.ShowiTunesFixWindow(System.Windows.Application.Current.MainWindow, AppService.Component.Components.LanSer.CurrentInfo.Culture, AppService.Component.Components.AppConfig.Name, false);
            }
            catch (Exception)
            {
            }
        }

        private RelayCommand enter_DFU_Command;
        public RelayCommand Enter_DFU_Command
        {
            get
            {
                if (enter_DFU_Command == null)
                {
                    enter_DFU_Command = new RelayCommand(TryEnterDFU);
                }

                return enter_DFU_Command;
            }
        }

        /// <summary>
        /// On either lead-to-mode page this replaces the view with the DFU guide. Elsewhere it only
        /// sets DiconnectType to 0.
        /// </summary>
        private void TryEnterDFU(object para)
        {
            if (MainViewModel.Instance.MainView is LeadToDFUModeView || MainViewModel.Instance.MainView is LeadToRecoveryView)
                MainViewModel.Instance.MainView = new LeadToDFUModeView() { DataContext = Instance };
            else
                DiconnectType = 0;
        }

        private RelayCommand enter_Recovery_Command;
        public RelayCommand Enter_Recovery_Command
        {
            get
            {
                if (enter_Recovery_Command == null)
                {
                    enter_Recovery_Command = new RelayCommand(TryEnterRecovery);
                }

                return enter_Recovery_Command;
            }
        }


        /// <summary>
        /// On either lead-to-mode page this replaces the view with the recovery guide. Elsewhere it
        /// only sets DiconnectType to 1.
        /// </summary>
        private void TryEnterRecovery(object para)
        {
            if (MainViewModel.Instance.MainView is LeadToDFUModeView || MainViewModel.Instance.MainView is LeadToRecoveryView)
                MainViewModel.Instance.MainView = new LeadToRecoveryView() { DataContext = Instance };
            else
                DiconnectType = 1;
        }



        private RelayCommand _backToHomeCommand;
        public RelayCommand BackToHomeCommand
        {
            get
            {
                if (_backToHomeCommand == null)
                {
                    _backToHomeCommand = new RelayCommand(BackToHome);
                }
                return _backToHomeCommand;
            }
        }

        /// <summary>
        /// When the user came through the mode page, sends the back-home analytics if
        /// SendGANoSameUser(2) allows it. In system repair mode the main model is also switched to
        /// the system repair page token before the stored main view is restored.
        /// </summary>
        private void BackToHome(object para)
        {
            if (GALabel.GetInstance().IsEnterModePage)
            {
                if (GALabel.GetInstance().SendGANoSameUser(2))
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverConnectSuccess, GAction.BeforeEnterRepairNoConnect, "EnterModePage_ClickBackHome");
            }

            if (Equals(DataRecoveryMode.SystemRepair, MainViewModel.Instance.DataRecoveryMode))
            {
                MainViewModel.Instance.Switch(DevicePageToken.SystemRepairView);
                MainViewModel.Instance.MainView = CommonVar.MainView;
            }
            else
            {
                MainViewModel.Instance.MainView = CommonVar.MainView;
            }
        }

        private RelayCommand _changeTypeCmd;
        public RelayCommand ChangeTypeCmd
        {
            get
            {
                if (_changeTypeCmd == null)
                {
                    _changeTypeCmd = new RelayCommand(ChangeType);
                }
                return _changeTypeCmd;
            }
        }
        /// <summary>
        /// Unboxes the command parameter as RepairMode. A null parameter throws
        /// NullReferenceException, and a value of another type throws InvalidCastException.
        /// </summary>
        private void ChangeType(object para)
        {
            RepairMode mode = (RepairMode)para;
            RepairMode = mode;
        }

        private RelayCommand _startScanCmd;
        /// <summary>
        /// Every read of this property calls DiscountDialogVM.FunctionClickShowDiscount, not only
        /// executing the command. The command itself is created once.
        /// </summary>
        public RelayCommand StartScanCmd
        {
            get
            {
                DiscountDialogVM.FunctionClickShowDiscount();
                if (_startScanCmd == null)
                {
                    _startScanCmd = new RelayCommand(StartScan);
                }
                return _startScanCmd;
            }
        }
        /// <summary>
        /// Routes by RepairMode after a mode-labelled click event: Advance goes to BeginDeepRepair,
        /// and Normal or any other value goes to BeginSysRepair.
        /// </summary>
        private void StartScan(object para)
        {
            switch (RepairMode)
            {
                case RepairMode.Normal:
                    SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.RepairHome, GAction.Click_Repair, new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "Label1", "Standard" }
                    });
                    BeginSysRepair(para);
                    break;
                case RepairMode.Advance:
                    SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.RepairHome, GAction.Click_Repair, new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "Label1", "Deep" }
                    });

                    BeginDeepRepair(para);
                    break;

                default:
                    BeginSysRepair(para);
                    break;
            }

        }


        private RelayCommand _startRepairCmd;
        public RelayCommand GotoPageCmd
        {
            get
            {
                if (_startRepairCmd == null)
                {
                    _startRepairCmd = new RelayCommand(GotoTypePage);
                }
                return _startRepairCmd;
            }
        }
        /// <summary>
        /// The parameter must be a boxed DevicePageToken. Only SystemTypeModeView sends the
        /// start-click event before the switch.
        /// </summary>
        private void GotoTypePage(object obj)
        {
            DevicePageToken page = (DevicePageToken)obj;
            if (DevicePageToken.SystemTypeModeView == page)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RepairHome, GAction.Click_Start, "null");
            }

            MainViewModel.Instance.Switch(page);
        }

        private RelayCommand _doubleClickCmd;
        public RelayCommand DoubleClickCmd
        {
            get
            {
                if (_doubleClickCmd == null)
                {
                    _doubleClickCmd = new RelayCommand(DoubleClickChooseMode);
                }
                return _doubleClickCmd;
            }
        }
        /// <summary>
        /// Sets the mode from the parameter and executes StartScanCmd with null. Reading that
        /// property also runs the discount check.
        /// </summary>
        private void DoubleClickChooseMode(object obj)
        {
            RepairMode = (RepairMode)obj;
            StartScanCmd.Execute(null);
        }

        private RelayCommand _beginSysRepairCommand;
        public RelayCommand BeginSysRepairCommand
        {
            get
            {
                DiscountDialogVM.FunctionClickShowDiscount();
                if (_beginSysRepairCommand == null)
                {
                    _beginSysRepairCommand = new RelayCommand(BeginSysRepair);
                }
                return _beginSysRepairCommand;
            }
        }

        /// <summary>
        /// Forces Normal mode and routes by device state. With no known device, the recovery guide
        /// opens and the mode-page flag is set for the analytics sent later. Otherwise the firmware
        /// check view opens.
        /// </summary>
        private void BeginSysRepair(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.ClickRepair, "sta");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Home, GAction.ClickRepair, "");
            var _deviceMode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
            RepairMode = RepairMode.Normal;

            if (_deviceMode == DeviceMode.UnKnow)
            {
                GALabel.GetInstance().IsEnterModePage = true;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.EnterModePage, "");
                MainViewModel.Instance.MainView = new LeadToRecoveryView() { DataContext = Instance };
            }
            else
            {
                GALabel.GetInstance().IsEnterModePage = false;
                if (GALabel.GetInstance().SendGANoSameUser(1))
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverConnectSuccess, GAction.BeforeClickRepairConnect, "CheckFirmwarePage");

                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.CheckFirmwarePage, "");
                MainViewModel.Instance.MainView = new FirmwareVerifyView() { DataContext = Instance };
            }
        }

        private RelayCommand _enterDeepRepCommand;
        public RelayCommand EnterDeepRepCommand
        {
            get
            {
                if (_enterDeepRepCommand == null)
                {
                    _enterDeepRepCommand = new RelayCommand(EnterDeepRep);
                }
                return _enterDeepRepCommand;
            }
        }

        private void EnterDeepRep(object para)
        {
            MainViewModel.Instance.MainView = new DeepRepairView() { DataContext = Instance };
        }

        private RelayCommand _beginDeepRepairCommand;
        public RelayCommand BeginDeepRepairCommand
        {
            get
            {
                DiscountDialogVM.FunctionClickShowDiscount();
                if (_beginDeepRepairCommand == null)
                {
                    _beginDeepRepairCommand = new RelayCommand(BeginDeepRepair);
                }
                return _beginDeepRepairCommand;
            }
        }

        /// <summary>
        /// Same routing as BeginSysRepair, but forces Advance mode.
        /// </summary>
        private void BeginDeepRepair(object para)
        {
            var _deviceMode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
            RepairMode = RepairMode.Advance;
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.ClickRepair, "adv");

            if (_deviceMode == DeviceMode.UnKnow)
            {
                GALabel.GetInstance().IsEnterModePage = true;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.EnterModePage, "");
                MainViewModel.Instance.MainView = new LeadToRecoveryView() { DataContext = Instance };
            }
            else
            {
                GALabel.GetInstance().IsEnterModePage = false;
                if (GALabel.GetInstance().SendGANoSameUser(1))
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverConnectSuccess, GAction.BeforeClickRepairConnect, "CheckFirmwarePage");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.CheckFirmwarePage, "");
                MainViewModel.Instance.MainView = new FirmwareVerifyView() { DataContext = Instance };
            }
        }

        private RelayCommand _backNormalRepCommand;
        public RelayCommand BackNormalRepCommand
        {
            get
            {
                if (_backNormalRepCommand == null)
                {
                    _backNormalRepCommand = new RelayCommand(BackNormalRep);
                }
                return _backNormalRepCommand;
            }
        }

        private void BackNormalRep(object para)
        {
            MainViewModel.Instance.MainView = new SystemRepairMain() { DataContext = Instance };
        }

        #region 检查固件-deviceconnect
        private RelayCommand _loadedListeningCommand;
        public RelayCommand LoadedListeningCommand
        {
            get
            {
                if (_loadedListeningCommand == null)
                {
                    _loadedListeningCommand = new RelayCommand(LoadedListening);
                }
                return _loadedListeningCommand;
            }
        }

        bool IsFirstRecordeFirmwareVersion;
        /// <summary>
        /// Runs when a repair page loads. It reloads the download folder. For the "verify" page, it
        /// either reuses the firmware info already fetched for the same device or fetches it on a
        /// worker task. It then refreshes the model name, device name and connection text, and
        /// starts listening for connect and disconnect events.
        /// </summary>
        private void LoadedListening(object para)
        {
            FirmwareDownloadPath = DiskSpaceHelper.GetFirmwarePath();
            if (para != null && para.ToString().Equals("verify"))
            {
                var _d = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
                if (DeviceMode.UnKnow == _d)
                {
                    MainViewModel.Instance.MainView = new LeadToRecoveryView() { DataContext = Instance };
                    return;
                }

                var deviceProp = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj().Property;
                IsDownloadBtnEnable = false;
                // 页面初始化，并且是同一台设备
                if (IsFirstRecordeFirmwareVersion && LastGetedDeviceGuid.Equals(AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId()) && IsShowGetDeviceVersionFailed == false && IsShowGetDeviceVersion == false)
                {
                    // Reuse branch: taken when an earlier fetch happened for the same device ID
                    // and neither the fetching nor the failed indicator is showing. ModelName is
                    // blanked here and set again further down.
                    ModelName = string.Empty;
                    IsDownloadBtnEnable = true;
                }
                else
                {
                    IsShowGetDeviceVersionFailed = false;
                    Task.Factory.StartNew(() =>
                    {
                        IsShowGetDeviceVersion = true;

                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwarePageSituation, "BeginGetFirmware");

                        var firmwareInfo = firmwareService.GetFirmwareInfo(deviceProp.ProductType);
                        if (firmwareInfo != null)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwarePageSituation, "GetFirmwareSuccess");
                            FirmwareVersion = firmwareInfo;
                            IsDownloadBtnEnable = true;
                            IsShowGetDeviceVersionFailed = false;
                        }
                        else
                        {
                            IsShowGetDeviceVersionFailed = true;
                            IsDownloadBtnEnable = false;
                        }
                        IsShowGetDeviceVersion = false;
                    });

                    // The device ID and the fetched flag are stored at once, before the worker
                    // task finishes. FirmwareVersion changes only when the fetch returns a
                    // non-null result.
                    IsFirstRecordeFirmwareVersion = true;
                    LastGetedDeviceGuid = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
                }
            }

            DeviceMode deviceMode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
            // ModelName comes from GetCurDeviceModel(2) and the DFU watchdog tests it. DeviceName
            // uses argument 2 in DFU and Recovery mode and 3 otherwise.
            ModelName = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceModel(2);

            if (deviceMode == DeviceMode.DFU || deviceMode == DeviceMode.Recovery)
                DeviceName = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceModel(2);
            else
                DeviceName = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceModel(3);

            if (deviceMode == DeviceMode.DFU)
            {
                ConnectStateFrom = AppService.Component.Components.LanSer.GetString("iOSRepair_DeviceDFU");
            }
            else if (deviceMode == DeviceMode.Recovery)
            {
                ConnectStateFrom = AppService.Component.Components.LanSer.GetString("iOSRepair_DeviceRecovery");
            }
            else if (deviceMode == DeviceMode.Normal)
            {
                ConnectStateFrom = AppService.Component.Components.LanSer.GetString("iOSRepair_DeviceConnect");
            }
            // Called through Instance, so the device handlers attach to the shared object.
            Instance.BeginDeviceListening();
        }

        private RelayCommand _unLoadedUnListeningCommand;
        public RelayCommand UnLoadedUnListeningCommand
        {
            get
            {
                if (_unLoadedUnListeningCommand == null)
                {
                    _unLoadedUnListeningCommand = new RelayCommand(UnLoadedUnListening);
                }
                return _unLoadedUnListeningCommand;
            }
        }
        /// <summary>
        /// Removes both device handlers when the page unloads.
        /// </summary>
        private void UnLoadedUnListening(object para)
        {
            Instance.StopDeviceListening();
        }

        #endregion

        #region 下载固件
        private RelayCommand _refreshFirmwareCommand;
        public RelayCommand RefreshFirmwareCommand
        {
            get
            {
                if (_refreshFirmwareCommand == null)
                {
                    _refreshFirmwareCommand = new RelayCommand(RefreshFirmware);
                }
                return _refreshFirmwareCommand;
            }
        }

        /// <summary>
        /// Manual fetch again: with no device, the recovery guide opens. Otherwise the flags show
        /// the fetching state, and a worker task replaces FirmwareVersion only on success, keeping
        /// the previous value after a failure. LastGetedDeviceGuid is not touched.
        /// </summary>
        private void RefreshFirmware(object para)
        {
            DeviceMode mode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
            if (DeviceMode.UnKnow == mode)
            {
                MainViewModel.Instance.MainView = new LeadToRecoveryView() { DataContext = Instance };
                return;
            }

            var deviceProp = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj().Property;
            IsShowGetDeviceVersion = true;
            IsDownloadBtnEnable = false;
            IsShowGetDeviceVersionFailed = false;
            Task.Factory.StartNew(() =>
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwarePageSituation, "BeginGetFirmware");
                var firmwareInfo = firmwareService.GetFirmwareInfo(deviceProp.ProductType);
                if (firmwareInfo != null)
                {
                    FirmwareVersion = firmwareInfo;
                    IsDownloadBtnEnable = true;
                    IsShowGetDeviceVersionFailed = false;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwarePageSituation, "GetFirmwareSuccess");
                }
                else
                {
                    IsShowGetDeviceVersionFailed = true;
                    IsShowGetDeviceVersion = false;
                    IsDownloadBtnEnable = false;
                }

                IsShowGetDeviceVersion = false;
            });


        }


        private RelayCommand _downLoadFirmwareCommand;
        public RelayCommand DownLoadFirmwareCommand
        {
            get
            {
                if (_downLoadFirmwareCommand == null)
                {
                    _downLoadFirmwareCommand = new RelayCommand(DownLoadFirmware);
                }
                return _downLoadFirmwareCommand;
            }
        }
        /// <summary>
        /// Handles the download button. Checks run in order: feature licence, device count limit,
        /// existing download folder, then free disk space, which is checked only when the .ipsw is
        /// not already there. Each failed check returns after its dialog. When all pass, the
        /// download view opens and StartDownloadFirmware runs.
        /// </summary>
        private void DownLoadFirmware(object para)
        {
            //pro功能权限接入
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out string msg))
            {
                GAHelper.Click_Buy_Label1 = @"Upgrade";
                GAHelper.Click_Buy_Label2 = Instance.RepairMode == RepairMode.Advance ? "Upgrade_Repair_Advance" : "Upgrade_Repair_Standard";
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(),
                    null, 0, GACategory.AllPurchase, GAction.Show_Buy, new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "Label1", "Upgrade" },
                        { "Label2", Instance.RepairMode == RepairMode.Advance ? "Upgrade_Repair_Advance" : "Upgrade_Repair_Standard" }
                    });

                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairLimit, "");
                RegisterLimitDialog registerWindow = new RegisterLimitDialog() { LimitValue = @"DownloadFirmware", Owner = System.Windows.Application.Current.MainWindow };
                registerWindow.GetShowPageSource = ShowUpgradePageSource.Repair;
                registerWindow.GetShowUpgradeSource = ShowUpgradeSource.ClickRepair;
                registerWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                registerWindow.ShowDialog();
                return;
            }

            string deviceid = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
            // A network error during the limit check shows only a network message. Otherwise the
            // device limit dialog opens. Both cases stop the download.
            if (ComRegisterHelper.IsExceedDeviceLimit(new string[]{ deviceid }, out bool netError))
            {
                if (netError)
                {
                    OkMessageDialogCustom.ShowMessage(
                        AppService.Component.Components.LanSer.GetString("iCloud_NetWorkError"),
                        "",
                        AppService.Component.Components.LanSer.GetString("btn_ok"),
                        MessageBoxImage.Warning,
                        System.Windows.Application.Current.MainWindow);
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.OverlimitiDevice, "");
                    ComRegisterHelper.ShowDeviceLimitDialog();
                }
                return;
            }

            try
            {//设置文件路径时选择物理机不存在的地址
                // A folder that no longer exists ends the command without a message. An exception
                // from the check is swallowed and the flow carries on.
                if (Directory.Exists(FirmwareDownloadPath) == false)
                {
                    return;
                }
            }
            catch (Exception)
            {
            }

            if (MainViewModel.Instance.MainView is FirmwareDownLoadView == false)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.ClickDownload001, "");
            }

            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.BeginDownloadFirmware, "");
            string path_isw = System.IO.Path.Combine(FirmwareDownloadPath, System.IO.Path.GetFileNameWithoutExtension(FirmwareVersion.Url)) + ".ipsw";
            if (!File.Exists(path_isw))
            {
                // Size is parsed as a byte count and compared with the free space on the folder's
                // drive. The drive letter in the message is the first character of the path.
                long firmware_space = Convert.ToInt64(firmwareVersion.Size);
                if (DiskHelper.GetHardDiskFreeSpace(Path.GetPathRoot(FirmwareDownloadPath)) < firmware_space)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwarePageSituation, "CanSaveFirmware");
                    string size = FileSizeHelper.GetFileSize(firmware_space);
                    string drive = path_isw.Substring(0, 1);
                    OkMessageDialogCustom.ShowMessage(string.Format(AppService.Component.Components.LanSer.GetString("Text_SuppleMent_New_NoSpace"), drive, size),
                    "",
                    AppService.Component.Components.LanSer.GetString("btn_ok"),
                    MessageBoxImage.Warning,
                    System.Windows.Application.Current.MainWindow);
                    return;
                }
            }

            IsFirmwareFormLocal = false;
            DownloadState = DownloadStatus.Downloading;
            Instance.IsDownLoadFirmware = true;
            MainViewModel.Instance.MainView = new FirmwareDownLoadView() { DataContext = Instance };
            IsBackAndHomeEnable = false;
            StartDownloadFirmware();
        }

        private RelayCommand import_Firmware_Command;
        public RelayCommand Import_Firmware_Command
        {
            get
            {
                if (import_Firmware_Command == null)
                {
                    import_Firmware_Command = new RelayCommand(SelectFirmware);
                }
                return import_Firmware_Command;
            }
        }

        /// <summary>
        /// Imports a local .ipsw instead of downloading, and needs firmware info to be available
        /// first. The file dialog starts in the remembered folder, or else in the user's Downloads
        /// folder, with Documents used if that lookup fails. On OK it records the path, marks the
        /// firmware as local and completed, and shows the download view in its completed state.
        /// </summary>
        private void SelectFirmware(object para)
        {
            if (IsDownloadBtnEnable == false)
            {
                return;
            }
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwarePageSituation, "ClickSelect");
            try
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Title = "";
                dialog.Filter = "（*.ipsw）|*.ipsw";
                string directory = ConfigHelper.GetKeyValue("initDirectory");
                if (!string.IsNullOrEmpty(directory))
                {
                    dialog.InitialDirectory = directory;
                }
                else
                {
                    string path = string.Empty;
                    try
                    {
                        //推荐使用Microsoft.WindowsAPICodePack获取系统路径
                        path = Microsoft.WindowsAPICodePack.Shell.KnownFolders.Downloads.Path;
                    }
                    catch (Exception)
                    {
                        //错误后可以捕获异常，使用的时候记得安装一个nuget包 Microsoft.WindowsAPICodePack.Shell
                        //如果考虑可移植可能需要捕获异常使用别的方式获取下载文件夹路径
                        path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);//获取我的文档路径
                    }

                    dialog.InitialDirectory = path;
                    ConfigHelper.AddKey("initDirectory", path);
                }
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    logger.Info(dialog.FileName ?? "");
                    // The chosen file's full path is saved under initDirectory and becomes
                    // InitialDirectory the next time.
                    ConfigHelper.AddKey("initDirectory", dialog.FileName);
                    IsFirmwareFormLocal = true;
                    ImportLocalFirmwareFileName = dialog.FileName;

                    // fix mantis 30291
                    Instance.IsDownLoadFirmware = false;
                    DownloadState = DownloadStatus.Completed;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.FirmwarePageSituation, "ImportFirmwareSuccess");

                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.ConnectDevice, string.Format("{0}&{1}", RepairMode, AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj().DeviceType));

                    MainViewModel.Instance.MainView = new FirmwareDownLoadView() { DataContext = Instance };
                }
            }
            catch (Exception)
            {
            }
        }
        private RelayCommand webDownload_Firmware_Command;
        public RelayCommand WebDownload_Firmware_Command
        {
            get
            {
                if (webDownload_Firmware_Command == null)
                {
                    webDownload_Firmware_Command = new RelayCommand(DownloadFirmWareByWebbrowser);
                }
                return webDownload_Firmware_Command;
            }
        }

        /// <summary>
        /// Opens the firmware URL with the shell's default handler. Failures, including a null
        /// FirmwareVersion, are swallowed.
        /// </summary>
        private void DownloadFirmWareByWebbrowser(object para)
        {
            try
            {
                Process.Start(FirmwareVersion.Url);
            }
            catch (Exception)
            {
            }
        }

        private RelayCommand _backCommand;
        public RelayCommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                {
                    _backCommand = new RelayCommand(Back);
                }
                return _backCommand;
            }
        }
        /// <summary>
        /// Keys come from the views. "firmverify" returns to the stored main view. The other four
        /// keys return to the firmware check view when a DFU, Recovery or Normal device is present,
        /// and to the main view otherwise. Unknown keys change nothing, but the back analytics
        /// still run. A non-string parameter throws at the cast.
        /// </summary>
        private void Back(object para)
        {
            string obj = (string)para;
            DeviceMode _deviceMode = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
            switch (obj)
            {
                case "firmverify":
                    MainViewModel.Instance.MainView = CommonVar.MainView;
                    break;
                case "dfu":
                case "recovery":
                case "repair":
                case "firmdownload":
                    if (_deviceMode == DeviceMode.DFU || _deviceMode == DeviceMode.Recovery || _deviceMode == DeviceMode.Normal)
                    {
                        MainViewModel.Instance.MainView = new FirmwareVerifyView() { DataContext = Instance };
                    }
                    else
                    {
                        MainViewModel.Instance.MainView = CommonVar.MainView;
                    }
                    break;
                default:
                    break;
            }

            if (GALabel.GetInstance().IsEnterModePage)
            {
                if (GALabel.GetInstance().SendGANoSameUser(3))
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverConnectSuccess, GAction.BeforeEnterRepairNoConnect, "EnterModePage_ClickBack");
            }
        }

        private RelayCommand _stopDownloadCommand;
        public RelayCommand StopDownloadCommand
        {
            get
            {
                if (_stopDownloadCommand == null)
                {
                    _stopDownloadCommand = new RelayCommand(StopDownloadFirmware);
                }
                return _stopDownloadCommand;
            }
        }
        /// <summary>
        /// Asks for confirmation, then marks the download Failed, turns navigation on and reports
        /// "&lt;percent&gt;%&lt;seconds&gt;". TimeSpan.Seconds is the seconds component, so 2
        /// minutes 5 seconds gives 5. The manager is stopped only if it is still downloading.
        /// </summary>
        private void StopDownloadFirmware(object para)
        {
            if (YesNoMessageDialogCustom.ShowMessage(
                        AppService.Component.Components.LanSer.GetString("Public_Running_CloseTips"),
                        "",
                        AppService.Component.Components.LanSer.GetString("btn_yes"),
                        AppService.Component.Components.LanSer.GetString("btn_no"),
                        MessageBoxImage.Question,
                        System.Windows.Application.Current.MainWindow) != TS.UI.Controls.MessageBoxResult.Yes)
            {
                return;
            }
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.DownloadFirmwareSituation, "StopDownloadFirmware");
            downEnd = DateTime.Now;
            Instance.DownloadState = DownloadStatus.Failed;
            Instance.IsDownLoadFirmware = false;
            Instance.IsBackAndHomeEnable = true;
            int intsec = Convert.ToInt32((downEnd - downStart).Seconds);
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, "DownStop_Time", string.Format("{0}%{1}", DownloadfirmwareProgressValue, intsec));
            if (_downloadMgr != null && _downloadMgr.IsDownloading)
            {
                _downloadMgr.StopDownload();
            }
        }
        #endregion

        /// <summary>
        /// Acts like the Back command with the "repair" key.
        /// </summary>
        public void DoneBtnClick()
        {
            string page = "repair";
            Back(page);
        }

        private RelayCommand _repairCommand;
        public RelayCommand RepairCommand
        {
            get
            {
                if (_repairCommand == null)
                {
                    _repairCommand = new RelayCommand(RepairCellPhone);
                }
                return _repairCommand;
            }
        }

        /// <summary>
        /// Handles the start-repair button. Checks run in order, and each failure returns: feature
        /// licence, device limit, backup prompt in Advance mode, device connected, disk space for
        /// extraction, same device as the fetched firmware, and, for Normal-mode devices, trust and
        /// unlock. BeginVerify starts only after all of them pass.
        /// </summary>
        private void RepairCellPhone(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.ClickStartRepair001, "");

            //pro功能权限接入
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out string msg))
            {
                GAHelper.Click_Buy_Label1 = @"Upgrade";
                GAHelper.Click_Buy_Label2 = Instance.RepairMode == RepairMode.Advance ? "Upgrade_Repair_Advance" : "Upgrade_Repair_Standard";
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(),
                    null, 0, GACategory.AllPurchase, GAction.Show_Buy, new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "Label1", "Upgrade" },
                        { "Label2", Instance.RepairMode == RepairMode.Advance ? "Upgrade_Repair_Advance" : "Upgrade_Repair_Standard" }
                    });

                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairLimit, "");
                RegisterLimitDialog registerWindow = new RegisterLimitDialog() { LimitValue = @"DownloadFirmware", Owner = System.Windows.Application.Current.MainWindow };
                registerWindow.GetShowUpgradeSource = ShowUpgradeSource.ClickRepair;
                registerWindow.GetShowPageSource = ShowUpgradePageSource.Repair;
                registerWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                registerWindow.ShowDialog();
                return;
            }

            string deviceid = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
            if (ComRegisterHelper.IsExceedDeviceLimit(new string[] { deviceid }, out bool networkEx))
            {
                if (networkEx)
                {
                    OkMessageDialogCustom.ShowMessage(
                        AppService.Component.Components.LanSer.GetString("iCloud_NetWorkError"),
                        "",
                        AppService.Component.Components.LanSer.GetString("btn_ok"),
                        MessageBoxImage.Warning,
                        System.Windows.Application.Current.MainWindow);
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.OverlimitiDevice, "");
                    ComRegisterHelper.ShowDeviceLimitDialog();
                }
                return;
            }

            if (Instance.RepairMode == RepairMode.Advance)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.BeforeVertifyFirmware, "BackupTip");
                WindowDialogResult res = ShowWindowHelper.ShowDialogWin(
                            new BackupTip(
                                AppService.Component.Components.LanSer.GetString("iOSRepair_SkipBackup"),
                                "dt_NaviToicarePhoneMainPage")
                            {
                                DataContext = MainViewModel.Instance
                            },
                            "",
                            true,
                            null,
                            new Tuple<string, bool>(AppService.Component.Components.LanSer.GetString("iOSRepair_SkipBackup"), true),
                            System.Windows.Application.Current.MainWindow);
                // Only True, continuing without a backup, goes ahead. Cancel and every other
                // result end the repair request.
                switch (res)
                {
                    case WindowDialogResult.True:
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.BeforeVertifyFirmware, "NoBackup");
                        break;
                    case WindowDialogResult.Cancel:
                        return;
                    default:
                        return;
                }
            }

            // Imported firmware is used from its own path. Otherwise the path is built the same
            // way StartDownloadFirmware builds it.
            string firmwarePath = string.Empty;
            if (IsFirmwareFormLocal == true)
            {
                firmwarePath = ImportLocalFirmwareFileName;
            }
            else
            {
                firmwarePath = Path.Combine(FirmwareDownloadPath, Path.GetFileNameWithoutExtension(FirmwareVersion.Url)) + ".ipsw";
            }

            if (AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode() == DeviceMode.UnKnow)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.BeforeVertifyFirmware, "ConnectDeviceTip");

                Disconnect.ShowDialogBox(System.Windows.Application.Current.MainWindow, LastGetedDeviceGuid);
                return;
            }

            // Free space on the download drive must exceed the firmware size times a factor: 1.5
            // normally, and 2.5 when the path starts with C in any case. For a size of 6, the
            // limits are 9 and 15. An empty path keeps 1.5, and the factor always comes from
            // FirmwareDownloadPath, even for imported files.
            double drivedSpace = 1.5;
            if (!string.IsNullOrEmpty(FirmwareDownloadPath))
            {
                string drive = FirmwareDownloadPath.Substring(0, 1);
                logger.Info("drive = " + drive);
                if (drive.ToUpper().Equals("C"))
                {
                    drivedSpace = 2.5;
                }
            }

            if (DiskHelper.GetHardDiskFreeSpace(Path.GetPathRoot(FirmwareDownloadPath)) <= FileSizeHelper.GetSortSize(firmwarePath) * drivedSpace)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.BeforeVertifyFirmware, "UnpackNoEnoughPCSpace");
                OkMessageDialogCustom.ShowMessage(
                    string.Format(AppService.Component.Components.LanSer.GetString("iOSRepair_ReleaseSpace"), FileSizeHelper.GetFileSize((long)(FileSizeHelper.GetSortSize(firmwarePath) * drivedSpace))),
                    "",
                    AppService.Component.Components.LanSer.GetString("btn_ok"),
                    MessageBoxImage.Warning,
                    System.Windows.Application.Current.MainWindow);
                return;
            }

            string idTemp = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceId();
            // A device changed after the firmware fetch is refused. The message names the
            // connected device with its model and the earlier DeviceName, then the view returns to
            // the firmware check (the main view without a device).
            if (LastGetedDeviceGuid.Equals(idTemp) == false)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.BeforeVertifyFirmware, "NoMatchFirmware");
                var getDevice = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj().Property;
                string currentVersion = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceModel(2);
                OkMessageDialogCustom.ShowMessage(string.Format(AppService.Component.Components.LanSer.GetString("iOSRepair_NoSame_Device"), getDevice.DeviceName + "(" + currentVersion + ")", Instance.DeviceName),
                    "",
                    AppService.Component.Components.LanSer.GetString("btn_ok"),
                    MessageBoxImage.Warning,
                    System.Windows.Application.Current.MainWindow);

                if (AppService.Core.Singleton<DeviceManager>.GetInstance().HasDevice())
                {
                    MainViewModel.Instance.MainView = new FirmwareVerifyView() { DataContext = Instance };
                }
                else
                {
                    MainViewModel.Instance.MainView = CommonVar.MainView;
                }
                return;
            }

            if (AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceMode() == DeviceMode.Normal)
            {
                IDeviceContext deviceContext = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj();
                var currentVersion = deviceContext?.Property?.ProductVersion;
                // Trust checks apply to Normal devices whose version is missing or above 14.4.9.
                // System.Version compares parts in order and an omitted part counts as lower, so
                // "15.0" qualifies and "14.4" falls below 14.4.9. A version string that is not
                // numeric throws here.
                if (string.IsNullOrWhiteSpace(currentVersion) || new System.Version(currentVersion) > new System.Version(14, 4, 9))
                {
                    bool recordReady = AppService.Core.Singleton<DeviceManager>.GetInstance().IsDeviceRestartUnlock();
                    if (deviceContext.IsTrust == false && recordReady == false)
                    {
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.SystemRepair)
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectRepair, GAction.Connecting, "DeviceNeedTrustAndUnlock");
                    }
                    else if (deviceContext.IsTrust == false && recordReady == true)
                    {
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.SystemRepair)
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectRepair, GAction.Connecting, "Untrusted");
                    }
                    else if (deviceContext.IsTrust == true && recordReady == false)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectRepair, GAction.Connecting, "NotUnlocked");
                    }
                    // A device that is untrusted or not yet unlocked goes to the trust guide with
                    // a back button. Analytics label the three combinations before this step.
                    if (deviceContext.IsTrust == false || recordReady == false)
                    {
                        BelieveInVM.Instance.IsShowBackBtn = true;
                        MainViewModel.Instance.MainView = new BelieveInGuide()
                        {
                            DataContext = BelieveInVM.Instance,
                        };
                        return;
                    }
                }

            }
            BeginVerify(firmwarePath);
        }

        /// <summary>
        /// Starts the verify, extract and repair chain for a firmware path. It shows RepairView and
        /// sets the verifying state and tip. It starts the simulated timer if none is running and
        /// ends any irestore process. Then, on a worker task, it checks the hash and posts
        /// extraction to the UI thread. An exception in that work resets the timer and flags and
        /// marks the repair Failed.
        /// </summary>
        public void BeginVerify(string firmwarePath)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectRepair, GAction.ConnectionSucc, "Null");
            //二三期功能添加，系统修复检查固件界面“修复阶段”
            MainViewModel.Instance.MainView = new RepairView() { DataContext = Instance };

            var deviceContext = AppService.Core.Singleton<DeviceManager>.GetInstance().GetCurDeviceObj();
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.StartRepairDevice, string.Format("{0}&{1}", RepairMode, deviceContext.DeviceType));
            if (RepairMode == RepairMode.Advance)
            {
                RepairModeStr = AppService.Component.Components.LanSer.GetString("iOSRepair_Repairing_Deep");
            }
            else
            {
                RepairModeStr = AppService.Component.Components.LanSer.GetString("iOSRepair_Repairing_Standard");
            }
            IsBackAndHomeEnable = false;
            RepairState = RepairSystemStatus.Repairing;
            IsVerifyFirmware = true;
            repairSysStep = RepairSystemStep.STEP_VERIFY;
            VerifyRepairTip = AppService.Component.Components.LanSer.GetString("iOSRepair_VerifyingAndUnZip");
            RepairProgressValue = 0;
            if (VerifyFirmwareTimer == null)
            {
                VerifyFirmwareTimer = new System.Timers.Timer(1000);
                VerifyFirmwareTimer.Enabled = true;
                VerifyFirmwareTimer.Elapsed += new System.Timers.ElapsedEventHandler(VerifyFirmwareProcess_Elapsed);
                VerifyFirmwareTimer.Start();
                VerifyFirmwareTimer.AutoReset = true;
            }
            MultProcessUtil.KillProcess("irestore");//修复系统新版本启动时需要杀死irestore
                                                    // 开启任务
            Task.Factory.StartNew(() =>
            {
                try
                {
                    
                    if (!VerifyFirmware(firmwarePath))
                        return;

                    // Extraction is queued with BeginInvoke, so the 7-Zip extractor is created and
                    // started on the UI thread while this worker task ends.
                    Execute.UIThreadBeginInvoke(() =>
                    {
                        ExtractorFirmware(firmwarePath);
                    });
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    Execute.OnUIThread(() =>
                    {
                        if (VerifyFirmwareTimer != null)
                        {
                            VerifyFirmwareTimer.Stop();
                            VerifyFirmwareTimer.Dispose();
                            VerifyFirmwareTimer = null;
                        }
                        IsVerifyFirmware = false;
                        IsBackAndHomeEnable = true;
                        RepairState = RepairSystemStatus.Failed;
                    });
                }
            });

        }


        private RelayCommand _toCuServiceCommand;
        public RelayCommand ToCuServiceCommand
        {
            get
            {
                if (_toCuServiceCommand == null)
                {
                    _toCuServiceCommand = new RelayCommand(ToCuService);
                }
                return _toCuServiceCommand;
            }
        }

        private void ToCuService(object para)
        {
            _agentImp.JumpLink(TSCommon.ProductLinkType.Repairtool, string.Empty);
        }

        private RelayCommand _feedBackCommand;
        public RelayCommand FeedBackCommand
        {
            get
            {
                if (_feedBackCommand == null)
                {
                    _feedBackCommand = new RelayCommand(FeedBack);
                }
                return _feedBackCommand;
            }
        }

        private void FeedBack(object para)
        {
            MenuCommands.MenuFeedbackCommand.Execute(null);
        }
        private RelayCommand view_Instructions_Command;
        public RelayCommand View_Instructions_Command
        {
            get
            {
                if (view_Instructions_Command == null)
                {
                    view_Instructions_Command = new RelayCommand(ReadGuide);
                }


                return view_Instructions_Command;
            }
        }

        private void ReadGuide(object para)
        {
            _agentImp.JumpLink(TSCommon.ProductLinkType.RecoveryQuestion, "FixFailed");
        }


        private RelayCommand _normalrepairFailedRetryCommand;
        public RelayCommand NormalRepairFailedRetryCommand
        {
            get
            {
                if (_normalrepairFailedRetryCommand == null)
                {
                    _normalrepairFailedRetryCommand = new RelayCommand(NormalRepairFailedRetry);
                }
                return _normalrepairFailedRetryCommand;
            }
        }

        /// <summary>
        /// The standard retry returns to the repair home page, and both deep-repair commands open
        /// the deep repair page, each after its own analytics event.
        /// </summary>
        private void NormalRepairFailedRetry(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.StaTryAgain, "");
            MainViewModel.Instance.MainView = new SystemRepairMain() { DataContext = Instance };
        }


        private RelayCommand _repairFailedToDeepCommand;
        public RelayCommand RepairFailedToDeepCommand
        {
            get
            {
                if (_repairFailedToDeepCommand == null)
                {
                    _repairFailedToDeepCommand = new RelayCommand(RepairFailedToDeep);
                }
                return _repairFailedToDeepCommand;
            }
        }
        private void RepairFailedToDeep(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.StaToPro, "");
            MainViewModel.Instance.MainView = new DeepRepairView() { DataContext = Instance };
        }


        private RelayCommand _deeprepairFailedRetryCommand;
        public RelayCommand DeeprepairFailedRetryCommand
        {
            get
            {
                if (_deeprepairFailedRetryCommand == null)
                {
                    _deeprepairFailedRetryCommand = new RelayCommand(DeeprepairFailedRetry);
                }
                return _deeprepairFailedRetryCommand;
            }
        }
        private void DeeprepairFailedRetry(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.AdvTryAgain, "");
            MainViewModel.Instance.MainView = new DeepRepairView() { DataContext = Instance };
        }

        #region 检查固件页面下监控设备dfu或recovery模式
        /// <summary>
        /// Removes and then adds each handler, so repeated page loads keep one subscription.
        /// StopDeviceListening removes them.
        /// </summary>
        private void BeginDeviceListening()
        {
            AppService.Core.Singleton<DeviceManager>.GetInstance().eventDeviceConnect -= DeviceConnectEvent;
            AppService.Core.Singleton<DeviceManager>.GetInstance().eventDeviceConnect += DeviceConnectEvent;

            AppService.Core.Singleton<DeviceManager>.GetInstance().eventDeviceDisconnect -= DeviceDisconnectEvent;
            AppService.Core.Singleton<DeviceManager>.GetInstance().eventDeviceDisconnect += DeviceDisconnectEvent;

        }

        /// <summary>
        /// Acts only on the device whose firmware was fetched. A null context or ID throws inside
        /// the try and is ignored. The dialog work is queued on a worker task, which posts back to
        /// the UI thread.
        /// </summary>
        private void DeviceDisconnectEvent(IDeviceContext obj)
        {
            try
            {
                if (obj.DeviceID.Equals(LastGetedDeviceGuid) == false)
                {
                    return;
                }
            }
            catch
            {
                return;
            }
            Task.Factory.StartNew(DialogShow);
        }

        /// <summary>
        /// 检测到连接设备
        /// </summary>
        /// <param name="obj"></param>
        private void DeviceConnectEvent(IDeviceContext obj)
        {
            // 修改，检测到设备连接时，spin会消失
            Execute.OnUIThread(() =>
            {
                // Any connection first closes the disconnect warning if it is open. On the repair
                // home page nothing else happens. On either lead-to-mode guide, the firmware check
                // view opens and the connection text is set.
                if (_warnningMessageDlg != null)
                {
                    _warnningMessageDlg.Close();
                    _warnningMessageDlg = null;
                }

                if (MainViewModel.Instance.MainView is SystemRepairMain)
                {
                    return;
                }

                if (MainViewModel.Instance.MainView is LeadToDFUModeView)
                {
                    if (GALabel.GetInstance().IsEnterModePage)
                    {
                        if (GALabel.GetInstance().SendGANoSameUser(4))
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverConnectSuccess, GAction.BeforeEnterRepairNoConnect, "EnterModePage_EnterCheckFirmwarePage");
                    }
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.CheckFirmwarePage, "");
                    MainViewModel.Instance.MainView = new FirmwareVerifyView() { DataContext = Instance };
                    ConnectStateFrom = AppService.Component.Components.LanSer.GetString("iOSRepair_DeviceDFU");
                }
                else if (MainViewModel.Instance.MainView is LeadToRecoveryView)
                {
                    if (GALabel.GetInstance().IsEnterModePage)
                    {
                        if (GALabel.GetInstance().SendGANoSameUser(4))
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverConnectSuccess, GAction.BeforeEnterRepairNoConnect, "EnterModePage_EnterCheckFirmwarePage");
                    }
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.CheckFirmwarePage, "");
                    MainViewModel.Instance.MainView = new FirmwareVerifyView() { DataContext = Instance };
                    ConnectStateFrom = AppService.Component.Components.LanSer.GetString("iOSRepair_DeviceDFU");

                }
            });
        }

        /// <summary>
        /// Warning that DialogShow opens through a ref argument. DeviceConnectEvent closes it and
        /// clears the field.
        /// </summary>
        private OkMessageDialogCustom _warnningMessageDlg;

        /// <summary>
        /// 停止监听设备连接
        /// </summary>
        private void StopDeviceListening()
        {
            AppService.Core.Singleton<DeviceManager>.GetInstance().eventDeviceConnect -= DeviceConnectEvent;
            AppService.Core.Singleton<DeviceManager>.GetInstance().eventDeviceDisconnect -= DeviceDisconnectEvent;
        }

        /// <summary>
        /// 设备执行下载中得断开连接
        /// </summary>
        private void DialogShow()
        {
            // Posted to the UI thread. On the download page, a warning naming the device stays
            // open until the user closes it or a device reconnects. On the firmware check page,
            // the view returns to the main view, with an analytics event when the state is
            // Repairing. Other pages are left alone.
            Execute.UIThreadBeginInvoke(() =>
            {
                if (MainViewModel.Instance.MainView is FirmwareDownLoadView)
                {
                    OkMessageDialogCustom.ShowMessage(
                    string.Format(AppService.Component.Components.LanSer.GetString("iOSRepair_DeviceDisConnect"), DeviceName),
                    "",
                    AppService.Component.Components.LanSer.GetString("btn_ok"),
                    MessageBoxImage.Warning,
                    ref _warnningMessageDlg,
                    System.Windows.Application.Current.MainWindow);
                }
                else if (MainViewModel.Instance.MainView is FirmwareVerifyView)
                {
                    if (RepairState == RepairSystemStatus.Repairing)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairSituation, "RepairDisConnectDevice");
                    }
                    MainViewModel.Instance.MainView = CommonVar.MainView;
                }
            });
        }

        /// <summary>
        /// Set true by repair progress events and read by the DFU no-flash checks.
        /// </summary>
        bool _isStartFlash = false;
        /// <summary>
        /// Blocking form of the DFU no-flash check. It sleeps one second per step until _num
        /// reaches 20, then shows the stuck tip if flashing has not begun. It holds the calling
        /// thread for up to about 20 seconds.
        /// </summary>
        private void DFUFitTimer()
        {
            do
            {
                System.Threading.Thread.Sleep(1000);
                _num++;
            } while (_num < 20);
            if(_isStartFlash == false)
            {
                DisplayDFUStuckTip = true;
            }
        }
        #endregion
    }
}
