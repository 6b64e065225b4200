/*
 * Binds the Safari bookmark view to SafariBookmarkVM.Instance; the view has no code-behind logic
 * beyond setting that data context.
 */
using UltData.Controls;

namespace UltData.Views.Manager.Safari
{
    /// <summary>
    /// SafariBookmarkView.xaml 的交互逻辑
    /// </summary>
    public partial class SafariBookmarkView : System.Windows.Controls.UserControl
    {
        public SafariBookmarkView()
        {
            InitializeComponent();
            DataContext = ViewModels.Manager.Safari.SafariBookmarkVM.Instance;
        }
    }
}
