namespace UltData.Enum
{
    public enum CloseFmiType
    {
        Default,
        RemoveBackupPassword
    }
}
