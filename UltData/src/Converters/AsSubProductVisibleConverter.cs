/*
 * Turns a bool binding into a Visibility for two panels. The converter parameter names the panel:
 * "oldPanel" shows when the value is false and "newPanel" when it is true, so for one value
 * exactly one of the pair is visible. A non-bool value, a non-string parameter or any other name
 * gives Collapsed, and ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace UltData.Converters
{
    public class AsSubProductVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var visible = Visibility.Collapsed;
            try
            {
                if (!(value is bool) || !(parameter is string)) return visible;

                var stage = (bool)value;
                var btnName = (string)parameter;

                // Names are compared ordinally and case-sensitively, so "OldPanel" falls through
                // to Collapsed.
                if (btnName.Equals("oldPanel"))
                {
                    visible = stage
                       ? Visibility.Collapsed
                       : Visibility.Visible;
                }
                else if (btnName.Equals("newPanel"))
                {
                    visible = stage
                       ? Visibility.Visible
                       : Visibility.Collapsed;
                }
            }
            catch (Exception)
            {

            }
            return visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
