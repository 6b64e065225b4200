/*
 * Maps a raw related-person label to localized relationship text, either directly through the
 * static Convert or from a multi-value binding that passes its first value. The label is
 * lowercased and stripped of spaces, then tested in order against a fixed set of relationships,
 * and the first hit wins. Null or empty input gives the Other text, and an unmatched label wrapped
 * in angle brackets is reduced to the text between them. Only labels without brackets come back
 * unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace UltData.Converters
{
    public class RelateNameTypeConverter : IMultiValueConverter
    {
        public static string Convert(string strType)
        {
            // Normalising first means '<Younger Sister>' and 'youngersister' reach the same
            // branch.
            string strTypeName = string.IsNullOrEmpty(strType) ? string.Empty : strType.ToLower().Replace(" ", "");
            if (strTypeName.Contains("<parent>") || strTypeName.Equals("parent"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Parent");
            }
            // '<elderbrother>' does not contain '<brother>', because its opening bracket sits
            // before elder, so each compound relation still reaches its own branch below.
            if (strTypeName.Contains("<brother>") || strTypeName.Equals("brother"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Brother");
            }
            if (strTypeName.Contains("<mother>") || strTypeName.Equals("mother"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Mother");
            }
            if (strTypeName.Contains("<father>") || strTypeName.Equals("father"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Father");
            }
            if (strTypeName.Contains("<sister") || strTypeName.Equals("sister"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Sister");
            }
            if (strTypeName.Contains("<elderbrother>") || strTypeName.Equals("elderbrother"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_ElderBrother");
            }
            if (strTypeName.Contains("<eldersister>") || strTypeName.Equals("eldersister"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_ElderSister");
            }
            if (strTypeName.Contains("<youngerbrother>") || strTypeName.Equals("youngerbrother"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_YoungerBrother");
            }
            if (strTypeName.Contains("<youngersister>") || strTypeName.Equals("youngersister"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_YoungerSister");
            }
            if (strTypeName.Contains("<husband>") || strTypeName.Equals("husband"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Husband");
            }
            if (strTypeName.Contains("<wife>") || strTypeName.Equals("wife"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Wife");
            }
            if (strTypeName.Contains("<colleague>") || strTypeName.Equals("colleague"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Colleague");
            }
            // The bracket keeps '<son>' from matching inside '<person>', and the bare word must
            // equal son exactly.
            if (strTypeName.Contains("<son>") || strTypeName.Equals("son"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Son");
            }
            if (strTypeName.Contains("<daughter>") || strTypeName.Equals("daughter"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Daughter");
            }
            // The bare word must equal child, so 'grandchild' is not caught here and, having no
            // brackets, is returned unchanged.
            if (strTypeName.Contains("<child>") || strTypeName.Equals("child"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Child");
            }
            if (strTypeName.Contains("<friend>") || strTypeName.Equals("friend"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Friend");
            }
            if (strTypeName.Contains("<spouse>") || strTypeName.Equals("spouse"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Spouse");
            }
            if (strTypeName.Contains("<partner>") || strTypeName.Equals("partner"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Partner");
            }
            if (strTypeName.Contains("<assistant>") || strTypeName.Equals("assistant"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Assistant");
            }
            if (strTypeName.Contains("<manager>") || strTypeName.Equals("manager"))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Manager");
            }
            // Unlike the other type converters, this one catches empty text here, so null or empty
            // input returns Other rather than itself.
            if (strTypeName.Contains("<other>") || strTypeName.Contains("default") || strTypeName.Equals("other") || string.IsNullOrEmpty(strTypeName))
            {
                return AppService.Component.Components.LanSer.GetString("ListView_Contactperson_Other");
            }
            // Any unmatched label that holds both brackets takes this path. The result comes from
            // the normalised text, so the input's case and spaces are lost.
            if (strTypeName.Contains("<") && strTypeName.Contains(">"))
            {
                // The start is one past the first '<', and the length runs to just before the last
                // '>'. For '<Step Mother>', normalised to '<stepmother>', that is Substring(1, 11
                // - 1 - 0) = 'stepmother'.
                return strTypeName.Substring(strTypeName.IndexOf("<") + 1, strTypeName.LastIndexOf(">") - 1 - strTypeName.IndexOf("<"));
            }
            // Only labels lacking a '<' or a '>' get here, and they are returned in their original
            // form.
            return strType;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string first value is passed on as null and so yields the Other text.
            return Convert(values[0] as string);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
