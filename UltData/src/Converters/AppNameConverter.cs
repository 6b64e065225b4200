/*
 * Gives the localized display name for a backup option bound to a list item. Each supported
 * BackupOptionType is matched as a constant pattern against the boxed value, and its name is read
 * by key from the shared language service. Any other option, any other value type and null all
 * give an empty string. Conversion back is not done, and null is returned.
 */
using AppService.Component;
using System;
using System.Windows.Data;
using TS.Foundation.Data;
using TS.Foundation.Data.Backup;

namespace UltData.Converters
{
    /// <summary>
    /// 转换App名称
    /// </summary>
    public class AppNameConverter : IValueConverter
    {
        /// <summary>
        /// value绑定备份内容的item
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cases are constant patterns, so only a boxed BackupOptionType with one of these
            // values matches. A different type, even one with the same numeric value, falls to
            // default.
            switch (value)
            {
                case BackupOptionType.WhatsApp:
                    return AppService.Component.Components.LanSer.GetString("RecoverDevice_DataSelect_WhatsApp");
                case BackupOptionType.Line:
                    return AppService.Component.Components.LanSer.GetString("RecoverDevice_DataSelect_Line");
                case BackupOptionType.Instagram:
                    return AppService.Component.Components.LanSer.GetString("RecoverDevice_DataSelect_Instagram");
                case BackupOptionType.KakaoTalk:
                    // This key does not follow the "RecoverDevice_DataSelect_" naming that most of
                    // the other cases use.
                    return AppService.Component.Components.LanSer.GetString("kakaotalk");
                case BackupOptionType.Kik:
                    return AppService.Component.Components.LanSer.GetString("RecoverDevice_DataSelect_Kik");
                case BackupOptionType.WeChat:
                    return AppService.Component.Components.LanSer.GetString("SocialApp_Wechat");
                default:
                    // Options without a listed name show as blank text, not as the enum name.
                    return "";
            }
        }// end Convert(

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }// end ConvertBack(
    }
}
