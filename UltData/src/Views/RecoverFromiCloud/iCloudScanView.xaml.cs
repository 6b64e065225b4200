/*
 * Code-behind for a user control whose constructor only loads its XAML, with no data context set
 * here.
 */
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels.RecoverFromiCloud;

namespace UltData.Views.RecoverFromiCloud
{
    /// <summary>
    /// iCloudScanView.xaml 的交互逻辑
    /// </summary>
    public partial class iCloudScanView : UserControl
    {
        public iCloudScanView()
        {
            InitializeComponent();
        }
    }
}
