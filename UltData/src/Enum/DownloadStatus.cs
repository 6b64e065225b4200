namespace UltData.Enum
{
    public enum DownloadStatus
    {
        Downloading,
        Completed,
        Failed
    }
}
