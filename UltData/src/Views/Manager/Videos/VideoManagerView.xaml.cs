/*
 * Binds the video manager view to VideoManagerVM.Instance, with no further code-behind logic.
 */
namespace UltData.Views.Manager.Videos
{
    /// <summary>
    /// VideoManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoManagerView : System.Windows.Controls.UserControl
    {
        public VideoManagerView()
        {
            InitializeComponent();
            DataContext = ViewModels.Manager.Videos.VideoManagerVM.Instance;
        }
    }
}
