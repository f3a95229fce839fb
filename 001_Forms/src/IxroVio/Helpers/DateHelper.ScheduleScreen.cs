using System;

namespace IxroVio.Helpers
{
    public static partial class DateHelper
    {
        /// <summary>
        /// Whether the date falls on today (the schedule's grid marks today's column)
        /// </summary>
        public static bool IsToDay(DateTime date)
        {
            return date.Date == DateTime.Today;
        }
    }
}
