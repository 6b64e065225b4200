/*
 * Code-behind for a backup and restore view; after loading its XAML, it sets the empty-state text
 * block txt_empty to a localized string from Components.LanSer.
 */
using System.Windows;
using System.Windows.Controls;
using AppService.Component;
using UltData.ViewModels.Manager.IMBackRestore;

namespace UltData.Views.Manager.IMBackRestore
{
    /// <summary>
    /// IMBackupRestoreView.xaml 的交互逻辑
    /// </summary>
    public partial class IMBackupRestoreView : UserControl
    {
        public IMBackupRestoreView()
        {
            InitializeComponent();
            txt_empty.Text = Components.LanSer.GetString("devicePassword_tips_Select_Nobackup");
        }
    }
}
