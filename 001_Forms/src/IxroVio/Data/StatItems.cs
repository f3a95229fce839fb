/*
 * Report rows per envelope with durations, hour and total figures, and a status history list.
 * EstReportItem adds a DetailItem list to the same data.
 */
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class BucketsReportItem
    {
        public long envelope_id { get; set; }
        public WFItem env { get; set; }
        public int ins_id { get; set; }
        public double duration { get; set; }
        public double hrs { get; set; }
        public double mod_hrs { get; set; }
        public double total { get; set; }
        public int status { get; set; }

        public List<StatUSHistory> List = new List<StatUSHistory>();
    }
    public class EstReportItem: BucketsReportItem
    {
        public List<DetailItem> DetailList = new List<DetailItem>();
    }
}
