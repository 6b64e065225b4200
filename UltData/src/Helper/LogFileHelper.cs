/*
 * Copies files from one folder into another, and packs the .log files of a folder into a 7z
 * archive by running the 7z.exe kept under the application's base directory.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace UltData.Helper
{
    /// <summary>
    /// 日志帮助
    /// </summary>
    public class LogFileHelper
    {
        #region log

        public static void CopyFile(string src, string saveFilePath)
        {
            var dir =new DirectoryInfo(src);
            // Creates a "logFile" subfolder inside src, with no error if it already exists. The
            // copy below takes only the files directly in src.
            dir.CreateSubdirectory("logFile");
            var files = Directory.GetFiles(src);
            foreach (var CurrentFilePath in files)
            {
                var SaveFilePath = saveFilePath + @"\" +  Path.GetFileName(CurrentFilePath);
                // Files that already exist at the destination are kept, not overwritten.
                if (!File.Exists(SaveFilePath))
                {
                    File.Copy(CurrentFilePath, SaveFilePath, true);
                }
            }
        }

        public static void Compress(string fileName, string saveFilePath)
        {
            var p = new Process();
            // Builds a 7z command that adds every .log file in saveFilePath to a 7z-format archive
            // at fileName.
            p.StartInfo.Arguments = " a -t7z " + "\"" + fileName + "\"" + " " + "\"" + saveFilePath + "\\*.log" + "\"";
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z", "7z.exe");
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // 7z resolves a relative archive name against this working directory, which is the
            // logs folder under the base directory.
            p.StartInfo.WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            // If the process does not start, returns without waiting. Otherwise blocks until 7z
            // exits and ignores its exit code.
            if (!p.Start())
            {
                return;
            }
            p.WaitForExit();
        }

        #endregion

    }
}
