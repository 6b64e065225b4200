/*
 * Turns a bound value into a Visibility for a WPF binding, driven by a pipe-separated list in the
 * converter parameter; ConvertBack returns null, so the binding is one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
namespace UltData.Converters
{
	public class CollapsedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string str = value == null ? null : value.ToString().Trim();
			if (string.IsNullOrEmpty(str))
			{
				// An empty or whitespace-only value collapses only when no parameter list is
				// given; otherwise the element stays visible.
				return string.IsNullOrEmpty(parameter == null ? null : parameter.ToString()) ? Visibility.Collapsed : Visibility.Visible;
			}
			else
			{
				List<string> collapsedList = string.IsNullOrEmpty(parameter == null ? null : parameter.ToString()) ? new List<string>() : parameter.ToString().Split('|').ToList<string>();
				// Matching is exact and case-sensitive after trimming: " Done " with parameter
				// "Done|Failed" collapses, but "done" stays visible.
				return collapsedList.Contains(str) ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
