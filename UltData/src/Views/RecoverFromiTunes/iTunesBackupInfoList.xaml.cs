/*
 * Code-behind for a list of iTunes backups whose DataContext is expected to be a
 * BackupBrowserViewModel. The Browse and Next buttons and a double-click on a row forward to that
 * view model. Next and double-click pass the grid's selected BackupFileInfoWrapper after sending
 * analytics events. Keyboard and mouse handlers keep each wrapper's IsSelected flag in step with
 * the grid's selection. On load it reports the backup count when the app is in FromiTunes mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UltData.Manager;
using UltData.ViewModels.Activity;
using UltData.ViewModels.RecoverFromiTunes;

namespace UltData.Views.RecoverFromiTunes
{
    /// <summary>
    /// iTunesBackupInfoList.xaml 的交互逻辑
    /// </summary>
    public partial class iTunesBackupInfoList : UserControl
    {
        public iTunesBackupInfoList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 备份文件夹浏览器点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonBrowser_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when DataContext is not a BackupBrowserViewModel.
            var vm = this.DataContext as BackupBrowserViewModel;
            vm?.ButtonBrowser_Click();
        }

        /// <summary>
        /// 因为是弹框，需要展示广告
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_iTunesList_Next(object sender, RoutedEventArgs e)
        {
            // The discount prompt is triggered before the view model check, so it runs even when
            // no view model is bound.
            DiscountDialogVM.FunctionClickShowDiscount();
            var vm = this.DataContext as BackupBrowserViewModel;
            if (vm != null)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.ClickNext, "");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.ClickNext, "Null");
                // The argument is null if nothing is selected or the selection is not a
                // BackupFileInfoWrapper.
                vm.ButtonView_Click(dg_BackupBrowser.SelectedItem as Model.BackupFileInfoWrapper);
            }
        }
        
        /// <summary>
        /// iTunes扫描列表双击下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dg_backupBrowse_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            var aa = e.GetPosition(dg);
            // Hit-tests the click point and walks up the visual tree. Only a double-click landing
            // inside a DataGridRow opens the backup; clicks on headers or empty space climb to the
            // root, where GetParent returns null and the loop ends.
            DependencyObject src = dg.InputHitTest(aa) as DependencyObject;
            while (src != null)
            {
                if (src is DataGridRow)
                {
                    BackupBrowserViewModel vm = this.DataContext as BackupBrowserViewModel;
                    if (vm == null)
                        break;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.ClickNext, "Null");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.DoubleClickBackup, "");
                    vm.ButtonView_Click(dg_BackupBrowser.SelectedItem as Model.BackupFileInfoWrapper);  //处理双击时触发事件
                    break;
                }
                else
                {
                    try
                    {
                        src = VisualTreeHelper.GetParent(src);

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }
        }
        
        private void Dg_BackupBrowser_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Navigation keys are arrows, Home, End, and Next/Prior (PageDown/PageUp). On key up,
            // after the grid has moved the selection, the newly selected item is flagged.
            if ((e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.Next || e.Key == Key.Prior))
            {
                var item = (sender as DataGrid)?.SelectedItem as Model.BackupFileInfoWrapper;
                if (item != null)
                    item.IsSelected = true;
            }
        }

        private void Dg_BackupBrowser_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // On key down, before the grid moves the selection, the outgoing item is unflagged, so
            // the flag follows the selection from row to row.
            if ((e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.Next || e.Key == Key.Prior))
            {
                var item = (sender as DataGrid)?.SelectedItem as Model.BackupFileInfoWrapper;
                if (item != null)
                    item.IsSelected = false;
            }
        }

        private void Dg_BackupBrowser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            // Clears the flag on the current selection before the click changes it. If nothing is
            // selected or the item is another type, the cast or dereference throws and the empty
            // catch ignores it.
            try
            {
                ((Model.BackupFileInfoWrapper)dg.SelectedItem).IsSelected = false;
            }
            catch { }
        }

        /// <summary>
        /// 加载完成时汇报GA - 用户来源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModels.MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromiTunes)
            {
                // Reads the BackupBrowserViewModel singleton rather than this control's
                // DataContext. The label is the backup count as text, such as "3", and is null
                // when BackedupFiles is null.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FromItunes, GAction.FromiTunes_ScanSuc, ViewModels.RecoverFromiTunes.BackupBrowserViewModel.Instance.ViewData.BackedupFiles?.Count.ToString());
            }
        }
    }
}
