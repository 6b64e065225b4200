using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using UltData.Manager;

namespace UltData.Helper
{
    public static class ImageHelper
    {
        /// <summary>
        /// Loads an image file fully, so the file is not kept open.
        /// </summary>
        public static BitmapImage GetBitmapImageFromFilePath(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            return ExImageHelper.Convert(File.ReadAllBytes(path));
        }

        /// <summary>
        /// The bytes of an image file, or null when it does not exist.
        /// </summary>
        public static byte[] GetThumImagebBytes(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        /// <summary>
        /// A HEIC file is converted to a JPEG beside it ("a.heic" gives "a.heic.jpg") and that path
        /// is returned; any other path comes back unchanged.
        /// </summary>
        public static string JudgeHeicAndConvert(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || !IsHeic(path))
            {
                return path;
            }
            string jpg = path + ".jpg";
            if (File.Exists(jpg) || DeviceManager.GetInstance().ConverterHeicPhoto(path, jpg, 100) == 0 && File.Exists(jpg))
            {
                return jpg;
            }
            return path;
        }

        /// <summary>
        /// Writes a JPEG thumbnail whose longer side is size pixels; a HEIC source is converted
        /// first. Returns false when the source cannot be read.
        /// </summary>
        public static bool SaveThubmFile(string source, string target, int size, bool isHeic)
        {
            string input = isHeic ? JudgeHeicAndConvert(source) : source;
            try
            {
                using (var image = Image.FromFile(input))
                {
                    double scale = Math.Min(1d, (double)size / Math.Max(image.Width, image.Height));
                    int width = Math.Max(1, (int)(image.Width * scale));
                    int height = Math.Max(1, (int)(image.Height * scale));
                    using (var thumb = new Bitmap(image, width, height))
                    {
                        thumb.Save(target, ImageFormat.Jpeg);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SaveThubmFile " + source, ex);
                return false;
            }
        }

        /// <summary>
        /// HEIC/HEIF files carry "ftyp" at byte 4 followed by a heic, heix, hevc, mif1 or msf1
        /// brand.
        /// </summary>
        private static bool IsHeic(string path)
        {
            var header = new byte[12];
            using (var stream = File.OpenRead(path))
            {
                if (stream.Read(header, 0, header.Length) < header.Length)
                {
                    return false;
                }
            }
            string box = System.Text.Encoding.ASCII.GetString(header, 4, 8);
            return box.StartsWith("ftyp") && new[] { "heic", "heix", "hevc", "mif1", "msf1" }.Contains(box.Substring(4));
        }
    }
}
