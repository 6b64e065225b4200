using System;
using System.Windows.Data;

namespace UltData.Converters
{
    /// <summary>
    /// Shows a language key, such as a recover setting's combo_title, as its text in the current
    /// language.
    /// </summary>
    public class LanguageTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return AppService.Component.Components.LanSer.GetString(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
