using System;
using System.Threading;

namespace UltData.Helper
{
    /// <summary>
    /// A background thread running one piece of work, then the action given to End; Stop aborts the work and its end.
    /// </summary>
    public class CancellableThread
    {
        private readonly object _lock = new object();
        private readonly Thread _thread;
        private Action _end;
        private bool _finished;

        private CancellableThread(Action work)
        {
            _thread = new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (ThreadAbortException)
                {
                    Thread.ResetAbort();
                    return;
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("CancellableThread", ex);
                }
                Action end;
                lock (_lock)
                {
                    _finished = true;
                    end = _end;
                }
                end?.Invoke();
            }) { IsBackground = true };
        }

        public static CancellableThread Run(Action work)
        {
            var thread = new CancellableThread(work);
            thread._thread.Start();
            return thread;
        }

        /// <summary>
        /// Runs <paramref name="end"/> once the work is done, at once if it already is.
        /// </summary>
        public CancellableThread End(Action end)
        {
            lock (_lock)
            {
                if (!_finished)
                {
                    _end = end;
                    return this;
                }
            }
            end();
            return this;
        }

        public void Stop()
        {
            _thread.Abort();
        }
    }
}
