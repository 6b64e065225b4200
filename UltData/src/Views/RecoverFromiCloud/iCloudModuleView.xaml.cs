/*
 * Hosts the iCloud recovery entry view inside this control, which is bound to the iCloudModuleVM
 * singleton. On load it prepares iCloudCommonHelper with the owning window and attaches this
 * control as host. It then creates the entry view from the factory only while Content is still
 * empty. Any failure is logged and reported as a crash-rate analytics event instead of
 * propagating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AppService.Component;
using ICloudRecovery.Module.Hosting;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.Helper;
using UltData.Manager;

namespace UltData.Views.RecoverFromiCloud
{
    /// <summary>
    /// iCloudModuleView.xaml 的交互逻辑
    /// </summary>
    public partial class ICloudModuleView : UserControl
    {
        public ICloudModuleView()
        {
            InitializeComponent();
            this.DataContext = iCloudModuleVM.Instance;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                iCloudCommonHelper.PreInitialize(Window.GetWindow(this));
                iCloudCommonHelper.AttachHost(this);
                // Only set Content if not already resolved
                if (Content == null)
                {
                    Content = ICloudRecoveryEntryViewFactory.CreateEntryView();
                }
            }
            catch (Exception ex)
            {
                AppService.Component.Components.Logger?.Error(
                    "ICloudRecoveryEntryViewFactory.CreateEntryView failed", ex);
                try
                {
                    // The label is the exception type name, for example
                    // iCloudCreateEntryView_InvalidOperationException. The empty catch keeps a
                    // reporting failure from escaping the Loaded handler.
                    SendGAManager.GetInstance().SendGAReportAsyn(
                        GACategory.CrashRate,
                        "iCloudCommon",
                        "iCloudCreateEntryView_" + ex.GetType().Name);
                }
                catch { }
            }
        }
    }
}
