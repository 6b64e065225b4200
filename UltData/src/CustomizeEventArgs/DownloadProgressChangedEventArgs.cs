/*
 * Reports download progress as counts held in internal fields. Code in the same assembly sets the
 * counts, and the overridden properties expose them to handlers read-only.
 */
using UltData.Base;
using UltData.Enum;

namespace UltData.CustomizeEventArgs
{
    public class DownloadProgressChangedEventArgs : ProgressChangedEventArgsBase
    {
        internal int _currentProgress = 0;
        internal int _totalProgress = 0;
        internal int _failProgress = 0;
        public override int CurrentProgress
        {
            get
            {
                return _currentProgress;
            }
        }
        public override int FailProgress
        {
            get
            {
                return _failProgress;
            }
        }
        public override int TotalProgress
        {
            get
            {
                return _totalProgress;
            }
        }
        public override double ProgressValue
        {
            get
            {
                // Gives a percentage while the download is incomplete. For example, 3 of 12 gives
                // 25.0. When current reaches or passes total, including when total is 0, the
                // result is 100, so there is never a division by zero.
                if (_currentProgress < _totalProgress)
                {
                    return _currentProgress * 100.0 / _totalProgress;
                }
                else
                {
                    return 100d;
                }
            }
        }

        public long FileSize { get; set; }
    }
}
