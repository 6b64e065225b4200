/*
 * Dialog for a device backup password. For operation types other than 2, it calls the device
 * manager on a background task to set or verify the password. For type 2, it waits for the device
 * manager's passcode-shown event and then closes. A static field tracks the current instance:
 * GetInstance replaces it, and closing clears it. ForceClose decides whether closing asks the user
 * to confirm. IsOperateSucces and IsAutoclose decide whether OnClosed sends the success analytics
 * report.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using UltData.Manager;
using AppService.Component;
using UltData.ViewModels;
using AppService.Core;
using UltData.Views;
using UltData.Themes.Controls;
using UltData.Enum;
using UltData.Dialogs.Tip;
using log4net;
using System.Windows.Media.Animation;
using TS.Foundation.Data.Backup;
using TS.Foundation.Data;
using TS.Foundation.Data.Device;

namespace UltData.Dialogs
{
    /// <summary>
    /// ShowInputPwdDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ShowInputPwdDialog : Window
    {
        private ILog logger = LogManager.GetLogger("ShowInputPwdDialog");

        /// <summary>
        /// Set true only when DealWithPassword succeeds and has already sent the success report, so
        /// that OnClosed does not send it again.
        /// </summary>
        bool IsAutoclose = false;
        /// <summary>
        /// The instance that CloseWin and ForceCloseWindow act on. Only one is tracked at a time.
        /// </summary>
        static ShowInputPwdDialog dialogWin = null;
        /// <summary>
        /// 0 sets the password, 1 verifies it, and 2 waits for the device event. Any other value
        /// still runs DealWithPassword, which makes no device call and so ends in the failure
        /// branch with -1.
        /// </summary>
        private int OperateType
        {
            get;
            set;
        }

        private string passcode
        {
            get;
            set;
        }
        public bool IsOperateSucces
        { get; set; }
        private bool ForceClose { get; set; }

        /// <summary>
        /// Assigned only on the type 2 path in BaseWindow_Loaded. For other types it stays null, so
        /// the unsubscribe steps do nothing.
        /// </summary>
        TS.Service.ManagerEncaps.DeviceManager msgMgr = null;

        public ShowInputPwdDialog(int operatetype, string password)
        {
            InitializeComponent();
            ForceClose = false;
            IsAutoclose = false;
            this.OperateType = operatetype;
            this.passcode = password;

            this.Owner = System.Windows.Application.Current.MainWindow;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // Removing the handler before adding it keeps WindowOnClosed from being attached
            // twice.
            this.Closed -= WindowOnClosed;
            this.Closed += WindowOnClosed;
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWin()
        {
            // Detaches the event first, so a late passcode event cannot try to close a window that
            // is already closing.
            if (msgMgr != null)
            {
                msgMgr.ActionBackupPasscodeShowed -= this.Action_BackupPasscodeShowed;
            }

            if (dialogWin != null)
            {
                // Closes the window held in the static field. This raises Closing, which shows a
                // confirmation unless ForceClose is set.
                dialogWin.Close();
            }
        }// end CloseWin(

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // The type 2 event path and ForceCloseWindow set success without IsAutoclose, so their
            // success report is sent here.
            if (IsOperateSucces && !IsAutoclose)
            {
                //GA数据收集
                if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputSucc, "Null");
                }
            }

            // base.OnClosed raises Closed, so WindowOnClosed runs here before the cleanup below.
            base.OnClosed(e);

            if (msgMgr != null)
            {
                msgMgr.ActionBackupPasscodeShowed -= this.Action_BackupPasscodeShowed;
            }
            dialogWin = null;
        }// end OnClosed(

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowOnClosed(object sender, EventArgs e)
        {
            if (msgMgr != null)
            {
                msgMgr.ActionBackupPasscodeShowed -= this.Action_BackupPasscodeShowed;
            }
            dialogWin = null;
        }// end WindowOnClosed(

        /// <summary>
        /// 实例化窗口
        /// </summary>
        /// <returns></returns>
        public static ShowInputPwdDialog GetInstance(int operatetype, string password = "")
        {
            // Both branches create a new dialog. A previous instance is only dropped from the
            // field, and this method does not close it.
            if (dialogWin == null)
            {
                dialogWin = new ShowInputPwdDialog(operatetype, password);
            }
            else
            {
                dialogWin = null;
                dialogWin = new ShowInputPwdDialog(operatetype, password);
            }
            return dialogWin;
        }// end GetInstance(

        public static int ForceCloseWindow()
        {
            // Marks the dialog as successful and forced before closing, so no confirmation is
            // shown and OnClosed sends the success report.
            Execute.OnUIThread(() =>
            {
                if (dialogWin != null)
                {
                    dialogWin.IsOperateSucces = true;
                    dialogWin.ForceClose = true;
                    dialogWin.CloseWin();
                }
            });

            // Returns 0 whether or not a dialog was open.
            return 0;

        }

        private void Btn_ShowAgain_Click(object sender, RoutedEventArgs e)
        {
            // Runs off the UI thread so the device call does not block the window.
            // DealWithPassword marshals its UI changes back to the UI thread.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                DealWithPassword();
            });
        }// end Btn_ShowAgain_Click(

        #region 窗体初始化函数
        /// <summary>
        /// Loaded
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            logger.Info("show input pwd dialog init: " + this.OperateType);
            // Type 2 has nothing to retry. It hides the retry controls and waits for the device
            // manager to report that the passcode was shown.
            if (this.OperateType == 2)
            {
                btn_ShowAgain.Visibility = System.Windows.Visibility.Hidden;
                txt_didnotsee.Visibility = System.Windows.Visibility.Hidden;

                if (msgMgr == null)
                {
                    // Fetched only once and kept for unsubscribing later.
                    msgMgr = Singleton<DeviceManager>.GetInstance().GetDeviceMgr();
                }

                if (msgMgr != null)
                {
                    msgMgr.ActionBackupPasscodeShowed -= this.Action_BackupPasscodeShowed;
                    msgMgr.ActionBackupPasscodeShowed += this.Action_BackupPasscodeShowed;
                }
            }
            else
            {
                // The other types start the password operation as soon as the window loads.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    DealWithPassword();
                });
            }
        }// end BaseWindow_Loaded(

        /// <summary>
        /// 设置备份的operatetype后获取密码显示窗口
        /// </summary>
        /// <param name="obj"></param>
        private void Action_BackupPasscodeShowed(object obj)
        {
            Execute.OnUIThread(() =>
            {
                // Marks success and forces the close, so there is no prompt and OnClosed reports
                // success.
                IsOperateSucces = true;
                ForceClose = true;
                this.CloseWin();
            });

        }// end Action_BackupPasscodeShowed(

        #endregion

        public void SetDetail(int iOperate, string strPwd)
        {
        }

        /// <summary>
        /// 处理密码
        /// </summary>
        /// <returns></returns>
        private int DealWithPassword()
        {
            Execute.OnUIThread(() =>
            {
                // Disabled for the length of the device call so a second click cannot start a
                // parallel operation.
                this.btn_ShowAgain.IsEnabled = false;
            });

            int iRet = -1;
            if (this.OperateType == 0)
            {
                // For setting, the passcode goes in the first argument. For verifying, it goes in
                // the second.
                iRet = Singleton<DeviceManager>.GetInstance().DeviceBackupPasswordOperate(passcode, "", BackupPasswordOperation.SetPassword);
            }
            else if (this.OperateType == 1)
            {
                iRet = Singleton<DeviceManager>.GetInstance().DeviceBackupPasswordOperate("", this.passcode, BackupPasswordOperation.VerifyPassword);
            }

            logger.Info("Deal result: " + iRet);
            Execute.OnUIThread(() =>
            {
                // 0 closes with success, -31 closes without success, and any other result keeps
                // the dialog open for a retry.
                if (iRet == 0)
                {
                    // Success is reported just below, so IsAutoclose stops OnClosed from reporting
                    // it a second time.
                    IsAutoclose = true;
                    IsOperateSucces = true;
                    ForceClose = true;

                    //GA数据收集
                    if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromDevice)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputSucc, "Null");
                    }

                    this.CloseWin();
                }
                else if (iRet == -31)
                {
                    // GA收集
                    if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromDevice)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputFailed, string.Format("error{0}", iRet));
                    }
                    // IsOperateSucces is left unchanged here, so OnClosed sends no success report
                    // for this result.
                    IsAutoclose = false;
                    ForceClose = true;
                    this.CloseWin();
                }
                else
                {
                    //GA数据收集
                    if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromDevice)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputFailed, string.Format("error{0}", iRet));
                    }

                    IsAutoclose = false;
                    // Turns the retry button back on so the user can try again after the failure.
                    this.btn_ShowAgain.IsEnabled = true;
                }
            });

            return iRet;
        }// end DealWithPassword(
        #region 事件
        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Forced closes skip the confirmation and go ahead.
            if (this.ForceClose == true)
                return;

            // Confirmation is asked only while the main view is DataManageView. In any other view
            // the close goes ahead.
            if (MainViewModel.Instance.MainView is DataManageView)
            {
                string strDescription = AppService.Component.Components.LanSer.GetString("RecoverDevice_Analysis_UserCancelTips");

                string strBtnYes = AppService.Component.Components.LanSer.GetString("btn_yes");
                string strBtnNo = AppService.Component.Components.LanSer.GetString("btn_no");

                TS.UI.Controls.MessageBoxResult mbResult = YesNoMessageDialogCustom.ShowMessage(strDescription, "", strBtnYes, strBtnNo, System.Windows.MessageBoxImage.Question, System.Windows.Application.Current.MainWindow);

                if (mbResult == TS.UI.Controls.MessageBoxResult.Yes)
                {
                    e.Cancel = false;
                }
                else
                {
                    // Answering No cancels the close and keeps the dialog open.
                    e.Cancel = true;
                }

            }
        }// end BaseWindow_Closing(

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // After a forced close has started, further clicks do nothing.
            if (this.ForceClose == true)
                return;

            if (MainViewModel.Instance.MainView is DataManageView)
            {
                string strDescription = AppService.Component.Components.LanSer.GetString("RecoverDevice_Analysis_UserCancelTips");

                string strBtnYes = AppService.Component.Components.LanSer.GetString("btn_yes");
                string strBtnNo = AppService.Component.Components.LanSer.GetString("btn_no");

                TS.UI.Controls.MessageBoxResult mbResult =  YesNoMessageDialogCustom.ShowMessage(strDescription, "", strBtnYes, strBtnNo, System.Windows.MessageBoxImage.Question, System.Windows.Application.Current.MainWindow);

                if (mbResult == TS.UI.Controls.MessageBoxResult.Yes)
                {
                    // Setting ForceClose before CloseWin stops the Closing handler from asking the
                    // same question again.
                    ForceClose = true;
                    this.CloseWin();
                }
                return;
            }
            // Outside DataManageView there is no prompt here, and the Closing handler lets the
            // close through as well.
            this.CloseWin();
        }// end CloseButton_Click(

        #endregion
    }
}
