using IxroVio.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Helpers
{
    public static class HistoryHelper
    {
        /// <summary>
        /// Seconds the case has been in its current status, from the last move into it in the status history
        /// </summary>
        public static long GetCurrentDuration(WFItem env, List<StatUSHistory> history)
        {
            if (env == null || history == null) return 0;
            var last = history.Where(i => i.envelope_id == env.Envelope_id && i.to_status_id == env.Status)
                .OrderByDescending(i => i.start_datetime).FirstOrDefault();
            if (last == null) return 0;
            return (long)Math.Max(0, (DateTime.Now - last.start_datetime).TotalSeconds);
        }

        /// <summary>
        /// A duration for a label: "2d 5h", "5h 20m", "20m"
        /// </summary>
        public static string DurationShortTxt(double seconds)
        {
            var t = TimeSpan.FromSeconds(Math.Max(0, seconds));
            if (t.TotalDays >= 1) return (int)t.TotalDays + "d " + t.Hours + "h";
            if (t.TotalHours >= 1) return t.Hours + "h " + t.Minutes + "m";
            return t.Minutes + "m";
        }
    }
}
