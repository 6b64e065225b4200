namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// A chat with one contact, a group, or a session read whole from a database.
    /// </summary>
    public enum SessionType
    {
        Single,
        Group,
        Db
    }
}
