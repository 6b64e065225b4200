/*
 * Computes the left margin that places a delete button beside a centred status element in a fixed
 * 228-unit area. The conversion stage comes from values[0] and a measured width from values[1].
 * Missing or wrongly typed values, and stages without a case, give a zero margin.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using UltData.Enum;

namespace UltData.Converters
{
    public class DelBtnPosConverter:IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Thickness thickness = new Thickness(0,0,0,0);
            if (values != null && values.Length > 1)
            {
                // values[1] must be a boxed double. A boxed int fails this test and yields a zero
                // margin.
                if ((values[0] is ConvertProcedureType)&&(values[1] is double))
                {
                    ConvertProcedureType type = (ConvertProcedureType) values[0];
                    double width = (double) values[1];
                    int outWidth = 228;
                    int warnWidth = (int) width;
                    int errorWidth = 16;
                    int btnWidth = 24;
                    int marginWidth = 0;

                    switch (type)
                    {
                        case 0:
                            // For stage value 0 the button itself is centred: (228 - 24) / 2 =
                            // 102.
                            thickness.Left = (outWidth - btnWidth) / 2;
                            break;
                        case ConvertProcedureType.ConvertSuccess:
                            // Example: width 100 gives margin (228 - 100) / 2 = 64 and Left 64 -
                            // 24 - 16 = 24. Widths above 148 push Left below zero.
                            marginWidth = (int) ((outWidth - warnWidth)/2);
                            thickness.Left = marginWidth - btnWidth - 16;
                            break;
                        case ConvertProcedureType.ConvertFail:
                            // The failure icon has a fixed width of 16: (228 - 16) / 2 = 106, so
                            // Left = 106 - 24 - 16 = 66.
                            marginWidth = (int) ((outWidth - errorWidth) / 2);
                            thickness.Left = marginWidth - btnWidth - 16;
                            break;

                    }
                }
            }

            return thickness;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
