/*
 * Code-behind for the iCloud data selection view; it only loads the XAML-defined layout and has no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltData.Views.RecoverFromiCloud
{
    /// <summary>
    /// iCloudDataSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class iCloudDataSelectView : UserControl
    {
        public iCloudDataSelectView()
        {
            InitializeComponent();           
        }

    }
}
