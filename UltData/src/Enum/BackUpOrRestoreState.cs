namespace UltData.Enum
{
    /// <summary>
    /// ReadyToBackUp (0) is the state of a new page.
    /// </summary>
    public enum BackUpOrRestoreState
    {
        ReadyToBackUp,
        IsBackUp,
        BackupSuccess,
        BackUpFailed,
        ReadyToRestore,
        IsRestore,
        ReStoreSuccess,
        ReStoreFailed,
        ViewBackupHistory
    }
}
