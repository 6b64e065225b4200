/*
 * Looks up a WPF application resource by key and returns null when no resource matches.
 */
using System.Windows;

namespace UltData.Helper
{
    public class ResourceHelper
    {

        public static object GetAppResource(string resourceKey)
        {
            return Application.Current.TryFindResource(resourceKey);
        }
    }
}
