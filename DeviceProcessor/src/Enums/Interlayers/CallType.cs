namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// The kind of call a call message records.
    /// </summary>
    public enum CallType
    {
        None
    }
}
