// Stand-in for the maker's TS.Service library (outside code): the argument of the device service's events.
using System;
using TS.Foundation.Data.Device;

namespace TS.Service.Device.Message
{
    public class DeviceMessageBase : EventArgs
    {
        public IDeviceContext Context { get; set; }
    }
}
