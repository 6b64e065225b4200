namespace UltData.Helper
{
    /// <summary>
    /// Path parts by string work alone. Unlike System.IO.Path on .NET Framework these do not throw
    /// on characters that Windows forbids in names; names read from a device or from iCloud may
    /// hold them.
    /// </summary>
    public static class PathHelper
    {
        private static readonly char[] Separators = { '\\', '/' };

        public static string Combine(string path, string name)
        {
            if (string.IsNullOrEmpty(path))
            {
                return name;
            }
            return path.TrimEnd(Separators) + "\\" + name.TrimStart(Separators);
        }

        /// <summary>
        /// The part after the last separator, e.g. "a.txt" for "C:\dir\a.txt".
        /// </summary>
        public static string GetFileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(Separators) + 1);
        }

        /// <summary>
        /// The part before the last separator; empty when there is none.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            int index = path.LastIndexOfAny(Separators);
            return index < 0 ? string.Empty : path.Substring(0, index);
        }

        /// <summary>
        /// The file name's last dot and what follows it, e.g. ".txt"; empty when it has no dot.
        /// </summary>
        public static string GetExtension(string path)
        {
            string name = GetFileName(path);
            int index = name.LastIndexOf('.');
            return index < 0 ? string.Empty : name.Substring(index);
        }
    }
}
