using IxroVio.Connection;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The case screens' saves of case params (the ones ReadAllCaseParam loads into DefaultData.items_params)
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// Sets a param of a case on the server; true when the server took it
        /// </summary>
        public static async Task<bool> SetCaseParam(long envelope_id, string param, string value)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "set_case_param");
                p.AddParam("envelope_id", envelope_id.ToString());
                p.AddParam("param", param);
                p.AddParam("value", value);
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                return json["status"]?.ToString() == "ok";
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes a param of a case on the server; true when the server took it
        /// </summary>
        public static async Task<bool> DeleteCaseParam(long envelope_id, string param)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "delete_case_param");
                p.AddParam("envelope_id", envelope_id.ToString());
                p.AddParam("param", param);
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                return json["status"]?.ToString() == "ok";
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
