/*
 * Decides from a multi-binding whether to show an element. The first value is a BindableCollection
 * of DataModel rows, the second a mode whose text is compared with a fixed string, and the
 * parameter a pipe-separated list of category names. The element is shown only when at least one
 * row's DataCategoryType name matches an entry in that list.
 */
using System;
using System.Windows.Data;
using AppService.VVM;
using UltData.ViewModels.RecoverFromDevice;
using System.Collections.Generic;
using System.Windows;
using System.Linq;

namespace UltData.Converters
{
	public class DataManagerConverter : IMultiValueConverter
	{
		public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				return System.Windows.Visibility.Collapsed;
			}
			// A mode whose text matches this literal always collapses, before the rows are looked
			// at.
			if (value[1].ToString().Equals("FromiCloud"))
			{
				return System.Windows.Visibility.Collapsed;
			}

			var list = value[0] as BindableCollection<DataModel>;
			if (list == null)
			{
				return System.Windows.Visibility.Collapsed;
			}

			BindableCollection<DataModel> lst = new BindableCollection<DataModel>();
			List<string> groups = string.IsNullOrEmpty(parameter == null ? null : parameter.ToString()) ? new List<string>() : parameter.ToString().Split('|').ToList<string>();
			foreach (var item in list)
			{
				foreach (string data in groups)
				{
					if (item.DataCategoryType.ToString() == data)
					{
						lst.Add(item);
					}
				}
			}
			if (lst.Count == 0)
			{
                return System.Windows.Visibility.Collapsed;
            }
            return System.Windows.Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
