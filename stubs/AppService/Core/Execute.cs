// Stand-in for AppService's UI-thread helper: runs work on the application's dispatcher.
using System;
using System.ComponentModel;
using System.Windows;

namespace AppService.Core
{
    public class Execute
    {
        public static bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        /// <summary>Runs the action on the UI thread and waits for it; runs it at once when already there
        /// or when there is no application.</summary>
        public static void OnUIThread(Action action)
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
        public static void UIThreadBeginInvoke(Action action)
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
