namespace UltData.Enum
{
    /// <summary>
    /// Check state of an item or group; None (0) is the default and is treated like UnSelect.
    /// </summary>
    public enum DataSelectedType
    {
        None,
        UnSelect,
        PartSelect,
        AllSelect,
        Valid
    }
}
