/*
 * Drives the shared BlockDownloadClient for one download at a time and turns its callbacks into
 * this class's started, progress, completed and cancelled handlers. StartDownload disposes any
 * earlier transfer, rewires the two client events and starts the async download. The completion
 * handler acts once per start: it detaches the events, records the outcome in the
 * DownloadResultMgr singleton and raises either cancelled or completed. A failed download reports
 * ErrorCode -2 for network-type exceptions and -1 for anything else.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Sockets;
using System.Net;
using TS.Downloader;

namespace UltData.Manager
{
    public class DownloadManager
    {
        internal DownloadStaredEventHandler DownloadStaredEvent;
        internal DownloadProgressEventHandler DownloadProgressEvent;
        internal DownloadCompletedEventHandler DownloadCompletedEvent;
        internal DownloadCancelEventHandler DownloadCancelledEvent;

        public bool IsDownloading
        {
            get
            {
                bool isDownloading = false;
                if (_downloadObj != null)
                {
                    isDownloading = _downloadObj.IsDownloading;
                }
                return isDownloading;
            }
        }

        /// <summary>
        /// Assigned from BlockDownloadClient.Instance, so the Timeout and AutoReconnectTimes set in
        /// the constructor apply to that object.
        /// </summary>
        private BlockDownloadClient _downloadObj = TS.Downloader.BlockDownloadClient.Instance;

        /// <summary>
        /// Set to false at each start and to true by the first completion callback; together with
        /// the lock, this stops a second callback for the same download from raising events twice.
        /// </summary>
        private volatile bool _isCompleted;
        private readonly object _lock = new object();

        public DownloadManager()
        {
            // Timeout is given in milliseconds: 30000 for 30 s.
            _downloadObj.Timeout = 30000;//30s
            _downloadObj.AutoReconnectTimes = -1;
        }

        public void StartDownload(string saveFolder, string remotePath, string fileName = null)
        {
            try
            {
                _isCompleted = false;
                // Disposes whatever the client was doing before the new transfer begins;
                // StopDownload uses the same call.
                _downloadObj.Dispose();

                // Removing before adding keeps exactly one subscription of each handler, even when
                // StartDownload is called repeatedly.
                _downloadObj.DownloadProgressChanged -= OnDownloadProgressChanged;
                _downloadObj.DownloadFileCompleted -= OnDownloadFileCompleted;

                _downloadObj.DownloadProgressChanged += OnDownloadProgressChanged;
                _downloadObj.DownloadFileCompleted += OnDownloadFileCompleted;

                _downloadObj.DownloadFileAsync(remotePath, saveFolder, fileName);

                // Raised right after the async call returns, not when data arrives; any exception
                // during setup is only logged, and no event is raised.
                DownloadStaredEvent?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                UltData.Helper.LogHelper.WriteLog("Start Download：" + ex.Message, ex);
            }
        }

        void OnDownloadProgressChanged(object sender, TS.Downloader.DownloadProgressChangedEventArgs e)
        {
            DownloadProgressEvent?.Invoke(sender, e);
        }

        void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            lock (_lock)
            {
                // Ignores a repeated completion notice; only the first one after a start does
                // anything.
                if (_isCompleted)
                {
                    return;
                }

                _isCompleted = true;

                // The error is stored for every outcome, including cancellation, while Success is
                // set only in the two branches that are not cancellation.
                DownloadResultMgr.Instance.Error = e.Error;

                _downloadObj.DownloadProgressChanged -= OnDownloadProgressChanged;
                _downloadObj.DownloadFileCompleted -= OnDownloadFileCompleted;

                if (e.Cancelled)
                {
                    DownloadCancelledEvent?.Invoke(this, EventArgs.Empty);
                }
                else if (e.Error == null)
                {
                    DownloadResultMgr.Instance.Success = true;

                    DownloadCompletedEventArgs args = new DownloadCompletedEventArgs();
                    args.IsSuccess = true;
                    DownloadCompletedEvent?.Invoke(this, args);
                }
                else
                {
                    DownloadResultMgr.Instance.Success = false;
                    DownloadCompletedEventArgs args = new DownloadCompletedEventArgs();
                    args.IsSuccess = false;

                    try
                    {
                        UltData.Helper.LogHelper.WriteLog(string.Format("Download Fail: {0}, Code: {1}", e?.Error?.InnerException?.ToString(), e?.Error?.HResult));
                    }
                    catch (Exception ex)
                    {
                        UltData.Helper.LogHelper.WriteLog("Download Fail Exception: " + ex.ToString());
                    }

                    // For example, a WebException, or an exception whose InnerException is a
                    // SocketException, gives -2; an exception of any other type at both levels
                    // gives -1.
                    args.ErrorCode = e?.Error is HttpRequestException
                            || e?.Error is SocketException
                            || e?.Error is WebException
                            || e?.Error?.InnerException is HttpRequestException
                            || e?.Error?.InnerException is SocketException
                            || e?.Error?.InnerException is WebException
                        ? -2 : -1;

                    DownloadCompletedEvent?.Invoke(this, args);
                }
            }
        }

        public void StopDownload()
        {
            if (_downloadObj != null)
            {
                _downloadObj.Dispose();
            }
        }
    }

    public class DownloadCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; set; }
        public int ErrorCode { get; set; }
    }

    /// <summary>
    /// Process-wide holder of the last download's outcome, created lazily in Instance with
    /// double-checked locking.
    /// </summary>
    internal class DownloadResultMgr
    {
        #region -- Singleton --
        private static readonly object _lock = new object();
        private static DownloadResultMgr _instance;

        public bool Success { get; set; }
        public Exception Error { get; set; }

        public static DownloadResultMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DownloadResultMgr();
                        }
                    }
                }
                return _instance;
            }
        }

        private DownloadResultMgr()
        {

        }
        #endregion
    }
}
