/*
 * Builds the Viber call view from its XAML and sets its data context to ViberCallVM.Instance,
 * which its bindings then read from.
 */
using System.Windows.Controls;
using UltData.ViewModels.Manager.Call;

namespace UltData.Views.Manager.Call
{
    /// <summary>
    /// ViberCallView.xaml 的交互逻辑
    /// </summary>
    public partial class ViberCallView : UserControl
    {
        public ViberCallView()
        {
            InitializeComponent();

            this.DataContext = ViberCallVM.Instance;
        }
    }
}
