/*
 * Maps a DownloadFileStatus to whatever object the application resources hold under a matching
 * key, found with FindResource. Unlike the LanSer-based converter, expired files get their own key
 * here. Network error, lack of space and any unnamed status fall to the default and return the
 * waiting resource.
 */
using System;
using System.Windows.Data;
using UltData.Enum;

namespace UltData.Converters
{
    public class DownloadStatusTextConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var obj = value;
            if (obj is DownloadFileStatus)
            {
                DownloadFileStatus status = (DownloadFileStatus)obj;
                switch (status)
                {
                    case DownloadFileStatus.NotDownload:
                        // FindResource throws when a key is missing from the application
                        // resources, so every key used here must exist there.
                        return System.Windows.Application.Current.FindResource("WaitDownload");
                    case DownloadFileStatus.Downloading:
                        return System.Windows.Application.Current.FindResource("Downloading");
                    case DownloadFileStatus.DownloadSuccess:
                        return System.Windows.Application.Current.FindResource("DownloadFinish");
                    case DownloadFileStatus.DownloadFailed:
                        return System.Windows.Application.Current.FindResource("DownloadFailed");
                    case DownloadFileStatus.FileExpired:
                        return System.Windows.Application.Current.FindResource("FileExpired");
                    default:
                        break;
                }
            }
            return System.Windows.Application.Current.FindResource("WaitDownload");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
