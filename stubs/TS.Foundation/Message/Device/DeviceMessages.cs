// Stand-in for the maker's TS.Foundation library (outside code): the messages the device layer raises when a
// device comes, goes or is backed up. They carry what they are given; the device layer that would raise them
// is a stand-in, so only a test raises them.
namespace TS.Foundation.Message.Device
{
    public class DeviceMessage
    {
        public string DeviceID { get; set; }
    }

    public class DeviceNormalConnectSuccessMessage : DeviceMessage
    {
        public bool IsLocked { get; set; }
    }

    public class DeviceNormalDisconnectSuccessMessage : DeviceMessage
    {
    }

    public class DeviceDfuConnectSuccessMessage : DeviceMessage
    {
    }

    public class DeviceDfuDisconnectSuccessMessage : DeviceMessage
    {
    }

    public class DeviceRecoveryConnectSuccessMessage : DeviceMessage
    {
    }

    public class DeviceRecoveryDisconnectSuccessMessage : DeviceMessage
    {
    }

    public class DeviceTrustConnectStartMessage : DeviceMessage
    {
    }

    public class DeviceTrustConnectFinishMessage : DeviceMessage
    {
        public bool IsTrusted { get; set; }
        public bool IsLocked { get; set; }
    }

    /// <summary>A backup began writing into <see cref="Folder"/>.</summary>
    public class DeviceBackupBeginMessage : DeviceMessage
    {
        public string Folder { get; set; }
    }

    /// <summary>One file of a running backup was written.</summary>
    public class DeviceBackupDidBackupFileMessage : DeviceMessage
    {
        /// <summary>The file's path under the backup root, beginning with the device's folder.</summary>
        public string LocalFileName { get; set; }
        /// <summary>The file's domain path on the device.</summary>
        public string DeviceFileName { get; set; }
    }

    public class DeviceBackingUpProgressMessage : DeviceMessage
    {
        /// <summary>Percent done, 0 to 100.</summary>
        public double Progress { get; set; }
    }

    public class DeviceRestoreProgressMessage : DeviceMessage
    {
        /// <summary>Percent done, 0 to 100.</summary>
        public double ProgressValue { get; set; }
    }
}
