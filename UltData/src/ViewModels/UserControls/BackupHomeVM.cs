/*
 * Drives the backup home page, which shows the connected device's model name and offers two
 * entries: starting a backup recovery or opening the backup history. The name is refreshed when
 * the page loads and on every device connect or disconnect. Backup puts MainViewModel into backup
 * mode before asking RecoveryModeVM to show its view, and StartNow picks one of the two entries
 * from its flag.
 */
using UltData.Helper;
using TS.ControlLibV2.Commands;
using TS.MvvmLight.Command;
using System.Windows;
using UltData.Enum;
using UltData.Manager;
using UltData.ViewModels.RecoverFromDevice;

namespace UltData.ViewModels.UserControls
{
    public class BackupHomeVM : AppService.VVM.ViewModelBase
    {
        private static readonly object _lockObj = new object();
        private static BackupHomeVM _instance = null;
        public static BackupHomeVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                            _instance = new BackupHomeVM();
                    }
                }
                return _instance;
            }
        }
        private string _deviceName;
        /// <summary>
        /// Subscribes so that DeviceName follows connects and disconnects without reloading the
        /// page; each BackupHomeVM built adds its own pair of handlers.
        /// </summary>
        public BackupHomeVM()
        {
            DeviceManager.GetInstance().eventDeviceConnect += (TS.Foundation.Data.Device.IDeviceContext s) =>
            {
                DeviceName = DeviceManager.GetInstance().GetCurDeviceModel(3);
            };
            DeviceManager.GetInstance().eventDeviceDisconnect += (TS.Foundation.Data.Device.IDeviceContext s) =>
            {
                DeviceName = DeviceManager.GetInstance().GetCurDeviceModel(3);
            };
        }

        public string DeviceName
        {
            get => _deviceName;
            set
            {
                // There is no equality check, so every set raises a change, even when the name is
                // the same.
                _deviceName = value;
                RaisePropertyChanged(nameof(DeviceName));
            }
        }
        public RelayCommand LoadedCmd => new RelayCommand(Loaded);
        public RelayCommand BackupCmd => new RelayCommand(Backup);
        public RelayCommand HistoryCmd => new RelayCommand(History);
        public RelayCommand<bool> StartNowCmd => new RelayCommand<bool>(StartNow);
        private void Loaded()
        {
            DeviceName = DeviceManager.GetInstance().GetCurDeviceModel(3);
        }
        private void Backup()
        {
            // Mode and source flags are set before AutoShowView, so they are already in place when
            // that call runs.
            MainViewModel.Instance.ScanAppType = TS.Foundation.Data.Backup.BackupOptionType.None;
            MainViewModel.Instance.DataRecoveryMode = DataRecoveryMode.Backup;
            MainViewModel.Instance.IsFromiCloudHistory = false;
            ComRegisterHelper.CanUseFeatureAccountCenterV3(out string message);
            GALabel.GetInstance().HasDevice = DeviceManager.GetInstance().HasDevice();
            RecoveryModeVM.Instance.AutoShowView(true);
            GALabel.GetInstance().UserEntryFunctionalModules = "RecoverFromBackup";
            MainViewModel.Instance.TitleString.Value = "Backup";
            MainViewModel.Instance.IsTitleVisibilty = Visibility.Collapsed;
        }
        private void History()
        {
            MainViewModel.Instance.Switch(DevicePageToken.BackupHistoryView);
        }
        /// <summary>
        /// true starts a backup recovery, and false opens the history page.
        /// </summary>
        private void StartNow(bool isBackup)
        {
            if (isBackup)
                Backup();
            else
                History();
        }
    }
}
