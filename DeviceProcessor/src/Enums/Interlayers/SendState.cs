namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// Whether a message still stands or was deleted.
    /// </summary>
    public enum SendState
    {
        Normal,
        Deleted,
        Delete = Deleted
    }
}
