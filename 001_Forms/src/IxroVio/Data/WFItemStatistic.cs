/*
 * Per-status entry with its id, name, a duration and the time it was last set.
 */
using System;

namespace IxroVio.Data
{
    public class WFItemStat
    {
        public int status_id { get; set; }
        public string status_name { get; set; }
        public long duration { get; set; }
        public DateTime last_set { get; set; }
            
        public WFItemStat()
        {
        }
    }
}
