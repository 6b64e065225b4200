/*
 * Turns an image file path into something an Image can show. When decoding works, the result is a
 * decoded, frozen Bgra32 bitmap. When the file exists but decoding throws, it is the path string
 * itself; otherwise it is the application resource "ChatDefaultImageDrawingImage".
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UltData.Converters
{
    public class ChatImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var imagePath = value?.ToString();

            try
            {
                if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
                {
                    // BitmapCacheOption.OnLoad reads the whole file during Create, so the bitmap
                    // does not keep the file open after conversion. Only the first frame is used.
                    var frame = BitmapDecoder.Create(new Uri(imagePath, UriKind.RelativeOrAbsolute),
                        BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];

                    FormatConvertedBitmap formatBitmap = new FormatConvertedBitmap(frame, PixelFormats.Bgra32, null, 0);
                    // Freezing makes the bitmap read-only so it can be used from threads other
                    // than the one that built it.
                    formatBitmap.Freeze();

                    return formatBitmap;
                }
            }
            catch
            {

            }

            if (File.Exists(imagePath))
            {
                return imagePath;
            }

            return Application.Current.FindResource("ChatDefaultImageDrawingImage");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }


    }
}
