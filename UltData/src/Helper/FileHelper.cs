/*
 * Runs a queued, throttled downloader for remote files, plus standalone helpers for downloading,
 * copying, finding extensions and making video thumbnails. Callers queue items with Push or
 * PushRange, onto two stacks with batch items taken first. A background loop started by the static
 * constructor takes a semaphore slot for each item and calls DownloadFile(), which runs the HTTP
 * work on a CancellableThread. That thread's End callback updates the shared progress counters in
 * _args, releases the slot and sets _isChanged. The loop then raises one clamped progress event
 * per change and resets the counters once every queued item is counted. Stop empties the queues,
 * cancels running threads and refills the semaphore.
 */
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Utils;
using SrkMimeDetective;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UltData.CustomizeEventArgs;
using UltData.Enum;
using UltData.Manager;
using UltData.Model;
using UltData.WebHelper;

namespace UltData.Helper
{
    public static class FileHelper
    {
        /// <summary>
        /// Holds every thread started by DownloadFile() so Stop can cancel each one; Init empties
        /// the list.
        /// </summary>
        private static List<CancellableThread> _treads = new List<CancellableThread>();
        /// <summary>
        /// Set by each finished download's End callback, then read and cleared by the background
        /// loop, so several finishes between checks give one progress event.
        /// </summary>
        private static bool _isChanged = false;// 是否发生第一个进度变化
        /// <summary>
        /// Set by Stop; while true the loop neither reports nor starts downloads. Init clears it at
        /// the end of Stop, so it only lasts while Stop runs.
        /// </summary>
        private static bool _isStop = false;
        /// <summary>
        /// Also reused as the HttpClient probe timeout in seconds, so that timeout is 10 s.
        /// </summary>
        private const int _num = 10;// 最大并行数量
        /// <summary>
        /// Raised by PushRange by the list length, lowered as each batch download ends, and zeroed
        /// by Stop.
        /// </summary>
        private static int _batchNum = 0; // 当前批量下载进行个数
        /// <summary>
        /// Stacks are last-in-first-out, so the most recently pushed item of a queue is downloaded
        /// first.
        /// </summary>
        private static ConcurrentStack<InsFileInfo> _singleInsFileInfos = new ConcurrentStack<InsFileInfo>();
        private static ConcurrentStack<InsFileInfo> _batchInsFileInfos = new ConcurrentStack<InsFileInfo>();
        /// <summary>
        /// 进度条参数
        /// </summary>
        private static DownloadProgressChangedEventArgs _args = new DownloadProgressChangedEventArgs();
        // 信号量
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(_num);
        /// <summary>
        /// 下载状态发生变化
        /// </summary>
        public static event EventHandler<DownloadChangedEventArgs> DownloadChanged;

        /// <summary>
        /// 下载进度变化
        /// </summary>
        public static event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

        /// <summary>
        /// 下载错误
        /// </summary>
        public static event EventHandler<DownloadErrorType> ErrorEvent;

        /// <summary>
        /// Starts the dispatcher loop that runs for the life of the process; there is one such
        /// loop, so items are taken from the stacks by one caller only.
        /// </summary>
        static FileHelper()
        {
            Task.Run(async () =>
            {
                while (true)
                {
                    if (_isChanged)
                    {
                        _isChanged = false;
                        // Clamps both counters to the total, so current 7 with total 5 is reported
                        // as 5 of 5.
                        var args = new DownloadProgressChangedEventArgs()
                        {
                            _currentProgress = _args._currentProgress > _args._totalProgress ? _args._totalProgress : _args._currentProgress,
                            _failProgress = _args._failProgress > _args._totalProgress ? _args._totalProgress : _args._failProgress,
                            _totalProgress = _args._totalProgress
                        };
                        // Only a snapshot with a positive total is sent, so a reset state of 0 of
                        // 0 raises no event.
                        if (args.TotalProgress > 0 && args.CurrentProgress >= 0 && args.CurrentProgress <= args.TotalProgress)
                        {
                            DownloadProgressChanged?.Invoke(null, args);
                        }
                        // When every counted item is done the counters go back to zero; with total
                        // 5 and current 5 the event shows 5 of 5, then the next batch starts from
                        // 0.
                        if (args.CurrentProgress == args.TotalProgress)
                        {
                            Init();
                        }
                    }

                    if (_isStop)
                    {
                        continue;
                    }

                    // A semaphore count of zero means all ten slots are held, so the loop waits
                    // 100 ms instead of blocking.
                    if ((!_singleInsFileInfos.Any() && !_batchInsFileInfos.Any()) || default(int).Equals(_semaphore.CurrentCount))
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    // The slot taken here is given back by the skip path or by the thread's End
                    // callback in DownloadFile().
                    _semaphore.Wait();

                    DownloadFile();
                }
            });
        }

        /// <summary>
        /// Pops one item, batch before single, and either counts it as already done or starts a
        /// cancellable thread that downloads it and settles the counters.
        /// </summary>
        private static void DownloadFile()
        {
            InsFileInfo item;
            // Batch items always win over single items; only when the batch stack is empty is a
            // single item popped.
            bool isBatch = _batchInsFileInfos.TryPop(out item);

            if (!isBatch)
            {
                if (!_singleInsFileInfos.TryPop(out item))
                {
                    return;
                }

                // 单次下载
                if (DownloadFileStatus.NotDownload.Equals(item.Status))
                {
                    // Analytics for a single item are sent before the download; an item still
                    // NotDownload counts as a first download, any other status as a retry.
                    try
                    {
                        SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.InstagramAttachment,
                            GAction.InsAttachDownload,
                            new Dictionary<string, string>()
                            {
                                {"Label1", item.Type.ToString() },
                                {"Label2", string.IsNullOrEmpty(item.FileName)?Path.GetFileName(item.Path):item.FileName},
                                {"Label3",TimeHelper.ToStr(DateTime.Now,"yyyyMMddHHmmss")},
                            });
                    }
                    catch
                    {
                    }
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.InstagramAttachment, GAction.InsAttachRetry, item.Type.ToString());
                }
            }

            if (item == null)
            {
                return;
            }

            // Items already downloading, downloaded or expired are not fetched again; they count
            // as done at once and their slot is freed.
            if (DownloadFileStatus.Downloading.Equals(item.Status) || DownloadFileStatus.DownloadSuccess.Equals(item.Status) || DownloadFileStatus.FileExpired.Equals(item.Status))
            {
                _args._currentProgress++;
                _semaphore.Release();
                return;
            }

            // The End callback runs whether the download returned normally, failed or was aborted,
            // so it is the one place that releases the slot for a started item.
            _treads.Add(CancellableThread.Run(() =>
            {
                try
                {
                    DownloadFile(item);
                }
                catch (ThreadAbortException)
                {
                    // Stopped: the file can be queued again.
                    item.Status = DownloadFileStatus.DownloadFailed;
                }
            })
            .End(() =>
            {
                // Every started item counts as done; any status other than DownloadSuccess also
                // counts as a failure.
                _args._currentProgress++;
                if (DownloadFileStatus.DownloadSuccess != item.Status)
                {
                    _args._failProgress++;
                }
                // An item that left DownloadFile(item) through the generic exception path is still
                // Downloading; it is turned into DownloadFailed here before listeners see it.
                if (DownloadFileStatus.Downloading.Equals(item.Status))
                {
                    item.Status = DownloadFileStatus.DownloadFailed;
                }

                // Released before the batch and analytics work, so the loop can start the next
                // item meanwhile.
                _semaphore.Release();
                if (isBatch)
                {
                    _batchNum--;
                    if (DownloadFileStatus.DownloadSuccess.Equals(item.Status))
                    {
                        try
                        {
                            // FileSize adds up the bytes of successful batch files; Init does not
                            // reset it.
                            _args.FileSize += new FileInfo(item.Path).Length;
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    switch (item.Status)
                    {
                        case DownloadFileStatus.DownloadSuccess:
                            double fileSize = 0;
                            try
                            {
                                // Converts bytes to megabytes, so 5,242,880 bytes gives 5.0 and is
                                // sent formatted as one decimal place.
                                fileSize = new FileInfo(item.Path).Length / 1024.0 / 1024.0;
                                SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.InstagramAttachment,
                              GAction.InsAttachDownloadSucc,
                              new Dictionary<string, string>()
                              {
                                {"Label1", item.Type.ToString() },
                                {"Label2", string.IsNullOrEmpty(item.FileName)?Path.GetFileName(item.Path):item.FileName},
                                {"Label3",TimeHelper.ToStr(DateTime.Now,"yyyyMMddHHmmss")},
                                {"Label4",fileSize.ToString("f1")}
                              });
                            }
                            catch
                            {
                            }
                            break;
                        default:
                            try
                            {
                                SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.InstagramAttachment,
                               GAction.InsAttachDownloadFail,
                               new Dictionary<string, string>()
                               {
                                {"Label1", item.Type.ToString() },
                               {"Label2",item.Status.ToString()},
                               });
                            }
                            catch
                            {
                            }
                            break;
                    }
                }

                // Listeners also got a DownloadChanged from DownloadFile(item) for a finished
                // attempt, so they may see two events for one item.
                DownloadChanged?.Invoke(null, new DownloadChangedEventArgs() { Url = item.Url, Status = item.Status });
                _isChanged = true;

            }));
        }

        /// <summary>
        /// Resets the three progress counters, both flags and the thread list; queued items and
        /// FileSize are left as they are.
        /// </summary>
        private static void Init()
        {
            _args._currentProgress = 0;
            _args._totalProgress = 0;
            _args._failProgress = 0;
            _isChanged = false;
            _isStop = false;
            _treads.Clear();
        }

        /// <summary>
        /// 是否正在下载
        /// </summary>
        public static bool HasDownloading
        {
            get
            {
                // Any held slot means at least one item is being handled, so the semaphore count
                // alone answers this.
                return _semaphore.CurrentCount < _num;
            }
        }

        /// <summary>
        /// Adds to the total without raising a progress event; the first finished download reports
        /// it.
        /// </summary>
        public static void Push(InsFileInfo item)
        {
            _args._totalProgress++;
            _singleInsFileInfos.Push(item);
        }

        public static void PushRange(List<InsFileInfo> item)
        {
            // An empty list changes nothing and raises no event.
            if (default(int).Equals(item.Count))
            {
                return;
            }

            // The total grows before the items are visible, so the loop can never count more items
            // done than were announced.
            _args._totalProgress += item.Count;
            Interlocked.Add(ref _batchNum, item.Count);
            // The array is pushed in order, so the last element of the list is on top and is
            // downloaded first.
            _batchInsFileInfos.PushRange(item.ToArray());

            // Sends a progress event at once with the new total, clamped the same way as in the
            // loop.
            var args = new DownloadProgressChangedEventArgs()
            {
                _currentProgress = _args._currentProgress > _args._totalProgress ? _args._totalProgress : _args._currentProgress,
                _failProgress = _args._failProgress > _args._totalProgress ? _args._totalProgress : _args._failProgress,
                _totalProgress = _args._totalProgress
            };
            DownloadProgressChanged?.Invoke(null, args);
        }

        /// <summary>
        /// Halts all downloading and resets progress; items that were queued are dropped and not
        /// reported.
        /// </summary>
        public static void Stop()
        {
            _isStop = true;
            // Every handler of DownloadProgressChanged is removed, so callers must subscribe again
            // after Stop to get progress.
            if (DownloadProgressChanged != null)
            {
                foreach (var item in DownloadProgressChanged.GetInvocationList())
                {
                    var ev = item as EventHandler<DownloadProgressChangedEventArgs>;
                    if (ev != null)
                    {
                        DownloadProgressChanged -= ev;
                    }
                }
            }


            _singleInsFileInfos.Clear();
            _batchInsFileInfos.Clear();
            _batchNum = 0;
            foreach (var item in _treads.ToArray())
            {
                item.Stop();
            }
            _treads.Clear();
            // Releases until the count is back at ten, freeing slots held by threads that were
            // stopped and never reached their End callback.
            while (HasDownloading)
            {
                _semaphore.Release();
            }
            // The stopped and dropped files are never counted done, so the counts start again.
            Init();
        }

        /// <summary>
        /// 获取下载连接
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetDownloadUrl(string url)
        {
            return url;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="item">下载对象</param>
        /// <param name="num">重试次数</param>
        private static void DownloadFile(InsFileInfo item, int num = 3)
        {
            // Marked first, so a second pop of the same item during the download is skipped as
            // already downloading.
            item.Status = DownloadFileStatus.Downloading;

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = new TimeSpan(0, 0, _num);
                    // The probe blocks on the GET only to read the status; a 403 marks the link
                    // expired and no file is written.
                    var res = client.GetAsync(item.Url).Result;
                    if (System.Net.HttpStatusCode.Forbidden.Equals(res.StatusCode))
                    {
                        item.Status = DownloadFileStatus.FileExpired;
                        return;
                    }
                }
            }
            catch (AggregateException e)
            {
                // Only an AggregateException wrapping an HttpRequestException over a WebException
                // counts as a network error; any other AggregateException falls through to the
                // download attempts.
                if (e.InnerException is HttpRequestException)
                {
                    if ((e.InnerException as HttpRequestException).InnerException is System.Net.WebException)
                    {
                        item.Status = DownloadFileStatus.NetworkError;
                        ErrorEvent?.Invoke(item.Path, DownloadErrorType.NetworkError);
                        return;
                    }
                }
            }
            catch (System.Net.WebException)
            {
                item.Status = DownloadFileStatus.NetworkError;
                ErrorEvent?.Invoke(item.Path, DownloadErrorType.NetworkError);
                return;
            }
            catch (Exception e)
            {
                // Returns with the status still Downloading; the End callback turns it into
                // DownloadFailed.
                LogUtil.Error(e.Message, e);
                return;
            }


            // 多次下载
            bool isSuccess = false;
            // Up to num attempts; the first attempt after which the file exists ends the loop.
            for (int i = 0; i < num; i++)
            {
                string handlerPath = Path.GetDirectoryName(item.Path);
                if (!Directory.Exists(handlerPath))
                {
                    Directory.CreateDirectory(handlerPath);
                }

                // WebClientPro is given 30000 at construction and used for the actual file
                // transfer.
                using (WebClientPro client = new WebClientPro(30000))
                {
                    try
                    {
                        // Removes any earlier file first, so a leftover from a failed run cannot
                        // pass the File.Exists check below.
                        FileUtil.Delete(item.Path, false);
                        client.DownloadFile(item.Url, item.Path);
                    }
                    catch (System.Net.WebException e)
                    {
                        LogUtil.Error(e.Message, e);
                        // A WebException without an inner exception ends all attempts as a network
                        // error.
                        if (e.InnerException == null)
                        {
                            item.Status = DownloadFileStatus.NetworkError;
                            ErrorEvent?.Invoke(item.Path, DownloadErrorType.NetworkError);
                            return;
                        }

                        // DirectoryNotFoundException is itself an IOException, so it must be
                        // checked before the IOException test below or it would be reported as
                        // lack of space.
                        if (e.InnerException is DirectoryNotFoundException)
                        {
                            item.Status = DownloadFileStatus.DownloadFailed;
                            ErrorEvent?.Invoke(item.Path, DownloadErrorType.NoPermissions);
                            return;
                        }

                        // Other inner exceptions fall through and leave the result to the
                        // File.Exists check.
                        if (e.InnerException is IOException)
                        {
                            item.Status = DownloadFileStatus.LackOfSpace;
                            ErrorEvent?.Invoke(item.Path, DownloadErrorType.LackOfSpace);
                            return;
                        }
                    }
                    catch (IOException)
                    {
                        item.Status = DownloadFileStatus.LackOfSpace;
                        ErrorEvent?.Invoke(item.Path, DownloadErrorType.LackOfSpace);
                        return;
                    }
                    catch (Exception e)
                    {
                        // Any other failure is logged and the next attempt runs.
                        LogUtil.Error(e.Message, e);
                        isSuccess = false;
                    }
                }

                // 检验文件是否存在
                isSuccess = File.Exists(item.Path);
                // Success means only that a file exists at the path; its content is not checked.
                if (isSuccess)
                {
                    break;
                }
            }

            // Raised before item.Status is set, so a handler reading the item itself would still
            // see Downloading.
            DownloadChanged?.Invoke(null, new DownloadChangedEventArgs() { Url = item.Url, Status = isSuccess ? DownloadFileStatus.DownloadSuccess : DownloadFileStatus.DownloadFailed });
            item.Status = isSuccess ? DownloadFileStatus.DownloadSuccess : DownloadFileStatus.DownloadFailed;
            if (isSuccess && FileUtil.GteFileType(item.Path).Equals(MediaType.Video))
            {
                // Thumbnail sits beside the video as name_VideoImage.jpg, so a.mp4 gets
                // a_VideoImage.jpg; an existing one is reused instead of extracted again.
                string imagePath = Path.Combine(Path.GetDirectoryName(item.Path),
                    string.Format("{0}_VideoImage.jpg", Path.GetFileNameWithoutExtension(item.Path)));

                if (File.Exists(imagePath) || VideoHelper.GetVideoFirstFrame(item.Path, imagePath))
                {
                    item.VideoImage = imagePath;
                }
            }
        }

        /// <summary>
        /// 获取视频首张图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetVideoPic(string path)
        {
            // Builds the same name_VideoImage.jpg path used for downloaded videos.
            string imagePath = Path.Combine(Path.GetDirectoryName(path),
                  string.Format("{0}_VideoImage.jpg", Path.GetFileNameWithoutExtension(path)));

            try
            {
                if (File.Exists(imagePath) || VideoHelper.GetVideoFirstFrame(path, imagePath))
                {
                    return imagePath;
                }
            }
            catch
            {
            }
            // The path is returned even when extraction failed or threw, so callers must check the
            // file exists.
            return imagePath;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static bool DownloadFile(string url, string filePath, int num = 3)
        {
            // A successful download breaks out; any exception returns false at once without
            // another attempt.
            for (int i = 0; i < num; i++)
            {
                using (WebClientPro client = new WebClientPro(30000))
                {
                    try
                    {
                        string dir = Path.GetDirectoryName(filePath);
                        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                        client.DownloadFile(url, filePath);
                        break;
                    }
                    catch (System.Net.WebException e)
                    {
                        LogHelper.WriteLog(string.Format("DownloadFile1 {0}", e));
                        return false;
                    }
                    catch (IOException e)
                    {
                        LogHelper.WriteLog(string.Format("DownloadFile2 {0}", e));
                        return false;
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteLog(string.Format("DownloadFile3 {0}", e));
                        return false;
                    }
                }
            }

            // With num zero or less nothing is fetched and the result only tells whether the file
            // already exists.
            return File.Exists(filePath);
        }

        /// <summary>
        /// 是否有文件拓展名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool HasExtension(string path)
        {
            try
            {
                // Path.HasExtension can throw on a malformed path; such a path counts as having no
                // extension.
                return Path.HasExtension(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetExtension(this string filePath)
        {
            // Any missing file, or any failure below, gives an empty string.
            if (!File.Exists(filePath))
            {
                return "";
            }

            try
            {
                if (HasExtension(filePath))
                {
                    // The name's extension is returned with its dot, for example ".mp4".
                    return Path.GetExtension(filePath);
                }

                // Without an extension the whole file is read into memory to detect its type from
                // its content.
                byte[] bytes = File.ReadAllBytes(filePath);
                var fileTypeResult = bytes.GetFileType();
                // Returns only the part of the MIME type before the slash, with no dot, so
                // image/jpeg gives "image"; the two branches return different shapes.
                return fileTypeResult.Mime.Split('/').First();
            }
            catch (Exception)
            {
            }

            return "";
        }

        /// <summary>
        /// 将文本复制到另一个文件，如不存在则创建文件夹
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        public static void CopyFile(string sourceFileName, string destFileName)
        {
            try
            {
                // Creates the destination folder first so File.Copy does not fail on a missing
                // directory.
                var dir = Path.GetDirectoryName(destFileName);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // File.Copy with two arguments does not overwrite, so an existing destination
                // stays unchanged and the exception, like any other here, is swallowed.
                File.Copy(sourceFileName, destFileName);
            }
            catch
            {
            }
        }
    }
}
