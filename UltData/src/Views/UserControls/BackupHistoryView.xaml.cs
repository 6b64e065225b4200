/*
 * Backup history view bound to the BackupHistoryVM singleton, which sends an analytics report each
 * time it loads.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UltData.Manager;
using UltData.ViewModels.UserControls;

namespace UltData.Views.UserControls
{
    /// <summary>
    /// BackupHistoryView.xaml 的交互逻辑
    /// </summary>
    public partial class BackupHistoryView : UserControl
    {
        public BackupHistoryView()
        {
            InitializeComponent();
            this.DataContext = BackupHistoryVM.Instance;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // label1 carries the record count read at load time. With 3 records in
            // BackupHistoryVM, the label is "3".
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Backup_iPhone, null,
                Backup.BackupType.SecureBackup, GACategory.HistoricalBackup, GAction.ClickHistoricalBackup,
                new Dictionary<string, string>() { { "label1", BackupHistoryVM.Instance.Records.Count.ToString() } }, null);
        }
    }
}
