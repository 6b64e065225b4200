/*
 * View model for the page where the user picks which data types to scan or recover, used in
 * device, iTunes-backup and backup modes. A single shared instance is created lazily through
 * Instance: the constructor runs InitDataType and the getter then calls Init, all under a lock.
 * The view binds to its properties, which mostly raise change notifications, and to commands that
 * are built on first access. When the page loads, LoadAndInit restores the controls, applies a
 * type selection, and sets the device name and back button for the current DataRecoveryMode. A
 * language change re-localizes the title and every item name on the UI thread, and SendselectGA
 * reports the selected types to analytics.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows;
using TS.ControlLibV2.Commands;
using TS.Foundation;
using TS.Foundation.Data.Backup;
using TS.Foundation.Data.Device;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Service.Core;
using UltData.Enum;
using UltData.Helper;
using UltData.Model;
using UltData.Themes.Controls;
using System.Diagnostics;
using UltData.Dialogs;
using UltData.Manager;
using UltDataLibs.DataAnalysis;
using UltDataLibs.iCloudWrapper;
using TS.MvvmLight.Command;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, IProgressor,
        IHandle<iTunesBackupDecryptBeginMessage>,
        IHandle<iTunesBackupDecryptEndMessage>,
        IHandle<iTunesBackupDecryptProgressMessage>,
        IHandle<iTunesBackupDecryptErrorMessage>
    {
        private ILanguageService LanService;
        private ShowInputPwdDialog inputPwdDialog;
        private RemoveDeviceBackupPwd removeDeviceBackupPwdDialog;
        private OkMessageDialogCustom _okMessageDialogCustom;

        /// <summary>
        /// Backing field for the Instance singleton; it is only assigned inside the lock in the
        /// Instance getter.
        /// </summary>
        private static DataSelectVM _instance;

        private List<NetworkFileInfo> _allNetworkFiles; 
        /// <summary>
        /// 记录开始分析是的时间
        /// </summary>
        public DateTime startTime;

        /// <summary>
        /// 记录结束时分析时的时间
        /// </summary>
        private DateTime endTime;

        public DateTime stratInsTime;

        /// <summary>
        /// 记录开始备份时的时间
        /// </summary>
        private DateTime _startBackupTime;

        /// <summary>
        /// 记录结束分析时的时间
        /// </summary>
        private DateTime _endAnalysisTime;

        private string _errorCode;
        private int _insImageNum;
        private int _insVideoNum;
        private int _insAudioNum;


        #region 属性字段
        private string _deviceName;
        private double _analysisPercent;
        private Visibility _analysisVisibility;
        private Visibility _buttonVisibility;
        private Visibility _backBtnVisible;
        /// <summary>
        /// Starts at -1, which is outside the 0–3 values listed on BackupSolution, and keeps that
        /// value until the property setter is first used.
        /// </summary>
        private int _backupSolution = -1;
        private bool _canExportVoiceMemo = true;
        private bool _enableScanBtn = true;

        private BindableCollection<DataModel> _dataTypeItems;
        private BindableCollection<DataModel> _threePartDataTypeItems;

        /// <summary>
        /// Both finished flags start true, so before any analysis runs the page treats the whole
        /// analysis and the data-analysis stage as already finished.
        /// </summary>
        private bool _analysisFinished = true;//整个分析是否完成
        private bool _analysisFinished_Dll = true;//数据分析完成

        private bool _backupFinished = true;
        private DataSelectedType _videoPhotoSelectType = DataSelectedType.UnSelect;
        private DataSelectedType _smsCallHistorySelectType = DataSelectedType.UnSelect;
        private DataSelectedType _memOtherSelectType = DataSelectedType.UnSelect;
        private DataSelectedType _thirdPartAppSelectType = DataSelectedType.UnSelect;

        /// <summary>
        /// Public list that starts empty rather than null, so callers can add or enumerate without
        /// a null check.
        /// </summary>
        public List<BackupOptionType> _selectTypes = new List<BackupOptionType>();

        private List<EnumScanType> _scanDataTypeIOS13;
        private List<EnumScanType> _scanDataTypeOthers;
        private System.Timers.Timer m_timer;
        #endregion

        private TS.Service.ApplicationContext _AppContext;
        private iTunesBackupDecrypter _iTunesBackupDecrypter;
        private ILanguageService _languageSer;
        private DataAnalysisHelper analysisHelperSolution2;
        /// <summary>
        /// Reset to false each time the page loads in LoadAndInit, so a decrypt-end flag from an
        /// earlier run does not carry over to the next one.
        /// </summary>
        private bool ReceiveDecryptEnd;

        /// <summary>
        /// Per-category item counters shared as internal fields; any code in the assembly can read
        /// or overwrite them directly, without change notification.
        /// </summary>
        internal int countVoiceMemo;
        internal int countCalculator;
        internal int countCalculatorMathNotes;
        internal int countVoiceMail;
        internal int countSafariHistory;
        internal int countSafariBookmark;
        internal int countViberCall;
        internal int countCallHistory;
        internal int countFaceTime;
        internal int countCallHisPhoneNumber;
        internal int countFaceTimePhoneNumber;
        internal int countAttWhatsApp;
        internal int countAttKakaoTalk;
        internal int countAttInstagram;
        internal int countAttLine;
        internal int countAttKik;
        internal int countAttViber;
        internal int countAttWeChat;
        internal int countAppPhoto;
        internal int countAppVideo;
        internal int countAppAudio;
        internal int countAppDocument;
        internal int countAttSMS;
        internal int countNotesAttachments;
        internal int countAttReminder;
        internal int countCalculatorAttachments;
        internal int countCallRecordingAttachments;
        internal int countAttCalendar;
        internal int countWeChatAccount;
        internal int smsCount;
        internal int countSMSPhoneNumber;
        internal int countCalendar;
        internal int countCalAttach;
        internal int countCalAttachInvalid;
        internal int countCalAttachNoPath;
        internal int countMessenger;
        internal int contactCount;
        internal int countPhotos;
        internal int countPhotosDelete;
        internal int countPhotoVideos;
        internal int countPhotoVideosDelete;
        private int count;
        internal int countNotes;
        internal int countCallRecording;
        internal int countReminders;
        internal int countViberMsg;
        internal int countWhatsapp;
        internal int countKakaoTalk;
        internal int countKik;
        internal int countLine;
        internal int countInstagram;

        private RelayCommand _selectAllThirdDataTypeCommand;
        private RelayCommand _selectSysAppCommand;
        private RelayCommand _selectThirdAppCommand;
        private RelayCommand _videoPhotoSelectAllCommand;
        private RelayCommand _smsCallHistorySelectAllCommand;
        private RelayCommand _memOtherSelectAllCommand;

        /// <summary>
        /// Thread-safe queue, so producer and consumer threads can enqueue and dequeue nodes
        /// without extra locking.
        /// </summary>
        private ConcurrentQueue<iCloudNode> _nodes = new ConcurrentQueue<iCloudNode>();

        private string titleString = string.Empty;

        /// <summary>
        /// Maps each recovery mode to the page the Back button returns to. Only these three modes
        /// have entries, so in any other mode (for example FromiCloud) BackBtnClick takes its
        /// fallback path instead.
        /// </summary>
        private ConcurrentDictionary<DataRecoveryMode, DevicePageToken> _backViews =
            new ConcurrentDictionary<DataRecoveryMode, DevicePageToken>()
            {
                [DataRecoveryMode.FromDevice] = DevicePageToken.HomeView,
                [DataRecoveryMode.FromiTunes] = DevicePageToken.iTunesBackupListView,
                [DataRecoveryMode.Backup] = DevicePageToken.BackupHomeView
            };

        /// <summary>
        /// Lazily creates the shared instance with double-checked locking: the private constructor
        /// runs first (calling InitDataType), then Init runs once, before the lock is released.
        /// </summary>
        public static DataSelectVM Instance
        {
            get
            {
                // The outer check skips the lock on every call after the instance exists.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one was waiting.
                        if (_instance == null)
                        {
                            _instance = new DataSelectVM();
                            _instance.Init();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to get an object; InitDataType therefore always
        /// runs before Init.
        /// </summary>
        private DataSelectVM()
        {
            InitDataType();
        }

        #region properties
        /// <summary>
        /// Created empty at construction, so it is never null unless something assigns null to it.
        /// </summary>
        internal List<StructPhotoData> LocalPhotos = new List<StructPhotoData>();

        public int m_UndoneTasks;

        /// <summary>
        /// 获取或设置设备昵称
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; RaisePropertyChanged("DeviceName"); }
        }

        public string FolderToAnalysis { get; set; }

        public string iTunesBackupUUID { get; set; }
        public string scanCommandParam { get; set; }

        /// <summary>
        /// 0不能运行导出备份
        /// 1恢复到手机
        /// 2备份到pc
        /// 3恢复到手机+备份到pc
        /// </summary>
        public int BackupSolution
        {
            get { return _backupSolution; }
            set
            {
                _backupSolution = value;
                RaisePropertyChanged("BackupSolution");
            }
        }
        /// <summary>
        /// The setter does not raise PropertyChanged, so a bound view does not refresh when this
        /// value changes after binding.
        /// </summary>
        public bool CanExportVoiceMemo
        {
            get { return _canExportVoiceMemo; }
            set { _canExportVoiceMemo = value; }
        }
        public double AnalysisPercent
        {
            get { return _analysisPercent; }
            set
            {
                _analysisPercent = value;
                RaisePropertyChanged("AnalysisPercent");
            }
        }
        public Visibility AnalysisVisibility
        {
            get { return _analysisVisibility; }
            set
            {
                _analysisVisibility = value;
                RaisePropertyChanged("AnalysisVisibility");
            }
        }
        public Visibility ButtonVisibility
        {
            get { return _buttonVisibility; }
            set
            {
                _buttonVisibility = value;
                RaisePropertyChanged("ButtonVisibility");
            }
        }
        public bool EnableScanBtn
        {
            get { return _enableScanBtn; }
            set
            {
                _enableScanBtn = value;
                RaisePropertyChanged("EnableScanBtn");
            }
        }
        public Visibility BackBtnVisible
        {
            get { return _backBtnVisible; }
            set
            {
                _backBtnVisible = value;
                RaisePropertyChanged("BackBtnVisible");
            }
        }

        public bool AnalysisFinished
        {
            get { return _analysisFinished; }
            set
            {
                _analysisFinished = value;
                RaisePropertyChanged("AnalysisFinished");
            }
        }

        /// <summary>
        /// Dll里的数据分析是否已经完成
        /// </summary>
        public bool AnalysisFinished_Dll
        {
            get { return _analysisFinished_Dll; }
            set
            {
                _analysisFinished_Dll = value;
                RaisePropertyChanged("AnalysisFinished_Dll");
            }
        }

        public bool BackupFinished
        {
            get { return _backupFinished; }
            set
            {
                _backupFinished = value;
                RaisePropertyChanged("BackupFinished");
            }
        }

        /// <summary>
        /// 视频照片一级默认选择
        /// </summary>
        public DataSelectedType VideoPhotoSelectType
        {
            get { return _videoPhotoSelectType; }
            set { _videoPhotoSelectType = value; RaisePropertyChanged("VideoPhotoSelectType"); }
        }

        /// <summary>
        /// 短信通话记录一级默认选择
        /// </summary>
        public DataSelectedType SmsCallHistorySelectType
        {
            get { return _smsCallHistorySelectType; }
            set { _smsCallHistorySelectType = value; RaisePropertyChanged("SmsCallHistorySelectType"); }
        }

        /// <summary>
        /// 备忘录其他一级默认选择
        /// </summary>
        public DataSelectedType MemOtherSelectType
        {
            get { return _memOtherSelectType; }
            set { _memOtherSelectType = value; RaisePropertyChanged("MemOtherSelectType"); }
        }

        /// <summary>
        /// 第三方应用附件一级默认选择
        /// </summary>
        public DataSelectedType ThirdPartAppSelectType
        {
            get { return _thirdPartAppSelectType; }
            set { _thirdPartAppSelectType = value; RaisePropertyChanged("ThirdPartAppSelectType"); }
        }

        public BindableCollection<DataModel> DataTypeItems
        {
            get { return _dataTypeItems; }
            set { _dataTypeItems = value; RaisePropertyChanged("DataTypeItems"); }
        }

        public BindableCollection<DataModel> ThreePartDataTypeItems
        {
            get { return _threePartDataTypeItems; }
            set { _threePartDataTypeItems = value; RaisePropertyChanged("ThreePartDataTypeItems"); }
        }

        /// <summary>
        /// iOS12.2开始的扫描类型
        /// </summary>
        public List<EnumScanType> ScanDataTypeIOS13
        {
            get { return _scanDataTypeIOS13; }
            set { _scanDataTypeIOS13 = value; RaisePropertyChanged("ScanDataTypeIOS13"); }
        }

        /// <summary>
        /// iOS5-iOS12的扫描类型
        /// </summary>
        public List<EnumScanType> ScanDataTypeOthers
        {
            get { return _scanDataTypeOthers; }
            set { _scanDataTypeOthers = value; RaisePropertyChanged("ScanDataTypeOthers"); }
        }

        uint m_iSecondDataType { get; set; }

        /// <summary>
        /// 是否停止分析
        /// </summary>
        public bool m_bStopped { get; set; }

        string m_strPwd { get; set; }

        DateTime m_dtDeviceStartScan { get; set; }

        public bool m_bHaveExportPhoto { get; set; }

        public bool m_bHaveExportVoiceMemo { get; set; }

        /// <summary>
        /// 判断视频是否导出成功
        /// </summary>
        public bool m_bHaveExportTvVideos { get; set; }

        /// <summary>
        /// 判断音乐是否导出成功
        /// </summary>
        public bool m_bHaveExportMusic { get; set; }

        /// <summary>
        /// 电视视频导出以后的路径
        /// </summary>
        public string TvVideoPath { get; set; }

        /// <summary>
        /// 是否iOS13为高版本
        /// </summary>
        public bool m_bOverIOS13 { get; set; }

        /// <summary>
        /// 分析是否有异常信息
        /// </summary>
        public int m_iAnalysisError { get; set; }

        /// <summary>
        /// 判断电脑空间是否足够
        /// </summary>
        public bool m_bPCSpaceNotEnough { get; set; }

        /// <summary>
        /// 判断是否是点击了【停止导出】
        /// </summary>
        public bool m_bStopExport { get; set; }


        /// <summary>
        /// 判断是否正在导出
        /// </summary>
        public bool m_bIsExporting { get; set; }
        /// <summary>
        /// 主窗体标题
        /// </summary>
        public string TitleString
        {
            get { return titleString; }
            set
            {
                titleString = value;
                RaisePropertyChanged("TitleString");
            }
        }

        /// <summary>
        /// 主页上第一次点击扫描时设备是哪些类型（第一次扫描）
        /// </summary>
        public uint m_uiDeviceTypes { get; set; }

        /// <summary>
        /// 主页上第一次点击扫描时iTunesBackUp是哪些类型（第一次扫描）
        /// </summary>
        public uint m_uiiTunesTypes { get; set; }

        /// <summary>
        /// 备份成功后的路径
        /// </summary>
        public string FinalBackupPath { get; set; }

        /// <summary>
        /// 进度条最大阶段实际进度
        /// </summary>
        double m_dbStageMaxProgressValue { get; set; }

        /// <summary>
        /// Plain stored reference with no change notification; it is only kept here so other code
        /// can read it back.
        /// </summary>
        private object objSender;
        /// <summary>
        /// 视图的DataContext
        /// </summary>
        public object ObjSender
        {
            get { return objSender; }
            set { objSender = value; }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command below is created on the first get and cached, so the binding always
        /// receives the same RelayCommand instance.
        /// </summary>
        private RelayCommand _backToHomeCommand;
        /// <summary>
        /// 回到大首页
        /// </summary>
        public RelayCommand BackToHomeCommand
        {
            get
            {
                if (_backToHomeCommand == null)
                {
                    _backToHomeCommand = new RelayCommand((para) => BackToHome(para));
                }
                return _backToHomeCommand;
            }
        }
        /// <summary>
        /// The parameter is ignored; the page always goes to HomeView, whatever the current
        /// recovery mode.
        /// </summary>
        private void BackToHome(object para)
        {
            MainViewModel.Instance.Switch(DevicePageToken.HomeView);
        }

        private RelayCommand _backCommand;
        /// <summary>
        /// 返回到所选设备的主页
        /// </summary>
        public RelayCommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                {
                    _backCommand = new RelayCommand((para) => BackBtnClick(para));
                }
                return _backCommand;
            }
        }

        /// <summary>
        /// Looks up the back target for the current mode. For example, FromiTunes switches to
        /// iTunesBackupListView. A mode with no entry skips Switch entirely and assigns
        /// CommonVar.MainView directly.
        /// </summary>
        private void BackBtnClick(object para)
        {
            if (!_backViews.TryGetValue(MainViewModel.Instance.DataRecoveryMode, out var view))
            {
                MainViewModel.Instance.MainView = CommonVar.MainView;
                return;
            }

            MainViewModel.Instance.Switch(view);
        }

        private RelayCommand _loadedCommand;
        /// <summary>
        /// 载入数据
        /// </summary>
        public RelayCommand LoadedCommand
        {
            get
            {
                if (_loadedCommand == null)
                {
                    _loadedCommand = new RelayCommand((para) => LoadAndInit(para));
                }
                return _loadedCommand;
            }
        }
        /// <summary>
        /// Runs when the view loads. It resets the controls, chooses which items start selected,
        /// clears the decrypt-end flag, and sets the device name and back-button visibility for the
        /// current mode.
        /// </summary>
        private void LoadAndInit(object para)
        {
            RestoreCtrl();
            // When IsOneSwitch is true, the selection step is skipped and whatever is currently
            // selected stays as it is.
            if (!MainViewModel.Instance.IsOneSwitch)
            {
                // object.Equals boxes both enum values and compares them. When no specific app
                // type was requested (the value equals the enum default), ReadCurTypes handles the
                // selection; otherwise only the requested third-party item is selected.
                if (object.Equals(default(BackupOptionType), MainViewModel.Instance.ScanAppType))
                {
                    ReadCurTypes();
                }
                else
                {
                    // Every item in both lists is deselected first, so the requested app ends up
                    // as the only selected entry.
                    foreach (var item in DataTypeItems)
                        item.IsSelected = false;

                    foreach (var item in ThreePartDataTypeItems)
                        item.IsSelected = false;

                    // If no third-party item has the requested DataType, nothing is selected.
                    // DataSelectTypeFilt still runs and the group is still marked PartSelect.
                    var curType1 = ThreePartDataTypeItems.FirstOrDefault(x => x.DataType == MainViewModel.Instance.ScanAppType);
                    if (curType1 != null)
                    {
                        curType1.IsSelected = true;
                        curType1.IsNewAppFlag = true;
                    }
                    DataSelectTypeFilt();
                    // Set to PartSelect unconditionally, after the filter and whether or not a
                    // matching item was found.
                    ThirdPartAppSelectType = DataSelectedType.PartSelect;
                }
            }

            ReceiveDecryptEnd = false;

            #region StatusChanged

            // Device and Backup modes take the display name from DeviceManager. They also store a
            // second model string on DataRecoverVM, falling back to "iOS" when that string is null
            // and otherwise replacing characters through FilePathHelper.ReplaceInvalidChars with
            // "_".
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice
                || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.Backup)
            {
                // The back button is hidden here, even though _backViews has entries for
                // FromDevice and Backup, so BackCommand is not reachable from the view in these
                // modes.
                BackBtnVisible = Visibility.Hidden;
                DeviceName = DeviceManager.GetInstance().GetCurDeviceModel(3);

                var temp = DeviceManager.GetInstance().GetCurDeviceModel(1);
                DataRecoverVM.Instance.strDeviceName = temp == null ? "iOS" : FilePathHelper.ReplaceInvalidChars(temp, "_");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                // iTunes mode reuses the name already stored on DataRecoverVM rather than querying
                // the device, and shows the back button.
                DeviceName = DataRecoverVM.Instance.strDeviceName;
                BackBtnVisible = Visibility.Visible;
            }

            
            else
            {
                // Any other mode, such as FromiCloud, clears the device name and shows the back
                // button.
                DeviceName = string.Empty;
                BackBtnVisible = Visibility.Visible;
            }

            #endregion
        }


        private RelayCommand titleTextInitCommand;

        public RelayCommand TitleTextInitCommand
        {
            get
            {
                if (titleTextInitCommand == null)
                {
                    titleTextInitCommand = new RelayCommand(para => InitTitle(para));
                }
                return titleTextInitCommand;
            }
        }

        /// <summary>
        /// Only FromDevice and FromiTunes assign TitleString, and both use the same resource key;
        /// in any other mode the previous title stays. FromDevice also fills DeviceName when it is
        /// null or empty.
        /// </summary>
        private void InitTitle(object para)
        {
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                if (string.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = DeviceManager.GetInstance().GetCurDeviceModel(3);
                }
                TitleString = Components.LanSer.GetString("RecoveriTunes_Select_DataType");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                TitleString = Components.LanSer.GetString("RecoveriTunes_Select_DataType");
            }

          
        }


        /// <summary>
        /// InitTitle runs on the calling thread. The item names are then reassigned on the UI
        /// thread, because DataModel objects are bound to the view.
        /// </summary>
        public void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            InitTitle(this);

            Execute.OnUIThread(() =>
            {
                #region DataItem
                // A null list is skipped. Items whose SwitchType has no case here keep their
                // existing TypeName.
                if (DataTypeItems != null)
                {
                    foreach (var sel in DataTypeItems)
                    {
                        switch (sel.SwitchType)
                        {
                            case DataManageType.Photos:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Photo");
                                break;
                            case DataManageType.PhotoVideo:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_PhotoVideo");
                                break;
                            case DataManageType.Videos:
                                sel.TypeName = Components.LanSer.GetString("TvVideo");
                                break;
                            case DataManageType.Music:
                                sel.TypeName = Components.LanSer.GetString("MusicAudio");
                                break;
                            case DataManageType.Contacts:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Contacts");
                                break;
                            case DataManageType.Messages:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Messages");
                                break;
                            case DataManageType.CallHistory:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_CallHistory");
                                break;
                            case DataManageType.Voicemails:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Voicemail");
                                break;
                            case DataManageType.VoiceMemos:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_VoiceMemos");
                                break;
                            case DataManageType.Notes:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Notes");
                                break;
                            case DataManageType.Reminders:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Reminders");
                                break;
                            case DataManageType.Calendars:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Calendar");
                                break;
                            case DataManageType.SafariHistory:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_SafariHistory");
                                break;
                            case DataManageType.Bookmarks:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_SafariBookmarks");
                                break;
                            case DataManageType.FaceTime:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_FaceTime");
                                break;
                            case DataManageType.Calculator:
                                sel.TypeName = Components.LanSer.GetString("Calculator");
                                break;
                            case DataManageType.CalculatorMathNotes:
                                sel.TypeName = Components.LanSer.GetString("CalculatorMathNotes");
                                break;
                            case DataManageType.CalculatorAttachement:
                                sel.TypeName = Components.LanSer.GetString("CalculatorAttachement");
                                break;
                            case DataManageType.CallRecording:
                                sel.TypeName = Components.LanSer.GetString("CallRecording");
                                break;
                            case DataManageType.CallRecordingAttachment:
                                sel.TypeName = Components.LanSer.GetString("CallRecordingAttachment");
                                break;
                            default:
                                break;
                        }
                    }
                }
                #endregion

                #region ThreeItem
                // Same pattern for the third-party list: a null collection is skipped, and items
                // whose SwitchType has no case keep their current name.
                if (ThreePartDataTypeItems != null)
                {
                    foreach (var sel in ThreePartDataTypeItems)
                    {
                        switch (sel.SwitchType)
                        {
                            case DataManageType.AppPhotos:
                                sel.TypeName = Components.LanSer.GetString("other_apps");
                                break;
                            case DataManageType.AppVideos:
                                sel.TypeName = Components.LanSer.GetString("other_app_vidoes");
                                break;
                            case DataManageType.AppAudios:
                                sel.TypeName = Components.LanSer.GetString("other_app_audio");
                                break;
                            case DataManageType.AppDocuments:
                                sel.TypeName = Components.LanSer.GetString("other_app_documents");
                                break;
                            case DataManageType.WhatsApp:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_WhatsApp");
                                break;
                            case DataManageType.Viber:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Viber");
                                break;
                            case DataManageType.Line:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Line");
                                break;
                            case DataManageType.Messenger:
                                sel.TypeName = Components.LanSer.GetString("ListView_Parameter_Messenger");
                                break;
                            case DataManageType.WeChat:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_WeChat");
                                break;
                            case DataManageType.Instagram:
                                sel.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Instagram");
                                break;
                            default:
                                break;
                        }
                    }
                }
                #endregion

                return;
            });
        }
        #endregion

        #region 备份/导入备份历史记录

        /// <summary>
        /// Unlike the other commands, a new RelayCommand is built on every get instead of being
        /// cached.
        /// </summary>
        public TS.MvvmLight.Command.RelayCommand BackupHistoryCmd
        {
            get
            {
                return new TS.MvvmLight.Command.RelayCommand(BackupHistory);
            }
        }

        private void BackupHistory()
        {
            MainViewModel.Instance.Switch(DevicePageToken.BackupHistoryView);
        }
        #endregion

        #region 扫描数据

        private RelayCommand _scanDataCommand;

        public RelayCommand ScanDataCommand
        {
            get
            {
                if (_scanDataCommand == null)
                {
                    _scanDataCommand = new RelayCommand((para) => ScanData(para));
                }
                return _scanDataCommand;
            }
        }

        

        /// <summary>
        /// Sends one analytics event for the current selection. The action is derived from the
        /// mode, and the label lists the selected types from both lists.
        /// </summary>
        private void SendselectGA()
        {
            // Device is the starting value, so any mode not matched below (for example Backup) is
            // reported as Device.
            GAction gaenum = GAction.Device;//这里发送按钮选择的数据
            List<string> strDataType = new List<string>();
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                gaenum = GAction.Device;
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                gaenum = GAction.iTunesBackup;
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                gaenum = GAction.iCloud;
            }
            // When the list is null, ?.Count yields null and the comparison with 0 is false, so
            // the loop is skipped instead of throwing.
            if (DataTypeItems?.Count > 0)
            {
                foreach (var item in DataTypeItems)
                {
                    if (item.IsSelected)
                    {
                        // The enum name of each selected item's DataType is collected, first from
                        // the system list and then from the third-party list, in display order.
                        strDataType.Add(item.DataType.ToString());
                    }
                }
            }

            if (ThreePartDataTypeItems?.Count > 0)
            {
                foreach (var item in ThreePartDataTypeItems)
                {
                    if (item.IsSelected)
                    {
                        strDataType.Add(item.DataType.ToString());
                    }
                }
            }
            // The names are joined with the ideographic comma "、". For example, two selected items
            // whose types are A and B give "A、B". If nothing is selected, the event is still sent
            // with an empty label.
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SelectData, gaenum, string.Join("、", strDataType));

        }

        #endregion
    }
}
