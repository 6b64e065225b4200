using TS.Foundation.Data.Device;
using UltData.Manager;

namespace UltData.Helper
{
    /// <summary>
    /// Records whether a device has connected in normal mode since the device watch started. The
    /// repair's driver watch against error 4013 is skipped for such a device.
    /// </summary>
    public class DeviceStateRecoderFor4013Helper
    {
        public static DeviceStateRecoderFor4013Helper Instance { get; } = new DeviceStateRecoderFor4013Helper();

        public bool IsHaveDeviceNormal { get; private set; }

        public void Init()
        {
            DeviceManager.GetInstance().eventDeviceConnect -= DeviceConnected;
            DeviceManager.GetInstance().eventDeviceConnect += DeviceConnected;
        }

        private void DeviceConnected(IDeviceContext device)
        {
            if (device.Mode == DeviceMode.Normal)
            {
                IsHaveDeviceNormal = true;
            }
        }
    }
}
