/*
 * Combines a text value and a flag into a visibility, with the string ConverterParameter choosing
 * the mode. Both modes need exactly two values and a non-blank string as the first value. Mode 0
 * then shows the element when the flag is true, and mode 1 when it is false. Any other parameter,
 * including null, gives Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace UltData.Converters
{
    public class MultiDataToVisibility: IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws InvalidCastException if the parameter is set but is not a string.
            switch ((string)parameter)
            {
                case "0":
                    if (values.Length == 2)
                    {
                        string parameterString = string.Empty;
                        if (values[0] is string)
                        {
                            parameterString = (string)values[0];
                        }
                        if (string.IsNullOrWhiteSpace(parameterString))
                        {
                            return Visibility.Collapsed;
                        }
                        // The flag is read through its text, so a boxed true and the string True
                        // both work. Text that is neither True nor False, or a null second value,
                        // throws here.
                        if (bool.Parse(values[1].ToString()))
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
                    return Visibility.Collapsed;
                case "1":
                    if (values.Length == 2)
                    {
                        string parameterString = string.Empty;
                        if (values[0] is string)
                        {
                            parameterString = (string)values[0];
                        }
                        if (string.IsNullOrWhiteSpace(parameterString))
                        {
                            return Visibility.Collapsed;
                        }
                        // Mode 1 inverts only the flag, and blank text still hides the element.
                        // For example, ('abc', false) is Visible and ('', false) is Collapsed.
                        if (bool.Parse(values[1].ToString()))
                        {
                            return Visibility.Collapsed;
                        }
                        return Visibility.Visible;
                    }
                    return Visibility.Collapsed;
                default:
                    return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
