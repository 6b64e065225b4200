/*
 * Carries a download's URL and its new DownloadFileStatus to event handlers.
 */
using System;
using UltData.Enum;

namespace UltData.CustomizeEventArgs
{
    public class DownloadChangedEventArgs : EventArgs
    {
        public String Url { get; set; }

        public DownloadFileStatus Status { get; set; }
    }
}
