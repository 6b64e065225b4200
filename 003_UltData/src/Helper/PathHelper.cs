using System.IO;

namespace UltData.Helper
{
    /// <summary>
    /// Path's Combine, GetFileName, GetDirectoryName and GetExtension without its check for
    /// invalid characters, which throws on .NET Framework for names taken from device or iCloud
    /// data (e.g. a '|' or '"' in a title).
    /// </summary>
    public static class PathHelper
    {
        private static readonly char[] Separators = { '\\', '/' };

        /// <summary>"C:\a" and "b" give "C:\a\b"; an empty first part gives the second.</summary>
        public static string Combine(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1))
            {
                return path2;
            }
            return path1.TrimEnd(Separators) + Path.DirectorySeparatorChar + path2.TrimStart(Separators);
        }

        public static string GetFileName(string path) => path?.Substring(path.LastIndexOfAny(Separators) + 1);

        /// <summary>Null when the path has no folder part.</summary>
        public static string GetDirectoryName(string path)
        {
            int i = path?.LastIndexOfAny(Separators) ?? -1;
            return i < 0 ? null : path.Substring(0, i);
        }

        /// <summary>".txt" for "a.b.txt"; empty when the name has no dot or ends with one.</summary>
        public static string GetExtension(string path)
        {
            string name = GetFileName(path);
            int i = name?.LastIndexOf('.') ?? -1;
            return i < 0 || i == name.Length - 1 ? string.Empty : name.Substring(i);
        }
    }
}
