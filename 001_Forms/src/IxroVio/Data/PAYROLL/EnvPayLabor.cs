using System.Collections.Generic;

namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// The hours and amount of one labor type on a case (for one user), with the lines it comes from
    /// </summary>
    public class EnvPayLabor
    {
        public int uid { get; set; }
        public int db_ref { get; set; }
        public string labor_type { get; set; } = "";
        public double rate { get; set; }
        public double hours { get; set; }
        public double amnt { get; set; }
        public List<PayRollDetail> det_list = new List<PayRollDetail>();
    }
}
