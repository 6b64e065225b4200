/*
 * Tracks files downloaded from URLs at three levels. _files is an in-memory cache keyed by URL,
 * _success lists the URLs that finished downloading but are not yet saved, and the SQLite table
 * InsFileRecord holds saved successes. Insert, Download and DownloadRange register URLs and hand
 * pending entries to FileHelper. FileHelper's DownloadChanged event updates status and adds
 * finished URLs to _success. A background loop saves that list every five seconds and fills in
 * missing video thumbnails. At start-up, Refresh drops table rows whose files are gone and loads
 * the rest as successful. This class never removes entries from _files.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UltData.Base;
using UltData.CustomizeEventArgs;
using UltData.Enum;
using UltData.Model;

namespace UltData.Helper
{
    public class InsFileRecordSqliteHelper:SqliteHelperBase<InsFileRecordSqliteHelper>
    {
        /// <summary>
        /// 下载文件信息缓存，以Url为键
        /// </summary>
        ConcurrentDictionary<string, InsFileInfo> _files = new ConcurrentDictionary<string, InsFileInfo>();

        /// <summary>
        /// 下载的Url缓存，存储已经下载成功的Url
        /// </summary>
        List<string> _success = new List<string>();

        /// <summary>
        /// dbFile is overwritten, so the database is always "InsFileRecord". The files downloaded
        /// before are loaded from it. This also starts the endless background loop and subscribes to
        /// download events, and both last for the life of the process.
        /// </summary>
        protected override void Create(string dbFile = "InsFileRecord", bool isAutoClose = true)
        {
            dbFile = "InsFileRecord";//db name
            base.Create(dbFile, true);
            try
            {
                // If table setup or Refresh throws, the error is swallowed, and the loop and the
                // event subscription below still start.
                this.Db.CodeFirst.InitTables(typeof(InsFileRecord));
                this.Refresh();
            }
            catch (Exception)
            {
            }

            // BackgroundTask never returns, so it holds a thread-pool thread for the life of the
            // process.
            Task.Run(() =>
            {
                this.BackgroundTask();
            });

            FileHelper.DownloadChanged += FileHelper_DownloadChanged;
        }

        private void FileHelper_DownloadChanged(object sender, DownloadChangedEventArgs e)
        {
            // Events for URLs that were never registered are ignored.
            var file = FirstOrDefault(e.Url);
            if (file == null)
            {
                return;
            }

            if (DownloadFileStatus.DownloadSuccess.Equals(e.Status))
            {
                //记录类型是视频
                if (file.Type == DeviceProcessor.Enums.Interlayers.MediaType.Video)
                {
                    // Example: for file.Path "...\InsFiles\ab12.mp4" the thumbnail is
                    // "...\InsFiles\ab12_VideoImage.jpg". An existing image is reused. If
                    // extracting the first frame fails, VideoImage stays empty and GetVideoImage
                    // tries again after the row is saved.
                    string videoImagePath = Path.Combine(Path.GetDirectoryName(file.Path), Path.GetFileNameWithoutExtension(file.Path) + "_VideoImage.jpg");
                    if (File.Exists(videoImagePath) || VideoHelper.GetVideoFirstFrame(file.Path, videoImagePath))
                    {
                        file.VideoImage = videoImagePath;
                    }
                }
                //下载成功，将下载文件Url记录，等待定时更新数据库做持久化
                lock (_success)
                {
                    if (!this._success.Contains(file.Url))
                    {
                        this._success.Add(file.Url);
                    }
                }
            }
            // The status is updated for every event, including failures, and only after the URL
            // has been queued.
            file.Status = e.Status;

        }

        string _directoryPath;

        string DirectoryPath { get => GetDirectoryPath(); }

        /// <summary>
        /// Creates the InsFiles folder under the application base directory on first use. The path
        /// is cached afterwards, so the folder is not checked again.
        /// </summary>
        private string GetDirectoryPath()
        {
            if (string.IsNullOrEmpty(_directoryPath))
            {
                _directoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InsFiles");
                if (!Directory.Exists(_directoryPath))
                {
                    Directory.CreateDirectory(_directoryPath);
                }
            }
            return _directoryPath;
        }

        /// <summary>
        /// 从数据库加载处理好的数据，准备使用下载文件
        /// </summary>
        public void Refresh()
        {
            //移除数据库内已经删掉的文件
            var data = this.Db.Queryable<InsFileRecord>().ToList();
            // Stale rows are deleted before the cache is loaded, so entries whose files are
            // missing never enter _files.
            List<InsFileRecord> removeData = new List<InsFileRecord>();
            foreach (var o in data)
            {
                if (!File.Exists(o.Path))
                {
                    removeData.Add(o);
                }
            }
            if (removeData.Any())
            {
                this.Db.Deleteable<InsFileRecord>(removeData).ExecuteCommand();
            }
            //从数据库更新本地缓存
            var files = this.Db.Queryable<InsFileRecord>().ToList();
            foreach(var file in files)
            {
                // TryAdd keeps any entry already cached, so calling Refresh again does not reset
                // in-memory status to DownloadSuccess.
                _files.TryAdd(file.Url, new InsFileInfo(file.Type)
                {
                    Url = file.Url,
                    Path = file.Path,
                    FileName = file.FileName,
                    VideoImage = file.VideoImage,
                    Status = DownloadFileStatus.DownloadSuccess//数据库只存储了下载成功的文件，此时状态为下载成功
                });
            }
        }

        /// <summary>
        /// 插入下载文件信息，切记除Plist使用下载，一般视频、照片使用DownloadRange(urls)算法下载
        /// </summary>
        /// <param name="url"></param>
        /// <param name="type"></param>
        public void Insert(string url, DeviceProcessor.Enums.Interlayers.MediaType type = DeviceProcessor.Enums.Interlayers.MediaType.Others)
        {
            // Empty URLs are ignored. A URL that is already cached is left untouched, even if a
            // different type is passed.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            var model = FirstOrDefault(url);
            if (model != null)
            {
                return;
            }
            model = new InsFileInfo(type);
            model.Url = url;
            string fileName = System.IO.Path.GetFileName(url);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Guid.NewGuid().ToString().Replace("-", "").ToLower();
            }
            else
            {
                if (fileName.Contains("?"))
                {
                    fileName = fileName.Split('?').First();
                }
                else if (fileName.Contains("&"))
                {
                    fileName = fileName.Split('&').First();
                }
            }
            // The local name is a new GUID plus the extension of the cleaned name, so URLs with
            // the same file name never collide. The GUID fallback name from above has no
            // extension, so neither does its path.
            model.Path = Path.Combine(DirectoryPath, $"{Guid.NewGuid().ToString().Replace("-", "").ToLower()}" + System.IO.Path.GetExtension(fileName));
            model.FileName = fileName;
            // NotDownload is one of the states that Download and DownloadRange will push to
            // FileHelper.
            model.Status = DownloadFileStatus.NotDownload;
            Add(model);
        }

        /// <summary>
        /// 通过下载文件地址获取一个下载文件信息
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public InsFileInfo FirstOrDefault(string url)
        {
            _files.TryGetValue(url, out var model);
            return model;
        }

        /// <summary>
        /// 获取下载文件的本地路径
        /// </summary>
        /// <param name="url">下载地址</param>
        /// <param name="defaultPath">默认地址</param>
        /// <returns></returns>
        public string GetPath(string url, string defaultPath)
        {
            // The url is first treated as a local path. Otherwise the cached path is returned if
            // that file exists, and defaultPath if not.
            if (File.Exists(url))//文件已存在
            {
                return url;
            }
            var path = FirstOrDefault(url);
            if (path == null || !File.Exists(path.Path))
            {
                return defaultPath;
            }
            return path.Path;
        }

        /// <summary>
        /// 添加一个下载文件对象
        /// </summary>
        /// <param name="item"></param>
        private void Add(InsFileInfo item)
        {
            // If the URL is already cached, TryAdd keeps the first entry and drops this one.
            _files.TryAdd(item.Url, item);
        }

        /// <summary>
        /// 下载范围，返回有效的下载文件个数
        /// </summary>
        /// <param name="urls"></param>
        /// <returns></returns>
        public int DownloadRange(List<string> urls)
        {
            // Unknown URLs are registered through Insert with the default MediaType.Others.
            // Entries that are downloading, downloaded or expired are skipped. Example: three
            // URLs, one already DownloadSuccess, push two files and return 2.
            List<InsFileInfo> wait = new List<InsFileInfo>();
            foreach (string url in urls)
            {
                var file = FirstOrDefault(url);
                //如果文件不存在，则创建一个默认类型的文件
                if (file == null)
                {
                    this.Insert(url);
                    file = FirstOrDefault(url);
                }
                //筛选 没有下载的文件
                if (file != null && !DownloadFileStatus.Downloading.Equals(file.Status) && !DownloadFileStatus.DownloadSuccess.Equals(file.Status) && !DownloadFileStatus.FileExpired.Equals(file.Status))
                {
                    wait.Add(file);
                }
            }
            //放入下载池
            FileHelper.PushRange(wait);
            return wait.Count;
        }

        /// <summary>
        /// 下载文件，非下载Plist等使用DownloadRange(urls)
        /// </summary>
        /// <param name="url"></param>
        public void Download(string url)
        {
            var file = FirstOrDefault(url);
            if (file == null)
            {
                this.Insert(url);
            }
            //下载 如果文件不存在则下载信息为默认类型的文件
            file = FirstOrDefault(url);
            // Uses the same filter as DownloadRange, so a URL already in progress or done is not
            // pushed twice.
            if (file == null || DownloadFileStatus.Downloading.Equals(file.Status) || DownloadFileStatus.DownloadSuccess.Equals(file.Status) || DownloadFileStatus.FileExpired.Equals(file.Status))
            {
                return;
            }
            FileHelper.Push(file);
        }

        /// <summary>
        /// 后台计时器
        /// 1. Insert 数据库更新
        /// 2. 生成视频图片
        /// </summary>
        public void BackgroundTask()
        {
            // The sleep comes first, so the first save happens about five seconds after Create.
            // Exceptions are swallowed so the loop keeps running.
            while (true)
            {
                //每隔5秒执行一次后台任务
                Thread.Sleep(5000);
                try
                {
                    //同步下载数据到数据库
                    this.Insert();
                    //同步下载的视频图片
                    this.GetVideoImage();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 后台插入数据库
        /// </summary>
        private void Insert()
        {
            try
            {
                List<string> pending;
                // Works on a copy taken under the lock, so the database calls run without holding
                // it. URLs added in the meantime wait for the next round.
                lock (_success) { pending = _success.ToList(); }
                if (!pending.Any())
                {
                    return;
                }
                var data = this.Db.Queryable<InsFileRecord>().ToList();
                List<InsFileRecord> wait = new List<InsFileRecord>();
                List<InsFileRecord> waitUpdateData = new List<InsFileRecord>();
                foreach (var m in pending)
                {
                    var file = FirstOrDefault(m);
                    if (file == null)
                    {
                        continue;
                    }
                    //如果下载的文件过期（可能下载中文件存在错误）我们就不保持了
                    if (file.Status != DownloadFileStatus.DownloadSuccess && DownloadFileStatus.FileExpired.Equals(file.Status))
                    {
                        continue;
                    }
                    //如果数据库存在，则不写入
                    var model = data.FirstOrDefault(x => x.Url == m);
                    if (model == null)
                    {
                        wait.Add(new InsFileRecord
                        {
                            Url = file.Url,
                            Path = file.Path,
                            FileName = file.FileName,
                            VideoImage = file.VideoImage,
                            Status = file.Status,
                            Type = file.Type
                        });
                    }
                    else
                    {
                        model.Path = file.Path;
                        model.FileName = file.FileName;
                        model.VideoImage = file.VideoImage;
                        model.Status = file.Status;
                        model.Type = file.Type;
                        waitUpdateData.Add(model);
                    }
                }
                if (!wait.Any())
                {
                    return;
                }
                // A URL is removed from _success only after the write reports affected rows. If
                // the write fails, the URL stays queued and is retried on the next round.
                if (this.Db.Insertable<InsFileRecord>(wait).ExecuteCommand() > 0)
                {
                    //清除缓存
                    foreach (var m in wait)
                    {
                        var file = FirstOrDefault(m.Url);
                        lock (_success) { _success.Remove(m.Url); }
                    }
                }
                if (this.Db.Updateable<InsFileRecord>(waitUpdateData).ExecuteCommand() > 0)
                {
                    //清除缓存
                    foreach (var m in waitUpdateData)
                    {
                        var file = FirstOrDefault(m.Url);
                        lock (_success) { _success.Remove(m.Url); }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void GetVideoImage()
        {
            try
            {
                //查询数据库所有为视频类型的数据
                var data = this.Db.Queryable<InsFileRecord>().Where(x => (int)x.Type == 2 && String.IsNullOrEmpty(x.VideoImage)).ToList();
                if (!data.Any())
                {
                    return;
                }
                List<InsFileRecord> wait = new List<InsFileRecord>();//存储数据库中存在视频（CType==2）但没有视频图片的数据，之所以会没有视频图片是因为当视频下载完成时1.生成视频图片成功；2.生成视频图片失败
                foreach (var file in data)
                {
                    // Derives the same thumbnail path as the download handler, so an image made
                    // there is found here and not made again.
                    string videoImage = Path.Combine(Path.GetDirectoryName(file.Path), Path.GetFileNameWithoutExtension(file.Path) + "_VideoImage.jpg");
                    if (File.Exists(videoImage) || VideoHelper.GetVideoFirstFrame(file.Path, videoImage))
                    {
                        file.VideoImage = videoImage;
                        // Also updates the cached entry so that _files and the table report the
                        // same thumbnail.
                        this.FirstOrDefault(file.Url).VideoImage = videoImage;
                        wait.Add(file);
                    }
                }
                // Only rows whose thumbnail was found or made are updated. The rest keep an empty
                // VideoImage and are tried again next round.
                this.Db.Updateable<InsFileRecord>(wait).ExecuteCommand();
            }
            catch (Exception)
            {
            }
        }
    }
}
