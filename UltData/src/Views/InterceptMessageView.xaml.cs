using UltData.Dialogs;

namespace UltData.Views
{
    /// <summary>
    /// Tells the user that the device broke off the backup (code 20). OK closes it.
    /// </summary>
    public partial class InterceptMessageView : BaseWindow
    {
        public InterceptMessageView()
        {
            InitializeComponent();
            tb_message.Text = AppService.Component.Components.LanSer.GetString("RecoverDevice_BackupIntercepted");
            btn_ok.Content = AppService.Component.Components.LanSer.GetString("btn_ok");
        }
    }
}
