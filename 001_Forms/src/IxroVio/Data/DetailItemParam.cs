/*
 * Defines three parameter records: a named value for one detail line, a named value for a whole
 * envelope, and a field-based variant with its own id. Only DetailItemParam parses its text,
 * through GetDouble.
 */
using Newtonsoft.Json.Linq;
using System;

namespace IxroVio.Data
{
    public class DetailItemParam
    {
        public long envelope_id { get; set; }
        public int db_reference { get; set; }
        public string param { get; set; }

        public string value { get; set; }

        /// <summary>
        /// Tries the current culture first, then retries with dots turned into commas; only a
        /// positive result is returned, so "-3", "0" and unparseable text all give 0.
        /// </summary>
        public double GetDouble()
        {
            double outVal;
            if (double.TryParse(this.value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out outVal))
            {
                if (outVal > 0)
                {
                    return outVal;
                }
            }

            if (double.TryParse(this.value.Replace(".", ","), out outVal))
            {
                if (outVal > 0)
                {
                    return outVal;
                }
            }

            return 0;
        }

    }

    public class WFItemParam
    {
        public long envelope_id { get; set; }
        public string param { get; set; }
        public string value { get; set; }
    }

    public class FullDetParamItem
    {
        /// <summary>
        /// Public fields rather than properties; the constructor sets all five.
        /// </summary>
        public long id, envelope_id, db_reference;
        public string param, value;

        public FullDetParamItem(long id, long envelope_id, long db_reference, string param, string value)
        {
            this.id = id;
            this.envelope_id = envelope_id;
            this.param = param;
            this.db_reference = db_reference;
            this.value = value;
        }
    }

}
