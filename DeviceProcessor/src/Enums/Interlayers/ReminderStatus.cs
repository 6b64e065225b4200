namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// Whether a reminder is done.
    /// </summary>
    public enum ReminderStatus
    {
        Incomplete,
        Complete
    }
}
