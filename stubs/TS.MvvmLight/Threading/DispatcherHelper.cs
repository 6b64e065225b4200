// Stand-in for TS.MvvmLight's dispatcher helper: runs work on the application's UI thread.
using System;
using System.Windows;

namespace TS.MvvmLight.Threading
{
    public static class DispatcherHelper
    {
        /// <summary>Runs the action on the UI thread and waits for it; at once when already there or
        /// when there is no application.</summary>
        public static void SyncRunOnUI(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>Queues the action on the UI thread without waiting.</summary>
        public static void AsyncRunOnUI(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
