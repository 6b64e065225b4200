/*
 * Code-behind for the step guiding the device into recovery mode, whose unload handler runs
 * UnLoadedUnListeningCommand on the DataContext's SystemRepairVM.
 */
namespace UltData.Views.SystemRepair {
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.ViewModels;

    public partial class LeadToRecoveryView : UserControl {
        public LeadToRecoveryView() {
            this.InitializeComponent();

            this.Unloaded += this.LeadToRecoveryView_Unloaded;
        }

        /// <summary>
        /// The command receives null as its parameter, as in the other repair-step views.
        /// </summary>
        private void LeadToRecoveryView_Unloaded(object sender, RoutedEventArgs e) {
            (this.DataContext as SystemRepairVM).UnLoadedUnListeningCommand.Execute(null);
        }
    }
}
