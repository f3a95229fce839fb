using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// A payroll of a case: its payroll lines
    /// </summary>
    public class PayRoll
    {
        public int roll_id { get; set; }
        public long envelope_id { get; set; }
        public string ro_num { get; set; } = "";
        public DateTime date_create { get; set; } = DateTime.Now;
        public int status { get; set; }
        public string comment { get; set; } = "";
        public DateTime date_update { get; set; } = DateTime.Now;
        public List<PayRollItem> List = new List<PayRollItem>();

        public double GetHours()
        {
            return List.Sum(i => i.hours);
        }

        public double GetAmnt()
        {
            return List.Sum(i => i.amnt);
        }
    }
}
