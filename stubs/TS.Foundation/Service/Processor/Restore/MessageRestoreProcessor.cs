// Stand-in for the maker's TS.Service library (outside code): what a message restore writes to a device.
// It holds what it is given; the restore service that would run it is a stand-in.
using System.Collections.Generic;
using TS.Foundation.Data.Device;
using TS.Foundation.Data.Message;
using TS.Service.Backup;

namespace TS.Service.Processor.Restore
{
    public class MessageRestoreProcessor
    {
        private readonly ApplicationContext _context;
        private readonly BackupEditer _editer;
        private readonly List<MessageInfoWrapper> _items;
        /// <summary>Where the device's backup is kept while it is edited.</summary>
        private readonly string _backupPath;
        private IDeviceContext _device;

        public MessageRestoreProcessor(ApplicationContext context, BackupEditer editer, List<MessageInfoWrapper> items, string backupPath)
        {
            _context = context;
            _editer = editer;
            _items = items;
            _backupPath = backupPath;
        }

        public void SetCurrentDevice(IDeviceContext device)
        {
            _device = device;
        }
    }
}
