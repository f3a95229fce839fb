/*
 * Provides a lenient decimal parser and a short work-item record filled from a JSON token. Every
 * field read by the constructor falls back to a default instead of failing when a value does not
 * parse: 0 for numbers, DateTime.MinValue for dates and an empty string for text. The record also
 * builds year, make and model captions.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;

namespace IxroVio.Data
{
    public class WFData
    {

        /// <summary>
        /// Parses first with the current culture and thousands separators disallowed, then retries
        /// with "." changed to ","; if both fail it returns 0. In a culture that uses "," as its
        /// decimal separator, "1.5" fails the first try and parses as 1.5 on the second.
        /// </summary>
        public static decimal TryDecimal(object val)
        {
            decimal r = 0; // our default value
            decimal data;
            if (decimal.TryParse(val.ToString(), NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out data))
            {
                r = data;
            }
            else if (decimal.TryParse(val.ToString().Replace(".", ","), out data))
            {
                r = data; 
            }
            return r;
        }


    }
    public class WFShortItem
    {
        public long envelope_id { get; set; }
        public string claim_number { get; set; }
        public string vehicle_make_desc { get; set; }
        public string vehicle_model { get; set; }
        public string vehicle_vin { get; set; }
        public string image { get; set; }
        public int vehicle_production_year { get; set; }
        public int ins_grp_id { get; set; }
        public int wf_status { get; set; }
        public DateTime transmit_date { get; set; }

        public DateTime create_date { get; set; }
        public string OwnerName { get; set; }

        public WFShortItem() { }

        /// <summary>
        /// Numeric and date fields call ToString on the token, so each of those keys must be
        /// present; text fields go through GetString and tolerate missing keys.
        /// </summary>
        public WFShortItem(JToken json)
        {
            OwnerName = "";
            envelope_id = long.TryParse(json["envelope_id"].ToString(), out long envelope_id_tmp)
                ? envelope_id_tmp
                : 0;
            claim_number = GetString(json["claim_number"]);
            vehicle_make_desc = GetString(json["vehicle_make_desc"]);
            vehicle_model = GetString(json["vehicle_model"]);
            vehicle_vin = GetString(json["vehicle_vin"]);
            image = GetString(json["image"]);
            vehicle_production_year = int.TryParse(json["vehicle_production_year"].ToString(), out int vehicle_production_year_tmp2)
                ? vehicle_production_year_tmp2
                : 0;
            ins_grp_id = int.TryParse(json["ins_grp_id"].ToString(), out int ins_grp_id_tmp)
                ? ins_grp_id_tmp
                : 0;
            wf_status = int.TryParse(json["wf_status"].ToString(), out int wf_status_tmp)
                ? wf_status_tmp
                : 0;
            create_date = DateTime.TryParse(json["create_date"].ToString(), out DateTime create_date_tmp)
                ? create_date_tmp
                : DateTime.MinValue;
            transmit_date = DateTime.TryParse(json["transmit_date"].ToString(), out DateTime transmit_date_tmp)
                ? transmit_date_tmp
                : DateTime.MinValue;
            // OwnerName is taken only from the first contact, and only when contacts is a
            // non-empty array whose first item has a name.
            if (json["contacts"] is JArray && json["contacts"].HasValues && json["contacts"][0]["name"] != null)
            {
                OwnerName = GetString(json["contacts"][0]["name"]);
            }
        }

        public string GetYMM()
        {
            return vehicle_production_year.ToString() + " " + vehicle_make_desc + " " + vehicle_model;
        }
        public string GetYMMLong()
        {
            return vehicle_production_year.ToString() + " " + vehicle_make_desc + " " + vehicle_model + " " + vehicle_vin;
        }

        /// <summary>
        /// Captions longer than 27 characters are cut to 26 plus "..", e.g. 30 characters become
        /// 28, while exactly 27 characters are kept whole.
        /// </summary>
        public string GetYMMShort()
        {
            string s = "";
            s = vehicle_production_year.ToString() + " " + vehicle_make_desc + " " + vehicle_model;
            if(s.Length > 27)
            {
                return s.Substring(0,26) + "..";
            } 
            return s;
            
        }
        /// <summary>
        /// Returns an empty string both for a missing token and for a token whose string value is
        /// null.
        /// </summary>
        private string GetString(JToken jToken)
        {
            string s = "";
            if (jToken != null)
            {
                s = jToken.Value<string>();
            }


            if (s == null)
                s = "";
            return s;
        }

    }
}
