/*
 * Runs one recovery session from a single shared view model: the target is either the device or
 * the PC. LoadAndInit decides which path to take from RecoverType. For the PC, it waits until
 * DataManageVM reports a known size, checks free disk space and then starts the work on a
 * background task. Loaded iCloud attachments are downloaded one by one, and that phase fills the
 * first 70 points of RecoverPercent. Contacts are written out as one vCard file each or as a
 * single CSV table. The public StopRecovery flag is shared by every loop here, which check it
 * between items and stop early when it is set. The bound progress, tip and visibility properties
 * raise change notifications so the view follows the background work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using DeviceProcessor.Utils;
using TS.Common.Helper;
using TS.Foundation.Data.Contact;
using TS.Foundation.Data.Device;
using TS.Service.Core;
using TS.Service.Processor.Contact;
using TS.MvvmLight.Command;
using UltData.Base;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.Themes.Controls;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.WebHelper;

namespace UltData.ViewModels.RecoverFromDevice
{
    internal partial class DataRecoverVM : ViewModelBase, IProgressor
    {
        #region Singleton

        /// <summary>
        /// Holds the one instance; it is created lazily by Instance and never replaced afterwards.
        /// </summary>
        private static DataRecoverVM _instance;

        public static DataRecoverVM Instance
        {
            get
            {
                // The outer null test keeps later reads off the lock, and the inner test stops two
                // threads that both passed the first test from each creating an instance.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataRecoverVM();
                            // Init runs once here, so the first caller gets empty counters and
                            // tips and RecoverType set to RecoverToPC.
                            _instance.Init();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        private string _successTip;
        private string _recoverTip;

        private double _recoverPercent;
        private int _current;
        public int _downFailNum;
        /// <summary>
        /// Public counter of items that succeeded; _exportFailNum subtracts it from Total.
        /// </summary>
        public int SuccessNum;
        private string _failTip;

        /// <summary>
        /// Cleared to null when a device recovery finishes and when a PC recovery is abandoned for
        /// lack of disk space, so the next run does not see a stale file.
        /// </summary>
        public iCloudFileModel iCloudFileModel;

        private string _exportTitle;
        #region Properties

        public string SuccessTip
        {
            get { return _successTip; }
            set
            {
                _successTip = value;
                RaisePropertyChanged("SuccessTip");
            }
        }

        public string RecoverTip
        {
            get { return _recoverTip; }
            set
            {
                _recoverTip = value;
                RaisePropertyChanged("RecoverTip");
            }
        }

        public double RecoverPercent
        {
            get { return _recoverPercent; }
            set
            {
                _recoverPercent = value;
                RaisePropertyChanged("RecoverPercent");
            }
        }

        public int Current
        {
            get { return _current; }
            set
            {
                _current = value;
                RaisePropertyChanged("Current");
            }
        }

        /// <summary>
        /// Derived on every read with no backing field and no change notification: with Total 10
        /// and SuccessNum 7 it returns 3.
        /// </summary>
        public int _exportFailNum
        {
            get { return Total - SuccessNum; }
        }

        public string FailTip
        {
            get { return _failTip; }
            set
            {
                _failTip = value;
                RaisePropertyChanged("FailTip");
            }
        }
        List<DataManageType> _selectedTypes;
        public List<DataManageType> SelectedTypes
        {
            get { return _selectedTypes; }
            set
            {
                _selectedTypes = value;
                RaisePropertyChanged("SelectedTypes");
            }
        }
        public string ExportTitle
        {
            get { return _exportTitle; }
            set
            {
                _exportTitle = value;
                RaisePropertyChanged("ExportTitle");
            }
        }

        /// <summary>
        /// Only reset to zero in Init within this class.
        /// </summary>
        private int _exportTotal;
        /// <summary>
        /// 带过滤条件的恢复总数
        /// </summary>
        public int Total
        {
            get { return _total; }
            set
            {
                _total = value;
                RaisePropertyChanged("Total");
            }
        }

        /// <summary>
        /// The setter is private; Init resets it to zero.
        /// </summary>
        public long TotalSize { get; private set; }

        public string RecoverPath
        {
            // Read from RecoverSettingVM on every access, so a path changed in the settings
            // applies to the next read; LoadAndInit uses its first character as the drive letter
            // in the low-space message.
            get { return RecoverSettingVM.Instance.GetRecoverPath(); }
        }

        public string FolderToOpen { get; set; }
        #region Private members

        private System.Timers.Timer m_timer;
        private int _total;

        #endregion

        public bool _isDownloadFile = false;

        /// <summary>
        /// Counts the files handled so far in the current download list; UpdateProgress increments
        /// it after each file, whether that file succeeded or failed.
        /// </summary>
        public int _currentDownloadCount;

        /// <summary>
        /// Set to the size of the download list before any file is fetched, and used as the divisor
        /// in _downloadProgress.
        /// </summary>
        public int _totalDownloadCount;

        private RelayCommand _cancelRecoverCommand;
        public RelayCommand CancelRecoverCommand
        {
            get
            {
                if (_cancelRecoverCommand == null)
                {
                    _cancelRecoverCommand = new RelayCommand(CancelRecover);
                }
                return _cancelRecoverCommand;
            }
        }

        /// <summary>
        /// The download phase is mapped onto 0 to 70 of RecoverPercent.
        /// </summary>
        const double DownloadWeight = 70;

        public double _downloadProgress
        {
            // Computed in floating point because DownloadWeight is a double: 3 files done out of
            // 10 gives 3 * 70 / 10 = 21. UpdateProgress only reads it from inside the download
            // loop, so the divisor there is at least 1.
            get { return _currentDownloadCount * DownloadWeight / _totalDownloadCount; }
        }

        /// <summary>
        /// 是否是进入右键菜单恢复
        /// </summary>
        public bool isRightMenuMode { get; set; }

        /// <summary>
        /// 是否停止恢复
        /// </summary>
        public bool StopRecovery { get; set; }

        /// <summary>
        /// 是否已经结束恢复
        /// </summary>
        public bool FinishFlag { get; set; }

        /// <summary>
        /// 选择恢复备份文件时，原设备名
        /// </summary>
        public string strDeviceName { get; set; }
        /// <summary>
        /// 是否提示过没有设备连接
        /// </summary>
        private bool bNoDeviceMsg { get; set; }

        /// <summary>
        /// 恢复类型
        /// </summary>
        public DataRecoverType RecoverType { get; set; }

        /// <summary>
        /// 当单个文件恢复时，恢复单个文件对应的本地路径
        /// </summary>
        public string recoverSingleFilePath { get; set; }

        /// <summary>
        /// 当单个文件恢复时，恢复单个文件对应文件名
        /// </summary>
        public string recoverSingleFileName { get; set; }

        private void CancelRecover(object para)
        {
        }
        #endregion
        public event RecoverFinishEventHandler eventRecoverFinish;

        private RelayCommand _loadedCommand;
        public RelayCommand LoadedCommand
        {
            get
            {
                if (_loadedCommand == null)
                {
                    // The view runs LoadAndInit through this command once it has loaded; the
                    // command is created on first access and then reused.
                    _loadedCommand = new RelayCommand(LoadAndInit);
                }
                return _loadedCommand;
            }
        }

        Visibility showCurrentAndTotal;

        public Visibility ShowCurrentAndTotal
        {
            get { return showCurrentAndTotal; }
            set
            {
                showCurrentAndTotal = value;
                RaisePropertyChanged("ShowCurrentAndTotal");
            }
        }

        Visibility showCalculating;
        public Visibility ShowCalculating
        {
            get { return showCalculating; }
            set
            {
                showCalculating = value;
                RaisePropertyChanged("ShowCalculating");
            }
        }
        private void LoadAndInit(object para)
        {
            // Cleared at the start of each run, so JudgeNoDevice shows its disconnect message at
            // most once per run.
            bNoDeviceMsg = false;

            // For a device target the size indicator is never shown. For a PC target it is shown
            // while RecoverToPC_Size is -1, which this code treats as "size not yet known".
            ShowCalculating = (this.RecoverType == DataRecoverType.RecoverToDevice ? Visibility.Collapsed : (DataManageVM.Instance.RecoverToPC_Size == -1 ? Visibility.Visible : Visibility.Collapsed));

            // This is the complement of ShowCalculating for PC targets. The device case uses
            // Hidden rather than Collapsed, so the counters keep their layout space while staying
            // invisible.
            ShowCurrentAndTotal = (this.RecoverType == DataRecoverType.RecoverToDevice ? Visibility.Hidden : (DataManageVM.Instance.RecoverToPC_Size == -1 ? Visibility.Collapsed : Visibility.Visible));

            if (RecoverType == DataRecoverType.RecoverToDevice)
            {
                // Device recovery runs on a pool thread. After it returns, the iCloud model, the
                // right-menu mode and the stop flag are reset so the next session starts clean.
                Task.Factory.StartNew(() =>
                {
                    RecoverDataToDevice();
                    iCloudFileModel = null;
                    isRightMenuMode = false;
                    StopRecovery = false;
                });
            }
            else
            {
                // The task is created unstarted so the continuation can be attached before
                // task.Start runs it.
                Task task = new Task(() =>
                {
                    if (ShowCalculating == Visibility.Visible)
                    {
                        // Polls every 500 ms until another component stores the real size in
                        // RecoverToPC_Size.
                        while (DataManageVM.Instance.RecoverToPC_Size == -1)
                        {
                            Thread.Sleep(500);
                        }

                        ShowCalculating = Visibility.Collapsed;
                        ShowCurrentAndTotal = Visibility.Visible;

                    }
                });

                // Runs after the wait task ends, on a pool thread, whichever branch the wait took.
                task.ContinueWith(p =>
                {
                    long freesize = DiskHelper.GetSpecifyDirectoryFreeSpace(Instance.RecoverPath);
                    // The space check is skipped while the size is still -1. Otherwise, for
                    // example, 2 GB free against 5 GB needed shows the message and closes the
                    // dialog without recovering anything.
                    if (DataManageVM.Instance.RecoverToPC_Size != -1 && freesize < DataManageVM.Instance.RecoverToPC_Size)
                    {
                        // Substring(0, 1) takes the drive letter of the recovery path (for example
                        // "D" from "D:\\Recovered"); the needed size is formatted for display.
                        string tip = string.Format(Components.LanSer.GetString("RecoverToPC_ChangePath"), Instance.RecoverPath.Substring(0, 1), FileSizeHelper.GetFileSize(DataManageVM.Instance.RecoverToPC_Size));

                        // The dialog must be shown on the UI thread. The session flags are reset
                        // first so a later run is not affected by this aborted one.
                        Execute.OnUIThread(() =>
                        {
                            iCloudFileModel = null;
                            isRightMenuMode = false;
                            StopRecovery = false;

                            OkMessageDialogCustom.ShowMessage(tip, "",Components.LanSer.GetString("btn_ok"),MessageBoxImage.Exclamation,Application.Current.MainWindow);
                            DataManageVM.Instance.CloseRecoverDialog();
                        });
                    }
                    else
                    {
                        // RecoverDataToPC is started here only when InsFileDownload returns false.
                        if (!InsFileDownload())
                        {
                            RecoverDataToPC();
                        }
                    }
                });
                task.Start();
            }
        }
        /// <summary>
        /// Restores every counter, tip and flag to its starting value and makes PC the default
        /// target.
        /// </summary>
        private void Init()
        {
            SelectedTypes = new List<DataManageType>();
            RecoverPercent = 0;
            Current = 0;
            Total = 0;
            _exportTotal = 0;
            FailTip = "";
            _downFailNum = 0;
            TotalSize = 0;
            StopRecovery = false;
            FinishFlag = false;
            bNoDeviceMsg = false;
            this.RecoverType = DataRecoverType.RecoverToPC;
        }

        #region 下载icloud文件

        /// <summary>
        /// Collects every selected iCloud file whose local copy is missing or not marked as
        /// downloaded, then downloads them one at a time and advances RecoverPercent after each.
        /// Setting StopRecovery ends both the collecting and the downloading early.
        /// </summary>
        private void DownloadiCloudFiles()
        {
            // S1.1构建下载列表
            List<iCloudFileModel> downloadList = new List<iCloudFileModel>();
            // Uses the first attachment group whose media type is iCloud and walks its filtered
            // lists.
            foreach (var appData in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud).FilterList)
            {
                if (StopRecovery) break;
                foreach (var item in appData.ItemsFilter)
                {
                    if (StopRecovery) break;
                    var cloudFile = item as iCloudFileModel;

                    if (cloudFile != null && cloudFile.IsSelected == true)
                    {
                        // A file marked DownloadSuccess whose local file has since been deleted
                        // fails the File.Exists test and is downloaded again.
                        if (cloudFile.Status != DownloadFileStatus.DownloadSuccess
                        || !File.Exists(cloudFile.Path)
                        )
                        {
                            downloadList.Add(cloudFile);
                        }
                    }
                }
            }

            // Both counters are reset here so progress for this list starts from zero.
            _currentDownloadCount = 0;
            _totalDownloadCount = downloadList.Count;

            // S1.2下载文件
            foreach (iCloudFileModel item in downloadList)
            {
                // 是否已暂停
                if (StopRecovery)
                {
                    // Stopping leaves the remaining files untouched, and RecoverPercent keeps the
                    // last value reached.
                    return;
                }

                Download(item);
                // Progress advances even when Download marked the item failed, so the bar reaches
                // 70 once every file has been tried.
                UpdateProgress();
            }
        }

        /// <summary>
        /// Resolves one iCloud file to a local path. It tries a previously recorded download first,
        /// then makes up to three attempts, each asking iCloud for a download URL. The item's
        /// Status and Path record the outcome; failures are not thrown to the caller.
        /// </summary>
        private void Download(iCloudFileModel item)
        {
            // Without a Node there is no DownloadID or URL to fetch, so the item is marked failed
            // straight away.
            if (item.Node == null)
            {
                item.Status = DownloadFileStatus.DownloadFailed;
                return;
            }

            // Looks up an earlier download by DownloadID. If that file is still on disk it is
            // reused, preferring VideoImage when that field is set.
            NetworkFileInfo history = SqliteHelperBase<NetworkFileInfoSqliteHelper>.Instance.GetItemByUrl(item.Node.DownloadID);
            if (history != null && File.Exists(history.Path))
            {
                item.Path = string.IsNullOrEmpty(history.VideoImage) ? history.Path : history.VideoImage;
                item.Status = DownloadFileStatus.DownloadSuccess;
                return;
            }

            // Because the status is Downloading from here on, the test inside the loop holds on
            // every attempt, and each attempt requests a fresh URL.
            item.Status = DownloadFileStatus.Downloading;

            // Each file is stored in a folder named after its DownloadID, so files with the same
            // cleaned name and extension keep separate local paths.
            string downloadDir = Path.Combine(CommonVar.iColudSavePath, FileUtil.RemoveInvalidChar(item.Node.DownloadID, "_"));
            Directory.CreateDirectory(downloadDir);
            // The file name is the node name with invalid characters replaced by "_", then "." and
            // the node's Extension.
            string downloadFilePath = Path.Combine(downloadDir, FileUtil.RemoveInvalidChar(item.Node.Name, "_")+"."+item.Node.Extension);

            // The downloader is given the node's Size and is disposed once the attempts and the
            // result check are done.
            using (WebClientPro downloader = new WebClientPro(item.Node.Size))
            {
                bool bDownloadSuccessed = false;
                // At most three attempts; the loop stops after the first attempt whose download
                // reports success.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(item.Node.URL) || item.Status != DownloadFileStatus.DownloadSuccess)
                        {
                            // Cleared before the request so that a request that throws or returns
                            // nothing leaves no old URL behind.
                            item.Node.URL = null;
                            item.Node.URL = SignIniCloudVM.Instance.iCloud.DownloadDiskFile(item.Node.DownloadID, item.Node.Name);
                            if (!String.IsNullOrEmpty(item.Node.URL))
                            {
                                bDownloadSuccessed = downloader.Download(item.Node.URL, downloadFilePath, 1);
                            }
                            else
                            {
                                // An empty URL from iCloud ends all attempts at once instead of
                                // retrying.
                                break;
                            }

                        }
                        else
                        {
                            bDownloadSuccessed = downloader.Download(item.Node.URL, downloadFilePath, 1);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the URL request or the download drops the URL, and
                        // the loop moves on to the next attempt.
                        item.Node.URL = null;

                    }

                    if (bDownloadSuccessed)
                        break;
                }

                // The outcome is decided by whether the file exists at the target path, not by the
                // downloader's return value.
                if (File.Exists(downloadFilePath))
                {
                    item.Status = DownloadFileStatus.DownloadSuccess;
                    item.Path = downloadFilePath;

                    // Records DownloadID against the local path, so the lookup at the top of
                    // Download can skip the network next time.
                    SqliteHelperBase<NetworkFileInfoSqliteHelper>.Instance.AddOrReplace(item.Node.DownloadID, item.Path, null);
                }
                else
                {
                    item.Status = DownloadFileStatus.DownloadFailed;
                }

            }
        }
        #endregion

        /// <summary>
        /// Counts one more handled file and publishes the weighted percentage: with 4 files the bar
        /// goes 17.5, 35, 52.5, 70.
        /// </summary>
        private void UpdateProgress()
        {
            _currentDownloadCount++;
            RecoverPercent = _downloadProgress;
        }

        //判断是否连接设备
        private bool JudgeNoDevice()
        {
            // Only device-mode recovery checks the connection; every other mode returns false.
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                if (Singleton<DeviceManager>.GetInstance().GetCurDeviceMode() != DeviceMode.Normal)
                {
                    // The message is shown once per run (the flag is reset in LoadAndInit), but
                    // true is returned on every call while the device is not in Normal mode.
                    if (!bNoDeviceMsg)
                    {
                        bNoDeviceMsg = true;

                        Execute.OnUIThread(() =>
                        {
                            OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToPC_Failed_DisConnected"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
                        });
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes one .vcf file (vCard 3.0, UTF-8) per contact into localPath. isDelete and
        /// headImages are read at the same index as items, so they must be at least as long. The
        /// result is Fail when no card was written, Complete when some were written (for example 3
        /// of 5) and Success when all were; an empty list gives Fail.
        /// </summary>
        private RecoverResult ExportToVCF(string localPath, List<ContactInfoWrapper> items, List<int> isDelete, List<string> headImages)
        {
            FileStream fs = null;
            StreamWriter sw = null;
            StringBuilder sb = null;

            int iExported = 0;
            try
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // 是否已暂停
                    if (StopRecovery)
                    {
                        // Stopping leaves the rest unwritten, so a partial run reports Complete
                        // rather than Success.
                        break;
                    }

                    string title = ContactExportProcessor.FormatToFull(items[i].Prefix, items[i].FirstName, items[i].MiddleName, items[i].LastName, items[i].Suffix);
                    // Deleted contacts (flag 1) with no name get the "Unknown" label. Other
                    // contacts fall back to the first non-empty phone, then the first non-empty
                    // e-mail, then the "NoName" label.
                    if (isDelete[i] == 1)
                    {
                        if (string.IsNullOrEmpty(title))
                        {
                            title = Components.LanSer.GetString("ListView_CallHistory_Unknown");
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(title))
                        {
                            if (items[i].PhoneNumbers != null)
                            {
                                foreach (PhoneNumberInfoWrapper phone in items[i].PhoneNumbers)
                                {
                                    if (!string.IsNullOrEmpty(phone.Number))
                                    {
                                        // Values over 20 characters are cut to 17 plus "...", 20
                                        // in all: a 25-digit number becomes its first 17 digits
                                        // followed by "...".
                                        if (phone.Number.Length > 20)
                                        {
                                            title = phone.Number.Substring(0, 17) + "...";
                                        }
                                        else
                                        {
                                            title = phone.Number;
                                        }
                                        break;
                                    }
                                }
                            }
                            if (string.IsNullOrEmpty(title))
                            {
                                if (items[i].Emails != null)
                                {
                                    foreach (EmailInfoWrapper email in items[i].Emails)
                                    {
                                        if (!string.IsNullOrEmpty(email.Email))
                                        {
                                            if (email.Email.Length > 20)
                                            {
                                                title = email.Email.Substring(0, 17) + "...";
                                            }
                                            else
                                            {
                                                title = email.Email;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            if (string.IsNullOrEmpty(title))
                            {
                                title = Components.LanSer.GetString("ListView_CallHistory_NoName");
                            }
                        }
                    }

                    // The title, with invalid file-name characters replaced by "_", becomes the
                    // file name and is passed through DiskHelper.GenerateLoadFileName;
                    // FileMode.Create replaces any file already at the resulting path.
                    fs = new FileStream(DiskHelper.GenerateLoadFileName(localPath + "\\" + FilePathHelper.ReplaceInvalidChars(title, "_") + ".vcf", 0), FileMode.Create, FileAccess.Write, FileShare.None);
                    // false turns off the byte-order mark, so each file starts directly with
                    // BEGIN:VCARD.
                    UTF8Encoding utf8Encoding = new UTF8Encoding(false);
                    sw = new StreamWriter(fs, utf8Encoding);
                    sb = new StringBuilder();

                    sb.Append("BEGIN:VCARD" + ExportConst.NEWLINE);
                    sb.Append("VERSION:3.0" + ExportConst.NEWLINE);
                    sb.Append("FN:");
                    if (!string.IsNullOrEmpty(title))
                    {
                        sb.Append(title);
                    }
                    sb.Append(ExportConst.NEWLINE);

                    // N lists the name parts in the fixed order last;first;middle;prefix;suffix.
                    // Empty parts still keep their separators, so the positions do not shift.
                    sb.Append("N:");
                    if (!string.IsNullOrEmpty(items[i].LastName))
                    {
                        sb.Append(items[i].LastName);
                    }
                    sb.Append(ExportConst.SEMICOLON);
                    if (!string.IsNullOrEmpty(items[i].FirstName))
                    {
                        sb.Append(items[i].FirstName);
                    }
                    sb.Append(ExportConst.SEMICOLON);
                    if (!string.IsNullOrEmpty(items[i].MiddleName))
                    {
                        sb.Append(items[i].MiddleName);
                    }
                    sb.Append(ExportConst.SEMICOLON);

                    // Prefix
                    if (!string.IsNullOrEmpty(items[i].Prefix))
                    {
                        sb.Append(items[i].Prefix);
                    }
                    sb.Append(ExportConst.SEMICOLON);

                    // Suffix
                    if (!string.IsNullOrEmpty(items[i].Suffix))
                    {
                        sb.Append(items[i].Suffix);
                    }
                    sb.Append(ExportConst.NEWLINE);

                    // Nickname
                    if (!string.IsNullOrEmpty(items[i].NickName))
                    {
                        sb.Append("NICKNAME:");
                        sb.Append(items[i].NickName);
                        sb.Append(ExportConst.NEWLINE);
                    }

                    // Birthday
                    if (!string.IsNullOrEmpty(items[i].Birthday))
                    {
                        sb.Append("BDAY;VALUE=DATE:");
                        // The title variable is reused as scratch space from here on, since FN has
                        // already been written. A value like "1990-05-12 08:00:00" yields
                        // "1990-05-12", and a five-character "05-12" is written as "1604-05-12".
                        // Anything else leaves the BDAY line with an empty value.
                        if (items[i].Birthday.Length >= 10)
                        {
                            title = items[i].Birthday.Substring(0, 10);
                            if (System.Text.RegularExpressions.Regex.IsMatch(title, "[0-9]{4}-[0-9]{2}-[0-9]{2}"))
                            {
                                sb.Append(title);
                            }
                        }
                        else if (items[i].Birthday.Length == 5)
                        {
                            title = items[i].Birthday.Substring(0, 5);
                            if (System.Text.RegularExpressions.Regex.IsMatch(title, "[0-9]{2}-[0-9]{2}"))
                            {
                                sb.Append("1604-" + title);
                            }
                        }

                        sb.Append(ExportConst.NEWLINE);
                    }

                    // Company
                    if (!string.IsNullOrEmpty(items[i].Company) || !string.IsNullOrEmpty(items[i].Department))
                    {
                        sb.Append("ORG:");
                        if (!string.IsNullOrEmpty(items[i].Company))
                        {
                            sb.Append(items[i].Company);
                        }
                        sb.Append(ExportConst.SEMICOLON);
                        if (!string.IsNullOrEmpty(items[i].Department))
                        {
                            sb.Append(items[i].Department);
                        }
                        sb.Append(ExportConst.NEWLINE);
                    }

                    // Job
                    if (!string.IsNullOrEmpty(items[i].Job))
                    {
                        sb.Append("TITLE:");
                        sb.Append(items[i].Job);
                        sb.Append(ExportConst.NEWLINE);
                    }

                    // Notes
                    if (!string.IsNullOrEmpty(items[i].Note))
                    {
                        sb.Append("NOTE:");
                        // Backslashes are doubled before newlines become "\n", so the backslashes
                        // added for newlines are not doubled again.
                        title = items[i].Note.Replace("\\", "\\\\");
                        title = title.Replace("\n", "\\n");
                        sb.Append(title);
                        sb.Append(ExportConst.NEWLINE);
                    }

                    // Phones
                    if (items[i].PhoneNumbers != null && items[i].PhoneNumbers.Count > 0)
                    {
                        foreach (PhoneNumberInfoWrapper phone in items[i].PhoneNumbers)
                        {
                            // Every phone gets a TEL line, even with no type or number: with
                            // neither set the line is just "TEL;:". The type is upper-cased.
                            sb.Append("TEL;");
                            if (!string.IsNullOrEmpty(phone.Type))
                            {
                                sb.Append("TYPE=");
                                sb.Append(phone.Type.ToUpper());
                            }
                            sb.Append(":");
                            if (!string.IsNullOrEmpty(phone.Number))
                            {
                                sb.Append(phone.Number);
                            }

                            sb.Append(ExportConst.NEWLINE);
                        }
                    }

                    // Emails
                    if (items[i].Emails != null && items[i].Emails.Count > 0)
                    {
                        foreach (EmailInfoWrapper email in items[i].Emails)
                        {
                            sb.Append("EMAIL;");
                            if (!string.IsNullOrEmpty(email.Type))
                            {
                                sb.Append("TYPE=");
                                sb.Append(email.Type);
                            }
                            sb.Append(":");

                            if (!string.IsNullOrEmpty(email.Email))
                            {
                                sb.Append(email.Email);
                            }

                            sb.Append(ExportConst.NEWLINE);
                        }
                    }

                    // Urls
                    if (items[i].Urls != null && items[i].Urls.Count > 0)
                    {
                        foreach (UrlInfoWrapper url in items[i].Urls)
                        {
                            sb.Append("URL;");
                            if (!string.IsNullOrEmpty(url.Type))
                            {
                                sb.Append("TYPE=");
                                sb.Append(url.Type);
                            }
                            sb.Append(":");

                            if (!string.IsNullOrEmpty(url.Url))
                            {
                                sb.Append(url.Url);
                            }

                            sb.Append(ExportConst.NEWLINE);
                        }
                    }

                    // One counter numbers the grouped lines of IMs, addresses, dates and related
                    // names together. Two IMs and one address use item1, item2 and item3, so no
                    // two groups share a prefix.
                    int nID = 0;

                    // Ims
                    if (items[i].IMs != null && items[i].IMs.Count > 0)
                    {
                        foreach (IMInfoWrapper im in items[i].IMs)
                        {
                            nID++;

                            // Each IM gives an IMPP line, with label and service before the user
                            // when a label exists, followed by a second line carrying the same
                            // item prefix.
                            sb.Append(string.Format("item{0:D}.", nID));
                            sb.Append("IMPP;X-SERVICE-TYPE=");
                            if (!string.IsNullOrEmpty(im.Label))
                            {
                                sb.Append(im.Label);
                                sb.Append(":");
                                sb.Append(im.Service);
                                sb.Append(":");
                            }

                            if (!string.IsNullOrEmpty(im.User))
                            {
                                sb.Append(im.User);
                            }

                            sb.Append(ExportConst.NEWLINE);

                            sb.Append(string.Format("item{0:D}.", nID));
                            if (!string.IsNullOrEmpty(im.Service))
                            {
                                sb.Append("X-ABLabel:");
                            }
                            sb.Append(ExportConst.NEWLINE);
                        }
                    }

                    // Addresses
                    if (items[i].Addresses != null && items[i].Addresses.Count > 0)
                    {
                        foreach (AddressInfoWrapper ad in items[i].Addresses)
                        {
                            nID++;

                            // An address of type "other" is followed by an X-ABLabel line with its
                            // own label. Other types get TYPE= with the type upper-cased. With no
                            // type at all only "itemN.ADR" is written, without the address parts.
                            sb.Append(string.Format("item{0:D}.ADR", nID));
                            if (!string.IsNullOrEmpty(ad.Type))
                            {
                                if (ad.Type == "other")
                                {
                                    sb.Append(ExportConst.COLON);
                                    sb.Append(ExportConst.SEMICOLON);
                                    sb.Append(ExportConst.SEMICOLON);

                                    AssemblyAddress(ad, ref sb);

                                    sb.Append(ExportConst.NEWLINE);
                                    sb.Append(string.Format("item{0:D}.X-ABLabel:", nID));
                                    sb.Append(ad.Label);
                                }
                                else
                                {
                                    sb.Append(ExportConst.SEMICOLON);
                                    sb.Append("TYPE");
                                    sb.Append("=");
                                    sb.Append(ad.Type.ToUpper());
                                    sb.Append(ExportConst.COLON);
                                    sb.Append(ExportConst.SEMICOLON);
                                    sb.Append(ExportConst.SEMICOLON);

                                    AssemblyAddress(ad, ref sb);
                                }
                            }

                            sb.Append(ExportConst.NEWLINE);
                            // Every address also gets an X-ABADR line with its country code, even
                            // when the type is empty.
                            sb.Append(string.Format("item{0:D}.X-ABADR:", nID));
                            sb.Append(ad.CountryCode);
                            sb.Append(ExportConst.NEWLINE);
                        }
                    }

                    // Add Dates
                    if (items[i].Dates != null && items[i].Dates.Count > 0)
                    {
                        foreach (DateInfoWrapper date in items[i].Dates)
                        {
                            if (!string.IsNullOrEmpty(date.Date))
                            {
                                nID++;

                                sb.Append(string.Format("ITEM{0:D}.X-ABDATE:", nID));
                                // " 20:00:00" is removed first, then the same two accepted date
                                // shapes as BDAY apply: ten characters as yyyy-mm-dd, or five as
                                // mm-dd with 1604- added.
                                string valueTemp = date.Date.Replace(" 20:00:00", "");
                                if (valueTemp.Length >= 10)
                                {
                                    title = valueTemp.Substring(0, 10);
                                    if (System.Text.RegularExpressions.Regex.IsMatch(title, "[0-9]{4}-[0-9]{2}-[0-9]{2}"))
                                    {
                                        sb.Append(title);
                                    }
                                }
                                else if (valueTemp.Length == 5)
                                {
                                    title = valueTemp.Substring(0, 5);
                                    if (System.Text.RegularExpressions.Regex.IsMatch(title, "[0-9]{2}-[0-9]{2}"))
                                    {
                                        sb.Append("1604-" + title);
                                    }
                                }

                                sb.Append(ExportConst.NEWLINE);

                                if (!string.IsNullOrEmpty(date.Type))
                                {
                                    sb.Append(string.Format("ITEM{0:D}.X-ABLABEL:", nID));
                                    string typeTemp = date.Type;
                                    // Only the first letter is upper-cased before wrapping:
                                    // "anniversary" becomes "_$!<Anniversary>!$_".
                                    typeTemp = typeTemp.Substring(0, 1).ToUpper() + typeTemp.Substring(1);
                                    sb.Append(string.Format("_$!<{0}>!$_", typeTemp));
                                    sb.Append(ExportConst.NEWLINE);
                                }
                            }
                        }
                    }

                    // Add Relateds
                    if (items[i].Relateds != null && items[i].Relateds.Count > 0)
                    {
                        foreach (RelatedInfoWrapper related in items[i].Relateds)
                        {
                            if (!string.IsNullOrEmpty(related.Related))
                            {
                                nID++;

                                sb.Append(string.Format("ITEM{0:D}.X-ABRELATEDNAMES:", nID));
                                sb.Append(related.Related);
                                sb.Append(ExportConst.NEWLINE);

                                if (!string.IsNullOrEmpty(related.Type))
                                {
                                    sb.Append(string.Format("ITEM{0:D}.X-ABLABEL:", nID));
                                    // The type "Other" writes the contact's own label as is,
                                    // instead of the wrapped form.
                                    if (related.Type == "Other")
                                    {
                                        sb.Append(related.Label);
                                    }
                                    else
                                    {
                                        string typeTemp = related.Type;
                                        typeTemp = typeTemp.Substring(0, 1).ToUpper() + typeTemp.Substring(1);
                                        sb.Append(string.Format("_$!<{0}>!$_", typeTemp));
                                    }
                                    sb.Append(ExportConst.NEWLINE);
                                }
                            }
                        }
                    }

                    {
                        // A non-empty headImages entry is read from disk and embedded in full as
                        // one Base64 PHOTO line.
                        string fileName = headImages[i];
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            sb.Append(
                                "PHOTO;ENCODING=b;TYPE=JPEG" + ExportConst.COLON);

                            sb.Append(Convert.ToBase64String(File.ReadAllBytes(fileName)));

                            sb.Append(ExportConst.NEWLINE);
                        }
                    }

                    // No line break is appended here because WriteLine adds the final line
                    // terminator.
                    sb.Append("END:VCARD");

                    // A failed write is logged and not counted, and the loop goes on with the next
                    // contact.
                    try
                    {
                        sw.WriteLine(sb.ToString());
                        iExported += 1;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("ContactManagerViewModel : Failed to Export Contact to vCard. Exception : " + ex.Message);
                    }

                    // Writer and stream are disposed at the end of each pass, which flushes the
                    // text, since every contact gets its own file.
                    if (sw != null) sw.Dispose();
                    if (fs != null) fs.Dispose();
                }
            }
            catch (Exception ex)
            {
                // An exception outside the inner write, such as a missing photo file, ends the
                // whole loop; the cards written up to then still decide the result.
                _logger.Error("ContactManagerViewModel : Failed to Export Contacts to vCard. Exception : " + ex.Message);
            }

            {
                RecoverResult result = RecoverResult.Success;
                if (iExported == 0)
                {
                    result = RecoverResult.Fail;
                }
                else if (iExported < items.Count)
                {
                    result = RecoverResult.Complete;
                }
                return result;
            }
        }

        /// <summary>
        /// Writes the contacts to Contacts.csv in localPath, one row each: the names, the work,
        /// as many phone and e-mail columns as the contact with the most of them needs, the
        /// birthday and the note.
        /// </summary>
        private RecoverResult ExportToCSV(string localPath, List<ContactInfoWrapper> items)
        {
            // DefaultIfEmpty lets Max return 0 for an empty list instead of throwing. Contacts
            // with 1, 3 and 0 phones produce three Phone type/value column pairs.
            int phones = items.Select(x => x.PhoneNumbers?.Count ?? 0).DefaultIfEmpty().Max();
            int emails = items.Select(x => x.Emails?.Count ?? 0).DefaultIfEmpty().Max();
            var titles = new List<string> { "Name", "Given Name", "Additional Name", "Family Name", "Name Prefix", "Name Suffix", "Nickname", "Organization 1 - Name", "Organization 1 - Title", "Organization 1 - Department" };
            for (int i = 1; i <= phones; i++)
            {
                titles.AddRange(new[] { $"Phone {i} - Type", $"Phone {i} - Value" });
            }
            for (int i = 1; i <= emails; i++)
            {
                titles.AddRange(new[] { $"E-mail {i} - Type", $"E-mail {i} - Value" });
            }
            titles.AddRange(new[] { "Birthday", "Notes" });

            var rows = new List<List<string>>();
            foreach (var item in items)
            {
                // The cell order follows the titles: full name, first, middle, last, prefix,
                // suffix, nickname, then company, job and department for the three Organization
                // columns.
                var row = new List<string> { ContactExportProcessor.FormatToFull(item.Prefix, item.FirstName, item.MiddleName, item.LastName, item.Suffix), item.FirstName, item.MiddleName, item.LastName, item.Prefix, item.Suffix, item.NickName, item.Company, item.Job, item.Department };
                for (int i = 0; i < phones; i++)
                {
                    // ElementAtOrDefault returns null past the end of the list, so a contact with
                    // one phone where three columns exist gets two empty pairs and the columns
                    // stay aligned.
                    var phone = item.PhoneNumbers?.ElementAtOrDefault(i);
                    row.AddRange(new[] { phone?.Type, phone?.Number });
                }
                for (int i = 0; i < emails; i++)
                {
                    var email = item.Emails?.ElementAtOrDefault(i);
                    row.AddRange(new[] { email?.Type, email?.Email });
                }
                row.AddRange(new[] { item.Birthday, item.Note });
                rows.Add(row);
            }
            // WriteToCSV returning 0 maps to Success and anything else to Fail; the CSV path never
            // reports a partial Complete.
            return WriteToCSV(Path.Combine(localPath, "Contacts.csv"), titles, rows) == 0 ? RecoverResult.Success : RecoverResult.Fail;
        }

        /// <summary>
        /// Appends the street;city;state;postal;country parts of an ADR value. Empty parts keep
        /// their separator so the positions stay fixed, and newlines become "\n" in every part
        /// except the postal code.
        /// </summary>
        private void AssemblyAddress(AddressInfoWrapper obj, ref StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(obj.Street))
            {
                string strTemp = obj.Street.Replace("\n", "\\n");
                sb.Append(strTemp);
            }

            sb.Append(ExportConst.SEMICOLON);
            if (!string.IsNullOrEmpty(obj.City))
            {
                string strTemp = obj.City.Replace("\n", "\\n");
                sb.Append(strTemp);
            }

            sb.Append(ExportConst.SEMICOLON);
            if (!string.IsNullOrEmpty(obj.State))
            {
                string strTemp = obj.State.Replace("\n", "\\n");
                sb.Append(strTemp);
            }

            sb.Append(ExportConst.SEMICOLON);
            if (!string.IsNullOrEmpty(obj.PostalCode))
            {
                sb.Append(obj.PostalCode);
            }

            sb.Append(ExportConst.SEMICOLON);
            if (!string.IsNullOrEmpty(obj.Country))
            {
                string strTemp = obj.Country.Replace("\n", "\\n");
                sb.Append(strTemp);
            }
        }
    }
}
