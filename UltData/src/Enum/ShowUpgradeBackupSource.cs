namespace UltData.Enum
{
    /// <summary>
    /// Which chat-app restore led to the upgrade page, for its GA label.
    /// </summary>
    public enum ShowUpgradeBackupSource
    {
        None,
        WhatsApp_Restore,
        Line_Restore,
        Viber_Restore,
        WeChat_Restore
    }
}
