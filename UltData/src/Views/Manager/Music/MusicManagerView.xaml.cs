/*
 * Hosts the music manager view, bound to the shared MusicManagerVM instance.
 */
using System.Windows.Controls;
using UltData.ViewModels.Manager.Music;

namespace UltData.Views.Manager.Music
{
    /// <summary>
    /// MusicManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class MusicManagerView : UserControl
    {
        public MusicManagerView()
        {
            InitializeComponent();
            DataContext = MusicManagerVM.Instance;
        }
    }
}
