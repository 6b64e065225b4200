/*
 * Hides all but the first StartCharNumber characters of a bound value's text, replacing each of
 * the rest with MaskChar. Whenever it declines to mask, it returns the original object rather than
 * its text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace UltData.Converters
{
    public class StringMaskCharConverter : IValueConverter
    {

        private char _maskChar = '*';
        private int _startCharNumber = 4;

        public char MaskChar
        {
            get => _maskChar;
            set { _maskChar = value; }
        }

        public int StartCharNumber
        {
            get => _startCharNumber;
            set { _startCharNumber = value; }
        }

        /// <summary>
        /// 将值从源类型到目标类型上进行转换
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="targetType">目的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns>转换后的值</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return value;
                }
                string email = value.ToString();
                int strLength = email.Length;
                // With the default of 4, a value of four characters or fewer is returned
                // unchanged.
                if (StartCharNumber >= strLength)
                {
                    return value;
                }
                string sartStr = email.Substring(0, StartCharNumber);
                int length = strLength - StartCharNumber;
                string endStr = new string(MaskChar, length);
                return sartStr + endStr;
            }
            catch (Exception) { }
            // A negative StartCharNumber throws in Substring and lands here, so the unmasked value
            // is shown.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
