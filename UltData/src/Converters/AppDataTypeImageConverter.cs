/*
 * Picks the icon for a data category by turning the bound value into a string and looking up a
 * matching drawing resource in the application resources. It is a one-way WPF converter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace UltData.Converters
{
    /// <summary>
    /// 转换App图标
    /// </summary>
    public class AppDataTypeImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // A null value gives a null string, which matches no case and so gets the default
            // "Image_AppData" icon.
            switch (value?.ToString())
            {
                case "ListView_Document_Phone":
                    return Application.Current.FindResource("DocDrawingImage");
                case "ListView_Document_Photos":
                    return Application.Current.FindResource("PictureDrawingImage");
                case "ListView_Document_Videos":
                    return Application.Current.FindResource("VideoDrawingImage");
                case "ListView_Document_Audios":
                    return Application.Current.FindResource("AudioDrawingImage");
                // This key has no "ListView_Document_" prefix, so the bound value must be exactly
                // "Archives".
                case "Archives":
                    return Application.Current.FindResource("FileDrawingImage");
                case "ListView_Document_Others":
                    return Application.Current.FindResource("OtherDrawingImage");
                default:
                    return Application.Current.FindResource("Image_AppData");

            }
        }// end Convert(

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws, so a binding that tries to write back through this converter fails.
            throw new NotSupportedException();
        }// end ConvertBack(
    }
}
