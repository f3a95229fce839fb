/*
 * Plain row of a messages report for one case envelope. It holds identifying text fields, counts
 * of automatic, customer and sent messages and of customer files, and a date that defaults to
 * DateTime.MinValue.
 */
using System;

namespace IxroVio.Data.Reports
{
    public class DMessagesReportItem
    {
        public long env_id { get; set; }
        public string ro { get; set; } = "";
        public string vehicle { get; set; } = "";
        public string customer { get; set; } = "";
        public string phone { get; set; } = "";
        public int auto_messages { get; set; }
        public int customer_messages { get; set; }
        public int sent_messages { get; set; }
        public int customer_files { get; set; }
        public DateTime date { get; set; } = DateTime.MinValue;

        public DMessagesReportItem()
        {

        }
    }
}
