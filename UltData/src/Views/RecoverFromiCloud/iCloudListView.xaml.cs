/*
 * Code-behind for the iCloud backup list view: it loads the XAML layout, then sends a
 * RecoverFromiCloud report through SendGAManager each time an instance is constructed.
 */
using System.Windows.Controls;
using UltData.Manager;

namespace UltData.Views.RecoverFromiCloud
{
    /// <summary>
    /// iCloudListView.xaml 的交互逻辑
    /// </summary>
    public partial class iCloudListView : UserControl
    {
        public iCloudListView()
        {
            InitializeComponent();
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.iCloudBackupList, "NoiCloudBackup");
        }


    }
}
