
/*
 * Tests one row value, read as a number, against a fixed number under a GridFilterType; values
 * that don't parse, and types with no case, fail.
 */
namespace IxroVio.Data
{
    public class NumFIlter : IGVFilter
    {
        public string field = "";
        public double num;
        public GridFilterType type;
        public double x;

        /// <summary>
        /// TryParse sets x to 0 when val doesn't parse, so a bad val acts like a zero margin.
        /// </summary>
        public NumFIlter(string field, double num, GridFilterType type, object val = null)
        {
            this.field = field;
            this.num = num;
            this.type = type;
            if (val != null)
                double.TryParse(val.ToString(), out x);
        }

        public bool CheckFilter(object data)
        {
            var res = false;
            if (!double.TryParse(data.ToString(), out double d))
                return res;
            switch (type)
            {
                case GridFilterType.EQUALLY:
                    if (num == d) res = true;
                    break;

                case GridFilterType.NOT_EQUALLY:
                    if (num != d) res = true;
                    break;

                case GridFilterType.MORE:
                    if (num < d) res = true;
                    break;

                // Needs d above num by more than x: with num = 10 and x = 5, 16 passes (16 - 10 =
                // 6 > 5) but 15 doesn't.
                case GridFilterType.MORE_THEN:
                    if (d - num > x) res = true;
                    break;

                case GridFilterType.LESS:
                    if (num > d) res = true;
                    break;

                // Passes when d is less than x below num: with num = 10 and x = 5, 6 passes (4 <
                // 5); any d above num passes too.
                case GridFilterType.LESS_THAN:
                    if (num - d < x) res = true;
                    break;

                default:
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
                // The label is field, type name and num, e.g. "db_hours MORE : 12".
                s = $@"{field} {type.ToString()} : {num.ToString()}";
            }
            catch { }

            return s;
        }
    }
}
