/*
 * Keeps this view up until the connected device can be used, then hands control to RecoveryModeVM.
 * On load it subscribes to the DeviceManager connect and disconnect events. If the device is
 * trusted but not yet restart-unlocked, it also starts a one-second polling timer. Either a
 * connect event or the poll finding the unlock leads to AutoShowView(false), while a disconnect
 * swaps the main view according to the current recovery mode. Unload removes both handlers and
 * disposes the timer in m_timer, which the Loaded lambda and the Unloaded handler share.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AppService.Core;
using UltData.Manager;
namespace UltData.Views.Manager
{
    /// <summary>
    /// BelieveInGuide.xaml 的交互逻辑
    /// </summary>
    public partial class BelieveInGuide : UserControl
    {
        /// <summary>
        /// Created only in the trusted-but-locked case and reset to null once stopped, so both
        /// places that stop it check for null first.
        /// </summary>
        private System.Timers.Timer m_timer;

        public BelieveInGuide()
        {
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps one subscription per handler even when Loaded fires
            // more than once, since WPF can raise it again when the control is re-added to the
            // tree.
            DeviceManager.GetInstance().eventDeviceConnect -= DeviceConnectEvent;
            DeviceManager.GetInstance().eventDeviceConnect += DeviceConnectEvent;

            DeviceManager.GetInstance().eventDeviceDisconnect -= DeviceDisconnectEvent;
            DeviceManager.GetInstance().eventDeviceDisconnect += DeviceDisconnectEvent;

            var tempUnlock = DeviceManager.GetInstance().IsDeviceRestartUnlock();

            if (DeviceManager.GetInstance().IsDeviceTrusted() && tempUnlock == false)
            {
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so this lambda and
                // the DeviceConnectEvent call inside it run off the UI thread.
                m_timer = new System.Timers.Timer(1000);
                m_timer.Elapsed += (x,y) =>
                {
                    // Each tick re-queries the unlock state, every 1000 ms while AutoReset is
                    // true. When it turns true, the timer is torn down before moving on so polling
                    // stops.
                    tempUnlock = DeviceManager.GetInstance().IsDeviceRestartUnlock();
                    if (tempUnlock == true)
                    {
                        if (m_timer != null)
                        {
                            m_timer.Stop();
                            m_timer.Close();
                            m_timer = null;
                        }

                        DeviceConnectEvent(DeviceManager.GetInstance().GetCurDeviceObj());
                    }
                };
                m_timer.AutoReset = true;
                m_timer.Enabled = true;
                m_timer.Start();
            }
        }

        /// <summary>
        /// 卸载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DeviceManager.GetInstance().eventDeviceConnect -= DeviceConnectEvent;
            DeviceManager.GetInstance().eventDeviceDisconnect -= DeviceDisconnectEvent;


            if (m_timer != null)
            {
                m_timer.Stop();
                m_timer.Close();
                m_timer = null;
            }
        }

        /// <summary>
        /// 设备移除事件
        /// </summary>
        /// <param name="obj"></param>
        private void DeviceDisconnectEvent(TS.Foundation.Data.Device.IDeviceContext obj)
        {
            // Invoke runs the view swap synchronously on the UI thread, which MainView needs
            // because it drives what the window shows.
            Application.Current.Dispatcher.Invoke(() =>
            {
                #region 在移除设备的时候 需要进行判断  System Repair 是进入 system repair界面
                // SystemRepair goes to LeadToRecoveryView. IMBackupRestore shows DisConnectView
                // with the back button, and every other mode shows it without one; both of those
                // share the RecoveryModeVM singleton.
                if (ViewModels.MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.SystemRepair)
                {
                    ViewModels.MainViewModel.Instance.MainView = new SystemRepair.LeadToRecoveryView() { DataContext = ViewModels.SystemRepairVM.Instance};
                }
                else if (ViewModels.MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.IMBackupRestore)
                {
                    ViewModels.RecoverFromDevice.RecoveryModeVM.Instance.IsShowBackBtn = true;
                    ViewModels.MainViewModel.Instance.MainView = new RecoverFromiTunes.DisConnectView() { DataContext = ViewModels.RecoverFromDevice.RecoveryModeVM.Instance };
                }
                else
                {
                    ViewModels.RecoverFromDevice.RecoveryModeVM.Instance.IsShowBackBtn = false;
                    ViewModels.MainViewModel.Instance.MainView = new RecoverFromiTunes.DisConnectView() { DataContext = ViewModels.RecoverFromDevice.RecoveryModeVM.Instance };
                }
                #endregion
            });
        }


        private void DeviceConnectEvent(TS.Foundation.Data.Device.IDeviceContext obj)
        {
            // Passes false, whereas DisConnectView passes true on the same connect event.
            ViewModels.RecoverFromDevice.RecoveryModeVM.Instance.AutoShowView(false);
        }
    }
}
