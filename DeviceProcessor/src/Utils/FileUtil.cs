using System;
using System.IO;
using System.Linq;
using DeviceProcessor.Enums.Interlayers;

namespace DeviceProcessor.Utils
{
    /// <summary>
    /// File operations on exported and cached files, and the media kind a file name stands for.
    /// </summary>
    public static class FileUtil
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".heic", ".heif", ".webp", ".tif", ".tiff" };
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".m4v", ".avi", ".3gp", ".mkv", ".wmv" };
        private static readonly string[] AudioExtensions = { ".mp3", ".m4a", ".aac", ".wav", ".amr", ".caf", ".opus", ".ogg", ".flac" };
        private static readonly string[] DocumentExtensions = { ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".txt", ".rtf", ".pages", ".numbers", ".key", ".hwp" };

        /// <summary>
        /// <paramref name="name"/> with every character a file name may not hold replaced by
        /// <paramref name="replacement"/>.
        /// </summary>
        public static string RemoveInvalidChar(string name, string replacement)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return string.Concat((name ?? string.Empty).Select(c => invalid.Contains(c) ? replacement : c.ToString()));
        }

        /// <summary>
        /// Deletes the file if it is there. When <paramref name="throwOnError"/> is false, a file
        /// that cannot be deleted is left as it is.
        /// </summary>
        public static void Delete(string path, bool throwOnError = true)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
            }
            catch (Exception) when (!throwOnError)
            {
            }
        }

        /// <summary>
        /// Copies <paramref name="source"/> to <paramref name="target"/>, creating its folder;
        /// false when the source is missing, or the target exists and may not be overwritten.
        /// </summary>
        public static bool Copy(string source, string target, bool overwrite)
        {
            if (!File.Exists(source) || (!overwrite && File.Exists(target)))
            {
                return false;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
            File.Copy(source, target, overwrite);
            return true;
        }

        public static MediaType GteFileType(string path)
        {
            return GteFileTypeByExtension(Path.GetExtension(path));
        }

        /// <summary>The media kind of a file extension such as ".jpg"; Others when it is none of them.</summary>
        public static MediaType GteFileTypeByExtension(string extension)
        {
            string ext = (extension ?? string.Empty).ToLowerInvariant();
            if (ImageExtensions.Contains(ext))
            {
                return MediaType.Image;
            }
            if (VideoExtensions.Contains(ext))
            {
                return MediaType.Video;
            }
            if (AudioExtensions.Contains(ext))
            {
                return MediaType.Audio;
            }
            if (DocumentExtensions.Contains(ext))
            {
                return MediaType.Document;
            }
            return MediaType.Others;
        }
    }
}
