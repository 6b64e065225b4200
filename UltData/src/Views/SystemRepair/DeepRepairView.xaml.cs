/*
 * Code-behind for a system-repair screen whose one added behavior runs the shared SystemRepairVM's
 * UnLoadedUnListeningCommand when the control leaves the visual tree.
 */
namespace UltData.Views.SystemRepair {
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.ViewModels;
    public partial class DeepRepairView : UserControl {
        public DeepRepairView() {
            this.InitializeComponent();

            // Unloaded is hooked once in the constructor, so the command runs on every unload of
            // this instance.
            this.Unloaded += this.DeepRepairView_Unloaded;
        }

        private void DeepRepairView_Unloaded(object sender, RoutedEventArgs e) {
            (this.DataContext as SystemRepairVM).UnLoadedUnListeningCommand.Execute(null);
        }
    }
}
