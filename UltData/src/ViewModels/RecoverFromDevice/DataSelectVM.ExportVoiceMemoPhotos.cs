/*
 * Copies voice memos, photo files, the photo database, and optionally TV video and music files
 * from the connected device into a per-device export folder, then starts the backup and analysis
 * stage. The copying runs on a background task, and the work that follows runs in a continuation
 * of that task. The stop flag m_bStopExport is checked before each file and between stages, so a
 * stop request ends the work at the next check. The export also edits the shared
 * ScanDataTypeOthers list, which the continuation then feeds to the analysis helper. The
 * continuation picks the progress ratios from BackupSolution and EncryptMode and then chooses one
 * of three routes: the analysis-only route, DoBackupSecond, or StartBackup, which may first show a
 * passcode dialog.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Shell;
using TS.Foundation;
using TS.Foundation.Data.Backup;
using TS.Foundation.Data.Device;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Service.Core;
using UltData.Manager;
using UltData.Themes.Controls;
using UltDataLibs.DataAnalysis;
using UpdateCom;
using static AppService.Core.Singleton<AppService.Core.Execute>;
using static AppService.Core.Singleton<UltData.Manager.DeviceManager>;
using static System.Windows.Application;
using System.Windows.Media.Effects;
using UltData.Dialogs;
using UltData.Views;
using TS.Common;
using UltData.Enum;
using UltData.ViewModels.RecoverFromiCloud;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase,IProgressor
        ,IHandle<iTunesBackupDecryptBeginMessage>, IHandle<iTunesBackupDecryptEndMessage>, IHandle<iTunesBackupDecryptProgressMessage>, IHandle<iTunesBackupDecryptErrorMessage>
    {
        /// <summary>
        /// Returns right away; all the work runs on a task started below. bGetVoiceMemo and
        /// bGetPhotos pick what to copy, and the m_bHaveExportTvVideos and m_bHaveExportMusic
        /// fields add more. uiDataType and uiSecondDataType choose the backup route afterwards.
        /// iBackupType picks which scan type lists reach the analysis helper: 0 sends both, 1 sends
        /// only ScanDataTypeIOS13, 2 sends only ScanDataTypeOthers, and any other value sends
        /// neither.
        /// </summary>
        public void ExportVoiceMemo_Photos(bool bGetVoiceMemo, bool bGetPhotos, uint uiSecondDataType, bool EncryptMode, uint uiDataType, int iBackupType)
        {
            Task t = new Task(() =>
            {
                try
                {
                    // The start time is used at the end to report how many whole minutes the voice
                    // memo and photo export took.
                    DateTime dtStartExport = DateTime.Now;
                    if (bGetVoiceMemo || bGetPhotos)
                    {
                        Logger.Info("Begin export VoiceMemo or Photos");
                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.BeginExportPhoto, "");
                    }

                    m_iSecondDataType = uiSecondDataType;
                    string strSaveExportPath = UltData.Helper.DiskSpaceHelper.GetUltdataSavePath();
                    // Each device gets its own folder, named Export_ followed by the current
                    // device id, under the save path. Every copied file keeps its device path
                    // below this folder.
                    string strSaveExportPathFinal = Path.Combine(strSaveExportPath, "Export_" + Singleton<DeviceManager>.GetInstance().GetCurDeviceId());

                    Directory.CreateDirectory(strSaveExportPathFinal);
                    if (bGetVoiceMemo)
                    {
                        // Each FileInfo's Name is used both as the device path to read and,
                        // appended to the export folder, as the local destination path.
                        List<TS.Foundation.Data.File.FileInfo> listRecordingFile = Singleton<DeviceManager>.GetInstance().ListFileByDir("/Recordings");

                        // An empty listing is only logged. The loop below then does nothing, and
                        // the photo stage still runs.
                        if (listRecordingFile.Count == 0)
                        {
                            Logger.Info("ListFileByDir: count of Recordings is 0");
                        }

                        // m_bIsExporting is true while the voice memo file loop runs and is
                        // cleared once the loop ends or breaks on a stop request.
                        m_bIsExporting = true;
                        foreach (TS.Foundation.Data.File.FileInfo fi in listRecordingFile)
                        {
                            if (m_bStopExport)
                            {
                                break;
                            }

                            string filePath = fi.Name;
                            string dstPath = strSaveExportPathFinal + filePath;
                            // The device path uses forward slashes. For example, the name
                            // /Recordings/a.m4a becomes <save path>\Export_<id>\Recordings\a.m4a.
                            dstPath = dstPath.Replace("/", "\\");
                            // The directory is created for every file because the device listing
                            // can contain nested folders that do not yet exist locally.
                            Directory.CreateDirectory(Path.GetDirectoryName(dstPath)); //创建目录

                            // A nonzero return code counts as a failure for this one file only. It
                            // is logged, and the loop moves on to the next file.
                            int ret = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePath, dstPath);
                            if (ret != 0)
                            {
                                Logger.Info("Export failed: " + ret.ToString() + ", " + filePath);
                            }
                        }
                        m_bIsExporting = false;
                    }

                    // A stop request during the voice memo loop skips every later stage, and the
                    // continuation then takes the user-stopped route.
                    if (m_bStopExport)
                    {
                        return;
                    }

                    if (bGetPhotos)
                    {
                        // Both listings are fetched before any copying starts. The thumbnail files
                        // are copied first, then the DCIM files, then the photo database files.
                        List<TS.Foundation.Data.File.FileInfo> listPhotosFile = Singleton<DeviceManager>.GetInstance().ListFileByDir("/PhotoData/Thumbnails/V2");
                        List<TS.Foundation.Data.File.FileInfo> listDCIMFile = Singleton<DeviceManager>.GetInstance().ListFileByDir("/DCIM");

                        if (listPhotosFile.Count == 0)
                        {
                            Logger.Info("ListFileByDir: count of PhotoData/Thumbnails is 0");
                        }

                        if (listDCIMFile.Count == 0)
                        {
                            Logger.Info("ListFileByDir: count of DCIM is 0");
                        }

                        m_bIsExporting = true;
                        foreach (TS.Foundation.Data.File.FileInfo fi in listPhotosFile)
                        {
                            if (m_bStopExport)
                            {
                                break;
                            }

                            string filePath = fi.Name;
                            string dstPath = strSaveExportPathFinal + filePath;
                            dstPath = dstPath.Replace("/", "\\");
                            Directory.CreateDirectory(Path.GetDirectoryName(dstPath)); //创建目录

                            int ret = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePath, dstPath);
                            if (ret != 0)
                            {
                                Logger.Info("Export failed: " + ret.ToString() + ", " + filePath);
                            }
                        }
                        foreach (TS.Foundation.Data.File.FileInfo fi in listDCIMFile)
                        {
                            if (m_bStopExport)
                            {
                                break;
                            }

                            string filePath = fi.Name;
                            string dstPath = strSaveExportPathFinal + filePath;
                            // Any DCIM entry whose path contains the uppercase text APPLE is
                            // skipped before its directory is created. For example, a file under a
                            // folder named 100APPLE is never copied.
                            if (filePath.Contains("APPLE"))
                            {
                                continue;
                            }
                            dstPath = dstPath.Replace("/", "\\");
                            Directory.CreateDirectory(Path.GetDirectoryName(dstPath)); //创建目录

                            int ret = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePath, dstPath);
                            if (ret != 0)
                            {
                                Logger.Info("Export failed: " + ret.ToString() + ", " + filePath);
                            }
                        }

                        // iRetExport holds only the latest return code. Each fixed file below is
                        // logged on its own if its copy fails.
                        int iRetExport = -1;

                        string filePathExport;
                        string dstPathExport;

                        // Photos.sqlite is copied together with its -wal and -shm companion files.
                        // In SQLite's write-ahead logging mode, recent changes can still sit in
                        // the -wal file. These fixed paths get no CreateDirectory call of their
                        // own.
                        filePathExport = "/PhotoData/Photos.sqlite";
                        dstPathExport = strSaveExportPathFinal + filePathExport;
                        dstPathExport = dstPathExport.Replace("/", "\\");
                        if (!m_bStopExport)
                        {
                            iRetExport = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePathExport, dstPathExport);
                            if (iRetExport != 0)
                            {
                                Logger.Info("Export failed: " + iRetExport.ToString() + ", " + filePathExport);
                            }
                        }
                        filePathExport = "/PhotoData/Photos.sqlite-wal";
                        dstPathExport = strSaveExportPathFinal + filePathExport;
                        dstPathExport = dstPathExport.Replace("/", "\\");
                        if (!m_bStopExport)
                        {
                            iRetExport = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePathExport, dstPathExport);
                            if (iRetExport != 0)
                            {
                                Logger.Info("Export failed: " + iRetExport.ToString() + ", " + filePathExport);
                            }
                        }
                        filePathExport = "/PhotoData/Photos.sqlite-shm";
                        dstPathExport = strSaveExportPathFinal + filePathExport;
                        dstPathExport = dstPathExport.Replace("/", "\\");
                        if (!m_bStopExport)
                        {
                            iRetExport = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePathExport, dstPathExport);
                            if (iRetExport != 0)
                            {
                                Logger.Info("Export failed: " + iRetExport.ToString() + ", " + filePathExport);
                            }
                        }
                        // thumbnailConfiguration is copied into the same Thumbnails folder as the
                        // V2 thumbnail files above.
                        filePathExport = "/PhotoData/Thumbnails/thumbnailConfiguration";
                        dstPathExport = strSaveExportPathFinal + filePathExport;
                        dstPathExport = dstPathExport.Replace("/", "\\");
                        if (!m_bStopExport)
                        {
                            iRetExport = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePathExport, dstPathExport);
                            if (iRetExport != 0)
                            {
                                Logger.Info("Export failed: " + iRetExport.ToString() + ", " + filePathExport);
                            }
                        }

                        m_bIsExporting = false;
                    }

                    if (m_bStopExport)
                    {
                        return;
                    }

                    // This stage does not depend on the method's arguments. It runs whenever
                    // m_bHaveExportTvVideos is set, copies everything under /iTunes_Control, and
                    // then copies the media library database.
                    if (m_bHaveExportTvVideos)
                    {
                        List<TS.Foundation.Data.File.FileInfo> listFile = Singleton<DeviceManager>.GetInstance().ListFileByDir("/iTunes_Control");
                        foreach (TS.Foundation.Data.File.FileInfo fi in listFile)
                        {
                            if (m_bStopExport)
                            {
                                break;
                            }

                            string filePath = fi.Name;
                            string dstPath = strSaveExportPathFinal + filePath;
                            dstPath = dstPath.Replace("/", "\\");
                            Directory.CreateDirectory(Path.GetDirectoryName(dstPath)); //创建目录

                            int ret = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePath, dstPath);
                            if (ret != 0)
                            {
                                Logger.Info("Export failed: " + ret.ToString() + ", " + filePath);
                            }
                        }

                        int iRetExport = -1;

                        string filePathExport;
                        string dstPathExport;

                        // The -shm and -wal companions are copied before the main
                        // MediaLibrary.sqlitedb. TvVideoPath is set only when that last copy
                        // returns 0.
                        filePathExport = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-shm";
                        dstPathExport = strSaveExportPathFinal + filePathExport;
                        dstPathExport = dstPathExport.Replace("/", "\\");
                        if (!m_bStopExport)
                        {
                            iRetExport = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePathExport, dstPathExport);
                            if (iRetExport != 0)
                            {
                                Logger.Info("Export failed: " + iRetExport.ToString() + ", " + filePathExport);
                            }
                        }
                        filePathExport = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb-wal";
                        dstPathExport = strSaveExportPathFinal + filePathExport;
                        dstPathExport = dstPathExport.Replace("/", "\\");
                        if (!m_bStopExport)
                        {
                            iRetExport = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePathExport, dstPathExport);
                            if (iRetExport != 0)
                            {
                                Logger.Info("Export failed: " + iRetExport.ToString() + ", " + filePathExport);
                            }
                        }
                        filePathExport = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb";
                        dstPathExport = strSaveExportPathFinal + filePathExport;
                        dstPathExport = dstPathExport.Replace("/", "\\");
                        if (!m_bStopExport)
                        {
                            iRetExport = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePathExport, dstPathExport);
                            if (iRetExport == 0)
                            {
                                // TvVideoPath is left unchanged when the copy fails or is skipped
                                // by a stop request.
                                TvVideoPath = dstPathExport;
                            }
                            else
                            {
                                Logger.Info("Export failed: " + iRetExport.ToString() + ", " + filePathExport);
                            }
                        }
                    }

                    if (m_bStopExport)
                    {
                        return;
                    }

                    if (m_bHaveExportMusic)
                    {
                        // Music files use the same per-file rules as the other folders: the path
                        // is mapped under the export folder, directories are created, and failures
                        // are logged and skipped.
                        List<TS.Foundation.Data.File.FileInfo> listFile = Singleton<DeviceManager>.GetInstance().ListFileByDir("/Music");

                        foreach (TS.Foundation.Data.File.FileInfo fi in listFile)
                        {
                            if (m_bStopExport)
                            {
                                break;
                            }

                            string filePath = fi.Name;
                            string dstPath = strSaveExportPathFinal + filePath;
                            dstPath = dstPath.Replace("/", "\\");
                            Directory.CreateDirectory(Path.GetDirectoryName(dstPath)); //创建目录

                            int ret = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(filePath, dstPath);
                            if (ret != 0)
                            {
                                Logger.Info("Export failed: " + ret.ToString() + ", " + filePath);
                            }
                        }
                    }

                    if (m_bHaveExportMusic || m_bHaveExportTvVideos)
                    {
                        // MusicConnectedToiTunes is added to ScanDataTypeOthers. The continuation
                        // passes that list to the analysis helper when iBackupType is 0 or 2.
                        ScanDataTypeOthers.Add(EnumScanType.MusicConnectedToiTunes);
                    }


                    if (m_bStopExport)
                    {
                        return;
                    }

                    // KillTimer on DataManageVM runs on the UI thread because it belongs to the
                    // view model bound to the current view.
                    Execute.OnUIThread(() =>
                    {
                        DataManageVM.Instance.KillTimer();
                    });

                    if (m_bStopExport)
                    {
                        return;
                    }
                    if (bGetVoiceMemo || bGetPhotos)
                    {
                        Logger.Info("Finish export VoiceMemo or Photos");
                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.ExportPhotoFinish, "");

                        TimeSpan tsDur = DateTime.Now - dtStartExport;
                        // The duration is rounded to whole minutes with Math.Round's default
                        // rounding to even. For example, 2 minutes 40 seconds gives 2.67, which
                        // reports 3, and 29 seconds gives 0.48, which reports 0.
                        int iTime = (int)(Math.Round(tsDur.TotalMinutes));
                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.ExportPhotoTime, iTime.ToString());
                    }

                    if (m_bStopExport)
                    {
                        return;
                    }
                    if (bGetPhotos)
                    {
                        // These scan types are removed from ScanDataTypeOthers once photos were
                        // copied, so the analysis helper built in the continuation no longer
                        // receives them.
                        ScanDataTypeOthers.Remove(EnumScanType.OldAlbum);
                        ScanDataTypeOthers.Remove(EnumScanType.ProcessedPhoto);
                    }

                    if (m_bStopExport)
                    {
                        return;
                    }
                    if (bGetVoiceMemo)
                    {
                        // VoiceMemos is likewise removed after a voice memo export, which keeps it
                        // out of the later analysis type list.
                        ScanDataTypeOthers.Remove(EnumScanType.VoiceMemos);
                    }
                }
                catch (Exception ex)
                {
                    // Every exception ends the export quietly, and only IOException is logged. The
                    // task still completes normally, so the continuation below runs either way.
                    if (ex is IOException)
                    {
                        Logger.Error($"Backup abort because of IOError!", ex);
                    }
                }
            });
            t.Start();
            // The continuation runs after the export task finishes, whether it returned early or
            // caught an exception. The stop flag and the device mode are checked before any backup
            // begins.
            t.ContinueWith(p =>
            {
                if (m_bStopExport)
                {
                    Logger.Info("Backup abort because of user stopped");
                    // The data view is reloaded only when DataManageView is already the main view.
                    // Otherwise the current view is left as it is.
                    if (MainViewModel.Instance.MainView is DataManageView)
                    {
                        BeginShowDataView();
                    }
                    return;
                }

                DeviceMode curMode = Singleton<DeviceManager>.GetInstance().GetCurDeviceMode();
                // Any mode other than Normal is treated as the device being gone, and that route
                // ends the same way as a user stop.
                if (curMode != DeviceMode.Normal)
                {
                    Logger.Info($"Backup abort because of no device: {curMode}");

                    if (MainViewModel.Instance.MainView is DataManageView)
                    {
                        BeginShowDataView();
                    }
                    return;
                }

                Execute.OnUIThread(() =>
                {
                    // The scanning layout is built only once. If DataManageView is already the
                    // main view, none of these resets happen again.
                    if (!(MainViewModel.Instance.MainView is DataManageView))
                    {
                        KillTimer();
                        SendAnalyzetimeGA();
                        GA_StartScan(UltData.Helper.GAHelper.GetAllCoreFuncSource());
                        MainViewModel.Instance.MainView = new DataManageView { DataContext = DataManageVM.Instance };
                        DataManageVM.Instance.SelectedDataTypeView =
                               new UltData.Views.Manager.ScanEmptyView();
                        DataManageVM.Instance.DataFileterView = new UltData.Views.Content.ScanProgressView { DataContext = DataManageVM.Instance };
                        DataManageVM.Instance.RecoverTypes.Clear();
                        DataManageVM.Instance.ButtonsEnable = false;
                        DataManageVM.Instance.ScanResult = ScanResultType.Scanning;
                        DataManageVM.Instance.Title = Singleton<DeviceManager>.GetInstance().GetCurDeviceModel(1);
                        DataManageVM.Instance.SetSacnTitleKey(iCloudListVM.Instance.IsScanLocalFile ? "LoadingRecord" : "Scanning");
                        DataManageVM.Instance.ShowRecoverToDeviceBtn = System.Windows.Visibility.Hidden;
                        // The timer increase starts only while AnalysisPercent is below 100.
                        if (this.AnalysisPercent < 100)
                        {
                            DataManageVM.Instance.IncreaseTimer(40, 5, 0.1);
                        }
                    }
                });

                // For solution 2 with encryption, the second analysis helper is created once and
                // reused. If ScanDataTypeOthers ended up empty, BackupSolution drops to 0, which
                // moves the ratio choice below to its default branch.
                if (BackupSolution == 2 && EncryptMode)
                {
                    if (analysisHelperSolution2 == null)
                    {
                        analysisHelperSolution2 = new UltData.Helper.DataAnalysisHelper(this);
                    }
                    if (ScanDataTypeOthers.Count == 0)
                    {
                        BackupSolution = 0;
                    }
                }

                double dbBackupRatio = 0;
                double dbAnalysisRatio = 0;
                // The ratios split the progress bar between backup and analysis. For example,
                // solution 2 with encryption gives 0.3 and 0.15 with a stage maximum of 50.
                // Solution 5 without encryption gives 0.3 and 0.2 with a maximum of 55. Every
                // other solution gives 0.75 and 0.2 with a maximum of 100.
                if (BackupSolution == 2 || BackupSolution == 5)
                {
                    dbBackupRatio = 0.3;
                    dbAnalysisRatio = EncryptMode ? 0.15 : 0.2;
                    if (BackupSolution == 2)
                    {
                        m_dbStageMaxProgressValue = EncryptMode ? 50 : 100;
                    }
                    else if (BackupSolution == 5)
                    {
                        m_dbStageMaxProgressValue = EncryptMode ? 100 : 55;
                    }
                }
                else
                {
                    dbBackupRatio = 0.75;
                    dbAnalysisRatio = 0.2;
                    m_dbStageMaxProgressValue = 100;
                }

                // Solution 3, or solution 5 with encryption, lowers the backup share by 0.01. For
                // example, solution 3 gives 0.74, and solution 5 with encryption gives 0.29.
                if (BackupSolution == 3 || (BackupSolution == 5 && EncryptMode))
                {
                    dbBackupRatio = dbBackupRatio - 0.01;
                }

                uint uiExcludeType = 1050368u;
                if (CanExportVoiceMemo)
                {
                    uiExcludeType |= 2048u;
                }
                // The bits of uiExcludeType are cleared from uiDataType. For example, a uiDataType
                // of 2048 stays 2048 unless CanExportVoiceMemo adds 2048 to the exclusion, in
                // which case it becomes 0 and no device backup is made.
                uint uiBackupDataType = uiDataType & ~uiExcludeType;

                if (uiBackupDataType == 0)
                {
                    // On this route the analysis helper takes 0.95 of the progress and gets input
                    // only when music or TV videos were exported. Otherwise it is built but given
                    // nothing, and the method ends at the return below.
                    if (BackupSolution == 666)
                    {
                        AnalysisFinished = false;
                        AnalysisFinished_Dll = false;
                        UltData.Helper.DataAnalysisHelper analysisHelper = new UltData.Helper.DataAnalysisHelper(UltData.Helper.DataAnalysisHelper.AnalysisMode.BackupFiles, this, 0.95, false);
                        if (m_bHaveExportMusic || m_bHaveExportTvVideos)
                        {
                            if (iBackupType == 0 || iBackupType == 1)
                            {
                                foreach (EnumScanType scanType in ScanDataTypeIOS13)
                                {
                                    analysisHelper.AddAnalysisType(scanType);
                                }
                            }
                            if (iBackupType == 0 || iBackupType == 2)
                            {
                                foreach (EnumScanType scanType in ScanDataTypeOthers)
                                {
                                    analysisHelper.AddAnalysisType(scanType);
                                }
                            }
                            analysisHelper.AddTvVideo();
                            // A one-second pause separates queuing the TV video from marking the
                            // analysis input as finished.
                            Thread.Sleep(1000);
                            analysisHelper.AddAnalysisFileFinish();
                            return;
                        }
                    }
                    else if (uiSecondDataType == 0)
                    {
                        // This route matches the one above, except that it does not reset the
                        // AnalysisFinished flags first.
                        if (m_bHaveExportMusic || m_bHaveExportTvVideos)
                        {
                            UltData.Helper.DataAnalysisHelper analysisHelper = new UltData.Helper.DataAnalysisHelper(UltData.Helper.DataAnalysisHelper.AnalysisMode.BackupFiles, this, 0.95, false);
                            if (iBackupType == 0 || iBackupType == 1)
                            {
                                foreach (EnumScanType scanType in ScanDataTypeIOS13)
                                {
                                    analysisHelper.AddAnalysisType(scanType);
                                }
                            }
                            if (iBackupType == 0 || iBackupType == 2)
                            {
                                foreach (EnumScanType scanType in ScanDataTypeOthers)
                                {
                                    analysisHelper.AddAnalysisType(scanType);
                                }
                            }
                            analysisHelper.AddTvVideo();
                            Thread.Sleep(1000);
                            analysisHelper.AddAnalysisFileFinish();
                            return;
                        }
                    }
                    else
                    {
                        Execute.OnUIThread(() =>
                        {
                            // Progress jumps straight past the skipped backup and analysis shares.
                            // For example, 0.75 and 0.2 add 95, and solution 2 with encryption
                            // adds 45.
                            DataManageVM.Instance.ProgressIncrease(dbBackupRatio * 100 + dbAnalysisRatio * 100);
                        });

                        DoBackupSecond();
                    }
                    return;
                }

                UltData.Helper.DeviceBackupHelper backupHelper = null;
                // An encrypted backup gets no analysis helper here. Unencrypted, the analysis
                // helper is built first and passed into the backup helper, which receives the same
                // backup ratio either way.
                if (EncryptMode)
                {
                    backupHelper = new UltData.Helper.DeviceBackupHelper(uiBackupDataType, EncryptMode, null, this, dbBackupRatio);
                }
                else
                {
                    AnalysisFinished = false;
                    AnalysisFinished_Dll = false;
                    UltData.Helper.DataAnalysisHelper analysisHelper = new UltData.Helper.DataAnalysisHelper(UltData.Helper.DataAnalysisHelper.AnalysisMode.BackupFiles, this, dbAnalysisRatio, false);
                    if (iBackupType == 0 || iBackupType == 1)
                    {
                        foreach (EnumScanType scanType in ScanDataTypeIOS13)
                        {
                            analysisHelper.AddAnalysisType(scanType);
                        }
                    }
                    if (iBackupType == 0 || iBackupType == 2)
                    {
                        foreach (EnumScanType scanType in ScanDataTypeOthers)
                        {
                            analysisHelper.AddAnalysisType(scanType);
                        }
                    }
                    analysisHelper.AddTvVideo();
                    backupHelper = new UltData.Helper.DeviceBackupHelper(uiBackupDataType, EncryptMode, analysisHelper, this, dbBackupRatio);
                }

                BackupFinished = false;
                // SecondBeginBackup is reported for solution 2 without encryption or solution 5
                // with encryption. Every other combination reports StartBackup.
                if (BackupSolution == 2 && !EncryptMode)
                {
                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.SecondBeginBackup, "");
                }
                else if (BackupSolution == 5 && EncryptMode)
                {
                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.SecondBeginBackup, "");
                }
                else
                {
                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.StartBackup, "");
                }
                Logger.Info("Backup Start");

                IDeviceContext device = Singleton<DeviceManager>.GetInstance().GetCurDeviceObj();
                if (device != null)
                {
                    string strProductVersion = device.Property?.ProductVersion;
                    if (!string.IsNullOrWhiteSpace(strProductVersion))
                    {
                        Version version = new Version(strProductVersion);
                        // Versions 16.1 and up, and 15.7.1 up to but not including 16.0, take the
                        // dialog route. For example, 15.7 and 16.0.2 skip it, while 15.7.1 and
                        // 16.1 use it.
                        if (version >= new Version(16, 1) || (version >= new Version(15, 7, 1) && version < new Version(16, 0)))
                        {
                            Execute.OnUIThread(() =>
                            {
                                ShowInputPwdDialog dialog = ShowInputPwdDialog.GetInstance(2, string.Empty);
                                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                                {
                                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.InputPass, "Null");
                                }
                                // StartBackup is launched on the thread pool before ShowDialog,
                                // because ShowDialog blocks this UI callback until the dialog
                                // closes. If the dialog is not completed successfully, the running
                                // backup is stopped.
                                Task.Run(() => StartBackup(EncryptMode, curMode, dbAnalysisRatio, backupHelper));
                                dialog.ShowDialog();
                                if (!dialog.IsOperateSucces)
                                {
                                    Logger.Info("User closed 16.1 passcode dialog_1");
                                    if (backupHelper != null)
                                    {
                                        backupHelper.StopBackup();
                                    }
                                }
                            });
                            // Returning here keeps StartBackup from also being called directly
                            // below while the dialog route already owns the backup.
                            return;
                        }
                    }
                }

                // Devices that skip the dialog, or whose version is blank or missing, start the
                // backup directly on the continuation's thread. At this point curMode is always
                // Normal.
                StartBackup(EncryptMode, curMode, dbAnalysisRatio, backupHelper);
            });
        }
    }
}
