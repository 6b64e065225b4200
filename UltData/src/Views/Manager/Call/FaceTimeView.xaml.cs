/*
 * Builds the FaceTime view from its XAML and sets its data context to FaceTimeVM.Instance, which
 * its bindings then read from.
 */
using System.Windows.Controls;
using UltData.ViewModels.Manager.Call;

namespace UltData.Views.Manager.Call
{
    /// <summary>
    /// FaceTimeView.xaml 的交互逻辑
    /// </summary>
    public partial class FaceTimeView : UserControl
    {
        public FaceTimeView()
        {
            InitializeComponent();

            this.DataContext = FaceTimeVM.Instance;
        }
    }
}
