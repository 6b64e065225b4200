using System;

namespace UltData.Enum
{
    /// <summary>
    /// Values keep declaration order, so NotDownload is the default (0). UnSelected marks an
    /// iCloud file that is not chosen for download.
    /// </summary>
    public enum DownloadFileStatus
    {
        NotDownload,
        Downloading,
        DownloadSuccess,
        DownloadFailed,
        FileExpired,
        NetworkError,
        LackOfSpace,
        UnSelected
    }
}
