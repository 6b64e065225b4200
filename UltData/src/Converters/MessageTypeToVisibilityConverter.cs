using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TS.Foundation.Data.Message;


namespace UltData.Converters
{
	public class MessageTypeToVisibilityConverter : IValueConverter
	{
		#region Implementation of IValueConverter

		public object Convert(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			Visibility visibility = Visibility.Collapsed;

			// Anything not a MessageType, or with a parameter that is not a string, stays
			// Collapsed.
			if (!(value is MessageType) || !(parameter is string))
				return visibility;

			MessageType type = (MessageType)value;
			// "Send" shows text, picture and video messages, and "Recv" shows system and service
			// messages. Any other parameter stays Collapsed.
			switch (parameter as string)
			{
				case "Send":
					if (type == MessageType.Text || 
						type == MessageType.Picture || 
						type == MessageType.Video)
					{
						visibility = Visibility.Visible;
					}
					break;
				case "Recv":
					if (type == MessageType.SystemMsg || 
						type == MessageType.ServiceMeesage)
					{
						visibility = Visibility.Visible;
					}
					break;
			}
			return visibility;
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
