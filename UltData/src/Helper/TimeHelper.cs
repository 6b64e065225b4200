using System;

namespace UltData.Helper
{
    public static class TimeHelper
    {
        /// <summary>
        /// Formats a time; without a format it gives "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public static string ToStr(this DateTime time, string format = null)
        {
            return time.ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd HH:mm:ss" : format);
        }

        /// <summary>
        /// Seconds as a duration, e.g. 75 gives "00:01:15".
        /// </summary>
        public static string NumberToDuration(int seconds)
        {
            var span = TimeSpan.FromSeconds(Math.Max(0, seconds));
            return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }

        /// <summary>
        /// Seconds given as text; text that is no whole number counts as 0.
        /// </summary>
        public static string NumberToDuration(string seconds)
        {
            return NumberToDuration(int.TryParse(seconds, out int value) ? value : 0);
        }

        /// <summary>
        /// Whether a stored message time, parsed with the invariant culture and formatted by ToStr,
        /// contains the search text; a time that does not parse does not match.
        /// </summary>
        public static bool FormattedTimeContains(string dataTime, string searchKey)
        {
            DateTime time;
            if (!DateTime.TryParse(dataTime, System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None, out time))
                return false;
            return time.ToStr().Contains(searchKey);
        }

        /// <summary>
        /// A Unix time in seconds, as text, to local time in "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public static string TimeStampToDatetimeStr(string timestamp)
        {
            long seconds = (long)double.Parse(timestamp, System.Globalization.CultureInfo.InvariantCulture);
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime.ToStr();
        }
    }
}
