/*
 * Turns a raw address type label into localized display text for a multi-value binding that reads
 * only its first bound value. The instance Convert sends null, non-string or empty input to the
 * localized Other text and hands any other string to the static Convert, which code can also call
 * directly. Labels that match no known kind come back unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace UltData.Converters
{
    public class AddressTypeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] == null)
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Address_Other");
            }
            // A non-string value, such as an unset marker, is treated as an empty label.
            string strtype = values[0] as string;
            if (string.IsNullOrEmpty(strtype))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Address_Other");
            }
            return AddressTypeConverter.Convert(strtype);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static string Convert(string strType)
        {
            // Lowercasing and dropping spaces let 'Home ' and 'HOME' both equal 'home'. A label
            // like 'My Home' becomes 'myhome', matches nothing and is returned as the original 'My
            // Home'.
            string strTypeName = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            if (strTypeName.Contains("<home>") || strTypeName.Equals("home"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Address_Home");
            }
            if (strTypeName.Contains("<work>") || strTypeName.Equals("work"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Address_Work");
            }
            if (strTypeName.Contains("<school>") || strTypeName.Equals("school"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Address_School");
            }
            // This test runs last, so a label that holds both a bracketed tag and 'default' gets
            // the earlier tag's text.
            if (strTypeName.Contains("<other>") || strTypeName.Contains("default") || strTypeName.Equals("other"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Address_Other");
            }
            // Null or empty input reaches this line and is returned as it came, because empty text
            // matches none of the tests.
            return strType;
        }
    }
}
