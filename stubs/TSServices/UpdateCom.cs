// Stand-in for the maker's updater (outside code): the update check asks the maker's update server,
// so no update is found and nothing is installed.
using System.Globalization;
using System.Windows;

namespace UpdateCom.Helpers
{
    public enum LanguageType
    {
        En,
        Ar,
        De,
        Es,
        Fr,
        Id,
        It,
        Ja,
        Nl,
        Pt,
        Ru,
        Th,
        Tr,
        Zhcn,
        Zhtw,
    }

    public static class UpdaterHelper
    {
        public static void CheckUpdateWithMenu(CultureInfo culture, int pid, Window owner)
        {
        }

        public static void CheckUpdateWithAutoCheck(CultureInfo culture, int pid, Window owner)
        {
        }
    }
}
