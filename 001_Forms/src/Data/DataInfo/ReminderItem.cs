/*
 * Describes a reminder due at a time of day, given as hours and minute past midnight, with a type,
 * any payload object and an executed flag. Compare checks a moment against today's due time and
 * clears the flag again once that moment is well past it.
 */
using System;

namespace IxroVio.Data.DataInfo
{
    public class ReminderItem
    {
        public double hours { get;set;}
        public double minute { get; set; }
        public ReminderType Type { get; set; }
        public bool Excecuted { get; set; }
        public object Data { get; set; }

        public ReminderItem() {
            Excecuted = false;
            hours = 0;
            minute = 0;
        }

        public ReminderItem(object data) {
            hours = 0;
            minute = 0;
            Excecuted = false;
            this.Data = data;
        }

        /// <summary>
        /// Returns true only when date is less than 3 minutes after the due time; hours 9, minute
        /// 30 and date 09:31:30 give -1.5, so true. At 09:36 (-6) it clears Excecuted. Between 3
        /// and 5 minutes late, or at or before the due time, it returns false and changes nothing.
        /// </summary>
        public bool Compare(DateTime date)
        {
            DateTime d = DateTime.Today;
            d = d.AddHours(hours);
            double date_diff = (d.AddMinutes(minute) - date).TotalMinutes;
            if (date_diff < 0 && Math.Abs(date_diff) < 3)
            {
                return true;
            }
            else
            {
                if(date_diff < 0 && Math.Abs(date_diff) > 5) {
                    Excecuted = false;
                }
            }
            return false;
        }
    }
}
