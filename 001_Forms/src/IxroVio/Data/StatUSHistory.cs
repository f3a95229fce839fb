/*
 * Records one status event for an envelope: the status with its from and to values, the user,
 * start time, a comment, type and pid codes, and extra data text. Besides the parameterless form
 * there is a constructor for entries without status values and one that sets every field but data,
 * and Clone copies all fields into a new instance.
 */
using System;

namespace IxroVio.Data
{
    public class StatUSHistory
    {

        public int status_id { get; set; }

        public long envelope_id { get; set; }

        public DateTime start_datetime { get; set; }

        public int user_id { get; set; }

        public int from_status_id { get; set; }

        public int to_status_id { get; set; }

        public string comment { get; set; }

        public string data { get; set; } = "";

        public int type { get; set; }

        public int pid { get; set; }

        public StatUSHistory() { }
        /// <summary>
        /// Stamps the entry with the local current time and zeros all three status ids; data keeps
        /// its empty-string default.
        /// </summary>
        public StatUSHistory(long envelope_id, int user_id, string comment, int type, int pid)
        {
            this.envelope_id = envelope_id;
            this.user_id = user_id;
            this.comment = comment;
            this.type = type;
            this.pid = pid;
            this.status_id = 0;
            this.start_datetime = DateTime.Now;
            this.from_status_id = 0;
            this.to_status_id = 0;
        }
        /// <summary>
        /// Sets every field except data, which stays empty.
        /// </summary>
        public StatUSHistory(int status_id, long envelope_id, DateTime start_datetime, int user_id, int from_status_id, int to_status_id, string comment, int type, int pid)
        {
            this.status_id = status_id;
            this.envelope_id = envelope_id;
            this.start_datetime = start_datetime;
            this.user_id = user_id;
            this.from_status_id = from_status_id;
            this.to_status_id = to_status_id;
            this.comment = comment;
            this.type = type;
            this.pid = pid;
        }

        /// <summary>
        /// Copies every property, data included, into a new instance; being internal, it is
        /// callable only within this assembly.
        /// </summary>
        internal StatUSHistory Clone()
        {
            return new StatUSHistory()
            {
                comment = comment,
                envelope_id = envelope_id,
                from_status_id = from_status_id,
                pid = pid,
                start_datetime = start_datetime,
                status_id = status_id,
                to_status_id = to_status_id,
                type = type,
                user_id = user_id,
                data = data,
            };
        }
    }
}
