/*
 * Runs the iCloud sign-in screen. On construction it restores the saved account and, when the
 * saved remember flag allows, the password. On a login click it saves the account, checks the
 * network and hands the credentials to SignIniCloudVM on a background task. Saved passwords are
 * Base64 text of DPAPI-encrypted UTF-8 bytes, and UnprotectPassword reads them back. The account
 * box is right-aligned for ar-AE, both on load and on each language change.
 */
using AppService.Component;
using AppService.Core;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using UltData.Base;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Themes.Controls;
using UltData.ViewModels;
using UltData.ViewModels.RecoverFromiCloud;

namespace UltData.Views.RecoverFromiCloud
{
    /// <summary>
    /// SignIniCloudView.xaml 的交互逻辑
    /// </summary>
    public partial class SignIniCloudView : UserControl
    {
        private ILanguageService lanService;
        public SignIniCloudView()
        {
            InitializeComponent();
            lanService = IoC.Get<ILanguageService>();          //获取语言服务(xmal中和C#代码中有使用，使用后改变语言会触发此对象的语言切换事件)
            lanService.LanguageChangedEvent += LanguageService_LanguageChanged;  //添加语言切换事件监听(在xmal中无法添加事件处理)【结合xmal中Loaded="UserControl_Loaded"所调用的方法使用】
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ShowiCloudLoginPage, "");

            // The saved user name is always restored; the password is restored below only when the
            // remember flag allows it.
            SignIniCloudVM.Instance.UserName = SqliteHelperBase<ConfigSqliteHelper>.Instance.ReadConfig(ConfigKey.iCloudUser);
            string remferpwd= SqliteHelperBase<ConfigSqliteHelper>.Instance.ReadConfig(ConfigKey.iCloudRememberPassword);
            // The flag is compared with the text "True", the string form of a saved true bool; any
            // other text leaves the password box empty.
            if (remferpwd == "True")
            {
                tb_password.Password = UnprotectPassword(SqliteHelperBase<ConfigSqliteHelper>.Instance.ReadConfig(ConfigKey.iCloudPassword));
                SignIniCloudVM.Instance.IsRememberPassword = true;
            }
            else
            {
                // A null or empty flag means no choice has been saved yet, so remembering defaults
                // to on; a saved "False" leaves IsRememberPassword as the view model holds it.
                if(string.IsNullOrEmpty(remferpwd))
                {
                    SignIniCloudVM.Instance.IsRememberPassword = true;
                }
            }
        }

        private void btn_LoginIn_iCloud(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickLogin, "");
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.iCloud, null, 0, GACategory.iCloud, GAction.ClickLogin, new System.Collections.Generic.Dictionary<string, string>());
            //检查是否安装了iTnues
            if (MainViewModel.Instance.IsHideDownLoadiTunesWin)
            {
                // When IsHideDownLoadiTunesWin is set, this click shows the iTunes setup dialog
                // instead of signing in, and clears the flag so the next click goes on to login.
                MainViewModel.Instance.IsHideDownLoadiTunesWin = false;
                ShowWindowHelper.ShowDialogWin(new RecoverFromiTunes.iTunesDownSetUp() { DataContext = ViewModels.RecoverFromiTunes.iTunesSetUpVM.Instance }, MainViewModel.Instance.TitleString.Value, false, null, null, Application.Current.MainWindow);
            }
            else
            {
                string account = string.Empty;
                string password = string.Empty;
                account = SignIniCloudVM.Instance.UserName.TrimStart(" ".ToCharArray()).TrimEnd(" ".ToCharArray());
                password = tb_password.Password.TrimStart(" ".ToCharArray()).TrimEnd(" ".ToCharArray());
                // The account is saved before the network check, so it is kept even when the
                // attempt stops for lack of a network.
                SqliteHelperBase<ConfigSqliteHelper>.Instance.UpdateConfig(ConfigKey.iCloudUser, account);
                if (!NetworkInterface.GetIsNetworkAvailable())  //无网络
                {
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.iCloud, null, 0, GACategory.iCloud, GAction.ResultLogin, new System.Collections.Generic.Dictionary<string, string>() { { "Label1", "Fail" }, { "Label2", "NetError" } });
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickLogin, "NetError");
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_NetWorkError"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
                    return;
                }
                // Set before the task starts, so the indicator shows while the background check
                // runs.
                SignIniCloudVM.Instance.IsLoginVisible = true;
                // The sign-in blocks, so it runs off the UI thread; SignIniCloudVM handles each
                // result (dialogs, two-factor code, saving the password) in its LoginStepChanged
                // handler.
                Task.Factory.StartNew(() => SignIniCloudVM.Instance.ICloudLoginCheck(account, password));
            }
        }
         
        internal static string ProtectPassword(string password)
        {
            // Null or empty input comes back unchanged, so a blank password is never encrypted.
            if (string.IsNullOrEmpty(password))
                return password;
            // CurrentUser scope means only the same Windows user can decrypt the bytes; Base64
            // turns them into text the configuration store can hold.
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return System.Convert.ToBase64String(data);
        }

        private static string UnprotectPassword(string stored)
        {
            if (string.IsNullOrEmpty(stored))
                return stored;
            try
            {
                byte[] data = ProtectedData.Unprotect(System.Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (System.FormatException)
            {
                // Text that is not valid Base64, such as a password stored in plain form, is
                // returned as it is.
                return stored;
            }
            catch (CryptographicException)
            {
                // Data that fails to decrypt, for example bytes protected under another Windows
                // user, is likewise returned as the raw stored text.
                return stored;
            }
        }

        private void tb_Account_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both fields must hold at least one character; a password of only spaces still
            // counts, because trimming happens only on login.
            if (string.IsNullOrEmpty(SignIniCloudVM.Instance.UserName) ||
               string.IsNullOrEmpty(tb_password.Password))
            {
                SignIniCloudVM.Instance.CanLogin = false;
            }
            else
            {
                SignIniCloudVM.Instance.CanLogin = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded sets the alignment for the language active when the view appears;
            // LanguageService_LanguageChanged keeps it right for later switches.
            if (lanService.CurrentInfo.Culture.Name == "ar-AE")
            { tb_account.TextAlignment = TextAlignment.Right; }
            else
            { tb_account.TextAlignment = TextAlignment.Left; }
        }
        public void LanguageService_LanguageChanged(object sender, AppService.Component.LanguageChangedEventArgs args)
        {
            //处理语言动态切换时，阿语控件的对齐问题
            if (args.NewValue.Culture.ToString() == "ar-AE")
            { tb_account.TextAlignment = TextAlignment.Right; }
            else
            { tb_account.TextAlignment = TextAlignment.Left; }
        }
    }
}
