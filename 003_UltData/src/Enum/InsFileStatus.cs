using System;

namespace UltData.Enum
{
    /// <summary>
    /// Values keep declaration order, so NotDownload is the default (0).
    /// </summary>
    public enum InsFileStatus
    {
        NotDownload,
        Downloading,
        DownloadSuccess,
        DownloadFailed,
        FileExpired,
        NetworkError,
        LackOfSpace
    }
}
