/*
 * Produces video thumbnails and durations. GetOneFrameImageFromVideo asks the DeviceManager
 * singleton for a 122x122 frame and writes it to a temporary "_ori" file.
 * ImageHelper.SaveThubmFile then turns that file into the final thumbnail, and the callback runs;
 * a static write lock lets only one such call run at a time. GetOneFrameImageFromLocalPath instead
 * runs the bundled ffmpeg.exe and calls back once the output file exists. GetVideoDuration reads
 * the length through NReco's FFProbe.
 */
using System.Collections.Concurrent;
using TS.Common.Helper;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NReco.VideoInfo;
using log4net;
using AppService.Core;
using UltData.Manager;

namespace UltData.Helper
{
    public static class FFmpegHelper
    {
        private static readonly string FFmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\ffmpegs\ffmpeg.exe");

        private static ILog logger = LogManager.GetLogger("FFmpegHelper");

        /// <summary>
        /// All three standard streams are redirected, which requires UseShellExecute to be false;
        /// the child process runs without a window.
        /// </summary>
        private static Process CreateProcess(string filename) => new Process()
        {
            StartInfo =
                    {
                        FileName = filename,

                        RedirectStandardOutput = true,

                        UseShellExecute = false,

                        WindowStyle = ProcessWindowStyle.Hidden,

                        CreateNoWindow = true,

                        RedirectStandardInput = true,

                        RedirectStandardError = true,

                    }
        };

        /// <summary>
        /// Returns the first running process whose name contains "ffmpeg" in any letter case, or
        /// null if none does.
        /// </summary>
        private static Process GetFFmpegPropcess()
        {
            foreach (var p in Process.GetProcesses())
            {
                if (p.ProcessName.ToLower().Contains("ffmpeg"))
                    return p;
            }
            return null;
        }

        private static readonly object obj_lock = new object();

        private static System.Threading.ReaderWriterLockSlim thumbnailWriteLock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// The callback runs only when DeviceManager returned a frame, and it runs while the write
        /// lock is held. The lock's default policy forbids recursion, so the callback must not call
        /// this method again on the same thread. Errors are logged and not rethrown.
        /// </summary>
        public static void GetOneFrameImageFromVideo(string videoPath, string thumbnailPath, Action callback)
        {
            thumbnailWriteLock.EnterWriteLock();
            try
            {
                string oriPath = thumbnailPath + "_ori";

                byte[] buffer = GetVideoImageEx(videoPath, 122, 122);
                if (buffer != null)
                {
                    using (FileStream fs = new FileStream(oriPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        fs.Write(buffer, 0, buffer.Length);
                        fs.Flush();
                    }

                    if (File.Exists(oriPath))
                    {
                        // The thumbnail is rendered from the raw frame file at size 122, and the
                        // raw file is removed afterwards.
                        ImageHelper.SaveThubmFile(oriPath, thumbnailPath, 122, false);
                        File.Delete(oriPath);
                    }

                    if (callback != null)
                    {
                        callback();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, ex);
            }
            finally
            {
                thumbnailWriteLock.ExitWriteLock();
            }
        }

        public static byte[] GetVideoImageEx(string videoPath, int width, int height)
        {
            byte[] thumb = null;
            // thumb stays null unless GetVideoThumb assigns it through the ref parameter;
            // GetOneFrameImageFromVideo then skips the write and the callback.
            Singleton<DeviceManager>.GetInstance().GetVideoThumb(videoPath, width, height, ref thumb);
            return thumb;
        }

        /// <summary>
        /// 取得视频的一帧图片
        /// </summary>
        /// <param name="videoPath">视频路径</param>
        /// <param name="thumbnailPath">图片路径</param>
        /// <param name="callback">获取图片成功之后的回调</param>
        public static void GetOneFrameImageFromLocalPath(string videoPath, string thumbnailPath, Action callback)
        {
            using (Process process = CreateProcess(FFmpegPath))
            {
                // Both paths are quoted so that spaces survive in the argument string; "-f image2"
                // selects ffmpeg's image muxer, and a low "-q:v" value means higher image quality.
                string videoForFfmpeg = string.Format("\"{0}\"", videoPath);
                string thumbnailForFfmpeg = string.Format("\"{0}\"", thumbnailPath);
                process.StartInfo.Arguments = " -i " + videoForFfmpeg + " -q:v 2 -f image2 " + thumbnailForFfmpeg;
                int invoked = 0;
                // A null Data marks the end of that stream. Whichever stream ends first while the
                // thumbnail exists fires the callback, and Interlocked.Exchange keeps it to at
                // most once even though both handlers can run concurrently. If neither handler
                // sees the file, the callback never runs.
                process.ErrorDataReceived += new DataReceivedEventHandler((sender, e) =>
                {
                    if (e.Data == null && File.Exists(thumbnailPath) && Interlocked.Exchange(ref invoked, 1) == 0)
                    {
                        callback?.Invoke();
                    }
                });
                process.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
                {
                    if (e.Data == null && File.Exists(thumbnailPath) && Interlocked.Exchange(ref invoked, 1) == 0)
                    {
                        callback?.Invoke();
                    }
                });
                // The asynchronous reads can only begin after Start. The parameterless WaitForExit
                // also waits for both redirected streams to end, so any callback has already run
                // when this method returns.
                process.Start();
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();
                process.WaitForExit();
            }
        }

        /// <summary>
        /// A missing file or any probing error yields "00:00:00"; "hh" shows only the hours
        /// component, so a 25-hour duration is shown as "01:00:00".
        /// </summary>
        public static string GetVideoDuration(string videoPath)
        {
            if(!File.Exists(videoPath))
                return "00:00:00";
            try
            {
                var ffmpegline = new FFProbe();//ffmpeg程序自带的跨平台视频信息工具
                var videoInfo = ffmpegline.GetMediaInfo(videoPath);//视频信息
                TimeSpan duration = videoInfo.Duration;
                string durationString = duration.ToString(@"hh\:mm\:ss");
                return durationString;
            }
            catch (Exception ex)
            {
                return "00:00:00";
            }
        }
    }
}
