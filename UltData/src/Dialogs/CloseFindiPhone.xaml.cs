using System.Windows;
using AppService.Component;
using AppService.Core;
using TS.Foundation.Data.iCloud;
using UltData.Enum;
using UltData.Manager;

namespace UltData.Dialogs
{
    /// <summary>
    /// Tells the user to turn off Find My iPhone on the device. Confirming checks the device: when
    /// the feature is off IsSuccess becomes true and the dialog closes, otherwise it stays open.
    /// </summary>
    public partial class CloseFindiPhone : BaseWindow
    {
        public CloseFindiPhone(string message, CloseFmiType type)
        {
            InitializeComponent();
            tb_message.Text = message;
            btn_ok.Content = Components.LanSer.GetString("btn_ok");
        }

        public bool IsSuccess { get; private set; }

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            if (Singleton<DeviceManager>.GetInstance().iCloudOpenStatus(iCloudType.FindmyiPhone))
            {
                return;
            }
            IsSuccess = true;
            Close();
        }
    }
}
