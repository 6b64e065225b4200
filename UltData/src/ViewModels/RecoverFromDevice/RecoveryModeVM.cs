/*
 * Drives the screens shown while a connected device is in recovery mode, DFU mode, disconnected,
 * locked or untrusted, and moves on to data selection, firmware verification or app backup and
 * restore once the device can be read. AutoShowView is the hub: on the UI thread it reads the
 * current device mode and, depending on MainViewModel.Instance.DataRecoveryMode, either switches
 * an inner page of the shared main view or replaces MainView with a standalone view. The commands
 * lead into it or away from it: ExitRecoveryMode leaves recovery on a background task and then
 * calls AutoShowView, while the back, help, refresh and repair commands navigate elsewhere.
 * RecovMode, RecovModeType, TextTitle and bFirstTimeNoConnect are kept on the singleton Instance,
 * where bound views and later calls read them. GA reports are sent alongside most transitions.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TS.Common.Helper;
using TSCommon;
using TS.Foundation;
using TS.Foundation.Data.Device;
using TS.MvvmLight.Command;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.Themes.Controls;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.IMBackRestore;
using UltData.Views;
using UltData.Views.Manager;
using UltData.Views.Manager.IMBackRestore;
using UltData.Views.RecoverFromiTunes;
using UltData.Views.SystemRepair;
using static UltData.Helper.GAHelper;
using static UltData.Helper.DiskSpaceHelper;
using System.IO;

namespace UltData.ViewModels.RecoverFromDevice
{
    /// <summary>
    /// Recovery Mode Or DFU Mode  ViewModel
    /// </summary>
    public class RecoveryModeVM : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance. AutoShowView and ExitRecoveryMode write most of their
        /// state through Instance rather than through the current object, so views bound to
        /// Instance are the ones that see those updates.
        /// </summary>
        private static RecoveryModeVM _instance;
        /// <summary>
        /// Lock object for Instance, so that two threads racing on the first access build only one
        /// view model.
        /// </summary>
        private static readonly object _lockObj = new object();
        /// <summary>
        /// RecoveryMode Instance
        /// </summary>
        public static RecoveryModeVM Instance
        {

            get
            {
                // The outer null test skips the lock once the instance exists, so later reads cost
                // only one field check.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        // The second test is needed because a thread that waited on the lock would
                        // otherwise overwrite the instance another thread had just created.
                        if (_instance == null)
                            _instance = new RecoveryModeVM();
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Starts true and is cleared the first time AutoShowView finds no device while bSendGA is
        /// set, so the NoDeviceConnect report goes out at most once for this object.
        /// </summary>
        public bool bFirstTimeNoConnect = true;
        /// <summary>
        /// Language service resolved from IoC. The constructor allows a null result and then skips
        /// the subscription, so titles are not rebuilt when the language changes.
        /// </summary>
        private ILanguageService _languageSer;
        /// <summary>
        /// Backing field for RecovModeType, the device condition (Recovery, DFU, Disconnect,
        /// Locked, NotTrust, Locked_NotTrust) that AutoShowView chooses for the embedded disconnect
        /// page.
        /// </summary>
        private DeviceConnectedState _recovModeType;
        /// <summary>
        /// The second of Recovery modeview show current ViewModel
        /// </summary>
        public RecoveryModeVM()
        {
            _languageSer = IoC.Get<ILanguageService>();
            if (_languageSer != null)
            {
                // Removing the handler before adding it leaves a single subscription for this
                // object, even if the constructor logic ran against an already attached handler,
                // so one language change rebuilds the title only once.
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }

        }

        /// <summary>
        /// Applies the same rules as LoadAndInit. DeviceName and TextTitle are rebuilt in the new
        /// language only while RecovMode is RecoveryExitPrepair or DFU; in any other mode the title
        /// stays as it was.
        /// </summary>
        public void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            if (RecovMode == DeviceModeState.RecoveryExitPrepair || RecovMode == DeviceModeState.DFU)
            {
                // The device model is fetched fresh each time and stored in DeviceName, then used
                // as the format argument of the localized title.
                DeviceName = DeviceManager.GetInstance().GetCurDeviceModel(2);
                if (RecovMode == DeviceModeState.RecoveryExitPrepair)
                {
                    TextTitle = string.Format(Components.LanSer.GetString("RecoverDevice_DFU_ExitRecovery_Remind"), DeviceName);
                }
                else if (RecovMode == DeviceModeState.DFU)
                {
                    TextTitle = string.Format(Components.LanSer.GetString("RecoverDevice_DFU_inDFUMode"), DeviceName);
                }
            }
        }
        /// <summary>
        /// Recovery Device Type
        /// </summary>
        public DeviceConnectedState RecovModeType
        {
            get { return _recovModeType; }
            set
            {
                _recovModeType = value;
                RaisePropertyChanged("RecovModeType");
            }
        }
        private string _deviceName;
        /// <summary>
        /// Device Name Of Recovery Mode Current Device 
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                RaisePropertyChanged("DeviceName");
            }
        }
        private string _textTitle;

        /// <summary>
        /// Content Of Tip  Title About Recovery Mode
        /// </summary>
        public string TextTitle
        {
            get { return _textTitle; }
            set
            {
                _textTitle = value;
                RaisePropertyChanged("TextTitle");
            }
        }
        private DeviceModeState _recovMode;
        /// <summary>
        /// Device Recovery Mode Status
        /// </summary>
        public DeviceModeState RecovMode
        {
            get { return _recovMode; }
            set
            {
                // Views watch this value to choose which message to show. ExitRecoveryMode moves
                // it to RecoveryIsExit and then RecoveryExitSuccess, and AutoShowView sets
                // RecoveryExitPrepair or DFU.
                _recovMode = value;
                RaisePropertyChanged("RecovMode");
            }
        }
        private bool _isShowBackBtn;
        /// <summary>
        /// when is IMType back ,Need Show BackButton
        /// </summary>
        public bool IsShowBackBtn
        {
            get { return _isShowBackBtn; }
            set
            {
                // AutoShowView sets this true only when DataRecoveryMode is IMBackupRestore and
                // false in every other flow.
                _isShowBackBtn = value;
                RaisePropertyChanged("IsShowBackBtn");
            }
        }

        private bool _isShowDrawer;
        /// <summary>
        /// When NoConnect Select SelectCondition ,Need the Device show DontConnect ProcessDrawer 
        /// </summary>
        public bool IsShowDrawer
        {
            get { return _isShowDrawer; }
            set
            {
                // Set true by ShowContHelp. Nothing in this view model sets it back to false.
                _isShowDrawer = value;
                RaisePropertyChanged("IsShowDrawer");
            }
        }

        #region ----------------------- Command--Loaded--------------------------
        private RelayCommand _loadedCommand;
        /// <summary>
        /// Load And Init Command
        /// </summary>
        public RelayCommand LoadedCommand
        {
            get
            {
                if (_loadedCommand == null)
                {
                    // Each command is created on first read and then reused, so every binding
                    // receives the same command object.
                    _loadedCommand = new RelayCommand(LoadAndInit);
                }
                return _loadedCommand;
            }
        }

        /// <summary>
        /// Runs when the bound view loads. It recomputes DeviceName and TextTitle for the
        /// recovery-exit and DFU states, because AutoShowView formats TextTitle only in its DFU
        /// branch and never for recovery.
        /// </summary>
        private void LoadAndInit(object para)
        {
            // Any other RecovMode leaves DeviceName and TextTitle untouched.
            if (RecovMode == DeviceModeState.RecoveryExitPrepair || RecovMode == DeviceModeState.DFU)
            {
                DeviceName = DeviceManager.GetInstance().GetCurDeviceModel(2);
                if (RecovMode == DeviceModeState.RecoveryExitPrepair)
                {
                    TextTitle = string.Format(Components.LanSer.GetString("RecoverDevice_DFU_ExitRecovery_Remind"), DeviceName);
                }
                else if (RecovMode == DeviceModeState.DFU)
                {
                    TextTitle = string.Format(Components.LanSer.GetString("RecoverDevice_DFU_inDFUMode"), DeviceName);
                }
            }
        }
        #endregion

        #region ----------------------- Command--ExitRecoveryMode--------------------------
        private RelayCommand _exitRecoveryModeCommand;
        /// <summary>
        /// ExitRecovery Mode Command
        /// </summary>
        public RelayCommand ExitRecoveryModeCommand
        {
            get
            {
                if (_exitRecoveryModeCommand == null)
                {
                    _exitRecoveryModeCommand = new RelayCommand(ExitRecoveryMode);
                }
                return _exitRecoveryModeCommand;
            }
        }

        /// <summary>
        /// If the feature check refuses, this shows the upgrade dialog and stops. Otherwise it
        /// shows the exit-in-progress view, asks DeviceManager to leave recovery on a background
        /// task, and lets AutoShowView choose the next screen from whatever mode the device ends up
        /// in.
        /// </summary>
        private void ExitRecoveryMode(object para)
        {
            // The click report is sent before the feature check, so both allowed and refused
            // clicks are counted.
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.Recovery, GAction.Click_ExitRecovery);
            string Message = "";
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out Message))
            {
                //-- ### GA ###
                GAHelper.Click_Buy_Label1 = "Upgrade";
                // These GAHelper labels are static, so they keep these values for later reports
                // until something else assigns them.
                GAHelper.Click_Buy_Label2 = "Upgrade_Exit_Recoery";
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string> { { "Label1", "Upgrade" }, { "Label2", "Upgrade_Exit_Recoery" } });

                var registerDialog = new RegisterLimitDialog
                {
                    LimitValue = "ExitRecovery"
                };
                // Setting Owner together with CenterOwner centers the modal dialog over the main
                // window and keeps it above it.
                registerDialog.Owner = Application.Current.MainWindow;
                registerDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // These two sources tell the dialog which action and which page raised the upgrade
                // prompt.
                registerDialog.GetShowUpgradeSource = ShowUpgradeSource.ClickExitRecovery;
                registerDialog.GetShowPageSource = ShowUpgradePageSource.Recovery;
                // The TrialBox report is sent only in the FromDevice flow.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                }//-- ### GA ###  --
                // ShowDialog blocks until the dialog closes. Nothing follows it in this branch, so
                // the device is not asked to leave recovery.
                registerDialog.ShowDialog();
            }
            else
            {
                // The in-progress screen is shown before the exit starts, so the user has feedback
                // while the blocking call runs. The screen replaces the shared shell, which the
                // Unknown branch of AutoShowView later restores.
                MainViewModel.Instance.MainView = new SpecialDeviceStateView
                {
                    DataContext = Instance
                };
                // RecoveryIsExit lets SpecialDeviceStateView show the exiting state until the
                // continuation or AutoShowView changes it.
                Instance.RecovMode = DeviceModeState.RecoveryIsExit;
                // The task is created cold and started only after the continuation is attached, so
                // the continuation can never miss its completion.
                var task = new Task(() =>
                {
                    // The exit call blocks this worker thread and not the UI thread. Its argument
                    // is passed through unchanged.
                    DeviceManager.GetInstance().ExitRecovery(10);
                });
                // With default options the continuation runs after ExitRecovery finishes, whether
                // or not it threw, and it runs on a thread-pool thread. AutoShowView moves itself
                // onto the UI thread, so it can be called from here.
                task.ContinueWith(p =>
                {
                    // If a device is still present it has come back in some mode, so AutoShowView
                    // chooses the matching screen at once. For example, a device in Normal mode
                    // that is trusted and unlocked goes to data selection.
                    if (DeviceManager.GetInstance().HasDevice())
                    {
                        AutoShowView();
                    }
                    else
                    {
                        // With no device present, the success state stays on screen for two
                        // seconds. AutoShowView then takes its Unknown branch, and in the
                        // FromDevice and Backup flows that branch sees RecoveryExitSuccess and
                        // puts the shared shell back.
                        Instance.RecovMode = DeviceModeState.RecoveryExitSuccess;
                        // The sleep runs on the worker thread, so the UI stays responsive during
                        // the pause.
                        Thread.Sleep(2000);
                        AutoShowView();
                    }
                });
                task.Start();
            }

        }
        #endregion

        #region -----------------------  Methord  --------------------------

        /// <summary>
        /// Reads the device mode and routes to the matching screen. When bSendGA is true it also
        /// sends the show and before-connect reports; with the default false the navigation is the
        /// same and those reports are skipped.
        /// </summary>
        public void AutoShowView(bool bSendGA = false)
        {
            // All the work is queued to the UI thread because it creates views and assigns
            // MainView. This lets background code such as the exit continuation call the method
            // directly.
            Execute.OnUIThread(() =>
            {
                // A DeviceMode other than Recovery, DFU, Unknown or Normal matches no branch and
                // leaves every view as it is.
                var deviceMode = DeviceManager.GetInstance().GetCurDeviceMode();
                string strDeviceStateGA = string.Empty;
                Logger.Info($"AutoShowView States: {deviceMode}");
                // Recovery branch. It records the state label in GALabel and enables CanSendGA, so
                // a later successful connection can report which state the device passed through.
                if (deviceMode == DeviceMode.Recovery) //Recovery Mode
                {
                    strDeviceStateGA = "DeviceInRecoveryMode";
                    //-- ### GA ###  --
                    GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize = strDeviceStateGA;
                    GALabel.GetInstance().CanSendGA = true;
                    if (bSendGA)//-- ### GA ###
                    {
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.Recovery, GAction.Show_Recovery);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BeforeConnectDevice, strDeviceStateGA);
                    }
                    //-- ### GA ###  --

                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        // The back button is shown only in the IMBackupRestore flow. The same rule
                        // is repeated in the DFU and Unknown branches.
                        Instance.IsShowBackBtn = true;
                    }
                    else
                    {
                        Instance.IsShowBackBtn = false;
                    }
                    // The Connecting report is sent only in the FromDevice and IMBackupRestore
                    // flows, and it is tagged with the current device state.
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "Recover");
                    }
                    // RecoveryExitPrepair makes the view offer the exit action. LoadAndInit and
                    // the language handler build the title for this state.
                    Instance.RecovMode = DeviceModeState.RecoveryExitPrepair;
                    // The FromDevice and Backup flows keep the shared shell, switch its inner page
                    // to the disconnect page, and pass the condition through RecovModeType. Any
                    // other flow gets a standalone SpecialDeviceStateView bound to Instance.
                    if (Equals(DataRecoveryMode.FromDevice, MainViewModel.Instance.DataRecoveryMode) ||
                         Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode))
                    {
                        MainViewModel.Instance.Switch(DevicePageToken.NewDisCounectView);
                        RecovModeType = DeviceConnectedState.Recovery;
                    }
                    else
                    {
                        MainViewModel.Instance.MainView = new SpecialDeviceStateView
                        {
                            DataContext = Instance
                        };
                    }
                }
                else if (deviceMode == DeviceMode.DFU) //DeviceState DFU Mode
                {
                    // The DFU branch follows the recovery branch, but it also formats TextTitle
                    // straight away using the current device model.
                    strDeviceStateGA = "DeviceInDFUMode";
                    //-- ### GA ###  --
                    GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize = strDeviceStateGA;
                    GALabel.GetInstance().CanSendGA = true;
                    //-- ### GA ###  --
                    TextTitle = string.Format(Components.LanSer.GetString("RecoverDevice_DFU_inDFUMode"), DeviceManager.GetInstance().GetCurDeviceModel(2));
                    // The DFU show and before-connect reports are sent only when the caller asked
                    // for reports.
                    if (bSendGA)//-- ### GA ###
                    {
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.DFU, GAction.Show_DFU);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BeforeConnectDevice, strDeviceStateGA);
                    }
                    //-- ### GA ###  --

                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        Instance.IsShowBackBtn = true;
                    }
                    else
                    {
                        Instance.IsShowBackBtn = false;
                    }
                    // DFU is set after the title so that a view reacting to the mode change
                    // already has the formatted text.
                    Instance.RecovMode = DeviceModeState.DFU;
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "DFU");
                    }
                    if (Equals(DataRecoveryMode.FromDevice, MainViewModel.Instance.DataRecoveryMode) ||
                          Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode))
                    {
                        MainViewModel.Instance.Switch(DevicePageToken.NewDisCounectView);
                        Instance.RecovModeType = DeviceConnectedState.DFU;
                    }
                    else
                    {
                        MainViewModel.Instance.MainView = new SpecialDeviceStateView
                        {
                            DataContext = Instance
                        };
                    }
                }
                else if (deviceMode == DeviceMode.Unknown) //DeviceDisconnect
                {
                    // Unknown means no device is visible. The GA labels are touched only when
                    // bSendGA is true; otherwise the branch only navigates.
                    if (bSendGA)//-- ### GA ###
                    {
                        GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize = "Null";
                        GALabel.GetInstance().CanSendGA = true;
                        // The NoDeviceConnect report goes out at most once for Instance, because
                        // the flag is cleared before the report is sent.
                        if (Instance.bFirstTimeNoConnect)
                        {
                            Instance.bFirstTimeNoConnect = false;
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.NoDeviceConnect, "");
                        }
                    }
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                    {
                        Instance.IsShowBackBtn = true;
                    }
                    else
                    {
                        Instance.IsShowBackBtn = false;
                    }
                    if (Equals(DataRecoveryMode.FromDevice, MainViewModel.Instance.DataRecoveryMode) ||
                          Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode))
                    {
                        // The inner page is switched first, so that if the shell is restored just
                        // below it already shows the disconnect page.
                        MainViewModel.Instance.Switch(DevicePageToken.NewDisCounectView);
                        Instance.RecovModeType = DeviceConnectedState.Disconnect;
                        if (Instance.RecovMode == DeviceModeState.RecoveryExitSuccess) //恢復恢復模式嘅時候將主視口切換返去
                        {
                            // CommonVar.MainView is the shared shell that ExitRecoveryMode
                            // replaced with SpecialDeviceStateView. Putting it back brings the
                            // disconnect page into view again.
                            MainViewModel.Instance.MainView = CommonVar.MainView;
                        }
                    }
                    else
                    {
                        // Flows other than FromDevice and Backup get the standalone DisConnectView
                        // bound to Instance.
                        MainViewModel.Instance.MainView = new DisConnectView
                        {
                            DataContext = Instance
                        };
                        Logger.Info("Old DisConnectView ---");
                    }
                }
                else if (deviceMode == DeviceMode.Normal)
                {
                    // Normal branch. The device is visible in normal mode, and its trust flag
                    // together with the restart-unlock check decides whether it can be read yet.
                    var device = DeviceManager.GetInstance().GetCurDeviceObj();
                    var bUnlocked = DeviceManager.GetInstance().IsDeviceRestartUnlock();
                    // If either condition fails, the device cannot be read. The three sub-cases
                    // choose RecovModeType and the reports; for example, a trusted but locked
                    // device gives Locked with the label "DeviceNeedUnlock".
                    if (!device.IsTrust || !bUnlocked)
                    {
                        // Both missing: the device needs trusting and unlocking. The Connecting
                        // report is sent only in the FromDevice and IMBackupRestore flows.
                        if (!device.IsTrust && !bUnlocked)//Device UnLock and UnTrust state prompt
                        {
                            strDeviceStateGA = "DeviceNeedTrustAndUnlock";
                            Instance.RecovModeType = DeviceConnectedState.Locked_NotTrust;
                            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.LockedUntrusted, GAction.Show_LockedUntrusted);
                            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "DeviceNeedTrustAndUnlock");
                            }
                        }
                        else if (!device.IsTrust && bUnlocked)
                        {
                            // Untrusted but unlocked. The Connecting report is again limited to
                            // the FromDevice and IMBackupRestore flows.
                            strDeviceStateGA = "DeviceNeedTrust";
                            Instance.RecovModeType = DeviceConnectedState.NotTrust;
                            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.Untrusted, GAction.Show_Untrusted);
                            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                            {
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "Untrusted");
                            }
                        }
                        else if (device.IsTrust && !bUnlocked)
                        {
                            // Trusted but locked. Unlike the other two sub-cases, its Connecting
                            // report is sent in every flow.
                            Instance.RecovModeType = DeviceConnectedState.Locked;
                            strDeviceStateGA = "DeviceNeedUnlock";
                            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.Locked, GAction.Show_Locked);
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.Connecting, "NotUnlocked");
                        }
                        //-- ### GA ###  --
                        GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize = "DeviceNeedTrustAndUnlock";
                        // CanSendGA is enabled so that a later successful connection sends the
                        // before-recognize report.
                        GALabel.GetInstance().CanSendGA = true;
                        // strDeviceStateGA holds the label chosen by the sub-case above, so this
                        // report names the exact missing condition.
                        if (bSendGA) //-- ### GA ###
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BeforeConnectDevice, strDeviceStateGA);
                        }
                        //-- ### GA ###  --
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                        {
                            // The back button is set on BelieveInVM here, because the standalone
                            // guide shown below is bound to that view model and not to this one.
                            BelieveInVM.Instance.IsShowBackBtn = true;
                        }
                        else
                        {
                            BelieveInVM.Instance.IsShowBackBtn = false;
                        }
                        // FromDevice and Backup only switch to the disconnect page, which reads
                        // RecovModeType set above. Other flows get BelieveInGuide bound to
                        // BelieveInVM.
                        if (Equals(DataRecoveryMode.FromDevice, MainViewModel.Instance.DataRecoveryMode) ||
                          Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode))
                        {
                            MainViewModel.Instance.Switch(DevicePageToken.NewDisCounectView);
                        }
                        else
                        {
                            MainViewModel.Instance.MainView = new BelieveInGuide
                            {
                                DataContext = BelieveInVM.Instance
                            };
                        }
                    }
                    else //Can be recognized device
                    {
                        // The device is trusted and unlocked, so it can be read. What happens next
                        // depends only on DataRecoveryMode.
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.ConnectionSucc, "Null");
                        }

                        // App backup and restore flow. The selected app entry decides whether to
                        // back up or to prepare a restore.
                        if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                        {
                            // Without a selected item, nothing here navigates and the current view
                            // stays.
                            if (IMBackRestoreVM.Instance.SelectedItem != null)//拿到选中的IM
                            {
                                // A DisConnectState of 1 goes straight into BackupIMData, and 2
                                // prepares the restore screen. Any other value leads to no action.
                                if (IMBackRestoreVM.Instance.SelectedItem.DisConnectState == 1 || (IMBackRestoreVM.Instance.SelectedItem.DisConnectState == 1) && Common.IsTrustSuccess)
                                {
                                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupConnectSuccess, "");
                                    BackupIMData(IMBackRestoreVM.Instance.SelectedItem);
                                }
                                else if (IMBackRestoreVM.Instance.SelectedItem.DisConnectState == 2 || (IMBackRestoreVM.Instance.SelectedItem.DisConnectState == 2) && Common.IsTrustSuccess)
                                {
                                    // The restore texts are filled from the device description and
                                    // the app name before the view is shown, so it opens with
                                    // complete text.
                                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupConnectSuccess, "");
                                    var Device = IMBackRestoreVM.Instance.SelectedItem;
                                    //設置文本信息
                                    IMBackRestoreVM.Instance.SelectedItem.ReadyRestoreDeviceInfo = String.Format(Components.LanSer.GetString("SocialApp_RestoreAppDataInfo"), Device.ConnectDeviceInfo, Device.IMName);
                                    IMBackRestoreVM.Instance.SelectedItem.ReadyRestoreDataTip = string.Format(Components.LanSer.GetString("SocialApp_RestoreRiskTip"), Device.IMName);
                                    IMBackRestoreVM.Instance.SelectedItem.ReadyRestoreRiskTip = string.Format(Components.LanSer.GetString("SocialApp_RestoreRiskClear"), Device.IMName);
                                    // The state is set before the view is created, so the view
                                    // opens in its ready-to-restore layout.
                                    IMBackRestoreVM.Instance.SelectedItem.State = BackUpOrRestoreState.ReadyToRestore;
                                    MainViewModel.Instance.MainView = new IMBackupRestoreView { DataContext = IMBackRestoreVM.Instance.SelectedItem };
                                }
                            }
                        }
                        else
                        {
                            // In SystemRepair, a readable device starts firmware verification. The
                            // early return skips the connect-success reports and the page
                            // switching below.
                            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.SystemRepair)
                            {
                                // The file path is the download folder joined with the firmware
                                // URL's file name, with ".ipsw" appended. For example, folder
                                // "C:\fw" and a URL ending in "File_1.ipsw" give
                                // "C:\fw\File_1.ipsw".
                                SystemRepairVM.Instance.BeginVerify(Path.Combine(SystemRepairVM.Instance.FirmwareDownloadPath, Path.GetFileNameWithoutExtension(SystemRepairVM.Instance.FirmwareVersion.Url)) + ".ipsw");
                                return;
                            }

                            // CanSendGA is true when an earlier branch of this method saw the
                            // device in a non-ready state. The report then carries that state
                            // label, for example "DeviceInRecoveryMode_EnterSelectDataType".
                            // Otherwise only a plain connect report is sent, once.
                            if (GALabel.GetInstance().CanSendGA)
                            {
                                if (GALabel.GetInstance().HasDevice)
                                {
                                    // ManyLabelSendOnceGA decides whether this label has already
                                    // been reported, and the report is sent only when it returns
                                    // true.
                                    if (GALabel.GetInstance().ManyLabelSendOnceGA(GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_EnterSelectDataType", GALabel.GetInstance().SendGANoSameUser(7)))
                                    {
                                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceConnectSuccess, GAction.BeforeEnterDeviceRecognize, GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_EnterSelectDataType");
                                    }
                                }
                                else
                                {
                                    // This is the same check for a session whose GALabel records
                                    // no device, with the label prefixed by "NoDeviceConnect_".
                                    if (GALabel.GetInstance().ManyLabelSendOnceGA("NoDeviceConnect_" + GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_EnterSelectDataType", GALabel.GetInstance().SendGANoSameUser(8)))
                                    {
                                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceConnectSuccess, GAction.BeforeEnterDeviceNoRecognize, "NoDeviceConnect_" + GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_EnterSelectDataType");
                                    }
                                }
                            }
                            else
                            {
                                // SendGAOnlyOnce limits this report, and it is sent only while
                                // DeviceManager still sees a device.
                                if (DeviceManager.GetInstance().HasDevice() && GALabel.GetInstance().SendGAOnlyOnce(1))
                                {
                                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceConnectSuccess, GAction.BeforeEnterDeviceConnect, "SelectDataType");
                                }
                            }

                            // Sent every time the method reaches this point, which is after every
                            // guard and report above.
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ConnectSucc, "Null");
                            if (Equals(DataRecoveryMode.FromDevice, MainViewModel.Instance.DataRecoveryMode) ||
                                 Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode))
                            {
                                // The shell is restored before the page switch, so the data
                                // selection page appears inside it even if a standalone view was
                                // showing.
                                MainViewModel.Instance.MainView = CommonVar.MainView;
                                MainViewModel.Instance.Switch(DevicePageToken.NewDataSelectView);
                            }
                            else
                            {
                                // Flows other than FromDevice and Backup show a standalone
                                // DataSelectView bound to DataSelectVM.Instance.
                                MainViewModel.Instance.MainView = new DataSelectView
                                {
                                    DataContext = DataSelectVM.Instance
                                };
                            }
                        }
                    }
                }
            });
        }

        #endregion ----------------------- Methord 1   --------------------------

        #region -----------------------  Click ConnectHelp_showView--- --------------------------
        private RelayCommand _showConnectHelpView;
        /// <summary>
        /// Cannot Help Command
        /// </summary>
        public RelayCommand ShowConnectHelpView
        {
            get
            {
                if (_showConnectHelpView == null)
                {
                    _showConnectHelpView = new RelayCommand(ShowConnectHelp);
                }
                return _showConnectHelpView;
            }
        }


        /// <summary>
        /// Show DontConnect Help
        /// </summary>
        /// <param name="para"></param>
        private void ShowConnectHelp(object para)
        {
            // The not-recognized help view is bound to BelieveInVM and not to this view model, so
            // its bindings read that object's state.
            MainViewModel.Instance.MainView = new DeviceConnectedNotRecognize
            {
                DataContext = BelieveInVM.Instance
            };
        }
        #endregion

        #region --------------- Command -- JumpTO 4uKey -----------------------
        private RelayCommand _naviTo4uKeyCommand;
        /// <summary>
        /// Open the 4ukey Command
        /// </summary>
        public RelayCommand NaviTo4uKeyCommand
        {
            get
            {
                if (_naviTo4uKeyCommand == null)
                {
                    _naviTo4uKeyCommand = new RelayCommand(NaviTo4uKey);
                }
                return _naviTo4uKeyCommand;
            }
        }

        /// <summary>
        /// The command parameter chooses the report category. "Locked" and "Untrusted" each send a
        /// click report; any other value, or a parameter that is not a string, only opens the link.
        /// </summary>
        private void NaviTo4uKey(object para)
        {
            // The as cast gives null for a parameter that is not a string, and null matches
            // neither comparison.
            var strDeviceState = para as string;
            // The external link is opened on every call, before any report is sent.
            new AgentSupportImpl().JumpLink(ProductLinkType.RecoveryMode, "4uKey");
            if (strDeviceState == "Locked")
            {
                //-- ### GA ###  --
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.Locked, GAction.Click_4ukey);
            }
            else if (strDeviceState == "Untrusted")
            {
                //-- ### GA ###  --
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.Untrusted, GAction.Click_4ukey);
            }

        }
        #endregion

        #region ---------------- Command -- ShowContHelp Process----------------------
        private RelayCommand _showContHelpView;
        /// <summary>
        /// Openr Recovery mode ConnectHelp Command
        /// </summary>
        public RelayCommand ShowContHelpView
        {
            get
            {
                if (_showContHelpView == null)
                {
                    _showContHelpView = new RelayCommand(ShowContHelp);
                }
                return _showContHelpView;
            }
        }


        /// <summary>
        /// Show RecoveryMode Connect Help
        /// </summary>
        /// <param name="para"></param>
        private void ShowContHelp(object para)
        {
            // Opens the connection-help drawer and reports the click. Nothing in this view model
            // closes the drawer.
            IsShowDrawer = true;
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.Unconnected, GAction.Click_Unrecognized);
        }
        #endregion

        /// <summary>
        /// Go DataRecovery SystemRepair In ExitRecovery
        /// </summary>
        public RelayCommand JumpLink_ExitRecovery_FixiOSSystem_Command
        {
            // This command and the DFU one below share the ToSysRepair handler. The two properties
            // only give each view its own binding.
            get
            {
                if (jumpLink_ExitRecovery_FixiOSSystem_Command == null)
                {
                    jumpLink_ExitRecovery_FixiOSSystem_Command = new RelayCommand(ToSysRepair);
                }
                return jumpLink_ExitRecovery_FixiOSSystem_Command;
            }
        }

        private RelayCommand jumpLink_ExitRecovery_FixiOSSystem_Command;

        /// <summary>
        /// Go DataRecovery SystemRepair In ExitDFU
        /// </summary>
        public RelayCommand JumpLink_ExitDFU_FixiOSSystem_Command
        {
            get
            {
                if (jumpLink_ExitDFU_FixiOSSystem_Command == null)
                {
                    jumpLink_ExitDFU_FixiOSSystem_Command = new RelayCommand(ToSysRepair);
                }
                return jumpLink_ExitDFU_FixiOSSystem_Command;
            }
        }

        private RelayCommand jumpLink_ExitDFU_FixiOSSystem_Command;

        /// <summary>
        /// Leaves the recovery or DFU screen for system repair and hides the usual title.
        /// </summary>
        private void ToSysRepair(object para)
        {

            // With a device present, the firmware verification view is shown directly.
            if (DeviceManager.GetInstance().HasDevice())
            {
                MainViewModel.Instance.MainView = new FirmwareVerifyView
                {
                    DataContext = SystemRepairVM.Instance
                };
            }
            else
            {
                // Without a device, DataRecoveryMode is set first, so a later AutoShowView call
                // takes its SystemRepair branch when a device becomes readable. The switch command
                // runs before the explicit Switch, and the explicit Switch sets the final inner
                // page.
                MainViewModel.Instance.DataRecoveryMode = DataRecoveryMode.SystemRepair;
                MainViewModel.Instance.SwitchCmd.Execute(DevicePageToken.SystemRepairView);
                MainViewModel.Instance.Switch(DevicePageToken.SystemTypeModeView);
            }

            // Both paths finish with the repair title key and a collapsed title area.
            MainViewModel.Instance.TitleString.Value = "iOSRepair";
            MainViewModel.Instance.IsTitleVisibilty = Visibility.Collapsed;
        }

        #region 返回首頁按鈕
        private RelayCommand _backToHomeCommand;

        /// <summary>
        /// BackToHomeCommand when Connect Device
        /// </summary>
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
        /// Reports the click, sends the pending before-recognize report if one is due, switches to
        /// the flow's home page, and then restores the shared shell.
        /// </summary>
        private void BackToHome(object para)
        {
            // A non-null parameter marks a Home click, and null marks a Back click.
            if (para != null)
            {
                //-- ### GA ###
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.Unconnected, GAction.Click_Home);
            }
            else
            {
                //-- ### GA ###
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.Unconnected, GAction.Click_Back);
            }
            // Uses the same GALabel state as the success path in AutoShowView, but sends labels
            // ending in "_ClickBackHome", so leaving without a connection is counted apart from a
            // successful connection.
            if (GALabel.GetInstance().CanSendGA)
            {
                if (GALabel.GetInstance().HasDevice)
                {
                    if (GALabel.GetInstance().ManyLabelSendOnceGA(GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_EnterSelectDataType", GALabel.GetInstance().SendGANoSameUser(11)))
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceConnectSuccess, GAction.BeforeEnterDeviceRecognize, GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_ClickBackHome");
                    }
                }
                else
                {
                    if (GALabel.GetInstance().ManyLabelSendOnceGA(GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_EnterSelectDataType", GALabel.GetInstance().SendGANoSameUser(12)))
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceConnectSuccess, GAction.BeforeEnterDeviceNoRecognize, "NoDeviceConnect_" + GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_ClickBackHome");
                    }
                }
            }

            // Only FromDevice and Backup choose a home page. In any other mode the inner page
            // token is left as it is.
            switch (MainViewModel.Instance.DataRecoveryMode)
            {
                case DataRecoveryMode.FromDevice:
                    MainViewModel.Instance.Switch(DevicePageToken.HomeView);
                    break;
                case DataRecoveryMode.Backup:
                    MainViewModel.Instance.Switch(DevicePageToken.BackupHomeView);
                    break;
            }

            // Always puts the shared shell back, replacing any standalone view a branch of
            // AutoShowView had set.
            MainViewModel.Instance.MainView = CommonVar.MainView;
        }
        #endregion

        /// <summary>
        /// 正在執行的時刻彈出
        /// </summary>
        public bool IsLoadingShow
        {
            get { return _isLoadingShow; }
            set
            {
                _isLoadingShow = value;
                RaisePropertyChanged("IsLoadingShow");
            }
        }

        private bool _isLoadingShow;


        private RelayCommand _refreshCommand;
        /// <summary>
        /// Refresh Command
        /// </summary>
        public RelayCommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new RelayCommand(RefreshCmd);
                }
                return _refreshCommand;
            }
        }
        /// <summary>
        /// Shows the loading indicator for two seconds. The indicator is cleared on a worker thread
        /// after the sleep, and this method returns at once. Nothing here reads the device again.
        /// </summary>
        private void RefreshCmd(object para)
        {
            IsLoadingShow = true;
            Task.Run(() =>
            {
                Thread.Sleep(2000);
                IsLoadingShow = false;
            });
            // The click report is sent right away and does not wait for the delay.
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GetAllCoreFuncSource(), null, 0, GACategory.Unconnected, GAction.Click_Refresh);
        }


        private RelayCommand _backRestoreBackupViewCommand;
        /// <summary>
        /// Back RestoreBackup View
        /// </summary>
        public RelayCommand BackRestoreBackupViewCommand
        {
            get
            {
                if (_backRestoreBackupViewCommand == null)
                {
                    _backRestoreBackupViewCommand = new RelayCommand(BackRestoreBackupView);
                }
                return _backRestoreBackupViewCommand;
            }
        }
        /// <summary>
        /// Rebinds the backup and restore view to the currently selected app entry. If nothing is
        /// selected, the view gets a null DataContext.
        /// </summary>
        private void BackRestoreBackupView(object para)
        {
            var imInfo = IMBackRestoreVM.Instance.SelectedItem;
            MainViewModel.Instance.MainView = new IMBackupRestoreView { DataContext = imInfo };
        }

        /// <summary>
        /// A new command object is created every time the property is read, and each binding keeps
        /// whichever one it received.
        /// </summary>
        public TS.MvvmLight.Command.RelayCommand BackupHistoryCmd => new TS.MvvmLight.Command.RelayCommand(BackupHistory);
          
        private void BackupHistory()
        {
            MainViewModel.Instance.Switch(DevicePageToken.BackupHistoryView);
        }

        /// <summary>
        /// 備份數據
        /// </summary>
        /// <param name="vm"></param>
        private void BackupIMData(IMTypeVM vm)
        {
            // Runs a chain of guards before starting an app backup. Each failed guard sends
            // reports, shows a warning and returns. A backup password must be removed first;
            // otherwise the backup command runs.
            var dev = DeviceManager.GetInstance().GetCurDeviceObj();
            // A missing device or a missing ProductVersion produces an empty string here.
            var strDeviceIosVersion = dev == null ? string.Empty : dev.Property.ProductVersion;
            // The "99.0.0" fallback lets an unknown version pass the version check. For example,
            // "9.3.5" is below 10.0 and is rejected, while an empty string becomes 99.0.0 and
            // continues.
            var devVersion = new Version(string.IsNullOrWhiteSpace(strDeviceIosVersion) ? "99.0.0" : strDeviceIosVersion);
            if (devVersion < new Version(10, 0))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "BackupUnder10");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_BackupUnder10");
                // The backup view is set before the modal warning, so the warning appears over
                // that view.
                MainViewModel.Instance.MainView = new IMBackupRestoreView { DataContext = vm };
                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_NotSupportIOS10Below"),
                    "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                return;
            }

            //判斷是否已經在設備中下載了IM
            if (!SocialAppHelper.CheckIsIOSAppInstall(DeviceManager.GetInstance().GetCurDeviceId()))
            {
                // The app is not installed on the device. The view and the warning are set on the
                // UI thread, and the warning message names the app.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "DeviceNoInstallApp");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_DeviceNoInstallApp");
                Execute.OnUIThread(() =>
                {
                    MainViewModel.Instance.MainView = new IMBackupRestoreView { DataContext = vm };
                    OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("SocialApp_NotInstallApp"), vm.IMName),
                   "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                });
                return;
            }

            //判斷電腦磁盤空間不足
            if (DiskHelper.GetSpecifyDirectoryFreeSpace(GetUltdataSavePath()) < 100 * 1024 * 1024)
            {
                // Free space at the save path must be at least 100 * 1024 * 1024 = 104,857,600
                // bytes (100 MiB), or the backup is refused.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "NoEnoughSpace");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_NoEnoughSpace");
                Execute.OnUIThread(() =>
                {
                    MainViewModel.Instance.MainView = new IMBackupRestoreView { DataContext = vm };
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("SocialApp_ComputerSpcaeNotEnougth"),
                        "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                });
                return;
            }

            //判斷手機剩餘空間不足
            var deviceInfo = DeviceManager.GetInstance().GetCurDeviceDiskInfo();
            // Device free space uses the same 104,857,600-byte limit, and null disk info skips
            // this check. Unlike the other guards, this one shows only the warning and leaves
            // MainView unchanged.
            if (deviceInfo != null && deviceInfo.TotalDataAvailable < 100 * 1024 * 1024)
            {
                Execute.OnUIThread(() =>
                {
                    OkMessageDialogCustom.ShowMessage($"{String.Format(Components.LanSer.GetString("SocialApp_DeviceSpcaeNotEnougth"), 100)}",
                      "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                });
                return;
            }

            // When the device has a backup password, the removal dialog must succeed before the
            // backup runs. If it fails or is cancelled, the vm state is left unchanged and the
            // method falls through to the final view assignment.
            if (DeviceManager.GetInstance().DeviceHaveBackupPassword())
            {
                //無密碼執行備份
                MainViewModel.Instance.MainView = new IMBackupRestoreView { DataContext = vm };
                //去掉密碼備份
                var isOperateSuccess = false;
                // The dialog is shown through the UI-thread helper, and isOperateSuccess is read
                // only after that call returns.
                Execute.OnUIThread(() =>
                {
                    var removePassword = new RemoveDeviceBackupPwd();
                    removePassword.Owner = Application.Current.MainWindow;
                    removePassword.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    removePassword.ShowDialog();
                    isOperateSuccess = removePassword.IsOperateSuccess;
                });
                if (isOperateSuccess)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "DeviceHasDecryptSuccess");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_DeviceHasDecryptSuccess");
                    // State and BackUpPercent are reset before BackupCommand runs, so the view
                    // shows a backup starting from zero.
                    vm.State = BackUpOrRestoreState.IsBackUp;
                    vm.BackUpPercent = 0;
                    vm.BackupCommand.Execute(null);
                }
            }
            else
            {
                // Without a backup password, the backup starts straight away with the same reset.
                vm.State = BackUpOrRestoreState.IsBackUp;
                vm.BackUpPercent = 0;
                vm.BackupCommand.Execute(null);
            }
            // The last step of both password paths, including a failed removal, binds the backup
            // view to vm.
            MainViewModel.Instance.MainView = new IMBackupRestoreView { DataContext = vm };
        }
    }
}
