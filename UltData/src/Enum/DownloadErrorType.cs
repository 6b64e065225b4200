namespace UltData.Enum
{
    public enum DownloadErrorType
    {
        NetworkError,
        LackOfSpace,
        NoPermissions
    }
}
