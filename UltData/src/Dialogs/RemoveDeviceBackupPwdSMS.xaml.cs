/*
 * Code-behind for a password dialog that removes the current device's backup password once the
 * user types it. Typing in tb_password enables btn_Decrypt and clears any tip. A click shows a
 * waiting tip, then picks a path by the device's ProductVersion: below 13.0 it calls
 * DeviceBackupPasswordOperate directly, and otherwise it passes the text to a modal
 * ShowInputPwdDialog. On success it sets IsOperateSuccess and closes the window; on failure the
 * password-wrong error replaces the waiting tip.
 */
using log4net;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using AppService.Component;
using AppService.Core;
using TS.Foundation.Data.Device;
using TS.MvvmLight.Command;
using TSCommon;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels;
using UltData.ViewModels.RecoverFromDevice;

namespace UltData.Dialogs
{
	public class RemoveDeviceBackupPwdSMS : BaseWindow, IComponentConnector
	{
        private ILog logger = LogManager.GetLogger("RemoveDeviceBackupPwdSMS");
		/// <summary>
		/// Backing field for Import_Jump4uKeyLink_Command, created on the first get and reused
		/// afterwards.
		/// </summary>
		private RelayCommand import_Jump4uKeyLink_Command;

		internal TextBox tb_password;

		internal Button btn_Decrypt;

		internal Image gif_wait;

		internal System.Windows.Media.RotateTransform trans;

		internal TextBlock txt_wait;

		internal TextBlock txt_error;

		/// <summary>
		/// Set by InitializeComponent so the XAML is loaded only once; Connect also sets it for any
		/// connection id it does not know.
		/// </summary>
		private bool _contentLoaded;

		/// <summary>
		/// The caller reads this after the window closes. It is only ever set to true, so it stays
		/// false when the window is closed without a successful removal.
		/// </summary>
		public bool IsOperateSuccess
		{
			get;
			private set;
		}

		public RemoveDeviceBackupPwdSMS()
		{
			this.InitializeComponent();
			// Makes XAML bindings such as Import_Jump4uKeyLink_Command resolve against this
			// window.
			base.DataContext = this;
		}

        private void ButtonCheck_Click(object sender, RoutedEventArgs e)
        {
            string text = this.tb_password.Text;
            // Only the length of the typed password is logged, never the text.
            this.logger.Info("click button, length: " + text.Length);
            // Empty input does nothing; tb_Password_TextChanged also keeps the button disabled
            // while the box is empty.
            if (text.Length < 1)
            {
                return;
            }
            this.ShowTipText(0, Components.LanSer.GetString("devicePassword_tips_Verifying"));
            string productVersion = Singleton<DeviceManager>.GetInstance().GetCurDeviceObj().Property.ProductVersion;
            this.logger.Info("device ver: " + productVersion);
            // The Version constructor needs at least a major.minor string. For example, "12.4.1"
            // compares below 13.0 and takes the direct path, while "13.0" or "14.2" goes to
            // ShowInputPwdDialog.
            if (new Version(productVersion) < new Version(13, 0))
            {
                // The new password is empty and the operation is RemovePassword. A result of 0
                // counts as success; any other value is shown as a wrong password.
                int num = Singleton<DeviceManager>.GetInstance().DeviceBackupPasswordOperate(text, string.Empty, BackupPasswordOperation.RemovePassword);
                this.logger.Info("operate result: " + num);
                if (num == 0)
                {
                    this.IsOperateSuccess = true;
                    base.Close();
                    return;
                }
                this.ShowTipText(1, Components.LanSer.GetString("devicePassword_tips_PasswordWrong"));
                return;
            }
            else
            {
                this.logger.Info("show input pwd dialog");
                // The input dialog checks the password itself and reports the outcome through
                // IsOperateSucces.
                ShowInputPwdDialog instance = ShowInputPwdDialog.GetInstance(0, text);
                // This report is sent only in the FromDevice recovery mode.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputPass, "Null");
                }
                // ShowDialog blocks until the input dialog closes, so IsOperateSucces is read only
                // after the user has finished there.
                instance.ShowDialog();
                this.logger.Info("input pwd result: " + instance.IsOperateSucces);
                if (instance.IsOperateSucces)
                {
                    this.IsOperateSuccess = true;
                    base.Close();
                    return;
                }
                this.ShowTipText(1, Components.LanSer.GetString("devicePassword_tips_PasswordWrong"));
                return;
            }
        }

		/// <summary>
		/// Enables the button only for non-empty text. Calling ShowTipText with -1 hides every tip,
		/// so a stale error or waiting message disappears as soon as the user edits.
		/// </summary>
		private void tb_Password_TextChanged(object sender, TextChangedEventArgs e)
		{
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
		/// Type 1 shows the error and hides the waiting image and text, and type 0 does the
		/// reverse. Any other value hides all three with Hidden, which keeps their layout space,
		/// unlike the Collapsed used by the other two branches.
		/// </summary>
		private void ShowTipText(int type, string text)
		{
			if (type == 1)
			{
				this.gif_wait.Visibility = Visibility.Collapsed;
				this.txt_wait.Visibility = Visibility.Collapsed;
				this.txt_error.Visibility = Visibility.Visible;
				this.txt_error.Text = text;
				return;
			}
			if (type == 0)
			{
				this.txt_error.Visibility = Visibility.Collapsed;
				this.gif_wait.Visibility = Visibility.Visible;
				this.txt_wait.Visibility = Visibility.Visible;
				this.txt_wait.Text = text;
				return;
			}
			this.gif_wait.Visibility = Visibility.Hidden;
			this.txt_wait.Visibility = Visibility.Hidden;
			this.txt_error.Visibility = Visibility.Hidden;
		}

		public RelayCommand Import_Jump4uKeyLink_Command
		{
			get
			{
				if (this.import_Jump4uKeyLink_Command == null)
				{
					this.import_Jump4uKeyLink_Command = new RelayCommand(new Action<object>(this.import4uKeyLink), null);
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
		}

		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			Uri resourceLocator = new Uri("/UltData;component/dialogs/removedevicebackuppwdsms.xaml", UriKind.Relative);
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
			// Connection ids follow the element order in the XAML; ids 1 and 2 also attach the
			// text-changed and click handlers.
			switch (connectionId)
			{
			case 1:
				this.tb_password = (TextBox)target;
				this.tb_password.TextChanged += new TextChangedEventHandler(this.tb_Password_TextChanged);
				break;
			case 2:
				this.btn_Decrypt = (Button)target;
				this.btn_Decrypt.Click += new RoutedEventHandler(this.ButtonCheck_Click);
				break;
			case 3:
				this.gif_wait = (Image)target;
				break;
			case 4:
				this.trans = (System.Windows.Media.RotateTransform)target;
				break;
			case 5:
				this.txt_wait = (TextBlock)target;
				break;
			case 6:
				this.txt_error = (TextBlock)target;
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}
	}
}
