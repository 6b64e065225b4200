/*
 * Reacts to device connect and disconnect events while this view is loaded, and ignores both
 * whenever RecoveryModeVM reports RecoveryIsExit. Handlers are attached to the DeviceManager
 * singleton on load and detached on unload. A disconnect swaps the main view for a DisConnectView
 * bound to RecoveryModeVM, showing the back button only in IM backup-restore mode. A connect calls
 * AutoShowView(false).
 */
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels;
using TS.Foundation.Data.Device;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Manager;
using UltData.Enum;
using UltData.Views.RecoverFromiTunes;

namespace UltData.Views.Manager
{
    /// <summary>
    /// SpecialDeviceStateView.xaml 的交互逻辑
    /// </summary>
    public partial class SpecialDeviceStateView : UserControl
    {
        public SpecialDeviceStateView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each handler is removed before it is added, so a repeated Loaded does not attach it
            // twice.
            DeviceManager.GetInstance().eventDeviceConnect -= new DeviceManager.DeviceConnectEventHandler(DeviceConnectEvent);
            DeviceManager.GetInstance().eventDeviceConnect += new DeviceManager.DeviceConnectEventHandler(DeviceConnectEvent);

            DeviceManager.GetInstance().eventDeviceDisconnect -= new DeviceManager.DeviceDisconnectEventHandler(DeviceDisconnectEvent);
            DeviceManager.GetInstance().eventDeviceDisconnect += new DeviceManager.DeviceDisconnectEventHandler(DeviceDisconnectEvent);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DeviceManager.GetInstance().eventDeviceConnect -= new DeviceManager.DeviceConnectEventHandler(DeviceConnectEvent);
            DeviceManager.GetInstance().eventDeviceDisconnect -= new DeviceManager.DeviceDisconnectEventHandler(DeviceDisconnectEvent);
        }
        private void DeviceDisconnectEvent(IDeviceContext obj)
        {
            // This check runs on the raising thread before any dispatcher work, so in
            // RecoveryIsExit nothing on screen changes.
            if (RecoveryModeVM.Instance.RecovMode == DeviceModeState.RecoveryIsExit)
            {
                return;
            }
            // Invoke blocks the raising thread until the view swap has run on the UI dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 如果是微信备份还原
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                {
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                }
                else
                {
                    RecoveryModeVM.Instance.IsShowBackBtn = false;
                }
                MainViewModel.Instance.MainView = new DisConnectView
                {
                    DataContext = RecoveryModeVM.Instance
                };
            });
        }
        private void DeviceConnectEvent(IDeviceContext obj)
        {
            // This is the same guard as on the disconnect path, but the connect path calls
            // AutoShowView directly, without the dispatcher.
            if (RecoveryModeVM.Instance.RecovMode == DeviceModeState.RecoveryIsExit)
            {
                return;
            }
            RecoveryModeVM.Instance.AutoShowView(false);
        }
    }
}
