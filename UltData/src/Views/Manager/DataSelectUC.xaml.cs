/*
 * Keeps the data-selection screen in step with the device while recovery runs from a device. On
 * load it attaches connect and disconnect handlers to the DeviceManager singleton, and on unload
 * it detaches them, both only in FromDevice mode. A disconnect closes the password and message
 * dialogs held by DataSelectVM and replaces the main view with a DisConnectView. A connect hands
 * control to RecoveryModeVM.AutoShowView(false).
 */
using System.Windows.Controls;
using UltData.ViewModels;
using System.Windows;
using AppService.Component;
using UltData.Enum;
using UltData.Manager;
using UltData.ViewModels.RecoverFromDevice;
using TS.Foundation.Data.Device;
using UltData.Views.RecoverFromiTunes;
namespace UltData.Views.Manager
{
    /// <summary>
    /// DataSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class DataSelectView : UserControl
    {
        public DataSelectView()
        {
            InitializeComponent();
        }

        private void UsCT_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                // Each handler is removed before it is added, so a repeated Loaded leaves only one
                // copy attached; delegates built from the same method and instance compare equal.
                DeviceManager.GetInstance().eventDeviceConnect -= new DeviceManager.DeviceConnectEventHandler(DeviceConnectEvent);
                DeviceManager.GetInstance().eventDeviceConnect += new DeviceManager.DeviceConnectEventHandler(DeviceConnectEvent);
                DeviceManager.GetInstance().eventDeviceDisconnect -= new DeviceManager.DeviceDisconnectEventHandler(DeviceDisconnectEvent);
                DeviceManager.GetInstance().eventDeviceDisconnect += new DeviceManager.DeviceDisconnectEventHandler(DeviceDisconnectEvent);
            }

        }

        private void UsCT_Unloaded(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                DeviceManager.GetInstance().eventDeviceConnect -= new DeviceManager.DeviceConnectEventHandler(DeviceConnectEvent);
                DeviceManager.GetInstance().eventDeviceDisconnect -= new DeviceManager.DeviceDisconnectEventHandler(DeviceDisconnectEvent);
            }
        }
        private void DeviceDisconnectEvent(IDeviceContext obj)
        {
            // Invoke runs the dialog and view changes on the UI dispatcher and blocks the raising
            // thread until they finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                DataSelectVM.Instance.CloseInputPwdDialog();
                DataSelectVM.Instance.CloseRemoveDeviceBackupPwdDialog();
                DataSelectVM.Instance.CloseYesNoMessageDialogCustom();
                // The back button is hidden before the DisConnectView is shown, and that view
                // shares RecoveryModeVM as its data context.
                RecoveryModeVM.Instance.IsShowBackBtn = false;
                MainViewModel.Instance.MainView = new DisConnectView
                {
                    DataContext = RecoveryModeVM.Instance

                };
            });
        }
        private void DeviceConnectEvent(IDeviceContext obj)
        {
            RecoveryModeVM.Instance.AutoShowView(false);
        }
    }
}
