// Stand-in for the maker's TS.Service library (outside code): the hub that hands out the device, backup,
// restore and file services. Every service it hands out is a stand-in for the device layer, so none of them
// finds a device; the program registers one ApplicationContext at its start.
using TS.Service.Backup;
using TS.Service.Device;
using TS.Service.Restore;

namespace TS.Service
{
    public class ApplicationContext
    {
        private readonly AppService.Core.EventAggregator _eventAggregator = new AppService.Core.EventAggregator();
        private readonly DeviceService _deviceService = new DeviceService();
        private readonly BackupService _backupService = new BackupService();
        private readonly DeviceRestoreService _restoreService = new DeviceRestoreService();
        private readonly DeviceFileManager _fileManager = new DeviceFileManager();
        private readonly NativeDeviceManager _deviceManager = new NativeDeviceManager();
        private readonly BackupEditer _backupEditer = new BackupEditer();
        private readonly TS.Foundation.Data.Backup.iTunesBackupDecrypter _backupDecrypter;
        private readonly EnvFitManager _envFitManager = new EnvFitManager();

        public ApplicationContext()
        {
            _backupDecrypter = new TS.Foundation.Data.Backup.iTunesBackupDecrypter();
        }

        /// <summary>The event aggregator on which the services publish their messages.</summary>
        public AppService.Core.EventAggregator GetEventAggregator() => _eventAggregator;

        public IDeviceService GetDeviceService() => _deviceService;

        public IBackupService GetBackupService() => _backupService;

        public IDeviceRestoreService GetDeviceRestoreService() => _restoreService;

        public IFileManager GetFileManager() => _fileManager;

        public IDeviceManager GetDeviceManager() => _deviceManager;

        public IDeviceMediaManager GetDeviceMediaManager() => _deviceManager;

        /// <summary>The native HEIC decoder is not here; the program then converts through its command-line tool.</summary>
        public IHeicConverter GetHeicConverter() => null;

        public BackupEditer GetBackupEditer() => _backupEditer;

        public TS.Foundation.Data.Backup.iTunesBackupDecrypter GetBackupDecrypter() => _backupDecrypter;

        public EnvFitManager GetEnvFitManager() => _envFitManager;

        /// <summary>Starts the native iTunes tools; the stand-in has none to start, so it reports success (0).</summary>
        public int iTunesToolInitializer() => 0;
    }

    /// <summary>Checks and mends the PC's Apple drivers and services; the stand-in has none to check.</summary>
    public class EnvFitManager
    {
        public void Load()
        {
        }

        public void FitEnv()
        {
        }
    }
}
