using AppService.Component;
using UltData.ViewModels;

namespace UltData.Dialogs
{
    /// <summary>
    /// The feedback form; FeedBackVM does the checking and sending and closes the dialog.
    /// </summary>
    public partial class FeedbackDialog : BaseWindow
    {
        public FeedbackDialog()
        {
            InitializeComponent();
            btn_submit.Content = Components.LanSer.GetString("btn_ok");
            btn_close.Content = Components.LanSer.GetString("btn_cancel");
            FeedBackVM.Instance.InitData();
            DataContext = FeedBackVM.Instance;
        }
    }
}
