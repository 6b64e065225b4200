namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// A reminder's priority; None when it has none.
    /// </summary>
    public enum ReminderPriority
    {
        None,
        High,
        Middle
    }
}
