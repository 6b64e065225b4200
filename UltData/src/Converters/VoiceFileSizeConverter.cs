/*
 * Turns a VoiceMemoModel into its display size text and stores the result on the model, so later
 * conversions return model.Size directly. Any other value gives an empty string.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using UltData.Helper;
using UltData.ViewModels.Manager.Voice;

namespace UltData.Converters
{
    ///<summary>
    /// 语音备忘录大小显示转换器
    /// </summary>
    public class VoiceFileSizeConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is VoiceMemoModel model)
            {
                if (!string.IsNullOrEmpty(model.Size))
                    return model.Size;
                // Data.filesize wins when it is positive. Otherwise the media_backup file on disk
                // is measured, and SortSize is set as well. If neither applies, Size stays unset
                // and the next conversion tries again.
                if(model.Data.filesize>0)
                {
                    model.Size = FileSizeHelper.GetFileSize((long)model.Data.filesize);
                }
                else  if (model.Data.media_backup.Length > 0 && File.Exists(model.Data.media_backup))
                {
                    model.Size = FileSizeHelper.GetFileSize(model.Data.media_backup);
                    model.SortSize = FileSizeHelper.GetSortSize(model.Data.media_backup);
                }
                return model.Size;
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
