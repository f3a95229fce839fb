using System;

namespace IxroVio.Helpers
{
    public static class DateHelper
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC, as the server takes dates
        /// </summary>
        public static long GetUnixTime(this DateTime date)
        {
            if (date == DateTime.MinValue) return 0;
            return new DateTimeOffset(date).ToUnixTimeSeconds();
        }

        /// <summary>
        /// The local time of a date the server keeps as seconds since 1970-01-01 UTC (given as text)
        /// </summary>
        public static DateTime DateTimeGEtDateFromUnix(string unix)
        {
            long.TryParse(unix, out long sec);
            return DateTimeOffset.FromUnixTimeSeconds(sec).LocalDateTime;
        }

        /// <summary>
        /// The last day of the month of a date
        /// </summary>
        public static DateTime GetEndOfMunth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }
    }
}
