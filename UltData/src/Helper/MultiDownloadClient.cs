/*
 * Downloads one HTTP file to disk on a background thread and resumes from a partly written file.
 * DownloadFileAsync starts a thread that runs DownloadFile, unless an earlier thread is still
 * alive. DownloadFile sends a GET with a browser-style User-Agent built from the OS version read
 * through WMI, and adds a Range header when the target already holds bytes. It writes the body to
 * the file and raises DownloadFileCompleted. Dispose sets the cancel flag before aborting the
 * thread, so the worker's catch reports a cancellation rather than an error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UltData.Helper
{
    /// <summary>
    /// Http文件下载(支持文件下载进度显示)
    /// </summary>
    public class MultiDownloadClient : IDisposable
    {
        /// <summary>
        /// 获取文件保存物理路径(包含完整的文件名)
        /// </summary>
        public string FilePath { get; private set; }
        /// <summary>
        /// 下载是否取消
        /// </summary>
        public bool IsCanceled
        {
            get
            {
                // The flag is a long accessed through Interlocked, so Dispose can set it on the
                // caller's thread and the worker thread can read it in its catch, with both sides
                // seeing a consistent value.
                return Interlocked.Read(ref _isCanceled) == 1;
            }
            private set
            {
                Interlocked.Exchange(ref _isCanceled, value ? 1 : 0);
            }
        }

        /// <summary>
        /// 下载进度改变事件
        /// </summary>
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        ///下载文件完成-事件 
        ///<para>该事件在后台线程执行，如需操作主线程请使用控件的Invoke方法！</para> 
        /// </summary>
        public event AsyncCompletedEventHandler DownloadFileCompleted;

        /// <summary>
        /// 下载超时时间(单位：毫秒，默认值：30秒)
        /// </summary>
        public int Timeout
        {
            // Read on every DownloadFile call and applied as HttpClient.Timeout, so a change takes
            // effect from the next download.
            get;
            set;
        } = 30000;

        static MultiDownloadClient()
        {
            // ServicePointManager settings are process-wide and affect every request in the app
            // domain, not just this class. They are applied once, on first use of the type.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.CheckCertificateRevocationList = false;
            ServicePointManager.DefaultConnectionLimit = 1000;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls
                                                    | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // A server certificate is accepted only when SslPolicyErrors is None.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
        }

        /// <summary>
        /// The current worker thread, checked under the instance lock by DownloadFileAsync and
        /// Dispose.
        /// </summary>
        private Thread _downloadThread;

        private long _isCanceled;

        /// <summary>
        /// Synchronized locks on this instance, so DownloadFileAsync and Dispose never overlap on
        /// one object. While a previous thread is alive the method returns false, and no completion
        /// event follows for that call.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public bool DownloadFileAsync(string url, string folder, string fileName = null)
        {
            if (_downloadThread != null && _downloadThread.IsAlive)
            {
                return false;
            }

            // Reset on each start, so a client cancelled earlier does not report the next
            // download's errors as cancelled.
            IsCanceled = false;


            if (!System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }

            _downloadThread = new Thread(() =>
             {
                 try
                 {
                     DownloadFile(url, folder, fileName);
                 }
                 catch (Exception ex)
                 {
                     // When cancelled, handlers get a null Error and Cancelled set to true.
                     // Otherwise they get the exception, for example an AggregateException from a
                     // failed Wait.
                     this.DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(IsCanceled ? null : ex, IsCanceled, null));
                 }
             });
            // A background thread does not keep the process alive after the application exits.
            _downloadThread.IsBackground = true;
            _downloadThread.Start();

            return true;
        }

        /// <summary>
        /// 获取User-Agent
        /// </summary>
        private static string GetHttpUserAgent()
        {
            string osVersion = GetOSVersion();
            // Falls back to "10.0" when the WMI lookup fails or returns nothing.
            osVersion = string.IsNullOrWhiteSpace(osVersion) ? "10.0" : osVersion;
            // On a 64-bit system with version "6.1", the token becomes "Windows NT 6.1; Win64;
            // x64".
            string osVersionSuffix = System.Environment.Is64BitOperatingSystem ? "; Win64; x64" : string.Empty;
            return "Mozilla/5.0 (Windows NT " + osVersion + osVersionSuffix + ") AppleWebKit/537.36 (KHTML, like Gecko) Chrome/86.0.4240.75 Safari/537.36";
        }

        /// <summary>
        /// 获取OS版本
        /// </summary>
        /// <returns>主版本号.次版本号
        /// <para>\例："6.1"</para></returns>
        private static string GetOSVersion()
        {
            try
            {
                System.Version version;
                // Takes the Version of the first Win32_OperatingSystem instance. For example,
                // "10.0.19045" parses to 10.0. With no instance, FirstOrDefault gives null and
                // ToString throws; the catch below then yields an empty string.
                if (System.Version.TryParse(new ManagementClass("Win32_OperatingSystem")
                                                                              .GetInstances().Cast<ManagementObject>()
                                                                                             .Select(p => p.Properties["Version"].Value)
                                                                                             .FirstOrDefault()
                                                                                             .ToString(), out version))
                {
                    return string.Format("{0}.{1}", version.Major, version.Minor);
                }
            }
            catch { }
            return string.Empty;
        }

        /// <param name="url">文件链接</param>
        /// <param name="folder">文件保存路径</param>
        /// <param name="fileName">文件保存文件名称</param>
        public void DownloadFile(string url, string folder, string fileName = null)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout);
                httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(GetHttpUserAgent());
                // When fileName is blank, the name is the last path segment before any query. For
                // example, "a/b/setup.exe?x=1" gives "setup.exe". FilePath is set before the
                // request, so completion handlers can read it.
                FilePath = System.IO.Path.Combine(folder, string.IsNullOrWhiteSpace(fileName) ? System.IO.Path.GetFileName(url.Split('?')[0]) : fileName);

                using (HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    httpRequestMessage.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/octet-stream"));
                    httpRequestMessage.Headers.ExpectContinue = false;
                    httpRequestMessage.Method = HttpMethod.Get;

                    long totalBytes = 0;

                    // OpenOrCreate keeps the bytes already present. Seeking to the end makes new
                    // data append to them.
                    using (System.IO.FileStream fs = new System.IO.FileStream(FilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                    {
                        long fileLength = fs.Length;
                        fs.Seek(0, System.IO.SeekOrigin.End);
                        // With 1000 bytes already on disk, the request asks for "bytes=1000-",
                        // which is the remainder of the file.
                        if (fileLength > 0)
                        {
                            //设置读取的起始、结束位置 
                            httpRequestMessage.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(fileLength, null);
                        }

                        // ResponseHeadersRead returns once the headers arrive, so the body is
                        // streamed rather than buffered. Wait blocks the calling thread until
                        // then.
                        var task = httpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseHeadersRead);
                        task.Wait();

                        using (task.Result)
                        {
                            // 416 - Requested range not satisfiable
                            if (task.Result.StatusCode == System.Net.HttpStatusCode.RequestedRangeNotSatisfiable && fileLength > 0)
                            {
                                // A 416 while bytes already exist is taken to mean the file is
                                // complete. The stream is closed and completion is reported
                                // without an error.
                                fs.Close();
                                fs.Dispose();
                                this.DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, null));
                                return;
                            }

                            // Any other non-success status throws HttpRequestException. Through
                            // DownloadFileAsync, that exception reaches the completion event.
                            task.Result.EnsureSuccessStatusCode();

                            // The server ignored the range and sent the full body, for example
                            // with 200, so the file is cut to zero length and rewritten from the
                            // start.
                            if (fileLength > 0 && task.Result.StatusCode != System.Net.HttpStatusCode.PartialContent)
                            {
                                fs.SetLength(0);
                            }

                            totalBytes = task.Result.Content.Headers.ContentLength ?? 0;

                            var taskStream = task.Result.Content.ReadAsStreamAsync();
                            taskStream.Wait();

                            using (System.IO.Stream stream = taskStream.Result)
                            {
                                int byteSize = 0;

                                // Copies the body in 2048-byte chunks until Read returns 0 at the
                                // end of the stream.
                                int bufferSize = 2048;
                                byte[] buffer = new byte[bufferSize];

                                while ((byteSize = stream.Read(buffer, 0, bufferSize)) > 0)
                                {
                                    fs.Write(buffer, 0, byteSize);
                                }
                            }
                        }
                        fs.Flush();
                    }
                }

                // Raised on the thread that called DownloadFile, which is the background worker
                // when the download was started through DownloadFileAsync.
                this.DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, null));
            }
        }
        /// <summary>
        /// 释放Cliient资源
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public void Dispose()
        {
            // Acts only while the worker is alive. IsCanceled is set before Abort, so the worker's
            // catch sees the cancellation.
            if (_downloadThread != null && _downloadThread.IsAlive)
            {
                IsCanceled = true;
                _downloadThread.Abort();
                _downloadThread = null;
            }
        }
    }
}
