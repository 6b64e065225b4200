/*
 * Switches between an SVG view and a fallback view of the same file path, with the parameter "svg"
 * marking the SVG side.
 */
using System;
using System.Windows;
using System.Windows.Data;
using UltData.Helper;
using System.IO;
namespace UltData.Converters
{
    /// <summary>
    /// SvgViewbox显示转换器
    /// </summary>
    public class SvgViewboxVisibilityConverter: IValueConverter
    {
        /// <summary>
        /// param 一定要转小写
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var path = value?.ToString();
            // The object Equals here is an ordinal, case-sensitive match, hence the lowercase
            // rule. The extension is lowercased, so an existing C:\a.SVG counts as SVG. With
            // "svg", the element is visible only when IsSvgValid also accepts the file. Without
            // it, any existing .svg file, valid or not, hides the element.
            if (Equals("svg", parameter))
            {
                if (File.Exists(path) && Path.GetExtension(path).ToLower().Equals(".svg") && FilePathHelper.IsSvgValid(path))
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            if (File.Exists(path) && Path.GetExtension(path).ToLower().Equals(".svg"))
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
