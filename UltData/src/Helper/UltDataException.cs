using System;
using System.Threading.Tasks;
using System.Windows;

namespace UltData.Helper
{
    public static class UltDataException
    {
        /// <summary>
        /// Logs every exception nothing else caught; one on the UI thread is marked handled so the
        /// program keeps running.
        /// </summary>
        public static void HandleException()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) => LogHelper.WriteLog("Unhandled exception", e.ExceptionObject as Exception);
            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                LogHelper.WriteLog("Unobserved task exception", e.Exception);
                e.SetObserved();
            };
            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException += (s, e) =>
                {
                    LogHelper.WriteLog("UI thread exception", e.Exception);
                    e.Handled = true;
                };
            }
        }
    }
}
