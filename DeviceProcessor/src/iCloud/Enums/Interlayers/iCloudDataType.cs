namespace DeviceProcessor.iCloud.Enums.Interlayers
{
    /// <summary>
    /// The kinds of iCloud data an analysis can download and read.
    /// </summary>
    public enum iCloudDataType
    {
        Disk,
        Photo,
        Contact,
        Note,
        Reminder,
        Calendar
    }
}
