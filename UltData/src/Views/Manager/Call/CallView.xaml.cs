/*
 * Builds the call view from its XAML and sets its data context to CallVM.Instance, which its
 * bindings then read from.
 */
using System.Windows.Controls;
using UltData.ViewModels.Manager.Call;

namespace UltData.Views.Manager.Call
{
    /// <summary>
    /// CallView.xaml 的交互逻辑
    /// </summary>
    public partial class CallView : UserControl
    {
        public CallView()
        {
            InitializeComponent();

            this.DataContext = CallVM.Instance;
        }        
    }
}
