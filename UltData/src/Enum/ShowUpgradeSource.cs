namespace UltData.Enum
{
    public enum ShowUpgradeSource
    {
        ClickRecover,
        DoubleClick,
        ClickRepair,
        ClickUnlock,
        ClickRestore,
        ClickExitRecovery,
        Auto_ScanCompleted,
        Auto_ScanStopped
    }
}
