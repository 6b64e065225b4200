using System.IO;

namespace DeviceProcessor.Utils
{
    public static class PathUtil
    {
        /// <summary>
        /// <paramref name="path"/> when no folder is there yet, else the first free "path_n", n
        /// counting from 1.
        /// </summary>
        public static string GetNotExistFolderPath(string path)
        {
            string candidate = path;
            for (int i = 1; Directory.Exists(candidate); i++)
            {
                candidate = path + "_" + i;
            }
            return candidate;
        }
    }
}
