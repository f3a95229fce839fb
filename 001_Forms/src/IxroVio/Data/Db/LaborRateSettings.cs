/*
 * Holds labor rates by labor type for one ins_id, looked up by exact type name.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
    public class LaborRateSettingItem
    {
        public int ins_id { get; set; }

        /// <summary>
        /// Takes the first exact match, or 0 when none is found.
        /// </summary>
        public double GetRate(string lab)
        {
            var item = List.FirstOrDefault(i => i.LaborType == lab);
            if (item != null)
            {
                return item.LaborRate;
            }
            return 0;
        }

        /// <summary>
        /// Converts through the double's text, e.g. 45.5 to "45.5" to 45.5m; a failed parse gives
        /// 0.
        /// </summary>
        public decimal GetRateDecimal(string labor_type)
        {
            var val = GetRate(labor_type);
            decimal.TryParse(val.ToString(), out decimal res);
            return res;
        }

        public List<LaborRateSettingItemRate> List = new List<LaborRateSettingItemRate>();
    }

    public class LaborRateSettingItemRate
    {
        public double LaborRate { get; set; }
        public string LaborType { get; set; } = "";
    }
}
