/*
 * Produces a width-limited bitmap for iCloud contact-scan files. The multi-binding supplies the
 * DiskFile and the Image that will show the bitmap, and the converter parameter is the decode
 * width. The returned bitmap becomes the binding result, and the converter also takes charge of
 * freeing it. Before returning, it frees whatever the Image showed and hooks Unloaded, where the
 * static handler frees the source again. Every other case, exceptions included, yields null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using UltData.Helper;
using UltData.Model.iCloud;

namespace UltData.Converters
{
    public class PhotoThumbConverter : IMultiValueConverter
    {

        /// <summary>
        /// 将值从源类型到目标类型上进行转换
        /// </summary>
        /// <param name="values">值</param>
        /// <param name="targetType">目的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns>转换后的值</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // This requires exactly two values, an Image as the second, and a parameter that
                // parses as an integer width. Anything else yields null.
                if (values == null || values.Length != 2 ||!(values[1] is Image image) || parameter == null || !int.TryParse(parameter.ToString(), out int imageWidth))
                {
                    return null;
                }
                DiskFile file = (values[0] as DiskFile);
                if (file == null || file.ScanType != FileScanType.ICLOUD_CONTACT_SCAN || string.IsNullOrWhiteSpace(file.SourcePath))
                {
                    return null;
                }
                var size = ImageSizeHelper.GetSysImageSize(file.SourcePath);
                // When ImageSizeHelper reports an empty size, no decode is attempted and null is
                // returned.
                if (!size.IsEmpty)
                {
                    BitmapSource bitmapSource = file.SourcePath.ToBitmap(imageWidth);
                    if (bitmapSource != null)
                    {
                        image.Source.ImageSourceDispose();
                        // Removing the handler before adding it keeps a single subscription, even
                        // when the same Image is converted many times.
                        image.Unloaded -= new RoutedEventHandler(OnImageUnloaded);
                        image.Unloaded += new RoutedEventHandler(OnImageUnloaded);
                        return bitmapSource;
                    }
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// 转换值
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="targetTypes">目的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns>转换后的值</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Runs when the Image leaves the visual tree. It detaches itself, frees the bitmap this
        /// converter supplied and clears the Source.
        /// </summary>
        private static void OnImageUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is Image image))
                {
                    return;
                }
                image.Unloaded -= new RoutedEventHandler(OnImageUnloaded);
                image.Source.ImageSourceDispose();
                image.Source = null;
            }
            catch (Exception) { }
        }
    }
}
