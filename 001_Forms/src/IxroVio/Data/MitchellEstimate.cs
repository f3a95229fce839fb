/*
 * Builds estimate records from JSON: from an already parsed token, from a JSON object string, or
 * as a list from a JSON array string. Both single-record constructors read the same seven keys
 * through JSONHelper, and the list parser hands each array element to the token constructor. Parse
 * failures are swallowed, so callers get default-valued records or a shorter list instead of an
 * exception.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Text;

namespace IxroVio.Data
{
    public class MitchellEstimate
    {
        public string JobId { get; set; }
        public string id { get; set; }
        public double cor { get; set; }
        public bool isFinal { get; set; }
        public string Category { get; set; }
        public decimal ded { get; set; }
        public decimal bett { get; set; }

        public MitchellEstimate() { }

        public MitchellEstimate(JToken j)
        {
            JobId = Helpers.JSONHelper.GetString(j["JobId"]);
            id = Helpers.JSONHelper.GetString(j["id"]);
            cor = Helpers.JSONHelper.GetDouble(j["cor"]);
            isFinal = Helpers.JSONHelper.GetBool(j["isFinal"]);
            Category = Helpers.JSONHelper.GetString(j["Category"]);
            bett = Helpers.JSONHelper.GetDecimal(j["bett"]);
            ded = Helpers.JSONHelper.GetDecimal(j["ded"]);
        }

        /// <summary>
        /// If the string is not valid JSON, JObject.Parse throws before any property is set, so
        /// every property keeps its default. A later failure keeps the properties assigned before
        /// it.
        /// </summary>
        public MitchellEstimate(string val)
        {
            try
            {
                JObject j = JObject.Parse(val);
                JobId = Helpers.JSONHelper.GetString(j["JobId"]);
                id = Helpers.JSONHelper.GetString(j["id"]);
                cor = Helpers.JSONHelper.GetDouble(j["cor"]);
                isFinal = Helpers.JSONHelper.GetBool(j["isFinal"]);
                Category = Helpers.JSONHelper.GetString(j["Category"]);
                bett = Helpers.JSONHelper.GetDecimal(j["bett"]);
                ded = Helpers.JSONHelper.GetDecimal(j["ded"]);
            }
            catch
            {
            }
        }
        public static List<MitchellEstimate> ParseEstimatesFromString(string val)
        {
            List<MitchellEstimate> ests = new List<MitchellEstimate>();
            try
            {
                // A string holding an object instead of an array makes JArray.Parse throw, so the
                // method returns an empty list. An element that fails partway through the loop
                // still leaves the earlier elements in the list.
                var jarray = (JArray)JArray.Parse(val);
                foreach (var item in jarray)
                {
                    MitchellEstimate mitEst = new MitchellEstimate(item);
                    ests.Add(mitEst);
                }
            }
            catch
            {
            }

            return ests;
        }
    }
}
