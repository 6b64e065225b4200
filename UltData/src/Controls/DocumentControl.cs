/*
 * Shows a preview of a file chosen by path, either as plain text or as a PNG image. ReadFile picks
 * the route from the file name. Text files are read and decoded on a worker thread. HWP, Office
 * and PDF files go to SaveAsImage, which asks NamedPipeDoc to render a temporary PNG and caches it
 * in DocumentHelper.AllDocs by source path. Every background result is applied through
 * Dispatcher.Invoke and is dropped when FilePath no longer equals the path it was started for, so
 * a slow earlier load cannot overwrite a newer one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Interop;
using System.Collections.Concurrent;
using DeviceProcessor.Utils;
using TS.Document;
using System.Diagnostics;
using UtfUnknown;
using UltData.Helper;
using CYSAREX.Preview.Controls;
using TS.ControlLibV2.Enums;


namespace UltData.Controls
{
    /// <summary>
    /// 文档预览
    /// </summary>
    public class DocumentControl: Document
    {
        /// <summary>
        /// 标识图片还是文档
        /// </summary>
        public static readonly DependencyProperty IsImageProperty =
            DependencyProperty.Register("IsImage", typeof(bool), typeof(DocumentControl), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false. ReadFile sets it to false on the text route and to true on the
        /// conversion route.
        /// </summary>
        public bool IsImage
        {
            get { return (bool)GetValue(IsImageProperty); }
            set { SetValue(IsImageProperty, value); }
        }

        /// <summary>
        /// State goes to Loading first, and every branch below ends in Success or LoadFailed on the
        /// UI thread, unless another file has been chosen by then.
        /// </summary>
        protected override void ReadFile(string path)
        {
            SetValue(StatePropertyKey, FileLoadedState.Loading);
            if (string.IsNullOrEmpty(path))
            {
                SetValue(StatePropertyKey, FileLoadedState.LoadFailed);
                return;
            }
            // A path converted earlier maps to its PNG file here, so the shared image control is
            // reused and no new conversion starts. Success is still applied after a 200 ms delay
            // on a worker thread.
            if (DocumentHelper.AllDocs.TryGetValue(path, out var img))
            {
                _img.SourceImage = img;
                Content = _img;
                Task.Run(() =>
                {
                    Thread.Sleep(200);
                    Dispatcher.Invoke(() =>
                     {
                         if (FilePath != path) return;
                         SetValue(StatePropertyKey, FileLoadedState.Success);
                     });
                });
                return;
            }
            SetValue(StatePropertyKey, FileLoadedState.Loading);
            if (!File.Exists(path))
            {
                SetValue(StatePropertyKey, FileLoadedState.LoadFailed);
                return;
            }
            var fileName = Path.GetFileName(path);
            // For a path without an extension, the type checks below use the file name from an
            // IPreview data context instead. The extension passed to SaveAsImage also comes from
            // this name.
            if (string.IsNullOrEmpty(Path.GetExtension(fileName)))
            {
                if (DataContext is CYSAREX.Preview.Interfaces.IPreview preview)
                {
                    fileName = preview.FileName;
                }
            }
            if (IsTxt(fileName))
            {
                IsImage = false;
                Task.Run(() =>
                {
                    /* 注释:
                     * 这里设计是为了获取文本编码 
                     * 因windows的编码类型比较少  使用 StreamReader不能获取到潜在的编码类型
                     * 引入了一个开源包 用来检测编码
                     * 但这个时间会比较久
                     * 所以只去前面3k 做检测
                     */
                    StringBuilder sb = new StringBuilder();
                    using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // Only the first 3072 bytes are read, decoded and shown. A 10,000-byte
                        // file shows just the text from its first 3072 bytes, while a smaller file
                        // is read whole.
                        var len = (int)(file.Length > 1024 * 3 ? 1024 * 3 : file.Length);
                        byte[] buffer = new byte[len];
                        int r = file.Read(buffer, 0, buffer.Length);
                        // UTF-8 stays the encoding when detection returns no result or throws. The
                        // decode uses r, the number of bytes that Read actually returned.
                        Encoding encoding = Encoding.UTF8;
                        try
                        {
                            var tmp = CharsetDetector.DetectFromBytes(buffer)?.Detected;
                            if (tmp != null)
                            {
                                encoding = tmp.Encoding;
                            }
                        }
                        catch
                        {
                        }
                        sb.Append(encoding.GetString(buffer, 0, r));
                    }
                    var content = sb.ToString();
                    Dispatcher.Invoke(() =>
                     {
                         if (FilePath != path) return;
                         TS.ControlLibV2.Controls.TextBlock txt = new TS.ControlLibV2.Controls.TextBlock();
                         txt.Text = content;
                         txt.TextWrapping = TextWrapping.Wrap;
                         // The text goes into a wrapping TextBlock inside a ScrollViewer that
                         // scrolls only vertically and is styled from the application resource
                         // SV_CommonStyle.
                         var sv = new TS.ControlLibV2.Controls.ScrollViewer
                         {
                             Style = Application.Current.FindResource("SV_CommonStyle") as Style,
                             VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                             HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                             Content = txt,
                         };
                         Content = sv;
                         SetValue(StatePropertyKey, FileLoadedState.Success);
                     });
                });
                return;
            }
            else if ((DocumentHelper.IsHwp(fileName) && DocumentHelper.IsSupportHwp) || (DocumentHelper.IsSupportOfficePreview(fileName) && DocumentHelper.IsSupportOffice) || DocumentHelper.IsPdf(fileName))
            {
                // HWP and Office types are converted only when DocumentHelper reports support for
                // them, while PDF is converted regardless. Anything not matched here ends in
                // LoadFailed after a 200 ms delay.
                SaveAsImage(path, fileName);
                return;
            }
            else
            {
                Task.Run(() =>
                {
                    Thread.Sleep(200);
                    Dispatcher.Invoke(() =>
                    {
                        if (FilePath != path) return;
                        SetValue(StatePropertyKey, FileLoadedState.LoadFailed);
                    });
                });
            }
        }
        /// <summary>
        /// One image control is shared by the cached and converted routes, and each load just swaps
        /// its SourceImage.
        /// </summary>
        private TS.ControlLibV2.Controls.Image _img = new TS.ControlLibV2.Controls.Image();
        /// <summary>
        /// Shared across calls and restarted by each SaveAsImage, so it measures only the latest
        /// request, including its one-second initial wait.
        /// </summary>
        Stopwatch sw = Stopwatch.StartNew();
        /// <summary>
        /// 图片预览
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        private void SaveAsImage(string path, string fileName)
        {
            IsImage = true;
            // Timeout is multiplied by 1000 into milliseconds, so a Timeout of 30 gives 30000 ms
            // for the conversion call.
            int timeOut = Timeout * 1000;
            sw.Restart();
            NamedPipeDoc.Instance.Cancel();
            Task.Run(() =>
            {
                Thread.Sleep(1000);//等待上一个启动结束  这里针对连续并发
                // Each attempt writes to a fresh GUID-named PNG in the temp folder. SaveAsImage
                // takes the path by ref and may replace it, and the final value is what gets
                // cached and shown.
                var outFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".png");
                LogUtil.Info("Start SaveAsImage");
                if (!NamedPipeDoc.Instance.SaveAsImage(path, Path.GetExtension(fileName), ref outFile, timeOut))
                {
                    Dispatcher.Invoke(() =>
                    {
                        if (FilePath != path) return;
                        SetValue(StatePropertyKey, FileLoadedState.LoadFailed);
                        // A failure counts as a timeout when it arrives within one second of the
                        // limit. With 30000 ms, an elapsed 29500 gives 30500 > 30000 and runs
                        // TimeoutCmd, while a failure at 8000 ms only sets LoadFailed.
                        if (sw.ElapsedMilliseconds + 1000 > timeOut)
                        {
                            LogUtil.Info("Timeout");
                            TimeoutCmd?.Execute(null);
                        }
                    });
                    LogUtil.Info("Fail SaveAsImage");
                    return;
                }
                LogUtil.Info("Success SaveAsImage:" + outFile);
                // The cache entry is added even if another file has been selected by now. TryAdd
                // keeps any existing entry for the same path.
                DocumentHelper.AllDocs.TryAdd(path, outFile);
                Dispatcher.Invoke(() =>
                {
                    if (FilePath != path) return;
                    _img.SourceImage = outFile;
                    Content = _img;
                    SetValue(StatePropertyKey, FileLoadedState.Success);
                });
            });
        }
    }
}
