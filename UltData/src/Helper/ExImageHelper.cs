/*
 * Decodes a byte array into a frozen WPF BitmapImage, optionally scaled while decoding.
 */
using DeviceProcessor.Extends;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace UltData.Helper
{
    /// <summary>
    /// 字节数组转 BitmapImage
    /// </summary>

    public static class ExImageHelper
    {
        //byteArrary to ImageSource
        internal static BitmapImage Convert(byte[] imageBytes, int dstWidth = 0, int dstHeight = 0)
        {
            // Null or empty input, and any decoding error, yield null.
            if (imageBytes == null || imageBytes.Length == 0)
                return null;
            BitmapImage image = null;
            MemoryStream sm = null;
            try
            {
                sm = new MemoryStream(imageBytes);
                BitmapImage bm = new BitmapImage();
                bm.BeginInit();
                // A width or height of 0 leaves that dimension unset, so the image keeps its
                // natural size, or keeps its aspect ratio when only one dimension is given.
                bm.DecodePixelWidth = dstWidth;
                bm.DecodePixelHeight = dstHeight;
                bm.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                // OnLoad reads the whole stream during EndInit, which allows the MemoryStream to
                // be disposed afterwards; Freeze then lets the image be used from other threads.
                bm.CacheOption = BitmapCacheOption.OnLoad;
                bm.StreamSource = sm;
                bm.EndInit();
                bm.Freeze();
                image = bm;
            }
            catch (Exception )
            {
            }

            if (sm != null)
                sm.Dispose();
            return image;
        }
    }
}
