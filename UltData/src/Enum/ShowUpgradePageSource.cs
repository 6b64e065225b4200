namespace UltData.Enum
{
    public enum ShowUpgradePageSource
    {
        Recovery,
        Preview,
        Repair,
        Restore
    }
}
