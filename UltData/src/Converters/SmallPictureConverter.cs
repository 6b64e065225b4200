/*
 * Loads a thumbnail BitmapImage from either an assembly resource URI or a file path on disk. Null
 * values, missing files and load failures all yield null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace UltData.Converters
{
    public class SmallPictureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            string strUrl = value.ToString();
            // Resource URIs go straight to BitmapImage. FormatConvertConverter uses the same test
            // to decide which image element to show.
            if (strUrl.StartsWith("pack:") || strUrl.Contains("UltData;component"))
            {
                return new BitmapImage(new Uri(strUrl, UriKind.RelativeOrAbsolute));
            }

            if (!File.Exists(strUrl))
            {
                return null;
            }

            try
            {
                using (var file = new FileStream(strUrl, FileMode.Open, FileAccess.Read))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad decodes the whole file during EndInit, so the image stays valid after
                    // the using block closes the stream, and the file is not held open.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = file;
                    image.EndInit();
                    // Freezing makes the bitmap read-only and usable from threads other than the
                    // one that created it.
                    image.Freeze();

                    return image;
                }
            }
            catch
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
