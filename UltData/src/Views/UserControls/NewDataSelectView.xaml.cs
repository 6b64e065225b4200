/*
 * Keeps the data-selection page in step with device hot-plug events while it is on screen. Loading
 * subscribes to DeviceManager's connect and disconnect events and unloading removes them. A
 * disconnect, unless the mode is FromiTunes or the recovery mode is RecoveryIsExit, sets
 * m_bStopExport, re-enables scanning and switches to the disconnect page; a connect under the same
 * two conditions calls RecoveryModeVM.AutoShowView(false).
 */
namespace UltData.Views.UserControls {
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.Enum;
    using global::UltData.Manager;
    using global::UltData.ViewModels;
    using global::UltData.ViewModels.RecoverFromDevice;

    /// <summary>
    /// NewDataSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class NewDataSelectView : UserControl {
        public NewDataSelectView() {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Removing before adding keeps a repeated Loaded from stacking a second subscription
            // of the same handler.
            DeviceManager.GetInstance().eventDeviceConnect -= this.DeviceConnectEvent;
            DeviceManager.GetInstance().eventDeviceConnect += this.DeviceConnectEvent;

            DeviceManager.GetInstance().eventDeviceDisconnect -= this.DeviceDisconnectEvent;
            DeviceManager.GetInstance().eventDeviceDisconnect += this.DeviceDisconnectEvent;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            DeviceManager.GetInstance().eventDeviceConnect -= this.DeviceConnectEvent;

            DeviceManager.GetInstance().eventDeviceDisconnect -= this.DeviceDisconnectEvent;
        }

        void DeviceDisconnectEvent(TS.Foundation.Data.Device.IDeviceContext obj) {
            // Both guards come first, so in FromiTunes mode or with RecoveryIsExit the event has
            // no effect on this page.
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                return;
            }
            if (RecoveryModeVM.Instance.RecovMode == DeviceModeState.RecoveryIsExit) {
                return;
            }
            // Invoke runs the block on the UI thread and waits for it, so the view-model changes
            // and page switch finish before the handler returns.
            Application.Current.Dispatcher.Invoke(() => {
                // The back button is shown only in IMBackupRestore mode and hidden in every other
                // mode.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore) {
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                } else {
                    RecoveryModeVM.Instance.IsShowBackBtn = false;
                }

                DataSelectVM.Instance.m_bStopExport = true;
                DataSelectVM.Instance.EnableScanBtn = true;
                MainViewModel.Instance.Switch(DevicePageToken.NewDisCounectView);
                RecoveryModeVM.Instance.RecovModeType = DeviceConnectedState.Disconnect;
            });
        }

        void DeviceConnectEvent(TS.Foundation.Data.Device.IDeviceContext obj) {
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                return;
            }
            if (RecoveryModeVM.Instance.RecovMode == DeviceModeState.RecoveryIsExit) {
                return;
            }
            // Not dispatched here, unlike the disconnect path; the false argument differs from the
            // true passed by the disconnect page.
            RecoveryModeVM.Instance.AutoShowView(false);
        }
    }
}
