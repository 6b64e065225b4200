/*
 * Waits for a device to reconnect. While loaded, it listens for DeviceManager connect events and
 * asks RecoveryModeVM to choose the next view through AutoShowView(true).
 */
using System.Windows;
using System.Windows.Controls;
using AppService.Core;
using UltData.Manager;

namespace UltData.Views.RecoverFromiTunes
{
    /// <summary>
    /// DisConnectView.xaml 的交互逻辑
    /// </summary>
    public partial class DisConnectView : UserControl
    {
        public DisConnectView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Remove-then-add avoids a duplicate handler if Loaded fires again, and Unloaded
            // removes it so a detached view stops reacting.
            DeviceManager.GetInstance().eventDeviceConnect -= DeviceConnectEvent;
            DeviceManager.GetInstance().eventDeviceConnect += DeviceConnectEvent;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DeviceManager.GetInstance().eventDeviceConnect -= DeviceConnectEvent;
        }

        private void DeviceConnectEvent(TS.Foundation.Data.Device.IDeviceContext obj)
        {
            ViewModels.RecoverFromDevice.RecoveryModeVM.Instance.AutoShowView(true);
        }
    }
}
