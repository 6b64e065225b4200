using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UltData.Helper
{
    public static class CmdHelper
    {
        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text; null counts as empty.
        /// </summary>
        public static string GenerateMD5ForString(string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Deletes a file, read-only or not; a missing file is no error.
        /// </summary>
        public static void DelFile(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            File.SetAttributes(path, FileAttributes.Normal);
            File.Delete(path);
        }

        /// <summary>
        /// Deletes a folder with everything in it; a missing folder is no error.
        /// </summary>
        public static void DelDir(string path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(path, true);
        }
    }
}
