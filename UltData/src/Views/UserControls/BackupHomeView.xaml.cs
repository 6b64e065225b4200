/*
 * Code-behind for the backup home view that loads its XAML and binds to the BackupHomeVM
 * singleton.
 */
using System.Windows.Controls;
using UltData.ViewModels.UserControls;

namespace UltData.Views.UserControls
{
    /// <summary>
    /// BackupHomeView.xaml 的交互逻辑
    /// </summary>
    public partial class BackupHomeView : UserControl
    {
        public BackupHomeView()
        {
            InitializeComponent();
            this.DataContext = BackupHomeVM.Instance;
        }
    }
}
