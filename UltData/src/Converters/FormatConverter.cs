/*
 * Formats a multi-binding. The last bound value is the composite format string and every earlier
 * value is an argument, so values ("a", 3, "{0}-{1}") produce "a-3". ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace UltData.Converters
{
    public class FormatConverter : IMultiValueConverter
    {
        /// <summary>
        /// 将值从源类型到目标类型上进行转换
        /// </summary>
        /// <param name="values">值</param>
        /// <param name="targetType">目的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns>转换后的值</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // There must be at least one argument plus the format. Entries between the second
                // and the last are not null-checked and reach string.Format as they are.
                if (values == null || values.Length < 2 || values[0] == null || values[1] == null || values[values.Length - 1] == null)
                {
                    return Binding.DoNothing;
                }
                // string.Format uses the current culture, not the culture parameter. A bad format
                // string throws, and the catch turns that into Binding.DoNothing, which leaves the
                // target unchanged.
                return string.Format(values[values.Length - 1].ToString(), values.Take(values.Length - 1).ToArray());
            }
            catch (Exception) { }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
