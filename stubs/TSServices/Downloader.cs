// Stand-in for the maker's downloader (outside code): downloads one file at a time with the .NET HTTP
// client from the address given, resuming a partly written file and reconnecting after network
// errors.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace TS.Downloader
{
    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public long BytesReceived { get; internal set; }
        public long TotalBytes { get; internal set; }
        public double ProgressPercentage { get; internal set; }
        /// <summary>Bytes a second since the previous report.</summary>
        public double Speed { get; internal set; }
    }

    public class BlockDownloadClient : IDisposable
    {
        private readonly object _lock = new object();
        private CancellationTokenSource _current;

        public static BlockDownloadClient Instance { get; } = new BlockDownloadClient();

        /// <summary>Milliseconds to wait for the server to answer or send more data.</summary>
        public int Timeout { get; set; } = 30000;

        /// <summary>How often to reconnect after a network error; -1 has no limit.</summary>
        public int AutoReconnectTimes { get; set; }

        public bool IsDownloading
        {
            get { lock (_lock) return _current != null; }
        }

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event AsyncCompletedEventHandler DownloadFileCompleted;

        /// <summary>
        /// Starts downloading <paramref name="url"/> to <paramref name="fileName"/> (by default the
        /// address's file name) in <paramref name="saveFolder"/>; a file already there is resumed.
        /// </summary>
        public void DownloadFileAsync(string url, string saveFolder, string fileName = null)
        {
            var cancel = new CancellationTokenSource();
            lock (_lock)
            {
                if (_current != null) throw new InvalidOperationException("A download is running.");
                _current = cancel;
            }
            var path = Path.Combine(saveFolder, string.IsNullOrEmpty(fileName) ? Path.GetFileName(new Uri(url).LocalPath) : fileName);
            Task.Run(async () =>
            {
                Exception error = null;
                try
                {
                    Directory.CreateDirectory(saveFolder);
                    await DownloadWithRetries(url, path, cancel);
                }
                catch (Exception e) when (!cancel.IsCancellationRequested)
                {
                    error = e;
                }
                catch (Exception)
                {
                }
                // Stopping can run this inline, before Dispose reports the end: a stopped download ends as cancelled.
                Finish(cancel, error, cancel.IsCancellationRequested);
            });
        }

        /// <summary>Stops the running download; it ends as cancelled.</summary>
        public void Dispose()
        {
            CancellationTokenSource cancel;
            lock (_lock) cancel = _current;
            if (cancel == null) return;
            cancel.Cancel();
            Finish(cancel, null, true);
        }

        /// <summary>Reports the end of the download <paramref name="cancel"/> belongs to, once.</summary>
        private void Finish(CancellationTokenSource cancel, Exception error, bool cancelled)
        {
            lock (_lock)
            {
                if (_current != cancel) return;
                _current = null;
            }
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, cancelled, null));
        }

        private async Task DownloadWithRetries(string url, string path, CancellationTokenSource cancel)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    await Download(url, path, cancel);
                    return;
                }
                catch (Exception e) when ((e is IOException || e is HttpRequestException || e is TaskCanceledException) && !(e is ServerAnswerException)
                    && !cancel.IsCancellationRequested && (AutoReconnectTimes < 0 || attempt < AutoReconnectTimes))
                {
                    await Task.Delay(1000, cancel.Token);
                }
            }
        }

        private async Task Download(string url, string path, CancellationTokenSource cancel)
        {
            long have = File.Exists(path) ? new FileInfo(path).Length : 0;
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Timeout) })
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                if (have > 0) request.Headers.Range = new RangeHeaderValue(have, null);
                using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new ServerAnswerException("The server answered " + (int)response.StatusCode + " for " + url);
                    bool resumed = response.StatusCode == System.Net.HttpStatusCode.PartialContent;
                    long received = resumed ? have : 0;
                    long total = received + (response.Content.Headers.ContentLength ?? 0);
                    var clock = Stopwatch.StartNew();
                    long reported = received;
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = new FileStream(path, resumed ? FileMode.Append : FileMode.Create, FileAccess.Write))
                    {
                        var buffer = new byte[81920];
                        int read;
                        while ((read = await ReadWithTimeout(input, buffer, cancel.Token)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read, cancel.Token);
                            received += read;
                            if (clock.ElapsedMilliseconds >= 500)
                            {
                                Report(received, total, (received - reported) * 1000.0 / clock.ElapsedMilliseconds, cancel);
                                reported = received;
                                clock.Restart();
                            }
                        }
                    }
                    Report(received, Math.Max(total, received), 0, cancel);
                }
            }
        }

        private async Task<int> ReadWithTimeout(Stream input, byte[] buffer, CancellationToken token)
        {
            using (var wait = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                wait.CancelAfter(Timeout);
                var read = input.ReadAsync(buffer, 0, buffer.Length, wait.Token);
                if (await Task.WhenAny(read, Task.Delay(-1, wait.Token)) != read)
                    throw new IOException("No data for " + Timeout + " ms");
                return await read;
            }
        }

        private void Report(long received, long total, double speed, CancellationTokenSource cancel)
        {
            lock (_lock)
            {
                if (_current != cancel) return;
            }
            DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs
            {
                BytesReceived = received,
                TotalBytes = total,
                ProgressPercentage = total > 0 ? received * 100.0 / total : 0,
                Speed = speed,
            });
        }

        /// <summary>The server refused the file; reconnecting would not help.</summary>
        private sealed class ServerAnswerException : HttpRequestException
        {
            public ServerAnswerException(string message) : base(message)
            {
            }
        }
    }
}
