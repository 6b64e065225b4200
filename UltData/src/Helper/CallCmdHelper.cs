/*
 * Runs external processes with no window and both output streams captured: a shell command through
 * cmd.exe, and two converters expected next to the application's executable. Each method starts
 * the process, reads standard error asynchronously while reading standard output to the end, and
 * waits for exit. It then returns the exit code together with both texts.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace UltData.Helper
{
    public class CallCmdHelper
    {
        public static int CallCmd(string strCmd, out string strOutput, out string strError)
        {
            strOutput = "";
            strError = "";
            Process process = null;            
            // /C makes cmd.exe run the command line and then exit, so WaitForExit below can
            // return.
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/C " + strCmd,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            process = new Process();
            process.StartInfo = startInfo;
            process.Start();
            // Standard error is read on a separate task while standard output is read here;
            // reading both synchronously one after the other can stall if the child fills the pipe
            // that is not being read and blocks.
            var errorTask = process.StandardError.ReadToEndAsync();
            strOutput = process.StandardOutput.ReadToEnd();
            strError = errorTask.Result;
            process.WaitForExit();

            return process.ExitCode;
        }

        public static int CallEpub2Pdf(string inputFile, string outputFile, out string strOutput, out string strError)
        {
            strOutput = "";
            strError = "";

            string exePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "epub2pdf.exe");
            if (!File.Exists(exePath))
            {
                // Returns -1 when epub2pdf.exe is missing, without starting anything; both out
                // strings stay empty.
                return -1;
            }

            Process process = new Process();
            process.StartInfo.FileName = exePath;
            // Each path is wrapped in double quotes so spaces survive, e.g. a.epub and b.pdf
            // become "a.epub" -o "b.pdf".
            process.StartInfo.Arguments = "\"" + inputFile + "\" -o \"" + outputFile + "\"";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.Start();
            
            var errorTask = process.StandardError.ReadToEndAsync();
            strOutput = process.StandardOutput.ReadToEnd();
            strError = errorTask.Result;

            process.WaitForExit();

            return process.ExitCode;
        }

        public static int CallHeic2Jpg(string inputFile, string outputFile, out string strOutput, out string strError)
        {
            strOutput = "";
            strError = "";

            string exePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "magick.exe");
            if (!File.Exists(exePath))
            {
                // Same convention as above: returns -1 when magick.exe is not in the base
                // directory.
                return -1;
            }

            Process process = new Process();
            process.StartInfo.FileName = exePath;
            // Only the two quoted paths are passed, input first and output second.
            process.StartInfo.Arguments = " \"" + inputFile + "\" \"" + outputFile + "\"";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.Start();

            var errorTask = process.StandardError.ReadToEndAsync();
            strOutput = process.StandardOutput.ReadToEnd();
            strError = errorTask.Result;

            process.WaitForExit();

            return process.ExitCode;
        }
    }
}
