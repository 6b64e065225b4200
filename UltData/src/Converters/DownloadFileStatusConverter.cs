/*
 * Turns a DownloadFileStatus into localized status text, fetched from Components.LanSer by key.
 * Every failure-like status (failed, expired, network error, lack of space) shares the one failure
 * string. Anything that is not a DownloadFileStatus, or a status the switch does not name, falls
 * back to the waiting text.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using UltData.Enum;
using AppService.Component;

namespace UltData.Converters
{
    public class DownloadFileStatusConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			var obj = value;
			if (obj is DownloadFileStatus)
			{
				DownloadFileStatus status = (DownloadFileStatus)obj;
				switch (status)
				{
					case DownloadFileStatus.NotDownload:
						return Components.LanSer.GetString("WaitDownload");
					case DownloadFileStatus.Downloading:
						return Components.LanSer.GetString("Downloading");
					case DownloadFileStatus.DownloadSuccess:
						return Components.LanSer.GetString("DownloadFinish");
					case DownloadFileStatus.DownloadFailed:
					case DownloadFileStatus.FileExpired:
					case DownloadFileStatus.NetworkError:
					case DownloadFileStatus.LackOfSpace:
						return Components.LanSer.GetString("DownloadFailed");
					default:
						break;
				}
			}
			// Reached for null, for non-enum values and for statuses not named in the switch.
			return Components.LanSer.GetString("WaitDownload");
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
