// Stand-in for the maker's iTunesRepairCommon library (outside code): reinstalling Apple's device drivers
// and its iTunes repair window. Neither the driver installer nor the window is here: a reinstall fails
// (-1) and nothing is shown.
using System;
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

        public static void ShowiTunesFixWindow(Window owner, string culture, string productName, bool autoFix)
        {
        }
    }
}
