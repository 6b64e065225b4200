/*
 * Runs the main window. It tracks the sign-in and registration flags, switches the page shown in
 * Content between top-level modules and their sub-pages, and decides how a close request behaves
 * during each kind of running work it checks. Pages are built on first use and cached by token,
 * while Levels and _records together remember the sub-page each module last showed and choose the
 * slide direction. It also receives the iTunesService download and install callbacks, then starts
 * device listening and reacts to connect, disconnect and recovery-exit events by updating
 * DeviceState or showing dialogs. Most collaborating view models, and this one, are reached
 * through a static Instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using AppService;
using AppService.Component;
using static AppService.Component.Components;

using AppService.Core;
using AppService.VVM;

using CommonRegister.Helpers;
using CommonRegister.Models.HttpJsons;

using ICloudRecovery.Module.Helper;

using iTunesRepairCommon.Helpers;

using Newtonsoft.Json;

using TS.Common.iOSUtil;
using TS.ControlLibV2.Commands;
using TS.ControlLibV2.Enums;
using TS.Foundation;
using TS.Foundation.Data.Backup;
using TS.Foundation.Data.Device;

using TS.Service;
using TS.Service.Device;
using TS.Service.Device.Message;
using TS.Service.iTunes;


using TS.UI.Controls;

using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Themes.Controls;
using UltData.ViewModels.Activity;
using UltData.ViewModels.FormatConvert;
using UltData.ViewModels.Manager.IMBackRestore;
using UltData.ViewModels.RecoverFromDevice;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.ViewModels.RecoverFromiTunes;
using UltData.Views;
using UltData.Views.Activity;
using UltData.Views.FormatConvert;
using UltData.Views.Manager;
using UltData.Views.RecoverFromiCloud;
using UltData.Views.RecoverFromiTunes;
using UltData.Views.UserControls;

using TS.MvvmLight.Command;
using ResultType = TS.UI.Controls.MessageBoxResult;


namespace UltData.ViewModels
{
    /// <summary>
    /// Exported for composition, while the code in this class reaches the shared object through the
    /// static Instance property.
    /// </summary>
    [Export]
    public class MainViewModel : ViewModelBase, IiTunesInstallProcessor, IViewModel
    {
        #region MainViewModel Define
        /// <summary>
        /// Stays null until StartListening fetches it from _appContext; CheckDeviceState and
        /// ExitRecoveryModeComplete_EventHandler read it.
        /// </summary>
        private IDeviceService _DeviceService;
        /// <summary>
        /// Built with this object as its processor, so the service reports download and install
        /// progress through the IiTunesInstallProcessor methods below. iTunesEnvInitializer
        /// rebuilds it if it is null.
        /// </summary>
        private IiTunesService _iTunesService;

        /// <summary>
        /// Created in the signalled state by each call to OnDownloadStart, replacing any earlier
        /// instance.
        /// </summary>
        private AutoResetEvent _iTunesDownloadEvent;

        private bool _iTunesEnvFitDoned;
        /// <summary>
        /// Set to false by OnDownloadFailed and by OnInstallFailed for any code except 3010;
        /// OnInstallStart sets it back to true.
        /// </summary>
        public bool _iTunesInstallSucceed = true;
        /// <summary>
        /// Set by OnDownloadStart and cleared by OnInstallEnd. While it is true, CloseApplication
        /// asks for confirmation before shutting down.
        /// </summary>
        public bool iTunesIsOperated = false; // iTunes is process

        public string iTunesDllVersion = string.Empty;

        /// <summary>
        /// Device ids whose device reports were already sent. DeviceConnectEvent adds each id once
        /// with the value 1, so reconnecting the same device sends nothing again.
        /// </summary>
        private Dictionary<string, int> dicGA = new Dictionary<string, int>();

        /// <summary>
        /// The OK dialog that the disconnect handler has open. It is passed by ref to ShowMessage
        /// so CloseMsgDialog can close it if another event arrives first, and it is cleared once
        /// ShowMessage returns.
        /// </summary>
        private OkMessageDialogCustom _okMsgDialog = null;

        private YesNoMessageDialogCustom _yesnoMsgDialog = null;

        /// <summary>
        /// Resolved from IoC in the constructor. It supplies the environment-fit manager, the tool
        /// initializer and the device service.
        /// </summary>
        private ApplicationContext _appContext;

        /// <summary>
        /// Raw byte count from the most recent OnDownloadProgess call, kept before any conversion
        /// to megabytes.
        /// </summary>
        private double currentSize;

        /// <summary>
        /// Countdown timer whose tick handler restarts the program when the remaining time reaches
        /// zero, then drops its reference.
        /// </summary>
        private System.Timers.Timer _remainResStartTimer;

        public override void OnActivate()
        {
            base.OnActivate();
        }

        #region iOSSystemModule View

        /// <summary>
        /// Shared instance, created lazily by the Instance getter.
        /// </summary>
        private static MainViewModel _instance;

        private static readonly object _lockObj = new object();

        /// <summary>
        /// 获取MainViewModel实例的唯一接口（核心服务）
        /// </summary>
        public static MainViewModel Instance
        {
            get
            {
                // The outer check avoids taking the lock once the instance exists. The inner check
                // stops two threads that both saw null from each creating an object.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new MainViewModel();
                        }
                    }
                }

                return _instance;
            }
        }


        /// <summary>
        /// 是否已注册
        /// </summary>
        private NotifyData<bool> isRegister;
        /// <summary>
        /// 是否已注册
        /// </summary>
        public NotifyData<bool> IsRegister
        {
            get
            {
                return isRegister;
            }
            set
            {
                // Replaces the NotifyData object itself without raising a property change.
                // Bindings see new values only through the Value of the object they already hold.
                isRegister = value;
            }
        }

        /// <summary>
        /// 是否没注册
        /// </summary>
        private NotifyData<bool> nonRegister;
        /// <summary>
        /// 是否没注册
        /// </summary>
        public NotifyData<bool> NonRegister
        {
            get
            {
                return nonRegister;
            }
            set
            {
                nonRegister = value;
            }
        }
        /// <summary>
        /// 是否已登录
        /// </summary>
        private NotifyData<bool> isLoginIn;
        /// <summary>
        /// 是否已登录
        /// </summary>
        public NotifyData<bool> IsLoginIn
        {
            get
            {
                return isLoginIn;
            }
            set
            {
                isLoginIn = value;
            }
        }

        /// <summary>
        /// 是否未登录
        /// </summary>
        private NotifyData<bool> isLoginOut;
        /// <summary>
        /// 是否未登录
        /// </summary>
        public NotifyData<bool> IsLoginOut
        {
            get
            {
                return isLoginOut;
            }
            set
            {
                isLoginOut = value;
            }
        }

        private String regMenuText;
        /// <summary>
        /// 菜单文案（注册还是登录）
        /// </summary>
        public String RegMenuText
        {
            get
            {
                return regMenuText;
            }
            set
            {
                regMenuText = value;
                // Unlike the NotifyData flags above, this string raises a change so the menu text
                // updates when the constructor or other code assigns it.
                RaisePropertyChanged("RegMenuText");
            }
        }

        #endregion


        #region iOS Repair SubProduct
        #region View
        /// <summary>
        /// The constructor sets this to Fixing when SubProductHelper reports a sub-product, and to
        /// NotStart otherwise.
        /// </summary>
        private SubProductStage subProductView;

        public SubProductStage SubProductView
        {
            get
            {
                return subProductView;
            }

            set
            {
                subProductView = value;
                RaisePropertyChanged("SubProductView");
            }
        }

        private double _subProductProgress;



        public double SubProductProgress
        {
            get
            {
                return _subProductProgress;
            }

            set
            {
                _subProductProgress = value;
                RaisePropertyChanged("SubProductProgress");
            }
        }

        private string _subProductErrorMsg = string.Empty;
        public string SubProductErrorMsg
        {
            get
            {
                return _subProductErrorMsg;
            }

            set
            {
                _subProductErrorMsg = value;
                RaisePropertyChanged("SubProductErrorMsg");
            }
        }

        private string _subProductErrorMsgId = string.Empty;
        public string SubProductErrorMsgId
        {
            get
            {
                return _subProductErrorMsgId;
            }

            set
            {
                _subProductErrorMsgId = value;
                // Stores the resource id and immediately resolves its localized text into
                // SubProductErrorMsg on the shared instance. LanSer_LanguageChangedEvent later
                // re-resolves the text from the same id.
                Instance.SubProductErrorMsg = LanSer.GetString(_subProductErrorMsgId);
            }
        }

        bool _ac3PollTriggered = false;
        /// <summary>
        /// Plain flag that raises no change notification.
        /// </summary>
        public bool Ac3PollTriggered
        {
            get
            {
                return _ac3PollTriggered;
            }

            set
            {
                _ac3PollTriggered = value;
            }
        }

        public bool SubProductForFddig
        {
            get
            {
                // Read from the site configuration on every access and never cached.
                return SiteConfigHelper.Is4DDiGSubProduct();
            }
        }
        #endregion
        #endregion

        private Visibility isTitleVisibilty;
        /// <summary>
        /// 是否显示标题
        /// </summary>
        public Visibility IsTitleVisibilty
        {
            get
            {
                return isTitleVisibilty;
            }
            set
            {
                isTitleVisibilty = value;
                RaisePropertyChanged("IsTitleVisibilty");
            }
        }

        private Visibility isShowDrayImage = Visibility.Collapsed;
        /// <summary>
        /// 是否显示拖动边框
        /// </summary>
        public Visibility IsShowDrayImage
        {
            get
            {
                return isShowDrayImage;
            }
            set
            {
                isShowDrayImage = value;
                RaisePropertyChanged("IsShowDrayImage");
            }
        }

        #region PC升级
        /// <summary>
        /// Goods list for the multi-PC upgrade; only stored here.
        /// </summary>
        public List<TS.Common.Helper.GoodsInfo> PCGoodsInfos { get; set; }
        private Visibility _showPCUpgrade = Visibility.Collapsed;
        /// <summary>
        /// 是否显示PC升级图标
        /// </summary>
        public Visibility ShowPCUpgrade
        {
            get
            {
                return _showPCUpgrade;
            }
            set
            {
                // Raises a change only when the value actually differs, so repeating the same
                // visibility notifies no one.
                if (_showPCUpgrade != value)
                {
                    _showPCUpgrade = value;
                    RaisePropertyChanged("ShowPCUpgrade");
                }
            }
        }

        private Visibility _showPCUpgradeIcon = Visibility.Collapsed;
        /// <summary>
        /// 是否显示PC升级图标
        /// </summary>
        public Visibility ShowPCUpgradeIcon
        {
            get
            {
                return _showPCUpgradeIcon;
            }
            set
            {
                if (_showPCUpgradeIcon != value)
                {
                    _showPCUpgradeIcon = value;
                    RaisePropertyChanged("ShowPCUpgradeIcon");
                }
            }
        }

        /// <summary>
        /// 让右则的PC icon保存不动。
        /// </summary>
        private bool _isOcclusion;

        /// <summary>
        /// Set to true only while OnShowPCUpgrade runs; its finally block sets it back to false.
        /// </summary>
        public bool IsOcclusion
        {
            get { return _isOcclusion; }
            set
            {
                _isOcclusion = value;
                RaisePropertyChanged("IsOcclusion");

            }
        }

        public RelayCommand ExecuteShowPCUpgrade
        {
            get
            {
                // Each read builds a new command around OnShowPCUpgrade.
                return new RelayCommand(OnShowPCUpgrade);
            }
        }

        public RelayCommand ExecuteShowPCUpgradeIcon
        {
            get
            {
                return new RelayCommand(OnShowPCUpgradeIcon);
            }
        }

        /// <summary>
        /// 显示PC升级页面
        /// </summary>
        /// <param name="obj"></param>
        public void OnShowPCUpgrade(object obj)
        {
            // Raised before any other step, so the finally block below clears it even if a report
            // or the dialog throws.
            IsOcclusion = true;
            try
            {
                // A null argument sends the page-entry action. Any non-null argument, such as a
                // button's command parameter, sends the click action.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.MultiPC, obj == null ? GAction.Enter_PageAccordingtoMultiPC : GAction.Click_MultiPC);
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Others, null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>() { { "Label1", "Coupon" }, { "Label2", "Coupon_MultiPC" } });
                // Collapses the banner and shows the small icon, as OnShowPCUpgradeIcon also does.
                ShowPCUpgrade = Visibility.Collapsed;
                ShowPCUpgradeIcon = Visibility.Visible;

                // PC升级 功能使用记录
                ConfigHelper.AddKey("ShowPCUpgraded", "1");
                //记录点击PC后，如果点击窗口（取消或操作未成功）操作落入未知，进一步分析。
                _pcClickTimes++;
                var window = new PCUpgradeDialog();
                window.Owner = System.Windows.Application.Current.MainWindow;
                // Modal, so the authorization refresh below starts only after the dialog closes.
                window.ShowDialog();

                // Refreshes the authorization on a pool thread so the UI thread is not blocked by
                // the call.
                Task<LogonResponseData> task = Task.Factory.StartNew(() =>
                {
                    return NewRegisterBuyHelper.RefreshAuth();
                }, TaskCreationOptions.PreferFairness);

                // ConfigureAwait(true) keeps the captured context, so the continuation runs back
                // on the caller's context (the UI thread when this runs from a command) and may
                // set bound properties. For example, total_pcs 3 hides both PC elements and
                // reports the click count, while total_pcs 1 leaves the icon visible.
                task.ConfigureAwait(true).GetAwaiter().OnCompleted(() =>
                {
                    try
                    {
                        // A null response changes nothing.
                        if (task.Result != null)
                        {
                            if (task.Result.auth.total_pcs != 1)
                            {
                                ShowPCUpgrade = Visibility.Collapsed;
                                ShowPCUpgradeIcon = Visibility.Collapsed;

                                //购买PC授权码弹窗交互埋点
                                SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.MultiPC, GAction.Close_MultiPC, new Dictionary<string, string>() { { "Label1", $"{_pcClickTimes}" } });
                            }
                        }
                    }
                    catch
                    {
                    }
                });
             
            }
            finally
            {
                // Runs as soon as the task has been started, not after its continuation, so
                // occlusion ends before the authorization result arrives.
                IsOcclusion = false;
            }
        }

        /// <summary>
        /// Static, so the count is shared by every MainViewModel object; no code in this class
        /// resets it.
        /// </summary>
        private static int _pcClickTimes = 0;
        /// <summary>
        /// 关闭PC升级页面
        /// </summary>
        /// <param name="obj"></param>
        private void OnShowPCUpgradeIcon(object obj)
        {
            // Same banner-to-icon swap and config key as OnShowPCUpgrade, but it shows no dialog
            // and refreshes no authorization.
            ShowPCUpgrade = Visibility.Collapsed;
            ShowPCUpgradeIcon = Visibility.Visible;

            // PC升级 功能使用记录
            ConfigHelper.AddKey("ShowPCUpgraded", "1");

            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.MultiPC, GAction.Close_Sidebar_MultiPC);
        }

        #endregion


        private bool _isLoading;

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                // Skips the notification when the value is unchanged.
                if (_isLoading == value)
                    return;
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Slide direction for the next content change. SwitchOne and Switch set it before they
        /// replace Content.
        /// </summary>
        private Direction _direction = Direction.TopToBottom;
        public Direction DirectionType
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
                RaisePropertyChanged("DirectionType");
            }
        }

        /// <summary>
        /// The page currently shown. It may be a sub-page, while OneToken is always the top-level
        /// module it belongs to.
        /// </summary>
        public DevicePageToken PageToken;

        public DevicePageToken OneToken;

        private UserControl _userControl;
        /// <summary>
        /// Cache of built pages keyed by token. GetValue fills it, so each page control is created
        /// at most once and reused on later switches.
        /// </summary>
        private Dictionary<DevicePageToken, UserControl> SwitchContents = new Dictionary<DevicePageToken, UserControl>();

        /// <summary>
        /// Keys are the top-level modules and each list holds that module's sub-pages. Switch uses
        /// key membership to tell a module from a sub-page and list positions to choose the slide
        /// direction. SwitchOne compares the position of keys in Levels.Keys.
        /// </summary>
        public ConcurrentDictionary<DevicePageToken, List<DevicePageToken>> Levels = new ConcurrentDictionary<DevicePageToken, List<DevicePageToken>>()
        {
            { DevicePageToken.HomeView, new List<DevicePageToken>(){DevicePageToken.NewDisCounectView, DevicePageToken.NewDataSelectView} },

            { DevicePageToken.SystemRepairView, new List<DevicePageToken>(){DevicePageToken.SystemTypeModeView} },

            { DevicePageToken.BackupRestoreView, new List<DevicePageToken>(){} },

            //备份还原（iPhone数据）
            { DevicePageToken.BackupHomeView, new List<DevicePageToken>(){DevicePageToken.NewDataSelectView,DevicePageToken.BackupHistoryView,DevicePageToken.NewDisCounectView} },
            //格式转换
            { DevicePageToken.ConvertHomeView, new List<DevicePageToken>(){DevicePageToken.ConvertAddView, DevicePageToken.ConvertListView} },
        };

        /// <summary>
        /// For each module, the page last shown under it. Switch writes the entry and SwitchOne
        /// reads it to return there. Each entry starts out pointing at the module itself.
        /// </summary>
        private ConcurrentDictionary<DevicePageToken, DevicePageToken> _records = new ConcurrentDictionary<DevicePageToken, DevicePageToken>()
        {
            { DevicePageToken.HomeView, DevicePageToken.HomeView },

            { DevicePageToken.SystemRepairView, DevicePageToken.SystemRepairView },


            //备份还原
            { DevicePageToken.BackupRestoreView, DevicePageToken.BackupRestoreView },

            //备份还原（iPhone数据）
            { DevicePageToken.BackupHomeView, DevicePageToken.BackupHomeView },
            //格式转换
            { DevicePageToken.ConvertHomeView, DevicePageToken.ConvertHomeView }
        };

        /// <summary>
        /// Host control for the current page, replaced by Switch and SwitchOne after they have
        /// resolved the page through GetValue.
        /// </summary>
        public UserControl Content
        {
            get
            {
                return _userControl;
            }
            set
            {
                _userControl = value;
                RaisePropertyChanged("Content");
            }
        }



        #region 修改模块字样为功能

        /// <summary>
        /// Starts with the text "ultdata". SwitchOne writes its Value when the repair or social-app
        /// module opens.
        /// </summary>
        private NotifyData<string> titleString = new NotifyData<string>("ultdata");

        public NotifyData<string> TitleString
        {
            get
            {
                return titleString;
            }
            set
            {
                titleString = value;
            }
        }

        /// <summary>
        /// Initialized from AppConfig.Name and raises no change notification when it is set.
        /// </summary>
        private string _titleStrings = AppConfig.Name;
        public string TitleStrings
        {
            get
            {
                return _titleStrings;
            }
            set
            {
                _titleStrings = value;
            }
        }
        #endregion

        #region HomeView

        /// <summary>
        /// 设备当前状态
        /// </summary>
        private DeviceConnectedState _deviceState;
        /// <summary>
        /// Written through SetViewState, which marshals to the UI thread.
        /// </summary>
        public DeviceConnectedState DeviceState
        {
            get
            {
                return _deviceState;
            }
            set
            {
                _deviceState = value;
                RaisePropertyChanged("DeviceState");
            }
        }

        private string _renewalTime;

        public string RenewalTime
        {
            get
            {
                return _renewalTime;
            }
            set
            {
                _renewalTime = value;
                RaisePropertyChanged("RenewalTime");
            }
        }

        private bool _isShowRenewal;

        /// <summary>
        /// 过期
        /// </summary>
        public bool IsShowRenewal
        {
            get
            {
                return _isShowRenewal;
            }
            set
            {
                _isShowRenewal = value;
                RaisePropertyChanged("IsShowRenewal");
            }
        }

        private string _dataTemplateStrKey;

        /// <summary>
        /// 数据模块DataTemplate  名称
        /// </summary>
        public string DataTemplateStrKey
        {
            get
            {
                return _dataTemplateStrKey;
            }
            set
            {
                _dataTemplateStrKey = value;
                RaisePropertyChanged("DataTemplateStrKey");
            }
        }

        private object _mainView;

        /// <summary>
        /// 当前显示控件
        /// </summary>
        public object MainView
        {
            get
            {
                return _mainView;
            }
            set
            {
                _mainView = value;
                RaisePropertyChanged("MainView");
            }
        }

        /// <summary>
        /// 隐藏iTunes主页面
        /// </summary>
        private bool _isHideDownLoadiTunesWin;

        /// <summary>
        /// When true, switching to BackupRestoreView and OnInstallEnd both clear it and reopen the
        /// iTunes setup dialog.
        /// </summary>
        public bool IsHideDownLoadiTunesWin
        {
            get
            {
                return _isHideDownLoadiTunesWin;
            }
            set
            {
                _isHideDownLoadiTunesWin = value;
                RaisePropertyChanged("IsHideDownLoadiTunesWin");
            }
        }



        /// <summary>
        /// Flag object for site checks; replacing it does not notify bindings.
        /// </summary>
        private NotifyData<bool> _NonTSCNSite = new NotifyData<bool>(false);

        /// <summary>
        /// 是否为非tscn站点
        /// </summary>
        public NotifyData<bool> NonTSCNSite
        {
            get
            {
                return _NonTSCNSite;
            }
            set
            {
                _NonTSCNSite = value;
            }
        }

        /// <summary>
        /// 区分是否是从iPhone主页面的iCloud数据过来的
        /// </summary>
        public bool IsFromiCloudHistory;
        #endregion

        /// <summary>
        /// 数据还原/备份 模式
        /// </summary>
        private DataRecoveryMode _dataRecoveryMode = DataRecoveryMode.FromDevice;

        /// <summary>
        /// 数据还原/备份 方式选择
        /// </summary>
        public DataRecoveryMode DataRecoveryMode
        {
            get
            {
                return _dataRecoveryMode;
            }
            // CloseApplication, SwitchOne, Scan and both device-event handlers branch on this
            // mode.
            set
            {
                _dataRecoveryMode = value;
                RaisePropertyChanged("DataRecoveryMode");
            }
        }

        private bool _showDiscountIcon;

        /// <summary>
        /// 是否显示折扣icon
        /// </summary>
        public bool ShowDiscountIcon
        {
            get
            {
                return _showDiscountIcon;
            }
            set
            {
                _showDiscountIcon = value;
                RaisePropertyChanged("ShowDiscountIcon");
            }
        }

        private bool _enableDataRecovery = true;
        public bool EnableDataRecovery
        {
            get
            {
                return _enableDataRecovery;
            }
            set
            {
                // EnableModuleSwitch assigns this flag together with the four that follow.
                _enableDataRecovery = value;
                RaisePropertyChanged("EnableDataRecovery");
            }
        }

        private bool _enableSystemRepair = true;
        public bool EnableSystemRepair
        {
            get
            {
                return _enableSystemRepair;
            }
            set
            {
                _enableSystemRepair = value;
                RaisePropertyChanged("EnableSystemRepair");
            }
        }

        private bool _enableSocialApp = true;
        public bool EnableSocialApp
        {
            get
            {
                return _enableSocialApp;
            }
            set
            {
                _enableSocialApp = value;
                RaisePropertyChanged("EnableSocialApp");
            }
        }

        private bool _enableiPhoneData = true;
        public bool EnableiPhoneData
        {
            get
            {
                return _enableiPhoneData;
            }
            set
            {
                _enableiPhoneData = value;
                RaisePropertyChanged("EnableiPhoneData");
            }
        }

        private bool _enableFormatConvert = true;
        public bool EnableFormatConvert
        {
            get
            {
                return _enableFormatConvert;
            }
            set
            {
                _enableFormatConvert = value;
                RaisePropertyChanged("EnableFormatConvert");
            }
        }

        /// <summary>
        /// Apps offered for scanning. BackupOptionType.KIK is absent from this list, though Scan
        /// still handles it.
        /// </summary>
        private BindableCollection<BackupOptionType> _apps = new BindableCollection<BackupOptionType>()
        {
            BackupOptionType.WHATSAPP,
            BackupOptionType.LINE,
            BackupOptionType.KAKAOTALK,
            BackupOptionType.WECHAT,
            BackupOptionType.INSTAGRAM
        };

        /// <summary>
        /// 备份还原应用
        /// </summary>
        public BindableCollection<BackupOptionType> Apps
        {
            get
            {
                return _apps;
            }
            set
            {
                _apps = value;
                RaisePropertyChanged("Apps");
            }
        }

        /// <summary>
        /// Set by Scan before RecoveryModeVM is asked to show its view.
        /// </summary>
        public BackupOptionType ScanAppType { get; set; }

        private RelayCommand _closeApplicationCommand;

        public RelayCommand CloseApplicationCommand
        {
            get
            {
                // Built on first read and then reused.
                if (_closeApplicationCommand == null)
                {
                    _closeApplicationCommand = new RelayCommand(CloseApplication);
                }
                return _closeApplicationCommand;
            }
        }

        /// <summary>
        /// Becomes true after SwitchOne changes the page and false after Switch does.
        /// </summary>
        public bool IsOneSwitch { get; set; } = false;

        public MainViewModel()
        {
            // Fallback values, replaced with fresh NotifyData objects below once the registration
            // helpers have answered.
            isRegister = new NotifyData<bool>(false);
            nonRegister = new NotifyData<bool>(true);
            isLoginIn = new NotifyData<bool>(false);
            isLoginOut = new NotifyData<bool>(true);
            // Default menu text before registration is known; RegMenuText is overwritten a few
            // lines later.
            regMenuText = LanSer.GetString("menu_register");//默认非注册

            _appContext = IoC.Get<ApplicationContext>();

            _iTunesService = new iTunesService(this);

            // The static event keeps a reference to this object for as long as it stays
            // subscribed. The current global value is copied once so the icon is correct before
            // the first event.
            DiscountDialogVM.ShowDiscountChangedEvent += DiscountsHelper_ShowDiscountChangedEvent;
            ShowDiscountIcon = DiscountDialogVM.AllShowDiscountIcon;

            bool isReg;
            string username;
            // Reports whether the account can use the feature; the user name it returns is not
            // used here.
            isReg = ComRegisterHelper.CanUseFeatureAccountCenterV3(out username);
            // New NotifyData objects rather than Value updates, so these values are in place
            // before any binding reads them.
            IsRegister = new NotifyData<bool>(isReg);
            NonRegister = new NotifyData<bool>(!isReg);

            bool islogin = ComRegisterHelper.IsLogin();
            IsLoginIn = new NotifyData<bool>(islogin);
            IsLoginOut = new NotifyData<bool>(!islogin);
            RegMenuText = ComRegisterHelper.GetRegMenuText();
            // Must run before HaveSubProduct is queried.
            SubProductHelper.Init();
            // With a sub-product present, the page starts directly in the Fixing stage.
            if (SubProductHelper.HaveSubProduct())
            {
                SubProductView = SubProductStage.Fixing; //apk 需求改动，直接显示subproduct页面
            }
            else
            {
                SubProductView = SubProductStage.NotStart;
            }

            //多语言动态改变
            LanSer.LanguageChangedEvent += LanSer_LanguageChangedEvent;
        }

        private void LanSer_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            // Only an id that was actually set gets re-resolved; an empty id leaves the message as
            // it is.
            if (!string.IsNullOrWhiteSpace(SubProductErrorMsgId))
                Instance.SubProductErrorMsg = LanSer.GetString(SubProductErrorMsgId);

            // Refreshes Apps so that bindings over the collection are evaluated again with the new
            // language.
            Apps.Refresh();
        }

        #region MainViewModel Function

        /// <summary>
        /// 关闭软件命令方法
        /// </summary>
        /// <param name="para">原始参数</param>
        private void CloseApplication(object para)
        {
            // The close click is reported before any check, even when the close is later
            // cancelled.
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Titlebar, GAction.Click_Close);


            #region 关闭购买界面
            string uname;
            // Unregistered users on sites other than "tscn" and "nxzsw" see the discount window
            // before anything else. The site name is compared in lowercase.
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out uname)
                && !AppConfig.Site.ToLower().Equals("tscn") && !AppConfig.Site.ToLower().Equals("nxzsw"))
            {
                GAHelper.Click_Buy_Label1 = "Coupon";
                GAHelper.Click_Buy_Label2 = "Coupon_Exit";
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>() {
                    { "Label1", "Coupon" },{ "Label2", "Coupon_Exit" }
                });
                var wnd = new NewDiscountView
                {
                    Owner = Application.Current.MainWindow
                };
                var dialogResult = wnd.ShowDialog();
                // Closing goes on only when the window returned true. False, or null from closing
                // the window, cancels the whole close request.
                if (!(dialogResult.GetValueOrDefault() == true && dialogResult.HasValue))
                    return;
            }
            #endregion

            // Computed up front but consulted only if none of the earlier branches below match.
            bool isBackingup = IMBackRestoreVM.Instance.IMTypes.Any(x => x.State == BackUpOrRestoreState.IsBackUp);
            bool isRestoring = IMBackRestoreVM.Instance.IMTypes.Any(x => x.State == BackUpOrRestoreState.IsRestore);

            // The branches are tested in order and only the first match runs. For example, a
            // firmware download running during a backup gets only the firmware prompt.
            if (iTunesIsOperated || NamedPipeiCloudScan.Instance.IsScaning)
            {
                if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                    Application.Current.Shutdown();
                }
            }
            else if (SystemRepairVM.Instance.IsDownLoadFirmware && SystemRepairVM.Instance.DownloadState != DownloadStatus.Failed)
            {
                if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.DownloadFirmwareSituation, "DownloadCloseSteups");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, "DownStop_Time", "DownloadCloseSteups");
                    Application.Current.Shutdown();
                }
            }
            else if (SystemRepairVM.Instance.IsVerifyFirmware)
            {
                if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairSituation, "UnpakageCloseSteup");
                    Application.Current.Shutdown();
                }
            }
            else if (SystemRepairVM.Instance.IsRepairing)
            {
                // Repair uses its own cancel-fix message and an exclamation icon.
                if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("iOSRepair_CancelFix"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Exclamation, Application.Current.MainWindow) == ResultType.Yes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairSituation, "RepairCloseSteup");
                    Application.Current.Shutdown();
                }
            }
            else if (DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                // In iCloud mode the prompt appears only while backups are being listed on the
                // list view, or downloaded on the download view. The current page is compared by
                // its token's string name.
                if ((iCloudMethodAction.isGetBaskuping
                     && iCloudMethodAction.CurrentPageToken.ToString() == "iCloudBackupListView")
                    || (iCloudMethodAction.isBaskupDowning
                        && iCloudMethodAction.CurrentPageToken.ToString() == "iCloudBackupDownloadView"))
                {
                    if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"),MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                    {
                        DataSelectVM.Instance.StopOperate();
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.ScaniTunesProgress, "ScanCloseSteup001");
                        Application.Current.Shutdown();
                    }
                }
                else if (iCloudMethodAction.IsDataManageView)
                {
                    // Before analysis finishes, answering yes stops the operation. After it
                    // finishes, the warning mentions data loss and yes deletes the database whose
                    // name is passed below before shutting down.
                    if (!DataSelectVM.Instance.AnalysisFinished)
                    {
                        if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                        {
                            DataSelectVM.Instance.StopOperate();
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.ScaniTunesProgress, "ScanCloseSteup001");
                            Application.Current.Shutdown();
                        }
                    }
                    else
                    {
                        if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("RecoverDevice_Analysis_CloseProgrammTips") + "\n" + LanSer.GetString("RecoverDevice_Analysis_DataLostTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                            SqliteDBHelper.Instance.DeleteDatabase("messges");
                            Application.Current.Shutdown();
                        }
                    }
                }
                else
                {
                    // No iCloud activity in progress, so the program closes without asking.
                    Application.Current.Shutdown();
                }
            }
            else if (Instance.MainView is DataManageView)
            {
                if (DataRecoveryMode == DataRecoveryMode.FromiTunes)
                {
                    if (!DataSelectVM.Instance.AnalysisFinished)
                    {
                        if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                        {
                            DataSelectVM.Instance.StopOperate();
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.ScaniTunesProgress, "ScanCloseSteup001");
                            Application.Current.Shutdown();
                        }
                    }
                    else
                    {
                        if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("RecoverDevice_Analysis_CloseProgrammTips") + "\n" + LanSer.GetString("RecoverDevice_Analysis_DataLostTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                            SqliteDBHelper.Instance.DeleteDatabase("messges");
                            Application.Current.Shutdown();
                        }
                    }
                }
                else if (DataRecoveryMode == DataRecoveryMode.FromDevice || DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                {
                    // Either an unfinished backup or an unfinished analysis counts as work in
                    // progress.
                    if (!DataSelectVM.Instance.BackupFinished || !DataSelectVM.Instance.AnalysisFinished)
                    {
                        if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                        {
                            DataSelectVM.Instance.StopOperate();
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ScanDeviceProgress, "ScanCloseSteup");
                            Application.Current.Shutdown();
                        }
                    }
                    else
                    {
                        if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("RecoverDevice_Analysis_CloseProgrammTips") + "\n" + LanSer.GetString("RecoverDevice_Analysis_DataLostTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                            SqliteDBHelper.Instance.DeleteDatabase("messges");
                            Application.Current.Shutdown();
                        }
                    }
                }
                else
                {
                    //iCloud恢复数据
                    if (!iCloudDataSelectVM.Instance.IsDownloadOrScanComplete && !iCloudListVM.Instance.IsScanLocalFile)
                    {
                        if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);

                            var model = iCloudListVM.Instance.DownLoadItem;
                            if (model != null)
                            {
                                if (Directory.Exists(model.BackupPath))
                                {
                                    Task.Run(() => { TS.Common.Helper.DiskHelper.DeleteDirectory(model.BackupPath); });
                                }
                                iCloudListVM.Instance.Items.Remove(model);
                            }

                            Application.Current.Shutdown();
                        }
                    }
                    else if (iCloudListVM.Instance.IsScanLocalFile)
                    {
                        if (!iCloudDataSelectVM.Instance.IsDownloadOrScanComplete)
                        {
                            if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                                Application.Current.Shutdown();
                            }
                        }
                        else
                        {
                            Application.Current.Shutdown();
                        }
                    }
                    else if (!iCloudDataSelectVM.Instance.IsDownloadOrScanComplete)
                    {
                        if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);

                            var model = iCloudListVM.Instance.DownLoadItem;
                            if (model != null)
                            {
                                if (Directory.Exists(model.BackupPath))
                                {
                                    Task.Run(() => { TS.Common.Helper.DiskHelper.DeleteDirectory(model.BackupPath); });
                                }
                                iCloudListVM.Instance.Items.Remove(model);
                            }

                            Application.Current.Shutdown();
                        }
                    }
                    else
                    {
                        Application.Current.Shutdown();
                    }
                }
            }
            //备份还原 备份中及还原中
            else if (Instance.MainView is UltData.Views.Manager.DataSelectView)
            {
                if (DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    if (DataSelectVM.Instance.AnalysisVisibility == Visibility.Visible)
                    {
                        // Hides the action buttons before the question is shown.
                        DataSelectVM.Instance.ButtonVisibility = Visibility.Collapsed;

                        if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                        {
                            //中断iOS设备扫描特殊处理
                            if (DataSelectVM.Instance.m_bIsExporting)
                            {
                                DataSelectVM.Instance.m_bStopExport = true;
                                DeviceManager.GetInstance().StopExport();
                            }
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.AnalyzingDevice, "AnalysisToCloseSteup");
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                            Application.Current.Shutdown();
                        }
                    }
                    else
                    {
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    Application.Current.Shutdown();
                }
            }
            else if (isBackingup)
            {
                // Both reports are sent before the question, so they go out whether or not the
                // user confirms.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "BackupingCancelTip");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_BackupingCancelTip");

                if (YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("Public_Running_CloseTips"), "", LanSer.GetString("btn_yes"), LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup_Exit, GAction.Click_Exit);
                    //备份关闭恢复失败弹窗
                    Common.IsBackupFailedByCloseApp = true;
                    DeviceManager.GetInstance().StopBackUp();
                    if (IMBackRestoreVM.Instance.SelectedItem != null)
                    {
                        IMBackRestoreVM.Instance.SelectedItem.CurrentBackModel.BackupPath = IMBackRestoreVM.Instance.SelectedItem.BeginBackFoleder;

                        IMBackRestoreVM.Instance.SelectedItem.DeleteUnCompleteBackup();
                    }
                    Application.Current.Shutdown();
                }
            }
            else if (isRestoring)
            {
                // A running restore only produces a warning; the program stays open.
                OkMessageDialogCustom.ShowMessage(LanSer.GetString("SocialApp_RestoreStopRiskTip"), "", LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
            }
            else
            {
                // Nothing tracked is running, so the program closes immediately.
                Application.Current.Shutdown();
            }
        }
        #region 功能切换

        public RelayCommand<DevicePageToken> SwitchCmd
        {
            get
            {
                // Each read builds a new command around SwitchOne.
                return new RelayCommand<DevicePageToken>(SwitchOne);
            }
        }

        /// <summary>
        /// 首页切换
        /// 是新模块切换，可能对应新页面
        /// 根据统计的PageToken页面和实际要回退的页面查找，显示影响的页面
        /// </summary>
        /// <param name="token"></param>
        private void SwitchOne(DevicePageToken token)
        {
            #region GA
            // Runs before the early return below, so clicking the module already shown still sends
            // the report and resets DataRecoveryMode.
            switch (token)
            {
                case DevicePageToken.HomeView:
                    DataRecoveryMode = DataRecoveryMode.FromDevice;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Left, GAction.Click_Recover);
                    break;
                case DevicePageToken.SystemRepairView:
                    DataRecoveryMode = DataRecoveryMode.SystemRepair;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Left, GAction.Click_Repair);
                    break;
                case DevicePageToken.BackupRestoreView:
                    DataRecoveryMode = DataRecoveryMode.IMBackupRestore;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Left, GAction.Click_Backup);
                    break;
                case DevicePageToken.BackupHomeView:
                    DataRecoveryMode = DataRecoveryMode.Backup;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Left, GAction.Click_iPhoneData);
                    break;
                case DevicePageToken.ConvertHomeView:
                    DataRecoveryMode = DataRecoveryMode.FormatConvert;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Left, GAction.Click_FormatConversion);
                    break;
                default:
                    break;
            }
            #endregion

            // Selecting the current module again changes no page.
            if (OneToken == token)
                return;

            DevicePageToken pageToken;
            // Only tokens that have an entry in _records, the five modules, go any further.
            if (!_records.TryGetValue(token, out pageToken))
                return;

            // A remembered device page is re-chosen from the live device. An untrusted iOS device
            // gives the disconnect view with Locked_NotTrust if IsDeviceRestartUnlock is false and
            // NotTrust if it is true; a trusted one gives the data selection page. Unknown, DFU
            // and Recovery give the disconnect view with the matching state, and other modes keep
            // the remembered page.
            if (Equals(DevicePageToken.NewDataSelectView, pageToken) || Equals(DevicePageToken.NewDisCounectView, pageToken))
            {
                switch (DeviceManager.GetInstance().GetCurDeviceMode())
                {
                    case DeviceMode.iOS:
                        if (DeviceManager.GetInstance().IsDeviceRestartUnlock() == false && !DeviceManager.GetInstance().GetCurDeviceObj().IsTrust)
                        {
                            pageToken = DevicePageToken.NewDisCounectView;
                            RecoveryModeVM.Instance.RecovModeType = DeviceConnectedState.Locked_NotTrust;
                        }
                        else if (DeviceManager.GetInstance().IsDeviceRestartUnlock() && !DeviceManager.GetInstance().GetCurDeviceObj().IsTrust)
                        {
                            pageToken = DevicePageToken.NewDisCounectView;
                            RecoveryModeVM.Instance.RecovModeType = DeviceConnectedState.NotTrust;
                        }
                        else
                        {
                            pageToken = DevicePageToken.NewDataSelectView;
                        }
                        break;
                    case DeviceMode.Unknown:
                        pageToken = DevicePageToken.NewDisCounectView;
                        RecoveryModeVM.Instance.RecovModeType = DeviceConnectedState.Disconnect;
                        break;
                    case DeviceMode.DFU:
                        pageToken = DevicePageToken.NewDisCounectView;
                        RecoveryModeVM.Instance.RecovModeType = DeviceConnectedState.DFU;
                        break;
                    case DeviceMode.Recovery:
                        pageToken = DevicePageToken.NewDisCounectView;
                        RecoveryModeVM.Instance.RecovModeType = DeviceConnectedState.Recovery;
                        break;
                    default:
                        break;
                }
            }

            // A null page leaves the view, OneToken and PageToken unchanged.
            UserControl userControl = GetValue(pageToken);
            if (userControl == null)
                return;

            IsOneSwitch = true;
            // Compares positions in the key list of Levels. If the old module sits after the new
            // one the page slides TopToBottom, otherwise BottomToTop; a token missing from the
            // keys counts as position -1.
            DirectionType = Levels.Keys.ToList().IndexOf(OneToken) > Levels.Keys.ToList().IndexOf(token) ? Direction.TopToBottom : Direction.BottomToTop;
            OneToken = token;
            // PageToken receives the resolved sub-page while OneToken receives the module token.
            PageToken = pageToken;
            Content = userControl;
            
            Logger.Info(string.Format("SwitchOne Page Contentview:{0}", token));
            // Module-specific work after the new content has been set: mode, reports, title and
            // title visibility.
            switch (token)
            {
                case DevicePageToken.HomeView:
                    DataRecoveryMode = DataRecoveryMode.FromDevice;
                    break;
                case DevicePageToken.SystemRepairView:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.HomeRepair, "Null");

                    DataRecoveryMode = DataRecoveryMode.SystemRepair;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Home, GAction.ClickRepair, "");

                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairPage, "Null");
                    GALabel.GetInstance().UserEntryFunctionalModules = "FixiOSSystem";
                    // Device model and version are reported only when a device is present and
                    // SendGANoHistoryDevice accepts the value passed to it; the label joins
                    // module, model family and product version with underscores.
                    if (DeviceManager.GetInstance().HasDevice() && GALabel.GetInstance().SendGANoHistoryDevice(4))
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceInformation, GAction.DeviceModelAndSystemVersion, GALabel.GetInstance().UserEntryFunctionalModules + "_" + (DeviceManager.GetInstance().GetCurDeviceModel((int)DeviceModelType.Product_Family)) + "_" + DeviceManager.GetInstance().GetCurDeviceObj()?.Property?.ProductVersion);
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FunctionClickFromHome, GAction.ClickEnterRepairSystem, "");

                    TitleString.Value = "iOSRepair";
                    IsTitleVisibilty = System.Windows.Visibility.Collapsed;
                    break;

                case DevicePageToken.BackupRestoreView:
                    // Content has already switched above. With the iTunes setup window hidden,
                    // this only clears the flag and reopens that dialog, skipping the mode change
                    // and reports.
                    if (IsHideDownLoadiTunesWin)
                    {
                        IsHideDownLoadiTunesWin = false;
                        ShowWindowHelper.ShowDialogWin(new iTunesDownSetUp() { DataContext = iTunesSetUpVM.Instance }, TitleString.Value, false, null, null, Application.Current.MainWindow);
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialApp, GAction.HomeSocialApp, "Null");

                        DataRecoveryMode = DataRecoveryMode.IMBackupRestore;
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialApp, GAction.SelectAppPage, "Null");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Home, GAction.ClickApp, "");
                        GALabel.GetInstance().UserEntryFunctionalModules = "Backup&RestoreSocialApp";
                        if (DeviceManager.GetInstance().HasDevice() && GALabel.GetInstance().SendGANoHistoryDevice(5))
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceInformation, GAction.DeviceModelAndSystemVersion, GALabel.GetInstance().UserEntryFunctionalModules + "_" + (DeviceManager.GetInstance().GetCurDeviceModel((int)DeviceModelType.Product_Family)) + "_" + DeviceManager.GetInstance().GetCurDeviceObj()?.Property?.ProductVersion);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FunctionClickFromHome, GAction.ClickEnterSocialData, "");

                        TitleString.Value = "SocialApp";
                        IsTitleVisibilty = System.Windows.Visibility.Collapsed;
                    }
                    break;

                case DevicePageToken.BackupHomeView:
                    DataRecoveryMode = DataRecoveryMode.Backup;
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region 扩展切换


        /// <summary>
        /// 主界面切换 (默认切换方向)  隐藏/滑出
        /// </summary>
        /// <param name="token"></param>
        public void Switch(DevicePageToken token)
        {
            // Switching to the page already shown does nothing.
            if (PageToken == token)
                return;

            UserControl userControl = GetValue(token);
            // A token without a page leaves every field unchanged.
            if (userControl == null)
                return;

            IsOneSwitch = false;
            Logger.Info(string.Format("Switch Page token:{0}", token));


            #region DirectionType
            // Going from a module to a page that is not a module slides RightToLeft, and going
            // from a non-module page to a module slides LeftToRight.
            if (Levels.ContainsKey(PageToken) && !Levels.ContainsKey(token))
                DirectionType = Direction.RightToLeft;
            else if (!Levels.ContainsKey(PageToken) && Levels.ContainsKey(token))
                DirectionType = Direction.LeftToRight;
            else
            {
                List<DevicePageToken> pageTokens;
                if (Levels.TryGetValue(OneToken, out pageTokens))
                {
                    // Between pages of the same module, list positions decide. Under HomeView,
                    // going from NewDataSelectView (1) to NewDisCounectView (0) gives 1 > 0, so
                    // LeftToRight. A page missing from the list counts as -1, and a OneToken
                    // missing from Levels leaves the direction as it was.
                    DirectionType = pageTokens.IndexOf(PageToken) > pageTokens.IndexOf(token) ? Direction.LeftToRight : Direction.RightToLeft;
                }
            }

            // Only a top-level token changes the current module.
            if (Levels.ContainsKey(token))
                OneToken = token;

            PageToken = token;
            Content = userControl;

            // Remembers the page under the current module so SwitchOne returns to it the next time
            // that module is chosen.
            _records[OneToken] = token;
            #endregion





        }

        public UserControl GetValue(DevicePageToken token)
        {
            UserControl userControl = null;
            // Cached pages are returned without building them again.
            if (SwitchContents.TryGetValue(token, out userControl))
                return userControl;

            switch (token)
            {
                case DevicePageToken.HomeView:
                    // The home page binds to this shared instance. Several cases below build their
                    // page without setting a DataContext here.
                    SwitchContents.Add(token, new HomeView() { DataContext = Instance });
                    break;
                case DevicePageToken.SystemRepairView:
                    SwitchContents.Add(token, new SystemRepairView() { DataContext = SystemRepairVM.Instance });
                    break;
                case DevicePageToken.BackupRestoreView:
                    SwitchContents.Add(token, new BackupRestoreView() { DataContext = IMBackRestoreVM.Instance });
                    break;
                case DevicePageToken.NewDisCounectView:
                    SwitchContents.Add(token, new NewDisConnectView() { DataContext = RecoveryModeVM.Instance });
                    break;
                case DevicePageToken.NewDataSelectView:
                    SwitchContents.Add(token, new NewDataSelectView() { DataContext = DataSelectVM.Instance });
                    break;
                case DevicePageToken.iTunesBackupListView:
                    SwitchContents.Add(token, new iTunesBackupInfoList() { DataContext = BackupBrowserViewModel.Instance });
                    break;

                case DevicePageToken.SystemTypeModeView:
                    SwitchContents.Add(token, new SystemTypeModeView() { DataContext = SystemRepairVM.Instance });
                    break;

                case DevicePageToken.iCloudLoginView:
                    SwitchContents.Add(token, new iCloudLoginView());
                    break;

                case DevicePageToken.BackupHomeView:
                    SwitchContents.Add(token, new BackupHomeView());
                    break;

                case DevicePageToken.BackupHistoryView:
                    SwitchContents.Add(token, new BackupHistoryView());
                    break;

                case DevicePageToken.ConvertHomeView:
                    SwitchContents.Add(token, new ConvertHomeView() { DataContext = ConvertHomeVM.Instance });
                    break;

                case DevicePageToken.ConvertAddView:
                    SwitchContents.Add(token, new ConvertAddView() { DataContext = ConvertAddVM.Instance });
                    break;

                case DevicePageToken.ConvertListView:
                    SwitchContents.Add(token, new ConvertListView() { DataContext = ConvertListVM.Instance });
                    break;

                case DevicePageToken.iCloudCommon:
                    SwitchContents.Add(token, new ICloudModuleView() { DataContext = iCloudModuleVM.Instance });
                    break;
            }

            // Tokens with no case above were never added, so the result is null.
            SwitchContents.TryGetValue(token, out userControl);
            return userControl;
        }
        #endregion

        #endregion

        /// <summary>
        /// 最小化窗口
        /// </summary>
        public RelayCommand<Window> MinCmd
        {
            get
            {
                return new RelayCommand<Window>(p =>
                {
                    // Minimizes whichever window the command receives as its parameter.
                    p.WindowState = System.Windows.WindowState.Minimized;
                });
            }
        }

        #region ActiveDevice
        public RelayCommand<BackupOptionType> ScanCmd
        {
            get
            {
                return new RelayCommand<BackupOptionType>(Scan);
            }
        }

        private void Scan(BackupOptionType key)
        {
            // Each app sends its own click report. Values without a case send nothing.
            switch (key)
            {
                case BackupOptionType.WHATSAPP:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_WhatsApp);
                    break;
                case BackupOptionType.LINE:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_Line);
                    break;
                case BackupOptionType.INSTAGRAM:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_Instagram);
                    break;
                case BackupOptionType.KAKAOTALK:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_KakaoTalk);
                    break;
                case BackupOptionType.KIK:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_Kik);
                    break;
                case BackupOptionType.WECHAT:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_WeChat);
                    break;
            }

            // KIK is only reported and never scanned.
            if (Equals(BackupOptionType.KIK, key))
            {
                return;
            }

            ScanAppType = key;

            // Scanning always uses device mode, whatever module was active before.
            DataRecoveryMode = DataRecoveryMode.FromDevice;

            // RecoveryModeVM decides which view to show next.
            RecoveryModeVM.Instance.AutoShowView(false);
        }
        #endregion

        #endregion

        #region IiTunesInstallProcessor
        public void OnDownloadStart()
        {
            // Removing before adding keeps exactly one subscription even when a download starts
            // more than once.
            NetworkStatus.AvailabilityChanged -= NetworkStatus_AvailabilityChanged;
            NetworkStatus.AvailabilityChanged += NetworkStatus_AvailabilityChanged;

            // Marks iTunes work as running so CloseApplication asks before closing.
            iTunesIsOperated = true;
            iTunesSetUpVM.Instance.SetupState = iTunesSetUpState.IsDownLoading;

            _iTunesDownloadEvent = new AutoResetEvent(true);
        }
        /// <summary>
        /// 网络连隔状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkStatus_AvailabilityChanged(object sender, NetworkStatusChangedArgs e)
        {
            // Pauses when the network is unavailable or a ping to the given host fails, even if
            // the system still reports availability; resumes otherwise.
            if (!NetworkStatus.IsAvailable || !NetWorkHelper.NetworkPing("www.apple.com"))
            {
                iTunesSetUpVM.Instance.SetupState = iTunesSetUpState.NetworkError;
                Logger.Info("network broken and stop download.");
                _iTunesService.DownloadPause();
            }
            else
            {
                iTunesSetUpVM.Instance.SetupState = iTunesSetUpState.IsDownLoading;
                Logger.Info("network restore and start download.");
                _iTunesService.DownloadResume();
            }
        }

        public void OnDownloadProgess(double progress, double downloadSize, double totalSize, double speed)
        {
            // Bytes become megabytes rounded to two places. For example, 26,214,400 of 52,428,800
            // bytes shows 25 of 50, and 26,214,400 × 100 / 52,428,800 gives 50 percent.
            iTunesSetUpVM.Instance.CurrentDownloadSize = Math.Round(downloadSize / 1024 / 1024, 2);
            iTunesSetUpVM.Instance.AllSize = Math.Round(totalSize / 1024 / 1024, 2);
            // A total of zero gives 0 percent instead of dividing by zero.
            iTunesSetUpVM.Instance.CurrentDownloadPercent = totalSize == 0 ? 0 : Math.Round(downloadSize * 100 / totalSize, 2);
            currentSize = downloadSize;
            iTunesSetUpVM.Instance.CurrentSpeed = Math.Round(speed / 1024 / 1024, 2);
        }

        public void OnDownloadComplete(string fileName)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesSituation, GAction.DownloadDriverSuccess, "");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesSituation, GAction.StartInstalliTunes, "");
            // Network changes stop affecting the download once it has completed.
            NetworkStatus.AvailabilityChanged -= NetworkStatus_AvailabilityChanged;
        }

        public void OnFileSaveCompleted(string strFileName)
        {
        }

        public void OnDownloadEnd()
        {
            // Stops the mobile device service after the download and logs the result.
            bool bResult = _iTunesService.StopAppleMobileDeviceService();
            Logger.Info(string.Format("MainViewModel : OnDownloadEnd. StopAppleMobileDeviceService bResult is {0}", bResult));
        }

        public void OnDownloadFailed(int code)
        {
            // Download failures show the network-error state.
            iTunesSetUpVM.Instance.SetupState = iTunesSetUpState.NetworkError;
            _iTunesInstallSucceed = false;
        }

        public void OnInstallStart(uint totalPackage)
        {
            iTunesSetUpVM.Instance.SetupState = iTunesSetUpState.SetUp;
            // Each install start clears any earlier failure.
            _iTunesInstallSucceed = true;
        }

        public void OnInstallProgess(uint iCurrentPacakge, string strPackageFile, uint iCurrentProgress, uint iTotalProgress)
        {
            // Shows only the file name of the package being installed, inserted into the localized
            // template.
            iTunesSetUpVM.Instance.CurrentSetUpFile = String.Format(LanSer.GetString("Text_SuppleMent_Installing"), Path.GetFileName(strPackageFile));
        }

        public void OnInstallComplete(uint iCurrentPacakge, string strPackageFile)
        {
        }
        private void _remainResStartTimer_Tick(object sender, EventArgs e)
        {
            // Counts down one unit per tick and resets a negative value to 0. For example, 1
            // becomes 0 on a tick, and that same tick then triggers the restart.
            if (iTunesSetUpVM.Instance.RemainReStartTime > 0)
                iTunesSetUpVM.Instance.RemainReStartTime--;
            else
                iTunesSetUpVM.Instance.RemainReStartTime = 0;
            if (iTunesSetUpVM.Instance.RemainReStartTime == 0)
            {
                // The timer is stopped and its reference dropped before the restart, so no further
                // ticks run it again.
                _remainResStartTimer.Stop();
                _remainResStartTimer = null;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesSituation, GAction.RestartSteup, "");
                // Starts a new process from the entry assembly's file, then shuts the current one
                // down through the dispatcher.
                System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Dispatcher.Invoke(new Action(Application.Current.Shutdown));
            }
        }
        public void OnInstallEnd()
        {
            Logger.Info("MainViewModel : OnInstallEnd");
            // iTunes work counts as finished here, so CloseApplication stops asking for
            // confirmation.
            iTunesIsOperated = false;
            if (this.IsHideDownLoadiTunesWin)
            {
                this.IsHideDownLoadiTunesWin = false;

                // Restores the main window and reopens the setup dialog on the UI thread, because
                // this callback may arrive on another thread.
                Execute.OnUIThread(() =>
                {
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    ShowWindowHelper.ShowDialogWin(new iTunesDownSetUp() { DataContext = iTunesSetUpVM.Instance }, TitleString.Value, false, null, null, Application.Current.MainWindow);
                });
            }
        }

        public void OnInstallFailed(uint iErrorCode)
        {
            Logger.Error(string.Format("MainViewModel : OnInstallFailed iErrorCode is {0}", iErrorCode));

            // Code 3010 is logged but not treated as a failure, so the state and the success flag
            // stay unchanged.
            if (iErrorCode != 3010u)
            {
                iTunesSetUpVM.Instance.SetupState = iTunesSetUpState.SetUpFailed;
                _iTunesInstallSucceed = false;
            }
        }
        #endregion

        #region Common
        public void Test()
        {
            // Loads and applies the environment fit synchronously, then blocks the calling thread
            // for 10 seconds.
            var envFitManager = _appContext.GetEnvFitManager();

            envFitManager.Load();
            envFitManager.FitEnv();

            Thread.Sleep(10000);
        }

        /// <summary>
        /// Shared by every instance, so only one thread at a time decides between installing and
        /// downloading.
        /// </summary>
        private static readonly object _downloadITunesLock = new object();
        /// <summary>
        /// 初始化iTunes以及其他日志相关
        /// </summary>
        internal void iTunesEnvInitializer()
        {
            // Rebuilds the service if it is missing, so the callbacks reach this object.
            if (_iTunesService == null)
            {
                _iTunesService = new iTunesService(this);
            }
            Logger.Info("MainViewModel : iTunes Component Check. Microsoft");
            // Hooks are attached before the background environment fit, so its logs and reports go
            // through them.
            InitiTunesFix();

            iTunesEnvFit();
        }

        private void InitiTunesFix()
        {
            // Assigning replaces any earlier reporting delegate.
            iTunesFixHelper.iTunesFixGAAction
                  = (string category, string action, string label) => {
                      // For this one action the upload is closed before the report is sent
                      // synchronously.
                      if (action.Equals("operation_reset_winsock"))
                      {
                          SendGAManager.GetInstance().UploadClose();
                      }
                      SendGAManager.GetInstance().SendGAReport(category, action, label, true);
                  };


            // Adds a logging handler. Strings are logged as info and exceptions as errors, with
            // the status code added for a WebException; any other object is ignored.
            iTunesFixHelper.FixLogAction
                += (obj) =>
                {
                    string logStr = null;
                    Exception objException = null;
                    if ((logStr = obj as string) != null)
                    {
                        Logger.Info("iTunes Fix Log "+logStr);
                        return;
                    }
                    if ((objException = obj as Exception) != null)
                    {
                        Logger.Error(objException.Message, objException);

                        WebException webLog;
                        if ((webLog = objException as WebException) != null)
                        {
                            Logger.Info(string.Format("iTunes Com Download Code:{0}", webLog.Status));
                        }
                        return;
                    }
                };
        }
        private void iTunesEnvFit()
        {

            // Runs the whole environment setup off the UI thread: reinstall the driver, initialize
            // device names, send reports, check the service and start listening.
            Task.Factory.StartNew(() =>
            {
                try

                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesUninstall, GAction.StartUninstall, "");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesDriverInstallation, GAction.InstallDriver, "");
                    // A result of 0 is the only one that sends the success reports.
                    int installResult = iTunesFixHelper.ReInstallDriver(true);
                    // OnDownloaded runs when the device-name helper finishes its download.
                    iOSDeviceNameHelper.Init(OnDownloaded);
                    if (installResult == 0)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesUninstall, GAction.Uninstalled, "");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesDriverInstallation, GAction.InstalledDriver, "");
                    }
                    CheckServiceGA();

                    Logger.Info(string.Format("MainViewModel:install drivers Code is {0}", installResult));
                    iTunesNoDependHelper.CheckiTunesNoDepend();
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.MonitorStatus, GAction.MonitorStart, "");
                    // Runs last. If any earlier step throws, the catch below logs the message and
                    // device listening never starts from here.
                    StartListening();
                }
                catch (Exception ex)
                {
                    Logger.Info("iTunes Intit Message:" + ex.Message);
                }
            });
        }

        private void OnDownloaded(string filename)
        {
            // Refreshes the device info file first, so the product-type check below reads current
            // data.
            DeviceManager.GetInstance().UpdateDeviceInfoJsonFile();

            bool isShowed = false;
            if (DeviceManager.GetInstance().HasDevice() && string.IsNullOrEmpty(DeviceManager.GetInstance().GetCurDeviceObj().Property.ProductType))
            {
                // Polls every 500 ms until the UI thread has shown the message once. Until the
                // main window is loaded, each attempt returns without showing anything.
                while (true)
                {
                    Execute.OnUIThread(() =>
                    {
                        if (!Application.Current.MainWindow.IsLoaded)
                            return;

                        isShowed = true;
                        OkMessageDialogCustom.ShowMessage(
                            LanSer.GetString("Unable_to_discover_device_model_please_reconnect_t"),
                            "", LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
                    });
                    if (isShowed)
                    {
                        break;
                    }
                    Thread.Sleep(500);
                }
            }
        }
        private void CheckServiceGA()
        {
            // The process name to look for depends on whether the operating system is 64-bit.
            var AMSProcess = Environment.Is64BitOperatingSystem ? "AppleMobileDeviceService" : "AppleMobileDevice";
            if (TS.Common.Helper.MultProcessHelper.ExistProcess(AMSProcess))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesServiceStatus, GAction.ServiceStarted, "");
            }
            else
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesServiceStatus, GAction.ServiceDisabled, "");
            }
        }
        internal void InstalITunes()
        {
            lock (_downloadITunesLock)
            {
                // Looks for an earlier download in the temp folder; a file that fails
                // iTunesPackageHelper.Check is deleted so a fresh download starts.
                string itunesFile = Path.GetTempPath() + "iTunes.exe";
                var isExistiTunesExe = false;
                if (File.Exists(itunesFile))
                {
                    Logger.Info("iTunes.exe exist and check file md5 value...");

                    isExistiTunesExe = TS.Common.Helper.iTunesPackageHelper.Check(itunesFile);
                    if (!isExistiTunesExe)
                    {
                        File.Delete(itunesFile);
                    }
                }
                // A valid package is installed directly, otherwise a download starts into a
                // ".temp" file in the temp folder.
                if (isExistiTunesExe)
                {
                    Logger.Info("Start install itunes components.");
                    _iTunesService.TaskInstallBegin(itunesFile);
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesSituation, GAction.BegindownloadiTunesdriver, "");
                    Logger.Info("Start download itunes.exe");
                    _iTunesService.Start(Path.GetTempPath() + "iTunes.exe.temp");
                }
            }
        }

        internal void ReStart()
        {
            // Restarting simply runs the same check-then-install-or-download path again.
            InstalITunes();
        }

        private void StartListening()
        {
            // Zero from the tool initializer means success; only then is DeviceManager initialized
            // and its connect and disconnect events hooked.
            if (_appContext.iTunesToolInitializer() == 0)
            {
                Logger.Info("MainViewModel.StartListening DeviceManager.init");

                DeviceManager.GetInstance().Init();
                DeviceStateRecoderFor4013Helper.Instance.Init();
                // Removing before adding keeps a single handler even if StartListening runs more
                // than once.
                DeviceManager.GetInstance().eventDeviceConnect -= DeviceConnectEvent;
                DeviceManager.GetInstance().eventDeviceConnect += DeviceConnectEvent;
                DeviceManager.GetInstance().eventDeviceDisconnect -= DeviceDisconnectEvent;
                DeviceManager.GetInstance().eventDeviceDisconnect += DeviceDisconnectEvent;
            }
            else
            {
                // On failure a background task reinstalls the driver, waits 200 ms and calls
                // StartListening again, repeating until the initializer returns 0.
                Task.Run(() =>
                {
                    iTunesFixHelper.ReInstallDriver(true);
                    Thread.Sleep(200);
                    StartListening();
                });
                Logger.Info("MainViewModel.StartListening Failed");
            }

            // Runs in both branches, so the device service is hooked even when the tool
            // initializer failed.
            _DeviceService = _appContext.GetDeviceService();
            if (_DeviceService != null)
            {
                _DeviceService.ExitRecoveryModeCompleteEvent -= ExitRecoveryModeComplete_EventHandler;
                _DeviceService.ExitRecoveryModeCompleteEvent += ExitRecoveryModeComplete_EventHandler;

                // Recovery-exit events are subscribed before listening starts, so an event raised
                // right away still reaches the handler.
                _DeviceService.StartListeningDevice();
            }
            else
            {
                Logger.Info("MainViewModel.StartListening this._DeviceService is null.");
            }
        }

        /// <summary>
        /// 监听断开事件
        /// </summary>
        /// <param name="obj"></param>
        private void DeviceDisconnectEvent(IDeviceContext obj)
        {
            // Waits half a second on the calling thread before handling the disconnect.
            Thread.Sleep(500);
            Logger.Info("-=-=-=Device disconnect: " + obj.DeviceID);

            // Resets the device-type mask to all bits set.
            DataSelectVM.Instance.m_uiDeviceTypes = 0xffffffff;
            Execute.OnUIThread(() =>
            {
                //iOS 设备拔线
                if (MainView is DataManageView && DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    if (Equals(ScanResultType.Scanning, DataManageVM.Instance.ScanResult))
                    {
                        if (DataSelectVM.Instance.BackupFinished)
                        {
                            //当弹窗提示正在备份的时候就不显示该弹窗
                            if (DataSelectVM.Instance.HaveBackupFailMsg())
                            {
                                return;
                            }
                            CloseMsgDialog();
                            string deviceType = DeviceManager.GetInstance().GetDeviceType(obj);
                            string deviceName = obj.Property.DeviceName;
                            // Shows "Name(type)", or the type alone when the device has no name.
                            string typeAndName = string.IsNullOrEmpty(deviceName) ? deviceType : deviceName + "(" + deviceType + ")";
                            OkMessageDialogCustom.ShowMessage(string.Format(LanSer.GetString("RecoverDevice_Analysis_DeviceDisconnected"), typeAndName), "", LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, ref _okMsgDialog, Application.Current.MainWindow);
                            _okMsgDialog = null;
                        }
                    }
                    else
                    {
                        CloseMsgDialog();

                        String deviceType = DeviceManager.GetInstance().GetDeviceType(obj);
                        String deviceName = obj.Property.DeviceName;
                        String typeAndName = String.IsNullOrEmpty(deviceName) ? deviceType : deviceName + "(" + deviceType + ")";
                        OkMessageDialogCustom.ShowMessage(String.Format(LanSer.GetString("RecoverDevice_Analysis_PleaseReconnect"), typeAndName), "", LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, ref _okMsgDialog, Application.Current.MainWindow);
                        _okMsgDialog = null;
                    }
                }
            });
        }

        /// <summary>
        /// 监听连接连接
        /// </summary>
        /// <param name="obj"></param>
        private void DeviceConnectEvent(IDeviceContext obj)
        {
            // Model and version come from DeviceManager's current device, while the log line uses
            // the mode and id of the event's own device.
            var device = DeviceManager.GetInstance().GetCurDeviceObj();
            var deviceModel = DeviceManager.GetInstance().GetCurDeviceModel((int)DeviceModelType.Product_Family);
            var deviceSystemVersion = string.Empty;

            if (obj.Mode == DeviceMode.DFU || obj.Mode == DeviceMode.Recovery)
            {
                Logger.Info("-=-=-=Device connect: " + obj.Mode + ", " + deviceModel + ", " + "null" + ", " + obj.DeviceID);
            }
            else
            {
                Logger.Info("-=-=-=Device connect: " + obj.Mode + ", " + deviceModel + ", " + device?.Property?.ProductVersion + ", " + obj.DeviceID);
            }

            var deviceId = DeviceManager.GetInstance().GetCurDeviceId();
            // Each device id sends its four reports (version, state, model, size) only the first
            // time it connects.
            if (!dicGA.ContainsKey(deviceId))
            {
                if (obj.Mode == DeviceMode.DFU)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceSystemVersion, "DFU");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceState, "DFU");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceModel, deviceModel);
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceSize, "DFU");
                }
                else if (obj.Mode == DeviceMode.Recovery)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceSystemVersion, "Recovery");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceState, "Recovery");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceModel, deviceModel);
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceSize, "Recovery");
                }
                else
                {
                    deviceSystemVersion = device?.Property?.ProductVersion;
                    // An untrusted device that IsDeviceRestartUnlock reports as false is reported
                    // as NotTrust, because its disk size is not read.
                    if (DeviceManager.GetInstance().IsDeviceRestartUnlock() == false && device?.IsTrust == false)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceSystemVersion, string.IsNullOrEmpty(deviceSystemVersion) ? "Unknown" : deviceSystemVersion);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceState, "NotTrust");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceModel, deviceModel);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceSize, "NotTrust");
                    }
                    else
                    {
                        var deviceDiskInfo = DeviceManager.GetInstance().GetCurDeviceDiskInfo(false);
                        // Capacity is divided by 1000 three times. For example, 64,000,000,000
                        // becomes 64, reported as "64G"; a missing disk info gives 0.
                        var deviceSize = deviceDiskInfo == null ? 0 : deviceDiskInfo.TotalDiskCapacity / 1000 / 1000 / 1000;
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceSystemVersion, string.IsNullOrEmpty(deviceSystemVersion) ? "Unknown" : deviceSystemVersion);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceState, "Normal");
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceModel, deviceModel);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.DeviceSize, deviceSize.ToString() + "G");
                    }
                }
                dicGA.Add(deviceId, 1);
            }
            Execute.OnUIThread(() =>
            {
                //iOS 设备插入
                if (MainView is DataManageView && DataManageVM.Instance.ScanResult != ScanResultType.Scanning && DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    DataSelectVM.Instance.CloseBackupFailMsg();
                    CloseMsgDialog();
                    var subTitleModel = DeviceManager.GetInstance().GetCurDeviceModel((int)DeviceModelType.Product_Family_ForSubTitle);
                    String message = string.Format(LanSer.GetString("RecoverDevice_Analysis_RescanTips"), subTitleModel);
                    String yesString = LanSer.GetString("RecoverDevice_Analysis_RescanBtn");
                    String noString = LanSer.GetString("btn_cancel");
                    if (YesNoMessageDialogCustom.ShowMessage(message, "", yesString, noString, MessageBoxImage.Question, Application.Current.MainWindow) == ResultType.Yes)
                    {
                        DataManageVM.Instance.BackToDataSelectCommand.Execute(1);
                    }
                }
            });
        }

        /// <summary>
        /// Closes whichever tracked dialogs are open and clears both references, so a later event
        /// cannot close a dialog twice.
        /// </summary>
        private void CloseMsgDialog()
        {
            if (_okMsgDialog != null)
            {
                _okMsgDialog.Close();
                _okMsgDialog = null;
            }

            if (_yesnoMsgDialog != null)
            {
                _yesnoMsgDialog.Close();
                _yesnoMsgDialog = null;
            }
        }

        /// <summary>
        /// True only when both the device service and its active device exist.
        /// </summary>
        private bool CheckDeviceState()
        {
            if (_DeviceService == null)
            {
                return false;
            }

            if (_DeviceService.ActiveDevice == null)
            {
                return false;
            }

            return true;
        }

        private void ExitRecoveryModeComplete_EventHandler(object sender, EventArgs args)
        {
            // Events that do not carry a DeviceMessageBase are ignored.
            DeviceMessageBase msg = args as DeviceMessageBase;

            if (msg == null)
            {
                return;
            }

            // Messages about any device other than the active one are ignored.
            if (msg.Context != _DeviceService.ActiveDevice)
            {
                return;
            }

            // Trust is checked before the lock, so a device that is both untrusted and locked
            // shows NotTrust.
            if (msg.Context.IsTrust == false)
            {
                SetViewState(DeviceConnectedState.NotTrust);
                return;
            }

            if (msg.Context.IsLocked)
            {
                SetViewState(DeviceConnectedState.Locked);
            }
            else
            {
                SetViewState(DeviceConnectedState.Normal);
            }
        }

        private void DiscountsHelper_ShowDiscountChangedEvent(object sender, bool e)
        {
            ShowDiscountIcon = e;
        }

        public void SetViewState(DeviceConnectedState state)
        {
            // Marshals to the UI thread and copies each known state onto the shared instance.
            // ManagerDisconnect and any unlisted state leave DeviceState unchanged.
            Execute.OnUIThread(() =>
            {
                switch (state)
                {
                    case DeviceConnectedState.Disconnect:
                        Instance.DeviceState = DeviceConnectedState.Disconnect;
                        break;

                    case DeviceConnectedState.NotTrust:
                        Instance.DeviceState = DeviceConnectedState.NotTrust;
                        break;

                    case DeviceConnectedState.Recovery:
                        Instance.DeviceState = DeviceConnectedState.Recovery;
                        break;

                    case DeviceConnectedState.Locked:
                        Instance.DeviceState = DeviceConnectedState.Locked;
                        break;

                    case DeviceConnectedState.Normal:
                        Instance.DeviceState = DeviceConnectedState.Normal;
                        break;

                    case DeviceConnectedState.DFU:
                        Instance.DeviceState = DeviceConnectedState.DFU;
                        break;

                    case DeviceConnectedState.Connecting:
                        Instance.DeviceState = DeviceConnectedState.Connecting;
                        break;

                    case DeviceConnectedState.ManagerDisconnect:
                    default:
                        break;
                }
            });
        }
        #endregion

        #region 方法
        /// <summary>
        /// 注册成功后，使能模块关闭按钮
        /// </summary>
        public void EnableModuleSwitch(bool dataRecovery, bool systemRepair, bool socialApp, bool iphoneData, bool formatConvert)
        {
            // Sets all five module flags in one call; each raises its own change notification.
            EnableDataRecovery = dataRecovery;
            EnableSystemRepair = systemRepair;
            EnableSocialApp = socialApp;
            EnableiPhoneData = iphoneData;
            EnableFormatConvert = formatConvert;
        }
        #endregion

        /// <summary>
        /// 解锁apple id 链接
        /// </summary>
        private RelayCommand _JumpLink_UnlockAppleID_Command;
        public RelayCommand JumpLink_UnlockAppleID_Command
        {
            get
            {
                // Built on first read and then reused, as are the link commands that follow.
                if (_JumpLink_UnlockAppleID_Command == null)
                {
                    _JumpLink_UnlockAppleID_Command = new RelayCommand(Jump_UnlockerAppleIDWeb);
                }
                return _JumpLink_UnlockAppleID_Command;
            }
        }

        /// <summary>
        /// 忘记 apple id 链接
        /// </summary>
        private RelayCommand _JumpLink_ForgetApplePassword_Command;
        public RelayCommand JumpLink_ForgetApplePassword_Command
        {
            get
            {
                if (_JumpLink_ForgetApplePassword_Command == null)
                {
                    _JumpLink_ForgetApplePassword_Command = new RelayCommand(ForgetPasswordOpenWeb);
                }
                return _JumpLink_ForgetApplePassword_Command;
            }
        }

        /// <summary>
        /// Unlocker4和4uKey入口
        /// </summary>
        private RelayCommand _naviTo4uKeyCommand;
        public RelayCommand NaviTo4uKeyCommand
        {
            get
            {
                if (_naviTo4uKeyCommand == null)
                {
                    _naviTo4uKeyCommand = new RelayCommand(NaviTo4uKey);
                }
                return _naviTo4uKeyCommand;
            }
        }

        /// <summary>
        /// 打开扫描失败反馈页面
        /// </summary>
        private RelayCommand _jumpLink_ScanFailed_Feedback_Command;
        public RelayCommand JumpLink_ScanFailed_Feedback_Command
        {
            get
            {
                if (_jumpLink_ScanFailed_Feedback_Command == null)
                {
                    _jumpLink_ScanFailed_Feedback_Command = new RelayCommand(ScanFailedFeedback);
                }
                return _jumpLink_ScanFailed_Feedback_Command;
            }
        }

        private RelayCommand _naviToiCarePhoneCommand;
        public RelayCommand NaviToiCarePhoneCommand
        {
            get
            {
                if (_naviToiCarePhoneCommand == null)
                {
                    _naviToiCarePhoneCommand = new RelayCommand(NaviToiCarePhone);
                }
                return _naviToiCarePhoneCommand;
            }
        }

        private void Jump_UnlockerAppleIDWeb(Object para)
        {
            var helper = new TSCommon.AgentSupportImpl();
            // Opens the landing link of this type under the label given as the second argument.
            helper.JumpLink(TSCommon.ProductLinkType.Sw_iPart_Landing, "UnLockAccount");
        }

        /// <summary>
        /// 忘记密码打开webl链接
        /// </summary>
        private void ForgetPasswordOpenWeb(Object para)
        {
            // Reports the click before the link opens.
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.BeforeLogin, "ClickForgetPassword");
            var helper = new TSCommon.AgentSupportImpl();
            helper.JumpLink(TSCommon.ProductLinkType.Sw_iPart_Landing, "ForgetApple");
        }

        private void NaviTo4uKey(Object para)
        {
            var helper = new TSCommon.AgentSupportImpl();
            helper.JumpLink(TSCommon.ProductLinkType.Sw_iPart_Landing, "4uKey");
        }

        private void ScanFailedFeedback(Object para)
        {
            // Modal feedback dialog centered on the main window.
            var dialog = new FeedbackDialog { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            dialog.ShowDialog();
        }

        private void NaviToiCarePhone(Object para)
        {
            var helper = new TSCommon.AgentSupportImpl();
            helper.JumpLink(TSCommon.ProductLinkType.Sw_iPart_Landing, "iCareFone");
        }
    }
}
