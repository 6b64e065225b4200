/*
 * Maps a ContactRelateMode to a Visibility, with the converter parameter naming which element is
 * asking.
 */
using System;
using System.Windows;
using System.Windows.Data;
using UltData.Enum;

namespace UltData.Converters
{
    /// <summary>
    /// 联系人切换
    /// </summary>
    public class ContactSwitchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            try
            {
                // Parameter names match case-insensitively. showCall is visible only in ShowCall,
                // showContact and callPanel only in ShowContact, and contactPanel in every mode
                // except ShowContact, so the two panels are never visible together. Any other
                // value or parameter yields Collapsed.
                if( value is ContactRelateMode conMode)
                {
                    var mode = parameter as string;
                    if (mode != null)
                    {
                        if (mode.Equals("showCall", StringComparison.CurrentCultureIgnoreCase))
                            visibility = conMode == ContactRelateMode.ShowCall ? Visibility.Visible : Visibility.Collapsed;
                        else if (mode.Equals("showContact", StringComparison.CurrentCultureIgnoreCase))
                            visibility = conMode == ContactRelateMode.ShowContact ? Visibility.Visible : Visibility.Collapsed;
                        else if (mode.Equals("contactPanel", StringComparison.CurrentCultureIgnoreCase))
                            visibility = conMode != ContactRelateMode.ShowContact ? Visibility.Visible : Visibility.Collapsed;
                        else if (mode.Equals("callPanel", StringComparison.CurrentCultureIgnoreCase))
                            visibility = conMode == ContactRelateMode.ShowContact ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
            catch { }
            return visibility;
        }

        /// <summary>
        /// Returns null, so the converter only works in the source-to-target direction.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
