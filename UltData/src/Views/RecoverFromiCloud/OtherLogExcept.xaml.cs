/*
 * Code-behind for a user control that uses the SignIniCloudVM singleton as its data context, set
 * right after its XAML loads.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using Newtonsoft.Json;
using UltData.ViewModels.RecoverFromiCloud;

namespace UltData.Views.RecoverFromiCloud
{
    /// <summary>
    /// OtherLogExcept.xaml 的交互逻辑
    /// </summary>
    public partial class OtherLogExcept : UserControl
    {
        public OtherLogExcept()
        {
            InitializeComponent();
            this.DataContext = SignIniCloudVM.Instance;
        }
    }
}
