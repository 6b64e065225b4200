/*
 * Wraps a Windows job object so that processes assigned to it are ended along with it. CreateJob
 * makes an unnamed job and marshals an extended-limit structure carrying the kill-on-job-close
 * flag into unmanaged memory. It then applies that structure and keeps the handle in _hProcess,
 * which AddProcess and Dispose share. CreateJob must run first, since AddProcess returns false
 * while that handle is zero. Dispose terminates the job, ending the processes in it, then closes
 * the handle.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;

namespace UltData.Helper
{
    public class JobHelper : IDisposable
    {
        /// <summary>
        /// Holds the job handle, not a process handle; zero means no job has been created yet or it
        /// has been disposed.
        /// </summary>
        private IntPtr _hProcess = IntPtr.Zero;

        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public bool CreateJob()
        {
            // Declared outside the try so the finally block can free the unmanaged buffer on every
            // path, including after an exception.
            IntPtr extendedInfo = IntPtr.Zero;
            try
            {
                // Null security attributes and a null name give a default, unnamed job.
                IntPtr hJob = Win32Helper.CreateJobObject(null, null);
                if (hJob == IntPtr.Zero)
                {
                    return false;
                }

                JobObjectExtendedLimitInfomation info = new JobObjectExtendedLimitInfomation()
                {
                    BasicLimitInformation = new JobObjectBasicLimitInfomation()
                    {
                        LimitFlags = JobLimitFlags.JOB_OBJECT_LIMIT_KILL_ON_JOB_CLOSE
                    },
                };

                // The buffer is sized from the struct's marshalled layout, and that same length is
                // passed to SetInformationJobObject.
                var length = Marshal.SizeOf(typeof(JobObjectExtendedLimitInfomation));
                extendedInfo = Marshal.AllocHGlobal(length);
                Marshal.StructureToPtr(info, extendedInfo, true);

                bool result = Win32Helper.SetInformationJobObject(hJob, JobObjectInfoClass.JobObjectExtendedLimitInformation, extendedInfo, (uint)length);

                // The handle is kept even when applying the limit failed, so AddProcess and
                // Dispose still act on it; only the return value reports whether the limit was
                // set.
                _hProcess = hJob;

                return result;
            }
            catch (Exception)
            {

            }
            finally
            {
                if (extendedInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(extendedInfo);
                    extendedInfo = IntPtr.Zero;
                }
            }

            // Reached only after an exception has been swallowed.
            return false;
        }

        /// <summary>
        /// 将进程加入Job
        /// </summary>
        /// <param name="processHandle"></param>
        /// <returns></returns>
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public bool AddProcess(IntPtr processHandle)
        {
            try
            {
                // Returns false when CreateJob has not produced a handle or the caller passes a
                // zero handle; otherwise the Win32 result is returned as is.
                if (_hProcess == IntPtr.Zero ||
                    processHandle == IntPtr.Zero)
                {
                    return false;
                }
                return Win32Helper.AssignProcessToJobObject(_hProcess, processHandle);
            }
            catch (Exception)
            {

            }

            return false;
        }

        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public void Dispose()
        {
            try
            {
                if (_hProcess != IntPtr.Zero)
                {
                    // Terminating with exit code 0 ends the job's processes before the handle is
                    // closed; zeroing the field turns a second Dispose into a no-op.
                    Win32Helper.TerminateJobObject(_hProcess, 0);
                    Win32Helper.CloseHandle(_hProcess);
                    _hProcess = IntPtr.Zero;
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
