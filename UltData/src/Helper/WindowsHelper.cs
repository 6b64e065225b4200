using System.Linq;
using System.Windows;

namespace UltData.Helper
{
    public static class WindowsHelper
    {
        /// <summary>
        /// The open window whose class has the given name, or null.
        /// </summary>
        public static Window GetWindowByTypeName(string typeName)
        {
            return Application.Current?.Windows.Cast<Window>().FirstOrDefault(w => w.GetType().Name == typeName);
        }
    }
}
