/*
 * Lists the iCloud download records saved on this computer for the signed-in account and starts a
 * scan of a chosen one. InitBackupList finds record folders on the save drive and loads them on a
 * background task through ItemsAdd. Its continuation then keeps only the newest record and deletes
 * the folders of the rest. DeleteBackup removes one record and remembers it in _deletes, so later
 * loads skip it. ScanData resets the shared scan state on DataManageVM, iCloudDataSelectVM and
 * DataSelectVM and switches the main view. It then sorts the record's saved file lists into
 * categories and loads its local cache off the UI thread. Collaborators are reached as singletons,
 * and this view model is itself a lazily created singleton.
 */
using AppService.Component;
using AppService.VVM;
using DeviceProcessor.Utils;
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using TS.Common.Helper;
using TS.Downloader;
using TS.Foundation.Data.Backup;
using TS.MvvmLight.Command;
using UltData;
using UltData.Base;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.Themes.Controls;
using UltData.ViewModels.Activity;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views;
using static AppService.Component.Components;

namespace UltData.ViewModels.RecoverFromiCloud
{
    /// <summary>
    /// View model for the saved iCloud record list; it is normally used through Instance, so its
    /// fields live for the whole session.
    /// </summary>
    public class iCloudListVM : ViewModelBase, IVM
    {

        #region Fields
        /// <summary>
        /// Records deleted during this session. ItemsAdd checks it so a reload does not bring a
        /// deleted record back, and DeleteTask uses it to remove those records' SaveTime.txt
        /// markers again.
        /// </summary>
        private List<iCloudBackModel> _deletes = new List<iCloudBackModel>();


        /// <summary>
        /// Lazily created shared instance, built on first read of Instance.
        /// </summary>
        private static iCloudListVM _instance;
        private static readonly object _lockObj = new object();

        private ObservableCollection<iCloudBackModel> _items = new ObservableCollection<iCloudBackModel>();
        private string _userName;
        private string _tip;
        private RelayCommand _backToHomeCommand;
        private RelayCommand _existLoginCommand;
        private RelayCommand _scanDataCommand;
        private RelayCommand _backToDataSelectCommand;
        private RelayCommand _deleteBackupCommand;

        private iCloudBackModel _downLoadItem;
        private RelayCommand _closeCmd;
        #endregion

        #region Delegates
        public Action Cancel { get; set; }

        public Action Close { get; set; }

        public Action OK { get; set; }


        #endregion
        /// <summary>
        /// Scan mode label for reports and the scan title: "History" when IsScanLocalFile is true,
        /// otherwise "Current".
        /// </summary>
        public string IsScanLocalFileGA
        {
            get
            {
                return IsScanLocalFile ? "History" : "Current";
            }
        }


        /// <summary>
        /// ScanData sets this to true before it picks the scan title, so a scan started from this
        /// list reads as "History".
        /// </summary>
        public bool IsScanLocalFile { get; set; }

        #region property
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists. The
        /// inner test stops a second thread that waited on the lock from building another instance.
        /// </summary>
        public static iCloudListVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new iCloudListVM();
                        }
                    }
                }
                return _instance;
            }
        }
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }
        /// <summary>
        /// Text that shows how many records are listed. It is set from the "SelectRecordTip" format
        /// with Items.Count after a load or a delete.
        /// </summary>
        public string Tip
        {
            get { return _tip; }
            set
            {
                _tip = value;
                RaisePropertyChanged("Tip");
            }
        }
        /// <summary>
        /// The record picked by the last ScanData call. It is set before the background scan starts
        /// and is never cleared here.
        /// </summary>
        public iCloudBackModel SelectedItem { get; set; }
        public iCloudBackModel DownLoadItem
        {
            get { return _downLoadItem; }
            set
            {
                _downLoadItem = value;
                RaisePropertyChanged("DownLoadItem");
            }

        }
        /// <summary>
        /// Records bound to the list view. ItemsAdd adds to it on the UI dispatcher, and the
        /// InitBackupList continuation cuts it down to the single newest record.
        /// </summary>
        public ObservableCollection<iCloudBackModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged("Items");
            }
        }

        #endregion
        #region BackToHomeCommand
        public RelayCommand BackToHomeCommand
        {
            get
            {
                return _backToHomeCommand ??
                    (_backToHomeCommand = new RelayCommand(BackToHome));
            }
        }

        /// <summary>
        /// Marks the user as still signed in and shows the home view held in CommonVar.MainView,
        /// without logging out.
        /// </summary>
        private void BackToHome(object para)
        {
            SignIniCloudVM.Instance.HasLogin = true;
            MainViewModel.Instance.MainView = CommonVar.MainView;
        }
        #endregion
        #region ExistLoginCommand
        public RelayCommand ExistLoginCommand
        {
            get
            {
                return _existLoginCommand ??
                    (_existLoginCommand = new RelayCommand(ExistLogin));
            }
        }

        /// <summary>
        /// Clears the signed-in flag before calling LogOut, so anything reading HasLogin already
        /// sees false while the logout runs.
        /// </summary>
        private void ExistLogin(object para)
        {
            SignIniCloudVM.Instance.HasLogin = false;
            SignIniCloudVM.Instance.LogOut();
        }
        #endregion
        #region ScanDataCommand
        /// <summary>
        /// The discount prompt call runs on every read of this property, not only when the command
        /// runs. A bound view reads it when the binding is set up.
        /// </summary>
        public RelayCommand ScanDataCommand
        {
            get
            {
                DiscountDialogVM.FunctionClickShowDiscount();
                return _scanDataCommand ??
                    (_scanDataCommand = new RelayCommand(ScanData));
            }
        }

        /// <summary>
        /// GA统计：点击扫描的按钮
        /// </summary>
        private void GA_ClickScanBut(CoreFunc coreFunc)
        {
            // First report is scoped to the given coreFunc. Label1 always lists all six data
            // types, and Label2 is always "History" here, whatever IsScanLocalFile holds.
            Dictionary<string, string> newKeys = new Dictionary<string, string>()
            {
                { "Label1", "iCloudDrive;Contacts;Reminders;Notes;Calendars;PhotoVideo" },
                { "Label2", "History" }
            };
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0, GACategory.DataRecover, GAction.ClickScan, newKeys);

            // Second report is always sent for Device_iCloud, whatever coreFunc was passed, and
            // carries the account name as Label3.
            Dictionary<string, string> keyValues = new Dictionary<string, string>()
            {
                { "Label1", "iCloudDrive;Contacts;Reminders;Notes;Calendars;PhotoVideo" },
                { "Label2", "History" },
                { "Label3",  iCloudDataSelectVM.Instance.UserName}
            };
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.DataRecover, GAction.TriggerScanBegin, keyValues);

            // Sends one Info_ClickScan report for each of the six types, so a single click sends
            // eight reports in total.
            List<string> list = new List<string>() { "iCloudDrive", "Contacts", "Reminders", "Notes", "Calendars", "PhotoVideo" };
            foreach (var fileType in list)
            {
                Dictionary<string, string> newKeys1 = new Dictionary<string, string>()
                {
                    { "Label1", fileType }
                };
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.DataRecover, GAction.Info_ClickScan, newKeys1);
            }
        }
        /// <summary>
        /// Starts a scan of the clicked record. The UI state is reset on the calling thread, the
        /// file loading runs in the background, and the record list is closed in every case.
        /// </summary>
        private void ScanData(object para)
        {
            GA_ClickScanBut(CoreFunc.Device_iCloud);
            // If the parameter is not a record, only the reports and the close run, and no scan
            // starts.
            if (para is iCloudBackModel selected)
            {
                LogUtil.Info(selected.BackupPath);
                // Earlier scan results are cleared before any flags are reset, so the data view
                // starts empty.
                DataManageVM.Instance.ClearAllData(false);
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickDownload, "VertifySucess");
                SelectedItem = para as iCloudBackModel;
                // Both stop flags are cleared here because ScaniCloudLocalData quits its loops as
                // soon as iCloudDataSelectVM.IsStopped is true.
                iCloudDataSelectVM.Instance.IsStopped = false;
                DataSelectVM.Instance.m_bStopped = false;
                iCloudDataSelectVM.Instance.IsDownloadOrScanComplete = false;
                iCloudDataSelectVM.Instance.ResetDataCompleteState(false);
                IsScanLocalFile = true;
                DataRecoverVM.Instance.strDeviceName = iCloudDataSelectVM.Instance.UserName;

                DataManageVM.Instance.RecoverTypes.Clear();
                DataManageVM.Instance.ButtonsEnable = false;
                DataManageVM.Instance.ScanResult = ScanResultType.Scanning;
                // IsScanLocalFile was set to true just above, so this always picks the
                // "LoadingRecord" title key.
                DataManageVM.Instance.SetSacnTitleKey(IsScanLocalFileGA == "History" ? "LoadingRecord" : "Scanning");
                DataManageVM.Instance.StopAnalysisBtnEnable = true;
                DataManageVM.Instance.Title = iCloudDataSelectVM.Instance.UserName;
                DataManageVM.Instance.ScanDownDataTip = LanSer.GetString("iCloud_IsScanningWaiting");
                // A new DataManageView is created on each scan and bound to the shared
                // DataManageVM.
                MainViewModel.Instance.MainView = new DataManageView { DataContext = DataManageVM.Instance };
                DataManageVM.Instance.SelectedDataTypeView = new UltData.Views.Manager.ScanEmptyView();
                DataManageVM.Instance.ShowRecoverToDeviceBtn = Visibility.Hidden;
                DataManageVM.Instance.InitTimer(500, 99.98, 0.01, 3);
                var backModel = para as iCloudBackModel;
                // Must run before the task below: ScaniCloudLocalData looks up the iCloud entry
                // that this method adds to DataTypeItems, and adds the file count to it.
                InitDataManageDataTypes();
                if (backModel != null)
                {


                    // Runs in the background so the UI shows the scanning view while files are
                    // read. The save path is published in CommonVar before the scan reads from it.
                    Task.Run(() =>
                    {
                        CommonVar.iColudSavePath = backModel.BackupPath;
                        ScaniCloudLocalData(backModel.BackupPath);
                        // LoadLocalCache runs only after the category pass has returned. Any
                        // non-zero result stops the progress timer, logs the code and switches to
                        // the data view without further loading.
                        int loadResult = iCloudDataSelectVM.Instance.LoadLocalCache(backModel.BackupPath);
                        if (loadResult != 0)
                        {
                            DataManageVM.Instance.KillTimer();
                            Logger.Info("Local scan failed: " + loadResult);
                            DataSelectVM.Instance.BeginShowDataView();
                            return;

                        }
                    });
                }
            }

            // Closes the record list through the same command the view uses, so both
            // IsShowiCloudList flags are cleared.
            CloseCmd.Execute(null);
        }
        /// <summary>
        /// Reads the file lists saved with a record and merges them, grouped by file type, into the
        /// iCloud entry of AttachmentsVM.AppDataItems. Any exception is logged and swallowed, so a
        /// bad file ends the merge quietly.
        /// </summary>
        private void ScaniCloudLocalData(string path)
        {
            // The node task runs at the same time as this method, and nothing here waits for it.
            Task.Run(() => { DataSelectVM.Instance.NodesTask(); });
            try
            {
                // The iCloud attachment group that receives the categories; it is looked up once
                // for the whole merge.
                var appData = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);

                var iCloudFiles = new List<iCloudFileModel>();

                // Reads iCloudLocal_1.json, iCloudLocal_2.json and so on in order until the first
                // one that is missing or shorter than two bytes. For example, with files 1, 2 and
                // 4 present, only 1 and 2 are read.
                for (int i = 1; i > 0; i++)
                {
                    var jsonLocation = Path.Combine(path, $"iCloudLocal_{i}.json");
                    if (!File.Exists(jsonLocation) || new FileInfo(jsonLocation).Length < 2)
                    {
                        break;
                    }
                    var files = JsonUtil.ToObject<List<iCloudFileModel>>(File.ReadAllText(jsonLocation));
                    // A file whose list is empty adds nothing, but reading still goes on to the
                    // next number.
                    if (files.Count > 0)
                    {
                        iCloudFiles.AddRange(files);
                    }
                }
                var iCloudCategories = new Dictionary<string, List<iCloudFileModel>>();
                string ex = null;
                foreach (var data in iCloudFiles)
                {
                    // The lowercased extension chooses the category. The lists are tested in the
                    // order documents, images, videos, audios, archives, so the first list that
                    // contains the extension wins, and anything else goes to Others.
                    ex = data.Node?.Extension?.ToLower();

                    if (CommonVar.Docs.Contains(ex))
                    {
                        // Each branch creates its category list on first use, so only categories
                        // that have at least one file reach the merge below.
                        if (!iCloudCategories.TryGetValue("ListView_Document_Phone", out var files))
                        {
                            files = new List<iCloudFileModel>();
                            iCloudCategories.Add("ListView_Document_Phone", files);
                        }
                        files.Add(data);
                    }
                    else if (CommonVar.Images.Contains(ex))
                    {
                        if (!iCloudCategories.TryGetValue("ListView_Document_Photos", out var files))
                        {
                            files = new List<iCloudFileModel>();
                            iCloudCategories.Add("ListView_Document_Photos", files);
                        }
                        files.Add(data);
                    }
                    else if (CommonVar.Videos.Contains(ex))
                    {
                        if (!iCloudCategories.TryGetValue("ListView_Document_Videos", out var files))
                        {
                            files = new List<iCloudFileModel>();
                            iCloudCategories.Add("ListView_Document_Videos", files);
                        }
                        files.Add(data);
                    }
                    else if (CommonVar.Audios.Contains(ex))
                    {
                        if (!iCloudCategories.TryGetValue("ListView_Document_Audios", out var files))
                        {
                            files = new List<iCloudFileModel>();
                            iCloudCategories.Add("ListView_Document_Audios", files);
                        }
                        files.Add(data);
                    }
                    else if (CommonVar.Files.Contains(ex))
                    {
                        if (!iCloudCategories.TryGetValue("Archives", out var files))
                        {
                            files = new List<iCloudFileModel>();
                            iCloudCategories.Add("Archives", files);
                        }
                        files.Add(data);
                    }
                    else
                    {
                        if (!iCloudCategories.TryGetValue("ListView_Document_Others", out var files))
                        {
                            files = new List<iCloudFileModel>();
                            iCloudCategories.Add("ListView_Document_Others", files);
                        }
                        files.Add(data);

                    }
                }

                // 分类数据
                foreach (var keyValuePair in iCloudCategories)
                {
                    // Stops before touching more categories once the scan is stopped. The file
                    // count is then not added to the data type.
                    if (iCloudDataSelectVM.Instance.IsStopped)
                    {
                        return;
                    }
                    // A category key already on the group is extended, so several loads in one
                    // session add up. A new key is appended at the end of both AppTypes and
                    // FilterList.
                    AppDataVM category = appData.AppTypes.FirstOrDefault(x => x.TypeKey == keyValuePair.Key);
                    if (category == null)
                    {
                        category = new AppDataVM();
                        category.TypeKey = keyValuePair.Key;
                        // The category key is also used as the resource key for its display name.
                        category.TypeName = LanSer.GetString(keyValuePair.Key);
                        category.ItemsFilter = new List<object>(keyValuePair.Value);
                        category.Items = new AppService.VVM.BindableCollection<object>(keyValuePair.Value);
                        appData.AppTypes.Add(category);
                        appData.FilterList.Add(category);
                    }
                    else
                    {
                        category.ItemsFilter.AddRange(keyValuePair.Value);
                        category.Items.AddRange(keyValuePair.Value);
                    }
                }
                // Takes a copy of the current order, because both collections are cleared before
                // being rebuilt from it.
                List<AppDataVM> filterList = appData.FilterList.ToList();

                // Compares the key order by serializing both key lists to JSON. For example,
                // FilterList [Others, Photos] against a sort order that puts Photos first gives
                // different strings, so both collections are rebuilt.
                if (JsonUtil.ToJson(filterList.Select(x => x.TypeKey).ToList()) != JsonUtil.ToJson(UltData.Model.CommonVar.iCloudFolderSorts))
                {
                    appData.FilterList.Clear();
                    appData.AppTypes.Clear();

                    // Rebuilds in the order of iCloudFolderSorts. A category whose key is not in
                    // that list is dropped from both collections.
                    foreach (var item in UltData.Model.CommonVar.iCloudFolderSorts)
                    {
                        if (iCloudDataSelectVM.Instance.IsStopped)
                        {
                            return;
                        }
                        var temp = filterList.FirstOrDefault(x => x.TypeKey == item);
                        if (temp != null)
                        {
                            appData.AppTypes.Add(temp);
                            appData.FilterList.Add(temp);
                        }
                    }
                }
                // The iCloud entry added by InitDataManageDataTypes gets the number of files read,
                // added to its existing count. Files in categories dropped above are still
                // counted.
                var DataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => DataManageType.iCloud.Equals(x.SwitchType));
                DataModel.TypeDataCount = DataModel.TypeDataCount + iCloudFiles.Count;

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
            }

        }

        #endregion
        #region BackToDataSelectCommand
        public RelayCommand BackToDataSelectCommand
        {
            get
            {
                return _backToDataSelectCommand ??
                    (_backToDataSelectCommand = new RelayCommand(BackToDataSelect));
            }
        }

        /// <summary>
        /// Runs no action when executed.
        /// </summary>
        private void BackToDataSelect(object para)
        {
        }
        #endregion
        #region DeleteBackupCommand
        /// <summary>
        /// The command can run only when it gets a non-null parameter.
        /// </summary>
        public RelayCommand DeleteBackupCommand
        {
            get
            {
                return _deleteBackupCommand ??
                    (_deleteBackupCommand = new RelayCommand(DeleteBackup, o => o != null));
            }
        }

        /// <summary>
        /// Asks for confirmation, then removes the record from the list at once and deletes its
        /// files. The folder itself is deleted on a background task.
        /// </summary>
        private void DeleteBackup(object para)
        {
            var item = para as iCloudBackModel;
            var msgBoxResult = YesNoMessageDialogCustom.ShowMessage(LanSer.GetString("iCloud_DeleteTip"), "",
                 LanSer.GetString("iCloud_Continue"), LanSer.GetString("btn_cancel"),
                 MessageBoxImage.Question, Application.Current.MainWindow);
            if (msgBoxResult != TS.UI.Controls.MessageBoxResult.Yes)
            {
                return;
            }
            // Noted before removal so a reload already under way will not add this record back
            // through ItemsAdd.
            _deletes.Add(item);
            Items.Remove(item);

            if (Directory.Exists(item.BackupPath))
            {
                try
                {
                    if (Directory.Exists(item.BackupPath))
                    {
                        // SaveTime.txt is deleted first and synchronously. InitBackupList deletes
                        // any record folder without this file, so the folder goes on the next load
                        // even if the background delete fails.
                        string lockInfoPath = Path.Combine(item.BackupPath, "SaveTime.txt");
                        if (File.Exists(lockInfoPath))
                        {
                            FileUtil.Delete(lockInfoPath);
                        }
                        // The full folder delete runs off the UI thread. Its failures are only
                        // logged, and the record stays out of the list either way.
                        Task.Run(() =>
                        {
                            try
                            {
                                Directory.Delete(item.BackupPath, true);
                            }
                            catch (Exception ex)
                            {
                                Logger.Info(ex.Message);
                            }
                        });
                    }

                }
                catch (Exception)
                {
                }
            }
            // Refreshes the count text whether or not the folder existed.
            Tip = string.Format(LanSer.GetString("SelectRecordTip"), Items.Count);
        }

        /// <summary>
        /// Deletes the SaveTime.txt marker of every record removed this session, so a folder whose
        /// delete failed is not listed again and is cleaned up by the next InitBackupList. The
        /// first failure ends the loop and is logged.
        /// </summary>
        private void DeleteTask()
        {
            try
            {
                foreach (var item in _deletes)
                {
                    string lockInfoPath = Path.Combine(item.BackupPath, "SaveTime.txt");
                    if (File.Exists(lockInfoPath))
                    {
                        FileUtil.Delete(lockInfoPath);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Info("DeleteTask:" + ex.Message);
            }

        }

        #endregion
        #region CloseCmd
        public RelayCommand CloseCmd
        {
            get
            {
                return _closeCmd ??
                    (_closeCmd = new RelayCommand(ExcuteClose));
            }
        }

        /// <summary>
        /// Hides the record list on both screens that can show it.
        /// </summary>
        private void ExcuteClose(object para)
        {
            iCloudDataSelectVM.Instance.IsShowiCloudList = false;
            DataManageVM.Instance.IsShowiCloudList = false;

        }
        #endregion
        #region InitDataManageDataTypes

        /// <summary>
        /// Replaces DataManageVM's type list with the nine iCloud data types, iCloud files first,
        /// and clears the third-party list.
        /// </summary>
        private void InitDataManageDataTypes()
        {
            DataManageVM.Instance.DataTypeItems.Clear();
            DataManageVM.Instance.ThreePartDataTypeItems.Clear();

            // ScaniCloudLocalData finds this entry by SwitchType iCloud and adds its file count to
            // TypeDataCount.
            DataManageVM.Instance.DataTypeItems.Add(new DataModel { TypeName = LanSer.GetString("iCloud"), ImgPath = "/UltData;component/Themes/Images/iCloud/SignIniCloud_2x.png", DataType = default(BackupOptionType), SwitchType = DataManageType.iCloud, DataCategoryType = DataCategory.iCloud, IsNewAppFlag = true });
            DataManageVM.Instance.DataTypeItems.Add(new DataModel { TypeName = LanSer.GetString("RecoverDevice_DataSelect_Photo"), ImgPath = "/UltData;component/Themes/Images/iCloud/Photo.png", DataType = BackupOptionType.CameraRoll, SwitchType = DataManageType.Photos, DataCategoryType = DataCategory.VideoPhoto });
            DataManageVM.Instance.DataTypeItems.Add(new DataModel { TypeName = LanSer.GetString("RecoverDevice_DataSelect_PhotoVideo"), ImgPath = "/UltData;component/Themes/Images/iCloud/PhotoVideo.png", DataType = BackupOptionType.PhotoVideo, SwitchType = DataManageType.PhotoVideo, DataCategoryType = DataCategory.VideoPhoto });

            DataManageVM.Instance.DataTypeItems.Add(new DataModel { TypeName = LanSer.GetString("RecoverDevice_DataSelect_Contacts"), ImgPath = "/UltData;component/Themes/Images/iCloud/Contact.png", DataType = BackupOptionType.Contact, SwitchType = DataManageType.Contacts, DataCategoryType = DataCategory.SmsCallHistory });

            DataManageVM.Instance.DataTypeItems.Add(new DataModel { TypeName = LanSer.GetString("ListView_Parameter_Notes"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Notes.png", DataType = BackupOptionType.Note, SwitchType = DataManageType.Notes, DataCategoryType = DataCategory.MemOther });
            // The two attachment entries set no DataType, so they keep the default
            // BackupOptionType value.
            DataManageVM.Instance.DataTypeItems.Add(new DataModel { TypeName = LanSer.GetString("ListView_Parameter_NoteAttachements"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Notes.png", SwitchType = DataManageType.NotesAttachment, DataCategoryType = DataCategory.MemOther });


            DataManageVM.Instance.DataTypeItems.Add(new DataModel { TypeName = LanSer.GetString("ListView_Parameter_Reminders"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Reminders.png", DataType = BackupOptionType.Reminders, SwitchType = DataManageType.Reminders, DataCategoryType = DataCategory.MemOther });
            DataManageVM.Instance.DataTypeItems.Add(new DataModel { TypeName = LanSer.GetString("ListView_Parameter_Calendar"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Calendar.png", DataType = BackupOptionType.Calendar, SwitchType = DataManageType.Calendars, DataCategoryType = DataCategory.MemOther });
            DataManageVM.Instance.DataTypeItems.Add(new DataModel { TypeName = LanSer.GetString("ListView_Parameter_CalendarAttachements"), ImgPath = "/UltData;component/Themes/Images/DataTypes/Calendar.png", SwitchType = DataManageType.CalendarsAttachment, DataCategoryType = DataCategory.MemOther });

        }
        #endregion
        #region InitBackupList
        /// <summary>
        /// Rebuilds Items from the record folders on disk for the current account. Loading, and
        /// keeping only the newest record, happen on background tasks, so the list is still filling
        /// after this method returns.
        /// </summary>
        public void InitBackupList()
        {

            // Re-deletes the markers of records deleted earlier. This runs alongside the folder
            // scan, and nothing here waits for it.
            Task.Run(() => { DeleteTask(); });

            if (Items == null)
            {
                Items = new ObservableCollection<iCloudBackModel>();
            }
            else
            {
                Items.Clear();
            }

            // Records live under the root of the save drive, in the Peldabex UltData\iCloud folder.
            string dirPath = Path.Combine(Path.Combine(Path.GetPathRoot(DiskSpaceHelper.GetUltdataSavePath()), "Peldabex UltData"), "iCloud");
            if (!Directory.Exists(dirPath))
                return;
            // A folder belongs to the account when its name is the account's folder name and a
            // yyyyMMdd_HHmmss download time, as the download names it.
            // The query is lazy, so it is evaluated again by Count and again inside the task.
            var folderPrefix = FileUtil.RemoveInvalidChar(iCloudDataSelectVM.Instance.UserName, "_") + "_";
            // With folderPrefix "user_", only names of exactly 5 + 15 = 20 characters that start
            // with "user_" are kept. The ordinal comparison is case-sensitive.
            var directorys = Directory.GetDirectories(dirPath)
                            .Where(x => Path.GetFileName(x).StartsWith(folderPrefix, StringComparison.Ordinal) && Path.GetFileName(x).Length == folderPrefix.Length + 15);
            if (directorys.Count() > 0)
            {
                // Created, then started on the default scheduler, so the folder work runs on the
                // thread pool rather than on the caller's scheduler.
                var task = new Task(() =>
                {
                    try
                    {

                        foreach (var item in directorys)
                        {
                            // A folder with SaveTime.txt is a complete record. A folder without it
                            // is deleted as unfinished or already deleted.
                            string lockInfoPath = Path.Combine(item, "SaveTime.txt");
                            if (File.Exists(lockInfoPath))
                            {


                                var backItem = new iCloudBackModel();
                                // If any step fails, the fields set before it stay on the item and
                                // it is still added. For example, a time that does not match
                                // "yyyy-MM-dd HH:mm:ss" leaves BackupDate at its default, so that
                                // record sorts as oldest.
                                try
                                {
                                    backItem.BackupSize = DiskHelper.GetFolderSize(item);
                                    backItem.BackupAccount = iCloudDataSelectVM.Instance.UserName;
                                    backItem.BackupPath = item;
                                    string bakTime = WriteReadDataHelper.ReadData(lockInfoPath, true);
                                    backItem.BackupDate = DateTime.ParseExact(bakTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error("iCloudListVM : Failed to Calculate DownLoad File Size. {0}", ex);
                                }
                                backItem.HasCaculatedSize = true;

                                // Goes through ItemsAdd so deleted and already listed paths are
                                // skipped and the add runs on the UI thread.
                                ItemsAdd(backItem);
                            }
                            else
                            {
                                try
                                {
                                    // Delete failures are only logged, so the folder is tried
                                    // again on the next load.
                                    Directory.Delete(item, true);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Info(ex.Message);
                                }

                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Info("InitBackupList.directorys:" + ex.Message);
                    }

                });
                task.Start(TaskScheduler.Default);
                // Runs after the load task ends, whether or not it threw, so Tip always gets the
                // loaded count.
                task.ContinueWith((t) =>
                {
                    try
                    {
                        Tip = string.Format(LanSer.GetString("SelectRecordTip"), Items.Count);

                        // Only the record with the latest BackupDate is kept. Every other record's
                        // folder is deleted and the list ends up holding one item, so the report
                        // sends "1" here, and "0" when none loaded.
                        if (Items.Count > 0)
                        {
                            // When two records share the latest date, OrderByDescending keeps list
                            // order for ties, so the first of them in Items is kept.
                            var homeBackItem = Items.OrderByDescending(x => x.BackupDate).First();
                            foreach (var item in Items)
                            {
                                if (item == homeBackItem)
                                {
                                    continue;
                                }
                                try
                                {
                                    Directory.Delete(item.BackupPath, true);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Info(ex.Message);
                                }
                            }

                            Items.Clear();
                            Items.Add(homeBackItem);
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iCloudHistory, GAction.HistoryList, string.Format("{0}", Items.Count));
                        }
                        else
                        {

                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iCloudHistory, GAction.HistoryList, "0");
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.Info("InitBackupList.ContinueWith:" + ex.Message);
                    }
                });


            }

        }
        #endregion
        #region ItemsAdd

        /// <summary>
        /// Adds a loaded record unless it was deleted this session or its BackupPath is already
        /// listed. This makes repeated loads of one folder harmless.
        /// </summary>
        public void ItemsAdd(iCloudBackModel item)
        {
            // Checked on the caller's thread. DeleteBackup adds to _deletes on the UI thread, so a
            // delete made after this check can still let the record in.
            if (_deletes.Any(x => x.BackupPath == item.BackupPath))
            {
                return;
            }
            // Invoke blocks the background loader until the UI thread has added the item, so items
            // appear in folder order and are all present when the load task ends.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {

                if (!Items.Any(x => x.BackupPath == item.BackupPath))
                {
                    Items.Add(item);
                }
            }));
        }
        #endregion
    }
}
