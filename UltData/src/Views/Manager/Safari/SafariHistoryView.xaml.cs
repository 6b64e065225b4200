/*
 * Binds the Safari history view to SafariHistoryVM.Instance; the view has no code-behind logic
 * beyond setting that data context.
 */
using UltData.ViewModels.Manager;

namespace UltData.Views.Manager.Safari
{
    /// <summary>
    /// SafariHistoryView.xaml 的交互逻辑
    /// </summary>
    public partial class SafariHistoryView : System.Windows.Controls.UserControl
    {
        public SafariHistoryView()
        {
            InitializeComponent();
            DataContext = ViewModels.Manager.Safari.SafariHistoryVM.Instance;
        }
    }
}
