/*
 * Code-behind for the firmware verification screen, which runs UnLoadedUnListeningCommand on the
 * SystemRepairVM in its DataContext when unloaded, matching the other repair-step views.
 */
namespace UltData.Views.SystemRepair {
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.ViewModels;

    /// <summary>
    /// FirmwareVerifyView.xaml 的交互逻辑
    /// </summary>
    public partial class FirmwareVerifyView : UserControl {

        public FirmwareVerifyView() {
            InitializeComponent();

            // The subscription is made after InitializeComponent, so it is in place before the
            // control can be loaded and unloaded.
            this.Unloaded += this.FirmwareVerifyView_Unloaded;
        }

        private void FirmwareVerifyView_Unloaded(object sender, RoutedEventArgs e) {
            (this.DataContext as SystemRepairVM).UnLoadedUnListeningCommand.Execute(null);
        }
    }
}
