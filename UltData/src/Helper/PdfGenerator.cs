/*
 * Finds an installed Chrome executable and runs it headless to print an HTML file to PDF.
 * BrowserChecker.DetectAvailableBrowser probes a fixed list of install paths, then the registry,
 * and caches the first executable path it finds in a static field that GetBrowserExe returns.
 * PdfGenerator.GeneratePdf runs detection unless the caller names a tool, then starts that
 * executable with print-to-PDF arguments. It counts exit code 0 within 30 seconds as success.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IO;

namespace UltData.Helper
{
    public class BrowserChecker
    {
        private static ILog _logger = LogManager.GetLogger("BrowserChecker");
        /// <summary>
        /// Set only when a file path matches. It keeps its previous value, initially empty, when
        /// detection finds nothing or matches only through the registry.
        /// </summary>
        private static string _browserExe = string.Empty;
        /// <summary>
        /// 检查浏览器是否可用
        /// </summary>
        /// <returns>可用的浏览器名称，如果都不可用返回null</returns>
        public static string DetectAvailableBrowser()
        {
            // This is the root of the system drive, such as "C:\", so chrome_path becomes
            // "C:\Users\Public\AppData\Local\Google\Chrome\Application\chrome.exe".
            string sysdir = System.IO.Path.GetPathRoot(Environment.SystemDirectory);
            string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string LocalApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string CommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string ProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string ProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string CommonProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            string CommonProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
            // Falls back to ProgramFiles when the ProgramW6432 environment variable is not
            // defined.
            string ProgramW6432 = Environment.GetEnvironmentVariable("ProgramW6432") ?? ProgramFiles;
            string UserProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string chrome_path = sysdir + "Users\\Public\\AppData\\Local\\Google\\Chrome\\Application\\chrome.exe";

            // 检查常见浏览器
            var browsers = new System.Collections.Generic.Dictionary<string, string[]>
            {
                ["Chrome"] = new[] {
                 Path.Combine(AppData, @"Google\Chrome\Application\chrome.exe"),
                 Path.Combine(LocalApplicationData, @"Google\Chrome\Application\chrome.exe"),
                 Path.Combine(CommonApplicationData, @"Google\Chrome\Application\chrome.exe"),
                 Path.Combine(ProgramFiles, @"Google\Chrome\Application\chrome.exe"),
                 Path.Combine(ProgramFilesX86, @"Google\Chrome\Application\chrome.exe"),
                 Path.Combine(CommonProgramFiles, @"Google\Chrome\Application\chrome.exe"),
                 Path.Combine(CommonProgramFilesX86, @"Google\Chrome\Application\chrome.exe"),
                 Path.Combine(ProgramW6432, @"Google\Chrome\Application\chrome.exe"),
                 Path.Combine(UserProfile, @"Google\Chrome\Application\chrome.exe"),
                 chrome_path
                }
            };

            // Paths are tried in list order and the first existing file wins. The registry is
            // checked for a browser only after all of its paths miss.
            foreach (var browser in browsers)
            {
                foreach (var path in browser.Value)
                {
                    if (File.Exists(path))
                    {
                        _logger.Info("Find browser1: " + browser.Key + ", " + path);
                        _browserExe = path;
                        return browser.Key;
                    }
                }

                // 也可以检查注册表
                if (IsBrowserInRegistry(browser.Key))
                {
                    // A registry match returns the name without updating _browserExe, so
                    // GetBrowserExe keeps its earlier value.
                    _logger.Info("Find browser2: " + browser.Key);
                    return browser.Key;
                }
            }

            _logger.Info("Not find browser!!!");
            return null;
        }

        /// <summary>
        /// Reads the default value of the App Paths key under HKEY_LOCAL_MACHINE. It returns true
        /// only when that value names an existing file; an unknown browser name yields false.
        /// </summary>
        private static bool IsBrowserInRegistry(string browserName)
        {
            string regPath = null;

            switch (browserName)
            {
                case "Chrome":
                    regPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe";
                    break;
                case "Edge":
                    regPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\msedge.exe";
                    break;
                case "Firefox":
                    regPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe";
                    break;
            }

            if (regPath != null)
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (key != null)
                    {
                        var path = key.GetValue("")?.ToString();
                        return !string.IsNullOrEmpty(path) && File.Exists(path);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the path from the last detection that found a file, or an empty string if none
        /// has.
        /// </summary>
        public static string GetBrowserExe()
        {
            return _browserExe;
        }
    }
    public class PdfGenerator
    {
        /// <summary>
        /// 生成PDF
        /// </summary>
        public static bool GeneratePdf(string htmlFilePath, string pdfFilePath, string toolType = null)
        {
            // A caller-supplied toolType skips detection, so the executable comes from whatever an
            // earlier detection cached. Only "Chrome" and "Edge" proceed; null or any other value
            // returns false.
            toolType = toolType ?? BrowserChecker.DetectAvailableBrowser();
            var browserExe = BrowserChecker.GetBrowserExe();
            bool success = false;
            if (toolType == "Chrome" || toolType == "Edge")
            {
                success = GenerateWithChrome(browserExe, htmlFilePath, pdfFilePath);
            }
            return success;
        }
        private static bool GenerateWithChrome(string browserExe, string htmlFile, string pdfFile)
        {
            // Chrome/Edge命令行参数
            string args = $"--headless --disable-gpu --print-to-pdf=\"{pdfFile}\" --no-header-footer \"file:///{htmlFile.Replace("\\", "/")}\"";

            return ExecuteCommand(browserExe, args);
        }

        private static bool ExecuteCommand(string command, string arguments)
        {
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = command,
                    Arguments = arguments,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(startInfo))
                {
                    // If the 30-second wait ends with the process still running, reading ExitCode
                    // throws InvalidOperationException, and the catch turns that into false.
                    process.WaitForExit(30000); // 30秒超时

                    return process.ExitCode == 0;
                }
            }
            catch
            {
                // Any start failure returns false, including an empty or missing executable path.
                return false;
            }
        }
    }
}
