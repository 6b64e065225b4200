/*
 * Yields Visible when at least one DataTypeCombo in a bound ObservableCollection has combo_show
 * set to Visible, and Collapsed when none does. Any other value, including null, is returned
 * unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace UltData.Converters
{
    public class SettingShowComboConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value is System.Collections.ObjectModel.ObservableCollection<ViewModels.DataTypeCombo> val)
                {
                    return val.Count(x => x.combo_show == Visibility.Visible) > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch
            {
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
