using System;
using System.Windows.Data;

namespace UltData.Converters
{
    /// <summary>
    /// Turns a contact date label into localized text: an anniversary, or Other for "other",
    /// "default" and a missing label. Unknown labels come back unchanged.
    /// </summary>
    public class DateTypeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strType = values[0] as string;
            string strTypeName = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            if (strTypeName.Contains("anniversary"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Anniversary_Anniversary");
            }
            if (strTypeName.Length == 0 || strTypeName.Contains("other") || strTypeName.Contains("default"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Anniversary_Other");
            }
            return strType;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
