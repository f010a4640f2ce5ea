using System;
using System.Globalization;

namespace Dalrivex.DesignAtoms.Common
{
    /// <summary>
    /// Times as milliseconds since 1970-01-01 (the client's time stamps) and the JSON date
    /// strings the gallery dialog and the licence information show.
    /// </summary>
    public static class TimeUtils
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The server's offset from UTC now, in hours; subtracting it from a local time gives UTC.
        /// </summary>
        public static double GetServerTimeZoneUtcOffset()
        {
            return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
        }

        /// <summary>
        /// Milliseconds from 1970-01-01 to the time, whose clock reading is taken as UTC.
        /// </summary>
        public static double MilliTimeStampFromCompEra(DateTime time)
        {
            return (time.Ticks - Epoch.Ticks) / (double)TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// The UTC time of a millisecond time stamp as an ISO 8601 string, such as
        /// 2020-01-31T12:00:00.000Z.
        /// </summary>
        public static string JsonUtcDateString(double milliTimeStamp)
        {
            return JsonUtcDateString(Epoch.AddMilliseconds(milliTimeStamp));
        }

        /// <summary>
        /// As the time stamp overload; a local time is turned into UTC first.
        /// </summary>
        public static string JsonUtcDateString(DateTime time)
        {
            var utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }
    }
}
