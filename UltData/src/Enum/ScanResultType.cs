namespace UltData.Enum
{
    public enum ScanResultType
    {
        Waiting,
        Scanning,
        Completed,
        Stopped,
        UserStop,
        Break
    }
}
