/*
 * Tests one row value, read as a date, against a fixed date under a GridFilterType, and gives a
 * display label through GetName; the item filters find its value by its field key.
 */
using System;
using System.Windows;

namespace IxroVio.Data
{
    public class DateFilter : IGVFilter
    {
        public DateTime date;
        public string field = "";
        public GridFilterType type;
        public double x;

        /// <summary>
        /// x is the day count for MORE_THEN and LESS_THAN; it is set only when val parses as a
        /// number, otherwise it stays 0.
        /// </summary>
        public DateFilter(string field, DateTime date, GridFilterType type, object val = null)
        {
            this.field = field;
            this.date = date;
            this.type = type;
            if (val != null && double.TryParse(val.ToString(), out double dd))
                x = dd;
        }

        public bool CheckFilter(object data)
        {
            var res = false;
            // A value that doesn't parse as a date fails every type; types with no case below also
            // give false.
            if (!DateTime.TryParse(data.ToString(), out DateTime d))
                return res;
            switch (type)
            {
                // Compares the calendar day only, so the times of day are ignored.
                case GridFilterType.EQUALLY:
                    if (date.Year == d.Year && date.Month == d.Month && date.Day == d.Day) res = true;
                    break;

                case GridFilterType.MORE:
                    if (date < d) res = true;
                    break;

                // Passes when data is at least x days after date, e.g. with x = 3 a value 3 days
                // later passes and one 2 days later fails.
                case GridFilterType.MORE_THEN:
                    if ((d - date).TotalDays >= x) res = true;
                    break;

                case GridFilterType.LESS:
                    if (date > d) res = true;
                    break;

                // Passes when data is at most x days before date; any data after date also passes,
                // since the difference is then negative.
                case GridFilterType.LESS_THAN:
                    if ((date - d).TotalDays <= x) res = true;
                    break;
            }
            return res;
        }

        public string GetFieldKey()
        {
            return field;
        }

        public string GetName()
        {
            var s = "";
            try
            {
                s = $@"{field} {type.ToString()} : {date.ToString("MM/dd/yyyy")}";
            }
            catch { }

            return s;
        }
    }
}
