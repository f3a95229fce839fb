/*
 * Builds a found part listing from a JSON token. Every field starts as an empty string or zero,
 * and only the keys the token has are overwritten. Top-level fields and the nested location object
 * are read in two separate try blocks, so a failure in one still lets the other run. A failure
 * partway through a block leaves that block's later fields at their defaults.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;

namespace IxroVio.Data
{
    public class FoundedPart
    {
        public string title { get; set; }
        public string subtitle { get; set; }
        public string postal_code { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string img_url { get; set; }
        public string item_url { get; set; }
        public double price { get; set; }

        public FoundedPart(JToken j)
        {
            title = "";
            subtitle = "";
            postal_code = "";
            city = "";
            state = "";
            country = "";
            img_url = "";
            item_url = "";
            price = 0;
            ParseJson(j);
        }
        public FoundedPart()
        {
            title = "";
            subtitle = "";
            postal_code = "";
            city = "";
            state = "";
            country = "";
            img_url = "";
            item_url = "";
            price = 0;
        }
        public void ParseJson(JToken j)
        {
            try
            {
                if (j["title"] != null)
                {
                    title = j["title"].Value<string>();
                }
                if (j["subtitle"] != null)
                {
                    subtitle = j["subtitle"].Value<string>();
                }
                if (j["postal_code"] != null)
                {
                    postal_code = j["postal_code"].Value<string>();
                }
                if (j["img_url"] != null)
                {
                    img_url = j["img_url"].Value<string>();
                }
                if (j["item_url"] != null)
                {
                    item_url = j["item_url"].Value<string>();
                }
                if (j["price"] != null)
                {
                    // Value<string> also converts a numeric token to text, so numbers and strings
                    // both reach the parsing below.
                    var p = j["price"].Value<string>();
                    var p1 = 0.0;
                    double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out p1);
                    var p2 = 0.0;
                    double.TryParse(p.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out p2);
                    // The price is tried as written and again with commas turned into dots, and
                    // the larger result wins. For "12,50" the first parse fails and leaves 0,
                    // while the second gives 12.5, so price is 12.5.
                    price = p1 > p2 ? p1 : p2;

                }
            }
            catch { }
            try
            {
                // A location that is not a JSON object makes the nested lookups throw. The catch
                // absorbs this, leaving city, state and country empty.
                if (j["location"] != null)
                {
                    if (j["location"]["city"] != null)
                    {
                        city = j["location"]["city"].Value<string>();
                    }
                    if (j["location"]["state"] != null)
                    {
                        state = j["location"]["state"].Value<string>();
                    }
                    if (j["location"]["country"] != null)
                    {
                        country = j["location"]["country"].Value<string>();
                    }
                }
            }
            catch { }
        }
    }
}
