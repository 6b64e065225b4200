/*
 * Code-behind for a dialog that removes the current device's backup password, either from the
 * typed password or, through the forget link, by a forced removal flow. Clicking btn_Decrypt
 * checks DataSelectVM.Instance.BackupSolution: the value 50 calls DeviceBackupPasswordOperate
 * directly, and any other value lets a modal ShowInputPwdDialog check the text. Success sets
 * IsOperateSuccess and ForceClose before closing, so BaseWindow_Closing does not ask for
 * confirmation. The forget link closes this window, asks for confirmation while watching for
 * device disconnects, may first go through CloseFindiPhone, and then shows ForceRemoveBackupPwd.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using log4net;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using TS.Foundation.Data.Backup;
using TS.Foundation.Data.Device;
using TS.Foundation.Data.iCloud;
using TS.MvvmLight.Command;
using TSCommon;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels;
using UltData.ViewModels.Manager.IMBackRestore;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views;
using UltData.Views.Manager.IMBackRestore;

namespace UltData.Dialogs
{
	public class RemoveDeviceBackupPwd : BaseWindow, IComponentConnector
	{
		/// <summary>
		/// Kept as a field so OnClosed can close the input dialog if one was created.
		/// </summary>
		private ShowInputPwdDialog showInputPwdDialog;

		private RelayCommand import_Jump4uKeyLink_Command;

		internal TextBox tb_password;

		internal TextBlock txt_error;

		internal TextBlock txt_forget;

		internal Button btn_Decrypt;

		private bool _contentLoaded;

		public bool IsOperateSuccess
		{
			get;
			private set;
		}

		/// <summary>
		/// Set only just before a successful close, and read by BaseWindow_Closing to skip its
		/// prompt.
		/// </summary>
		private bool ForceClose
		{
			get;
			set;
		}

        private ILog _logger = LogManager.GetLogger("RemoveDeviceBackupPwd");

		public RemoveDeviceBackupPwd()
		{
			this.InitializeComponent();
			base.DataContext = this;
			this.ForceClose = false;
			// A report is sent every time this dialog is constructed, before it is shown.
			SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.BackupPassword, GAction.Show_BackupPassword, new System.Collections.Generic.Dictionary<string, string>(), null);
		}

		protected override void OnClosed(System.EventArgs e)
		{
			// Closes any ShowInputPwdDialog this window created before the base close logic runs.
			if (this.showInputPwdDialog != null)
			{
				this.showInputPwdDialog.Close();
			}
			base.OnClosed(e);
		}

		private void ButtonCheck_Click(object sender, RoutedEventArgs e)
		{
			string text = this.tb_password.Text;
			// Empty input does nothing; tb_Password_TextChanged also keeps the button disabled
			// while the box is empty.
			if (text.Length < 1)
			{
				return;
			}
			this.ShowTipText(0, Components.LanSer.GetString("devicePassword_tips_Verifying"));
			// With BackupSolution 50, a result of 0 closes the window as a success. Any other
			// result shows the retry error and leaves the window open, and the method returns
			// without reaching the input dialog.
			if (DataSelectVM.Instance.BackupSolution == 50)
			{
				if (Singleton<DeviceManager>.GetInstance().DeviceBackupPasswordOperate(text, string.Empty, BackupPasswordOperation.RemovePassword) == 0)
				{
					this.IsOperateSuccess = true;
					this.ForceClose = true;
					base.Close();
				}
				else
				{
					this.ShowTipText(1, Components.LanSer.GetString("text1036_password_incorrect_retry"));
				}
				return;
			}
			// Both reports are sent only in IMBackupRestore mode. The second label is
			// AppFunctionSelect followed by "_UnclockScreenTip".
			if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
			{
				SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.BackupSituation, "UnclockScreenTip");
				SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppBackupSituation, GALabel.GetInstance().AppFunctionSelect + "_UnclockScreenTip");
			}
			// Each click replaces the stored dialog with a new instance that holds the typed text.
			this.showInputPwdDialog = ShowInputPwdDialog.GetInstance(0, text);
			if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
			{
				SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputPass, "Null");
			}
			// ShowDialog blocks until the input dialog closes, so IsOperateSucces is read only
			// after the user has finished there.
			this.showInputPwdDialog.ShowDialog();
			if (this.showInputPwdDialog.IsOperateSucces)
			{
				this.IsOperateSuccess = true;
				this.ForceClose = true;
				base.Close();
			}
			else
			{
				this.ShowTipText(1, Components.LanSer.GetString("text1036_password_incorrect_retry"));
			}
		}

		private void tb_Password_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Enables the button only for non-empty text. The -1 call then collapses any earlier
			// error.
			if (this.tb_password.Text.Length > 0 && !(this.tb_password.Text == ""))
			{
				this.btn_Decrypt.IsEnabled = true;
			}
			else
			{
				this.btn_Decrypt.IsEnabled = false;
			}
			this.ShowTipText(-1, "");
		}

		/// <summary>
		/// This window has only the error text: type 1 shows it with the given text, and every
		/// other type collapses it.
		/// </summary>
		private void ShowTipText(int type, string text)
		{
			if (type == 1)
			{
				this.txt_error.Visibility = Visibility.Visible;
				this.txt_error.Text = text;
				return;
			}
			if (type == 0)
			{
				this.txt_error.Visibility = Visibility.Collapsed;
				return;
			}
			this.txt_error.Visibility = Visibility.Collapsed;
		}

		public RelayCommand Import_Jump4uKeyLink_Command
		{
			get
			{
				// Created on the first get and reused afterwards.
				if (this.import_Jump4uKeyLink_Command == null)
				{
					this.import_Jump4uKeyLink_Command = new RelayCommand(new System.Action<object>(this.import4uKeyLink), null);
				}
				return this.import_Jump4uKeyLink_Command;
			}
		}

		/// <summary>
		/// The parameter is ignored. It sends a report and then opens the
		/// ProductLinkType.iTunes_Unlocker link.
		/// </summary>
		private void import4uKeyLink(object para)
		{
			SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.AnalyzingDevice, "ClickToiTunesBackup");
			new AgentSupportImpl().JumpLink(ProductLinkType.iTunes_Unlocker, "Unlocker");
		}

		private void BaseWindow_Closing(object sender, CancelEventArgs e)
		{
			// Closes made after a successful removal pass straight through.
			if (this.ForceClose)
			{
				return;
			}
			// Confirmation is asked only when the main view is a DataManageView and its scan
			// result is UserStop. Yes lets the window close, and any other answer cancels the
			// close. In every other case the close proceeds.
			if (MainViewModel.Instance.MainView is UltData.Views.DataManageView && UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.ScanResult == ScanResultType.UserStop)
			{
				string msgbody = Components.LanSer.GetString("RecoverDevice_Analysis_UserCancelTips");
				string yestext = Components.LanSer.GetString("btn_yes");
				string notext = Components.LanSer.GetString("btn_no");
				TS.UI.Controls.MessageBoxResult messageBoxResult = UltData.Themes.Controls.YesNoMessageDialogCustom.ShowMessage(msgbody, "", yestext, notext, MessageBoxImage.Question, Application.Current.MainWindow);
				if (messageBoxResult == TS.UI.Controls.MessageBoxResult.Yes)
				{
					e.Cancel = false;
					return;
				}
				e.Cancel = true;
			}
		}

		private void Txt_forget_MouseUp(object sender, MouseButtonEventArgs e)
		{
            try
            {
                string text;
                // The report label is the selected data types joined with ';', so types A and B
                // give "A;B". In IMBackupRestore mode it is the IMType of the selected item
                // instead, or null when nothing is selected.
                if (MainViewModel.Instance.DataRecoveryMode != DataRecoveryMode.IMBackupRestore)
                {
                    text = string.Join(";", DataSelectVM.Instance._selectTypes);
                }
                else
                {
                    IMTypeVM selectedItem = IMBackRestoreVM.Instance.SelectedItem;
                    text = ((selectedItem != null) ? selectedItem.IMType.ToString() : null);
                }
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.BackupPassword, GAction.Click_ForgetPassword, new System.Collections.Generic.Dictionary<string, string>
                {
                    {
                        "Label1",
                        text
                    }
                }, null);
                // This window closes first. The rest of the flow keeps running in this handler,
                // and the dialogs it opens are owned by the main window.
                base.Close();
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.BackupPassword, GAction.Show_BkpPwdConfirm, new System.Collections.Generic.Dictionary<string, string>(), null);
                // Removing the handler before adding it means it is attached only once, even if an
                // earlier run left it subscribed. It is removed again as soon as the confirmation
                // returns, so it only covers the time that prompt is open.
                Singleton<DeviceManager>.GetInstance().eventDeviceDisconnect -= this.OnDeviceDisconnectEvent;
                Singleton<DeviceManager>.GetInstance().eventDeviceDisconnect += this.OnDeviceDisconnectEvent;
                string messsage = Components.LanSer.GetString("text1036_sure_to_remove_password");
                TS.UI.Controls.MessageBoxResult messageBoxResult = UltData.Themes.Controls.YesNoMessageDialogCustom.ShowMessage(Components.LanSer.GetString("text1036_sure_to_remove_password_tips"), messsage, Components.LanSer.GetString("text1036_btn_start_remove"), Components.LanSer.GetString("text1030_cancel"), MessageBoxImage.Question, Application.Current.MainWindow);
                Singleton<DeviceManager>.GetInstance().eventDeviceDisconnect -= this.OnDeviceDisconnectEvent;
                if (messageBoxResult == TS.UI.Controls.MessageBoxResult.Yes)
                {
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.BackupPassword, GAction.Click_StartRemoval, new System.Collections.Generic.Dictionary<string, string>(), null);
                    // When iCloudOpenStatus reports FindiPhone as on, CloseFindiPhone must report
                    // IsSuccess. Otherwise the flow stops without the forced removal.
                    if (Singleton<DeviceManager>.GetInstance().iCloudOpenStatus(iCloudType.FindiPhone))
                    {
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.BackupPassword, GAction.Show_FMI_Tutorial, new System.Collections.Generic.Dictionary<string, string>(), null);
                        CloseFindiPhone closeFindiPhone = new CloseFindiPhone(Components.LanSer.GetString("text1036_follow_steps_to_close_fmi"), CloseFmiType.RemoveBackupPassword)
                        {
                            Owner = Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        closeFindiPhone.ShowDialog();
                        if (!closeFindiPhone.IsSuccess)
                        {
                            return;
                        }
                    }
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.BackupPassword, GAction.Show_StartRem_BkpPwd, new System.Collections.Generic.Dictionary<string, string>(), null);
                    Window forceDialog = new ForceRemoveBackupPwd
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    // The forced removal dialog runs modally, owned by and centered on the main
                    // window.
                    forceDialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any exception in this flow is logged and not rethrown, so the click never
                // propagates an error.
                this._logger.Error("Txt_forget_MouseUp ex: " + ex.ToString());
            }
		}

        private void OnDeviceDisconnectEvent(IDeviceContext obj)
        {
            // Dispatcher.Invoke runs the body synchronously on the application's UI thread, where
            // the dialogs live.
            Application.Current.Dispatcher.Invoke(delegate
            {
                try
                {
                    // The handler unsubscribes itself, so one disconnect shows the reconnect
                    // message only once. It then closes the open yes/no confirmation before
                    // showing that message.
                    Singleton<DeviceManager>.GetInstance().eventDeviceDisconnect -= this.OnDeviceDisconnectEvent;
                    UltData.Themes.Controls.YesNoMessageDialogCustom.CloseDialog();
                    string text = Components.LanSer.GetString("text1036_btn_reconnect");
                    string okText = Components.LanSer.GetString("btn_ok");
                    UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage("", text, okText, MessageBoxImage.Asterisk, Application.Current.MainWindow);
                }
                catch (Exception ex)
                {
                    this._logger.Error("OnDeviceDisconnectEvent ex: " + ex.ToString());
                }
            });
        }

		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			Uri resourceLocator = new Uri("/UltData;component/dialogs/removedevicebackuppwd.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
		{
			return System.Delegate.CreateDelegate(delegateType, this, handler);
		}

		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			// Connection ids follow the element order in the XAML; ids 1, 3 and 4 also attach the
			// text-changed, mouse-up and click handlers.
			switch (connectionId)
			{
			case 1:
				this.tb_password = (TextBox)target;
				this.tb_password.TextChanged += new TextChangedEventHandler(this.tb_Password_TextChanged);
				break;
			case 2:
				this.txt_error = (TextBlock)target;
				break;
			case 3:
				this.txt_forget = (TextBlock)target;
				this.txt_forget.MouseUp += new MouseButtonEventHandler(this.Txt_forget_MouseUp);
				break;
			case 4:
				this.btn_Decrypt = (Button)target;
				this.btn_Decrypt.Click += new RoutedEventHandler(this.ButtonCheck_Click);
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}
	}
}
