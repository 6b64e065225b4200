/*
 * Code-behind for the repair screen, adding a Done-button handler that calls DoneBtnClick on the
 * SystemRepairVM in DataContext.
 */
namespace UltData.Views.SystemRepair {
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.ViewModels;

    /// <summary>
    /// RepairView.xaml 的交互逻辑
    /// </summary>
    public partial class RepairView : UserControl {
        public RepairView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The DataContext is expected to be a SystemRepairVM; the click is passed on without
        /// arguments.
        /// </summary>
        private void Button_Click_Done(object sender, RoutedEventArgs e) {
            (this.DataContext as SystemRepairVM).DoneBtnClick();
        }
    }
}
