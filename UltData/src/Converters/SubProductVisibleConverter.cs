/*
 * Chooses a Visibility for the controls of the sub-product panel. The converter parameter names
 * the control, and the bound SubProductStage selects which control shows.
 * SubProductHelper.HaveSubProduct is queried on every conversion, so the result depends on it as
 * well as on the stage. When no sub-product is present only "btnJumpWebPage" shows; otherwise the
 * stage picks among the start button, the error group and the progress group. Unrecognized names,
 * wrong value types and exceptions give Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using UltData.Helper;

namespace UltData.Converters
{
    public class SubProductVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var visible = Visibility.Collapsed;
            try
            {
                if (!(value is SubProductStage) || !(parameter is string)) return visible;

                var stage = (SubProductStage)value;
                var btnName = (string)parameter;
                var isHaveSubProduct = SubProductHelper.HaveSubProduct();
                // Depends only on HaveSubProduct, not on the stage: the control is visible exactly
                // when no sub-product is present.
                if (btnName.Equals("btnJumpWebPage"))
                {
                    visible = isHaveSubProduct ? Visibility.Collapsed : Visibility.Visible;
                }
                else if (btnName.Equals("btnStartNow"))
                {
                    visible = isHaveSubProduct && stage == SubProductStage.SP_Init
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }
                else if (btnName.Equals("groupError"))
                {
                    visible = isHaveSubProduct && stage == SubProductStage.SP_Error
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }
                else if (btnName.Equals("groupProgress"))
                {
                    // The progress group covers both SP_Download and SP_Start. Inside it,
                    // txtProgress shows during SP_Download and txtStarting during SP_Start, so
                    // exactly one of the two texts is visible along with the group.
                    visible = isHaveSubProduct &&
                        (stage == SubProductStage.SP_Download || stage == SubProductStage.SP_Start)
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }
                else if (btnName.Equals("txtProgress"))
                {
                    visible = isHaveSubProduct && stage == SubProductStage.SP_Download
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }
                else if (btnName.Equals("txtStarting"))
                {
                    visible = isHaveSubProduct && stage == SubProductStage.SP_Start
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }

                return visible;
            }
            catch
            {

            }
            return visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
