/*
 * Tests one row value, read as text, against a fixed string under a GridFilterType, by exact,
 * case-insensitive or substring match.
 */
using System;

namespace IxroVio.Data
{
    public class StrFIlter : IGVFilter
    {
        public string field = "";
        public string str;
        public GridFilterType type;
        public double x;

        public StrFIlter(string field, string _str, GridFilterType type, object val = null)
        {
            this.field = field;
            str = _str;
            this.type = type;
            if (val != null)
                double.TryParse(val.ToString(), out x);
        }

        public bool CheckFilter(object data)
        {
            var res = false;
            var d = data.ToString();
            // An empty value fails every type, even NOT_CONTAIN.
            if (string.IsNullOrEmpty(d))
                return res;
            switch (type)
            {
                // Exact ordinal match, in which case and spaces count.
                case GridFilterType.EQUALLY:
                    if (str == d) res = true;
                    break;

                // Ignores case and spaces at the ends, so " abc" equals "ABC ".
                case GridFilterType.EQUALLY_WREGISTER:
                    if (str.ToUpper().Trim() == d.ToUpper().Trim()) res = true;
                    break;

                // Same normalising, then a substring test: str "ab" is found in "xABy".
                case GridFilterType.CONTAIN:
                    if (d.ToUpper().Trim().Contains(str.ToUpper().Trim())) res = true;
                    break;

                case GridFilterType.NOT_CONTAIN:
                    if (!d.ToUpper().Trim().Contains(str.ToUpper().Trim())) res = true;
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
                // The label ends with a space after str.
                s = $@"{field} {type.ToString()} : {str} ";
            }
            catch { }

            return s;
        }
    }
}
