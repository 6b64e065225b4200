/*
 * Holds the single view-model behind the data-management screen, which shows scan progress,
 * found-item counts and sizes, the data-type lists, and the commands that leave the screen.
 * Progress and tip properties raise change notifications so bound views refresh. Some of those
 * notifications are raised from thread-pool threads. Both navigation commands first ask
 * ClearAllData for permission, passing a flag. Only when it returns true do they pick the next
 * page from MainViewModel.Instance.DataRecoveryMode. Other parts of the class, such as Init and
 * the remaining command handlers, share the same instance.
 */
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using TS.MvvmLight.Command;
using AppService.VVM;
using System.Windows;
using System.Windows.Input;
using DeviceProcessor;
using TS.ControlLibV2.Controls;
using DeviceProcessor.Models;
using System.Windows.Controls;
using UltData.Enum;
using AppService.Component;
using UltData.Model;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.IMBackRestore;
using DeviceProcessor.iCloud;
using UltData.Views.Manager;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using UltData.Dialogs;
using System.Data;
using TS.Downloader;

namespace UltData.ViewModels.RecoverFromDevice
{
    /// <summary>
    /// 数据管理的所有操作
    /// </summary>
    public partial class DataManageVM : ViewModelBase
    {
        private ILanguageService LanService;
        #region 属性字段

        /// <summary>
        /// Backing field for Instance; stays null until the first read of Instance creates the
        /// object.
        /// </summary>
        private static DataManageVM _instance = null;
        private ILanguageService _languageSer;

        /// <summary>
        /// Lazily creates the one shared view-model with double-checked locking, since the
        /// constructor is private.
        /// </summary>
        public static DataManageVM Instance
        {
            get
            {
                // The first, unlocked check keeps later reads from taking the lock once the
                // instance exists.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        // The second check inside the lock stops two threads that both passed the
                        // first check from each creating an instance.
                        if (_instance == null)
                        {
                            _instance = new DataManageVM();
                        }
                    }
                }

                return _instance;
            }
        }
        //数据详细查看视图控件
        private object _dataFileterView;
        //设备中选择的数据类型视图控件
        private object _selectedDataTypeView = new ScanEmptyView();

        /// <summary>
        /// 设备中选择的数据类型视图控件
        /// </summary>
        public object SelectedDataTypeView
        {
            get { return _selectedDataTypeView; }
            set
            {
                _selectedDataTypeView = value;
                RaisePropertyChanged("SelectedDataTypeView");
            }
        }

        /// <summary>
        /// 数据详细查看视图控件
        /// </summary>
        public object DataFileterView
        {
            get { return _dataFileterView; }
            set
            {
                _dataFileterView = value;
                RaisePropertyChanged("DataFileterView");
            }
        }

        /// <summary>
        /// True while a delayed ScanPercent notification is waiting; further sets in that window
        /// only store the value.
        /// </summary>
        private bool _isChanged = false;
        private double _scanPercent = 0.0;
        /// <summary>
        /// 扫描进度，只允许500ms更新一次
        /// </summary>
        public double ScanPercent
        {
            // The getter always returns the latest stored value, even while the view has not yet
            // been notified.
            get { return _scanPercent; }
            set
            {
                // The value is stored before the throttle check, so no update is lost; only the
                // notification is delayed.
                _scanPercent = value;

                // Throttles change notifications to at most one per 500 ms. Example: sets of 10 at
                // 0 ms, 20 at 100 ms and 30 at 300 ms give one notification near 500 ms, and the
                // view reads 30. A set at 600 ms starts a new window.
                if (_isChanged) return;
                _isChanged = true;

                // 设置延时
                Task.Run(() =>
                {
                    // Runs on a thread-pool thread, so the notification is raised off the caller's
                    // thread after the delay.
                    System.Threading.Thread.Sleep(500);
                    // The flag is cleared before raising, so a set that arrives while the
                    // notification is being handled opens a new window rather than being dropped.
                    _isChanged = false;
                    RaisePropertyChanged("ScanPercent");
                });
            }
        }

        /// <summary>
        /// Unlike ScanPercent, this percentage raises its notification on every set, with no
        /// throttling.
        /// </summary>
        private double _percentInternal;
        public double PercentInternal
        {
            get { return _percentInternal; }
            set
            {
                _percentInternal = value;
                RaisePropertyChanged("PercentInternal");
            }
        }

        /// <summary>
        /// 恢复到电脑的时候需要知道单个iphone/ipad的大小
        /// </summary>
        public long RecoverToPC_Size { get; set; }

        private string _title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        private string _sacnTitleKey;
        private string _sacnTitle;
        /// <summary>
        /// 扫描进度条显示
        /// </summary>
        public string SacnTitle
        {
            get
            {
                return _sacnTitle;
            }
            set
            {
                _sacnTitle = value;
                RaisePropertyChanged("SacnTitle");
            }
        }

        private int _findFileCount = 0;
        private string _findFileSize = "0B";
        /// <summary>
        /// 发现文件的个数
        /// </summary>
        public int FindFileCount
        {
            get { return _findFileCount; }
            set
            {
                _findFileCount = value;
                RaisePropertyChanged("FindFileCount");
            }
        }
        /// <summary>
        /// 临时存储找回文件大小的值
        /// </summary>
        public long _findFileSizeTmp = 0;

        /// <summary>
        /// 发现文件的大小
        /// </summary>
        public string FindFileSize
        {
            get { return _findFileSize; }
            set
            {
                _findFileSize = value;
                RaisePropertyChanged("FindFileSize");
            }
        }

        /// <summary>
        /// Built once when the instance is created, by formatting the language service's
        /// "FindItemsCount" string with "0B". It then keeps that text until the setter replaces it.
        /// </summary>
        string _findFileCountText = string.Format(AppService.Component.Components.LanSer.GetString("FindItemsCount"), "0B");
        /// <summary>
        /// 找到文件的格式文本
        /// </summary>
        public string FindFileCountText
        {
            get { return _findFileCountText; }
            set
            {
                _findFileCountText = value;
                RaisePropertyChanged("FindFileCountText");
            }
        }

        /// <summary>
        /// Same as above, but using the "FindSize" string, so the initial size text shows "0B".
        /// </summary>
        string _findFileSizeText = string.Format(AppService.Component.Components.LanSer.GetString("FindSize"), "0B");
        /// <summary>
        /// 发现文件大小文本
        /// </summary>
        public string FindFileSizeText
        {
            get { return _findFileSizeText; }
            set
            {
                _findFileSizeText = value;
                RaisePropertyChanged("FindFileSizeText");
            }
        }
        private string _fileSize;
        private ScanResultType _scanResult;
        /// <summary>
        /// 扫描结果
        /// </summary>
        public ScanResultType ScanResult
        {
            get { return _scanResult; }
            set
            {
                _scanResult = value;
                RaisePropertyChanged("ScanResult");
            }
        }

        /// <summary>
        /// Null means no recovery type has been chosen for the current device yet.
        /// </summary>
        private RecoverType? _currentRecoverType = null;
        /// <summary>
        /// 当前设备的恢复类型
        /// </summary>
        public RecoverType? CurrentRecoverType
        {
            get { return _currentRecoverType; }
            set
            {
                _currentRecoverType = value;
                RaisePropertyChanged("CurrentRecoverType");
            }
        }

        /// <summary>
        /// The collection instances are created up front, so bindings never see null unless a
        /// setter assigns null. Replacing a collection through its setter notifies the view of the
        /// new reference.
        /// </summary>
        private BindableCollection<RecoverType> _recoverTypes = new BindableCollection<RecoverType>();
        /// <summary>
        /// 可切换的扫描模式
        /// </summary>
        public BindableCollection<RecoverType> RecoverTypes
        {
            get { return _recoverTypes; }
            set
            {
                _recoverTypes = value;
                RaisePropertyChanged("RecoverTypes");
            }
        }


        private BindableCollection<DataModel> _dataTypeItems = new BindableCollection<DataModel>();
        /// <summary>
        /// 数据类型列表(左侧第一部分)
        /// </summary>
        public BindableCollection<DataModel> DataTypeItems
        {
            get { return _dataTypeItems; }
            set
            {
                _dataTypeItems = value;
                RaisePropertyChanged("DataTypeItems");
            }
        }
        private BindableCollection<DataModel> _threePartDataTypeItems = new BindableCollection<DataModel>();
        /// <summary>
        /// 数据类型列表(左侧第二部分)
        /// </summary>
        public BindableCollection<DataModel> ThreePartDataTypeItems
        {
            get { return _threePartDataTypeItems; }
            set
            {
                _threePartDataTypeItems = value;
                RaisePropertyChanged("ThreePartDataTypeItems");
            }
        }

        private DataModel _selectedModel;
        /// <summary>
        /// 当前选中类型Model信息
        /// </summary>
        public DataModel SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                _selectedModel = value;
                RaisePropertyChanged("SelectedModel");
            }
        }

        /// <summary>
        /// Starts unselected; the three states drive the top select-all button's checked, unchecked
        /// and mixed look.
        /// </summary>
        private DataSelectedType _selectAllSelectType = DataSelectedType.UnSelect;
        /// <summary>
        /// 顶部选择按钮，"全选，全不选,混合选择"
        /// </summary>
        public DataSelectedType SelectAllSelectType
        {
            get { return _selectAllSelectType; }
            set
            {
                _selectAllSelectType = value;
                RaisePropertyChanged("SelectAllSelectType");
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the button keeps its layout space while invisible.
        /// </summary>
        private Visibility _showRecoverToDeviceBtn = Visibility.Hidden;
        /// <summary>
        /// 是否显示恢复到设备
        /// </summary>
        public Visibility ShowRecoverToDeviceBtn
        {
            get { return _showRecoverToDeviceBtn; }
            set
            {
                _showRecoverToDeviceBtn = value;
                RaisePropertyChanged("ShowRecoverToDeviceBtn");
            }
        }

        private bool _isShowDataRevTip = false;
        /// <summary>
        /// 是否显示数据恢复Tip
        /// </summary>
        public bool IsShowDataRevTip
        {
            get { return _isShowDataRevTip; }
            set
            {
                _isShowDataRevTip = value;
                RaisePropertyChanged("IsShowDataRevTip");
            }
        }

        private bool _isShowiCloudList = false;
        public bool IsShowiCloudList
        {
            get { return _isShowiCloudList; }
            set
            {
                _isShowiCloudList = value;
                RaisePropertyChanged("IsShowiCloudList");
            }
        }

        private string _dataRevTipText;
        /// <summary>
        /// 数据恢复Tip文本显示
        /// </summary>
        public string DataRevTipText
        {
            get { return _dataRevTipText; }
            set
            {
                _dataRevTipText = value;
                RaisePropertyChanged("DataRevTipText");
            }
        }

        private bool _stopAnalysisBtnEnable = true;
        /// <summary>
        /// 扫描中停止按钮是否可用
        /// </summary>
        public bool StopAnalysisBtnEnable
        {
            get { return _stopAnalysisBtnEnable; }
            set
            {
                _stopAnalysisBtnEnable = value;
                RaisePropertyChanged("StopAnalysisBtnEnable");
            }
        }

        private string _scanDownDataTip = string.Empty;
        /// <summary>
        /// 扫描结果提示文本
        /// </summary>
        public string ScanDownDataTip
        {
            get { return _scanDownDataTip; }
            set
            {
                _scanDownDataTip = value;
                RaisePropertyChanged("ScanDownDataTip");
            }
        }


        private bool _isStopping = false;
        public bool IsStopping
        {
            get { return _isStopping; }
            set
            {
                _isStopping = value;
                RaisePropertyChanged("IsStopping");
            }
        }

        public bool IsReadCache = false;

        /// <summary>
        /// 按钮是否可用
        /// </summary>
        private bool _buttonsEnable = true;

        /// <summary>
        /// 按钮是否可用
        /// </summary>
        public bool ButtonsEnable
        {
            get { return _buttonsEnable; }
            set
            {
                _buttonsEnable = value;
                // Makes WPF re-query CanExecute on its commands, so buttons bound to commands
                // refresh their enabled state with this flag.
                CommandManager.InvalidateRequerySuggested();
                RaisePropertyChanged("ButtonsEnable");
            }
        }

        private bool _isClose = false;
        /// <summary>
        /// 是否关闭
        /// </summary>
        public bool IsClose
        {
            get { return _isClose; }
            set
            {
                _isClose = value;
                RaisePropertyChanged("IsClose");
            }
        }

        #endregion

        #region 命令


        /// <summary>
        /// Dialog showing progress while recovering to the computer.
        /// </summary>
        UltData.Dialogs.RecoverDataToPCDialog _recoverDlg = null;
        //进度框展示和定时器


        private System.Timers.Timer m_timer;
        /// <summary>
        /// Amount added to the progress value by the timer.
        /// </summary>
        private double m_dbIncreasedValue;
        /// <summary>
        /// Time at which the current recovery started.
        /// </summary>
        public DateTime _startRecover;
        public RelayCommand _closeTipCmd;
        /// <summary>
        /// Each command is created on first read and then reused, so every binding gets the same
        /// RelayCommand instance.
        /// </summary>
        public RelayCommand CloseTipCmd
        {
            get
            {
                if (_closeTipCmd == null)
                    _closeTipCmd = new RelayCommand(new Action<object>(CloseTip));
                return _closeTipCmd;
            }
        }
        private RelayCommand _backToHomeCommand;
        /// <summary>
        /// 返回首页控制按钮
        /// </summary>
        public RelayCommand BackToHomeCommand
        {
            get
            {
                if (_backToHomeCommand == null)
                    _backToHomeCommand = new RelayCommand(new Action<object>(BackToHome));
                return _backToHomeCommand;
            }
        }
        private RelayCommand _backToDataSelectCommand;
        /// <summary>
        /// 返回数据选择列表
        /// </summary>
        public RelayCommand BackToDataSelectCommand
        {
            get
            {
                if (_backToDataSelectCommand == null)
                    _backToDataSelectCommand = new RelayCommand(new Action<object>(BackToDataSelect));
                return _backToDataSelectCommand;
            }

        }
        private RelayCommand _recoverToDeviceCommand;
        /// <summary>
        /// 恢复到设备
        /// </summary>
        public RelayCommand RecoverToDeviceCommand
        {
            get
            {
                if (_recoverToDeviceCommand == null)
                    _recoverToDeviceCommand = new RelayCommand(new Action<object>(RecoverToDevice));
                return _recoverToDeviceCommand;
            }

        }
        private RelayCommand _recoverToPCCommand;
        private RelayCommand _recoverCommand;
        private RelayCommand _showSettingsCommand;
        private RelayCommand _switchViewCommand;
        private RelayCommand _closeDataRevCommand;
        private RelayCommand _showiCloudListCmd;
        private RelayCommand _selectAllTypeCommand;
        private RelayCommand _stopAnalyseDataCommand;
        #endregion

        #region 方法实现

        /// <summary>
        /// Private so that Instance is the only way to obtain the object; setup is delegated to
        /// Init.
        /// </summary>
        private DataManageVM()
        {
            Init();
        }

        /// <summary>
        /// Only sets IsClose; the bound view reacts to the change.
        /// </summary>
        private void CloseTip(object para)
        {
            IsClose = true;
        }

        private void BackToHome(object para)
        {
            // Asks for confirmation with "back" and "cancel" button texts; any result other than
            // Yes, including closing the box, leaves the screen unchanged.
            if (System.Windows.MessageBoxResult.Yes != TS.ControlLibV2.Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, AppService.Component.Components.LanSer.GetString("BackHomeTip2"), AppService.Component.Components.LanSer.GetString("BackHomeTip1"),
             MessageBoxButton.YesNo, MessageBoxImage.None, null, AppService.Component.Components.LanSer.GetString("btn_back"), AppService.Component.Components.LanSer.GetString("btn_cancel")))
            {
                return;
            }

            // Passes false as the flag. Navigation happens only when ClearAllData returns true;
            // otherwise the user stays on this screen.
            if (ClearAllData(false))
            {
                // Chooses the home page by mode. SystemRepair goes to the repair view and
                // IMBackupRestore to its own view. Backup and History share the backup home view.
                // Every other mode falls through to the general HomeView.
                if (DataRecoveryMode.SystemRepair.Equals(MainViewModel.Instance.DataRecoveryMode))
                {
                    MainViewModel.Instance.Switch(DevicePageToken.SystemRepairView);

                }
                else if (DataRecoveryMode.IMBackupRestore.Equals(MainViewModel.Instance.DataRecoveryMode))
                {
                    MainViewModel.Instance.Switch(DevicePageToken.BackupRestoreView);
                }
                else if (DataRecoveryMode.Backup.Equals(MainViewModel.Instance.DataRecoveryMode) || DataRecoveryMode.History.Equals(MainViewModel.Instance.DataRecoveryMode))
                {
                    MainViewModel.Instance.Switch(DevicePageToken.BackupHomeView);
                }
                else
                {
                    MainViewModel.Instance.Switch(DevicePageToken.HomeView);
                }
                // Runs after any of the four branches, so the main window always shows the shared
                // main view once a page token has been switched.
                MainViewModel.Instance.MainView = CommonVar.MainView;
            }
        }

        /// <summary>
        /// Returns to the data-selection step for the current recovery mode after ClearAllData
        /// allows it.
        /// </summary>
        private void BackToDataSelect(object para)
        {
            bool iCloudFlag = false;
            // para must be null or a boxed int. A value of 1 sets the flag, while null or any
            // other int leaves it false. A non-int parameter, such as a string from XAML, makes
            // the cast below throw.
            if (para == null)
            {
                iCloudFlag = false;
            }
            else if (((int)para) == 1)
            {
                iCloudFlag = true;
            }
            // The flag is passed to ClearAllData. If it returns false, nothing is navigated.
            if (ClearAllData(iCloudFlag))
            {
                // Only three modes are handled; in any other mode the data is cleared but the
                // current view stays.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    RecoveryModeVM.Instance.AutoShowView(false);
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                {
                    // Data types are re-initialised before a new DataSelectView is bound to the
                    // shared DataSelectVM, so the list is fresh on return.
                    DataSelectVM.Instance.InitDataType();
                    MainViewModel.Instance.MainView = new UltData.Views.Manager.DataSelectView() { DataContext = DataSelectVM.Instance };
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                {
                    // DataDisplayFrom of 1 means the data came from backup history, so the
                    // selected item returns to history viewing. Any other value returns it to the
                    // ready-to-back-up state.
                    if (IMBackRestoreVM.Instance.DataDisplayFrom == 1)//备份历史
                    {

                        IMBackRestoreVM.Instance.SelectedItem.State = BackUpOrRestoreState.ViewBackupHistory;
                    }
                    else
                    {
                        IMBackRestoreVM.Instance.SelectedItem.State = BackUpOrRestoreState.ReadyToBackUp;
                    }
                    // The new view is bound to the selected item rather than to IMBackRestoreVM
                    // itself, so the State set just above decides what it shows.
                    MainViewModel.Instance.MainView = new UltData.Views.Manager.IMBackRestore.IMBackupRestoreView() { DataContext = IMBackRestoreVM.Instance.SelectedItem };
                }
            }
        }

        #endregion

    }
}
