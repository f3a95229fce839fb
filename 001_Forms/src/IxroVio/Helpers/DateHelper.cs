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
    }
}
