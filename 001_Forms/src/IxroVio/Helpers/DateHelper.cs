using System;

namespace IxroVio.Helpers
{
    public static partial class DateHelper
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
        /// The DFR week that today falls in: from its day `startDay` to its day `endDay` (days of the week,
        /// 0 Sunday .. 6 Saturday; a day before startDay belongs to the week before), and how many days it has
        /// </summary>
        public static void GetDFRCycleDates(int startDay, int endDay, out DateTime start, out DateTime end, out int days)
        {
            int back = ((int)DateTime.Today.DayOfWeek - startDay + 7) % 7;
            start = DateTime.Today.AddDays(-back);
            days = (endDay - startDay + 7) % 7 + 1;
            end = start.AddDays(days).AddSeconds(-1);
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
