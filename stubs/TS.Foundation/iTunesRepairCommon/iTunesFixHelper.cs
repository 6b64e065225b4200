// Stand-in for the maker's iTunesRepairCommon library (outside code): reinstalling Apple's device drivers,
// its iTunes repair window and its check of the drivers that work without iTunes. Neither the driver
// installer nor the window is here: a reinstall fails (-1), nothing is shown and nothing is checked.
using System;
using System.Globalization;
using System.Windows;

namespace iTunesRepairCommon.Helpers
{
    public static class iTunesFixHelper
    {
        /// <summary>Receives (category, action, label) of each repair step for the statistics.</summary>
        public static Action<string, string, string> iTunesFixGAAction { get; set; }

        /// <summary>Receives a log line (string) or an error (Exception) of the repair.</summary>
        public static event Action<object> FixLogAction;

        /// <summary>0 when the drivers were reinstalled.</summary>
        public static int ReInstallDriver(bool silent) => -1;

        public static void ShowiTunesFixWindow(Window owner, CultureInfo culture, string productName, bool autoFix)
        {
        }
    }

    public static class iTunesNoDependHelper
    {
        /// <summary>Checks that the device drivers that work without iTunes are in place.</summary>
        public static void CheckiTunesNoDepend()
        {
        }
    }
}
