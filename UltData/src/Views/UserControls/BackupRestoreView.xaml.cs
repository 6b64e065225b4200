/*
 * Code-behind for the backup/restore view. It sets no DataContext, so its data comes from the XAML
 * or the parent element.
 */
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels.UserControls;

namespace UltData.Views.UserControls
{
    /// <summary>
    /// BackupRestoreView.xaml 的交互逻辑
    /// </summary>
    public partial class BackupRestoreView : UserControl
    {
        public BackupRestoreView()
        {
            InitializeComponent();
        }

    }
}
