// Stand-in for the maker's TS.Foundation library (outside code): what is known of a connected iPhone. The
// device layer that would fill it is a stand-in too, so a context exists only where a test hands one in.
namespace TS.Foundation.Data.Device
{
    public interface IDeviceContext
    {
        string DeviceID { get; }
        DeviceProperty Property { get; }
        DeviceMode Mode { get; }
        bool IsTrust { get; }
        bool IsLocked { get; }
        string DeviceType { get; }
        string DeviceName { get; }
        string NameWithType { get; }
    }

    public class DeviceContext : IDeviceContext
    {
        public string DeviceID { get; set; }
        public DeviceProperty Property { get; set; }
        public DeviceMode Mode { get; set; }
        public bool IsTrust { get; set; }
        public bool IsLocked { get; set; }
        public string DeviceType { get; set; }
        public string DeviceName { get; set; }
        public string NameWithType { get; set; }
    }

    /// <summary>The lockdown values of a device.</summary>
    public class DeviceProperty
    {
        public string UniqueDeviceID { get; set; }
        public string DeviceName { get; set; }
        public string ProductType { get; set; }
        public string ProductVersion { get; set; }
    }

    /// <summary>Free and total bytes of a device.</summary>
    public class DeviceDiskInfo
    {
        public long TotalDiskCapacity { get; set; }
        public long TotalDataAvailable { get; set; }
    }

    /// <summary>
    /// How a device is connected. The program was written against several versions of the library, so
    /// some states carry more than one name.
    /// </summary>
    public enum DeviceMode
    {
        Invalid,
        Normal,
        Recovery,
        DFU,
        Normal2,
        InActive,
        Android,
        AndroidWaitingUnlocked,
        None = Invalid,
        Unknown = Invalid,
        UnKnow = Invalid,
        iOS = Normal,
        Dfu = DFU
    }

    /// <summary>An app installed on a device, by the keys of its Info.plist.</summary>
    public class AppInfo
    {
        public string CFBundleIdentifier { get; set; }
        public string CFBundleVersion { get; set; }
    }

    public enum BackupPasswordOperation
    {
        SetPassword,
        VerifyPassword,
        RemovePassword
    }

    public enum RestoreAppType
    {
        WhatsApp,
        WeChat,
        LINE,
        Viber
    }

    /// <summary>Which parts of a backup a full restore writes back.</summary>
    [System.Flags]
    public enum DeviceRestoreTypeOptions
    {
    }
}
