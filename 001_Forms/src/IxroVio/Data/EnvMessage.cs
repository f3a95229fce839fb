using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace IxroVio.Data
{
    /// <summary>
    /// Only to_num and last_error start empty; the other strings start null.
    /// </summary>
    public class DMessage
    {
        /// <summary>
        /// user id 
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// message id
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// envelope id
        /// </summary>
        public long envelope_id { get; set; }
        /// <summary>
        /// message date
        /// </summary>
        public DateTime date { get; set; }
        /// <summary>
        /// message text
        /// </summary>
        public string text { get; set; }
        /// <summary>
        /// from
        /// </summary>
        public string from { get; set; }

        public string to_num { get; set; } = "";
        /// <summary>
        /// inboud or outbound
        /// </summary>
        public bool InBound { get; set; }

        public string last_error { get; set; } = "";

        public int not_sended { get; set; }
    }
}
