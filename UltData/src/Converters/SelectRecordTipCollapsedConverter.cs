/*
 * Shows an element only when more than one record is selected, the models include an iCloud one,
 * the third value is true and the fourth is false. Every other combination collapses it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using AppService.VVM;
using UltData.Enum;
using UltData.ViewModels.RecoverFromDevice;

namespace UltData.Converters
{
    /// <summary>
    /// iCloud切换模式,选择记录数量小于等于1条时 隐藏提示信息转换器
    /// </summary>
    public class SelectRecordTipCollapsedConverter: IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var count = System.Convert.ToInt32(values[0]);
            var models = values[1] as BindableCollection<DataModel>;
            var hideHTML = Equals(true, values[2]);
            // values[3] counts as free trial unless it is exactly false, so a null or unset value
            // collapses the element. values[2] likewise must be exactly true. For example, count 3
            // with an iCloud model, true and false gives Visible.
            var isFreeTrial = !Equals(false, values[3]);
            if (count <= 1 
                || models == null
                || !models.Any(x => x.SwitchType == DataManageType.iCloud) 
                || !hideHTML
                || isFreeTrial)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
