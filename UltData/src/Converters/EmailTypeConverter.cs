/*
 * Maps a raw email type label to localized display text, either from code through the static
 * Convert or from a multi-value binding that passes its first value. Home, work, school, iCloud
 * and other/default labels each have a resource key. Any other label is returned unchanged, and
 * null or empty input comes back as given.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace UltData.Converters
{
    public class EmailTypeConverter : IMultiValueConverter
    {
        public static string Convert(string strType)
        {
            // Lowercasing and removing spaces turn both 'iCloud' and 'I Cloud' into 'icloud'.
            string strTypeName = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");

            if (strTypeName.Contains("<home>") || strTypeName.Equals("home"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Email_Homepage");
            }
            if (strTypeName.Contains("<work>") || strTypeName.Equals("work"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Email_Work");
            }
            if (strTypeName.Contains("<school>") || strTypeName.Equals("school"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Email_SchoolTwo");
            }
            // Unlike the other branches, this test accepts icloud anywhere in the text, such as
            // 'myicloud'.
            if (strTypeName.Contains("icloud") || strTypeName.Equals("icloud"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Email_iCloud");
            }
            if (strTypeName.Contains("<other>") || strTypeName.Contains("default") || strTypeName.Equals("other"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Email_School");
            }

            return strType;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string first value becomes null, which the static method returns as null.
            return Convert(values[0] as string);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
