/*
 * Code-behind for the main system-repair container; when it unloads it executes
 * UnLoadedUnListeningCommand on the SystemRepairVM taken from its DataContext.
 */
namespace UltData.Views.SystemRepair {
    using System.Windows;
    using System.Windows.Controls;
    using global::UltData.Helper;
    using global::UltData.ViewModels;

    /// <summary>
    /// SystemRepairMain.xaml 的交互逻辑
    /// </summary>
    public partial class SystemRepairMain : UserControl {


        public SystemRepairMain() {
            this.InitializeComponent();
            // The handler is attached in the constructor rather than in XAML, unlike the sibling
            // views that use named Loaded handlers.
            this.Unloaded += SystemRepairMain_Unloaded;
        }

        private void SystemRepairMain_Unloaded(object sender, RoutedEventArgs e) {
            (this.DataContext as SystemRepairVM).UnLoadedUnListeningCommand.Execute(null);
        }
    }
}
