/*
 * Reports as a Visibility whether the image file at the bound path can be loaded at full size
 * through LoadImageHelper.Transform. With the parameter "success", the element shows only for a
 * loadable image. Any other parameter inverts every outcome, so it shows for an empty path, an
 * absent file, a read error or bytes that won't decode.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using UltData.Helper;
using UltData.Controls;
using System.Windows.Media;
using System.Security.Cryptography;
using System.Drawing.Imaging;
namespace UltData.Converters
{
	public class LoadImageFailedConverter : IValueConverter
	{
		#region Implementation of IValueConverter

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var _param = (string)parameter;

			var path = value as string;
			
			if (_param.Equals("success"))
			{
				if (string.IsNullOrEmpty(path))
					return System.Windows.Visibility.Collapsed;

				if (!File.Exists(path))
					return System.Windows.Visibility.Collapsed;

				BitmapImage image = null;
				try
				{
					var imageBytes = File.ReadAllBytes(path);
					// An empty file skips Transform, leaving image null, so it counts as a
					// failure.
					if (imageBytes != null && imageBytes.Length > 0)
					{
						double maxWidt = 0;
						// A maximum width of zero tells Transform not to scale, so the full image
						// is decoded only to test that it loads.
						image = LoadImageHelper.Transform(imageBytes, maxWidt);
					}
				}
				catch
				{
					image = null;
				}
				return image == null ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
			}
			else
			{
				if (string.IsNullOrEmpty(path))
					return System.Windows.Visibility.Visible;

				if (!File.Exists(path))
					return System.Windows.Visibility.Visible;

				BitmapImage image = null;
				try
				{
					var imageBytes = File.ReadAllBytes(path);
					if (imageBytes != null && imageBytes.Length > 0)
					{
						double maxWidt = 0;
						image = LoadImageHelper.Transform(imageBytes, maxWidt);
					}
				}
				catch
				{
					image = null;
				}
				return image == null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
