namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// Where an analysis reads its data from.
    /// </summary>
    public enum DeviceType
    {
        iCloud
    }
}
