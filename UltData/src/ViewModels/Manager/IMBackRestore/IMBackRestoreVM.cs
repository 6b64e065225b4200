/*
 * Lists the supported chat apps and the iTunes-style backups found on the PC, and sends the user
 * to the backup/restore page for the chosen app. The single shared instance builds both lists in
 * its constructor. IMTypes is filled in a fixed order. GetiTunesBackupList then has LoadiTunesList
 * scan every user folder's MobileSync backup directories, parse each folder through one shared
 * BackupInfoHelper, and return the results, which it sorts newest first into BackupItemsByiTunes.
 * Folder sizes are computed afterwards on a background task, so BackupSize can be filled in after
 * the list is shown. OptIMCommand records analytics, makes the chosen app current and opens
 * IMBackupRestoreView bound to that app's IMTypeVM; BackHomeCommand returns to the main view.
 */
using AppService.Component;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TS.Foundation.Data.Backup;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.Views.Manager.IMBackRestore;

namespace UltData.ViewModels.Manager.IMBackRestore
{
    public class IMBackRestoreVM : ViewModelBase
    {
        #region Instance
        private static readonly object _lockObj = new object();
        private static IMBackRestoreVM _instance;

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the object exists, and
        /// the inner test stops a thread that waited on _lockObj from building a second one. The
        /// constructor scans the disk, so the first read of Instance blocks for that scan.
        /// </summary>
        public static IMBackRestoreVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new IMBackRestoreVM();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion
        
        private log4net.ILog _logger = log4net.LogManager.GetLogger("IMBackRestoreVM");
        /// <summary>
        /// One parser is reused for every backup folder. Its getters read the state left by the
        /// latest successful Parse call, so they must be called right after Parse for the same
        /// folder.
        /// </summary>
        private BackupInfoHelper _backupInfoAnalysiser;

        #region 界面绑定属性字段
        public List<BackupModel> BackupItemsByiTunes { get; set; } = new List<BackupModel>();
        public Dictionary<string, string> dicEncryptBackups = new Dictionary<string, string>();    // 储存加密备份的路径与密码的映射
        #endregion
        /// <summary>
        /// Runs the backup scan synchronously on the calling thread; only the size calculation is
        /// handed to a background task.
        /// </summary>
        public IMBackRestoreVM()
        {
            _backupInfoAnalysiser = new BackupInfoHelper();
            InitIMVMTypes();
            GetiTunesBackupList();
        }
        #region 属性

        public List<IMTypeVM> IMTypes { get; private set; }

        public IMTypeVM SelectedItem { get; set; }

        public int DataDisplayFrom { get; set; }

        public int ReadyToRestoreFrom { get; set; }

        #endregion

        #region 命令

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
        /// Clears the flag that OptIM sets, then swaps the main view back to the stored home view.
        /// </summary>
        private void BackHome(object para)
        {
            // GA Label
            GALabel.GetInstance().IsUserClickIMBackupRestore = false;
            //Page Back  
            MainViewModel.Instance.MainView = CommonVar.MainView;
        }

        private RelayCommand _optIMCommand;

        public RelayCommand OptIMCommand
        {
            get
            {
                if (_optIMCommand == null)
                {
                    // CanExecute is false for a null parameter, so OptIM runs only with an item;
                    // the parameter is cast to IMTypeVM.
                    _optIMCommand = new RelayCommand(OptIM, o => { return o != null; });
                }
                return _optIMCommand;
            }
        }

        private void OptIM(object obj)
        {
            // GA Label
            GALabel.GetInstance().IsUserClickIMBackupRestore = true;
            IMTypeVM model = obj as IMTypeVM;

            this.SelectedItem = model;

            // Each of the four app types sends its own pair of analytics events and records its
            // label; the reports after the switch are sent for every type.
            switch (model.IMType)
            {
                case IMType.WeChat:
                    // SelectApp 页面停留时间
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SelectAppCategory, GAction.Wechat, "");
                    // Home Event
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BackupHome, GAction.Click_WeChat, "null");
                    GALabel.GetInstance().AppFunctionSelect = "Wechat";
                    break;
                case IMType.WhatsApp:
                    // SelectApp 页面停留时间
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SelectAppCategory, GAction.WhatsApp, "");
                    // Home Event
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BackupHome, GAction.Click_WhatsApp, "null");
                    GALabel.GetInstance().AppFunctionSelect = "WhatsApp";
                    break;
                case IMType.Line:
                    // SelectApp 页面停留时间
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SelectAppCategory, GAction.LINE, "");
                    // Home Event
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BackupHome, GAction.Click_Line, "null");
                    GALabel.GetInstance().AppFunctionSelect = "LINE";
                    break;
                case IMType.Viber:
                    // SelectApp 页面停留时间
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SelectAppCategory, GAction.Viber, "");
                    // Home Event
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BackupHome, GAction.Click_Viber, "null");
                    GALabel.GetInstance().AppFunctionSelect = "Viber";
                    break;
            }

            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialApp, GAction.SelectApp, $"{model.IMType}");

            // 修改UserClickPage
            GALabel.GetInstance().UserClickPage = "Interface";

            // The app is made current, and the model is reset to ReadyToBackUp with a fresh tip,
            // before the view is created, so the page opens in that state each time an app is
            // picked.
            SocialAppHelper.SetCurrentSocialAppType(model.IMType);
            model.State = BackUpOrRestoreState.ReadyToBackUp;
            model.BackupInfoTip = string.Format(Components.LanSer.GetString("SocialApp_OneKeyToBackup"), model.IMName);

            // GA
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialApp, GAction.SelectProgram, $"{model.IMType}");
            GAHelper.GetBackupType(model.IMType);


            // The chosen IMTypeVM itself becomes the page's DataContext, so changes made on the
            // page land on the same object held in IMTypes and SelectedItem.
            MainViewModel.Instance.MainView = new IMBackupRestoreView()
            {
                DataContext = model
            };
        }

        #endregion


        #region 方法

        /// <summary>
        /// Rebuilds the list in place when it already exists, so anything bound to the IMTypes
        /// reference keeps the same list object; the Add order below is the order of IMTypes.
        /// </summary>
        private void InitIMVMTypes()
        {
            if (IMTypes == null)
            {
                IMTypes = new List<IMTypeVM>();
            }
            else
            {
                IMTypes.Clear();
            }

            // 注意 GA，这里以下键名和GA中的K5.7.C页面强相关，请注意！
            // WhatsApp
            IMTypes.Add(new IMTypeVM("IM_WhasApp") { IMType = IMType.WhatsApp });
            // line
            IMTypes.Add(new IMTypeVM("IM_Line") { IMType = IMType.Line });
            // viber
            IMTypes.Add(new IMTypeVM("IM_Viber") { IMType = IMType.Viber });
            //wechat
            IMTypes.Add(new IMTypeVM("IM_WeChat") { IMType = IMType.WeChat });
        }

        private void GetiTunesBackupList()
        {
            #region 显示旧备份      

            // Filled by LoadiTunesList; if that call throws, it stays empty and no backups are
            // listed.
            var result = new List<BackupFileInfoWrapper>();

            try
            {
                LoadiTunesList(ref result);
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to Import Backup File Info. Exception : {ex.Message}");
            }

            // in case of mal-format datetime in backup folder
            foreach (var bfiw in result)
            {
                try
                {
                    // A date that fails to parse with invariant rules is replaced by the
                    // minimum-date string. This keeps the parses in the sort and in the copy loop
                    // below from throwing, and such backups fall to the end of the newest-first
                    // list.
                    DateTime.Parse(bfiw.Info.Date, DateTimeFormatInfo.InvariantInfo);
                }
                catch (Exception)
                {
                    bfiw.Info.Date = "0001-01-01 00:00:00";
                }
            }

            // order by datetime
            var orderedResult = result
                .OrderByDescending(r => DateTime.Parse(r.Info.Date, DateTimeFormatInfo.InvariantInfo))
                .ToList();

            // conver to structio
            foreach (var item in orderedResult)
            {
                // BackupItemsByiTunes is appended to, not cleared; this method is called only from
                // the constructor.
                var backupModel = new BackupModel();
                backupModel.IsiTunesBackup = true;
                backupModel.BackupPath = item.Info.Path;
                // 设备系统
                backupModel.SysVersion = item.Info.Model;
                // 备份包版本号
                backupModel.AppVersion = item.Info.SocialAppVersion;

                // Parsed again from the string; because of the fallback above, an unreadable date
                // becomes DateTime.MinValue here.
                backupModel.BackupDate = DateTime.Parse(item.Info.Date, DateTimeFormatInfo.InvariantInfo);
                backupModel.BackupDeviceName = item.Info.Name;
                backupModel.IsEncrypted = item.Info.IsEncrypted;
                backupModel.UUID = item.Info.Uuid;

                BackupItemsByiTunes.Add(backupModel);
            }

            // Sizes are measured after the list is built, on a thread-pool task, so the
            // constructor does not wait while each backup folder is walked.
            var task = new Task(() =>
            {
                foreach (var backupModel in BackupItemsByiTunes)
                {
                    if (!backupModel.HasCaculatedSize)
                    {
                        try
                        {
                            backupModel.BackupSize =
                                TS.Common.Helper.DiskHelper.GetFolderSize(backupModel.BackupPath);
                        }
                        catch (Exception e)
                        {
                            Logger.Error("BackupListViewModel : Failed to Calculate Backup File Size. {0}", e);
                        }

                        // Set even when measuring failed, so a failed folder is not measured again
                        // and keeps whatever BackupSize it had.
                        backupModel.HasCaculatedSize = true;
                    }
                }
            });
            task.Start(TaskScheduler.Default);
            #endregion
        }

        /// <summary>
        /// Get iTunes Backup List
        /// </summary>
        /// <param name="bfiws"></param>
        private void LoadiTunesList(ref List<BackupFileInfoWrapper> bfiws)
        {
            try
            {
                // 先找到所有用户的Backup目录，然后将该目录下的UDID目录加入List予以解析
                var paths = new List<string>();
                // Takes the parent of the current profile folder (C:\Users\name gives C:\Users)
                // and treats each subfolder there as a user profile. A profile path without a
                // backslash makes Substring throw; the outer catch logs that and leaves bfiws
                // empty.
                var str = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                if (str.Length > 0)
                {
                    var index = str.LastIndexOf("\\");
                    // 定位到用户User目录
                    var usersStr = str.Substring(0, index);
                    var backupRootDir = new System.IO.DirectoryInfo(usersStr);

                    var subDirs = backupRootDir.GetDirectories();
                    foreach (var subDir in subDirs)
                    {
                        // 拼接成所有用户的 [User]\AppData\Roaming\Apple Computer\MobileSync\Backup
                        var userName = subDir.Name;
                        // Two locations are checked for each user, one under AppData\Roaming and
                        // one under Apple. Every subfolder found under either is queued as a
                        // backup candidate.
                        var backupDir = $"{usersStr}\\{userName}\\AppData\\Roaming\\Apple Computer\\MobileSync\\Backup";
                        if (System.IO.Directory.Exists(backupDir))
                        {
                            var backupUuidFolders = System.IO.Directory.GetDirectories(backupDir);
                            if (backupUuidFolders != null && backupUuidFolders.Length > 0)
                            {
                                foreach (var item in backupUuidFolders)
                                {
                                    paths.Add(item);
                                }
                            }
                        }

                        backupDir = $"{usersStr}\\{userName}\\Apple\\MobileSync\\Backup";
                        if (System.IO.Directory.Exists(backupDir))
                        {
                            var backupUuidFolders = System.IO.Directory.GetDirectories(backupDir);
                            if (backupUuidFolders != null && backupUuidFolders.Length > 0)
                            {
                                foreach (var item in backupUuidFolders)
                                {
                                    paths.Add(item);
                                }
                            }
                        }
                    }
                }

                if (paths.Count > 0)
                {
                    foreach (var item in paths)
                    {
                        // Folders that Parse rejects are skipped without a log entry; for accepted
                        // ones the getters below read the values Parse just loaded.
                        if (_backupInfoAnalysiser.Parse(item))
                        {
                            var bfi = new BackupFileInfo();
                            var productType = _backupInfoAnalysiser.GetProductType();
                            productType = DeviceManager.GetInstance().ProductTypeToModel(productType); // if you don't want "(iPad)" just delete it

                            // Use the Device's Product Version instead of the PC's Backup Product Version
                            bfi.Model = $"{productType} (iOS {_backupInfoAnalysiser.GetProductVersion()})";
                            bfi.Name = _backupInfoAnalysiser.GetName();
                            // Stored as a string; GetiTunesBackupList parses it back with
                            // invariant rules and resets it when that fails.
                            bfi.Date = TimeHelper.ToStr(_backupInfoAnalysiser.GetDate());
                            bfi.Path = item;
                            bfi.Owner = _backupInfoAnalysiser.IsCustomized() ? "UltData" : "iTunes";
                            // Starts at 0; the real size is measured later by the background task
                            // in GetiTunesBackupList.
                            bfi.Size = 0;
                            bfi.Options = _backupInfoAnalysiser.GetOptions();
                            bfi.IsEncrypted = _backupInfoAnalysiser.IsEncrypted();
                            bfi.Uuid = _backupInfoAnalysiser.GetUuid();

                            bfiws.Add(new BackupFileInfoWrapper(bfi));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from any single folder stops the whole scan. Backups already added
                // to bfiws are kept, and the caller's own catch is not reached.
                Logger.Error("IMBackRestoreVM : Failed to Load iTunes Backup File Info. {0}", e);
            }
        }
        #endregion
    }
}
