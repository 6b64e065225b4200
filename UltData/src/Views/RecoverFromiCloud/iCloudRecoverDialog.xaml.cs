/*
 * Code-behind for a dialog window; its constructor only loads the window's XAML and adds no
 * behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace UltData.Views.RecoverFromiCloud
{
    /// <summary>
    /// iCloudRecoverDialog.xaml 的交互逻辑
    /// </summary>
    public partial class iCloudRecoverDialog : Window
    {
        public iCloudRecoverDialog()
        {
            InitializeComponent();
        }
    }
}
