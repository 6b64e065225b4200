/*
 * Masks the middle of a bound value's text for display. It keeps StartCharNumber leading and
 * EndCharNumber trailing characters and replaces the rest with MaskChar. All three settings are
 * plain properties read on every Convert, and ConvertBack does nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace UltData.Converters
{
    public class PhoneMaskCharConverter : IValueConverter
    {

        private char _maskChar = '•';
        private int _startCharNumber = 3;
        private int _endCharNumber = 2;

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

        public int EndCharNumber
        {
            get => _endCharNumber;
            set { _endCharNumber = value; }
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
                    return Binding.DoNothing;
                }
                string phone = value.ToString();
                int strLength = phone.Length;
                // Text no longer than the two kept parts is shown unmasked. With the defaults 3
                // and 2, a five-character value is returned as it is.
                if ((StartCharNumber + EndCharNumber) >= strLength)
                {
                    return phone;
                }
                string startStr = phone.Substring(0, StartCharNumber);
                string endStr = phone.Substring(strLength - EndCharNumber, EndCharNumber);
                // With the defaults, "ABCDEFGHIJK" has 11 characters, so 11 - 3 - 2 = 6 mask
                // characters are used and the result is "ABC••••••JK".
                int length = strLength - StartCharNumber - EndCharNumber;
                string middleStr = new string(MaskChar, length);
                return startStr + middleStr + endStr;
            }
            catch (Exception) { }
            // Negative counts make Substring throw. The exception is swallowed and the binding
            // target is left unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
