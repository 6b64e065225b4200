/*
 * Holds one shared instance that starts an automatic payment-status check. StartAutoCheck calls
 * StopPolling first, which cancels any existing cancellation source and clears the polling flag,
 * then logs and launches StartPollingAsync without awaiting it. CheckCondition returns the result
 * of the account-center feature check.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace UltData.Helper
{
    public class AutoCheckPayStatusHelper
    {
        private static AutoCheckPayStatusHelper _instance;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// The outer null test skips the lock once the instance exists. The inner test, inside the
        /// lock, stops two threads that both saw null from each creating an instance.
        /// </summary>
        public static AutoCheckPayStatusHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new AutoCheckPayStatusHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private CancellationTokenSource _cancellationTokenSource;
        private bool _isPolling;

        /// <summary>
        /// The out value from the registration check is discarded; only the boolean is returned.
        /// </summary>
        private bool CheckCondition()
        {
            return ComRegisterHelper.CanUseFeatureAccountCenterV3(out _);
        }

        private async Task StartPollingAsync()
        {
            
        }

        /// <summary>
        /// With no source yet, the null-conditional call skips Cancel, so this only resets the
        /// flag.
        /// </summary>
        private void StopPolling()
        {
            _cancellationTokenSource?.Cancel();
            _isPolling = false;
        }

        public void StartAutoCheck()
        {
            // Stopping first means a repeated call cancels the previous token source before a new
            // polling task begins.
            StopPolling();
            LogHelper.WriteLog("AutoCheck start...");
            // The task is discarded, so this method returns immediately and the caller never
            // observes exceptions from polling.
            _ = StartPollingAsync();
        }
    }
}
