/*
 * A lazily created singleton view model whose commands move the main window between pages. They go
 * back to home, to the disconnected-device page, back to the firmware-download or backup-restore
 * page, or into the system repair flow; two others open an external link and a repair window. Each
 * command is built on the first read of its property and the same instance is returned afterwards.
 * Navigation works by replacing MainViewModel.Instance.MainView, usually with a new view whose
 * DataContext is another singleton view model. Some handlers first send GA reports, choosing the
 * action from device presence or the current DataRecoveryMode.
 */
using AppService.Component;
using AppService.VVM;
using System;
using UltData.Model;
using System.Windows;
using UltData.Manager;
using UltData.Enum;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Helper;
using UltData.Views.SystemRepair;
using TSCommon;

namespace UltData.ViewModels
{
    /// <summary>
    /// 修复iOS,NotBelieveInVM
    /// </summary>
    public class BelieveInVM:ViewModelBase
    {
        /// <summary>
        /// Lock object used only while the singleton is first created.
        /// </summary>
        private static readonly object _lockObj = new object();

        #region Singleton

        private static BelieveInVM _instance = null;

        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the instance exists,
        /// and the inner test stops two threads that both passed the outer test from each creating
        /// an instance.
        /// </summary>
        public static BelieveInVM Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_lockObj)
                    {
                        if (null == _instance)
                        {
                            _instance = new BelieveInVM();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion

        #region Properties

        private bool _isShowBackBtn;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsShowBackBtn
        {
            get { return _isShowBackBtn; }
            set
            {
                _isShowBackBtn = value;
                RaisePropertyChanged("IsShowBackBtn");
            }
        }

        #endregion

        #region Command


        #region 全局返回首页
        private TS.MvvmLight.Command.RelayCommand _backToHomeCommand;

        /// <summary>
        /// 返回按钮事件(返回首页)
        /// </summary>
        public TS.MvvmLight.Command.RelayCommand BackToHomeCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings that read the
                // property repeatedly share one instance.
                if (null == _backToHomeCommand)
                {
                    _backToHomeCommand = new TS.MvvmLight.Command.RelayCommand(param =>BackToHome(param), null);
                }
                return _backToHomeCommand;
            }
        }

        private void BackToHome(object para)
        {
            // A report is considered only when CanSendGA is true, and each send also needs
            // ManyLabelSendOnceGA to return true for the built label. For example, if
            // ActionBeforeEnterDeviceNoRecognize is "X", the label is "X_ClickBackHome" with a
            // device and "NoDeviceConnect_X_ClickBackHome" without one.
            if (GALabel.GetInstance().CanSendGA)
            {
                if (GALabel.GetInstance().HasDevice)
                {//有设备
                    if (GALabel.GetInstance().ManyLabelSendOnceGA(GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_ClickBackHome", GALabel.GetInstance().SendGANoSameUser(9)))
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceConnectSuccess, GAction.BeforeEnterDeviceRecognize, GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_ClickBackHome");

                }
                else
                {//无设备
                    if (GALabel.GetInstance().ManyLabelSendOnceGA("NoDeviceConnect_" + GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_ClickBackHome", GALabel.GetInstance().SendGANoSameUser(10)))
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceConnectSuccess, GAction.BeforeEnterDeviceNoRecognize, "NoDeviceConnect_" + GALabel.GetInstance().ActionBeforeEnterDeviceNoRecognize + "_ClickBackHome");
                }

            }



            // Navigation happens whether or not a report was sent; the home page is the view
            // object held in CommonVar.MainView, reused rather than created anew.
            MainViewModel.Instance.MainView = CommonVar.MainView;
        }

        #endregion

        #region 全局进入设备未识别页面
        private TS.MvvmLight.Command.RelayCommand _backDeviceNotRecogCommand;

        /// <summary>
        /// 返回进入设备未识别页面
        /// </summary>
        public TS.MvvmLight.Command.RelayCommand BackDeviceNotRecogCommand
        {
            get
            {
                if (null == _backDeviceNotRecogCommand)
                {
                    _backDeviceNotRecogCommand = new TS.MvvmLight.Command.RelayCommand(param=>BackDeviceNotRecog(param), null);
                }
                return _backDeviceNotRecogCommand;
            }
        }

        private void BackDeviceNotRecog(object para)
        {
            // The disconnected page shows its back button only in IMBackupRestore mode; every
            // other mode sets it hidden before the view is shown.
            RecoveryModeVM.Instance.IsShowBackBtn = MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore;
            MainViewModel.Instance.MainView = new UltData.Views.RecoverFromiTunes.DisConnectView { DataContext = RecoveryModeVM.Instance };
        }

        #endregion

        #region 从download守护进程无点击返回备份还原页
        private TS.MvvmLight.Command.RelayCommand _backRestoreBackupViewCommand;

        /// <summary>
        /// 从download守护进程返回备份还原页
        /// </summary>
        public TS.MvvmLight.Command.RelayCommand BackRestoreBackupViewCommand
        {
            get
            {
                if (null == _backRestoreBackupViewCommand)
                {
                    _backRestoreBackupViewCommand = new TS.MvvmLight.Command.RelayCommand(param =>BackRestoreBackupView(param), null);
                }
                return _backRestoreBackupViewCommand;
            }
        }

        private void BackRestoreBackupView(object para)
        {
            //备份还原页
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.SystemRepair)
            {
                // In SystemRepair mode the repair view model is put into a finished-download state
                // (buttons enabled, not downloading, status Completed) before its download view is
                // shown.
                SystemRepairVM.Instance.IsBackAndHomeEnable = true;
                SystemRepairVM.Instance.IsDownLoadFirmware = false;
                SystemRepairVM.Instance.DownloadState = DownloadStatus.Completed;
                MainViewModel.Instance.MainView = new FirmwareDownLoadView { DataContext = SystemRepairVM.Instance };

            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
     

                // In IMBackupRestore mode the restore view is bound to the currently selected
                // item, not to the list view model. In any other mode this handler leaves MainView
                // unchanged.
                var item = UltData.ViewModels.Manager.IMBackRestore.IMBackRestoreVM.Instance.SelectedItem;
                MainViewModel.Instance.MainView = new UltData.Views.Manager.IMBackRestore.IMBackupRestoreView { DataContext = item };

            }
        }

        #endregion

        #region 修复iOS，Normal模式跳转


        private TS.MvvmLight.Command.RelayCommand jump_FixiOSView_Command;



        /// <summary>
        /// 修复iOS
        /// </summary>
        public TS.MvvmLight.Command.RelayCommand Jump_FixiOSView_Command
        {
            get
            {
                if (null == jump_FixiOSView_Command)
                {
                    jump_FixiOSView_Command = new TS.MvvmLight.Command.RelayCommand(param => NaviToSystemRepair(param),null);
                }
                return jump_FixiOSView_Command;
            }
        }



        private  void NaviToSystemRepair(object sender)
        {
            
            // The first repair page depends on whether a device is connected: FirmwareVerifyView
            // when one is, SystemRepairMain otherwise. Both pages share SystemRepairVM.Instance,
            // so state set on it carries across either path.
            if (UltData.Manager.DeviceManager.GetInstance().HasDevice())//有设备
            {


                MainViewModel.Instance.MainView = new FirmwareVerifyView()
                {
                    DataContext = SystemRepairVM.Instance,
                };
            }
            else//无设备
            {
               
                MainViewModel.Instance.MainView = new SystemRepairMain() { DataContext = SystemRepairVM.Instance };
            }
            // The title text and hidden title bar are applied after either branch, so both pages
            // get the same title state.
            MainViewModel.Instance.TitleString.Value = "iOSRepair";
            //保持隐藏
            MainViewModel.Instance.IsTitleVisibilty = Visibility.Collapsed;
        }
        #endregion



        #region 跳转解锁锁屏工具功能
        /// <summary>
        /// 4uKey 链接
        /// </summary>
        private TS.MvvmLight.Command.RelayCommand jumpLink_ScreenUnlockerTool_Command;
     
        public TS.MvvmLight.Command.RelayCommand JumpLink_ScreenUnlockerTool_Command
        {
            get
            {
                if (null == jumpLink_ScreenUnlockerTool_Command)
                {
                    jumpLink_ScreenUnlockerTool_Command = new TS.MvvmLight.Command.RelayCommand(param => JumpLink4uKey(param),null);
                }
                return jumpLink_ScreenUnlockerTool_Command;
            }
        }

        private void JumpLink4uKey(object para)
        {
            // A new AgentSupportImpl is created on each call and given the link type and label to
            // open.
            new TSCommon.AgentSupportImpl().JumpLink(ProductLinkType.ScreenUnlockerTool, "4uKey");//跳转到屏幕解锁工具网站
        }



        #endregion



        #region iTunes修复按钮
        private TS.MvvmLight.Command.RelayCommand _iTunesFixCommand;

        public TS.MvvmLight.Command.RelayCommand iTunesFixCommand
        {
            get
            {
                if (null == _iTunesFixCommand)
                {
                    _iTunesFixCommand = new TS.MvvmLight.Command.RelayCommand(param =>ShowiTunesFix(param), null);
                }
                return _iTunesFixCommand;
            }
        }

        private void ShowiTunesFix(object para)
        {
            // The GA report is wrapped so that any exception it throws is swallowed and the repair
            // window below still opens. Modes other than FromDevice and IMBackupRestore send no
            // report.
            try
            {
                // 发送GA
                switch (MainViewModel.Instance.DataRecoveryMode)
                {
                    case DataRecoveryMode.FromDevice:
                        //udk Devices 点击立即修复（未识别）
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesFix, GAction.Devices, "");
                        break;
                    case DataRecoveryMode.IMBackupRestore:
                        // udk Backup_RestoreSocialApp 点击 “点击立即修复（未识别页面）”
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.iTunesFix, GAction.Backup_RestoreSocialApp, "");
                        break;
                }
            }
            catch (Exception )
            {
                
            }

            // Opens the repair window owned by the main window, passing the current UI culture and
            // the application name from configuration.
            iTunesRepairCommon.Helpers.iTunesFixHelper.ShowiTunesFixWindow(Application.Current.MainWindow, Components.LanSer.CurrentInfo.Culture, Components.AppConfig.Name, false);
        }
        #endregion

        #endregion

    }
}
