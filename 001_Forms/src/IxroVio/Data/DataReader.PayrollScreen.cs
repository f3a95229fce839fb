using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// Reads of the payroll screen's area: the case payments received that are not in QuickBooks yet (QBPayPalPayments)
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// The company's case payments marked not_qb (received, e.g. through PayPal, and not yet in QuickBooks)
        /// </summary>
        public static async Task<List<EstCasePayment>> GetNotQBEstPayments()
        {
            var list = new List<EstCasePayment>();
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "get_not_qb_payments", MultiParamType.Field);
                ms.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
                JObject json = JObject.Parse(await ms.GetResp(DefaultData._instance.URI + "/"));
                foreach (JToken j in json["result"])
                {
                    var cp = new EstCasePayment(j);
                    cp.ParseData();
                    list.Add(cp);
                }
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return list;
        }
    }
}
