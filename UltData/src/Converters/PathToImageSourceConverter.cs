/*
 * Loads image files into WPF BitmapImages for multi-bindings and picks preview paths.
 * PathToImageSourceConverter reads the file named by its first value and sizes it to the width in
 * its second. It does this through LoadImageHelper.Transform, which decodes once with
 * System.Drawing to learn the size, then asks ExImageHelper.Convert for a BitmapImage at the
 * computed size. PreviewImagePathConverter loads nothing; it only chooses a path.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;
using UltData.Helper;
using System.Windows.Media;
using UltData.ViewModels;

namespace UltData.Converters
{
	public class PathToImageSourceConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null or empty path, or a file that does not exist, gives null before any read.
			var path = values[0] as string;
			if (string.IsNullOrEmpty(path))
				return null;

			if (!File.Exists(path))
				return null;
			
			BitmapImage image = null;
			try
			{
				var imageBytes = File.ReadAllBytes(path);
				if (imageBytes != null && imageBytes.Length > 0)
				{
					double maxWidt = 0;

					// A second value that does not parse as a double leaves image null. A value of
					// "0" parses and loads at full size.
					if (double.TryParse(values[1].ToString(), out maxWidt))
						image = LoadImageHelper.Transform(imageBytes, maxWidt);

				}
			}
			catch
			{
				image = null;
			}
			return image;
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		private BitmapImage Transform(byte[] imageBytes, double maxWidth)
		{
			BitmapImage image = null;
			MemoryStream stream = null;
			Bitmap bit = null;
			try
			{
				stream = new MemoryStream(imageBytes);
				bit = new Bitmap(stream);
				int width = bit.Width;
				int height = bit.Height;
				if (maxWidth > 0 && width > maxWidth)
				{
					var rate = maxWidth / bit.Width;
					width = (int)(width * rate);
					height = (int)(height * rate);
				}
				image = ExImageHelper.Convert(imageBytes, width, height);
			}
			catch (Exception)
			{
			}

			if (bit != null) bit.Dispose();
			if (stream != null)
				stream.Dispose();

			return image;
		}
	}

	public class PreviewImagePathConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null first value is treated like an empty one, and the fallback path in values[1]
			// is returned.
			var path = values[0] == null ? null : values[0].ToString();
			var defaultPath = values[1].ToString();

			if (string.IsNullOrEmpty(path))
				return defaultPath;

			return path;
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		private BitmapImage Transform(byte[] bytes, double maxWidth)
		{
			BitmapImage image = null;
			MemoryStream stream = null;
			Bitmap bit = null;
			try
			{
				stream = new MemoryStream(bytes);
				bit = new Bitmap(stream);
				int width = bit.Width;
				int height = bit.Height;
				if (maxWidth > 0 && width > maxWidth)
				{
					var rate = maxWidth / bit.Width;
					width = (int)(width * rate);
					height = (int)(height * rate);
				}
				image = ExImageHelper.Convert(bytes, width, height);
			}
			catch (Exception e)
			{

			}

			if (bit != null) bit.Dispose();
			if (stream != null)
				stream.Dispose();
			return image;
		}
	}

	class LoadImageHelper
	{


		/// <summary>
		/// Shared loader. It decodes once to read the size, then asks ExImageHelper.Convert for a
		/// scaled BitmapImage, and returns null on any failure.
		/// </summary>
		internal static BitmapImage Transform(byte[] imageBytes, double maxWidth)
		{
			BitmapImage image = null;
			MemoryStream stream = null;
			Bitmap bit = null;
			try
			{
				stream = new MemoryStream(imageBytes);
				bit = new Bitmap(stream);
				int width = bit.Width;
				int height = bit.Height;
				// Scaling keeps the aspect ratio and truncates. With maxWidth 300, a 1201x800
				// image gives rate about 0.2498 and becomes 300x199. Narrower images, and any
				// maxWidth of 0 or less, keep their size.
				if (maxWidth > 0 && width > maxWidth)
				{
					var rate = maxWidth / bit.Width;
					width = (int)(width * rate);
					height = (int)(height * rate);
				}
				image = ExImageHelper.Convert(imageBytes, width, height);
			}
			catch (Exception e)
			{

			}

			// Disposal sits after the catch, so the System.Drawing objects are released whether or
			// not decoding succeeded. ExImageHelper.Convert was handed the original bytes, not
			// this stream.
			if (bit != null) bit.Dispose();
			if (stream != null)
				stream.Dispose();

			return image;
		}

	}

}
