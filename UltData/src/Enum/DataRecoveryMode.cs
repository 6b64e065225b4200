namespace UltData.Enum
{
    public enum DataRecoveryMode
    {
        None,
        FromDevice,
        FromiTunes,
        FromiCloud,
        SystemRepair,
        IMBackupRestore,
        Backup,
        History,
        FormatConvert
    }
}
