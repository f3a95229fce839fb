using IxroVio.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Helpers
{
    public static partial class HistoryHelper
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
            /// <summary>
        /// A duration for the case's status stamps: "3d 4h 12m", "4h 12m", "12m"
        /// </summary>
        public static string DurationTxt(long seconds)
        {
            var t = TimeSpan.FromSeconds(Math.Max(0, seconds));
            string res = t.Hours + "h " + t.Minutes + "m";
            if (t.TotalDays >= 1) return (int)t.TotalDays + "d " + res;
            return t.TotalHours >= 1 ? res : t.Minutes + "m";
        }

        /// <summary>
        /// The moves of a case's history into the given status (status 0: the case's creation), in time order
        /// </summary>
        private static List<DateTime> GetArrivals(BucketsReportItem item, int status, DateTime create_date)
        {
            if (status == 0) return new List<DateTime> { create_date };
            return item.List.Where(i => i.to_status_id == status).Select(i => i.start_datetime).OrderBy(i => i).ToList();
        }

        /// <summary>
        /// Days from the case's first move into status `from` to its first move into status `to` after it;
        /// 0 when the case has not made both moves
        /// </summary>
        public static double GetdurationDay(BucketsReportItem item, int from, int to, DateTime create_date)
        {
            var start = GetArrivals(item, from, create_date);
            if (start.Count == 0) return 0;
            var end = GetArrivals(item, to, create_date).Where(i => i > start[0]).ToList();
            if (end.Count == 0) return 0;
            return (end[0] - start[0]).TotalDays;
        }

        /// <summary>
        /// Days of the case's whole cycle: from its first move into status `from` to its last move into status `to`
        /// (a case sent back through the cycle counts until it last reached `to`); 0 when it has not made both moves
        /// </summary>
        public static double GetdurationCycleDay(BucketsReportItem item, int from, int to, DateTime create_date)
        {
            var start = GetArrivals(item, from, create_date);
            if (start.Count == 0) return 0;
            var end = GetArrivals(item, to, create_date).Where(i => i > start[0]).ToList();
            if (end.Count == 0) return 0;
            return (end[end.Count - 1] - start[0]).TotalDays;
        }

        /// <summary>
        /// Seconds all the cases of the history spent in each status: each move into a status lasts until
        /// the case's next move, the last one until now
        /// </summary>
        public static Dictionary<int, long> GetStatAllList(List<StatUSHistory> history)
        {
            var res = new Dictionary<int, long>();
            foreach (var env in history.GroupBy(i => i.envelope_id))
            {
                var moves = env.OrderBy(i => i.start_datetime).ToList();
                for (int i = 0; i < moves.Count; i++)
                {
                    DateTime end = i + 1 < moves.Count ? moves[i + 1].start_datetime : DateTime.Now;
                    long dur = (long)Math.Max(0, (end - moves[i].start_datetime).TotalSeconds);
                    res.TryGetValue(moves[i].to_status_id, out long sum);
                    res[moves[i].to_status_id] = sum + dur;
                }
            }
            return res;
        }

        /// <summary>
        /// The longest of the durations (0 for none)
        /// </summary>
        public static long GetMaxDur(Dictionary<int, long> durations)
        {
            return durations.Count == 0 ? 0 : durations.Values.Max();
        }
}
}
