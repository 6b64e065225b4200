/*
 * Filters a BindableCollection of DataModel rows down to the rows whose DataCategoryType appears
 * in the converter parameter. That parameter is a pipe-separated list of DataCategory names,
 * parsed with ToEnum. A missing parameter gives an empty list, and so an empty collection. A value
 * of any other type gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using DeviceProcessor.Extends;
using UltData.ViewModels.RecoverFromDevice;
using AppService.VVM;
using UltData.Enum;
namespace UltData.Converters
{
	public class DataCategroyConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var rows = value as BindableCollection<DataModel>;
			if (rows != null)
			{
				List<DataCategory> groups =
					string.IsNullOrEmpty(parameter == null ? null : parameter.ToString())
						? new List<DataCategory>()
						: parameter.ToString().Split('|').Select(x => x.ToEnum<DataCategory>()).ToList();
				return new BindableCollection<DataModel>(rows.Where(x => groups.Contains(x.DataCategoryType)));
			}
			return null;

		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
