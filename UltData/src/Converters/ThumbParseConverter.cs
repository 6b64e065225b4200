/*
 * Loads real thumbnails into Images in lists. Convert puts a placeholder icon into the bound Image
 * at once. Outside Normal mode, it then queues the file with that Image under a fresh numeric Uid.
 * A single static background thread, started by the first instance, takes queued entries in
 * ascending key order. It reads a cached thumbnail from the file's temp path or builds one, then
 * marshals the result to the Image's dispatcher. OnImageRender applies the result only if the
 * Image still carries that Uid, so Images that were unloaded or rebound discard stale results.
 * Unload handlers and scroll-thumb drag events prune the queue, wake the worker or load cached
 * thumbnails directly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UltData.Helper;
using UltData.Model.iCloud;

namespace UltData.Converters
{
    public class ThumbParseConverter : IMultiValueConverter
    {
        /// <summary>
        /// Placeholder icons per folder type, read from application resources when the type is
        /// first used. Application.Current must exist by then. A resource that is absent or is not
        /// a DrawingImage gives a null entry.
        /// </summary>
        private static readonly Dictionary<FolderType, ImageSource> _iconTypeDic =
            new Dictionary<FolderType, ImageSource>
            {
                { FolderType.BPhoto, (Application.Current.Resources["ImageFailDrawingImage"] as DrawingImage) },
                { FolderType.CVideo, (Application.Current.Resources["VideoFailDrawingImage"] as DrawingImage) },
                { FolderType.DDocument, (Application.Current.Resources["DocumentFailDrawingImage"] as DrawingImage) },
                { FolderType.SAudio, (Application.Current.Resources["AudioFailDrawingImage"] as DrawingImage) },
                { FolderType.D7APPData, (Application.Current.Resources["DocumentFailDrawingImage"] as DrawingImage) },
                { FolderType.D9Undefined, (Application.Current.Resources["DocumentFailDrawingImage"] as DrawingImage) },
            };
        /// <summary>
        /// Checked by the worker loop before each item.
        /// </summary>
        private static readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
        /// <summary>
        /// Wakes the worker when it is blocked on an empty queue. Auto-reset means one Set releases
        /// one wait, and a Set made while the worker is busy stays signalled until its next wait.
        /// </summary>
        private static readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Pending work shared by the UI thread and the worker. The key is the number stored in the
        /// Image's Uid, and the value pairs the file with the Image to fill. Removing a key cancels
        /// that request.
        /// </summary>
        private static readonly ConcurrentDictionary<ulong, Tuple<DiskFile, Image>> _fileDic = new ConcurrentDictionary<ulong, Tuple<DiskFile, Image>>();
        /// <summary>
        /// Scroll bar and thumb of the scan list. They are found lazily from a scanned Image and
        /// cleared by their Unloaded handlers, so a later Convert looks them up again.
        /// </summary>
        private static ScrollBar _scanScrollBar = null;
        private static ScrollBar _previewScrollBar = null;
        private static Thumb _scanThumb = null;
        /// <summary>
        /// Set to 1 once the worker thread has been started. It is only accessed through
        /// Interlocked, via IsInited.
        /// </summary>
        private static long _isInited = 0;
        private static Thread _parseThread = null;
        /// <summary>
        /// Last Uid number handed out. Convert increments it and Clear resets it.
        /// </summary>
        private static ulong _id = 0;

        /// <summary>
        /// 获取一个值以指示是否已完成初始化
        /// </summary>
        public static bool IsInited
        {
            // Interlocked.Read gives an atomic 64-bit read, even in a 32-bit process.
            get => Interlocked.Read(ref _isInited) == 1L;
            private set => Interlocked.Exchange(ref _isInited, value ? 1L : 0L);
        }

        public ThumbParseConverter()
        {
            // The first instance to get here starts the worker. Later instances share it and all
            // other static state.
            if (!IsInited)
            {
                IsInited = true;
                _parseThread = new Thread(new ThreadStart(() => { OnParseThumb(); }));
                _parseThread.IsBackground = true;
                // The worker creates WPF bitmap objects, so it runs as an STA thread. As a
                // background thread, it does not keep the process alive.
                _parseThread.SetApartmentState(ApartmentState.STA);
                _parseThread.Start();
            }
        }

        /// <summary>
        /// 获取或设置模式
        /// </summary>
        public ThumbMode Mode { get; set; }

        /// <summary>
        /// 将值从源类型到目标类型上进行转换
        /// </summary>
        /// <param name="values">值</param>
        /// <param name="targetType">目的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns>转换后的值</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The binding's own result is always null. Output goes into the passed Image's
                // Source directly, here and later from the worker.
                if (values == null || values.Length < 2)
                {
                    return null;
                }
                DiskFile @file = null;
                Image image = null;
                // In Note mode, the first value is a note field whose AttachmentId looks up the
                // DiskFile in ICloudDataHelper.NoteFileDic. An unknown id leaves the file null, so
                // nothing is set.
                if (Mode == ThumbMode.Note)
                {
                    NoteLabelField noteField = values[0] as NoteLabelField;
                    @file = (noteField != null && noteField.AttachmentId != null && ICloudDataHelper.NoteFileDic.ContainsKey(noteField.AttachmentId)) ?
                        ICloudDataHelper.NoteFileDic[noteField.AttachmentId] : null;
                }
                else
                {
                    @file = (values[0] as DiskFile);
                }
                image = (values[1] as Image);
                if (@file == null || image == null)
                {
                    return null;
                }
                // The placeholder is set before any queuing, so an Image shows an icon even if its
                // real thumbnail never arrives.
                InitImage(@file, image);
                // Normal mode stops at the placeholder and queues nothing.
                if (Mode == ThumbMode.Normal)
                {
                    return null;
                }
                // Uid转换防止溢出
                if (_id + 1000000uL > ulong.MaxValue)
                {
                    _id = 0uL;
                }
                // A reused Image still carries the Uid of its previous request. Dropping that
                // entry keeps the worker from decoding a file this Image no longer shows.
                if (image.Uid != null && ulong.TryParse(image.Uid, out ulong id))
                {
                    Tuple<DiskFile, Image> tuple = null;
                    _fileDic.TryRemove(id, out tuple);
                }
                // Each conversion gets a new number, even for the same Image. A result already in
                // flight under the old number therefore fails the Uid check in OnImageRender.
                _id++;
                image.Uid = string.Format("{0}", _id);
                // Only videos, and photos with a previewable file name and nonzero size, are
                // queued. Other types keep the placeholder.
                if (@file.FolderType == FolderType.CVideo)
                {
                    AddFileDic(@file, _id, image);
                    ScrollBarHandle(image, Mode);
                }
                else if (@file.FolderType == FolderType.BPhoto && @file.FileName.IsSupportImagePreview())
                {
                    if (@file.Size > 0uL)
                    {
                        AddFileDic(@file, _id, image);
                        ScrollBarHandle(image, Mode);
                    }
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Picks the placeholder. An empty extension, or a folder type without an entry, falls back
        /// to the D9Undefined icon. Stretch.None keeps the icon at its own size until OnImageRender
        /// switches to UniformToFill.
        /// </summary>
        private void InitImage(DiskFile file, Image image)
        {
            if (string.IsNullOrWhiteSpace(file.Extension))
            {
                image.Source = _iconTypeDic[FolderType.D9Undefined];
            }
            else
            {
                if (_iconTypeDic.ContainsKey(file.FolderType))
                {
                    image.Source = _iconTypeDic[file.FolderType];
                }
                else
                {
                    image.Source = _iconTypeDic[FolderType.D9Undefined];
                }
            }
            image.Stretch = Stretch.None;
        }

        /// <summary>
        /// 加载缓存文件
        /// </summary>
        private static void LoadCacheImageFile()
        {
            // Runs on the UI thread after a thumb drag. Each queued entry whose file is already
            // decoded and whose temp file exists is loaded here, taken out of the queue and
            // rendered, instead of waiting for the worker. It iterates a snapshot of the keys
            // because the worker may remove entries meanwhile.
            foreach (var key in _fileDic.Keys.ToList())
            {
                if (_fileDic.ContainsKey(key))
                {
                    DiskFile file = _fileDic[key].Item1;
                    if (file.FileDecode == FileDecode.Normal)
                    {
                        string tempFile = DiskSpaceHelper.GetTempFile(file);
                        if (!string.IsNullOrWhiteSpace(tempFile) && File.Exists(tempFile))
                        {
                            Image image = _fileDic[key].Item2;
                            BitmapSource bitmapSource = tempFile.ToBitmap();
                            _fileDic.TryRemove(key, out Tuple<DiskFile, Image> tuple);
                            // Background priority lets pending input and layout run first.
                            // OnImageRender still checks the Uid before showing the bitmap.
                            image.Dispatcher?.Invoke(new Action(() => { OnImageRender(key, image, bitmapSource); }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                    }
                }
            }
            // Entries that still need decoding are left for the worker, which is woken here.
            if (_fileDic.Count > 0)
            {
                _autoResetEvent.Set();
            }
        }

        /// <summary>
        /// Queues a request. The Unloaded hook lets an Image that leaves the tree remove its own
        /// entry. TryAdd keeps the existing pair if the id is already present.
        /// </summary>
        private static void AddFileDic(DiskFile file, ulong id, Image image)
        {
            image.Unloaded -= new RoutedEventHandler(OnImageUnloaded);
            image.Unloaded += new RoutedEventHandler(OnImageUnloaded);
            _fileDic.TryAdd(id, Tuple.Create(file, image));
        }

        /// <summary>
        /// Walks up to the ScrollViewer named PART_ViewScroll and down to its
        /// PART_VerticalScrollBar, hooking the bar's Unloaded so the cached reference gets cleared.
        /// Returns null when either part is missing.
        /// </summary>
        private static ScrollBar GetScrollBar(Image image)
        {
            ScrollViewer scrollViewer = image.GetParentObject<ScrollViewer>("PART_ViewScroll");
            if (scrollViewer != null)
            {
                ScrollBar scrollBar = scrollViewer.GetChildObject<ScrollBar>("PART_VerticalScrollBar");
                if (scrollBar != null)
                {
                    scrollBar.Unloaded -= new RoutedEventHandler(OnScrollBarUnloaded);
                    scrollBar.Unloaded += new RoutedEventHandler(OnScrollBarUnloaded);
                    return scrollBar;
                }
            }
            return null;
        }

        /// <summary>
        /// Hooks the thumb of the bar's track: its Unloaded clears the cache and its DragCompleted
        /// runs LoadCacheImageFile. Each handler is removed before being added, so repeated lookups
        /// keep one subscription.
        /// </summary>
        private static Thumb GetThumb(ScrollBar scrollBar)
        {
            if (scrollBar != null && scrollBar.Track != null && scrollBar.Track.Thumb != null)
            {
                scrollBar.Track.Thumb.Unloaded -= new RoutedEventHandler(OnThumbUnloaded);
                scrollBar.Track.Thumb.Unloaded += new RoutedEventHandler(OnThumbUnloaded);
                scrollBar.Track.Thumb.DragCompleted -= new DragCompletedEventHandler(OnThumbDragCompleted);
                scrollBar.Track.Thumb.DragCompleted += new DragCompletedEventHandler(OnThumbDragCompleted);
                return scrollBar.Track.Thumb;
            }
            return null;
        }

        private static void OnScrollBarUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is ScrollBar scrollBar))
                {
                    return;
                }
                scrollBar.Unloaded -= new RoutedEventHandler(OnScrollBarUnloaded);
                if (_scanScrollBar == scrollBar)
                {
                    _scanScrollBar = null;
                }
                if (_previewScrollBar == scrollBar)
                {
                    _previewScrollBar = null;
                }
            }
            catch (Exception) { }
        }

        private static void OnThumbUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is Thumb thumb))
                {
                    return;
                }
                thumb.Unloaded -= new RoutedEventHandler(OnThumbUnloaded);
                thumb.DragCompleted -= new DragCompletedEventHandler(OnThumbDragCompleted);
                if (_scanThumb == thumb)
                {
                    _scanThumb = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Wakes the worker after a request is queued, except while the user drags the scan list's
        /// thumb. Only Scan mode looks up a thumb, so in other modes the worker is always
        /// signalled. The worker blocks only on an empty queue, so skipping the signal just keeps
        /// an idle worker asleep during a drag. The HandleProcessCorruptedStateExceptions attribute
        /// lets the catch also receive corrupted-state exceptions on .NET Framework.
        /// </summary>
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        private static void ScrollBarHandle(Image image, ThumbMode mode)
        {
            try
            {
                Thumb thumb = null;
                if (mode == ThumbMode.Scan)
                {
                    if (_scanScrollBar == null)
                    {
                        _scanScrollBar = GetScrollBar(image);
                    }
                    // The thumb comes from the cached bar. While the bar is still null, GetThumb
                    // returns null and the lookup is repeated on the next call.
                    if (_scanThumb == null)
                    {
                        _scanThumb = GetThumb(_scanScrollBar);
                    }
                    thumb = _scanThumb;
                }
                if (thumb != null && thumb.IsDragging)
                {
                    return;
                }
                _autoResetEvent?.Set();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Attached in GetThumb and raised on the UI thread when a drag of the scan thumb ends.
        /// </summary>
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        private static void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // 拖拽缩略条完成，处理完成的图片和已经完成处理的图片，防止未处理的图片无分辨率显示
            try
            {
                LoadCacheImageFile();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Worker loop. It blocks while the queue is empty; otherwise it takes the smallest key,
        /// which is the oldest outstanding request, and decodes that entry. Min scans every key for
        /// each item.
        /// </summary>
        private static void OnParseThumb()
        {
            while (!_tokenSource.IsCancellationRequested)
            {
                try
                {
                    if (_fileDic.Count == 0)
                    {
                        _autoResetEvent.WaitOne();
                        continue;
                    }
                    ulong key = _fileDic.Keys.Min();
                    // A failed TryRemove means Convert, Reset or an unload took that entry first,
                    // so the loop moves on.
                    if (!_fileDic.TryRemove(key, out Tuple<DiskFile, Image> tuple))
                    {
                        continue;
                    }
                    DiskFile file = tuple.Item1;
                    try
                    {
                        // Files already marked Fail are not retried. The continue still passes
                        // through the loop condition.
                        if (file == null || file.FileDecode == FileDecode.Fail)
                        {
                            continue;
                        }
                        // iCloud Drive files use the photo path when IsExist is set and
                        // OniCloudDiskPhotoConvert otherwise. Photo, video, note and calendar
                        // attachment scans choose the photo or video path by folder type. Any
                        // other scan type is dropped without touching the Image.
                        switch (file.ScanType)
                        {
                            case FileScanType.ICLOUD_DISK_SCAN:
                                if (file.IsExist)
                                {
                                    OniCloudPhotoConvert(tuple.Item2, key, file);
                                }
                                else
                                {
                                    OniCloudDiskPhotoConvert(tuple.Item2, key, file);
                                }
                                break;
                            case FileScanType.ICLOUD_PHOTO_SCAN:
                            case FileScanType.ICLOUD_VIDEO_SCAN:
                            case FileScanType.ICLOUD_NOTE_ATTACH_SCAN:
                            case FileScanType.ICLOUD_CALENDAR_ATTACH_SCAN:
                                {
                                    if (file.FolderType == FolderType.BPhoto)
                                    {
                                        OniCloudPhotoConvert(tuple.Item2, key, file);
                                    }
                                    else if (file.FolderType == FolderType.CVideo)
                                    {
                                        OniCloudAVConvert(tuple.Item2, key, file);
                                    }
                                }
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        // An exception while converting marks the file Fail on the Image's
                        // dispatcher, so the worker skips it on later requests.
                        if (file != null)
                        {
                            if (tuple.Item2.Dispatcher != null)
                            {
                                tuple.Item2.Dispatcher.Invoke(new Action(() =>
                                {
                                    file.FileDecode = FileDecode.Fail;
                                }), System.Windows.Threading.DispatcherPriority.Background);
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Thumbnail path for iCloud Drive files not flagged IsExist. With FileDecode Normal, the
        /// temp file holds a cached thumbnail and is decoded at width 120; if that file is missing,
        /// nothing is rendered and the placeholder stays. Otherwise GetiCloudPhotoFileThumb is
        /// given the temp path. On success, the UI-thread callback records that path as SourcePath
        /// and sets Normal, so the next request takes the cached branch.
        /// </summary>
        private static void OniCloudDiskPhotoConvert(Image image, ulong id, DiskFile file)
        {
            BitmapSource bitmapSource = null;
            if (file.FileDecode == FileDecode.Normal)
            {
                string tempFile = DiskSpaceHelper.GetTempFile(file);
                if (!string.IsNullOrWhiteSpace(tempFile) && File.Exists(tempFile))
                {
                    bitmapSource = tempFile.ToBitmap(file.FileName.GetExtension(), 120, out _);
                    if (image.Dispatcher != null)
                    {
                        // Decoding happens on the worker. Only the null check, the state change
                        // and the render run on the UI thread, and Invoke blocks the worker until
                        // they finish.
                        image.Dispatcher.Invoke(new Action(() =>
                        {
                            if (bitmapSource == null)
                            {
                                file.FileDecode = FileDecode.Fail;
                                return;
                            }
                            OnImageRender(id, image, bitmapSource);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
            else
            {
                string tempFile = DiskSpaceHelper.GetTempFile(file);
                bitmapSource = file.GetiCloudPhotoFileThumb(tempFile, 120);
                if (image.Dispatcher != null)
                {
                    image.Dispatcher.Invoke(new Action(() =>
                    {
                        if (bitmapSource == null)
                        {
                            file.FileDecode = FileDecode.Fail;
                            return;
                        }
                        file.SourcePath = tempFile;
                        file.FileDecode = FileDecode.Normal;
                        OnImageRender(id, image, bitmapSource);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// Photo path. Normal means a thumbnail was cached earlier, so the temp file is loaded with
        /// ToBitmap() and no width. Otherwise SourcePath is decoded at width 120, saved as JPG to
        /// the temp path, and the file is marked Normal. A missing source marks the file Fail.
        /// </summary>
        private static void OniCloudPhotoConvert(Image image, ulong id, DiskFile file)
        {
            BitmapSource bitmapSource = null;
            if (file.FileDecode == FileDecode.Normal)
            {
                string tempFile = DiskSpaceHelper.GetTempFile(file);
                if (!string.IsNullOrWhiteSpace(tempFile) && File.Exists(tempFile))
                {
                    bitmapSource = tempFile.ToBitmap();
                    if (image.Dispatcher != null)
                    {
                        image.Dispatcher.Invoke(new Action(() =>
                        {
                            if (bitmapSource == null)
                            {
                                file.FileDecode = FileDecode.Fail;
                                return;
                            }
                            OnImageRender(id, image, bitmapSource);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(file.SourcePath) && File.Exists(file.SourcePath))
                {
                    bitmapSource = file.SourcePath.ToBitmap(file.FileName.GetExtension(), 120, out _);
                    if (bitmapSource != null)
                    {
                        // Save runs before the UI callback, so the cache file exists by the time
                        // FileDecode becomes Normal.
                        bitmapSource.Save(DiskSpaceHelper.GetTempFile(file), BitmapFormat.Jpg);
                    }
                    if (image.Dispatcher != null)
                    {
                        image.Dispatcher.Invoke(new Action(() =>
                        {
                            if (bitmapSource == null)
                            {
                                file.FileDecode = FileDecode.Fail;
                                return;
                            }
                            file.FileDecode = FileDecode.Normal;
                            OnImageRender(id, image, bitmapSource);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
                else
                {
                    if (image.Dispatcher != null)
                    {
                        image.Dispatcher.Invoke(new Action(() =>
                        {
                            file.FileDecode = FileDecode.Fail;
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
        }

        /// <summary>
        /// Video path. It follows the same caching scheme as the photo path, except that an
        /// uncached thumbnail is read from the first frame that VideoHelper writes to the temp
        /// path.
        /// </summary>
        private static void OniCloudAVConvert(Image image, ulong id, DiskFile file)
        {
            BitmapSource bitmapSource = null;
            if (file.FileDecode == FileDecode.Normal)
            {
                string tempFile = DiskSpaceHelper.GetTempFile(file);
                if (!string.IsNullOrWhiteSpace(tempFile) && File.Exists(tempFile))
                {
                    bitmapSource = tempFile.ToBitmap();
                    if (image.Dispatcher != null)
                    {
                        image.Dispatcher.Invoke(new Action(() =>
                        {
                            if (bitmapSource == null)
                            {
                                file.FileDecode = FileDecode.Fail;
                                return;
                            }
                            OnImageRender(id, image, bitmapSource);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(file.SourcePath) && File.Exists(file.SourcePath))
                {
                    string fileName = DiskSpaceHelper.GetTempFile(file);
                    Task task = Task.Factory.StartNew(new Action(() => { VideoHelper.GetVideoFirstFrame(file.SourcePath, fileName); }), TaskCreationOptions.PreferFairness);
                    // The extraction gets at most 30 seconds. After that, processes named ffmpeg
                    // are ended and loading continues with whatever the path holds, which can give
                    // a null bitmap and a Fail mark.
                    if (!task.Wait(TimeSpan.FromSeconds(30)))
                    {
                        Win32Helper.KillProcess("ffmpeg");
                    }
                    bitmapSource = fileName.ToBitmap();
                    if (bitmapSource != null)
                    {
                        bitmapSource.Save(DiskSpaceHelper.GetTempFile(file), BitmapFormat.Jpg);
                    }
                    if (image.Dispatcher != null)
                    {
                        image.Dispatcher.Invoke(new Action(() =>
                        {
                            if (bitmapSource == null)
                            {
                                file.FileDecode = FileDecode.Fail;
                                return;
                            }
                            file.FileDecode = FileDecode.Normal;
                            OnImageRender(id, image, bitmapSource);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
                else
                {
                    if (image.Dispatcher != null)
                    {
                        image.Dispatcher.Invoke(new Action(() =>
                        {
                            file.FileDecode = FileDecode.Fail;
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. An empty Uid means the Image was unloaded, and a different number
        /// means it was rebound to another request; in both cases the new bitmap is freed instead
        /// of shown. On a match, the previous source is freed and replaced, and UniformToFill
        /// scales the thumbnail to cover the Image, cropping the overflow.
        /// </summary>
        private static void OnImageRender(ulong id, Image image, BitmapSource bitmapSource)
        {
            try
            {
                var uid = image.Uid;
                if (string.IsNullOrWhiteSpace(uid))
                {
                    bitmapSource.ImageSourceDispose();
                    return;
                }
                if (ulong.TryParse(uid, out ulong imageId) && id == imageId)
                {
                    image.Source.ImageSourceDispose();
                    image.Source = bitmapSource;
                    image.Stretch = Stretch.UniformToFill;
                }
                else
                {
                    bitmapSource.ImageSourceDispose();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Cancels the Image's queued request, clears its Uid so that results still in flight are
        /// discarded by OnImageRender, and frees the shown bitmap. The handler removes itself, so a
        /// later queued request on this Image hooks Unloaded again through AddFileDic.
        /// </summary>
        private static void OnImageUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is Image image))
                {
                    return;
                }
                image.Unloaded -= new RoutedEventHandler(OnImageUnloaded);
                if (image.Uid != null && ulong.TryParse(image.Uid, out ulong imageId))
                {
                    Tuple<DiskFile, Image> tuple = null;
                    _fileDic.TryRemove(imageId, out tuple);
                }
                image.Uid = null;
                image.Source.ImageSourceDispose();
                image.Source = null;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 转换值
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="targetTypes">目的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns>转换值</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public static void Reset()
        {
            // Drops all pending requests but keeps the Uid counter, so new numbers keep rising.
            _fileDic?.Clear();
        }

        /// <summary>
        /// 清空
        /// </summary>
        public static void Clear()
        {
            try
            {
                // Besides dropping pending requests, this restarts Uid numbering, so the next
                // Convert hands out 1. It also calls Dispose on NamedPipeFileImage.Instance.
                _fileDic?.Clear();
                _id = 0;
                NamedPipeFileImage.Instance.Dispose();
            }
            catch (Exception) { }
        }
    }
}
