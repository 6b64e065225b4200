/*
 * Event data for a finished download: the local file, bytes downloaded against the total, elapsed
 * time and any exception. The setters are private, so every value is fixed by the constructor.
 */
using System;
using System.IO;

namespace UltData.Helper
{
    public class DownloadCompletedEventArgs : EventArgs
    {

        public long DownloadedSize { get; private set; }

        public long TotalSize { get; private set; }

        public Exception Error { get; private set; }

        public TimeSpan TotalTime { get; private set; }

        public FileInfo DownloadedFile { get; private set; }

        public DownloadCompletedEventArgs(FileInfo downloadedFile, long downloadedSize, long totalSize, TimeSpan totalTime, Exception ex)
        {
            this.DownloadedFile = downloadedFile;
            this.DownloadedSize = downloadedSize;
            this.TotalSize = totalSize;
            this.TotalTime = totalTime;
            this.Error = ex;
        }

    }
}
