/*
 * Maps a DownloadFileStatus to the localized text shown for an audio item, reading each string
 * from Components.LanSer by resource key. Any other value, including null or a value of another
 * type, yields an empty string, and ConvertBack returns null.
 */
using AppService.Component;
using System;
using System.Windows.Data;
using UltData.Enum;

namespace UltData.Converters
{
    public class AudioSourceTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                case DownloadFileStatus.NotDownload:
                    return Components.LanSer.GetString("ClickDownload");
                case DownloadFileStatus.Downloading:
                    return Components.LanSer.GetString("Downloading");
                case DownloadFileStatus.DownloadFailed:
                    return Components.LanSer.GetString("DownloadFailed");
                case DownloadFileStatus.FileExpired:
                    return Components.LanSer.GetString("FileExpired");
                case DownloadFileStatus.NetworkError:
                    return Components.LanSer.GetString("NetworkError");
                case DownloadFileStatus.LackOfSpace:
                    // The resource text takes one format argument, the first character of the
                    // application's base directory. For a base directory of "C:\Apps\" that
                    // argument is "C".
                    return String.Format(Components.LanSer.GetString("LackOfSpace"), AppDomain.CurrentDomain.BaseDirectory.Substring(0, 1));
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
