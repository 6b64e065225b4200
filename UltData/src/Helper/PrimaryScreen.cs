using System.Windows;

namespace UltData.Helper
{
    /// <summary>
    /// The primary screen's working area (without the taskbar) in WPF units: the size a maximized
    /// window of the program takes.
    /// </summary>
    public static class PrimaryScreen
    {
        public static double MaxAreaWidth => SystemParameters.WorkArea.Width;

        public static double MaxAreaHeight => SystemParameters.WorkArea.Height;
    }
}
