using System;
using System.Runtime.InteropServices;
using UltData.Helper;

namespace UltData.Model
{
    /// <summary>
    /// CreateProcess output: the new process's and thread's handles and ids. Dispose closes the
    /// handles.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class PROCESS_INFORMATION : IDisposable
    {
        /// <summary>
        /// Sequential layout, so the field order and types must match the native
        /// PROCESS_INFORMATION structure that CreateProcess fills in.
        /// </summary>
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;

        /// <summary>
        /// Each handle is zeroed after it is closed, so a second Dispose closes nothing twice.
        /// </summary>
        public void Dispose()
        {
            if (hThread != IntPtr.Zero)
            {
                Win32Helper.CloseHandle(hThread);
                hThread = IntPtr.Zero;
            }
            if (hProcess != IntPtr.Zero)
            {
                Win32Helper.CloseHandle(hProcess);
                hProcess = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// CreateProcess input with default values: no title, window position or std handles.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class STARTUPINFO : IDisposable
    {
        /// <summary>
        /// cb must hold the marshalled size of this structure before the call, and Marshal.SizeOf
        /// supplies it.
        /// </summary>
        public int cb = Marshal.SizeOf(typeof(STARTUPINFO));
        public string lpReserved;
        public string lpDesktop;
        public string lpTitle;
        public int dwX;
        public int dwY;
        public int dwXSize;
        public int dwYSize;
        public int dwXCountChars;
        public int dwYCountChars;
        public int dwFillAttribute;
        public int dwFlags;
        public short wShowWindow;
        public short cbReserved2;
        public IntPtr lpReserved2;
        public IntPtr hStdInput;
        public IntPtr hStdOutput;
        public IntPtr hStdError;

        /// <summary>
        /// Releases nothing, so any std handles set here stay open.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
