using UltData.Dialogs;

namespace UltData.Views
{
    /// <summary>
    /// Tells the user that the device gave no backup (code 23). OK closes it.
    /// </summary>
    public partial class NoBackFileView : BaseWindow
    {
        public NoBackFileView()
        {
            InitializeComponent();
            tb_message.Text = AppService.Component.Components.LanSer.GetString("devicePassword_tips_Select_Nobackup");
            btn_ok.Content = AppService.Component.Components.LanSer.GetString("btn_ok");
        }
    }
}
