using System.Windows;
using AppService.Component;
using TS.Foundation.Data.Device;
using UltData.Manager;

namespace UltData.Dialogs
{
    /// <summary>
    /// Asks for the device to be connected again and waits: it closes when the user confirms or
    /// when the device (any device, without an id) connects.
    /// </summary>
    public partial class Disconnect : Window
    {
        private readonly string _deviceId;

        private Disconnect(string deviceId)
        {
            InitializeComponent();
            _deviceId = deviceId;
            tb_message.Text = Components.LanSer.GetString("SocialApp_ReConnectDeviceRetry");
            btn_ok.Content = Components.LanSer.GetString("btn_ok");
        }

        public static void ShowDialogBox(Window owner, string deviceId)
        {
            var dialog = new Disconnect(deviceId);
            if (owner != null && owner.IsLoaded)
            {
                dialog.Owner = owner;
            }
            DeviceManager.GetInstance().eventDeviceConnect += dialog.DeviceConnected;
            try
            {
                dialog.ShowDialog();
            }
            finally
            {
                // Unsubscribing in finally keeps the device manager from holding a closed dialog
                // and calling into it.
                DeviceManager.GetInstance().eventDeviceConnect -= dialog.DeviceConnected;
            }
        }

        private void DeviceConnected(IDeviceContext device)
        {
            if (string.IsNullOrEmpty(_deviceId) || _deviceId == device.DeviceID)
            {
                // The connect event may arrive on another thread, so the result is set through the
                // dialog's dispatcher.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // This skips a connect that arrives after the dialog has already closed, since
                    // DialogResult can only be set while the dialog is showing.
                    if (IsVisible)
                    {
                        DialogResult = true;
                    }
                }));
            }
        }

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
