/*
 * Picks the placeholder drawing for an image message from its download status, looking the drawing
 * up by key in the application's resources.
 */
using System;
using System.Windows;
using System.Windows.Data;
using UltData.Enum;

namespace UltData.Converters
{
    public class ImageDownloadStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DownloadFileStatus)
            {
                // Statuses without a case, such as Downloading, and non-status values all fall
                // through to the not-downloaded drawing, so that drawing also serves as the
                // default.
                switch ((DownloadFileStatus)value)
                {
                    case DownloadFileStatus.NotDownload:
                        return Application.Current.FindResource("ImageNotDownloadDrawingImage");
                    case DownloadFileStatus.DownloadFailed:
                        return Application.Current.FindResource("ImageDownloadFailedDrawingImage");
                    case DownloadFileStatus.FileExpired:
                        return Application.Current.FindResource("ImageFileExpiredDrawingImage");
                }
            }

            // FindResource throws when the key is missing rather than returning null.
            return Application.Current.FindResource("ImageNotDownloadDrawingImage");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
