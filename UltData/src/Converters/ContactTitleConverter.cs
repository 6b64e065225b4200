/*
 * Builds the localized caption for a contact field, such as a phone, email, address or relation
 * label, from its ContactTitleType and raw label text. Each type selects one of the lookup tables
 * below, which map labels, with and without angle brackets, to resource keys resolved through
 * Components.LanSer. Convert handles instant-messaging and profile labels inline by substring
 * search, and every other type goes through GetDicString. IsExist answers whether a label is an
 * exact table key. Conversion failures return Binding.DoNothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using UltData.Model.iCloud;

namespace UltData.Converters
{
    public class ContactTitleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Label-to-resource-key tables, one per field type. Lookups ignore case, so "Home", "HOME"
        /// and "home" hit the same entry. The bracketed forms let GetDicString find a tag embedded
        /// in a longer label, and the "other" entry is what a blank label maps to.
        /// </summary>
        private readonly Dictionary<string, string> _emailDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"<home>", "ListView_Email_Homepage"},
            {"home", "ListView_Email_Homepage"},
            {"<work>", "ListView_Email_Work"},
            {"work", "ListView_Email_Work"},
            {"<school>", "ListView_Email_SchoolTwo"},
            {"school", "ListView_Email_SchoolTwo"},
            {"<icloud>", "ListView_Email_iCloud"},
            {"icloud", "ListView_Email_iCloud"},
            {"<other>", "ListView_Email_School"},
            {"other", "ListView_Email_School"},
            {"default", "ListView_Email_School"},
        };

        /// <summary>
        /// Phone labels: "homefax", "home fax" and "&lt;homefax&gt;" all resolve to the same
        /// resource key, and so do the three work fax spellings.
        /// </summary>
        private readonly Dictionary<string, string> _phoneDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"<home>", "ListView_PhoneNumber_Home"},
            {"home", "ListView_PhoneNumber_Home"},
            {"<work>", "ListView_PhoneNumber_Work"},
            {"work", "ListView_PhoneNumber_Work"},
            {"<school>", "ListView_PhoneNumbe_School"},
            {"school", "ListView_PhoneNumbe_School"},
            {"<iphone>", "ListView_PhoneNumber_iPhone"},
            {"iphone", "ListView_PhoneNumber_iPhone"},
            {"<mobile>", "ListView_PhoneNumber_MobilePhone"},
            {"mobile", "ListView_PhoneNumber_MobilePhone"},
            {"<main>", "ListView_PhoneNumber_MainPhone"},
            {"main", "ListView_PhoneNumber_MainPhone"},
            {"<homefax>", "ListView_PhoneNumber_HomeFax"},
            {"homefax", "ListView_PhoneNumber_HomeFax"},
            {"home fax", "ListView_PhoneNumber_HomeFax"},
            {"<workfax>", "ListView_PhoneNumber_WorkFax"},
            {"workfax", "ListView_PhoneNumber_WorkFax"},
            {"work fax", "ListView_PhoneNumber_WorkFax"},
            {"<pager>", "ListView_PhoneNumber_PagerPhone"},
            {"pager", "ListView_PhoneNumber_PagerPhone"},
            {"<other>", "ListView_PhoneNumber_Other"},
            {"other", "ListView_PhoneNumber_Other"},
            {"default", "ListView_PhoneNumber_Other"},
        };

        private readonly Dictionary<string, string> _relateDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"<parent>", "ListView_Contactperson_Parent"},
            {"parent", "ListView_Contactperson_Parent"},
            {"<brother>", "ListView_Contactperson_Brother"},
            {"brother", "ListView_Contactperson_Brother"},
            {"<mother>", "ListView_Contactperson_Mother"},
            {"mother", "ListView_Contactperson_Mother"},
            {"<father>", "ListView_Contactperson_Father"},
            {"father", "ListView_Contactperson_Father"},
            {"<sister", "ListView_Contactperson_Sister"},
            {"sister", "ListView_Contactperson_Sister"},
            {"<elderbrother>", "ListView_Contactperson_ElderBrother"},
            {"elderbrother", "ListView_Contactperson_ElderBrother"},
            {"<eldersister>", "ListView_Contactperson_ElderSister"},
            {"eldersister", "ListView_Contactperson_ElderSister"},
            {"<youngerbrother>", "ListView_Contactperson_YoungerBrother"},
            {"youngerbrother", "ListView_Contactperson_YoungerBrother"},
            {"<youngersister>", "ListView_Contactperson_YoungerSister"},
            {"youngersister", "ListView_Contactperson_YoungerSister"},
            {"<husband>", "ListView_Contactperson_Husband"},
            {"husband", "ListView_Contactperson_Husband"},
            {"<wife>", "ListView_Contactperson_Wife"},
            {"wife", "ListView_Contactperson_Wife"},
            {"<colleague>", "ListView_Contactperson_Colleague"},
            {"colleague", "ListView_Contactperson_Colleague"},
            {"<son>", "ListView_Contactperson_Son"},
            {"son", "ListView_Contactperson_Son"},
            {"<daughter>", "ListView_Contactperson_Daughter"},
            {"daughter", "ListView_Contactperson_Daughter"},
            {"<child>", "ListView_Contactperson_Child"},
            {"child", "ListView_Contactperson_Child"},
            {"<friend>", "ListView_Contactperson_Friend"},
            {"friend", "ListView_Contactperson_Friend"},
            {"<spouse>", "ListView_Contactperson_Spouse"},
            {"spouse", "ListView_Contactperson_Spouse"},
            {"<partner>", "ListView_Contactperson_Partner"},
            {"partner", "ListView_Contactperson_Partner"},
            {"<assistant>", "ListView_Contactperson_Assistant"},
            {"assistant", "ListView_Contactperson_Assistant"},
            {"<manager>", "ListView_Contactperson_Manager"},
            {"manager", "ListView_Contactperson_Manager"},
            {"<other>", "ListView_Contactperson_Other"},
            {"other", "ListView_Contactperson_Other"},
            {"default", "ListView_Contactperson_Other"},
        };

        /// <summary>
        /// Because tag keys include the closing bracket, a label containing "&lt;homepage&gt;" does
        /// not match "&lt;home&gt;" in the tag search, so the two URL captions stay distinct.
        /// </summary>
        private readonly Dictionary<string, string> _urlDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"<homepage>", "ListView_URL_Homepage"},
            {"homepage", "ListView_URL_Homepage"},
            {"<home>", "ListView_URL_JIATING"},
            {"home", "ListView_URL_JIATING"},
            {"<school>", "ListView_URL_School"},
            {"school", "ListView_URL_School"},
            {"<work>", "ListView_URL_Work"},
            {"work", "ListView_URL_Work"},
            {"<other>", "ListView_URL_Other"},
            {"other", "ListView_URL_Other"},
            {"default", "ListView_URL_Other"},
        };
        private readonly Dictionary<string, string> _dateDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"<anniversary>", "ListView_Anniversary_Anniversary"},
            {"anniversary", "ListView_Anniversary_Anniversary"},
            {"<other>", "ListView_Anniversary_Other"},
            {"other", "ListView_Anniversary_Other"},
            {"default", "ListView_Anniversary_Other"},
        };

        /// <summary>
        /// IM and profile services have no bracketed forms, since Convert matches these keys as
        /// plain substrings of the label instead of going through GetDicString. The "facebookmsg"
        /// entry supplies the caption for Facebook profile labels.
        /// </summary>
        private readonly Dictionary<string, string> _imDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"skype", "ListView_InstantSocial_Skype"},
            {"msn", "ListView_InstantSocial_MSN"},
            {"googletalk", "ListView_InstantSocial_Google"},
            {"facebook", "ListView_PersonalSocial_Facebook"},
            {"facebookmsg", "ListView_InstantSocial_Facebook"},
            {"aim", "ListView_InstantSocial_AIM"},
            {"yahoo", "ListView_InstantSocial_Yahoo"},
            {"icq", "ListView_InstantSocial_ICQ"},
            {"jabber", "ListView_InstantSocial_Jabber"},
            {"qq", "ListView_InstantSocial_QQ"},
            {"gadugadu", "ListView_InstantSocial_GaduGadu"},
            {"twitter", "ListView_PersonalSocial_Twitter"},
            {"flickr", "ListView_PersonalSocial_Flicker"},
            {"linkedin", "ListView_PersonalSocial_LinkedIn"},
            {"myspace", "ListView_PersonalSocial_MySpace"},
            {"sinaweibo", "ListView_PersonalSocial_Weibo"},
            {"other", "ListView_PersonalSocial_Other"},
            {"default", "ListView_PersonalSocial_Other"},
        };

        private readonly Dictionary<string, string> _addressDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"<home>", "ListView_Address_Home"},
            {"home", "ListView_Address_Home"},
            {"<school>", "ListView_Address_School"},
            {"school", "ListView_Address_School"},
            {"<work>", "ListView_Address_Work"},
            {"work", "ListView_Address_Work"},
            {"<other>", "ListView_Address_Other"},
            {"other", "ListView_Address_Other"},
            {"default", "ListView_Address_Other"},
        };

        /// <summary>
        /// Expects exactly three bound values: values[1] must be the ContactTitleType and values[2]
        /// the raw label, turned into text with ToString. Anything else leaves the target unchanged
        /// via Binding.DoNothing.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                ContactTitleType type;
                if (values != null && values.Length == 3 && values[1] != null && values[1] is ContactTitleType)
                {
                    type = (ContactTitleType)values[1];
                }
                else
                {
                    return Binding.DoNothing;
                }

                var strType = values[2]?.ToString();
                Dictionary<string, string> dic = null;
                switch (type)
                {
                    case ContactTitleType.Relate:
                        dic = _relateDic;
                        break;
                    case ContactTitleType.Url:
                        dic = _urlDic;
                        break;
                    case ContactTitleType.IM:
                    case ContactTitleType.Profile:
                        dic = _imDic;
                        if (string.IsNullOrWhiteSpace(strType)) return AppService.Component.Components.LanSer.GetString(dic["other"]);
                        // Takes the first table key, in the dictionary's enumeration order, that
                        // appears anywhere in the label ignoring case; for example, "Skype
                        // Account" yields "skype". This includes "other" and "default", so a label
                        // containing either word can get the generic caption.
                        var key = dic.Keys.FirstOrDefault(p => strType.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0);
                        if (!string.IsNullOrEmpty(key))
                        {
                            // When the matched key is "facebook" and the type is Profile, the
                            // "facebookmsg" resource is returned instead, while IM labels keep the
                            // "facebook" resource.
                            if (key == "facebook" && type == ContactTitleType.Profile) return AppService.Component.Components.LanSer.GetString(dic["facebookmsg"]);
                            return AppService.Component.Components.LanSer.GetString(dic[key]);
                        }
                        return AppService.Component.Components.LanSer.GetString(dic["other"]);
                    case ContactTitleType.Phone:
                        dic = _phoneDic;
                        break;
                    case ContactTitleType.Email:
                        dic = _emailDic;
                        break;
                    case ContactTitleType.Date:
                        dic = _dateDic;
                        break;
                    case ContactTitleType.Address:
                        dic = _addressDic;
                        break;
                    // A ContactTitleType not listed here leaves dic null. The lookups below then
                    // throw, and the catch turns that into Binding.DoNothing.
                    default:
                        break;
                }

                // Blank labels use the "other" caption. Otherwise trailing ASCII colons,
                // full-width colons and spaces are trimmed from the result, whether it is a
                // localized string or raw text. For example, "Work: " matches no key, comes back
                // unchanged from GetDicString and is shown as "Work".
                if (string.IsNullOrWhiteSpace(strType))
                    return AppService.Component.Components.LanSer.GetString(dic["other"]);
                else
                    return GetDicString(dic, strType).TrimEnd('：', ':', ' ');

            }
            catch (Exception)
            {

            }
            return Binding.DoNothing;
        }


        /// <summary>
        /// Resolves a label against one table and stops at the first hit. It tries an exact key
        /// ignoring case, then a bracketed key appearing anywhere in the label, then the word
        /// "default" anywhere in the label. Failing those, it returns the raw text, reduced to the
        /// part between the first '&lt;' and the last '&gt;' when both are present.
        /// </summary>
        private static string GetDicString(Dictionary<string, string> dic, string strType)
        {
            if (dic.ContainsKey(strType))
            {
                return AppService.Component.Components.LanSer.GetString(dic[strType]);
            }
            // Only keys starting with '<' take part, so a plain word like "home" inside a longer
            // label does not match here. Against the email table, "Home<work>" finds "<work>".
            var tags = dic.Keys.FirstOrDefault(p => p.StartsWith("<") && strType.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0);
            if (!string.IsNullOrEmpty(tags))
            {
                return AppService.Component.Components.LanSer.GetString(dic[tags]);
            }
            var k = "default";
            // Reached only when no exact or tag match exists. For example, "Default Label" gives
            // the table's generic caption.
            if (dic.ContainsKey(k) && strType.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return AppService.Component.Components.LanSer.GetString(dic[k]);
            }

            // Unknown bracketed labels show just the bracketed text. For "ab<Custom>" the first
            // '<' is at 2 and the last '>' at 9, so Substring(3, 6) returns "Custom". If the last
            // '>' comes before the first '<', the negative length throws, and Convert's catch
            // returns Binding.DoNothing.
            if (strType.Contains("<") && strType.Contains(">"))
                return strType.Substring(strType.IndexOf("<") + 1, strType.LastIndexOf(">") - 1 - strType.IndexOf("<"));
            return strType;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Conversion is one-way: no source values are produced from a caption.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Reports whether a label is an exact key, ignoring case, in the table for the given type.
        /// Unlike Convert, it does no substring or tag matching, so for Phone "Work" gives true but
        /// "My work" gives false. A null label or a type without a table gives false.
        /// </summary>
        public bool IsExist(ContactTitleType type, string labelType)
        {
            Dictionary<string, string> dic = null;
            switch (type)
            {
                case ContactTitleType.Relate:
                    dic = _relateDic;
                    break;
                case ContactTitleType.Url:
                    dic = _urlDic;
                    break;
                case ContactTitleType.IM:
                case ContactTitleType.Profile:
                    dic = _imDic;
                    break;
                case ContactTitleType.Phone:
                    dic = _phoneDic;
                    break;
                case ContactTitleType.Email:
                    dic = _emailDic;
                    break;
                case ContactTitleType.Date:
                    dic = _dateDic;
                    break;
                case ContactTitleType.Address:
                    dic = _addressDic;
                    break;
            }
            return labelType != null && dic != null && dic.ContainsKey(labelType);
        }
    }
}
