using System.IO;
using System.Linq;

namespace UltData.Helper
{
    public static class WriteReadDataHelper
    {
        /// <summary>
        /// The file's text; with firstLineOnly just its first line. Null when the file is missing.
        /// </summary>
        public static string ReadData(string path, bool firstLineOnly)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return firstLineOnly ? File.ReadLines(path).FirstOrDefault()?.Trim() : File.ReadAllText(path).Trim();
        }

        public static void WriteData(string path, string content)
        {
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// Remembers where a purchase or registration was started, e.g. "SettingMenu" under
        /// "BuyInfo", for the report sent when it completes.
        /// </summary>
        public static void WriteBuyOrRegisterInfo(string value, string key)
        {
            ConfigHelper.AddKey(key, value);
        }

        public static string ReadBuyOrRegisterInfo(string key)
        {
            return ConfigHelper.GetKeyValue(key);
        }
    }
}
