/*
 * Plain data record for one additional-info entry tied to an envelope, carrying a note, a file
 * name, type and reference codes, a prec id, an audio flag and an update time.
 */
using System;

namespace IxroVio.Data
{
    public class AddInfoItem
    {
        public int user_id { get; set; }
        public string note { get; set; } = "";
        public int id { get; set; }

        public string file { get; set; }
        public int type { get; set; }
        public int reference { get; set; }
        public int prec_id { get; set; }
        public long env_id { get; set; }
        public bool have_audio { get; set; }
        public DateTime updated { get; set; }
    }
}
