/*
 * NameValueCollection lookups that return a default value instead of null.
 */
using System;
using System.Collections.Specialized;

namespace UltData.Helper
{
    public static class Extensions
    {
        public static string GetValue(this NameValueCollection collection, string key)
        {
            return collection.GetValue(key, string.Empty);
        }

        public static string GetValue(this NameValueCollection collection, string key, string defaultValue)
        {
            // A null or empty key throws; a null collection or a missing key gives defaultValue,
            // which the one-argument overload sets to an empty string.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof (key));
            if (collection == null)
                return defaultValue;
            string a;
            if ((a = collection[key]) == null)
                return defaultValue;
            return a;
        }
    }
}
