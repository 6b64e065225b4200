/*
 * Gives the icon for a bound app value, either a BackupOptionType or an IMType. A few apps map to
 * a relative PNG path string. Every other enum value maps to a drawing resource whose key is built
 * from the enum name. Any other value type gets an empty string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using TS.Foundation.Data;
using TS.Foundation.Data.Backup;
using UltData.Enum;

namespace UltData.Converters
{
    public class AppIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BackupOptionType backupOptionType;

            if (value is BackupOptionType)
            {
                backupOptionType = (BackupOptionType)value;

                switch (backupOptionType)
                {
                    case BackupOptionType.WhatsApp:
                        return "../../Themes/Images/WhatsApp.png";
                    case BackupOptionType.KakaoTalk:
                        return "../../Themes/Images/KakatTalk.png";
                    case BackupOptionType.WeChat:
                        return "../../Themes/Images/WeChat.png";
                    default:
                        // The key is the enum name plus "DrawingImage", so an option named Line
                        // looks up "LineDrawingImage". FindResource throws if no resource has that
                        // key.
                        return Application.Current.FindResource($"{backupOptionType}DrawingImage");
                }
            }
            else if (value is IMType)
            {
                var appType = (IMType)value;
                if (appType == IMType.WhatsApp)
                {
                    return "../../Themes/Images/WhatsApp.png";
                }
                else
                {
                    // Same naming rule as above, applied to IMType names.
                    return Application.Current.FindResource($"{appType}DrawingImage");
                }
            }

            // Reached only when the value is neither enum type, including null.
            return "";
        }// end Convert(

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null, so nothing is written back through the binding.
            return null;
        }// end ConvertBack(
    }
}
