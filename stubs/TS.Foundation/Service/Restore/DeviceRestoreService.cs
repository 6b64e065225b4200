// Stand-in for the maker's TS.Service library (outside code): writing data back to a device. The iPhone is
// not here, so a restore always fails (-1).
using TS.Service.Core;
using TS.Service.Processor.Restore;

namespace TS.Service.Restore
{
    public interface IDeviceRestoreService
    {
        /// <summary>Runs <paramref name="processor"/> against its device; 0 on success.</summary>
        int Restore(MessageRestoreProcessor processor, IProgressor progressor);
        void Stop();
    }

    public class DeviceRestoreService : IDeviceRestoreService
    {
        public int Restore(MessageRestoreProcessor processor, IProgressor progressor) => -1;

        public void Stop()
        {
        }
    }
}
