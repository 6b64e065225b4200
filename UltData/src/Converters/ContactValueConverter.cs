/*
 * Turns a contact's IM list or street-address list into display text for a WPF binding. The
 * ContactTitleType passed as the converter parameter decides which list type the bound value is
 * read as. Only the first entry of the list is formatted, and ConvertBack never writes back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Data;
using UltData.Model.iCloud;

namespace UltData.Converters
{
    public class ContactValueConverter : IValueConverter
    {
        /// <summary>
        /// The converter parameter must be a ContactTitleType. Only IM and Address produce text;
        /// other types give an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value, or a parameter of another type, returns Binding.DoNothing, so the
                // target keeps its current value instead of being cleared.
                if (value == null || !(parameter is ContactTitleType)) return Binding.DoNothing;
                var type = (ContactTitleType)parameter;
                switch (type)
                {
                    case ContactTitleType.IM:
                        var ims = value as List<IMItem>;
                        // A value that is not a List<IMItem> makes the cast yield null; that case
                        // and an empty list fall through to the empty string.
                        if (ims != null && ims.Count > 0)
                        {
                            // Only the first IM entry is shown.
                            return ims[0].UserName;
                        }
                        break;
                    case ContactTitleType.Address:
                        var streetItems = value as List<StreetItem>;
                        if (streetItems != null && streetItems.Count > 0)
                        {
                            // Only the first address is shown. Each part present goes on its own
                            // line, and blank parts are skipped.
                            var strBuilder = new StringBuilder();
                            // Parts run from country down to street. For example, Country
                            // "France", a blank State and City "Paris" give "France", then a
                            // newline, then "Paris", then a newline.
                            var item = streetItems[0];
                            if (!string.IsNullOrWhiteSpace(item.Country))
                                strBuilder.AppendLine(item.Country);
                            if (!string.IsNullOrWhiteSpace(item.State))
                                strBuilder.AppendLine(item.State);
                            if (!string.IsNullOrWhiteSpace(item.City))
                                strBuilder.AppendLine(item.City);
                            if (!string.IsNullOrWhiteSpace(item.SubLocality))
                                strBuilder.AppendLine(item.SubLocality);
                            if (!string.IsNullOrWhiteSpace(item.PostalCode))
                                strBuilder.AppendLine(item.PostalCode);
                            if (!string.IsNullOrWhiteSpace(item.Street))
                                strBuilder.AppendLine(item.Street);
                            // AppendLine leaves a trailing newline after the last part.
                            return strBuilder.ToString();
                        }
                        break;
                    default:
                        break;
                }
                // Reached when the list is empty or of the wrong type, or when the type is neither
                // IM nor Address.
                return string.Empty;
            }
            catch (Exception)
            {

            }
            // Any exception during conversion is swallowed and ends here, leaving the target
            // unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Edits made in the target are never pushed back to the source.
            return Binding.DoNothing;
        }
    }
}
