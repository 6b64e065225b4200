namespace UltData.Enum
{
    /// <summary>
    /// Where recovered data goes; the Save variants are the wording used for backups and history.
    /// </summary>
    public enum RecoverType
    {
        PC,
        Device,
        SavePC,
        SaveDevice
    }
}
