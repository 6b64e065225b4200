/*
 * Drives the iCloud recovery page. It keeps a list of six selectable data categories and queries
 * each category's item count through the signed-in iCloud object. On download it creates a
 * timestamped folder, starts an analysis scan on a background task and switches the main view to
 * the data management page. Analysis events from the iCloud object become library record
 * structures, which go to DataSelectVM one at a time or in batches and are also written to
 * numbered JSON cache files indexed in UICache_ALL.json when the scan finishes. LoadLocalCache
 * later replays such a folder through the same DataSelectVM calls. The singleton must be reached
 * through Instance, which fills the category list and subscribes the event handlers before first
 * use.
 */
using DeviceProcessor.iCloud.Enums.Interlayers;
using DeviceProcessor.Bases;
using DeviceProcessor.EventArgs;
using DeviceProcessor.Models.Converts;
using DeviceProcessor.Models.Infos.Interlayers;
using DeviceProcessor.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Command;
using UltData.Manager;
using UltData.ViewModels.Activity;
using UltDataLibs.DataAnalysis;
using UltData.Enum;
using UltData.Helper;
using UltData.Model;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Themes.Controls;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using TS.Common.Helper;
using TS.Foundation.Data.Backup;
using DeviceProcessor.Enums.Interlayers;

namespace UltData.ViewModels.RecoverFromiCloud
{
    /// <summary>
    /// View model for the iCloud data selection step. It reads and writes state on other singletons
    /// such as SignIniCloudVM, iCloudListVM, DataSelectVM and DataManageVM rather than owning that
    /// state.
    /// </summary>
    public class iCloudDataSelectVM : ViewModelBase
    {
        /// <summary>
        /// Static lock object that guards creation of the shared instance.
        /// </summary>
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Backing field for Instance. It stays null until the first read of Instance.
        /// </summary>
        private static iCloudDataSelectVM _instance;

        /// <summary>
        /// Lazily created shared instance. Other view models reach this class through it.
        /// </summary>
        public static iCloudDataSelectVM Instance
        {
            get
            {
                // The unlocked null check avoids taking the lock on every read once the instance
                // exists.
                if (_instance == null)
                {
                    // Serialises first-time creation so that concurrent first readers do not each
                    // build an instance.
                    lock (_lockObj)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited.
                        if (_instance == null)
                        {
                            // The instance is assigned before the two init calls run.
                            _instance = new iCloudDataSelectVM();
                            // Fills DataTypes with the six categories and hooks the save action
                            // and the language-change handler.
                            _instance.InitDataTypes();
                            // Subscribes the analysis event handlers on the shared iCloud object.
                            // The handlers depend on it, so without this call no scan results
                            // would reach this class.
                            _instance.InitDataActionRecieved();
                        }
                    }
                }

                return _instance;
            }
        }

        public iCloudDataSelectVM()
        {
        }

        #region 数据

        //下载或扫描是否处理完毕
        public bool IsDownloadOrScanComplete { get; set; } = true;

        /// <summary>
        /// Delegate that InitDataTypes wires to ICloudDataSelectVM_SaveDownLoadDataAction. Invoking
        /// it records the finished download in the iCloud backup list.
        /// </summary>
        public Action SaveDownLoadDataAction;

        /// <summary>
        /// Language service fetched from IoC in InitDataTypes. It stays null if IoC returns none,
        /// in which case no language handler is attached.
        /// </summary>
        private ILanguageService _languageSer;

        /// <summary>
        /// Account name of the signed-in user. It names the download folder, the data manage title
        /// and the saved backup entry.
        /// </summary>
        private string _userName;

        /// <summary>
        /// Setting a different name reloads the backup list for the new account before the change
        /// is raised.
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                // Assigning the same value returns early, so the backup list is not reloaded
                // needlessly.
                if (_userName == value) return;
                _userName = value;

                //获取列表
                iCloudListVM.Instance.InitBackupList();

                RaisePropertyChanged("UserName");
            }
        }

        private bool _isShowiCloudList = false;

        public bool IsShowiCloudList
        {
            get
            {
                return _isShowiCloudList;
            }

            set
            {
                // Raises the change notification on every set, even when the value is unchanged.
                _isShowiCloudList = value;
                RaisePropertyChanged("IsShowiCloudList");
            }
        }

        private bool _canDownLoadiCloudData = false;

        /// <summary>
        /// Bound to the download button's enabled state. The Refresh continuation recomputes it
        /// from CanDownLoadiCloudDataCommand once counting finishes.
        /// </summary>
        public bool CanDownLoadiCloudData
        {
            get
            {
                return _canDownLoadiCloudData;
            }

            set
            {
                _canDownLoadiCloudData = value;
                RaisePropertyChanged("CanDownLoadiCloudData");
            }
        }

        private bool _canRefresh = false;

        /// <summary>
        /// Bound to the refresh button's enabled state. Refresh clears it while counting and sets
        /// it again from CanRefreshCmd.
        /// </summary>
        public bool CanRefresh
        {
            get
            {
                return _canRefresh;
            }

            set
            {
                _canRefresh = value;
                RaisePropertyChanged("CanRefresh");
            }
        }
        /// <summary>
        /// Backing collection for the selectable categories. InitDataTypes creates it on first use
        /// and clears and refills it on later calls.
        /// </summary>
        private BindableCollection<UltData.ViewModels.RecoverFromDevice.DataModel> _dataTypes;

        /// <summary>
        /// The select page's category items. Select, refresh and download all read IsSelected,
        /// IsLoading and Count from these objects.
        /// </summary>
        public BindableCollection<UltData.ViewModels.RecoverFromDevice.DataModel> DataTypes
        {
            get
            {
                return _dataTypes;
            }

            set
            {
                _dataTypes = value;
                RaisePropertyChanged("DataTypes");
            }
        }

        /// <summary>
        /// Tri-state for the select-all checkbox. It starts as AllSelect even though InitDataTypes
        /// selects only the iCloud drive item.
        /// </summary>
        private UltData.Enum.DataSelectedType _allSelectedType = UltData.Enum.DataSelectedType.AllSelect;

        public UltData.Enum.DataSelectedType AllSelectedType
        {
            get
            {
                return _allSelectedType;
            }

            set
            {
                _allSelectedType = value;
                RaisePropertyChanged("AllSelectedType");
            }
        }

        /// <summary>
        /// Stop flag. Stop sets it and DownLoadiCloudData clears it. QueryDownload, LoadLocalCache
        /// and Wrapper_eventAllTypeFinish check it to cut work short or choose the stop branch.
        /// </summary>
        public bool IsStopped { get; set; }

        /// <summary>
        /// Category-to-size-query table. Refresh uses it only as a membership test: an item whose
        /// DataType has no key keeps its count untouched. The iCloud drive item uses
        /// default(BackupOptionType), so the default key maps it to Disk. All six items added by
        /// InitDataTypes have a key here.
        /// </summary>
        private ConcurrentDictionary<BackupOptionType, UltDataLibs.iCloudWrapper.iCloudDataNumber> _types = new ConcurrentDictionary<BackupOptionType, UltDataLibs.iCloudWrapper.iCloudDataNumber>()
        {
            [default(BackupOptionType)] = UltDataLibs.iCloudWrapper.iCloudDataNumber.Disk,
            [BackupOptionType.CameraRoll] = UltDataLibs.iCloudWrapper.iCloudDataNumber.Photo,
            [BackupOptionType.Notes] = UltDataLibs.iCloudWrapper.iCloudDataNumber.Note,
            [BackupOptionType.Contacts] = UltDataLibs.iCloudWrapper.iCloudDataNumber.Contact,
            [BackupOptionType.Calendar] = UltDataLibs.iCloudWrapper.iCloudDataNumber.Calendar,
            [BackupOptionType.Reminders] = UltDataLibs.iCloudWrapper.iCloudDataNumber.Reminder
        };

        /// <summary>
        /// Extra Photos &amp; Videos category that InitDataManageDataTypes adds under Photos on the
        /// results page. This one object is reused on every download, and its TypeName is read from
        /// the language service when the field is initialised.
        /// </summary>
        private UltData.ViewModels.RecoverFromDevice.DataModel video = new UltData.ViewModels.RecoverFromDevice.DataModel()
        {
            TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_PhotoVideo"),
            ImgPath = "/UltData;component/Themes/Images/iCloud/PhotoVideo.png",
            DataType = BackupOptionType.Video,
            SwitchType = UltData.Enum.DataManageType.PhotoVideo,
            DataCategoryType = DataCategory.VideoPhoto
        };
          #endregion
        #region 事件
        /// <summary>
        /// Lazily created command for the select-all checkbox.
        /// </summary>
        private RelayCommand _selectAllCommand;

        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    _selectAllCommand = new RelayCommand(SelectAllTypes);
                }

                return _selectAllCommand;
            }
        }

        /// <summary>
        /// Toggles every item at once. From AllSelect it goes to UnSelect; from UnSelect or
        /// PartSelect it goes to AllSelect and selects all items. For example, with 2 of 6 items
        /// ticked (PartSelect), a click selects all 6.
        /// </summary>
        private void SelectAllTypes(object para)
        {
            if (AllSelectedType == UltData.Enum.DataSelectedType.AllSelect)
            {
                AllSelectedType = UltData.Enum.DataSelectedType.UnSelect;
                // ToList copies the items first, so ForEach runs over a snapshot instead of the
                // bindable collection itself.
                DataTypes.ToList().ForEach(x => { x.IsSelected = false; });
            }
            else
            {
                AllSelectedType = UltData.Enum.DataSelectedType.AllSelect;
                DataTypes.ToList().ForEach(x => { x.IsSelected = true; });
            }
        }

        /// <summary>
        /// Per-item toggle command. Its can-execute check turns the command off when no item is
        /// passed as parameter.
        /// </summary>
        private RelayCommand _selectTypeCommand;

        public RelayCommand SelectTypeCommand
        {
            get
            {
                if (_selectTypeCommand == null)
                {
                    _selectTypeCommand = new RelayCommand(SelectDataType,
                        o =>
                        {
                            return o != null;
                        });
                }

                return _selectTypeCommand;
            }
        }

        /// <summary>
        /// Flips one item's IsSelected and then recomputes the select-all tri-state from the whole
        /// collection.
        /// </summary>
        private void SelectDataType(object para)
        {
            var type = para as UltData.ViewModels.RecoverFromDevice.DataModel;
            if (type.IsSelected)
            {
                type.IsSelected = false;
            }
            else
            {
                type.IsSelected = true;
            }

            //判断所有文件是否已经全选
            var select_count = DataTypes.Count(x => x.IsSelected);
            // The counts drive the tri-state. With 6 items, 6 selected gives AllSelect, 0 gives
            // UnSelect and 3 gives PartSelect. An empty collection gives 0 == 0, so the first
            // branch wins and yields AllSelect.
            var total_count = DataTypes.Count();

            if (select_count == total_count)
            {
                AllSelectedType = UltData.Enum.DataSelectedType.AllSelect;
            }
            else if (select_count == 0)
            {
                AllSelectedType = UltData.Enum.DataSelectedType.UnSelect;
            }
            else
            {
                AllSelectedType = UltData.Enum.DataSelectedType.PartSelect;
            }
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
        /// Leaves the iCloud flow and shows the home page through the main view model.
        /// </summary>
        private void BackToHome(object para)
        {
            MainViewModel.Instance.Switch(DevicePageToken.HomeView);
        }

        private RelayCommand _logOutCommand;

        public RelayCommand LogOutCommand
        {
            get
            {
                if (_logOutCommand == null)
                {
                    _logOutCommand = new RelayCommand(LogOut);
                }

                return _logOutCommand;
            }
        }

        /// <summary>
        /// Clears the login flag before calling LogOut on the sign-in view model.
        /// </summary>
        private void LogOut(object para)
        {
            SignIniCloudVM.Instance.HasLogin = false;
            SignIniCloudVM.Instance.LogOut();
        }

        private RelayCommand _viewSavedDataCommand;

        public RelayCommand ViewSavedDataCommand
        {
            get
            {
                if (_viewSavedDataCommand == null)
                {
                    _viewSavedDataCommand = new RelayCommand(ViewSavediCloudData);
                }

                return _viewSavedDataCommand;
            }
        }

        /// <summary>
        /// Reloads the saved backup list for the current account, the same reload a user name
        /// change triggers.
        /// </summary>
        private void ViewSavediCloudData(object para)
        {
            //获取列表
            iCloudListVM.Instance.InitBackupList();
        }
        /// <summary>
        /// 数据下载
        /// </summary>
        private RelayCommand _downLoadiCloudDataCommand;
        /// <summary>
        /// Set to true by Wrapper_eventAllTypeFinish once the scan call has returned.
        /// </summary>
        public bool IsFinish = false;
        /// <summary>
        /// Command for the download button. The getter calls the discount dialog helper each time
        /// the binding reads the property, not only when the command is first created.
        /// </summary>
        public RelayCommand DownLoadiCloudDataCommand
        {
            get
            {
                DiscountDialogVM.FunctionClickShowDiscount();
                if (_downLoadiCloudDataCommand == null)
                {
                    _downLoadiCloudDataCommand = new RelayCommand(DownLoadiCloudData);
                }

                return _downLoadiCloudDataCommand;
            }
        }

        /// <summary>
        /// Starts a download and analysis for the selected categories. It validates the selection
        /// and sends the analytics reports, resets the scan state on DataManageVM and other
        /// singletons, shows the data manage view, creates the target folder, and then hands off to
        /// QueryDownload on a background task.
        /// </summary>
        private void DownLoadiCloudData(object para)
        {
            // Marks this run as a fresh download rather than a load of the newest saved record,
            // which ShowiCloudList sets to true.
            UltData.Helper.GAHelper.isLastList = false;

            int count = DataTypes.Count(x => x.IsSelected);

            // Builds one analytics label per selected item. The iCloud drive item has a default
            // DataType, so it becomes "iCloudDrive". Another default-typed item would use its
            // SwitchType name. Every other item uses its DataType name, for example "CameraRoll"
            // for photos.
            var selectDataType = DataTypes.Where(x => x.IsSelected).Select(x =>
            {
                if (x.DataType == default(BackupOptionType))
                {
                    if (x.SwitchType == UltData.Enum.DataManageType.iCloud) return "iCloudDrive";
                    return x.SwitchType.ToString();
                }
                return x.DataType.ToString();
            }).ToList();

            // With nothing selected, reports the click with label "Null", shows a warning on the
            // main window and stops before any state is changed.
            if (count <= 0)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFromiCloud, UltData.Manager.GAction.ClickDownload, "Null");
                UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverDevice_Tips_PleaseSelect"), "", Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);
                return;
            }

            foreach (var item in DataTypes)
            {
                if (item.IsSelected)
                {
                    // Maps the category to the label used in the per-type report. If the map gives
                    // None, the SwitchType name is sent instead. The calculator type is forced to
                    // its own label.
                    var showType = DataTypeMapHelper.ThereMap(item.SwitchType);
                    if (item.SwitchType == UltData.Enum.DataManageType.Calculator)
                    {
                        showType = GAShowDataType.Calculator;
                    }
                    //投放选择的类型
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(
                        UltData.Manager.CoreFunc.Device_iCloud
                        , null, 0
                        , GACategory.DataRecover
                        , GAction.SelectData, new Dictionary<string, string>()
                        {
                            ["Label1"] = (showType != GAShowDataType.None ?
                               showType.ToString()
                               : item.SwitchType.ToString())
                        }
                        );
                }
            }

            #region GA统计
            #region 触发选择下载的GA
            // Reports the whole selection once, joined with the "、" separator. The scan-click
            // report below joins the same labels with ";".
            SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.SelectData, UltData.Manager.GAction.iCloud, string.Join("、", selectDataType));

            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud,
                null, 0, GACategory.DataRecover, GAction.ClickScan, new Dictionary<string, string>()
                {
                    ["Label1"] = string.Join(";", selectDataType),
                    ["Label2"] = iCloudListVM.Instance.IsScanLocalFileGA
                });
            #endregion 

            // Builds a slash-separated list of download item names for the click report. The
            // iCloud drive item has no case here and adds nothing.
            StringBuilder sb = new StringBuilder();
            var tmpList = DataTypes.Where(x => x.IsSelected);//被选中的
            foreach (var item in tmpList)
            {
                switch (item.SwitchType)
                {
                    case UltData.Enum.DataManageType.Photos:
                        sb.Append("Photo/");
                        break;
                    case UltData.Enum.DataManageType.PhotoVideo:
                        sb.Append("PhotoVideo/");
                        break;
                    case UltData.Enum.DataManageType.Contacts:
                        sb.Append("Contact/");
                        break;
                    case UltData.Enum.DataManageType.Notes:
                        sb.Append("Notes&Attachments/");
                        break;
                    case UltData.Enum.DataManageType.Reminders:
                        sb.Append("Reminder/");
                        break;
                    case UltData.Enum.DataManageType.Calendars:
                        sb.Append("Calendar&Attachments/");
                        break;
                }
            }
            // Worked example: selecting Photos and Notes builds "Photo/Notes&Attachments/", the
            // trim gives "Photo/Notes&Attachments" and the replace gives
            // "Photo/Notes#Attachments". With only the iCloud drive selected the label is an empty
            // string.
            var downloadItems = sb.ToString().TrimEnd('/').Replace("&", "#");
            SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFromiCloud, UltData.Manager.GAction.ClickDownload, downloadItems);

            #endregion

            //切换到数据管里界面之前
            IsStopped = false;
            // Clears the stop flags on both this view model and DataSelectVM, so a previous Stop
            // does not cut the new run short.
            DataSelectVM.Instance.m_bStopped = false;

            // Marks the run as in progress. The folder-creation catch below sets it back to true
            // on failure.
            IsDownloadOrScanComplete = false;
            // Cleared before the title key is chosen on the next lines, so a download always shows
            // the "Scanning" title rather than "LoadingRecord".
            iCloudListVM.Instance.IsScanLocalFile = false;
            // Rebuilds the results page's category list from the current selection. It must run
            // while DataTypes still reflects what the user picked.
            InitDataManageDataTypes();

            DataRecoverVM.Instance.strDeviceName = UserName;

            //清空数据
            DataManageVM.Instance.RecoverTypes.Clear();
            DataManageVM.Instance.ButtonsEnable = false;
            DataManageVM.Instance.ScanResult = ScanResultType.Scanning;
            DataManageVM.Instance.SetSacnTitleKey(iCloudListVM.Instance.IsScanLocalFile ? "LoadingRecord" : "Scanning");
            DataManageVM.Instance.StopAnalysisBtnEnable = true;
            DataManageVM.Instance.ScanDownDataTip = Components.LanSer.GetString("iCloud_IsDownloadingWaiting");
            DataSelectVM.Instance.UpdateStartTime();
            // Switches the main window to the data manage page with a fresh view bound to the
            // shared DataManageVM.
            MainViewModel.Instance.MainView = new UltData.Views.DataManageView() { DataContext = DataManageVM.Instance };
            #region GA
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(
                 CoreFunc.Device_iCloud, null, 0, GACategory.DataRecover, GAction.TriggerScanBegin, 
                 new Dictionary<string, string>() { 
                    ["Label1"] = string.Join(";", selectDataType), 
                    ["Label2"] = iCloudListVM.Instance.IsScanLocalFileGA ,
                    ["Label3"] = UserName
            });

            SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFromiCloud, UltData.Manager.GAction.DownloadiCloud, "");
           #endregion
            // Shows the empty placeholder until records arrive, and hides the recover-to-device
            // button for iCloud results.
            DataManageVM.Instance.SelectedDataTypeView = new UltData.Views.Manager.ScanEmptyView();
            DataManageVM.Instance.ShowRecoverToDeviceBtn = System.Windows.Visibility.Hidden;

            //创建磁盘下的文件夹路径
            var strDisk = DiskSpaceHelper.GetUltdataSavePath();
            string strRootPath = System.IO.Path.Combine(Path.GetPathRoot(strDisk), "Peldabex UltData");

            try
            {
                if (!Directory.Exists(strRootPath))
                {
                    Directory.CreateDirectory(strRootPath);
                }
                //给文件夹设置属性
                File.SetAttributes(strRootPath, FilePathHelper.GetAttibuteByInt(2));

                // Each run gets a new subfolder named from the sanitised user name and a
                // yyyyMMdd_HHmmss timestamp under an iCloud folder. Runs in different seconds
                // therefore never share cache files.
                var subPath = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                // Characters not allowed in paths are replaced in the user name by "_" before it
                // is used as part of the folder name.
                var iCloudPath = Path.Combine(strRootPath, "iCloud", FileUtil.RemoveInvalidChar(UserName, "_") + "_" + subPath);
                Directory.CreateDirectory(iCloudPath);
                DataManageVM.Instance.Title = UserName;
                // Returns right away: QueryDownload does its work on a background task.
                QueryDownload(iCloudPath);
            }
            catch (Exception ex)
            {
                Logger.Info("DownLoadiCloudData create folder exception: " + ex.ToString());
                IsDownloadOrScanComplete = true;
                DataSelectVM.Instance.BeginShowDataView();
            }
        }

        /// <summary>
        /// Download is enabled only when no category is still counting and at least one category
        /// has a nonzero count. For example, counts 0,0,5,0,0,0 with none loading allow download,
        /// while all zeros do not.
        /// </summary>
        private bool CanDownLoadiCloudDataCommand(object arg)
        {
            if (DataTypes.Any(x => x.IsLoading))
                return false;

            if (DataTypes.All(x => 0 == x.Count))
                return false;

            return true;
        }

        /// <summary>
        /// Runs the analysis for the selected categories on a thread-pool task. Before scanning it
        /// resets the per-run cache bookkeeping and points the iCloud object's analysis path at
        /// strDownloadPath. After the scan call returns it records the download as a backup item
        /// and runs the finish handling.
        /// </summary>
        private void QueryDownload(string strDownloadPath)
        {
            Task.Run(() =>
            {
                // A stop requested before the task starts skips the scan and goes straight to
                // showing the data view.
                if (IsStopped)//单击停止
                {
                    DataSelectVM.Instance.BeginShowDataView();
                    return;
                }

                //下载执行 -> 看是否有联系人、日历、提醒事项等
                UltDataLibs.iCloudWrapper.iCloudDataType dataType = 0;

                //判断类型
                if (DataTypes.Any(x => x.IsSelected && x.SwitchType == UltData.Enum.DataManageType.Photos))
                {
                    dataType |= UltDataLibs.iCloudWrapper.iCloudDataType.ICLOUD_DATA_TYPE_ASSET_FILE;
                    dataType |= UltDataLibs.iCloudWrapper.iCloudDataType.Icloud_Data_Type_asset_description;
                }

                // Lazy query. It is enumerated once by the loop below, against DataTypes as they
                // are at that moment.
                var selectTypes = DataTypes.Where(x => x.IsSelected);

                //摘出DeviceProcessor.iCloud要解析的类型
                var analysisTypes = new List<DeviceProcessor.iCloud.Enums.Interlayers.iCloudDataType>();
                foreach (var datamodel in selectTypes)
                {
                    switch (datamodel.SwitchType)
                    {
                        case UltData.Enum.DataManageType.Notes:
                            {
                                dataType |= UltDataLibs.iCloudWrapper.iCloudDataType.Icloud_Data_Type_Notes;
                                analysisTypes.Add(DeviceProcessor.iCloud.Enums.Interlayers.iCloudDataType.Note);
                                break;
                            }
                        case UltData.Enum.DataManageType.Reminders:
                            {
                                dataType |= UltDataLibs.iCloudWrapper.iCloudDataType.Icloud_Data_Type_Reminders;
                                analysisTypes.Add(DeviceProcessor.iCloud.Enums.Interlayers.iCloudDataType.Reminder);
                                break;
                            }
                        case UltData.Enum.DataManageType.Calendars:
                            {
                                dataType |= UltDataLibs.iCloudWrapper.iCloudDataType.Icloud_Data_Type_Calendar;
                                analysisTypes.Add(DeviceProcessor.iCloud.Enums.Interlayers.iCloudDataType.Calendar);
                                break;
                            }
                        case UltData.Enum.DataManageType.Contacts:
                            {
                                dataType |= UltDataLibs.iCloudWrapper.iCloudDataType.Icloud_Data_Type_Contact;
                                analysisTypes.Add(DeviceProcessor.iCloud.Enums.Interlayers.iCloudDataType.Contact);
                                break;
                            }
                        case UltData.Enum.DataManageType.iCloud:
                            {
                                dataType |= UltDataLibs.iCloudWrapper.iCloudDataType.Icloud_Data_Type_Disk;//iCloud
                                analysisTypes.Add(DeviceProcessor.iCloud.Enums.Interlayers.iCloudDataType.Disk);
                                // For the iCloud drive category, DataSelectVM reads local data
                                // from the download folder at this point, before the scan starts.
                                DataSelectVM.Instance.ReadiCloudLocalData(strDownloadPath);
                                break;
                            }
                        case UltData.Enum.DataManageType.Photos:
                            {
                                dataType |= UltDataLibs.iCloudWrapper.iCloudDataType.ICLOUD_DATA_TYPE_ASSET_FILE;
                                dataType |= UltDataLibs.iCloudWrapper.iCloudDataType.Icloud_Data_Type_asset_description;

                                analysisTypes.Add(DeviceProcessor.iCloud.Enums.Interlayers.iCloudDataType.Photo);
                                break;
                            }
                    }
                }

                // Cleared before the scan so cache file numbering restarts at _1 and
                // UICache_ALL.json lists only this run's files.
                _listDuplicate.Clear();
                _dicLocalCache.Clear();
                // Stores the folder in a shared variable that other code reads, as well as in the
                // iCloud object's init info.
                UltData.Model.CommonVar.iColudSavePath = strDownloadPath;
                // Must be set before Scan. SaveToLocalCache and ICloud_FinishEvent write their
                // JSON files under this path while the scan raises events.
                SignIniCloudVM.Instance.iCloud.InitInfo.AnalysisPath = strDownloadPath;
                // Marks every result view model as not yet finished. ICloud_FinishEvent or
                // LoadLocalCache sets them back to true.
                ResetDataCompleteState(false);

                #region 数据分析 替代查询并下载
                // Starts the analysis for the collected categories. Results arrive through the
                // event handlers subscribed in InitDataActionRecieved.
                SignIniCloudVM.Instance.iCloud.Scan(analysisTypes);
                #endregion

                //添加到iCloud列表底层文件保存
                var backupModel = new iCloudBackModel();
                backupModel.BackupAccount = UserName;
                backupModel.BackupPath = strDownloadPath;
                iCloudListVM.Instance.DownLoadItem = backupModel;
                // Runs once Scan has returned on this task, passing the iCloud object as the
                // sender.
                Wrapper_eventAllTypeFinish(SignIniCloudVM.Instance.iCloud);
            });
        }

        private RelayCommand _showiCloudListCmd;
        public RelayCommand ShowiCloudListCmd
        {
            get
            {
                if (_showiCloudListCmd == null)
                {
                    _showiCloudListCmd = new RelayCommand(ShowiCloudList);
                }

                return _showiCloudListCmd;
            }
        }
        /// <summary>
        /// Loads the most recently dated saved record by running the list's scan command. If the
        /// list is empty, FirstOrDefault passes null.
        /// </summary>
        private void ShowiCloudList(object obj)
        {
            // Marks this run as a load of the latest saved record, the opposite of
            // DownLoadiCloudData's setting.
            UltData.Helper.GAHelper.isLastList = true;

            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.iCloud, GAction.Click_Load, new Dictionary<string, string>());
            //创建列表  获取
            iCloudListVM.Instance.ScanDataCommand.Execute(iCloudListVM.Instance.Items.OrderByDescending(x => x.BackupDate).FirstOrDefault());
        }

        private RelayCommand _refreshCmd;
        public RelayCommand RefreshCmd
        {
            get
            {
                if (_refreshCmd == null)
                {
                    _refreshCmd = new RelayCommand(Refresh);
                }

                return _refreshCmd;
            }
        }

        /// <summary>
        /// Refresh is enabled only when no category is still counting.
        /// </summary>
        private bool CanRefreshCmd(object arg)
        {
            if (DataTypes.Any(x => x.IsLoading))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Re-queries item counts. If the parameter's text is "Refresh", only selected categories
        /// are reset and queried; any other parameter, including null, covers all categories.
        /// Counts are fetched in parallel on a background task, and the continuation re-enables the
        /// buttons.
        /// </summary>
        private void Refresh(object obj)
        {
            //重置读秒
            SignIniCloudVM.Instance.iCloud.ResetStopFlag();
            string str = obj?.ToString();

            // Marks each category being refreshed as loading with count 0. The return inside the
            // lambda only skips an unselected item when the parameter is "Refresh".
            DataTypes.ToList().ForEach(x => { if (object.Equals("Refresh", str) && !x.IsSelected) return; x.IsLoading = true; x.Count = 0; });
            // Both buttons stay disabled until the continuation below recomputes them.
            CanRefresh = false;
            CanDownLoadiCloudData = false;
            //查询结果
            Task.Run(() =>
            {
                //查询并刷新列表
                var datalist = DataTypes.Where(x => x.IsLoading).ToList();
                var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(
                    UltData.Manager.CoreFunc.Device_iCloud,
                    null, 0, GACategory.iCloud, GAction.TriggerRead, new Dictionary<string, string>() { ["Label1"] = str }
                     );
                List<string> results = new List<string>();
                // Queries each category at the same time. Items run on different threads, so the
                // shared results list is only touched under its lock.
                Parallel.ForEach(DataTypes, (value) =>
                {
                    if (object.Equals("Refresh", str) && !value.IsSelected)
                        return;

                    // Categories without a key in _types are not queried and keep count 0, but
                    // their loading flag is still cleared below.
                    if (_types.TryGetValue(value.DataType, out var type))
                    {
                        var size = -1;
                        try
                        {
                            // An exception from the size query is swallowed, and size stays at -1.
                            size = SignIniCloudVM.Instance.iCloud.GetItemSize(value.iCloudType);
                        }
                        catch
                        { }

                        // A negative size is recorded as "SwitchType(size)", for example
                        // "Photos(-1)", and the count stays 0. Any recorded entry turns the
                        // report's Label2 to "Fail".
                        if (size < 0)
                        {
                            lock (results)
                            {
                                results.Add($"{value.SwitchType}({size})");
                            }
                        }
                        else
                        {
                            value.Count = size;
                        }
                    }

                    // Cleared for every processed item, whatever the query result, so
                    // CanRefreshCmd can become true again.
                    value.IsLoading = false;
                });
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(UltData.Manager.CoreFunc.Device_iCloud,
                    null, 0, GACategory.iCloud, GAction.ResultRead,
                    new Dictionary<string, string>()
                    {
                        ["Label1"] = stopwatch.Elapsed.Seconds.ToString(),
                        ["Label2"] = (results.Any()?"Fail":"Success"),
                        ["Label3"] =(results.Any()?string.Join(",", datalist.Select(x=>$"{x.SwitchType}(-1)")):null),
                        ["Label4"] =string.Join(",", datalist.Select(x => $"{x.SwitchType}({x.Count})")),
                        ["Label5"] =str
                    });
            }).ContinueWith((t) =>
            {
                CanRefresh = CanRefreshCmd(null);
                CanDownLoadiCloudData = CanDownLoadiCloudDataCommand(null);//按钮是否可用
            });
        }
        #endregion

        #region 方法
        /// <summary>
        /// Rebuilds the six category items in display order: iCloud drive, Photos, Contacts, Notes,
        /// Reminders, Calendar. Only the iCloud drive item starts selected. It also hooks the save
        /// action and the language-change handler.
        /// </summary>
        private void InitDataTypes()
        {
            // An existing collection is cleared instead of replaced, so bindings to the same
            // collection object keep working.
            if (DataTypes != null)
            {
                DataTypes.Clear();
            }
            else
            {
                DataTypes = new BindableCollection<UltData.ViewModels.RecoverFromDevice.DataModel>();
            }

            // The iCloud drive entry uses default(BackupOptionType), which DownLoadiCloudData and
            // _types rely on to recognise it. It is the only item that starts selected and carries
            // the new-app flag.
            DataTypes.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
            {
                TypeName = Components.LanSer.GetString("iCloud"),
                ImgPath = "/UltData;component/Themes/Images/iCloud/SignIniCloud_2x.png",
                DataType = default(BackupOptionType),
                SwitchType = UltData.Enum.DataManageType.iCloud,
                DataCategoryType = DataCategory.iCloud,
                IsSelected = true,
                IsNewAppFlag = true,
                iCloudType = iCloudDataType.Disk
            });

            DataTypes.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
            {
                TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Photo"),
                ImgPath = "/UltData;component/Themes/Images/iCloud/Photo.png",
                DataType = BackupOptionType.CameraRoll,
                SwitchType = UltData.Enum.DataManageType.Photos,
                DataCategoryType = DataCategory.VideoPhoto,
                iCloudType = iCloudDataType.Photo
            });

            DataTypes.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
            {
                TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Contacts"),
                ImgPath = "/UltData;component/Themes/Images/iCloud/Contact.png",
                DataType = BackupOptionType.Contacts,
                SwitchType = UltData.Enum.DataManageType.Contacts,
                DataCategoryType = DataCategory.MemOther,
                iCloudType = iCloudDataType.Contact
            });

            DataTypes.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
            {
                TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Notes"),
                ImgPath = "/UltData;component/Themes/Images/iCloud/Note.png",
                DataType = BackupOptionType.Notes,
                SwitchType = UltData.Enum.DataManageType.Notes,
                DataCategoryType = DataCategory.MemOther,
                iCloudType = iCloudDataType.Note
            });

            DataTypes.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
            {
                TypeName = Components.LanSer.GetString("ListView_Parameter_Reminders"),
                ImgPath = "/UltData;component/Themes/Images/iCloud/Reminder.png",
                DataType = BackupOptionType.Reminders,
                SwitchType = UltData.Enum.DataManageType.Reminders,
                DataCategoryType = DataCategory.MemOther,
                iCloudType = iCloudDataType.Reminder
            });

            DataTypes.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
            {
                TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Calendar"),
                ImgPath = "/UltData;component/Themes/Images/iCloud/Calendar.png",
                DataType = BackupOptionType.Calendar,
                SwitchType = UltData.Enum.DataManageType.Calendars,
                DataCategoryType = DataCategory.MemOther,
                iCloudType = iCloudDataType.Calendar
            });

            // Removing before adding keeps a single subscription when this method runs more than
            // once.
            SaveDownLoadDataAction -= ICloudDataSelectVM_SaveDownLoadDataAction;
            SaveDownLoadDataAction += ICloudDataSelectVM_SaveDownLoadDataAction;

            _languageSer = IoC.Get<ILanguageService>();

            if (_languageSer != null)
            {
                // Unsubscribed first for the same reason, so repeated initialisation does not
                // translate names twice per language change.
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }
        }

        /// <summary>
        /// Resets every category's SelectedType to UnSelect. The null-conditional count is false
        /// for a null collection, so nothing happens before DataTypes exists.
        /// </summary>
        internal void InitSelectType()
        {
            //初始化单个选中状态
            if (DataTypes?.Count > 0)
            {
                DataTypes.ToList().ForEach(x => { x.SelectedType = DataSelectedType.UnSelect; });
            }
        }

        /// <summary>
        /// Re-reads each category's display name in the new language on the UI thread, chosen by
        /// SwitchType. Items whose SwitchType has no case keep their old name.
        /// </summary>
        private void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            Execute.OnUIThread(() =>
            {
                if (DataTypes != null)
                {
                    foreach (var item in DataTypes)
                    {
                        switch (item.SwitchType)
                        {
                            case UltData.Enum.DataManageType.Photos:
                                item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Photo");
                                break;
                            case UltData.Enum.DataManageType.PhotoVideo:
                                item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_PhotoVideo");
                                break;
                            case UltData.Enum.DataManageType.Contacts:
                                item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Contacts");
                                break;
                            case UltData.Enum.DataManageType.Notes:
                                item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Notes");
                                break;
                            case UltData.Enum.DataManageType.Reminders:
                                item.TypeName = Components.LanSer.GetString("ListView_Parameter_Reminders");
                                break;
                            case UltData.Enum.DataManageType.Calendars:
                                item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Calendar");
                                break;
                            case UltData.Enum.DataManageType.iCloud:
                                item.TypeName = Components.LanSer.GetString("iCloud");
                                break;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Attaches the handlers for the eight analysis events of the shared iCloud object. Each is
        /// removed first, so calling this again does not deliver every event twice.
        /// </summary>
        private void InitDataActionRecieved()
        {
            SignIniCloudVM.Instance.iCloud.DiskMediaEvent -= ICloud_DiskMediaEvent;
            SignIniCloudVM.Instance.iCloud.MediaEvent -= ICloud_MediaEvent;
            SignIniCloudVM.Instance.iCloud.ChatEvent -= ICloud_ChatEvent;
            SignIniCloudVM.Instance.iCloud.ContactEvent -= ICloud_ContactEvent;
            SignIniCloudVM.Instance.iCloud.CalendarEvent -= ICloud_CalendarEvent;
            SignIniCloudVM.Instance.iCloud.ReminderEvent -= ICloud_ReminderEvent;
            SignIniCloudVM.Instance.iCloud.ProgressEvent -= ICloud_ProgressEvent;
            SignIniCloudVM.Instance.iCloud.FinishEvent -= ICloud_FinishEvent;
            SignIniCloudVM.Instance.iCloud.DiskMediaEvent += ICloud_DiskMediaEvent;
            SignIniCloudVM.Instance.iCloud.MediaEvent += ICloud_MediaEvent;
            SignIniCloudVM.Instance.iCloud.ChatEvent += ICloud_ChatEvent;
            SignIniCloudVM.Instance.iCloud.ContactEvent += ICloud_ContactEvent;
            SignIniCloudVM.Instance.iCloud.CalendarEvent += ICloud_CalendarEvent;
            SignIniCloudVM.Instance.iCloud.ReminderEvent += ICloud_ReminderEvent;
            SignIniCloudVM.Instance.iCloud.ProgressEvent += ICloud_ProgressEvent;
            SignIniCloudVM.Instance.iCloud.FinishEvent += ICloud_FinishEvent;
        }

        /// <summary>
        /// Handles the end of an analysis. It marks all result view models complete and writes
        /// UICache_ALL.json, which maps each cache key to its numbered files. LoadLocalCache later
        /// reads that file to replay this folder. It then forces a collection and shows the data
        /// view.
        /// </summary>
        private void ICloud_FinishEvent(object sender, DeviceProcessor.Bases.AnalysisFinishEventArgsBase e)
        {
            Logger.Info($"ICloud_FinishEvent: Code is {e.Code}, Message is {e.Message}, Take time is {e.Take.ToString()}");

            ResetDataCompleteState(true);

            //本地缓存记录
            File.WriteAllText(System.IO.Path.Combine(SignIniCloudVM.Instance.iCloud.InitInfo.AnalysisPath, "UICache_ALL.json"),
                JsonUtil.ToJson(this._dicLocalCache));
            GC.Collect();

            //获取数据成功后跳转
            DataSelectVM.Instance.BeginShowDataView();
        }

        /// <summary>
        /// Passes the analysis progress value straight to the data manage page.
        /// </summary>
        private void ICloud_ProgressEvent(object sender, AnalysisProgressChangedEventArgs e)
        {
            DataManageVM.Instance.SetProgressValue(e.ProgressValue);
        }

        /// <summary>
        /// Converts each analysed reminder into the library's reminder record and forwards it at
        /// once, then saves the whole batch as one cache file. Each record is converted inside its
        /// own try, so a bad record is logged and skipped without losing the rest.
        /// </summary>
        private void ICloud_ReminderEvent(object sender, ReminderDataEventArgs e)
        {
            Logger.Info($"ICloud_ReminderEvent: AppType is {e.AppType.ToString()}, Count is {e.Data.Count}");
            List<StructReminderData> nd = new List<StructReminderData>();
            foreach (var item in e.Data)
            {
                try
                {
                    var model = new StructReminderData()
                    {
                        labels = new List<string>(),
                        subTaks = new List<string>(),
                        attachments = new List<StructMediaData>(),
                        flagged = 0,
                    };
                    // The null-conditional chain turns a missing Details object into an empty
                    // string instead of an exception.
                    model.url = item?.Details?.Url ?? "";
                    model.description = item?.Details?.Remark ?? "";
                    // Deleted reminders are tagged "deleted". Other reminders get an empty tag.
                    model.tag = item.IsDeleted ? "deleted" : "";
                    model.utf_Title = item.Title ?? "";
                    model.utf_List = item?.Details?.List ?? "";
                    model.utf_Address = item?.Details?.Address ?? "";
                    model.unique_identifier = item.Id ?? "";
                    // Status is 0 only for Complete; every other status, including missing
                    // details, gives 1.
                    model.status = item?.Details?.Status != DeviceProcessor.Enums.Interlayers.ReminderStatus.Complete ? 1 : 0;
                    // Dates are stored as "yyyy-MM-dd HH:mm:ss" text, the same format the
                    // calendar, note and photo records use.
                    model.start_date = item.ReminderTime.ToString("yyyy-MM-dd HH:mm:ss");
                    model.priority = ConvertDeviceProcessorPriority(item.Details.Priority);
                    var reminderView = model;
                    if (item.Details.Medias != null && item.Details.Medias.Count > 0)
                    {
                        foreach (var image in item.Details.Medias)
                        {
                            var media = new StructMediaData()
                            {
                                file_size = (int)image.FileSize,
                                media_type = ConvertDeviceProcessorMediaType(image.MediaType),
                                relative_path = image?.BackupPath?.Replace("\\", "/") ?? "",
                                backup_path = image.BackupPath ?? ""
                            };
                            reminderView.attachments.Add(media);
                        }
                    }
                    nd.Add(reminderView);

                    //每条进行事件回调处理
                    DataSelectVM.Instance.Wrap_eventAnalysisReminder(this, reminderView);
                }
                catch (Exception ex)
                {
                    Logger.Info("ICloud_ReminderEvent exception: " + ex.ToString());
                }
            }

            //增加本地数据缓存
            SaveToLocalCache("Reminder", nd);
        }

        /// <summary>
        /// Maps priority to the record's number: High gives 0, Middle gives 1, and any other value
        /// gives 9.
        /// </summary>
        private int ConvertDeviceProcessorPriority(ReminderPriority rp)
        {
            int priority = -1;
            if (rp == ReminderPriority.High)
            {
                priority = 0;
            }
            else if (rp == ReminderPriority.Middle)
            {
                priority = 1;
            }
            else
            {
                priority = 9;
            }
            return priority;
        }

        /// <summary>
        /// Converts analysed calendar events into calendar records with participants and
        /// attachments, forwards each one, and caches the batch under "Calendar". A failing event
        /// is logged and skipped.
        /// </summary>
        private void ICloud_CalendarEvent(object sender, CalendarDataEventArgs e)
        {
            Logger.Info($"ICloud_CalendarEvent: AppType is {e.AppType.ToString()}, Count is {e.Data.Count}");
            List<StructCalendarData> nc = new List<StructCalendarData>();
            foreach (var item in e.Data)
            {
                try
                {
                    var model = new StructCalendarData();
                    model.end_date = item.EndTime.ToString("yyyy-MM-dd HH:mm:ss");
                    model.start_date = item.StartTime.ToString("yyyy-MM-dd HH:mm:ss");
                    model.unique_identifier = item.Id ?? "";
                    model.utf_Title = item.Title ?? "";
                    model.tag = "";
                    model.address = item.Address ?? "";
                    model.description = item.Remark ?? "";
                    model.url = item.Url ?? "";
                    model.participants = new List<string>();
                    model.attachs = new List<StructMediaData>();
                    model.attachNum = 0;
                    model.attachInvalidNum = 0;
                    model.attachNoPathNum = 0;
                    // Every converted event gets is_reminder 0, all_day 1 and zeroed attachment
                    // counters, whatever the source values are.
                    model.is_reminder = 0;
                    model.calendar = item.Calendar ?? "";
                    model.all_day = 1;
                    // A null invitee or file list is treated as empty instead of throwing.
                    foreach (var fina in item?.Invitees??Enumerable.Empty<string>())
                    {
                        model.participants.Add(fina);
                    }
                    foreach (var fina in item?.Files??Enumerable.Empty<CalendarFile>())
                    {
                        var media = new StructMediaData()
                        {
                            file_size = 0,
                            media_type = ConvertDeviceProcessorMediaType(fina.MediaType),
                            relative_path = fina?.FilePath?.Replace("\\", "/") ?? "",
                            backup_path = fina.FilePath ?? ""
                        };
                        model.attachs.Add(media);
                    }
                    nc.Add(model);

                    //每条进行事件回调处理
                    DataSelectVM.Instance.Wrap_eventAnalysisCalendar(this, model);
                }
                catch (Exception ex)
                {
                    Logger.Info("ICloud_CalendarEvent exception: " + ex.ToString());
                }
            }

            //增加本地数据缓存
            SaveToLocalCache("Calendar", nc);
        }

        /// <summary>
        /// Converts analysed contacts into contact records, forwards each one and caches the batch
        /// under "Contact". Each source list is optional; a null list adds nothing to the matching
        /// record list.
        /// </summary>
        private void ICloud_ContactEvent(object sender, ContactDataEventArgs e)
        {
            Logger.Info($"ICloud_ContactEvent: AppType is {e.AppType.ToString()}, Count is {e.Data.Count}");
            List<StructContactData> nct = new List<StructContactData>();
            foreach (var analysisInfo in e.Data)
            {
                try
                {
                    var contactView = new UltDataLibs.DataAnalysis.StructContactData()
                    {
                        First = analysisInfo.Title ?? "",
                        is_deleted = analysisInfo.IsDelete ? 1 : 0,
                        guid = analysisInfo.Id ?? "",
                        thumb_path = analysisInfo.HeadImg ?? "",
                        JobTitle = analysisInfo.JobTitle ?? "",
                        Nickname = analysisInfo.NickName ?? "",
                        Organization = analysisInfo.CompanyName ?? "",
                        Note = analysisInfo.Notes ?? "",
                        birthday = analysisInfo?.Birthday?.Replace("1604-", "") ?? "",
                        tag = analysisInfo.IsDelete ? "deleted" : "",
                        phones = new List<UltDataLibs.DataAnalysis.StructContactItem>(),
                        emails = new List<UltDataLibs.DataAnalysis.StructContactItem>(),
                        urls = new List<UltDataLibs.DataAnalysis.StructContactItem>(),
                        dates = new List<UltDataLibs.DataAnalysis.StructContactItem>(),
                        addresses = new List<UltDataLibs.DataAnalysis.StructContactAddress>(),
                        ims = new List<UltDataLibs.DataAnalysis.StructContactAddress>(),
                        socials = new List<UltDataLibs.DataAnalysis.StructContactAddress>(),
                        relatenames = new List<UltDataLibs.DataAnalysis.StructContactItem>()
                    };

                    // The Details list of the analysis contact fills the phones list.
                    foreach (var numbers in analysisInfo.Details??Enumerable.Empty<AnalysisContactDetailInfo>())
                    {
                        contactView.phones.Add(new UltDataLibs.DataAnalysis.StructContactItem()
                        {
                            is_deleted = numbers.IsDelete ? 1 : 0,
                            label_name = numbers.Title ?? "",
                            values = numbers.Value ?? ""
                        });
                    }
                    foreach (var emails in analysisInfo.Emails ?? Enumerable.Empty<AnalysisContactDetailInfo>())
                    {
                        contactView.emails.Add(new UltDataLibs.DataAnalysis.StructContactItem()
                        {
                            is_deleted = emails.IsDelete ? 1 : 0,
                            label_name = emails.Title ?? "",
                            values = emails.Value ?? ""
                        });
                    }
                    foreach (var urls in analysisInfo.Urls ?? Enumerable.Empty<AnalysisContactDetailInfo>())
                    {
                        contactView.urls.Add(new UltDataLibs.DataAnalysis.StructContactItem()
                        {
                            is_deleted = urls.IsDelete ? 1 : 0,
                            label_name = urls.Title ?? "",
                            values = urls.Value ?? ""
                        });
                    }
                    foreach (var dates in analysisInfo.Dates ?? Enumerable.Empty<AnalysisContactDetailInfo>())
                    {
                        contactView.dates.Add(new UltDataLibs.DataAnalysis.StructContactItem()
                        {
                            is_deleted = dates.IsDelete ? 1 : 0,
                            label_name = dates.Title ?? "",
                            values = dates?.Value?.Replace("1604-", "") ?? ""
                        });
                    }
                    foreach (var contronts in analysisInfo.RelatedNames ?? Enumerable.Empty<AnalysisContactDetailInfo>())
                    {
                        contactView.relatenames.Add(new UltDataLibs.DataAnalysis.StructContactItem()
                        {
                            is_deleted = contronts.IsDelete ? 1 : 0,
                            label_name = contronts.Title ?? "",
                            values = contronts.Value ?? ""
                        });
                    }
                    // Instant-message entries with a blank value are skipped. The rest store the
                    // service name and the URL-decoded user name as two keys; for example "a%20b"
                    // becomes "a b".
                    foreach (var ims in analysisInfo.IMs ?? Enumerable.Empty<AnalysisContactDetailInfo>())
                    {
                        if (!string.IsNullOrWhiteSpace(ims.Value))
                        {
                            List<UltDataLibs.DataAnalysis.StructContactKeys> keys = new List<UltDataLibs.DataAnalysis.StructContactKeys>();
                            keys.Add(new UltDataLibs.DataAnalysis.StructContactKeys() { keyName = "service", keyValue = ims.Title });
                            keys.Add(new UltDataLibs.DataAnalysis.StructContactKeys() { keyName = "username", keyValue = System.Net.WebUtility.UrlDecode(ims.Value) });

                            contactView.ims.Add(new UltDataLibs.DataAnalysis.StructContactAddress()
                            {
                                label_name = ims.Title,
                                keys = keys,
                                deleteStr = ""
                            });
                        }
                    }
                    // Profiles become social entries with the same service and username keys as
                    // instant-message entries, but their values are not decoded and blank values
                    // are kept.
                    foreach (var aps in analysisInfo.Profiles ?? Enumerable.Empty<AnalysisContactDetailInfo>())
                    {
                        List<UltDataLibs.DataAnalysis.StructContactKeys> keys1 = new List<UltDataLibs.DataAnalysis.StructContactKeys>();
                        keys1.Add(new UltDataLibs.DataAnalysis.StructContactKeys() { keyName = "service", keyValue = aps.Title });
                        keys1.Add(new UltDataLibs.DataAnalysis.StructContactKeys() { keyName = "username", keyValue = aps.Value });

                        contactView.socials.Add(new UltDataLibs.DataAnalysis.StructContactAddress()
                        {
                            label_name = aps.Title,
                            keys = keys1,
                            deleteStr = ""
                        });
                    }
                    // Every key of an address is copied as a name and value pair in the source
                    // order.
                    foreach (var addr in analysisInfo.StreetAddresses ?? Enumerable.Empty<AnalysisContactAddressInfo>())
                    {
                        List<UltDataLibs.DataAnalysis.StructContactKeys> keys = new List<UltDataLibs.DataAnalysis.StructContactKeys>();
                        foreach (var key in addr.Keys)
                        {
                            keys.Add(new UltDataLibs.DataAnalysis.StructContactKeys()
                            {
                                keyName = key.Key,
                                keyValue = key.Value
                            });
                        }

                        contactView.addresses.Add(new UltDataLibs.DataAnalysis.StructContactAddress()
                        {
                            label_name = addr.Title,
                            keys = keys,
                            deleteStr = ""
                        });
                    }

                    nct.Add(contactView);

                    //每条进行事件回调处理
                    DataSelectVM.Instance.Wrap_eventAnalysisContact(this, contactView);
                }
                catch (Exception ex)
                {
                    Logger.Info("ICloud_ContactEvent exception: " + ex.ToString());
                }
            }

            //增加本地数据缓存
            SaveToLocalCache("Contact", nct);
        }

        /// <summary>
        /// Handles note sessions only; chat events for any other app type are logged and ignored.
        /// Each session becomes a note record whose messages become note items, and only image and
        /// video messages get a media entry.
        /// </summary>
        private void ICloud_ChatEvent(object sender, ChatDataEventArgs e)
        {
            Logger.Info($"ICloud_ChatEvent: Type {e.AppType.ToString()}, Num {e.Data.Sessions.Count}");
            if (e.AppType != DeviceProcessor.Enums.Interlayers.AppType.Notes)
                return;

            List<StructNoteData> nnd = new List<StructNoteData>();
            foreach (var item in e.Data.Sessions)
            {
                try
                {
                    // Locked and deleted notes are flagged in is_lock and tag; the last time
                    // becomes the note's datetime text.
                    var noteView = new UltDataLibs.DataAnalysis.StructNoteData
                    {
                        items = new List<UltDataLibs.DataAnalysis.StructNoteItem>(),
                        tag = item.IsDelete ? "deleted" : "",
                        title = item.Title ?? "",
                        datetime = item.LastTime.ToString("yyyy-MM-dd HH:mm:ss"),
                        ZIDENTIFIER = item.Id ?? "",
                        is_lock = item.IsLock ? 1 : 0,
                    };

                    foreach (var child in item.Messages ?? Enumerable.Empty<AnalysisChatMessageInfo>())
                    {
                        var newItem = new UltDataLibs.DataAnalysis.StructNoteItem()
                        {
                            medias = new List<UltDataLibs.DataAnalysis.StructNoteMedia>(),
                            content_data = child.Content ?? "",
                            file_size = child.FileSize,
                            duration = child.Duration,
                            type = ConvertDeviceProcessorChatContentType(child.ContentType),
                            row_id = "",
                            tableStr = ""
                        };

                        //目前只需要图片、 视频两种类型的媒体文件
                        var media = new StructNoteMedia();
                        // The media entry stores the full backup path and only the file name,
                        // taken with GetFileName.
                        if (child.ContentType == ChatContentType.Image)
                        {
                            media.backup_add_media_jpg = child.MediaBackup;
                            media.media_add_path_jpg = System.IO.Path.GetFileName(child.MediaBackup);
                            newItem.medias.Add(media);
                        }
                        else if (child.ContentType == ChatContentType.Video)
                        {
                            media.backup_video_media = child.MediaBackup;
                            media.media_video_path = System.IO.Path.GetFileName(child.MediaBackup);
                            newItem.medias.Add(media);
                        }

                        noteView.items.Add(newItem);
                    }

                    nnd.Add(noteView);

                    //每条进行事件回调处理
                    DataSelectVM.Instance.Wrap_eventAnalysisNote(this, noteView);
                }
                catch (Exception ex)
                {
                    Logger.Info("ICloud_ChatEvent exception: " + ex.ToString());
                }
            }

            //增加本地数据缓存
            SaveToLocalCache("Note", nnd);
        }

        /// <summary>
        /// Maps message content types to the text codes stored in note items. Any type other than
        /// image or video gives "1".
        /// </summary>
        private string ConvertDeviceProcessorChatContentType(ChatContentType cct)
        {
            if (cct == ChatContentType.Image)
            {
                return "2";
            }
            else if (cct == ChatContentType.Video)
            {
                return "4";
            }

            return "1";
        }

        /// <summary>
        /// Sorts analysed media by app. Photo-app images and videos become photo records with
        /// thumbnails, collected and forwarded as one batch. Media from any other app become media
        /// records forwarded one by one and collected per app for the cache. Entries that are null
        /// or have no backup path are skipped entirely.
        /// </summary>
        private void ICloud_MediaEvent(object sender, AnalysisMediaEventArgs e)
        {
            Logger.Info($"ICloud_MediaEvent: Data {e.Data.Count}, Images {e.Images.Count}, Audios {e.Audios.Count}, Videos {e.Videos.Count}, Documents {e.Documents.Count}");
            List<StructPhotoData> photoDatas = new List<StructPhotoData>();
            var noteAttachDatas = new List<StructMediaData>();
            var calendarAttachDatas = new List<StructMediaData>();
            var reminderAttachDatas = new List<StructMediaData>();
            foreach (var item in e.Data)
            {
                if (null != item && !string.IsNullOrEmpty(item.BackupPath))
                {
                    // Photo-app items that are neither image nor video are dropped without being
                    // forwarded or cached.
                    if (item.AppType == DeviceProcessor.Enums.Interlayers.AppType.Photo)
                    {
                        if (item.MediaType == DeviceProcessor.Enums.Interlayers.MediaType.Image ||
                            item.MediaType == DeviceProcessor.Enums.Interlayers.MediaType.Video)
                        {
                            try
                            {
                                // A video's thumbnail is made from its separate preview image, and
                                // an image's from the backed-up file itself.
                                var originImgFile = item.MediaType == DeviceProcessor.Enums.Interlayers.MediaType.Video ? item.VideoImage : item.BackupPath;
                                var thumbImgFile = string.Empty;

                                // The thumbnail is only made when the source file exists;
                                // otherwise thumb_file_path stays empty.
                                if (!string.IsNullOrWhiteSpace(originImgFile) && System.IO.File.Exists(originImgFile))
                                {
                                    var ext = System.IO.Path.GetExtension(item.MediaName);
                                    // The thumbnail is written next to the source as the source
                                    // path plus ".mnt"; for example x.jpg gives x.jpg.mnt. The
                                    // HEIC flag comes from the media name's extension, compared
                                    // without case.
                                    thumbImgFile = originImgFile + ".mnt";
                                    ImageHelper.SaveThubmFile(originImgFile, thumbImgFile, 122, ext.Equals(".heic", StringComparison.CurrentCultureIgnoreCase));
                                }

                                var photo = new StructPhotoData()
                                {
                                    date = item?.CreateTime?.ToString("yyyy-MM-dd HH:mm:ss") ?? "",
                                    duration = (float)item.Duration,
                                    filesize = item.FileSize,
                                    has_adjustments = 0,
                                    imageUrl = item.RelativePath ?? "",
                                    is_deleted = item.IsDeleted ? 1 : 0,
                                    is_video = item.MediaType == DeviceProcessor.Enums.Interlayers.MediaType.Video ? 1 : 0,
                                    mutation_backup_path = "",
                                    mutation_device_path = "",
                                    name = item.MediaName ?? "",
                                    origin_file_id = "",
                                    origin_file_path = item.BackupPath ?? "",
                                    other_file_path = "",
                                    path = "",
                                    tag = item.IsDeleted ? "deleted" : "",
                                    thumb_file_id = "",
                                    thumb_file_path = thumbImgFile ?? "",
                                    thumbUrl = "",
                                    type = 0,
                                    uuid = ""
                                };
                                photoDatas.Add(photo);
                            }
                            catch (Exception ex)
                            {
                                Logger.Info("ICloud_MediaEvent exception1: " + ex.ToString());
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            var p = new StructMediaData()
                            {
                                file_size = (int)item.FileSize,
                                media_type = ConvertDeviceProcessorMediaType(item.MediaType),
                                relative_path = item?.BackupPath?.Replace("\\", "/") ?? "",
                                backup_path = item.BackupPath ?? ""
                            };
                            // Photos is only the fallback app label: media from apps other than
                            // notes, calendar and reminders are forwarded with it but are not
                            // added to any cache list.
                            var emAnalysisType = EnumMediaApp.Photos;
                            if (item.AppType == DeviceProcessor.Enums.Interlayers.AppType.Notes)
                            {
                                emAnalysisType = EnumMediaApp.NotesAttachment;
                                noteAttachDatas.Add(p);
                            }
                            else if (item.AppType == DeviceProcessor.Enums.Interlayers.AppType.Calendar)
                            {
                                emAnalysisType = EnumMediaApp.CalendarAttachment;
                                calendarAttachDatas.Add(p);
                            }
                            else if (item.AppType == DeviceProcessor.Enums.Interlayers.AppType.Reminder)
                            {
                                emAnalysisType = EnumMediaApp.ReminderAttachment;
                                reminderAttachDatas.Add(p);
                            }

                            //每条进行事件回调处理
                            DataSelectVM.Instance.Wrap_eventAnalysisMedia(this, p, emAnalysisType);
                        }
                        catch (Exception ex)
                        {
                            Logger.Info("ICloud_MediaEvent exception2: " + ex.ToString());
                        }
                    }
                }
            }

            // Each batch is saved and forwarded only when it has entries, so empty events create
            // no cache files.
            if (photoDatas.Count > 0)
            {
                SaveToLocalCache("Photos", photoDatas);
                // Photos are forwarded as a whole batch, unlike the media records forwarded one by
                // one above.
                DataSelectVM.Instance.Wrap_eventAnalysisPhoto(this, photoDatas, false);
            }

            if (noteAttachDatas.Count > 0)
            {
                SaveToLocalCache("NoteAttach", noteAttachDatas);
            }

            if (calendarAttachDatas.Count > 0)
            {
                SaveToLocalCache("CalendarAttach", calendarAttachDatas);
            }

            if (reminderAttachDatas.Count > 0)
            {
                SaveToLocalCache("ReminderAttach", reminderAttachDatas);
            }
        }

        /// <summary>
        /// Maps media types to the record's number: Image 0, Audio 1, Video 2, Document 3, and
        /// anything else 4.
        /// </summary>
        private int ConvertDeviceProcessorMediaType(DeviceProcessor.Enums.Interlayers.MediaType mt)
        {
            int mtvalue = -1;
            if (mt == DeviceProcessor.Enums.Interlayers.MediaType.Image)
            {
                mtvalue = 0;
            }
            else if (mt == DeviceProcessor.Enums.Interlayers.MediaType.Audio)
            {
                mtvalue = 1;
            }
            else if (mt == DeviceProcessor.Enums.Interlayers.MediaType.Video)
            {
                mtvalue = 2;
            }
            else if (mt == DeviceProcessor.Enums.Interlayers.MediaType.Document)
            {
                mtvalue = 3;
            }
            else
            {
                mtvalue = 4;
            }

            return mtvalue;
        }

        /// <summary>
        /// Converts iCloud drive entries into nodes with the default node type and an empty URL,
        /// caches them under "iCloudDisk" and forwards the whole list. An entry that fails to
        /// convert is logged and skipped.
        /// </summary>
        private void ICloud_DiskMediaEvent(object sender, iCloudDiskMediaEventArgs e)
        {
            Logger.Info($"ICloud_DiskMediaEvent: Data {e.Data.Count}, Images {e.Images.Count}, Audios {e.Audios.Count}, Videos {e.Videos.Count}, Documents {e.Documents.Count}");
            List<UltDataLibs.iCloudWrapper.iCloudNode> icNodeDatas = new List<UltDataLibs.iCloudWrapper.iCloudNode>();
            foreach (var item in e.Data)
            {
                try
                {
                    var node = new UltDataLibs.iCloudWrapper.iCloudNode()
                    {
                        NodeType = default(UltDataLibs.iCloudNodeType),
                        Size = item.Size,
                        Extension = item.Ext ?? "",
                        URL = "",
                        DownloadID = item.DownloadId ?? "",
                        ID = item.Id ?? "",
                        Name = item.Name ?? ""
                    };
                    icNodeDatas.Add(node);
                }
                catch (Exception ex)
                {
                    Logger.Info("ICloud_DiskMediaEvent exception: " + ex.ToString());
                }
            }

            SaveToLocalCache("iCloudDisk", icNodeDatas);
            DataSelectVM.Instance.Wrapper_eventQueryiCloudDisk(this, icNodeDatas);
        }

        /// <summary>
        /// Writes one batch as a JSON file under the analysis path and records the file name under
        /// its key in _dicLocalCache. The file is numbered so repeated batches of one type do not
        /// overwrite each other. Errors are only logged; the method always returns 0.
        /// </summary>
        private int SaveToLocalCache(string typeStr, object objSaveData)
        {
            try
            {
                int duplicate = 0;
                string file = string.Empty;
                // Picks the first unused number for this key. For example, a third Contact batch
                // gets UICache_Contact_3.json because _1 and _2 are already in _listDuplicate.
                do
                {
                    duplicate++;
                    file = String.Format("UICache_{0}_{1}.json", typeStr, duplicate);
                } while (_listDuplicate.Contains(file));

                // The name is reserved before the write, so a failed write still uses up its
                // number.
                _listDuplicate.Add(file);

                System.IO.File.WriteAllText(System.IO.Path.Combine(SignIniCloudVM.Instance.iCloud.InitInfo.AnalysisPath, file),
                        JsonUtil.ToJson(objSaveData));

                // Keys are the type strings passed in. They become property names in
                // UICache_ALL.json, which LoadLocalCache reads back by name, so the strings must
                // match what it reads.
                if (_dicLocalCache.ContainsKey(typeStr.ToString()))
                {
                    _dicLocalCache[typeStr.ToString()].Add(file);
                }
                else
                {
                    List<string> fileList = new List<string>() { file };
                    _dicLocalCache[typeStr.ToString()] = fileList;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Info("SaveToLocalCache ex: " + ex.ToString());
            }

            return 0;
        }

        /// <summary>
        /// Every cache file name used in the current run. QueryDownload clears it before each scan.
        /// </summary>
        private List<string> _listDuplicate = new List<string>();
        /// <summary>
        /// Maps each cache key to its files in write order. ICloud_FinishEvent serialises it as the
        /// index file.
        /// </summary>
        private Dictionary<string, List<string>> _dicLocalCache = new Dictionary<string, List<string>>();
        //加载本地缓存 path: download path directory
        public int LoadLocalCache(string path)
        {
            string filein_ALL = System.IO.Path.Combine(path, "UICache_ALL.json");
            if (System.IO.File.Exists(filein_ALL))
            {
                var json = System.IO.File.ReadAllText(filein_ALL);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    //Start progress event
                    DataManageVM.Instance.InitTimer(2000, 96.0, 1.0);

                    // The index's properties share the key names SaveToLocalCache used, such as
                    // Contact, Calendar or Photos, and each holds a list of file names. A missing
                    // list is treated as empty.
                    var localObj = JsonUtil.ToObject<iCloudLocalData>(json);

                    //contact
                    foreach (var file in localObj.Contact ?? Enumerable.Empty<string>())
                    {
                        // IsStopped is checked before each file and each record. A break in the
                        // inner loop only leaves that file; the outer check then ends the
                        // category.
                        if (IsStopped)
                        {
                            break;
                        }

                        // Names in the index are relative, so they are resolved against the folder
                        // passed in. Files that no longer exist are skipped.
                        var filein = System.IO.Path.Combine(path, file);
                        if (System.IO.File.Exists(filein))
                        {
                            var jsonObj = System.IO.File.ReadAllText(filein);
                            var dataObj = JsonUtil.ToObject<List<StructContactData>>(jsonObj);

                            foreach (var child in dataObj)
                            {
                                if (IsStopped)
                                {
                                    break;
                                }

                                // Replayed through the same DataSelectVM call the live contact
                                // handler uses, so results look the same as in a live scan.
                                DataSelectVM.Instance.Wrap_eventAnalysisContact(this, child);
                            }
                        }
                    }

                    //iCloudDisk
                    foreach (var file in localObj.iCloudDisk ?? Enumerable.Empty<string>())
                    {
                        if (IsStopped)
                        {
                            break;
                        }

                        var filein = System.IO.Path.Combine(path, file);
                        if (System.IO.File.Exists(filein))
                        {
                            var jsonObj = System.IO.File.ReadAllText(filein);
                            var dataObj = JsonUtil.ToObject<List<UltDataLibs.iCloudWrapper.iCloudNode>>(jsonObj);

                            // Drive nodes and photos are forwarded one file batch at a time, with
                            // no per-record stop check.
                            DataSelectVM.Instance.Wrapper_eventQueryiCloudDisk(this, dataObj);
                        }
                    }

                    //CalendarAttach
                    foreach (var file in localObj.CalendarAttach ?? Enumerable.Empty<string>())
                    {
                        if (IsStopped)
                        {
                            break;
                        }

                        var filein = System.IO.Path.Combine(path, file);
                        if (System.IO.File.Exists(filein))
                        {
                            var jsonObj = System.IO.File.ReadAllText(filein);
                            var dataObj = JsonUtil.ToObject<List<StructMediaData>>(jsonObj);

                            foreach (var child in dataObj)
                            {
                                if (IsStopped)
                                {
                                    break;
                                }

                                // Calendar attachments are replayed before the calendar events
                                // themselves.
                                DataSelectVM.Instance.Wrap_eventAnalysisMedia(this, child, UltDataLibs.DataAnalysis.EnumMediaApp.CalendarAttachment);
                            }
                        }
                    }

                    //calendar
                    foreach (var file in localObj.Calendar ?? Enumerable.Empty<string>())
                    {
                        if (IsStopped)
                        {
                            break;
                        }

                        var filein = System.IO.Path.Combine(path, file);
                        if (System.IO.File.Exists(filein))
                        {
                            var jsonObj = System.IO.File.ReadAllText(filein);
                            var dataObj = JsonUtil.ToObject<List<StructCalendarData>>(jsonObj);

                            foreach (var child in dataObj)
                            {
                                if (IsStopped)
                                {
                                    break;
                                }

                                DataSelectVM.Instance.Wrap_eventAnalysisCalendar(this, child);
                            }
                        }
                    }

                    //Reminder
                    foreach (var file in localObj.Reminder ?? Enumerable.Empty<string>())
                    {
                        if (IsStopped)
                        {
                            break;
                        }

                        var filein = System.IO.Path.Combine(path, file);
                        if (System.IO.File.Exists(filein))
                        {
                            var jsonObj = System.IO.File.ReadAllText(filein);
                            var dataObj = JsonUtil.ToObject<List<StructReminderData>>(jsonObj);

                            foreach (var child in dataObj)
                            {
                                if (IsStopped)
                                {
                                    break;
                                }

                                DataSelectVM.Instance.Wrap_eventAnalysisReminder(this, child);
                            }
                        }
                    }

                    //Photos
                    foreach (var file in localObj.Photos ?? Enumerable.Empty<string>())
                    {
                        if (IsStopped)
                        {
                            break;
                        }

                        var filein = System.IO.Path.Combine(path, file);
                        if (System.IO.File.Exists(filein))
                        {
                            var jsonObj = System.IO.File.ReadAllText(filein);
                            var dataObj = JsonUtil.ToObject<List<StructPhotoData>>(jsonObj);

                            // Passes the same false flag the live media handler uses.
                            DataSelectVM.Instance.Wrap_eventAnalysisPhoto(this, dataObj, false);
                        }
                    }

                    //note
                    foreach (var file in localObj.Note ?? Enumerable.Empty<string>())
                    {
                        if (IsStopped)
                        {
                            break;
                        }

                        var filein = System.IO.Path.Combine(path, file);
                        if (System.IO.File.Exists(filein))
                        {
                            var jsonObj = System.IO.File.ReadAllText(filein);
                            var dataObj = JsonUtil.ToObject<List<StructNoteData>>(jsonObj);

                            foreach (var child in dataObj)
                            {
                                if (IsStopped)
                                {
                                    break;
                                }

                                DataSelectVM.Instance.Wrap_eventAnalysisNote(this, child);
                            }
                        }
                    }

                    //NoteAttach
                    foreach (var file in localObj.NoteAttach ?? Enumerable.Empty<string>())
                    {
                        if (IsStopped)
                        {
                            break;
                        }

                        var filein = System.IO.Path.Combine(path, file);
                        if (System.IO.File.Exists(filein))
                        {
                            var jsonObj = System.IO.File.ReadAllText(filein);
                            var dataObj = JsonUtil.ToObject<List<StructMediaData>>(jsonObj);

                            foreach (var child in dataObj)
                            {
                                if (IsStopped)
                                {
                                    break;
                                }

                                DataSelectVM.Instance.Wrap_eventAnalysisMedia(this, child, UltDataLibs.DataAnalysis.EnumMediaApp.NotesAttachment);
                            }
                        }
                    }
                }
                else
                {
                    return -2;
                }
            }
            else
            {
                return -1;
            }

            // Reached after a full replay or after a stop; either way the result view models are
            // marked complete and the data view is shown.
            Logger.Info($"LoadLocalCache ok: path is {path}, stop is {IsStopped}");
            ResetDataCompleteState(true);
            GC.Collect();
            DataSelectVM.Instance.BeginShowDataView();
            return 0;
        }

        private void Wrapper_eventDownloadProgress(double dbProgress)
        {
        }

        /// <summary>
        /// Runs after the scan call returns. With no network it shows an error and returns to the
        /// data view; otherwise it reports a stop or a finish, and on finish measures the folder
        /// size in the background. Whatever the outcome, it then writes SaveTime.txt with the
        /// current time into the backup folder.
        /// </summary>
        private void Wrapper_eventAllTypeFinish(object sender)
        {
            IsFinish = true;
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFromiCloud, UltData.Manager.GAction.DownloadiCloudFinsh, "NetError");
                // The dialog must be shown on the UI thread, but this method runs on the
                // QueryDownload task, so it goes through the dispatcher.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_NetWorkError"), "", Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);
                    DataSelectVM.Instance.BeginShowDataView();
                }));
            }
            else
            if (IsStopped)//单击停止
            {
                SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFromiCloud, UltData.Manager.GAction.DownloadiCloudFinsh, "Stop");
            }
            else
            {
                SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFromiCloud, UltData.Manager.GAction.DownloadiCloudFinsh, "Finsh");

                if (iCloudListVM.Instance.DownLoadItem != null)//下载或扫描本地文件
                {
                    if (Directory.Exists(iCloudListVM.Instance.DownLoadItem.BackupPath))
                    {
                        // The folder size is measured and reported on a separate task so the
                        // finish handling is not delayed.
                        Task.Run(() =>
                        {
                            var size = UltData.Helper.FileSizeHelper.GetFileSize(DiskHelper.GetFolderSize(iCloudListVM.Instance.DownLoadItem.BackupPath));
                            SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFromiCloud, UltData.Manager.GAction.iCloudDataSize, size);
                        });
                    }

                }
            }

            if (!string.IsNullOrEmpty(iCloudListVM.Instance.DownLoadItem?.BackupPath))
            {
                if (!Directory.Exists(iCloudListVM.Instance.DownLoadItem.BackupPath))
                {
                    // Re-created if missing so that SaveTime.txt can always be written.
                    Directory.CreateDirectory(iCloudListVM.Instance.DownLoadItem.BackupPath);
                }

                File.WriteAllText(System.IO.Path.Combine(iCloudListVM.Instance.DownLoadItem.BackupPath, "SaveTime.txt"), TimeHelper.ToStr(DateTime.Now));
            }
        }

        /// <summary>
        /// Handles the end of a query. The progress timer is stopped in every case. A positive
        /// value is the shortfall in disk space: it is formatted as a size and shown with the save
        /// drive's letter, the first character of the root, for example D from D:\, and then the
        /// data view is shown.
        /// </summary>
        private void Wrapper_eventAllQueryFinish(long iSpaceNotEnough)
        {
            //无论成功失败不再显示下载百分比
            DataManageVM.Instance.KillTimer();

            if (iSpaceNotEnough > 0)
            {
                var size = FileSizeHelper.GetFileSize(iSpaceNotEnough);
                var strDisk = System.IO.Path.GetPathRoot(DiskSpaceHelper.GetUltdataSavePath()).Substring(0, 1);

                Execute.OnUIThread(() =>
                {
                    OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("iCloud_ExactDiskSpaceNotEnougth"), size, strDisk), "", Components.LanSer.GetString("btn_ok"),
                                                      System.Windows.MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);
                });
                //切换到数据选择界面
                DataSelectVM.Instance.BeginShowDataView();
            }
        }

        #endregion
        
        public void BeginDownloadStage()
        {
            Task.Factory.StartNew(() =>
            {
            });
        }

        /// <summary>
        /// Records a finished download in the saved list. Loads of a local record are skipped. Size
        /// and date are set on a background task, and the item is then added and the count tip
        /// updated on the UI thread.
        /// </summary>
        void ICloudDataSelectVM_SaveDownLoadDataAction()
        {
            if (iCloudListVM.Instance.DownLoadItem != null)
            {
                if (!iCloudListVM.Instance.IsScanLocalFile)
                {
                    Task.Run(() =>
                    {
                        iCloudListVM.Instance.DownLoadItem.BackupDate = DateTime.Now;
                        try
                        {
                            // A failed size read is ignored, leaving the old size and
                            // HasCaculatedSize values in place, and the item is still added.
                            iCloudListVM.Instance.DownLoadItem.BackupSize = DiskHelper.GetFolderSize(iCloudListVM.Instance.DownLoadItem.BackupPath);
                            iCloudListVM.Instance.DownLoadItem.HasCaculatedSize = true;
                        }
                        catch (Exception)
                        {
                        }
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            iCloudListVM.Instance.ItemsAdd(iCloudListVM.Instance.DownLoadItem);
                            iCloudListVM.Instance.Tip = String.Format(Components.LanSer.GetString("SelectRecordTip"), iCloudListVM.Instance.Items.Count);
                        }));

                    });
                }
            }
        }

        /// <summary>
        /// 恢复页面选中的类型初始化
        /// </summary>
        private void InitDataManageDataTypes()
        {
            DataManageVM.Instance.DataTypeItems.Clear();
            DataManageVM.Instance.ThreePartDataTypeItems.Clear();
            // Lazy query, evaluated again by each FirstOrDefault below against the current
            // selection.
            var dataObjs = DataTypes.Where(x => x.IsSelected);

            var icloudModel = dataObjs.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.iCloud);
            if (icloudModel != null)
            {
                // The iCloud drive, photo and contact entries are the select page's own objects,
                // not copies, so the reset loop below also changes their SelectedType on the
                // select page.
                DataManageVM.Instance.DataTypeItems.Add(icloudModel);
            }

            var photoModel = dataObjs.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.Photos);
            if (photoModel != null)
            {
                DataManageVM.Instance.DataTypeItems.Add(photoModel);
                DataManageVM.Instance.DataTypeItems.Add(video);//合并写在照片下面
            }

            var contactModel = dataObjs.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.Contacts);
            if (contactModel != null)
            {
                DataManageVM.Instance.DataTypeItems.Add(contactModel);
            }

            var noteModel = dataObjs.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.Notes);
            if (noteModel != null)
            {
                // Notes, reminders and calendars get new objects with results-page icons and
                // names, so the reset does not touch the select-page items for these types.
                DataManageVM.Instance.DataTypeItems.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
                {
                    TypeName = Components.LanSer.GetString("ListView_Parameter_Notes"),
                    ImgPath = "/UltData;component/Themes/Images/DataTypes/Notes.png",
                    DataType = BackupOptionType.Notes,
                    SwitchType = UltData.Enum.DataManageType.Notes,
                    DataCategoryType = DataCategory.MemOther
                });
                DataManageVM.Instance.DataTypeItems.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
                {
                    TypeName = Components.LanSer.GetString("ListView_Parameter_NoteAttachements"),
                    ImgPath = "/UltData;component/Themes/Images/DataTypes/Notes.png",
                    SwitchType = UltData.Enum.DataManageType.NotesAttachment,
                    DataCategoryType = DataCategory.MemOther
                });
            }

            var reminderModel = dataObjs.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.Reminders);
            if (reminderModel != null)
            {
                DataManageVM.Instance.DataTypeItems.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
                {
                    TypeName = Components.LanSer.GetString("ListView_Parameter_Reminders"),
                    ImgPath = "/UltData;component/Themes/Images/DataTypes/Reminders.png",
                    DataType = BackupOptionType.Reminders,
                    SwitchType = UltData.Enum.DataManageType.Reminders,
                    DataCategoryType = DataCategory.MemOther
                });

            }

            var calendarModel = dataObjs.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.Calendars);
            if (calendarModel != null)
            {
                DataManageVM.Instance.DataTypeItems.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
                {
                    TypeName = Components.LanSer.GetString("ListView_Parameter_Calendar"),
                    ImgPath = "/UltData;component/Themes/Images/DataTypes/Calendar.png",
                    DataType = BackupOptionType.Calendar,
                    SwitchType = UltData.Enum.DataManageType.Calendars,
                    DataCategoryType = DataCategory.MemOther
                });
                DataManageVM.Instance.DataTypeItems.Add(new UltData.ViewModels.RecoverFromDevice.DataModel()
                {
                    TypeName = Components.LanSer.GetString("ListView_Parameter_CalendarAttachements"),
                    ImgPath = "/UltData;component/Themes/Images/DataTypes/Calendar.png",
                    SwitchType = UltData.Enum.DataManageType.CalendarsAttachment,
                    DataCategoryType = DataCategory.MemOther
                });

            }

            // Every listed category, and the select-all state, starts unselected on the results
            // page.
            foreach (var c in DataManageVM.Instance.DataTypeItems)
            {
                c.SelectedType = DataSelectedType.UnSelect;
            }
            DataManageVM.Instance.SelectAllSelectType = DataSelectedType.UnSelect;
        }

        /// <summary>
        /// Selects every category and sets the select-all state to match, without raising the
        /// per-item tri-state logic.
        /// </summary>
        public void InitAllTypeSelected()
        {
            DataTypes.ToList().ForEach(x => { x.IsSelected = true;});
            AllSelectedType = DataSelectedType.AllSelect;
        }

        /// <summary>
        /// Sets the stop flag before asking the iCloud object to stop, so code that checks
        /// IsStopped sees it set while the stop is being carried out. It always returns 0.
        /// </summary>
        public int Stop()
        {
            Logger.Info($"iCloud stop...at {DataManageVM.Instance.ScanPercent}");
            IsStopped = true;
            SignIniCloudVM.Instance.iCloud.StopAnalysis();
            Logger.Info("iCloud stop ok");
            return 0;
        }

        /// <summary>
        /// Sets the completion flag on all six result view models at once. The default false is
        /// used when a scan starts, and true when it finishes or a cache replay ends.
        /// </summary>
        public void ResetDataCompleteState(bool status = false)
        {
            ContactsVM.Instance.IsAnalysisCompleted = status;
            CalendarVM.Instance.IsAnalysisCompleted = status;
            NoteVM.Instance.IsAnalysisCompleted = status;
            RemindersVM.Instance.IsAnalysisCompleted = status;
            PhotoManagerVM.Instance.IsAnalysisCompleted = status;
            PhotoVideoManageVM.Instance.IsAnalysisCompleted = status;
        }
    }
}
