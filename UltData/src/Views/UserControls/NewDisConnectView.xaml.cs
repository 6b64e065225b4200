/*
 * Disconnect page that waits for the device to come back. While loaded it subscribes to
 * DeviceManager's connect and disconnect events and starts a background loop that once a second
 * checks whether the device is restart-unlocked and trusted; when both hold it switches to the
 * data-selection page on the UI thread. Unloading clears _isLoaded, which ends the loop, removes
 * the subscriptions and hides the RecoveryModeVM drawer.
 */
namespace UltData.Views.UserControls {
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.Enum;
    using global::UltData.Manager;
    using global::UltData.ViewModels;
    using global::UltData.ViewModels.RecoverFromDevice;

    /// <summary>
    /// NewDisConnectView.xaml 的交互逻辑
    /// </summary>
    public partial class NewDisConnectView : UserControl {
        /// <summary>
        /// Set on Loaded and cleared on Unloaded; the polling task reads it from a worker thread to
        /// decide whether to keep looping.
        /// </summary>
        private bool _isLoaded;
        public NewDisConnectView() {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            _isLoaded = true;
            DeviceManager.GetInstance().eventDeviceConnect -= this.DeviceConnectEvent;
            DeviceManager.GetInstance().eventDeviceConnect += this.DeviceConnectEvent;

            DeviceManager.GetInstance().eventDeviceDisconnect -= this.DeviceDisconnectEvent;
            DeviceManager.GetInstance().eventDeviceDisconnect += this.DeviceDisconnectEvent;
            // Local function run by Task.Run, so the one-second sleeps block a pool thread rather
            // than the UI thread.
            void loadedFunc() {
                // The flag is tested only before each sleep, so after Unloaded the loop can still
                // make one more device check up to a second later.
                while (_isLoaded) {
                    Thread.Sleep(1000);
                    // Both conditions must hold on the same pass; an unlocked but untrusted device
                    // keeps the loop polling.
                    if (DeviceManager.GetInstance().IsDeviceRestartUnlock() && DeviceManager.GetInstance().IsDeviceTrusted()) {
                        Application.Current.Dispatcher.Invoke(() => {
                            MainViewModel.Instance.Switch(DevicePageToken.NewDataSelectView);
                        });
                        // Ends the loop after requesting the switch, so each Loaded requests the
                        // data-selection page at most once.
                        break;
                    }
                }
            }
            Task.Run(loadedFunc);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            _isLoaded = false;
            DeviceManager.GetInstance().eventDeviceConnect -= this.DeviceConnectEvent;

            DeviceManager.GetInstance().eventDeviceDisconnect -= this.DeviceDisconnectEvent;
            // Runs on every unload, so the drawer is closed whichever page comes next.
            RecoveryModeVM.Instance.IsShowDrawer = false;
        }

        void DeviceDisconnectEvent(TS.Foundation.Data.Device.IDeviceContext obj) {
            // Unlike the data-selection page, this handler does not skip FromiTunes mode and does
            // not stop exports; it only reselects the disconnect page and records the Disconnect
            // state.
            if (RecoveryModeVM.Instance.RecovMode == DeviceModeState.RecoveryIsExit) {
                return;
            }

            Application.Current.Dispatcher.Invoke(() => {
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore) {
                    RecoveryModeVM.Instance.IsShowBackBtn = true;
                } else {
                    RecoveryModeVM.Instance.IsShowBackBtn = false;
                }

                MainViewModel.Instance.Switch(DevicePageToken.NewDisCounectView);
                RecoveryModeVM.Instance.RecovModeType = DeviceConnectedState.Disconnect;
            });
        }

        void DeviceConnectEvent(TS.Foundation.Data.Device.IDeviceContext obj) {
            if (RecoveryModeVM.Instance.RecovMode == DeviceModeState.RecoveryIsExit) {
                return;
            }
            // Passes true to AutoShowView, where the data-selection page passes false.
            RecoveryModeVM.Instance.AutoShowView(true);
        }
    }
}
