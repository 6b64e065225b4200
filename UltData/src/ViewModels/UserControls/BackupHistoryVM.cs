/*
 * Backs the backup history page: a list of past and imported backup folders, kept in a SQLite
 * table and mirrored in Records, which the single Instance loads newest first. Viewing a record
 * parses its folder on a worker thread, falls back to the folder's data cache, and hands the
 * record to DataManageVM, whose init-finished event swaps in the data view. Importing lets the
 * user pick a folder and parses its backup info into a new record. The record is stored at once
 * and its size is filled in later in the background, while Delete removes the files and the table
 * row. Record holds the selected entry and is set after each import.
 */
using System;
using System.Windows;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UltData.Base;
using UltData.Enum;
using UltData.Views;
using UltData.Model;
using UltData.Manager;
using UltData.Helper;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Themes.Controls;
using AppService.VVM;
using TS.ControlLibV2.Commands;
using TS.MvvmLight.Command;
using TS.Common.Helper;
using TS.Foundation.Data.Backup;
using static AppService.Component.Components;

namespace UltData.ViewModels.UserControls
{
    public class BackupHistoryVM : AppService.VVM.ViewModelBase
    {
        /// <summary>
        /// Created on first read of Instance; the null check inside the lock keeps two concurrent
        /// first reads from building two copies.
        /// </summary>
        private static BackupHistoryVM _instance = null;
        private HistoryRecord _record;
        public static BackupHistoryVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                            _instance = new BackupHistoryVM();
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Mirror of the history table that the page shows; entries are matched by FolderPath, and
        /// AddRecord keeps one entry per folder.
        /// </summary>
        public BindableCollection<HistoryRecord> Records { get; set; } = new BindableCollection<HistoryRecord>();
        private BackupInfoHelper _BackupInfoAnalysiser = new BackupInfoHelper();
        private log4net.ILog _logger = log4net.LogManager.GetLogger("BackupHistoryVM");
        private readonly static Object _lockObj = new Object();
        /// <summary>
        /// Maps the current recovery mode to the page BackToHome returns to; Backup and History
        /// both lead to the backup home page, and a mode not listed falls back to
        /// CommonVar.MainView.
        /// </summary>
        private ConcurrentDictionary<DataRecoveryMode, DevicePageToken> _backViews = new ConcurrentDictionary<DataRecoveryMode, DevicePageToken>()
        {
            [DataRecoveryMode.FromDevice] = DevicePageToken.HomeView,
            [DataRecoveryMode.Backup] = DevicePageToken.BackupHomeView,
            [DataRecoveryMode.History] = DevicePageToken.BackupHomeView
        };
        private BackupHistoryVM()
        {
            // Loads every stored record once, with the newest Date first; later changes go through
            // AddRecord, Delete and the import code.
            Records.AddRange(SqliteHelperBase<HistoryRecordSqliteHelper>.Instance.ReadAll().OrderByDescending(x => x.Date).ToList());
        }

        public HistoryRecord Record
        {
            get => _record;
            set
            {
                if (_record == value) return;
                _record = value;
                RaisePropertyChanged("Record");
            }
        }
        /// <summary>
        /// Each read of these properties builds a new command instance around the same handler.
        /// </summary>
        public RelayCommand<HistoryRecord> SeeCmd => new RelayCommand<HistoryRecord>(See);
        public RelayCommand<HistoryRecord> DeleteCmd => new RelayCommand<HistoryRecord> (Delete);
        public RelayCommand BackToHomeCmd => new RelayCommand(BackToHome);
        public RelayCommand ImportBackupFileCmd => new RelayCommand(ImportBackupFile);
        public RelayCommand GoToBackupCmd => new RelayCommand(GoToBackup);
        /// <summary>
        /// Shows the loading overlay, then parses on a worker thread so the UI stays responsive.
        /// </summary>
        private void See(HistoryRecord item)
        {
            MainViewModel.Instance.IsOcclusion = true;
            MainViewModel.Instance.IsLoading = true;
            DataSelectVM.Instance.startTime = DateTime.Now;
            Task.Run(() =>
            {
                _logger.Info(item.FolderPath);
                // Size is in bytes, so 52428800 bytes is reported as 50.00MB.
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Backup_iPhone, null, 0, GACategory.HistoricalBackup, GAction.Click_View, new Dictionary<string, string>() { ["label1"] = ((double)item.Size / 1024 / 1024).ToString("f2") + "MB" });
                // A folder that does not parse as a backup can still be opened from its data
                // cache; only when both of the cache's item lists are empty is it treated as
                // broken.
                if (!_BackupInfoAnalysiser.Parse(item.FolderPath))
                {
                    DataCacheHelper dataCache = new DataCacheHelper(item.FolderPath);
                    if (!dataCache.GetDataTypeItems().Any() && !dataCache.GetThreePartDataTypeItems().Any())
                    {
                        // The dialog must run on the UI thread; answering Yes starts a fresh
                        // folder import.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBoxResult messageBoxResult = TS.ControlLibV2.Controls.MessageBox.Show(Application.Current.MainWindow,
                                out _,
                                LanSer.GetString("ImportBackupFileFailTip"),
                                "",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Error,
                                LanSer.GetString("Reimport"),
                                LanSer.GetString("btn_ok"));
                            if (Equals(MessageBoxResult.Yes, messageBoxResult))
                            {
                                ImportBackupFile();
                            }
                        });
                        return;
                    }
                }
                // Removing the handler before adding it keeps a single subscription however many
                // times See runs, so the view switch happens once per init.
                DataManageVM.Instance.DataTypeItemsInitFinishEvent -= Instance_DataTypeItemsInitFinishEvent;
                DataManageVM.Instance.DataTypeItemsInitFinishEvent += Instance_DataTypeItemsInitFinishEvent;
                DataManageVM.Instance.ShowCache(item);
            }).ContinueWith(t =>
            {
                MainViewModel.Instance.IsOcclusion = false;
                MainViewModel.Instance.IsLoading = false;
            });
        }
        /// <summary>
        /// Clears the overlay and replaces the main view with DataManageView; the view is created
        /// through the dispatcher because WPF views need the UI thread.
        /// </summary>
        private void Instance_DataTypeItemsInitFinishEvent(object sender, EventArgs e)
        {
            MainViewModel.Instance.IsOcclusion = false;
            MainViewModel.Instance.IsLoading = false;
            Application.Current.Dispatcher.Invoke(() =>
            {
                return MainViewModel.Instance.MainView = new DataManageView() { DataContext = DataManageVM.Instance };
            });
        }
        /// <summary>
        /// Asks for confirmation first; any answer other than Yes leaves the files, the table and
        /// the list untouched.
        /// </summary>
        private void Delete(HistoryRecord item)
        {
            if (TS.ControlLibV2.Controls.MessageBox.Show(Application.Current.MainWindow, LanSer.GetString("DeleteBackupTip")
                  , showType: MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;
            // An imported record points at a folder the user picked, so only its DataBases
            // subfolder is removed; for any other record the whole backup folder is deleted.
            if (item.IsImport)
            {
                try
                {
                    var path = Path.Combine(item.FolderPath, "DataBases");
                    foreach (var file in Directory.GetFiles(path))
                    {
                        DeviceProcessor.Utils.FileUtil.Delete(file, false);
                    }
                    DiskHelper.DeleteDirectory(path);
                }
                catch { }
            }
            else
            {
                try
                {
                    DiskHelper.DeleteDirectory(item.FolderPath);
                }
                catch { }
            }
            // File errors are swallowed above, so the row and the list entry are removed even when
            // the folder could not be deleted.
            SqliteHelperBase<HistoryRecordSqliteHelper>.Instance.Delete(item);
            Records.Remove(item);
        }
        private void BackToHome()
        {
            if (_backViews.TryGetValue(MainViewModel.Instance.DataRecoveryMode, out DevicePageToken view))
            {
                MainViewModel.Instance.Switch(view);
            }
            else
            {
                MainViewModel.Instance.MainView = CommonVar.MainView;
            }
        }
        /// <summary>
        /// Reports the click, opens a folder picker at the last used path, and passes the chosen
        /// folder to the path overload.
        /// </summary>
        private void ImportBackupFile()
        {
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Backup_iPhone, null, 0, GACategory.HistoricalBackup, GAction.Click_Import, new Dictionary<string, string>());
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = false;
            folderBrowserDialog.SelectedPath = ConfigHelper.GetKeyValue("SelectediTunesBackupPath");  //To specify the file directory you selected when get started 
            var result = folderBrowserDialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
                return;
            string selectDir;
            // Reading SelectedPath can throw; in that case the exception is logged and a warning
            // is shown instead of importing.
            try
            {
                selectDir = folderBrowserDialog.SelectedPath;
            }
            catch (Exception ex)
            {
                Logger.Info("Import backup exception: " + ex.ToString());
                OkMessageDialogCustom.ShowMessage(LanSer.GetString("RecoveriTunes_ImportPathTooLong"), "", LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                return;
            }
            ImportBackupFile(selectDir);
        }
        /// <summary>
        /// Either reports a failed parse, selects an existing record for the same folder, or adds,
        /// stores and sizes a new record.
        /// </summary>
        private void ImportBackupFile(string selectPath)
        {
            if (string.IsNullOrWhiteSpace(selectPath)) return;
            BackupFileInfoWrapper wrapper = null;
            try
            {
                // Parse loads this folder into the analyser, and the getters below read from it; a
                // false result or an exception leaves wrapper null.
                if (_BackupInfoAnalysiser.Parse(selectPath))
                {
                    var info = new BackupFileInfo();
                    var productType = _BackupInfoAnalysiser.GetProductType();
                    productType = DeviceManager.GetInstance().ProductTypeToModel(productType);
                    info.Model = $"{productType} ({_BackupInfoAnalysiser.GetProductVersion()})";
                    info.Name = _BackupInfoAnalysiser.GetName();
                    info.Date = TimeHelper.ToStr(_BackupInfoAnalysiser.GetDate()).ToString();
                    info.Path = selectPath;
                    info.Owner = _BackupInfoAnalysiser.IsCustomized() ? "UltData" : "iTunes"; //To see the backup file is iTunes or UltData
                    info.Size = 0;
                    info.Options = uint.MaxValue;      //After import, I don't know  the actual type,  So I let this value for the max
                    info.IsEncrypted = _BackupInfoAnalysiser.IsEncrypted();
                    info.Uuid = _BackupInfoAnalysiser.GetUuid();
                    wrapper = new BackupFileInfoWrapper(info);
                }
            }
            catch (Exception ex)
            {
                wrapper = null;
                _logger.Error("BackupListViewModel : Failed to Import Backup File Info. Exception : " + ex.Message);
            }
            // Failure is split by whether the folder holds a Manifest.plist, and each case sends
            // its own analytics label and message.
            if (wrapper == null)
            {
                if (File.Exists(Path.Combine(selectPath, "Manifest.plist")))
                {
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Backup_iPhone, null, 0, GACategory.HistoricalBackup, GAction.ImportFailed, new Dictionary<string, string>() { ["label1"] = "路径损坏" });
                    OkMessageDialogCustom.ShowMessage(LanSer.GetString("ImportBackupFileFailTip"), "", LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                }
                else
                {
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Backup_iPhone, null, 0, GACategory.HistoricalBackup, GAction.ImportFailed, new Dictionary<string, string>() { ["label1"] = "其他失败" });
                    OkMessageDialogCustom.ShowMessage(LanSer.GetString("devicePassword_tips_Select_Nobackup"), "", LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                }
                return;
            }

            // Folders are matched by exact string; a match is only selected and remembered, never
            // added again.
            var record = Records.FirstOrDefault(x => x.FolderPath == selectPath);
            if (record != null)
            {
                this.Record = record;
                ConfigHelper.AddKey("SelectediTunesBackupPath", selectPath);
                return;
            }
            record = new HistoryRecord();
            record.Uuid = wrapper.UUID;
            record.DeviceName = wrapper.Info.Name;
            record.DeviceModel = wrapper.Info.Model;
            record.FolderPath = selectPath;
            // Date is the folder's creation time, not the date read from the backup.
            record.Date = Directory.GetCreationTime(record.FolderPath);
            record.ScanTypes = "";
            record.IsImport = true;
            // -1 marks the size as unknown until the background task below measures it.
            record.Size = -1;
            // The record is listed and selected before the insert, and Id is filled from the value
            // Insert returns.
            AddRecord(record);
            this.Record = record;
            record.Id = SqliteHelperBase<HistoryRecordSqliteHelper>.Instance.Insert(record);
            //After Import size 
            Task.Run(() =>
            {
                // If measuring fails the size stays -1, and Update still writes the record.
                try { record.Size = DiskHelper.GetFolderSize(record.FolderPath); } catch { }
                SqliteHelperBase<HistoryRecordSqliteHelper>.Instance.Update(record);
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Backup_iPhone, null, 0, GACategory.HistoricalBackup, GAction.ImportSuccessful, new Dictionary<string, string>() { ["label1"] = ((double)record.Size / 1024 / 1024).ToString("f2") + "MB" });
            });

            // Saved so that the next folder picker opens at this path.
            ConfigHelper.AddKey("SelectediTunesBackupPath", selectPath);
        }
        private void GoToBackup()
        {
            // Reuses BackupHomeVM's backup command, so the backup mode setup is kept in one place.
            BackupHomeVM.Instance.BackupCmd.Execute(null);
        }
        /// <summary>
        /// Ignores a record whose FolderPath is already listed; otherwise puts it at the top, ahead
        /// of the older entries.
        /// </summary>
        public void AddRecord(HistoryRecord item)
        {
            if (Records.Any(x => x.FolderPath == item.FolderPath))
                return;
            Records.Insert(0, item);
        }
    }
}
