// Stand-in for the maker's TS.Foundation library (outside code): the failures a device backup ends with;
// 0 is success and -1 a failure of no named kind.
namespace TS.Foundation.Data.Backup
{
    public enum EnumBackupError
    {
        InputPasswordError = 1,
        DeviceNotEnoughSpace,
        ComputerNotEnoughSpace,
    }
}
