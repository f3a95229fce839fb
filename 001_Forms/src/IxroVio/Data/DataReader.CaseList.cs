using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// The company's cases (open or closed, loaded or not) that the server finds for the text
        /// </summary>
        public static async Task<List<WFItem>> GlobalSearch(string query)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "search_case", MultiParamType.Field);
                p.AddParam("query", query, MultiParamType.Field);
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                return JSONHelper.ParseCaseList(json["result"]["data"]);
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return new List<WFItem>();
            }
        }
    }
}
