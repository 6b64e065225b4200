using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FileSizeHelper = UltData.Helper.FileSizeHelper;
using UltData.Manager;
using Xunit;

namespace UltData.Tests.SystemRepair
{
    /// <summary>
    /// The firmware step of the system repair: DownloadManager fetches the .ipsw over HTTP, and the
    /// repair checks the file's SHA1 (FileSizeHelper) against the one the firmware info gives.
    /// </summary>
    public class FirmwareDownloadTests
    {
        /// <summary>
        /// Answers every request on a local port with <paramref name="status"/> and <paramref name="body"/>, announcing
        /// <paramref name="length"/> bytes; a body shorter than that is sent again after a pause, and the rest never comes.
        /// </summary>
        private static HttpListener Serve(int status, byte[] body, long length, out string url)
        {
            // Port 0 lets the system pick a free port; the probe is stopped so that HttpListener
            // can take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            // A background thread, so a connection left open does not keep the test run alive;
            // disposing the listener makes GetContext throw, which ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = server.GetContext();
                        context.Response.StatusCode = status;
                        context.Response.ContentLength64 = length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        // A full body closes the response; a short one leaves it open, so the
                        // client keeps waiting for the announced length.
                        if (body.Length == length)
                            context.Response.Close();
                        else
                        {
                            // The second write after 600 ms keeps the transfer alive; the rest of
                            // the announced length never arrives, so the download cannot finish on
                            // its own.
                            Thread.Sleep(600);
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            return server;
        }

        private static string NewFolder() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        [Fact]
        public void DownloadedFirmwareHasTheSha1OfWhatTheServerSent()
        {
            string folder = NewFolder();
            using (var server = Serve(200, Encoding.ASCII.GetBytes("abc"), 3, out string url))
            {
                var manager = new DownloadManager();
                var done = new ManualResetEventSlim();
                DownloadCompletedEventArgs result = null;
                manager.DownloadCompletedEvent += (s, e) => { result = e; done.Set(); };

                manager.StartDownload(folder, url + "firmware/iPhone_Restore.ipsw");

                // The event is raised on another thread; the 20-second wait bounds a hang instead
                // of blocking the run.
                Assert.True(done.Wait(20000));
                Assert.True(result.IsSuccess);
            }
            string ipsw = Path.Combine(folder, "iPhone_Restore.ipsw");
            // This is the SHA1 of the three bytes "abc" the server sent; the case of GetSHA1File's
            // result is not relied on.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", FileSizeHelper.GetSHA1File(ipsw).ToLower());
            File.WriteAllText(ipsw, "abd");
            Assert.NotEqual("a9993e364706816aba3e25717850c26c9cd0d89d", FileSizeHelper.GetSHA1File(ipsw).ToLower());
            File.Delete(ipsw);
            // A missing file gives the empty string rather than an exception.
            Assert.Equal(string.Empty, FileSizeHelper.GetSHA1File(ipsw));
        }

        [Fact]
        public void RefusedOrStoppedDownloadIsNoSuccess()
        {
            using (Serve(404, new byte[0], 0, out string url))
            {
                var manager = new DownloadManager();
                var done = new ManualResetEventSlim();
                DownloadCompletedEventArgs result = null;
                manager.DownloadCompletedEvent += (s, e) => { result = e; done.Set(); };

                manager.StartDownload(NewFolder(), url + "iPhone_Restore.ipsw");

                Assert.True(done.Wait(20000));
                Assert.False(result.IsSuccess);
                // A 404 still raises the completed event, with IsSuccess false and ErrorCode -2.
                Assert.Equal(-2, result.ErrorCode);
            }
            // Only 10 of the 1,000,000 announced bytes arrive, so the download is still running
            // when it is stopped.
            using (Serve(200, new byte[10], 1000000, out string url))
            {
                var manager = new DownloadManager();
                bool completed = false;
                var cancelled = new ManualResetEventSlim();
                manager.DownloadCompletedEvent += (s, e) => completed = true;
                manager.DownloadCancelledEvent += (s, e) => cancelled.Set();

                manager.StartDownload(NewFolder(), url + "iPhone_Restore.ipsw");
                // A stop right after the start must raise the cancelled event and never the
                // completed one.
                manager.StopDownload();

                Assert.True(cancelled.Wait(20000));
                Assert.False(completed);
                Assert.False(manager.IsDownloading);
            }
            using (Serve(200, new byte[10], 1000000, out string url))
            {
                var manager = new DownloadManager();
                bool completed = false;
                var arrived = new ManualResetEventSlim();
                var cancelled = new ManualResetEventSlim();
                manager.DownloadProgressEvent += (s, e) => arrived.Set();
                manager.DownloadCompletedEvent += (s, e) => completed = true;
                manager.DownloadCancelledEvent += (s, e) => cancelled.Set();

                manager.StartDownload(NewFolder(), url + "iPhone_Restore.ipsw");
                // Waiting for progress makes sure the transfer has begun before the stop.
                Assert.True(arrived.Wait(20000));
                // Stopped from a thread with no synchronization context, where the download's own end runs inside the stop.
                Task.Run(() => manager.StopDownload()).Wait();

                Assert.True(cancelled.Wait(20000));
                Assert.False(completed);
            }
        }
    }
}
