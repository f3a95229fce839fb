/*
 * Plain record of one insurance entry: id, idx, name, the enabled and default flags, and the
 * registration time, all set through public properties.
 */
using System;

namespace IxroVio.Data
{
    public class InsuranceInfo
    {
        public int id { get; set; }
        public string idx { get; set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public bool is_default { get; set; }
        public DateTime registered { get; set; }

        public InsuranceInfo()
        {
        }
    }
}
