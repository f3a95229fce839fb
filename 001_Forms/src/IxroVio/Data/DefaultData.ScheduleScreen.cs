using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
    public partial class DefaultData
    {
        /// <summary>
        /// The in-shop appointments of the loaded cases whose date is in [from, to), by date: each case's drop-off
        /// (type 0) and pick-up (type 1) as its schedule params hold them (SetScheduleDate), with its duration
        /// </summary>
        public List<ScheduleItem> GetInShopSchedule(DateTime from, DateTime to)
        {
            List<ScheduleItem> list = new List<ScheduleItem>();
            foreach (WFItem env in items)
            {
                for (int type = 0; type < 2; type++)
                {
                    if (!GetCaseParam(env.Envelope_id, ScheduleParam(type), out string v) || !DateTime.TryParse(v, out DateTime d) || d < from || d >= to)
                        continue;
                    GetIntParam(env.Envelope_id, "sc_duration", out int duration);
                    GetIntParam(env.Envelope_id, "repair_mark", out int mark);
                    list.Add(new ScheduleItem()
                    {
                        envelope_id = env.Envelope_id,
                        date = d,
                        duration = duration,
                        type = type,
                        sc_type = 0,
                        ins_id = env.insurance_id,
                        vehicle = env.GetYMMShort(),
                        env_no = env.env_no,
                        repair_mark = mark,
                        labor_hours = (double)env.mod_lb_hours,
                        bucket = env.Status
                    });
                }
            }
            return list.OrderBy(i => i.date).ToList();
        }
    }
}
