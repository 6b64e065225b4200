/*
 * Code-behind for choosing the firmware path. On load it asks the singleton SystemRepairVM to
 * refresh firmware information unless a firmware update already succeeded, then clears its
 * IsDownLoadPage flag. The download button probes a fixed folder by creating it if needed and
 * writing and deleting a throwaway file, with any exception caught and ignored.
 */
namespace UltData.Views.SystemRepair {
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using TS.Common.Helper;
    using global::UltData.Helper;
    using global::UltData.ViewModels;

    /// <summary>
    /// Repair_Select_Frimware_Path.xaml 的交互逻辑
    /// </summary>
    public partial class Repair_Select_Frimware_Path : UserControl {
        public Repair_Select_Frimware_Path() {
            this.InitializeComponent();
        }
        private void Btn_Download_Firmware_Click(object sender, RoutedEventArgs e) {
            DiskHelper.GetSpecifyDirectoryFreeSpace("F:\\Frimware");


            try {
                string text = "F:\\Frimware";
                if (!Directory.Exists(text)) {
                    Directory.CreateDirectory(text);
                }

                // A new GUID as the file name keeps the probe from touching existing files; the
                // file is created with a one-byte buffer, flushed, closed and deleted at once.
                string path = Path.Combine(text, Guid.NewGuid().ToString());
                FileStream fileStream = File.Create(path, 1);
                fileStream.Flush();
                fileStream.Close();
                File.Delete(path);
            } catch {
            }


        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // The refresh is skipped once UpdateFirmwareSucceed is true, keeping the firmware
            // information already obtained.
            if (!SystemRepairVM.Instance.UpdateFirmwareSucceed) {
                SystemRepairVM.Instance.RefreshFirmwareInfo.Execute(null);
            }

            // Runs whether or not the refresh happened, so this page always reports that it is not
            // the download page.
            SystemRepairVM.Instance.IsDownLoadPage = false;
        }
    }
}
