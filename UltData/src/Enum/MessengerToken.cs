namespace UltData.Enum
{
    /// <summary>
    /// Messenger token: the found-file count of a data type changed.
    /// </summary>
    public enum MessengerToken
    {
        DataManageFindFileCount
    }
}
