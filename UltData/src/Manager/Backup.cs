namespace UltData.Manager
{
    /// <summary>
    /// The step numbers that the usage reports of the backup functions send; 0 (the step of
    /// every other report) means none.
    /// </summary>
    public static class Backup
    {
        public static class BackupType
        {
            public const int SecureBackup = 1;
        }
    }
}
