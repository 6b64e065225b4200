using System.Collections.Generic;

namespace UltData.Manager
{
    /// <summary>
    /// AllDevices.dat beside the program: every device ever connected, in the order first seen.
    /// </summary>
    public class AllDevicesList
    {
        public List<DeviceRecord> devices { get; set; }
    }

    /// <summary>A device's id and its 1-based place in the list.</summary>
    public class DeviceRecord
    {
        public string device { get; set; }

        public int index { get; set; }
    }
}
