/*
 * Lists the device backups found on this machine, lets the user import another backup folder, and
 * passes the chosen backup on to the data-selection step. A single shared instance holds the view
 * data. When the view loads, LoadBackupFileInfos clears the list and refills it by scanning every
 * user profile's MobileSync backup folders, sorting the results newest first and selecting the top
 * entry. Folder sizes are filled in later on a background task, so Size reads 0 until Calculated
 * is set. Imports go through AddBackupToList, which skips duplicates by path and puts new entries
 * at the top. ButtonView_Click decrypts the chosen backup when it is encrypted, caching the
 * decrypted folder in dicEncryptBackups, and then configures DataSelectVM before it starts a scan
 * or changes page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Globalization;

using System.Threading.Tasks;

using UltData.Manager;
using log4net;


using UltData.Model;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Enum;
using UltData.Base;
using UltData.Helper;

using AppService.Core;
using TS.MvvmLight.Command;
using TS.Common.Helper;
using TS.Service;
using TS.Foundation.Data.Backup;
using AppService.VVM;
using AppService.Component;
using UltData.Themes.Controls;
using UltData.Dialogs;
using UltData.Views.RecoverFromiTunes;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace UltData.ViewModels.RecoverFromiTunes
{
    /// <summary>
    /// View model for the backup list page. Instance hands out one shared copy, so the list, the
    /// selection and the decryption cache persist between visits to the page.
    /// </summary>
    public class BackupBrowserViewModel : ViewModelBase, IVM
    {

        /// <summary>
        /// Lazily created shared instance, built once under _lockObj by the Instance getter.
        /// </summary>
        private static BackupBrowserViewModel _instance = null;

        private static readonly object _lockObj = new object();

        TS.Service.ApplicationContext _AppContext = null;

        /// <summary>
        /// One parser is reused for every backup. Its getters are only called after a successful
        /// Parse on the same path, because they report on the backup that was parsed last.
        /// </summary>
        private UltData.Helper.BackupInfoHelper _BackupInfoAnalysiser = null;
        private RelayCommand import_BackupList_Command = null;


        private RelayCommand deepscan_AllDisks_Command = null;
        private RelayCommand _leftBtnDownSelectCommand = null;
        private RelayCommand _backToHomeCommand = null;
        private RelayCommand _nextCommand = null;

        public Action Cancel { get; set; }

        public Action Close { get; set; }

        public Action OK { get; set; }


        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from each building one. The first
        /// access runs the constructor, which may already load the backup list.
        /// </summary>
        public static BackupBrowserViewModel Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_lockObj)
                    {
                        if (null == _instance)
                        {
                            _instance = new BackupBrowserViewModel();
                        }
                    }
                }
                return _instance;
            }
        }

        private ILog _logger = LogManager.GetLogger("BackupBrowserViewModel");
        private readonly string ITUNES_BACKUP_PATH_FOR_NORMAL = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Apple Computer\MobileSync\Backup";
        private readonly string ITUNES_BACKUP_PATH_FOR_STORE = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Apple\MobileSync\Backup";
        /// <summary>
        /// Maps an original backup path to the folder its decrypted copy was written to, so
        /// ButtonView_Click can reuse an earlier decryption instead of asking for the password
        /// again.
        /// </summary>
        public Dictionary<string, string> dicEncryptBackups = new Dictionary<string, string>();

        /// <summary>
        /// The list is filled here only when SendGAManager's check for "isiTunesListLoad" returns
        /// true. Otherwise it is filled when OnViewLoaded runs.
        /// </summary>
        public BackupBrowserViewModel()
        {
            _AppContext = IoC.Get<ApplicationContext>();
            _BackupInfoAnalysiser = new UltData.Helper.BackupInfoHelper();
            if (SendGAManager.GetInstance().IsSendGAInfo("isiTunesListLoad"))
            {
                LoadBackupFileInfos();
            }
        }

        public TS.Foundation.Data.Backup.BackupFileInfo SelectedBackInfo { set; get; }

        /// <summary>
        /// Runs on every load of the view. LoadBackupFileInfos clears the list first, so entries
        /// imported from folders outside the standard backup locations drop out of the list after a
        /// reload.
        /// </summary>
        public override void OnViewLoaded(IView view)
        {
            //选择备份列表
            LoadBackupFileInfos();
        }

        private UltData.Model.BackupBrowserViewData _ViewData = new UltData.Model.BackupBrowserViewData();
        /// <summary>
        /// Replacing the whole ViewData object raises a change notification so bindings pick up the
        /// new instance. Changes inside the existing object rely on that object's own
        /// notifications.
        /// </summary>
        public BackupBrowserViewData ViewData
        {
            get
            {
                return _ViewData;
            }
            set
            {
                _ViewData = value;
                RaisePropertyChanged("ViewData");
            }
        }
        
        public RelayCommand Import_BackupList_Command
        {
            get
            {
                if (null == import_BackupList_Command)
                {
                    import_BackupList_Command = new RelayCommand(importBackupInList);
                }
                return import_BackupList_Command;
            }
        }
        /// <summary>
        /// The click is reported together with the current backup count. If IsHideDownLoadiTunesWin
        /// is true, the flag is cleared and the setup dialog is shown instead of the folder picker,
        /// so the picker only opens on a later click.
        /// </summary>
        private void importBackupInList(object para)
        {
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.iTunes, GAction.Click_ImportBackup, new Dictionary<string, string> { { "Label1", this.ViewData.BackedupFiles.Count.ToString() } }, null);
            if (MainViewModel.Instance.IsHideDownLoadiTunesWin == true)
            {
                MainViewModel.Instance.IsHideDownLoadiTunesWin = false;
                ShowWindowHelper.ShowDialogWin(new iTunesDownSetUp() { DataContext = iTunesSetUpVM.Instance }, MainViewModel.Instance.TitleString.Value, false, null, null, System.Windows.Application.Current.MainWindow);
            }
            else
            {
                ButtonBrowser_Click();
            }
        }

        public RelayCommand Deepscan_AllDisks_Command
        {
            get
            {
                if (null == deepscan_AllDisks_Command)
                {
                    deepscan_AllDisks_Command = new RelayCommand(DeepScanAllDisks);
                }
                return deepscan_AllDisks_Command;
            }
        }

        /// <summary>
        /// Opens the disk-scanning dialog modally, centred on the main window. This call blocks
        /// until the user closes the dialog.
        /// </summary>
        private void DeepScanAllDisks(object para)
        {
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.iTunes, GAction.Click_ScanDisk, new Dictionary<string, string> { { "Label1", this.ViewData.BackedupFiles.Count.ToString() } }, null);
            UltData.Dialogs.DiskScanningDialog dg = new Dialogs.DiskScanningDialog();
            dg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dg.Owner = System.Windows.Application.Current.MainWindow;
            dg.ShowDialog();
        }

        #region 选中备份列表

        public RelayCommand LeftBtnDownSelectCommand
        {
            get
            {
                if (null == _leftBtnDownSelectCommand)
                {
                    _leftBtnDownSelectCommand = new RelayCommand(SelectData);
                }
                return _leftBtnDownSelectCommand;
            }
        }
        /// <summary>
        /// Keeps a single selection by clearing IsSelected on every entry and then setting it on
        /// the clicked one. A parameter that is not a BackupFileInfoWrapper is ignored.
        /// ViewData.SelectedInfo is not changed here.
        /// </summary>
        private void SelectData(object para)
        {
            UltData.Model.BackupFileInfoWrapper selectItem = para as UltData.Model.BackupFileInfoWrapper;
            if (selectItem != null)
            {
                foreach (var item in ViewData.BackedupFiles)
                {
                    item.IsSelected = false;
                }

                selectItem.IsSelected = true;
            }
        }
        #endregion

        #region 打开第三方备份
        //打开备份文件夹按钮
        public void ButtonBrowser_Click()
        {
            // Opens a folder picker, hands the chosen folder to AddBackupToList with error dialogs
            // and auto-select turned on, and reports success only when the backup was actually
            // added.
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.BeforeScaniTunesBackup, "ImportiTunes");
            CommonOpenFileDialog dlg = new CommonOpenFileDialog();

            dlg.IsFolderPicker = true;//允许选取文件夹目录
            dlg.EnsurePathExists = true;
            dlg.AllowNonFileSystemItems = false;
            dlg.Multiselect = false;
            dlg.ShowPlacesList = true;

            // Starts the picker in the folder saved by the last successful import, which
            // AddBackupToList stores under "SelectediTunesBackupPath" when needSelectLatest is
            // true.
            dlg.DefaultDirectory = ConfigHelper.GetKeyValue("SelectediTunesBackupPath");

            if (dlg.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            string selectPath;
            // Any exception from reading FileName is logged and reported to the user with the
            // path-too-long message, and the import stops there.
            try
            {
                selectPath = dlg.FileName;
            }
            catch (Exception ex)
            {
                Logger.Info("Import backup exception: " + ex.ToString());
                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoveriTunes_ImportPathTooLong"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);
                return;
            }
            int int_result = AddBackupToList(selectPath, true, true);

            _logger.Info(string.Format("Import single backup: {0}", int_result));
            // Only 0 counts as a successful import. A path that is already in the list returns -2
            // and is not reported, even though that entry is selected.
            if (int_result == 0)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.BeforeScaniTunesBackup, "ImportiTunesSuccess");
            }

        }
        /// <summary>
        /// Return codes: -1 for a blank path, -2 when an entry already has this exact Path, -3 when
        /// the folder cannot be parsed or yields neither a model nor a name, and 0 when a new entry
        /// was inserted at the top of the list.
        /// </summary>
        public int AddBackupToList(string selectPath, bool needErrorMsg, bool needSelectLatest)
        {
            if (String.IsNullOrWhiteSpace(selectPath))
            {
                return -1;
            }

            // Paths are compared as exact strings, so the same folder written with different
            // letter case or a trailing backslash counts as a new backup.
            for (int i = 0; i < ViewData.BackedupFiles.Count; i++)
            {
                if (ViewData.BackedupFiles[i].Info != null && ViewData.BackedupFiles[i].Info.Path == selectPath)
                {
                    if (needSelectLatest)
                    {
                        ViewData.SelectedInfo = ViewData.BackedupFiles[i];
                        foreach (var item in ViewData.BackedupFiles)
                        {
                            item.IsSelected = false;
                        }
                        ViewData.BackedupFiles[i].IsSelected = true;

                    }
                    return -2;
                }
            }

            BackupFileInfoWrapper bfiw = null;

            try
            {
                // If Parse returns false, or any step throws, bfiw stays null and the method falls
                // through to the -3 branch below.
                if (_BackupInfoAnalysiser.Parse(selectPath))
                {
                    BackupFileInfo bfi = new BackupFileInfo();
                    string productType = _BackupInfoAnalysiser.GetProductType();
                    string convertedModel = DeviceManager.GetInstance().ProductTypeToModel(productType);
                    // Model is stored as "model (version)", for example "iPhone X (14.2)".
                    // ButtonView_Click later reads the OS version back out of the text after the
                    // last '('.
                    bfi.Model = string.Format("{0} ({1})", convertedModel, _BackupInfoAnalysiser.GetProductVersion());
                    bfi.Name = _BackupInfoAnalysiser.GetName();

                    // A backup is accepted when the model lookup or the backup name is non-empty.
                    // If both are empty, bfiw stays null and the backup is rejected.
                    if (!string.IsNullOrEmpty(convertedModel) || !string.IsNullOrEmpty(bfi.Name))
                    {
                        bfi.Date = UltData.Helper.TimeHelper.ToStr(_BackupInfoAnalysiser.GetDate());
                        bfi.Path = selectPath;
                        bfi.Owner = _BackupInfoAnalysiser.IsCustomized() ? "UltData" : "iTunes";
                        bfi.Size = 0;
                        // Imported entries get every Options bit set, while scanned entries take
                        // their Options from the parser.
                        bfi.Options = uint.MaxValue;
                        bfi.IsEncrypted = _BackupInfoAnalysiser.IsEncrypted();
                        bfi.Uuid = _BackupInfoAnalysiser.GetUuid();
                        // Must calculate size
                        bfiw = new BackupFileInfoWrapper(bfi);
                        // The folder size is computed off the UI thread so the import returns at
                        // once. Calculated is set even when sizing fails, in which case Size stays
                        // 0.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                bfi.Size = (ulong)TS.Common.Helper.DiskHelper.GetFolderSize(bfi.Path);
                            }
                            catch (Exception ex)
                            {
                                _logger.Error("BackupListViewModel : Failed to Calculate Backup File Size. Exception : " + ex.Message);
                            }
                            bfiw.Calculated = true;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                bfiw = null;
                _logger.Error("BackupListViewModel : Failed to Import Backup File Info. Exception : " + ex.Message);
            }

            if (null == bfiw)
            {
                if (needErrorMsg)
                {
                    // Chooses between two messages: the "no backup" message when Manifest.plist is
                    // missing from the folder, and the "corrupt backup" message when it exists but
                    // parsing failed.
                    if (!File.Exists(Path.Combine(selectPath, "Manifest.plist")))
                    {
                        UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("devicePassword_tips_Select_Nobackup"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);
                    }
                    else
                    {
                        UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("devicePassword_tips_Select_Corrupt"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);
                    }
                }

                return -3;
            }

            // Inserting at index 0 puts the new import at the top of the list, whatever its backup
            // date, instead of placing it in the date order used by LoadBackupFileInfos.
            ViewData.BackedupFiles.Insert(0, bfiw);

            if (needSelectLatest)
            {
                ViewData.SelectedInfo = bfiw;

                foreach (var item in ViewData.BackedupFiles)
                {
                    item.IsSelected = false;
                }
                ViewData.BackedupFiles[0].IsSelected = true;

                // Saves the path so the next folder picker opens there.
                ConfigHelper.AddKey("SelectediTunesBackupPath", selectPath);
            }

            if (ViewData.BackedupFiles.Count > 0)
            {
                ViewData.IsEmptyData = false;
            }
            return 0;
        }
        #endregion

        #region 进入扫描
        //扫描你选择的备份
        public void ButtonView_Click(UltData.Model.BackupFileInfoWrapper bfiw)
        {

            // While IsHideDownLoadiTunesWin is true, this call only clears the flag and shows the
            // setup dialog. The backup is not opened until a later call.
            if (MainViewModel.Instance.IsHideDownLoadiTunesWin == true)
            {
                MainViewModel.Instance.IsHideDownLoadiTunesWin = false;
                ShowWindowHelper.ShowDialogWin(new iTunesDownSetUp() { DataContext = iTunesSetUpVM.Instance }, MainViewModel.Instance.TitleString.Value, false, null, null, System.Windows.Application.Current.MainWindow);
            }


            else if (bfiw == null)
            {
                UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(AppService.Component.Components.LanSer.GetString("RecoveriTunes_tips_selectBackup"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);
            }
            else if (!string.IsNullOrEmpty(bfiw.Info.Path) && Directory.Exists(bfiw.Info.Path))
            {
                // This branch runs only when the backup folder still exists on disk. Otherwise the
                // method does nothing. The report includes the backup count and the readable size,
                // which is "0"-sized if the background sizing has not finished yet.
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.iTunes, GAction.Click_UseBackup, new Dictionary<string, string> { { "Label1", this.ViewData.BackedupFiles.Count.ToString() }, { "Label2", UltData.Helper.FileSizeHelper.GetFileSize((long)bfiw.Info.Size) } }, null);

                #region Select single backup
                // Marks the entry as selected without clearing the other entries, unlike
                // SelectData.
                bfiw.IsSelected = true;

                if (bfiw.Info.IsEncrypted)//如果备份加密
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.EncryptBackup, "Null");

                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.BeforeScaniTunesBackup, "iTunesBackupEncrypt");
                    #region 查找是否已经解密
                    string strDecryptFolder = string.Empty;
                    // Looks for an earlier decryption of this backup. The cached folder is reused
                    // only if it still exists and holds a Manifest.mbdb or Manifest.db file.
                    if (dicEncryptBackups.ContainsKey(bfiw.Info.Path))
                    {
                        string strPath = dicEncryptBackups[bfiw.Info.Path];//path
                        if (Directory.Exists(strPath))
                        {
                            string strManifestMBDB = Path.Combine(strPath, "Manifest.mbdb");
                            string strManifestDB = Path.Combine(strPath, "Manifest.db");
                            if (File.Exists(strManifestMBDB) || File.Exists(strManifestDB))
                            {
                                strDecryptFolder = strPath;
                            }
                        }

                    }
                    #endregion
                    if (string.IsNullOrEmpty(strDecryptFolder))//没有找到解密的备份文件夹
                    {
                        // No usable decrypted copy was found, so the modal decryption dialog asks
                        // for the password and produces a decrypted folder.
                        BackupDecryptDialog dlg = new BackupDecryptDialog(bfiw.Info, false);
                        dlg.Owner = System.Windows.Application.Current.MainWindow;
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.EnterPass, "Null");
                        dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                        dlg.ShowDialog();
                            // If the dialog closed without decrypting, the method returns here and
                            // no page change or scan happens.
                            if (!dlg.IsDecrypted)
                            {
                                return;
                            }
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.DecryptSucc, "Null");
                            // Caches the decrypted folder under the original path and points the
                            // wrapper at it. Clearing IsEncrypted makes later calls on this entry
                            // take the unencrypted branch, keeping the Folder set here.
                            dicEncryptBackups[bfiw.Info.Path] = dlg.DecryptedFolder;
                            bfiw.Folder = dlg.DecryptedFolder;
                            bfiw.Info.IsEncrypted = false;
                    }
                    else
                    {
                        bfiw.Folder = strDecryptFolder;
                    }
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.UnencryptedBackup, "Null");
                }

                SelectedBackInfo = bfiw.Info;

                string productVersion = SelectedBackInfo.Model;
                Version osversion;

                // Takes the text after the last '(' and strips the ')'. For example, "iPhone X
                // (13.4.1)" becomes "13.4.1", which is at least 13.0, so m_bOverIOS13 becomes
                // true. A bare "13" fails Version.TryParse, because it needs at least two
                // components, and then m_bOverIOS13 keeps its previous value.
                if (Version.TryParse(productVersion.Substring(productVersion.LastIndexOf('(') + 1).TrimEnd(')'), out osversion))
                {
                    if (osversion >= new Version(13, 0))
                    {
                        DataSelectVM.Instance.m_bOverIOS13 = true;
                    }
                    else
                    {
                        DataSelectVM.Instance.m_bOverIOS13 = false;
                    }
                }

                // Whole megabytes, rounded down: 1,610,612,736 bytes gives 1536 MB. The value is 0
                // if the background sizing has not finished.
                UInt64 itunesBackupSize = bfiw.Info.Size / 1024 / 1024;
                string backupSize = itunesBackupSize.ToString() + " MB";
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.iTunesBackupSize, backupSize);
                // The backup name has its invalid file-name characters replaced, so it can be used
                // when building output paths.
                DataRecoverVM.Instance.strDeviceName = UltData.Helper.FilePathHelper.ReplaceInvalidChars(bfiw.Info.Name);
                // InitDataType runs before the folder, UUID and type mask are assigned, so these
                // settings are the ones left in place for the scan.
                DataSelectVM.Instance.InitDataType();
                DataSelectVM.Instance.FolderToAnalysis = bfiw.Folder;
                DataSelectVM.Instance.iTunesBackupUUID = bfiw.UUID;
                ViewModels.RecoverFromDevice.DataSelectVM.Instance.m_uiiTunesTypes = uint.MaxValue;
                #endregion

                // In History mode the data-selection view model is loaded and its scan starts
                // straight away. In every other mode the app moves to the data-type selection
                // page.
                if (Equals(DataRecoveryMode.History, MainViewModel.Instance.DataRecoveryMode))
                {
                    DataSelectVM.Instance.LoadedCommand.Execute(null);
                    DataSelectVM.Instance.ScanDataCommand.Execute(null);
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.SelectType, "Null");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.ClickIntoSelectDataType, "");
                    MainViewModel.Instance.Switch(DevicePageToken.NewDataSelectView);
                }
            }
        }
        #endregion

        #region 加载备份文件列表信息
        /// <summary>
        /// Rebuilds the list from the standard backup locations, newest first, selects the top
        /// entry, and then sizes the folders in the background.
        /// </summary>
        private void LoadBackupFileInfos()
        {
            ViewData.BackedupFiles.Clear();

            List<BackupFileInfoWrapper> bfiws = new List<BackupFileInfoWrapper>();

            try
            {
                LoadiTunesBackupFileInfos(ref bfiws);
            }
            catch (Exception ex)
            {
                _logger.Error("BackupListViewModel : Failed to Import Backup File Info. Exception : " + ex.Message);
            }
            // With no backups found, the page is flagged as empty and the method returns before
            // the code below reads index 0.
            if (0 >= bfiws.Count)
            {
                // GALabel's once-only gate limits this report to being sent once.
                if (GALabel.GetInstance().SendGAOnlyOnce(9))
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.iTunesBackupList, "NoiTunesBackup");
                }
                ViewData.IsEmptyData = true;
                return;
            }
            else
            {
                if (GALabel.GetInstance().SendGAOnlyOnce(9))
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AboutPage, GAction.hasiTunesBackup, "hasiTunesBackup" + bfiws.Count);
                }
            }

            // A date that cannot be parsed with the invariant culture is replaced with the minimum
            // date, so the sort below cannot throw and such entries end up last.
            foreach (var item in bfiws)
            {
                try
                {
                    DateTime.Parse(item.Info.Date, DateTimeFormatInfo.InvariantInfo);
                }
                catch (Exception)
                {
                    item.Info.Date = "0001-01-01 00:00:00";
                }
            }

            // Sorts by date, newest first. OrderByDescending is stable, so entries with equal
            // dates keep their scan order.
            foreach (var bfiw in bfiws.OrderByDescending(r => DateTime.Parse(r.Info.Date, DateTimeFormatInfo.InvariantInfo)).ToList())
            {
                ViewData.BackedupFiles.Add(bfiw);
            }

            // The newest backup becomes both the bound selection and the visibly selected item.
            ViewData.SelectedInfo = ViewData.BackedupFiles[0];
            ViewData.BackedupFiles[0].IsSelected = true;

            if (bfiws.Count > 0)
            {
                ViewData.IsEmptyData = false;
            }

            // The task is created cold and then started on the default scheduler. It sizes the
            // folders one after another, only for entries whose Calculated flag is still false,
            // and marks each entry as done even when sizing fails.
            Task task = new Task(() =>
            {
                foreach (var bfiw in bfiws)
                {
                    if (bfiw.Calculated == false)
                    {
                        try
                        {
                            long _backupsize = TS.Common.Helper.DiskHelper.GetFolderSize(bfiw.Info.Path);
                            bfiw.Info.Size = (ulong)_backupsize;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("BackupListViewModel : Failed to Calculate Backup File Size. {0}", ex);
                        }
                        bfiw.Calculated = true;
                    }
                }
            });
            task.Start(TaskScheduler.Default);
        }
        #endregion
        #region 打开标准备份文件列表信息
        /// <summary>
        /// Steps up from the current user profile to its parent folder, for example from
        /// C:\Users\name to C:\Users. For every profile folder there, it collects each subfolder of
        /// the two MobileSync backup locations as a candidate. Any exception stops the rest of the
        /// scan, while entries already added to bfiws are kept.
        /// </summary>
        private void LoadiTunesBackupFileInfos(ref List<BackupFileInfoWrapper> bfiws)
        {
            try
            {
                List<string> backupPaths = new List<string>();
                var name = System.Environment.UserName;
                var path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                if (path.Length > 0)
                {
                    var i = path.LastIndexOf(@"\");
                    string subPath = path.Substring(0, i);

                    DirectoryInfo dInfo = new DirectoryInfo(subPath);

                    foreach (DirectoryInfo d in dInfo.GetDirectories())
                    {
                        string subDir = d.Name;
                        string backupPath = subPath + @"\" + subDir + @"\AppData\Roaming\Apple Computer\MobileSync\Backup";
                        if (Directory.Exists(backupPath))
                        {
                            var dirs = Directory.GetDirectories(backupPath);
                            if (dirs != null && dirs.Length > 0)
                            {
                                foreach (string dir in dirs)
                                {
                                    backupPaths.Add(dir);
                                }
                            }
                        }

                        backupPath = subPath + @"\" + subDir + @"\Apple\MobileSync\Backup";
                        if (Directory.Exists(backupPath))
                        {
                            var dirs = Directory.GetDirectories(backupPath);
                            if (dirs != null && dirs.Length > 0)
                            {
                                foreach (string dir in dirs)
                                {
                                    backupPaths.Add(dir);
                                }
                            }
                        }
                    }
                }


                if (backupPaths.Count > 0)
                {
                    foreach (var backuPath in backupPaths)
                    {
                        // Unlike AddBackupToList, this path neither checks for an empty model and
                        // name nor checks for duplicate paths. Every folder that parses
                        // successfully is added.
                        if (_BackupInfoAnalysiser.Parse(backuPath))
                        {
                            BackupFileInfo bfi = new BackupFileInfo();
                            string productTypeString = _BackupInfoAnalysiser.GetProductType();
                            productTypeString = DeviceManager.GetInstance().ProductTypeToModel(productTypeString);
                            bfi.Model = string.Format("{0} ({1})", productTypeString, _BackupInfoAnalysiser.GetProductVersion());
                            bfi.Name = _BackupInfoAnalysiser.GetName();
                            bfi.Date = UltData.Helper.TimeHelper.ToStr(_BackupInfoAnalysiser.GetDate());
                            bfi.Path = backuPath;
                            bfi.Owner = _BackupInfoAnalysiser.IsCustomized() ? "UltData" : "iTunes";
                            bfi.Size = 0;
                            // Options comes from the parser here, while AddBackupToList sets every
                            // bit.
                            bfi.Options = _BackupInfoAnalysiser.GetOptions();
                            bfi.IsEncrypted = _BackupInfoAnalysiser.IsEncrypted();
                            bfi.Uuid = _BackupInfoAnalysiser.GetUuid();
                            // Must calculate size
                            bfiws.Add(new BackupFileInfoWrapper(bfi));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Error("BackupListViewModel : Failed to Load iTunes Backup File Info. {0}", ex);
            }
        }
        #endregion
        #region 主窗口操作

        public RelayCommand ExecuteBackHome
        {
            get
            {
                if (null == _backToHomeCommand)
                {
                    _backToHomeCommand = new RelayCommand(BackToHome);
                }
                return _backToHomeCommand;
            }
        }

        /// <summary>
        /// Returns to the home page: the title is reset, and the recovery mode goes back to
        /// FromDevice before the page switch.
        /// </summary>
        private void BackToHome(object para)
        {
            UltData.ViewModels.MainViewModel.Instance.TitleString.Value = "ultdata";
            UltData.ViewModels.MainViewModel.Instance.DataRecoveryMode = UltData.Enum.DataRecoveryMode.FromDevice;
            UltData.ViewModels.MainViewModel.Instance.Switch(Enum.DevicePageToken.HomeView);
        }

        #endregion

        #region 主窗口操作
        public RelayCommand NextCommand
        {
            get
            {
                if (null == _nextCommand)
                {
                    _nextCommand = new RelayCommand(NextData);
                }
                return _nextCommand;
            }
        }

        private void NextData(object para)
        {

        }


        #endregion


    }


}
