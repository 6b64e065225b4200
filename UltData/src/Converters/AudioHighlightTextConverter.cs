/*
 * Gives the localized prompt text shown under an audio item for its DownloadFileStatus. A file not
 * yet downloaded asks for a click, each failure status asks for a retry, and any other status
 * shows nothing.
 */
using AppService.Component;
using System;
using System.Windows.Data;
using UltData.Enum;

namespace UltData.Converters
{
    public class AudioHighlightTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                case DownloadFileStatus.NotDownload:
                    return AppService.Component.Components.LanSer.GetString("ClickDownload");
                // These three failure statuses share one prompt, so the text does not tell them
                // apart.
                case DownloadFileStatus.DownloadFailed:
                case DownloadFileStatus.NetworkError:
                case DownloadFileStatus.LackOfSpace:
                    return AppService.Component.Components.LanSer.GetString("PleaseTryAgain");
                default:
                    return "";
            }
        }// end Convert(
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }// end ConvertBack(
    }
}
