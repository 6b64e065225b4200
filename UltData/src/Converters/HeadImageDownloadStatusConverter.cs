/*
 * Picks the placeholder drawing shown over a contact head image from its download status, looking
 * the drawing up by key in the application's resources.
 */
using System;
using System.Windows;
using System.Windows.Data;
using UltData.Enum;

namespace UltData.Converters
{
    public class HeadImageDownloadStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DownloadFileStatus)
            {
                // Only three statuses have their own drawing. Downloading, any other status and
                // any non-status value fall through to the download-failed drawing below.
                switch ((DownloadFileStatus)value)
                {
                    case DownloadFileStatus.NotDownload:
                        return Application.Current.FindResource("HeadshotNotDownloadDrawingImage");
                    case DownloadFileStatus.DownloadFailed:
                        return Application.Current.FindResource("MessageDownloadFailedDrawingImage");
                    case DownloadFileStatus.FileExpired:
                        return Application.Current.FindResource("MessageFileExpiredDrawingImage");
                }
            }

            // FindResource throws if the key is not in the application's resources.
            return Application.Current.FindResource("MessageDownloadFailedDrawingImage");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
