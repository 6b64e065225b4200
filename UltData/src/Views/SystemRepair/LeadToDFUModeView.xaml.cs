/*
 * Code-behind for the step guiding the device into DFU mode; on unload it executes the
 * SystemRepairVM command UnLoadedUnListeningCommand from its DataContext.
 */
namespace UltData.Views.SystemRepair {
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.ViewModels;

    public partial class LeadToDFUModeView : UserControl {
        public LeadToDFUModeView() {
            InitializeComponent();

            this.Unloaded += this.LeadToDFUModeView_Unloaded;
        }

        private void LeadToDFUModeView_Unloaded(object sender, RoutedEventArgs e) {
            (this.DataContext as SystemRepairVM).UnLoadedUnListeningCommand.Execute(null);
        }
    }
}
