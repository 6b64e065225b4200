using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AppService.Component;
using UltData.ViewModels.RecoverFromiTunes;

namespace UltData.Dialogs
{
    /// <summary>
    /// Searches every fixed disk for iTunes backups (folders holding a Manifest.plist) and lists
    /// the ones found, adding each to the backup list; closing the dialog stops the search.
    /// </summary>
    public partial class DiskScanningDialog : BaseWindow
    {
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

        public DiskScanningDialog()
        {
            InitializeComponent();
            btn_close.Content = Components.LanSer.GetString("btn_ok");
        }

        private async void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var token = _cancel.Token;
            var roots = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady).Select(d => d.RootDirectory.FullName).ToList();
            await Task.Run(() =>
            {
                foreach (var root in roots)
                {
                    Scan(root, token);
                }
            });
            pb_scanning.IsIndeterminate = false;
        }

        private void Scan(string dir, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }
            try
            {
                if (File.Exists(Path.Combine(dir, "Manifest.plist")))
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lb_found.Items.Add(dir);
                        BackupBrowserViewModel.Instance.AddBackupToList(dir, false, false);
                    }));
                    return;
                }
                foreach (var sub in Directory.GetDirectories(dir))
                {
                    Scan(sub, token);
                }
            }
            catch (Exception)
            {
                // Folders the user may not read are skipped.
            }
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            _cancel.Cancel();
        }
    }
}
