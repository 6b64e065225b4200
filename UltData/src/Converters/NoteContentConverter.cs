/*
 * Turns an iCloud note item into its list of NoteLabelField entries for display by deserializing
 * JSON stored in the item's Key. Values that are not DiskFile note-scan items, blank keys and
 * deserialization exceptions give a new empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using UltData.Helper;
using UltData.Model.iCloud;

namespace UltData.Converters
{
    public class NoteContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var item = value as DiskFile;
                // The null-conditional check also covers a null or non-DiskFile value: item is
                // then null, its ScanType reads as null, and the comparison sends it to the empty
                // list.
                if (item?.ScanType != FileScanType.ICLOUD_NOTE_SCAN || string.IsNullOrWhiteSpace(item.Key))
                {
                    return new List<NoteLabelField>();
                }

                var decode = SerializableHelper.JsonDerialize<List<NoteLabelField>>(item.Key);
                return decode;
            }
            catch (Exception)
            {
                return new List<NoteLabelField>();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
