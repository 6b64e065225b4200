/*
 * Process helpers for finding another running copy of this executable and bringing its window
 * forward, for killing or detecting processes by name, and for trimming this process's memory.
 * RunningInstance and HandleRunningInstance fit together: the first returns a peer process, the
 * second restores and focuses that peer's main window.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace UltData.Helper
{
    public static class MultProcessUtil
    {
        /// <summary>
        /// Value of the Win32 SW_SHOWNORMAL command, which shows a window and restores it if it is
        /// minimized.
        /// </summary>
        const int WS_SHOWNORMAL = 1;

        [DllImport("User32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("kernel32.dll")]
        static extern bool SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        /// <summary>
        /// Matches by process name only and returns the first process whose id differs from this
        /// one. Returns null when this is the only one.
        /// </summary>
        public static Process RunningInstance()
        {
            Process currentProcess = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
            foreach (Process process in processes)
            {
                if (process.Id != currentProcess.Id)
                    return process;
            }
            return null;
        }

        public static void KillProcess(string name)
        {
            try
            {
                Process[] temp = Process.GetProcessesByName(name);

                // An exception from any Kill stops the loop and is swallowed, so processes later
                // in the list are not killed.
                foreach (Process p in temp)
                {
                    p.Kill();
                }
            }
            catch (Exception)
            {
            }
        }

        public static bool FindProcessByName(string name)
        {
            try
            {
                Process[] processes = Process.GetProcessesByName(name);

                if (processes.Length > 0)
                    return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Restores the window asynchronously, then returns whether Windows brought it to the
        /// foreground. A process with no main window has a MainWindowHandle of zero.
        /// </summary>
        public static bool HandleRunningInstance(Process instance)
        {
            ShowWindowAsync(instance.MainWindowHandle, WS_SHOWNORMAL);
            return SetForegroundWindow(instance.MainWindowHandle);
        }

        public static void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both sizes asks Windows to trim the working set as far as it can,
                // after the collection above has released managed memory.
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }
    }
}
