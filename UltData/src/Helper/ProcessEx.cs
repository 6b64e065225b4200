/*
 * Wraps the native CreateProcessW, GetExitCodeProcess, WaitForSingleObject and TerminateProcess
 * calls around one process at a time, and keeps its PROCESS_INFORMATION between calls. Start
 * replaces any earlier process record. IsExited, WaitForExit and Kill then query or end that
 * process and cache its exit code and exited flag. Every method except the blocking wait touches
 * the record under one lock. Kill and Dispose drop the record, after which the query methods
 * report the process as exited or return false.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using System.Threading;
using UltData.Enum;
using UltData.Model;

namespace UltData.Helper
{
    public class ProcessEx : IDisposable
    {
        readonly Object _processLock = new Object();
        private PROCESS_INFORMATION _inforrmation;
        /// <summary>
        /// The exit code and exited flag are kept as longs so Interlocked can read and write them
        /// atomically, and the properties can be read without taking the lock.
        /// </summary>
        private long _exitCode;
        private long _hasExited;
        public Int64 ExitCode
        {
            get
            {
                return Interlocked.Read(ref _exitCode);
            }
            private set
            {
                Interlocked.Exchange(ref _exitCode, value);
            }
        }

        public bool HasExited
        {
            get
            {
                return Interlocked.Read(ref _hasExited) == 1;
            }
            private set
            {
                Interlocked.Exchange(ref _hasExited, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Null before Start or once Kill or Dispose has released the record; otherwise the native
        /// process handle.
        /// </summary>
        public IntPtr? Handle
        {
            get
            {
                if (_inforrmation == null)
                    return null;
                return _inforrmation.hProcess;
            }
        }

        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public bool Start(ProcessStartInfo startInfo, ProcessCreationFlags createFlags = ProcessCreationFlags.NORMAL_PRIORITY_CLASS)
        {
            lock (_processLock)
            {
                STARTUPINFO sInfor = null;
                // Cleared before the launch so a reused instance does not report the previous
                // process as finished.
                HasExited = false;
                try
                {
                    // Any record from an earlier Start is disposed and replaced, so the instance
                    // only tracks the latest process.
                    _inforrmation?.Dispose();
                    _inforrmation = new PROCESS_INFORMATION();
                    sInfor = new STARTUPINFO();
                    // The command line is the trimmed file name in quotes, plus a space and the
                    // arguments when present. For example, " C:\a b\x.exe " with "-v" gives
                    // "\"C:\a b\x.exe\" -v", which keeps a path with spaces as one token.
                    StringBuilder sb = new StringBuilder($"\"{startInfo.FileName.Trim()}\"");

                    if (!string.IsNullOrWhiteSpace(startInfo.Arguments))
                    {
                        sb.Append(" ");
                        sb.Append(startInfo.Arguments);
                    }

                    // CREATE_DEFAULT_ERROR_MODE is always added to whatever flags the caller
                    // passes.
                    ProcessCreationFlags flags = createFlags | ProcessCreationFlags.CREATE_DEFAULT_ERROR_MODE;

                    if (startInfo.CreateNoWindow)
                        flags |= ProcessCreationFlags.CREATE_NO_WINDOW;

                    // This writes the current directory back into the caller's ProcessStartInfo
                    // when it had none.
                    if (string.IsNullOrWhiteSpace(startInfo.WorkingDirectory))
                        startInfo.WorkingDirectory = System.Environment.CurrentDirectory;

                    // The native result is returned as is; the call fills in PROCESS_INFORMATION,
                    // which is kept for the later query methods.
                    return Win32Helper.CreateProcessW(null, sb, null, null, false, flags, IntPtr.Zero, startInfo.WorkingDirectory, sInfor, _inforrmation);
                }
                catch (Exception ex)
                {
                    // Any exception is logged, and the method then falls through to return false.
                    UltData.Helper.LogHelper.WriteLog("Start Process", ex);
                }
                finally
                {
                    // Only the startup record is released here; the process record must outlive
                    // this call.
                    if (sInfor != null)
                        sInfor.Dispose();
                }
                return false;
            }
        }
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public bool IsExited()
        {
            lock (_processLock)
            {
                try
                {
                    // With no record, a cached exit or a zero handle there is nothing to query, so
                    // the process counts as exited.
                    if (_inforrmation == null || HasExited || _inforrmation.hProcess == IntPtr.Zero)
                        return true;

                    Int32 exitcode;
                    if (Win32Helper.GetExitCodeProcess(_inforrmation.hProcess, out exitcode))
                    {
                        // A STATUS_PENDING exit code means the process is still running; any other
                        // value is cached as the final exit code.
                        if (exitcode != (int)ImageFileMachine.STATUS_PENDING)
                        {
                            this.ExitCode = exitcode;
                            this.HasExited = true;
                            return true;
                        }
                    }
                }
                catch (System.Exception) { }
                // A running process, a failed query and an exception all give false.
                return false;
            }
        }

        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public void Kill()
        {
            lock (_processLock)
            {
                try
                {
                    if (_inforrmation == null || HasExited || _inforrmation.hProcess == IntPtr.Zero)
                        return;

                    Int32 exitcode;
                    if (Win32Helper.GetExitCodeProcess(_inforrmation.hProcess, out exitcode))
                    {
                        // If the process has already ended, its real code is cached and the method
                        // returns. The finally block still releases the record, and the -1 below
                        // is not applied.
                        if (exitcode != (int)ImageFileMachine.STATUS_PENDING)
                        {
                            this.ExitCode = exitcode;
                            this.HasExited = true;
                            return;
                        }
                    }
                    // Only reached while the process is still running; it is ended with exit code
                    // -1.
                    Win32Helper.TerminateProcess(_inforrmation.hProcess, -1);
                }
                catch (System.Exception)
                { }
                finally
                {
                    // The record is released on every path, so Handle becomes null and later calls
                    // see no process.
                    if (_inforrmation != null)
                    {
                        _inforrmation.Dispose();
                        _inforrmation = null;
                    }

                }
                // Reached after termination or after an exception, and records -1 as the exit
                // code.
                this.ExitCode = -1;
                this.HasExited = true;
            }

        }

        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public bool WaitForExit(uint milliseconds)
        {
            try
            {
                UInt32 result = 0;
                lock (_processLock)
                {
                    // Returns false, not true, when there is no record or the exit was already
                    // seen, so false alone does not mean the process is still running.
                    if (_inforrmation == null || HasExited)
                        return false;
                }
                // The wait runs outside the lock, so IsExited, Kill or Dispose on other threads
                // are not blocked while it lasts.
                result = Win32Helper.WaitForSingleObject(_inforrmation.hProcess, milliseconds);
                lock (_processLock)
                {
                    // A result of 0 is WAIT_OBJECT_0, meaning the process handle was signalled; a
                    // timeout or a failure returns false. The record is checked again because Kill
                    // or Dispose may have cleared it during the wait.
                    if (result == 0 && _inforrmation != null)
                    {
                        Int32 exitcode;
                        Win32Helper.GetExitCodeProcess(_inforrmation.hProcess, out exitcode);
                        this.ExitCode = exitcode;
                        this.HasExited = true;
                        return true;
                    }
                }
            }
            catch (System.Exception) { }
            return false;
        }

        public void WaitForExit()
        {
            // UInt32.MaxValue equals the Win32 INFINITE timeout, so this blocks until the process
            // ends; the result is discarded.
            WaitForExit(UInt32.MaxValue);
        }
        /// <summary>
        /// Releases the process record only and does not call TerminateProcess, so a running
        /// process keeps running.
        /// </summary>
        public void Dispose()
        {
            lock (_processLock)
            {
                if (_inforrmation != null)
                {
                    _inforrmation.Dispose();
                    _inforrmation = null;
                }
            }
        }
    }
}
