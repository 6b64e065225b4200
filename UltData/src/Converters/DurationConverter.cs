/*
 * Formats a millisecond count as a TimeSpan string, minutes and seconds by default. NaN, infinite,
 * zero and negative input become zero, and values beyond TimeSpan's range are capped.
 */
using System;
using System.Windows.Data;

namespace UltData.Converters
{
	public class DurationConverter : IValueConverter
	{
		#region Implementation of IValueConverter

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				double duration = System.Convert.ToDouble(value);

				if (double.IsNaN(duration) || double.IsInfinity(duration) || double.IsNegativeInfinity(duration) || double.IsPositiveInfinity(duration) || duration <= 0)
				{
					duration = 0;
				}

				if (TimeSpan.MaxValue.TotalMilliseconds < duration)
				{
					duration = TimeSpan.MaxValue.TotalMilliseconds;
				}
				var span = TimeSpan.FromMilliseconds(duration);

				// The parameter is a TimeSpan custom format. With "mm\:ss", 125000 ms gives
				// "02:05", and hours are dropped, so 3725000 ms also gives "02:05".
				var format = string.IsNullOrEmpty(parameter == null ? null : parameter.ToString()) ? "mm\\:ss" : parameter.ToString();
				return span.ToString(format);
			}
			catch
			{
				var span = TimeSpan.FromMilliseconds(0);
				var format = string.IsNullOrEmpty(parameter == null ? null : parameter.ToString()) ? "mm\\:ss" : parameter.ToString();
				return span.ToString(format);
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}
}
