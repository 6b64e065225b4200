// Stand-in for the maker's TS.Service library (outside code): the device backup service and the editor of
// backups. Backing up reads the iPhone, which is not here, so a backup always fails (-1).
using TS.Foundation.Data.Device;
using TS.Service.Core;

namespace TS.Service.Backup
{
    public interface IBackupService
    {
        void SetCurrentDevice(IDeviceContext device);
        /// <summary>Backs the current device up into <paramref name="path"/>; 0 on success.</summary>
        int Backup(IProgressor progressor, uint options, string path, DeviceDiskInfo deviceSpace);
        void Stop();
    }

    public class BackupService : IBackupService
    {
        private IDeviceContext _device;

        public void SetCurrentDevice(IDeviceContext device)
        {
            _device = device;
        }

        public int Backup(IProgressor progressor, uint options, string path, DeviceDiskInfo deviceSpace) => -1;

        public void Stop()
        {
        }
    }

    /// <summary>Writes records into a device backup before it is restored; used by the restore processors.</summary>
    public class BackupEditer
    {
    }
}
