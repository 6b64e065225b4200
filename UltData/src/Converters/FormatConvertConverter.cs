/*
 * Decides the visibility of elements on a conversion page, using a string ConverterParameter that
 * names which element is asking. For a ConvertProcedureType value, the parameter picks the before,
 * during, success or fail view. For a string value, it picks between an element that shows an
 * assembly resource image and one that shows a disk image. Unknown parameters, a missing
 * parameter, other value types and any exception all leave the result Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using UltData.Enum;

namespace UltData.Converters
{
    /// <summary>
    /// 在转换前、转换中、转换成功、转换失败、共四种UI界面使用到的显示等操作
    /// </summary>
    public class FormatConvertConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            // Any exception is swallowed, so the binding still receives Collapsed instead of
            // failing.
            try
            {
                if (value is ConvertProcedureType)
                {
                    ConvertProcedureType type = (ConvertProcedureType) value;

                    // Parameter names are compared without regard to case, so 'SuccessConvert'
                    // matches too.
                    string strParameter = parameter as string;
                    if (strParameter != null)
                    {
                        //转换前的页面显示
                        if (strParameter.Equals("beforeConvert", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // QueueWaiting and Converting count as in progress. beforeConvert
                            // shows for every other stage, including success and failure, and
                            // duringConvert is its exact opposite.
                            visibility = 
                                (type == ConvertProcedureType.QueueWaiting || type == ConvertProcedureType.Converting)
                                    ? Visibility.Collapsed : Visibility.Visible;
                        }

                        //转换中的页面显示
                        else if (strParameter.Equals("duringConvert", StringComparison.CurrentCultureIgnoreCase))
                        {
                            visibility =
                                (type == ConvertProcedureType.QueueWaiting || type == ConvertProcedureType.Converting)
                                    ? Visibility.Visible : Visibility.Collapsed;
                        }

                        // 转换成功的页面显示
                        else if (strParameter.Equals("successConvert", StringComparison.CurrentCultureIgnoreCase))
                        {
                            visibility = type == ConvertProcedureType.ConvertSuccess
                                ? Visibility.Visible
                                : Visibility.Collapsed;
                        }

                        else if (strParameter.Equals("failConvert", StringComparison.CurrentCultureIgnoreCase))
                        {
                            visibility = type == ConvertProcedureType.ConvertFail ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                }

                //当value是字符串时，根据是否是程序集资源还是磁盘图片，显示不同图片
                else if (value is string)
                {
                    string strSource = value as string;
                    string strParameter = parameter as string;
                    if (strParameter != null)
                    {
                        // This is the same test SmallPictureConverter uses: pack URIs and paths
                        // naming the UltData component count as resources, and anything else
                        // counts as a file path.
                        bool isAssembly = strSource.StartsWith("pack:") || strSource.Contains("UltData;component");
                        // assemblyImage and localImage are complementary, so for one source string
                        // exactly one of the two elements is visible.
                        if (strParameter.Equals("assemblyImage", StringComparison.CurrentCultureIgnoreCase))
                        {
                            visibility = isAssembly ?
                                Visibility.Visible : Visibility.Collapsed;
                        }
                        else if (strParameter.Equals("localImage", StringComparison.CurrentCultureIgnoreCase))
                        {
                            visibility = isAssembly ?
                                Visibility.Collapsed : Visibility.Visible;
                        }
                    }
                }
            }
            catch
            {

            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
