using System.IO;
using System.Threading.Tasks;
using System.Windows;
using AppService.Component;
using AppService.Core;
using TS.Foundation.Data.Backup;
using TS.Service;
using UltData.Helper;

namespace UltData.Dialogs
{
    /// <summary>
    /// Asks for the password of an encrypted iTunes backup and decrypts the backup into a folder
    /// of its own. Closing the dialog without a right password leaves IsDecrypted false.
    /// </summary>
    public partial class BackupDecryptDialog : BaseWindow
    {
        private readonly BackupFileInfo _info;

        /// <param name="fromDevice">True for a backup just made from the connected device.</param>
        public BackupDecryptDialog(BackupFileInfo info, bool fromDevice)
        {
            InitializeComponent();
            _info = info;
            Title = fromDevice ? info.Name : Path.GetFileName(info.Path);
            tb_tips.Text = Components.LanSer.GetString("devicePassword_tips_EnterBackupPassword");
            tb_error.Text = Components.LanSer.GetString("devicePassword_tips_PasswordWrong");
            btn_ok.Content = Components.LanSer.GetString("btn_ok");
            btn_cancel.Content = Components.LanSer.GetString("btn_cancel");
        }

        public bool IsDecrypted { get; private set; }

        public string DecryptedFolder { get; private set; }

        public string CorrectPassword { get; private set; }

        private async void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            string password = pb_password.Password;
            string folder = Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "Decrypted", Path.GetFileName(_info.Path));
            btn_ok.IsEnabled = false;
            tb_error.Visibility = Visibility.Collapsed;
            bool ok = await Task.Run(() => IoC.Get<ApplicationContext>().GetBackupDecrypter().Decrypt(_info.Path, password, folder));
            btn_ok.IsEnabled = true;
            if (!ok)
            {
                tb_error.Visibility = Visibility.Visible;
                return;
            }
            IsDecrypted = true;
            DecryptedFolder = folder;
            CorrectPassword = password;
            Close();
        }
    }
}
