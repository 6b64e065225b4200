/*
 * Waits, while this view is loaded, for a device to connect and then calls
 * RecoveryModeVM.AutoShowView(true). The handler is attached to the DeviceManager singleton on
 * load and detached on unload, and this view uses no disconnect handler.
 */
using System.Windows;
using System.Windows.Controls;
using UltData.Manager;
using UltData.ViewModels.RecoverFromDevice;

namespace UltData.Views.Manager
{
    /// <summary>
    /// DeviceConnectedNotRecognize.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceConnectedNotRecognize : UserControl
    {
        public DeviceConnectedNotRecognize()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first keeps the handler from being attached twice if Loaded fires again.
            DeviceManager.GetInstance().eventDeviceConnect -= new DeviceManager.DeviceConnectEventHandler(DeviceConnectEvent);
            DeviceManager.GetInstance().eventDeviceConnect += new DeviceManager.DeviceConnectEventHandler(DeviceConnectEvent);

        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DeviceManager.GetInstance().eventDeviceConnect -= new DeviceManager.DeviceConnectEventHandler(DeviceConnectEvent);

        }
        private void DeviceConnectEvent(TS.Foundation.Data.Device.IDeviceContext obj)
        {
            RecoveryModeVM.Instance.AutoShowView(true);
        }
    }
}
