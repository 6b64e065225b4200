/*
 * Maps a raw phone number type label to localized display text, either from a multi-value binding
 * that passes its first value or directly through the static Convert. The label is lowercased and
 * stripped of spaces, then tested against a fixed list of kinds in order, and the first hit wins.
 * A label that matches nothing, including null or empty input, is returned unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace UltData.Converters
{
    public class PhoneTypeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string first value becomes null and comes back as null.
            return Convert(values[0] as string);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static string Convert(string strType)
        {
            // Removing spaces is what lets 'Home Fax' reach the homefax branch and 'Work Fax' the
            // workfax branch.
            string strTypeName = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            // Bracketed tags match anywhere in the text, while bare words match only as the whole
            // label. '<homefax>' does not contain '<home>', so fax types are not caught here.
            if (strTypeName.Contains("<home>") || strTypeName.Equals("home"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumber_Home");
            }
            if (strTypeName.Contains("<work>") || strTypeName.Equals("work"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumber_Work");
            }
            if (strTypeName.Contains("<school>") || strTypeName.Equals("school"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumbe_School");
            }
            if (strTypeName.Contains("<iphone>") || strTypeName.Equals("iphone"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumber_iPhone");
            }
            if (strTypeName.Contains("<mobile>") || strTypeName.Equals("mobile"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumber_MobilePhone");
            }
            if (strTypeName.Contains("<main>") || strTypeName.Equals("main"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumber_MainPhone");
            }
            if (strTypeName.Contains("<homefax>") || strTypeName.Equals("homefax"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumber_HomeFax");
            }
            if (strTypeName.Contains("<workfax>") || strTypeName.Equals("workfax"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumber_WorkFax");
            }
            if (strTypeName.Contains("<pager>") || strTypeName.Equals("pager"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumber_PagerPhone");
            }
            // The default test is a plain substring check, so any remaining label that contains
            // default, such as 'Default Line', maps to Other.
            if (strTypeName.Contains("<other>") || strTypeName.Contains("default") || strTypeName.Equals("other"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_PhoneNumber_Other");
            }
            return strType;
        }
    }
}
