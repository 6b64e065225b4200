/*
 * Keeps SystemRepairVM.DeviceName in step with the connected device while the mode-selection
 * control is loaded. Loading subscribes to DeviceManager's connect and disconnect events and fills
 * the name from the current device model, or an empty string when none is reported; a disconnect
 * clears it and a connect reads it again. A separate handler, User_loaded, resets the repair mode
 * to Normal unless MainViewModel.IsOneSwitch is set.
 */
namespace UltData.Views.UserControls {
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.Manager;
    using global::UltData.ViewModels;

    /// <summary>
    /// SystemTypeModeView.xaml 的交互逻辑
    /// </summary>
    public partial class SystemTypeModeView : UserControl {
        public SystemTypeModeView() {
            InitializeComponent();
        }

        /// <summary>
        /// With IsOneSwitch false the mode is forced back to Normal; with it true, whatever mode
        /// SystemRepairVM already holds is kept.
        /// </summary>
        private void User_loaded(object sender, RoutedEventArgs e) {
            if (!MainViewModel.Instance.IsOneSwitch) {
                SystemRepairVM.Instance.RepairMode = Helper.RepairMode.Normal;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            DeviceManager.GetInstance().eventDeviceConnect -= this.DeviceConnectEvent;
            DeviceManager.GetInstance().eventDeviceConnect += this.DeviceConnectEvent;

            DeviceManager.GetInstance().eventDeviceDisconnect -= this.DeviceDisconnectEvent;
            DeviceManager.GetInstance().eventDeviceDisconnect += this.DeviceDisconnectEvent;
            // The model is fetched twice, once to test and once to assign; a null or empty result
            // sets DeviceName to an empty string.
            if (!string.IsNullOrEmpty(DeviceManager.GetInstance()?.GetCurDeviceModel(TS.Service.Model.DeviceMainModel.Model))) {
                SystemRepairVM.Instance.DeviceName = DeviceManager.GetInstance().GetCurDeviceModel(TS.Service.Model.DeviceMainModel.Model);
            } else {
                SystemRepairVM.Instance.DeviceName = "";
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            DeviceManager.GetInstance().eventDeviceConnect -= this.DeviceConnectEvent;

            DeviceManager.GetInstance().eventDeviceDisconnect -= this.DeviceDisconnectEvent;
        }

        /// <summary>
        /// Clears the name on any disconnect, with no mode checks.
        /// </summary>
        void DeviceDisconnectEvent(TS.Foundation.Data.Device.IDeviceContext obj) {
            SystemRepairVM.Instance.DeviceName = "";
        }

        void DeviceConnectEvent(TS.Foundation.Data.Device.IDeviceContext obj) {
            // GetCurDeviceMode is called before the model is read, and the model string is then
            // assigned without the null-or-empty check used on load.
            DeviceManager.GetInstance().GetCurDeviceMode();
            SystemRepairVM.Instance.DeviceName = DeviceManager.GetInstance().GetCurDeviceModel(TS.Service.Model.DeviceMainModel.Model);
        }
    }
}
