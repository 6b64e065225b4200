/*
 * Code-behind for the firmware download screen; its only own logic forwards the Unloaded event to
 * the SystemRepairVM held in DataContext.
 */
namespace UltData.Views.SystemRepair {
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.ViewModels;
    public partial class FirmwareDownLoadView : UserControl {
        public FirmwareDownLoadView() {
            this.InitializeComponent();

            this.Unloaded += this.FirmwareDownLoadView_Unloaded;
        }

        /// <summary>
        /// The DataContext is cast to SystemRepairVM and its UnLoadedUnListeningCommand is executed
        /// with a null parameter.
        /// </summary>
        private void FirmwareDownLoadView_Unloaded(object sender, RoutedEventArgs e) {
            (this.DataContext as SystemRepairVM).UnLoadedUnListeningCommand.Execute(null);
        }
    }
}
