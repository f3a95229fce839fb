using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// Reads of the invoice search, invoice pictures, invoice flow and RO close screens
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// The invoices of the parts invoice flow (WFINVFlow): the invoices waiting for return (status 5),
        /// each with its lines, shown in columns by vendor
        /// </summary>
        public static async Task<List<WHInvoice>> GetWFRInvoices()
        {
            var list = new List<WHInvoice>();
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "get_wfr_invoices", MultiParamType.Field);
                string answer = await ms.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(answer);
                foreach (var j in json["result"]["data"])
                {
                    list.Add(new WHInvoice(j));
                }
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return list;
        }

        /// <summary>
        /// The content of an invoice picture (InvoicePic.image), read from the server's /invoice_pic/
        /// (empty when it cannot be read)
        /// </summary>
        public static async Task<byte[]> ReadInvoiceFileFM(string image)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                return await p.GetFile(DefaultData._instance.URI + "/invoice_pic/" + Uri.EscapeDataString(image), true, 180);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return new byte[0];
            }
        }

        /// <summary>
        /// What keeps a case's RO from closing (parts not received, invoices not returned, payroll not paid...)
        /// </summary>
        public static async Task<List<CaseCloseIssues>> GetCloseIssues(long env_id)
        {
            var list = new List<CaseCloseIssues>();
            try
            {
                MultiPostSend ms = new MultiPostSend();
                ms.AddParam("action", "get_close_issues", MultiParamType.Field);
                ms.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                string answer = await ms.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(answer);
                foreach (var j in json["result"])
                {
                    list.Add(new CaseCloseIssues(j));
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
