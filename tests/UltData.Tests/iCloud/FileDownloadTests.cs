using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DeviceProcessor.Enums.Interlayers;
using UltData.Base;
using UltData.Commands;
using UltData.Enum;
using UltData.Helper;
using UltData.Model;
using Xunit;

namespace UltData.Tests.iCloud
{
    /// <summary>Attachment downloads as the download command starts them, from a server on 127.0.0.1.</summary>
    public class FileDownloadTests
    {
        private static readonly byte[] Photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 5 };

        /// <summary>Answers every request with <paramref name="status"/> (and the photo when it is 200), <paramref name="delay"/> ms late, until disposed.</summary>
        private static HttpListener Serve(HttpStatusCode status, out string prefix, int delay = 0)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            prefix = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    // Each answer on its own task, so one to a client that has gone stops no other.
                    Task.Run(() =>
                    {
                        Thread.Sleep(delay);
                        context.Response.StatusCode = (int)status;
                        if (status == HttpStatusCode.OK)
                        {
                            context.Response.OutputStream.Write(Photo, 0, Photo.Length);
                        }
                        context.Response.Close();
                    });
                }
            });
            return listener;
        }

        private static InsFileRecord WaitForRecord(string url, Func<InsFileInfo, bool> done)
        {
            var records = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance;
            for (int i = 0; i < 150 && !done(records.FirstOrDefault(url)); i++)
            {
                Thread.Sleep(100);
            }
            // The helper writes finished downloads to its table every 5 seconds.
            Thread.Sleep(6000);
            return records.Db.Queryable<InsFileRecord>().First(x => x.Url == url);
        }

        [Fact]
        public void TheDownloadCommandFetchesTheFileAndItsRecordIsKept()
        {
            using (Serve(HttpStatusCode.OK, out string prefix))
            {
                string url = prefix + Guid.NewGuid().ToString("N") + "/photo.jpg?size=2";
                SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.Insert(url, MediaType.Image);
                Assert.True(DownloadCommand.DownloadInsFileCmd.CanExecute(url));

                DownloadCommand.DownloadInsFileCmd.Execute(url);
                var record = WaitForRecord(url, f => f.Status == DownloadFileStatus.DownloadSuccess);

                Assert.NotNull(record);
                Assert.Equal("photo.jpg", record.FileName);
                Assert.Equal(Photo, File.ReadAllBytes(record.Path));
                Assert.False(DownloadCommand.DownloadInsFileCmd.CanExecute(url));
            }
        }

        [Fact]
        public void AnExpiredLinkIsNeitherFetchedNorKept()
        {
            using (Serve(HttpStatusCode.Forbidden, out string prefix))
            {
                string url = prefix + Guid.NewGuid().ToString("N") + "/clip.mp4";
                SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.Insert(url, MediaType.Video);

                DownloadCommand.DownloadInsFileCmd.Execute(url);
                var record = WaitForRecord(url, f => f.Status == DownloadFileStatus.FileExpired);

                Assert.Null(record);
                Assert.False(File.Exists(SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.FirstOrDefault(url).Path));
            }
        }

        [Fact]
        public void StoppingTheDownloadsCancelsOneUnderWayAndLetsItBeFetchedAgain()
        {
            using (Serve(HttpStatusCode.OK, out string prefix, 2000))
            {
                var records = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance;
                string url = prefix + Guid.NewGuid().ToString("N") + "/slow.jpg";
                records.Insert(url, MediaType.Image);
                DownloadCommand.DownloadInsFileCmd.Execute(url);
                for (int i = 0; i < 50 && records.FirstOrDefault(url).Status != DownloadFileStatus.Downloading; i++)
                {
                    Thread.Sleep(100);
                }

                FileHelper.Stop();
                // Unstopped, the file would be fetched within about four seconds.
                Thread.Sleep(6000);

                Assert.False(File.Exists(records.FirstOrDefault(url).Path));
                Assert.True(DownloadCommand.DownloadInsFileCmd.CanExecute(url));

                UltData.CustomizeEventArgs.DownloadProgressChangedEventArgs progress = null;
                FileHelper.DownloadProgressChanged += (sender, e) => progress = e;
                Assert.Equal(1, records.DownloadRange(new System.Collections.Generic.List<string> { url }));
                for (int i = 0; i < 100 && !(progress.CurrentProgress > 0 && progress.CurrentProgress == progress.TotalProgress); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(1, progress.TotalProgress);
                Assert.Equal(1, progress.CurrentProgress);
                Assert.True(File.Exists(records.FirstOrDefault(url).Path));
            }
        }

        [Fact]
        public void FilesListedMoreThanOnceInAnExportLeaveLaterDownloadsRunning()
        {
            using (Serve(HttpStatusCode.OK, out string prefix))
            {
                var records = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance;
                var photos = Enumerable.Range(0, 10).Select(i => prefix + Guid.NewGuid().ToString("N") + "/photo.jpg").ToList();
                // Each photo is sent in three messages, so the export lists it three times.
                Assert.Equal(30, records.DownloadRange(photos.Concat(photos).Concat(photos).ToList()));

                string url = prefix + Guid.NewGuid().ToString("N") + "/later.jpg";
                records.Insert(url, MediaType.Image);
                DownloadCommand.DownloadInsFileCmd.Execute(url);
                var record = WaitForRecord(url, f => f.Status == DownloadFileStatus.DownloadSuccess);

                Assert.NotNull(record);
                Assert.Equal(Photo, File.ReadAllBytes(record.Path));
            }
        }
    }
}
