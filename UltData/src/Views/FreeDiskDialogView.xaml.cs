using UltData.Dialogs;

namespace UltData.Views
{
    /// <summary>
    /// Tells the user that the computer ran out of disk space during the backup. OK closes it.
    /// </summary>
    public partial class FreeDiskDialogView : BaseWindow
    {
        public FreeDiskDialogView()
        {
            InitializeComponent();
            tb_message.Text = AppService.Component.Components.LanSer.GetString("RecoverDevice_Analysis_DiskNoSpace");
            btn_ok.Content = AppService.Component.Components.LanSer.GetString("btn_ok");
        }
    }
}
