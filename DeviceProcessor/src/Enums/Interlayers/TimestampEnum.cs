namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// The unit of a stored timestamp.
    /// </summary>
    public enum TimestampEnum
    {
        Second,
        Millsecond,
        /// <summary>Apple's times, in seconds.</summary>
        AppleMilliSeconds
    }
}
