/*
 * Drives the progress bar and the reopening of a saved scan record for the device recovery view
 * model. Two System.Timers timers share the single m_timer field: InitTimer pushes progress up to
 * an absolute ceiling and can then hand off to another view model, while InitTimerEx adds a fixed
 * total on top of wherever progress stands. Starting either timer first kills the current one
 * through KillTimer. ShowCache either rebuilds the data type lists and attachments from the
 * record's cache, waiting on parallel load tasks before running licence and device checks, or,
 * when the cache holds no types, treats the folder as a backup to analyse. The scan title is kept
 * either as a localization key that RefreshSacnTitle can reread or as literal text it leaves
 * alone.
 */
using AppService;
using AppService.VVM;
using TS.Foundation.Data.Backup;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.ViewModels.Manager.Attachments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using UltData.Dialogs;
using UltData.ViewModels.RecoverFromiCloud;
using ViewModelBase = AppService.VVM.ViewModelBase;
using AppService.Component;
using UltData.ViewModels.RecoverFromiTunes;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : ViewModelBase
    {
        public void InitTimer(int iInterval, double dMaxProgressValue, double dbInc, int iFinishEvent = 0)
        {
			// ShowCache sets IsReadCache when the cache has type items, so no timer starts then
			// and the cached load's own one-per-second loop is the only thing moving progress.
			if (IsReadCache)
			{
				return;
			}
            try
            {
                // Any running timer is stopped and dropped first, so m_timer only ever refers to
                // one live timer and an older one cannot keep firing unreferenced.
                KillTimer();
                m_timer = new System.Timers.Timer(iInterval);
                //委托调用  
                m_timer.Elapsed += new System.Timers.ElapsedEventHandler((x, y) => 
                {
                    // Elapsed runs on a thread-pool thread. Ticks go on while progress is below
                    // the ceiling and neither DataSelectVM nor iCloudDataSelectVM reports stopped.
                    // A stop flag ends the timer just as reaching the ceiling does, and the finish
                    // action below runs in both cases.
                    if (PercentInternal < dMaxProgressValue && !DataSelectVM.Instance.m_bStopped &&
                         UltData.ViewModels.RecoverFromiCloud.iCloudDataSelectVM.Instance.IsStopped == false)
                    {
                        double dValue = dbInc;
                        // Clamps the last step so progress lands exactly on the ceiling, for
                        // example at 4.995 with ceiling 5 and step 0.01 only 0.005 is added.
                        if(PercentInternal + dbInc > dMaxProgressValue)
                        {
                            dValue = dMaxProgressValue - PercentInternal;
                        }
                        ProgressIncrease(dValue); 
                    }
                    else
                    { 
                        // KillTimer is called from inside the handler itself. iFinishEvent picks
                        // the follow-up: 1 finishes the current analysis, 2 starts the iCloud
                        // download stage, 3 shows the data view, and 0 or any other value does
                        // nothing.
                        KillTimer();
                        if(iFinishEvent == 1)
                        {
                            DataSelectVM.Instance.ActualFinishOneAnalysis(DataSelectVM.Instance.ObjSender);
                        }
                        else if(iFinishEvent == 2)
                        {
                            iCloudDataSelectVM.Instance.BeginDownloadStage();
                        }
                        else if (iFinishEvent == 3)
                        {
                            DataSelectVM.Instance.BeginShowDataView();
                        }
                    } 
                });
                //是否重复执行
                m_timer.AutoReset = true;  
                //是否启用
                m_timer.Enabled = true;
                m_timer.Start();
            }
            catch (Exception ex)
            {
                // Only failures while creating or starting the timer are caught here; the Elapsed
                // handler runs later on another thread and is outside this try.
                Logger.Info(ex.Message);
            }
        }

        //中间增加一个timer
        private void InitTimerEx(int iInterval, double dMaxIncrease, double dInc)
        {
            KillTimer();
            // Resetting the accumulator makes dMaxIncrease a total for this call rather than for
            // the timer's lifetime.
            m_dbIncreasedValue = 0;
            m_timer = new System.Timers.Timer(iInterval);
            //委托调用  
            m_timer.Elapsed += new System.Timers.ElapsedEventHandler((x, y) =>
            { 
                if (m_dbIncreasedValue < dMaxIncrease)
                {
                    ProgressIncrease(dInc);
                    // Rounding to two decimals keeps repeated additions such as 0.1 from drifting
                    // just under the target and costing an extra tick. There is no clamp, so a
                    // step that does not divide the total overshoots it: a total of 5 with a step
                    // of 0.3 takes 17 ticks and adds 5.1.
                    m_dbIncreasedValue= Math.Round(m_dbIncreasedValue + dInc, 2);
                    if (m_dbIncreasedValue >= dMaxIncrease)
                    {
                        KillTimer();
                    }
                }
                else
                {
                    KillTimer();
                }
            });
            //是否重复执行
            m_timer.AutoReset = true;
            //是否启用
            m_timer.Enabled = true;
            m_timer.Start();
        }

        /// <summary>
        /// Stops and closes the timer, then clears the field, so a second call finds null and does
        /// nothing. Both timer handlers call this from their own Elapsed callbacks.
        /// </summary>
        public void KillTimer()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
                m_timer.Close();
                m_timer = null;
            }
        }

        public void BeginVirtualProgress()
        {
            // Ticks 0.01 every second toward an absolute ceiling of 5, so starting from 0 it takes
            // 500 seconds to reach it, and no finish event follows.
            InitTimer(1000, 5, 0.01);
        }
        public void CloseRecoverDialog()
        {
            if (_recoverDlg != null)
            {
                // The flag is cleared before DialogResult is set, because setting DialogResult on
                // a window shown with ShowDialog closes it. Clearing the field then makes a repeat
                // call do nothing.
                _recoverDlg.isUserClickCloseBtn = false;
                _recoverDlg.DialogResult = true;
                _recoverDlg = null;
            }
        }

        /// <summary>
        /// Adds dbOneTime every scanInterval ms until dbMax has been added in total. This is relative
        /// to the current progress, not an absolute target.
        /// </summary>
        public void IncreaseTimer(int scanInterval, double dbMax = 5.0, double dbOneTime = 0.1)
        {
            // With the defaults, IncreaseTimer(200) adds 0.1 every 200 ms for 50 ticks, about ten
            // seconds in all.
            InitTimerEx(scanInterval, dbMax, dbOneTime);
        }

        /// <summary>
        /// Raised with a null sender and null args once the cached type lists are in place and
        /// before any attachment or data loads start.
        /// </summary>
        public event EventHandler DataTypeItemsInitFinishEvent;
        /// <summary>
        /// Blocks the calling thread on Task.WaitAll and sends all UI work through
        /// Dispatcher.Invoke. The cache branch ends at the first of three gates that fails: feature
        /// licence, device limit for record.Uuid, then whether any type has data.
        /// </summary>
        public void ShowCache(HistoryRecord record)
        {
            DataSelectVM.Instance.iTunesBackupUUID = record.Uuid;
            MainViewModel.Instance.DataRecoveryMode = DataRecoveryMode.History;
            ScanResult = ScanResultType.Scanning;
            // Old data is cleared and an empty view shown on the UI thread before the record's
            // data is read.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ClearAllData(false);
                Instance.SelectedDataTypeView = new UltData.Views.Manager.ScanEmptyView();
            });
            List<Task> tasks = new List<Task>();

            // The message database inside the record folder is opened before any cache reads, and
            // the written-row counter is reset for this load.
            SqliteDBHelper.Instance.InitDb(System.IO.Path.Combine(record.FolderPath, "DataBases", "messges"));
            Common.InitMessageChecked();
            Common.WritingDBCount = 0;

            DataCacheHelper dataCache = new DataCacheHelper(record.FolderPath);

            List<DataModel> dataTypeItems = dataCache.GetDataTypeItems();
            List<DataModel> threePartDataTypeItems = dataCache.GetThreePartDataTypeItems();

            // A cache with at least one type in either list is loaded directly. When both lists
            // are empty the folder is handed to backup analysis in the else branch.
            if (dataTypeItems.Any() || threePartDataTypeItems.Any())
            {
                IsReadCache = true;

                // Buttons are disabled before the progress loop starts, because the loop ends as
                // soon as it sees ButtonsEnable true.
                this.ButtonsEnable = false;
                SetSacnTitleKey("Scanning");

                // Adds one progress unit per second for at most 100 seconds and stops early once
                // the load below re-enables the buttons.
                Task.Run(() =>
                {
                    for (int iIndex = 0; iIndex < 100; iIndex++)
                    {
                        Thread.Sleep(1000);
                        ProgressIncrease(1);

                        if (this.ButtonsEnable)
                        {
                            break;
                        }
                    }
                });

                // The cached count is parked in Count and TypeDataCount is zeroed while data
                // loads, then swapped back after WaitAll. A type cached with 42 items shows Count
                // 42 and TypeDataCount 0 during the load, and TypeDataCount 42 and Count 0
                // afterwards.
                dataTypeItems.ForEach(x =>
                {
                    TypeNameLangChanged(x);
                    x.SelectedType = DataSelectedType.UnSelect;
                    x.Count = x.TypeDataCount;
                    x.TypeDataCount = 0;
                });
                threePartDataTypeItems.ForEach(x =>
                {
                    TypeNameLangChanged(x);
                    x.SelectedType = DataSelectedType.UnSelect;
                    x.Count = x.TypeDataCount;
                    x.TypeDataCount = 0;
                });
                // Clear followed by AddRange refills the existing collections in place instead of
                // replacing them.
                DataTypeItems.Clear();
                DataTypeItems.AddRange(dataTypeItems);
                ThreePartDataTypeItems.Clear();
                ThreePartDataTypeItems.AddRange(threePartDataTypeItems);
                // Invalid file-name characters in the device name are replaced with underscores
                // before it is stored on DataRecoverVM.
                DataRecoverVM.Instance.strDeviceName = FilePathHelper.ReplaceInvalidChars(record.DeviceName, "_");

                this.Title = record.DeviceName;
                DataTypeItemsInitFinishEvent?.Invoke(null, null);
                // Ten attachment categories load in parallel. Each task writes its list straight
                // into an AttachmentsVM property from a worker thread and also returns it.
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.CallRecordingAttachementItems = dataCache.GetAttachs(DataCacheType.CallRecordingAttach); }));
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.NotesAttachItems = dataCache.GetAttachs(DataCacheType.NotesAttach); }));
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.ReminderAttachItems = dataCache.GetAttachs(DataCacheType.ReminderAttach); }));
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.CalendarAttachItems = dataCache.GetAttachs(DataCacheType.CalendarAttach); }));
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.CalculatorAttachementItems = dataCache.GetAttachs(DataCacheType.CalculatorAttach); }));
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.WhatsAppAttachItems = dataCache.GetAttachs(DataCacheType.WhatsAppAttach); }));
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.LineAttachItems = dataCache.GetAttachs(DataCacheType.LINEAttach); }));
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.KakaoTalkAttachItems = dataCache.GetAttachs(DataCacheType.KakaoTalkAttach); }));
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.WeChatAttachItems = dataCache.GetAttachs(DataCacheType.WeChatAttach); }));
                tasks.Add(Task<List<AttachmentsModelVM>>.Run(() => { return AttachmentsVM.Instance.ViberAttachItems = dataCache.GetAttachs(DataCacheType.ViberAttach); }));
                // Adds one task per app media item and one per cached type in each list, all
                // sharing the same DataCacheHelper.
                foreach (var item in AttachmentsVM.Instance.AppDataItems)
                {
                    tasks.Add(Run(item, dataCache));
                }
                foreach (var type in dataTypeItems)
                {
                    tasks.Add(Run(type.SwitchType, dataCache));
                }
                foreach (var type in threePartDataTypeItems)
                {
                    tasks.Add(Run(type.SwitchType, dataCache));
                }
                // Every load must finish before counts are swapped back and the cache is closed
                // below.
                Task.WaitAll(tasks.ToArray());
                // DataTypeItems and ThreePartDataTypeItems now hold the same objects as the local
                // lists, so this restores the counts parked before the load.
                foreach (var item in DataTypeItems)
                {
                    item.TypeDataCount = item.Count;
                    item.Count = 0;
                }
                foreach (var item in ThreePartDataTypeItems)
                {
                    item.TypeDataCount = item.Count;
                    item.Count = 0;
                }

                SetSacnTitle(record.DeviceName);
                // Re-enabling the buttons also ends the one-per-second progress loop at its next
                // check.
                this.ButtonsEnable = true;
                Common.IsNeedExecuteSearch = true;

                // The cache is closed only here, after all readers sharing it have finished.
                dataCache.Close();

                this.ScanResult = ScanResultType.Completed;

                // Reports the seconds elapsed since DataSelectVM.startTime as the second label.
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(UltData.Manager.CoreFunc.RecoverFromDevice, null, 0, GACategory.UserOperate, GAction.RecoverFormHistory, new Dictionary<string, string>()
                {
                     { "label1","非初次查看-"},
                     { "label2", (DateTime.Now-DataSelectVM.Instance.startTime).TotalSeconds.ToString()}

                },null);
                // The first type with data is taken from the main list, and the third-party list
                // is tried only if the main list has none. It decides which view opens later.
                DataModel dataModel = dataTypeItems.FirstOrDefault(x => x.TypeDataCount > 0);
                if (dataModel == null)
                {
                    dataModel = threePartDataTypeItems.FirstOrDefault(x => x.TypeDataCount > 0);
                }
                GC.Collect();

                string strTrialMsgID;
                // When the feature is not licensed, the upgrade dialog is shown modally on the UI
                // thread and the method returns before the device-limit check or any view switch.
                if (!ComRegisterHelper.CanUseFeatureAccountCenterV3( out strTrialMsgID))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {                          
                        GAHelper.Click_Buy_Label1 = "Upgrade";
                        GAHelper.Click_Buy_Label2 = "Upgrade_ScanEnd";
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy,  new Dictionary<string, string>() { { "Label1", "Upgrade" },
                                { "Label2", "Upgrade_ScanEnd"}}, null);
                        RegisterLimitDialog registerLimitDialog = new RegisterLimitDialog();
                        registerLimitDialog.Owner = Application.Current.MainWindow;
                        registerLimitDialog.LimitValue = "RecoverToDevice";
                        registerLimitDialog._isClcikRecover = true;

                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                        }
                        registerLimitDialog.GetShowUpgradeSource = ShowUpgradeSource.Auto_ScanCompleted;
                        registerLimitDialog.ShowDialog();
                    });
                    return;
                }

                // A failed device-limit check shows a network error message when
                // RegisterLimitHelper reports one, and the device-limit dialog otherwise. Either
                // way the method returns.
                if (!RegisterLimitHelper.isRegDeviceLimit(record.Uuid))
                {
                    if (RegisterLimitHelper.GetIsNetworkError())
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_NetWorkError"), "", Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning, Application.Current.MainWindow);
                        });
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.OverlimitiDevice, "");
                        Application.Current.Dispatcher.Invoke(() =>
                        {                               
                            ComRegisterHelper.ShowDeviceLimitDialog();
                        });
                    }
                    return;
                }
                // Opens the first non-empty type, then checks the licence again on the UI thread
                // and shows the limit dialog if it fails.
                if (dataModel != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        SwitchView(dataModel);
                        string strTrialMsgId;
                        if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out strTrialMsgId))
                        {
                            GAHelper.Click_Buy_Label1 = "Upgrade";
                            GAHelper.Click_Buy_Label2 = "Upgrade_ScanEnd";
                            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>() { { "Label1", "Upgrade" },
                                { "Label2", "Upgrade_ScanEnd"}} ,null);
                            Window rldDialog = new RegisterLimitDialog();
                            rldDialog.Owner = Application.Current.MainWindow;
                            rldDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            if (DataRecoveryMode.FromDevice == MainViewModel.Instance.DataRecoveryMode)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                            }
                            rldDialog.ShowDialog();
                        }
                    });
                    return;
                }


                // Reached only when no type in either list has data. The only remaining action is
                // the licence dialog.
                string strTrialMsgID2;
                if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out strTrialMsgID2))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        GAHelper.Click_Buy_Label1 = "Upgrade";
                        GAHelper.Click_Buy_Label2 = "Upgrade_ScanEnd";
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>() { { "Label1", "Upgrade" },
                                { "Label2", "Upgrade_ScanEnd"}}, null);
                        Window rldDialog = new RegisterLimitDialog();
                        rldDialog.Owner = Application.Current.MainWindow;
                        rldDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        if (DataRecoveryMode.FromDevice == MainViewModel.Instance.DataRecoveryMode)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                        }
                        rldDialog.ShowDialog();
                    });
                    return;
                }

            }
            else
            {
                // The cache is closed straight away on this path because nothing more is read from
                // it.
                dataCache.Close();

                DataSelectVM.Instance.FolderToAnalysis = record.FolderPath;

                BackupFileInfoWrapper item = null;

                try
                {
                    BackupInfoHelper helper = new BackupInfoHelper();
                    // A parse that succeeds yields a wrapper with Size 0 and every Options bit
                    // set. Owner is "UltData" for a customized backup and "iTunes" otherwise.
                    if (helper.Parse(record.FolderPath))
                    {
                        BackupFileInfo info = new BackupFileInfo();
                        string model = helper.GetProductType();
                       
                        {
                            model = DeviceManager.GetInstance().ProductTypeToModel(model);
                            // The model is the mapped model name followed by the product version
                            // in parentheses.
                            info.Model = string.Format("{0} ({1})", model, helper.GetProductVersion());
                        }
                        
                        info.Name = helper.GetName();
                        info.Date = TimeHelper.ToStr(helper.GetDate());
                        info.Path = record.FolderPath;
                        info.Owner = helper.IsCustomized() ? "UltData" : "iTunes";
                        info.Size = 0;
                        info.Options = uint.MaxValue;
                        info.IsEncrypted = helper.IsEncrypted();
                        info.Uuid = helper.GetUuid();

                        item = new BackupFileInfoWrapper(info);
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading the backup info falls back to the same path as a
                    // failed parse.
                    item = null;
                }

                MainViewModel.Instance.IsOcclusion = false;
                MainViewModel.Instance.IsLoading = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Without backup info the folder goes through a full load and scan. Otherwise
                    // the backup browser opens it as a backup entry.
                    if (item == null)
                    {
                        DataSelectVM.Instance.LoadedCommand.Execute(null);
                        DataSelectVM.Instance.ScanDataCommand.Execute(null);
                    }
                    else
                    {
                        BackupBrowserViewModel.Instance.ButtonView_Click(item);
                    }
                });
            }
        }

        /// <summary>
        /// Clearing the key stops RefreshSacnTitle from overwriting this literal title, such as a
        /// device name.
        /// </summary>
        public void SetSacnTitle(string title)
        {
            _sacnTitleKey = null;
            this.SacnTitle = title;
        }

        public void SetSacnTitleKey(string key)
        {
            _sacnTitleKey = key;
            this.SacnTitle = Components.LanSer.GetString(key);
        }

        /// <summary>
        /// Rereads the localized text only while a key is set, so a title set through SetSacnTitle
        /// stays as it is.
        /// </summary>
        private void RefreshSacnTitle()
        {
            if (!string.IsNullOrEmpty(_sacnTitleKey))
            {
                this.SacnTitle = Components.LanSer.GetString(_sacnTitleKey);
            }
        }

        /// <summary>
        /// Runs on a pool thread and refills FilterList from the cache for app photos, videos,
        /// documents and audio. Every other media type is left with an empty list.
        /// </summary>
        private Task Run(AppMediaFilesVM item, DataCacheHelper dataCache)
        {
            return Task.Run(() =>
            {
                item.FilterList.Clear();
                switch (item.AppmediaType)
                {
                    case FileMediaType.AppPhoto:
                        item.FilterList.AddRange(dataCache.GetAppDatas(DataCacheType.AppPhoto));
                        break;
                    case FileMediaType.AppVideo:
                        item.FilterList.AddRange(dataCache.GetAppDatas(DataCacheType.AppVideo));
                        break;
                    case FileMediaType.AppDocument:
                        item.FilterList.AddRange(dataCache.GetAppDatas(DataCacheType.AppDocument));
                        break;
                    case FileMediaType.AppAudio:
                        item.FilterList.AddRange(dataCache.GetAppDatas(DataCacheType.AppAudio));
                        break;
                    case FileMediaType.iCloud:
                        break;
                    case FileMediaType.Videos:
                        break;
                    case FileMediaType.Music:
                        break;
                    default:
                        break;
                }
                // Each entry's filtered items are appended to its Items, so Items starts out
                // holding the cached filtered set.
                item.FilterList.ForEach(x =>
                {
                    x.Items.AddRange(x.ItemsFilter);
                });
            });
        }
    }
}
