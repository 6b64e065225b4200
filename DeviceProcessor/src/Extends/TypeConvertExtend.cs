using System;
using DeviceProcessor.Enums.Interlayers;

namespace DeviceProcessor.Extends
{
    /// <summary>
    /// Conversions of the raw values the analyses read: timestamps, numbers in text, enum names.
    /// </summary>
    public static class TypeConvertExtend
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>The moment as a count from 1970-01-01 UTC, in milliseconds for Millsecond and in seconds otherwise.</summary>
        public static long ToTimestamp(this DateTime time, TimestampEnum unit = TimestampEnum.Second)
        {
            TimeSpan span = time.ToUniversalTime() - UnixEpoch;
            return unit == TimestampEnum.Millsecond ? (long)span.TotalMilliseconds : (long)span.TotalSeconds;
        }

        /// <summary>
        /// The local time of a count from 1970-01-01 UTC, in milliseconds for Millsecond and in
        /// seconds otherwise. Apple's times count from 2001, so callers add the 31 years.
        /// </summary>
        public static DateTime ToDateTime(this long timestamp, TimestampEnum unit)
        {
            DateTime utc = unit == TimestampEnum.Millsecond ? UnixEpoch.AddMilliseconds(timestamp) : UnixEpoch.AddSeconds(timestamp);
            return utc.ToLocalTime();
        }

        /// <summary>The member of <typeparamref name="T"/> whose name (any case) is the value's text.</summary>
        public static T ToEnum<T>(this object value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value.ToString(), true);
        }

        /// <summary>The whole number in <paramref name="text"/>; 0 when it holds none.</summary>
        public static long TryLong(this string text)
        {
            return long.TryParse(text, out long number) ? number : 0;
        }

        /// <summary>The chat content kind a stored content type names, by number or by name; None when it names none.</summary>
        public static ChatContentType ToChatContentType(this string contentType)
        {
            if (int.TryParse(contentType, out int number))
            {
                return Enum.IsDefined(typeof(ChatContentType), number) ? (ChatContentType)number : ChatContentType.None;
            }
            return Enum.TryParse(contentType, true, out ChatContentType type) ? type : ChatContentType.None;
        }
    }
}
