/*
 * Gives the localized caption shown with a downloadable file for each download status. Non-status
 * values and statuses without a case get an empty string.
 */
using System;
using System.Text;
using System.Windows.Data;
using UltData.Enum;

namespace UltData.Converters
{
    public class ImageSourceTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DownloadFileStatus)
            {
                switch ((DownloadFileStatus)value)
                {
                    case DownloadFileStatus.NotDownload:
                        return AppService.Component.Components.LanSer.GetString("ClickDownload");
                    case DownloadFileStatus.Downloading:
                        return AppService.Component.Components.LanSer.GetString("Downloading");
                    case DownloadFileStatus.DownloadFailed:
                        return AppService.Component.Components.LanSer.GetString("DownloadFailed");
                    case DownloadFileStatus.FileExpired:
                        return AppService.Component.Components.LanSer.GetString("FileExpired");
                    case DownloadFileStatus.NetworkError:
                        return AppService.Component.Components.LanSer.GetString("NetworkError");
                    case DownloadFileStatus.LackOfSpace:
                        // The LackOfSpace text is a format string filled with the first character
                        // of the application's base directory. For a base directory of C:\App\
                        // that character is C, the drive the program runs from.
                        return string.Format(AppService.Component.Components.LanSer.GetString("LackOfSpace"), AppDomain.CurrentDomain.BaseDirectory.Substring(0, 1));
                }
            }

            // Returning an empty string leaves the caption blank.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
