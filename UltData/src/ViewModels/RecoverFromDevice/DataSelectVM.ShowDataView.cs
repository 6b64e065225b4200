/*
 * Drives the simulated analysis progress of a recovery scan and the screen shown when the scan
 * ends. InitTimer starts a System.Timers timer that raises AnalysisPercent by 0.1 per tick up to a
 * ceiling, then switches the main view to the data manage view in its scanning state on the UI
 * thread and starts that view's virtual progress. KillTimer tears the timer down, and UpdateCtrl
 * and RestoreCtrl show or hide the scan controls around it. BeginShowDataView sets the final scan
 * result and title for the active recovery mode and records finished backups in history. It then,
 * on the UI thread, totals item counts, sends analytics, opens a data type view and runs
 * disk-space, registration and device-limit checks, some of which end the flow with a dialog.
 * These methods share the m_timer field, the stop flags, the timing fields and several singleton
 * view models.
 */
using AppService;
using AppService.Core;
using AppService.VVM;
using DeviceProcessor;
using DeviceProcessor.Enums;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Extends;
using DeviceProcessor.Models;
using DeviceProcessor.Utils;
using System.Timers;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TS.Common;
using TS.Common.Helper;
using System;
using System.Collections.Generic;
using TS.Foundation;
using TS.Foundation.Data;
using TS.Foundation.Data.Backup;
using TS.Foundation.Data.Device;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Service.Core;
using TS.UI.Controls;
using UltData.Base;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Themes.Controls;
using UltData.Model;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.IMBackRestore;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.ViewModels.UserControls;
using UltData.Views;
using UltData.Views.Content;
using UltData.Views.Manager;
using UltData.Views.Manager.IMBackRestore;
using UltData.Views.Manager.Photo;
using static AppService.Component.Components;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, IProgressor,
        IHandle<iTunesBackupDecryptBeginMessage>,
        IHandle<iTunesBackupDecryptEndMessage>,
        IHandle<iTunesBackupDecryptProgressMessage>,
        IHandle<iTunesBackupDecryptErrorMessage>
    {
        #region Timer
        /// <summary>
        /// Initialize timer
        /// </summary>
        /// <param name="iInterval">Interval</param>
        /// <param name="dMaxProgressValue">Refresh to this percentage</param>
        private void InitTimer(int iInterval, double dMaxProgressValue)
        {
            //First end the timer
            KillTimer();
            // Progress restarts at zero on each call, and any earlier timer has already been
            // discarded, so only one timer ever advances this value.
            AnalysisPercent = 0;
            // iInterval is in milliseconds. With UpdateCtrl's arguments of 300 and 100, reaching
            // the ceiling takes 100 / 0.1 = 1000 ticks, about 300 seconds, unless the stop flag
            // ends it first.
            m_timer = new Timer(iInterval);
            // Without a SynchronizingObject this handler runs on a thread-pool thread, which is
            // why the view switch below is marshalled through Execute.OnUIThread.
            m_timer.Elapsed += new ElapsedEventHandler((object x, ElapsedEventArgs y) =>
            {
                // Once an export stop is requested, the timer removes itself on its next tick and
                // the view is never switched.
                if (m_bStopExport)
                {
                    KillTimer();
                    return;
                }

                //As the time goes on, the percentage refreshes, but it must not exceed the maximum value.
                if (AnalysisPercent < dMaxProgressValue)
                {
                    // Rounding to two decimals keeps repeated 0.1 additions from drifting, e.g.
                    // 0.1 + 0.2 stays 0.3 rather than 0.30000000000000004. Because the test is
                    // strictly below the ceiling, a ceiling of 100 is reached exactly at 100.0 and
                    // the next tick takes the else branch.
                    AnalysisPercent = Math.Round(AnalysisPercent + 0.1, 2);
                }
                else
                {
                    //Turn off the timer when you reach the maximum percentage
                    KillTimer();

                    //Since the equipment process may be faster than the timer
                    //So when it's completed, you'll jump to the stage of data display directly
                    if (m_bStopExport)
                    {
                        // The timer is already gone at this point, so returning leaves
                        // AnalysisPercent at its ceiling without replacing the current view.
                        return;
                    }

                    //Jump to the data scanning display after analyzing the simulated setting
                    AppService.Core.Execute.OnUIThread(() =>
                    {
                        // _startBackupTime marks the start of the data display stage;
                        // BeginShowDataView subtracts it from _endAnalysisTime to get the scan
                        // duration reported as Label1.
                        _startBackupTime = DateTime.Now;
                        // The new view shares the DataManageVM singleton, so the properties set
                        // below are what it binds to.
                        MainViewModel.Instance.MainView = new DataManageView
                        {
                            DataContext = DataManageVM.Instance
                        };
                        // This placeholder stays until results arrive; BeginShowDataView tests for
                        // the ScanEmptyView type to decide whether to open the first data type
                        // that has items.
                        DataManageVM.Instance.SelectedDataTypeView = new ScanEmptyView();
                        DataManageVM.Instance.DataFileterView = new ScanProgressView { DataContext = DataManageVM.Instance };
                        // Clearing RecoverTypes and disabling the buttons resets state from a
                        // previous scan. ButtonsEnable stays false until BeginShowDataView's UI
                        // block sets it, and that block returns early if it is already true.
                        DataManageVM.Instance.RecoverTypes.Clear();
                        DataManageVM.Instance.ButtonsEnable = false;
                        DataManageVM.Instance.ScanResult = Enum.ScanResultType.Scanning;
                        // Local-file loads in the iCloud flow get a loading title instead of the
                        // scanning one.
                        DataManageVM.Instance.SetSacnTitleKey(iCloudListVM.Instance.IsScanLocalFile ? "LoadingRecord" : "Scanning");

                        // Only IMBackupRestore mode shows the recover-to-device button; Hidden
                        // keeps the button's layout space in the other modes.
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                        {
                            DataManageVM.Instance.ShowRecoverToDeviceBtn = Visibility.Visible;
                        }
                        else
                        {
                            DataManageVM.Instance.ShowRecoverToDeviceBtn = Visibility.Hidden;
                        }
                        // Starts the data manage view's own simulated progress now that this
                        // analysis stage has handed over.
                        DataManageVM.Instance.BeginVirtualProgress();
                    });
                }

            });
            // AutoReset makes Elapsed repeat every interval until KillTimer stops it.
            m_timer.AutoReset = true;
            m_timer.Enabled = true;
            m_timer.Start();
        }

        /// <summary>
        /// End timer
        /// </summary>
        private void KillTimer()
        {
            // The null check lets InitTimer and RestoreCtrl call this when no timer exists.
            // Clearing the field lets EnableTimer and later calls see that no timer is active.
            if (m_timer != null)
            {
                // Stop halts further Elapsed events and Close releases the timer's resources.
                m_timer.Stop();
                m_timer.Close();
                m_timer = null;
            }
        }

        /// <summary>
        /// Let the timer be effective
        /// </summary>
        /// <param name="bEnable"></param>
        private void EnableTimer(bool bEnable)
        {
            // Pauses or resumes ticking without resetting AnalysisPercent; this does nothing after
            // KillTimer has cleared the field.
            if (m_timer != null)
            {
                m_timer.Enabled = bEnable;
            }
        }

        #endregion

        #region Available order container conditions

        /// <summary>
        /// uiSelect:1 as video file
        /// </summary>
        /// <param name="uiSelect"></param>
        /// <returns></returns>
        private long GetBackupItemsSize(uint uiSelect)
        {
            long lRes = 0;

            // Returns a fixed size estimate in bytes: 200 MiB (209,715,200) when any of the bits
            // 0x100, 0x1000, 0x2000, 0x4000, 0x100000 or 0x200000 is set, otherwise 100 MiB
            // (104,857,600). For example, 0x2001 contains 0x2000 and gives 209,715,200, while 0x1
            // gives 104,857,600.
            if ((uiSelect & 0x100) != 0 || (uiSelect & 0x100000) != 0 || 
                (uiSelect & 0x1000) != 0 || (uiSelect & 0x2000) != 0 || 
                (uiSelect & 0x200000) != 0 || (uiSelect & 0x4000) != 0)
            {
                lRes = 200L * 1024L * 1024L; //Video larger space
            }
            else
            {
                lRes = 100L * 1024L * 1024L;
            }
            return lRes;
        }
        #endregion

        #region binding

        /// <summary>
        /// Scan stop/error restore state
        /// </summary>
        private void RestoreCtrl()
        {
            // The timer is killed first so the simulated progress cannot later switch to the data
            // view after a stop or error. The rest reverses UpdateCtrl: the scan button returns
            // and the analysis panel hides.
            KillTimer();

            EnableScanBtn = true;
            AnalysisVisibility = Visibility.Collapsed;
            ButtonVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Components when updating scan results
        /// </summary>
        private void UpdateCtrl()
        {
            // Disabling the scan button prevents a second scan from starting while this one's
            // timer is running.
            EnableScanBtn = false;
            // 300 ms ticks up to 100 percent give about 300 seconds of simulated analysis before
            // InitTimer switches to the data view.
            InitTimer(300, 100);
            AnalysisVisibility = Visibility.Visible;
            ButtonVisibility = Visibility.Collapsed;
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.AnalyzeDevice, "Null");
            // startTime is what the History branch of BeginShowDataView subtracts from when it
            // reports viewing time in seconds.
            startTime = DateTime.Now;
            // stratInsTime goes back to DateTime.MinValue and the three Instagram counters to
            // zero, so values from a previous scan do not carry over.
            stratInsTime = new DateTime();
            _insImageNum = 0; //Instagram - photo
            _insVideoNum = 0; //Instagram - Video
            _insAudioNum = 0; //Instagram - Audio
        }
        /// <summary>
        /// Analysis complete to see the data view
        /// </summary>
        public void BeginShowDataView()
        {
            // Work here happens in two phases: first, on the calling thread, it sets ScanResult
            // and the title and writes any history record; then a UI-thread block finalises the
            // view and runs the end-of-scan checks.
            Logger.Info("Begin show data");

            //If iCloud/file/paybackup quits, represent a scan end and display the relevant list interface
            if (DataRecoveryMode.FromiCloud.Equals(MainViewModel.Instance.DataRecoveryMode) || DataRecoveryMode.Backup.Equals(MainViewModel.Instance.DataRecoveryMode))
            {
                // iCloud and Backup modes read the stop flag from iCloudDataSelectVM; all other
                // modes use this VM's m_bStopped.
                DataManageVM.Instance.ScanResult = iCloudDataSelectVM.Instance.IsStopped ? Enum.ScanResultType.Stopped : Enum.ScanResultType.Completed;
            }
            else
            {
                DataManageVM.Instance.ScanResult = m_bStopped ? Enum.ScanResultType.Stopped : Enum.ScanResultType.Completed;
            }

            // Backup matches both this condition and the previous one: its stop state comes from
            // the iCloud VM, while its title and history record come from this branch.
            if (DataRecoveryMode.FromDevice.Equals(MainViewModel.Instance.DataRecoveryMode) || DataRecoveryMode.Backup.Equals(MainViewModel.Instance.DataRecoveryMode))
            {
                // The backup folder is measured on a background task so a large folder does not
                // delay the title update; any exception there is only logged.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        long lSize = 0;
                        if (Directory.Exists(DataSelectVM.Instance.FinalBackupPath))
                        {
                            lSize += DiskHelper.GetFolderSize(DataSelectVM.Instance.FinalBackupPath);
                        }
                        // The size is reported in whole 512 MiB units, truncated. A 1.3 GiB folder
                        // (1,395,864,371 bytes) gives 1,395,864,371 / 536,870,912 ≈ 2.6, sent as
                        // "2"; a missing folder sends "0".
                        int iSelectedSize = (int)(lSize / (512.0 * 1024.0 * 1024.0));
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BackupSize, iSelectedSize.ToString());
                    }
                    catch (Exception except)
                    {
                        Logger.Info(except.Message);
                    }
                });
                //Set title competed
                if (Enum.ScanResultType.Completed.Equals(DataManageVM.Instance.ScanResult))
                {
                    // A normal finish shows the backup-finished title in Backup mode and the
                    // scan-completed title in FromDevice mode.
                    DataManageVM.Instance.SetSacnTitleKey(MainViewModel.Instance.DataRecoveryMode.Equals(DataRecoveryMode.Backup) ? "BackupFinish" : "ScanCompleted");
                }
                else
                {
                    DataManageVM.Instance.SetSacnTitleKey("ScanStoped");
                }

                //Backup completed, saved historical records database
                if (DataRecoveryMode.Backup.Equals(MainViewModel.Instance.DataRecoveryMode))
                {
                    // Without a current device object no history record is written, even after a
                    // finished backup.
                    var device = DeviceManager.GetInstance().GetCurDeviceObj();
                    if (device != null)
                    {
                        HistoryRecord record = new HistoryRecord();
                        record.Uuid = DeviceManager.GetInstance().GetCurDeviceUuid();
                        record.DeviceName = device.DeviceName;
                        record.DeviceModel = device.DeviceType;
                        //FinalBackupPath is empty, indicating that you are backing up in the UI
                        if (string.IsNullOrEmpty(FinalBackupPath))
                        {
                            // An empty FinalBackupPath yields a folder name built from the device
                            // ID and the current millisecond timestamp under the save path, dated
                            // now. Its size is measured on the directory above that folder, which
                            // is the save path itself.
                            record.FolderPath = Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), string.Format("{0}_{1}", device.DeviceID, DateTime.Now.ToTimestamp(TimestampEnum.Millsecond)));
                            record.Date = DateTime.Now;
                            record.Size = DiskHelper.GetFolderSize(Path.GetDirectoryName(record.FolderPath));
                        }
                        else
                        {
                            // With a known backup path, the folder's creation time becomes the
                            // record date, and the size is taken from the directory two levels
                            // above the backup folder.
                            record.FolderPath = FinalBackupPath;
                            record.Date = Directory.GetCreationTime(record.FolderPath);
                            record.Size = DiskHelper.GetFolderSize(Path.GetDirectoryName(Path.GetDirectoryName(record.FolderPath)));
                        }
                        // The selected scan types are stored as JSON, so the history entry keeps
                        // which data this backup covered.
                        record.ScanTypes = JsonUtil.ToJson(_selectTypes);
                        if (!string.IsNullOrEmpty(record.FolderPath))
                        {
                            // Insert returns the database Id, which is set on the record before it
                            // is added to the history list and its folder is passed to AddCache.
                            // All three steps are skipped when FolderPath is empty.
                            record.Id = HistoryRecordSqliteHelper.Instance.Insert(record);
                            BackupHistoryVM.Instance.AddRecord(record);
                            AddCache(record.FolderPath);
                        }
                    }

                }
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                // Marks the iCloud download or scan as finished whether it completed or was
                // stopped.
                iCloudDataSelectVM.Instance.IsDownloadOrScanComplete = true;
                if (Enum.ScanResultType.Completed.Equals(DataManageVM.Instance.ScanResult))
                {
                    // Local-file loads get the "loaded" titles; online iCloud scans get the scan
                    // titles.
                    DataManageVM.Instance.SetSacnTitleKey(iCloudListVM.Instance.IsScanLocalFile ? "LoadedCompleted" : "ScanCompleted");
                }
                else
                {
                    DataManageVM.Instance.SetSacnTitleKey(iCloudListVM.Instance.IsScanLocalFile ? "LoadedStop" : "ScanStoped");
                }
            }
            else if (DataRecoveryMode.History.Equals(MainViewModel.Instance.DataRecoveryMode))
            {
                if (Enum.ScanResultType.Completed.Equals(DataManageVM.Instance.ScanResult))
                {
                    // A completed history view is titled with the recorded device name, or null if
                    // no record is selected, and reports the seconds elapsed since startTime.
                    DataManageVM.Instance.SetSacnTitle(BackupHistoryVM.Instance.Record?.DeviceName);
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Backup_iPhone, null, 0, GACategory.HistoricalBackup, GAction.ViewSuccessful, new Dictionary<string, string> { { "label1", "初次查看-" }, { "label2", (DateTime.Now - startTime).TotalSeconds.ToString() } });
                }
                else
                {
                    DataManageVM.Instance.SetSacnTitleKey("ScanStoped");
                }
            }
            else
            {
                // The remaining modes, such as FromiTunes and IMBackupRestore, get only the
                // generic completed or stopped title.
                if (ScanResultType.Completed.Equals(DataManageVM.Instance.ScanResult))
                {
                    DataManageVM.Instance.SetSacnTitleKey("ScanCompleted");
                }
                else
                {
                    DataManageVM.Instance.SetSacnTitleKey("ScanStoped");
                }
            }

            // Everything that follows touches views and dialogs, so it runs on the UI thread.
            Execute.OnUIThread(() =>
            {
                // ButtonsEnable works as a once-only guard. InitTimer sets it false when data
                // display starts and the first pass here sets it true, so any later pass returns
                // without resending analytics or reopening dialogs.
                if (DataManageVM.Instance.ButtonsEnable)
                {
                    return;
                }
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                {
                    DataManageVM.Instance.IsShowDataRevTip = false;
                }
                else
                {
                    DataManageVM.Instance.IsShowDataRevTip = true;
                }
                DataManageVM.Instance.ButtonsEnable = true;

                // countResult totals TypeDataCount over the lists that apply to the current mode.
                // It feeds Label3 of the scan-end event and the registration dialog's dataCount.
                int countResult = 0;
                List<string> selectedType = new List<string>();
                if (DataRecoveryMode.FromDevice.Equals(MainViewModel.Instance.DataRecoveryMode) || DataRecoveryMode.Backup.Equals(MainViewModel.Instance.DataRecoveryMode))
                {
                    // selectedType collects the names of the selected data types on this VM; they
                    // are joined with semicolons for Label6 of the scan-end event.
                    selectedType.AddRange(DataTypeItems.Where(x => x.IsSelected).Select(x => x.DataType.ToString()));
                    selectedType.AddRange(ThreePartDataTypeItems.Where(x => x.IsSelected).Select(x => x.DataType.ToString()));
                    DataManageVM.Instance.DataRevTipText = LanSer.GetString("ListView_Text_DontFindData_TipsOne");

                    foreach (DataModel model in DataManageVM.Instance.DataTypeItems)
                    {
                        // One DataNumber event is sent per data type with its count. Calendar
                        // attachments add a second event whose label has the form "a/b/c", built
                        // from the total, invalid and no-path attachment counters.
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataNumber, model.SwitchType.ToString(), model.TypeDataCount.ToString());
                        if (model.SwitchType == DataManageType.CalendarsAttachment)
                        {
                            string text = string.Format("{0}/{1}/{2}", Instance.countCalAttach, Instance.countCalAttachInvalid, Instance.countCalAttachNoPath);
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataNumber, "InvalidCalendarAttachements", text);
                        }
                        countResult += model.TypeDataCount;
                    }
                    foreach (DataModel model in DataManageVM.Instance.ThreePartDataTypeItems)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataNumber, model.SwitchType.ToString(), model.TypeDataCount.ToString());
                        countResult += model.TypeDataCount;
                    }
                }
                else if (DataRecoveryMode.FromiTunes.Equals(MainViewModel.Instance.DataRecoveryMode) || DataRecoveryMode.History.Equals(MainViewModel.Instance.DataRecoveryMode))
                {
                    // iTunes and History modes total the same two lists but send no per-type
                    // events.
                    selectedType.AddRange(DataTypeItems.Where(x => x.IsSelected).Select(x => x.DataType.ToString()));
                    selectedType.AddRange(ThreePartDataTypeItems.Where(x => x.IsSelected).Select(x => x.DataType.ToString()));
                    DataManageVM.Instance.DataRevTipText = LanSer.GetString("ListView_Text_DontFindData_TipsTwo");

                    foreach (DataModel model in DataManageVM.Instance.DataTypeItems)
                    {
                        countResult += model.TypeDataCount;
                    }
                    foreach (DataModel model in DataManageVM.Instance.ThreePartDataTypeItems)
                    {
                        countResult += model.TypeDataCount;
                    }

                    //After iTunes analysis successfully, the historical records will be added, and the BackupHistoryListView will be removed otherwise
                    if (DataRecoveryMode.History.Equals(MainViewModel.Instance.DataRecoveryMode) && !DataManageVM.Instance.IsReadCache)
                    {
                        // History mode adds the analysed folder to the cache only when the data
                        // was not already read from the cache.
                        AddCache(FolderToAnalysis);
                    }
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    // An iCloud item whose DataType equals the enum's default value is named by
                    // its DataCategoryType instead. Only DataTypeItems are counted in this mode,
                    // not the third-party list.
                    selectedType.AddRange(iCloudDataSelectVM.Instance.DataTypes.Where(x => x.IsSelected).Select(x => default(BackupOptionType).Equals(x.DataType) ? x.DataCategoryType.ToString() : x.DataType.ToString()));
                    DataManageVM.Instance.DataRevTipText = LanSer.GetString("ListView_Text_DontFindData_TipsThree");

                    foreach (DataModel model in DataManageVM.Instance.DataTypeItems)
                    {
                        if (model.SwitchType == DataManageType.NotesAttachment)
                        {
                            // For note attachments the reported number is the largest count of
                            // NoteType 2 or 4 items in any single filtered note, not a total. For
                            // example, notes with 3, 0 and 5 such items report "5". countResult
                            // still adds TypeDataCount.
                            int iMaxCountImage = 0;
                            foreach (NoteModel nNoteModel in NoteVM.Instance.NoteFilterList)
                            {
                                int ccount = nNoteModel.NoteItems.Count(x => x.NoteType == 2 || x.NoteType == 4);
                                if(ccount > iMaxCountImage)
                                {
                                    iMaxCountImage = ccount;
                                }
                            }
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iCloudDataNumber, "NoteAttachements-Photo", iMaxCountImage.ToString());
                        }
                        else
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iCloudDataNumber, model.SwitchType.ToString(), model.TypeDataCount.ToString());
                        }
                        countResult += model.TypeDataCount;
                    }
                }

                
                // Duration runs from _startBackupTime, set when InitTimer reached its ceiling, to
                // now, floored to whole seconds: 125.9 s is sent as "125".
                _endAnalysisTime = DateTime.Now;
                TimeSpan ts = _endAnalysisTime - _startBackupTime;
                string strTimeSpan =
                    ((long)Math.Floor(ts.TotalSeconds)).ToString();

                CoreFunc coreFunc = GAHelper.GetAllCoreFuncSource();
                // An empty _errorCode becomes "0", which Label4 below reports as Success.
                if (string.IsNullOrEmpty(_errorCode))
                {
                    _errorCode = "0";
                }

                // Don't send GA in backup restore mode - merge with function flow GA
                if (!GAHelper.IsBackRestoreModule(coreFunc))
                {
                    // Label2 reflects IsStopping rather than ScanResult, and Label8 carries the
                    // data manage view's current title.
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(
                        coreFunc,
                        null, 0,
                        GACategory.DataRecover,
                        GAction.TriggerScanEnd,
                        new Dictionary<string, string>
                        {
                            {"Label1", strTimeSpan},
                            {"Label2", DataManageVM.Instance.IsStopping?"Stopped":"Finish"},
                            {"Label3", countResult.ToString()},
                            {"Label4", _errorCode == "0"?"Success":"Fail"},
                            {"Label5", _errorCode},
                            {"Label6", string.Join(";",selectedType)},
                            {"Label7", iCloudListVM.Instance.IsScanLocalFileGA},
                            {"Label8", DataManageVM.Instance.Title},
                        });
                    //For iCloud, scan completed and scan stopped are all composed to the same GA.
                    if (GAHelper.isLastList && CoreFunc.Device_iCloud.Equals(coreFunc))
                    {
                        // This extra iCloud result event is sent only when GAHelper.isLastList is
                        // set and the core function is Device_iCloud.
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0, GACategory.iCloud, GAction.Result_Load,
                            new Dictionary<string, string>()
                            {
                                //iCloud account
                                {"Label1", DataManageVM.Instance.Title},
                                //Selected data type
                                {"Label2",string.Join(";",selectedType)},
                                //Time-consuming to restore data
                                {"Label3",strTimeSpan.ToString()},
                                //Recover data
                                {"Label4",countResult.ToString()},
                                //Find file size
                                {"Label5",DataManageVM.Instance.FindFileSize},
                                //Recovery success or failure
                                {"Label6",_errorCode}
                            });
                    }
                }

                // The rest runs only when the scan is not Waiting. In every other state progress
                // is forced to 100 before the view is chosen and the dialogs are considered.
                if (!ScanResultType.Waiting.Equals(DataManageVM.Instance.ScanResult))
                {
                    DataManageVM.Instance.SetProgressValue(100);

                    // While the placeholder from InitTimer is still shown, the first type with
                    // items is opened, main list before third-party list. With no items anywhere,
                    // the filter view is cleared and the no-result view is shown.
                    if (DataManageVM.Instance.SelectedDataTypeView is ScanEmptyView)
                    {
                        DataModel model = null;
                        if (DataManageVM.Instance.DataTypeItems.Count > 0)
                        {
                            model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.TypeDataCount > 0);
                            if (model != null)
                            {
                                DataManageVM.Instance.SwitchViewCommand.Execute(model);
                            }
                        }
                        if (model == null && DataManageVM.Instance.ThreePartDataTypeItems.Count > 0)
                        {
                            model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.TypeDataCount > 0);
                            if (model != null)
                            {
                                DataManageVM.Instance.SwitchViewCommand.Execute(model);
                            }
                        }
                        if (model == null)
                        {
                            DataManageVM.Instance.DataFileterView = null;
                            DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult();
                        }
                    }
                    else
                    {
                        // Otherwise the current selection is opened again so its view shows the
                        // final data.
                        DataModel selectModel = DataManageVM.Instance.SelectedModel;
                        if (selectModel != null)
                        {
                            DataManageVM.Instance.SwitchViewCommand.Execute(selectModel);
                        }
                    }

                    //Scan the equipment and send a GA event
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                    {
                        // Device scan time is rounded to whole minutes from m_dtDeviceStartScan (7
                        // min 40 s gives 8) and reported under the iOS 13 or the under-iOS 13
                        // actions, depending on m_bOverIOS13.
                        var ts1 = DateTime.Now - m_dtDeviceStartScan;
                        int iMinute = (int)Math.Round(ts1.TotalMinutes, 0);

                        if (m_bOverIOS13)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.iOS13BackupTime, iMinute.ToString());
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.AppiOS13BackupTime, GALabel.GetInstance().AppFunctionSelect + "_" + iMinute.ToString());
                        }
                        else
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.UnderiOS13BackupTime, iMinute.ToString());
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.AppUnderiOS13BackupTime, GALabel.GetInstance().AppFunctionSelect + "_" + iMinute.ToString());
                        }
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.iTunesBackupScanComplete, "");
                    }

                    //If the device space is insufficient, the pop-up prompting for insufficient space has no limitations.
                    if (Instance.m_iAnalysisError == (int)ServiceExceptionType.File_Failure_LessOfDiskMinSpace && Instance.m_bPCSpaceNotEnough)
                    {
                        // This dialog appears only when the analysis error equals the low-disk
                        // code and the PC-space flag is also set. Returning here skips the
                        // registration and device-limit checks.
                        OkMessageDialogCustom.ShowMessage(LanSer.GetString("RecoverDevice_Analysis_DiskNoSpace"), "", LanSer.GetString("btn_ok"),
                            System.Windows.MessageBoxImage.Exclamation, Application.Current.MainWindow);                        
                        return;      //stop
                    }

                    string orderUrl;
                    // When this check fails, the registration dialog is shown and the method
                    // returns, so the scan-finish events and the device-limit check below are not
                    // reached.
                    if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out orderUrl))
                    {
                        //Registration restrictions
                        GAHelper.Click_Buy_Label1 = "Upgrade";
                        // The same two labels are stored on GAHelper and also sent with the
                        // Show_Buy event.
                        GAHelper.Click_Buy_Label2 = "Upgrade_ScanEnd";
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy,
                            new Dictionary<string, string>
                            {
                                { "Label1", "Upgrade" },
                                { "Label2", "Upgrade_ScanEnd" }
                            });
                        RegisterLimitDialog registerDialog = new RegisterLimitDialog();
                        registerDialog.Owner = Application.Current.MainWindow;
                        registerDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        //Set the explanatory text of the registration window
                        switch (MainViewModel.Instance.DataRecoveryMode)
                        {
                            // LimitValue selects the dialog's explanation text; FromiCloud,
                            // Backup, History and any other mode fall to the iCloud text.
                            case DataRecoveryMode.FromiTunes:
                                registerDialog.LimitValue = "ScanDataFromiTunes";
                                break;
                            case DataRecoveryMode.FromDevice:
                                registerDialog.LimitValue = "ScanDataFromDevice";
                                break;
                            case DataRecoveryMode.IMBackupRestore:
                                registerDialog.LimitValue = "SocialAppResBack";
                                break;
                            default:
                                registerDialog.LimitValue = "ScanDataFromiCloud";
                                break;
                        }
                        // The dialog gets the item total computed above, which is also written to
                        // the log.
                        registerDialog.dataCount = countResult;
                        Logger.Info(string.Format("DataTotalNumber:{0}", countResult));

                        // Trial box GA
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.TrialBox, "Null");
                        }
                        else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                        }
                        else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.TrialBox, "Null");
                        }
                        else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                        {
                            var imType = IMBackRestoreVM.Instance.SelectedItem;
                            // Interpolating a null selection gives an empty label rather than an
                            // exception.
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppScan, GAction.TrialBox, $"{imType?.IMType}");
                        }

                        // The upgrade source tells the dialog whether it appeared after a stopped
                        // or a completed scan, based on IsStopping.
                        if (DataManageVM.Instance.IsStopping)
                        {
                            registerDialog.GetShowUpgradeSource = Enum.ShowUpgradeSource.Auto_ScanStopped;
                        }
                        else
                        {
                            registerDialog.GetShowUpgradeSource = Enum.ShowUpgradeSource.Auto_ScanCompleted;
                        }

                        // ShowDialog blocks until the dialog closes, and the method then returns.
                        registerDialog.ShowDialog();
                        return;      //Stop
                    }

                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                    {
                        // Scan-finish events are sent only after the feature check passed, and
                        // only for iCloud, device and iTunes modes.
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ScanFinish, "Null");
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ScanFinish, "Null");
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.ScanFinish, "Null");
                    }

                    //Device restrictions
                    if (!RegisterLimitHelper.isRegDeviceLimit(Instance.iTunesBackupUUID))
                    {
                        // When the device-limit check fails, iCloud mode offers buying or
                        // contacting support and returns. The other modes, apart from
                        // IMBackupRestore, fall through to the network or device-limit message
                        // below.
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                        {
                            var result = YesNoMessageDialogCustom.ShowMessage(
                            string.Format(LanSer.GetString("iCloud_AppleIdOverLimit"), AppConfig.Name),
                            "", LanSer.GetString("menu_buy"), LanSer.GetString("btn_contact_us"),
                            MessageBoxImage.Exclamation, Application.Current.MainWindow);

                            // Yes opens the purchase flow and No opens the feedback link; any
                            // other result does nothing.
                            if (result == TS.UI.Controls.MessageBoxResult.Yes)
                            {
                                UltData.ViewModels.Common.BuyProduct();
                            }
                            else if (result == TS.UI.Controls.MessageBoxResult.No)
                            {
                                //Contact us
                                new TSCommon.AgentSupportImpl().JumpLink(TSCommon.ProductLinkType.FeedBackProblemEx);
                            }
                            //No action when cancelled
                            return;
                        }

                        if (MainViewModel.Instance.DataRecoveryMode != DataRecoveryMode.IMBackupRestore) //No device restrictions
                        {
                            // A network error during the limit check shows a network message
                            // instead of the device-limit dialog and its OverlimitiDevice event.
                            if (RegisterLimitHelper.GetIsNetworkError())
                            {
                                OkMessageDialogCustom.ShowMessage(LanSer.GetString("iCloud_NetWorkError"), "", LanSer.GetString("btn_ok"),
                                    System.Windows.MessageBoxImage.Exclamation, Application.Current.MainWindow);
                            }
                            else
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.OverlimitiDevice, "");
                                ComRegisterHelper.ShowDeviceLimitDialog();
                            }
                        }
                    }
                    return;
                }
            });
        }
        #endregion
    }
}
