using System.Threading.Tasks;
using System.Windows;
using AppService.Component;
using AppService.Core;
using UltData.Manager;

namespace UltData.Dialogs
{
    /// <summary>
    /// Removes the backup password of the connected device without the password; the device
    /// restarts. On success the dialog closes, otherwise it says so and waits for OK.
    /// </summary>
    public partial class ForceRemoveBackupPwd : BaseWindow
    {
        public ForceRemoveBackupPwd()
        {
            InitializeComponent();
            tb_message.Text = Components.LanSer.GetString("text1036_sure_to_remove_password_tips");
            btn_ok.Content = Components.LanSer.GetString("btn_ok");
            Loaded += async (s, e) =>
            {
                int ret = await Task.Run(() => Singleton<DeviceManager>.GetInstance().RemoveBackupPassword());
                Components.Logger.Info("ForceRemoveBackupPwd result: " + ret);
                // 0 is success, as for the other backup password operations.
                if (ret == 0)
                {
                    Close();
                    return;
                }
                tb_message.Text = Components.LanSer.GetString("text1036_remove_password_failed");
                btn_ok.IsEnabled = true;
            };
        }

        private void Btn_OK_Click(object sender, RoutedEventArgs e) => Close();
    }
}
