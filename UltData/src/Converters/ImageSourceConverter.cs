/*
 * Builds a 122-pixel thumbnail for a photo from a cached JPEG. The JPEG is named after the bound
 * path's file name and sits in the "Peldabex\CutPhotos" folder under the save path; that folder is
 * created if needed. The bytes come from ImageHelper.GetThumImagebBytes, are redrawn at 122x122
 * with System.Drawing, re-encoded as JPEG and handed to a WPF BitmapImage. Missing bytes or any
 * exception give null.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using UltData.Helper;
using UltData.Controls;
using System.Windows.Media;
using System.Security.Cryptography;
using System.Drawing.Imaging;
namespace UltData.Converters
{
	public class ImageSourceConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var fileName = Path.GetFileNameWithoutExtension(value.ToString());
			var dataPath = Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "Peldabex", "CutPhotos");
			if (!Directory.Exists(dataPath))
				Directory.CreateDirectory(dataPath);
			var cutImage = Path.Combine(dataPath, fileName + ".jpg");
			try
			{
				var bytes = ImageHelper.GetThumImagebBytes(cutImage);
				if (bytes != null)
				{
					using (var ms = new MemoryStream(bytes))
					{
						using (var image = new Bitmap(ms))
						{
							using (var stream = new MemoryStream())
							{
								// This Bitmap constructor stretches the image to a fixed 122x122
								// square whatever the source's aspect ratio.
								using (var newImage = new Bitmap(image, 122, 122))
									newImage.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
								var newBytes = stream.GetBuffer();
								var bitmapImage = new BitmapImage();
								bitmapImage.BeginInit();
								bitmapImage.DecodePixelWidth = 122;
								bitmapImage.StreamSource = new MemoryStream(newBytes);
								// OnLoad makes EndInit decode the whole stream at once, so the
								// image does not depend on the stream afterwards.
								bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
								bitmapImage.EndInit();
								return bitmapImage;
							}
						}
					}
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
