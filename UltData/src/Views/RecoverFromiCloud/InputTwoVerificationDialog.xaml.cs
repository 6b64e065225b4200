using System.Windows;
using AppService.Component;
using UltData.ViewModels.RecoverFromiCloud;

namespace UltData.Views.RecoverFromiCloud
{
    /// <summary>
    /// Asks for the two-factor code of the iCloud sign-in; the code may be sent by text to one of
    /// the account's phones first. A right code closes the dialog and the sign-in completes.
    /// </summary>
    public partial class InputTwoVerificationDialog : Window
    {
        public InputTwoVerificationDialog()
        {
            InitializeComponent();
            DataContext = SignIniCloudVM.Instance;
            btn_send.Content = Components.LanSer.GetString("SendCodeTo");
            btn_ok.Content = Components.LanSer.GetString("btn_ok");
        }

        private void Btn_Send_Click(object sender, RoutedEventArgs e)
        {
            if (lb_phones.SelectedItem is SignIniCloudPhoneInfo phone)
            {
                SignIniCloudVM.Instance.SendNewCode(true, phone.PhoneId);
            }
        }

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            var vm = SignIniCloudVM.Instance;
            if (vm.TwoFactorVerification(tb_code.Text.Trim(), vm.IsMessageCode ? 1 : 0, vm.PhoneId) == 0)
            {
                DialogResult = true;
            }
            else
            {
                tb_code.Clear();
            }
        }
    }
}
