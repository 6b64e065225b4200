using System;

namespace UltData.Manager
{
    public delegate void DownloadStaredEventHandler(object sender, EventArgs e);

    /// <summary>
    /// Progress arguments use the TS.Downloader type rather than one declared here.
    /// </summary>
    public delegate void DownloadProgressEventHandler(object sender, TS.Downloader.DownloadProgressChangedEventArgs e);

    public delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedEventArgs e);

    public delegate void DownloadCancelEventHandler(object sender, EventArgs e);
}
