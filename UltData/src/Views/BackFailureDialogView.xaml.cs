using UltData.Dialogs;

namespace UltData.Views
{
    /// <summary>
    /// Tells the user that the backup failed. OK closes it.
    /// </summary>
    public partial class BackFailureDialogView : BaseWindow
    {
        public BackFailureDialogView()
        {
            InitializeComponent();
            tb_message.Text = AppService.Component.Components.LanSer.GetString("RecoverDevice_BackupFailed");
            btn_ok.Content = AppService.Component.Components.LanSer.GetString("btn_ok");
        }
    }
}
