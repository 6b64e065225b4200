/*
 * Saves the first frame of a video as an image by running the ffmpeg.exe under Resources\ffmpegs
 * beside the entry assembly. A static concurrent dictionary remembers which inputs already
 * produced a frame.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UltData.Helper
{
    public class VideoHelper
    {
        private static readonly string ffmpeg = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"Resources\ffmpegs\ffmpeg.exe");
        private static ConcurrentDictionary<string, string> _videoImages = new ConcurrentDictionary<string, string>();

        static object _lock = new object();

        public static bool GetVideoFirstFrame(string inputPath, string outputPath)
        {
            inputPath = "\"" + inputPath + "\"";
            string outputPathValue;
            // The cache key is the quoted input path. A hit returns true at once without checking
            // or writing outputPath, so only the first output path given for a video is ever
            // produced.
            if (_videoImages.TryGetValue(inputPath, out outputPathValue))
            {
                return true;
            }

            var outputFile = outputPath;
            outputPath = "\"" + outputPath + "\"";
            // -vframes 1 stops after one frame, and -q:v 1 asks for ffmpeg's lowest, best-quality
            // quantizer.
            var cmd = $"-i {inputPath} -vframes 1 -q:v 1 {outputPath}";
            ExecuteCmd(cmd);
            // Success is judged by the output file existing afterwards, not by ffmpeg's exit code,
            // so a file left by an earlier run also counts.
            if (File.Exists(outputFile))
            {
                _videoImages.TryAdd(inputPath, outputPath);
                return true;
            }
            return false;
        }

        private static bool ExecuteCmd(string cmd)
        {
            var ps = new Process
            {
                StartInfo = {
                         FileName = ffmpeg,
                         Arguments = cmd,
                         CreateNoWindow = true,
                         UseShellExecute =false,
                     }
            };
            // Returns whether the process started, after waiting for it to exit.
            // GetVideoFirstFrame ignores this value.
            var flag = ps.Start();
            ps.WaitForExit();
            return flag;
        }
    }
}
