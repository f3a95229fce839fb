/*
 * Loads the estimate line rules and saves warehouse material transactions by posting form fields
 * through MultiPostSend. GetEstLineRules asks for a zipped file response, unzips it, parses the
 * JSON and turns each entry of its "result" array into an EstLineRule. It then replaces
 * DefaultData.Instance.EstLineRules with the new list. Both methods are async void, so callers
 * cannot await them or see their errors: exceptions are only passed to Logger.LightSave. The plain
 * classes that follow hold SMS results and templates, DFR report figures, and one envelope's hours
 * with the ids of the users who share them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using IxroVio.Data.EstimateRules;
using IxroVio.Connection;

namespace IxroVio.Data
{
    public partial class DataReader
    {

        public static async void GetEstLineRules()
        {

            List<EstLineRule> JRes = new List<EstLineRule>();
            try
            {
                MultiPostSend mpc = new MultiPostSend();
                mpc.AddParam("action", "get_line_rules", MultiParamType.Field);
                mpc.AddParam("like_file", "true", MultiParamType.Field);
                mpc.AddParam("zip_resp", "true", MultiParamType.Field);

                // The body is unzipped with ZipHelper before it is decoded as UTF-8, so the bytes
                // from GetFile must be in the format ZipHelper expects.
                byte[] re = ZipHelper.Decompress(await mpc.GetFile(DefaultData._instance.URI + '/',false,180000));

                var ddd2 = JObject.Parse(Encoding.UTF8.GetString(re));

                foreach (var f in ddd2["result"])
                {
                    EstLineRule er = new EstLineRule(f);
                    JRes.Add(er);
                }

                // The shared list is replaced only after every entry has been built, so a failure
                // anywhere above leaves the previously loaded rules in place.
                DefaultData.Instance.EstLineRules = JRes;

            }
            catch (Exception e)
            {


                Logger.LightSave(e);
            }
        }


        public static async void SaveMaterialTransaction(WHMaterialTransaction transc)
        {
            try
            {
                MultiPostSend mpc = new MultiPostSend();
                mpc.AddParam("action", "save_wh_transaction", MultiParamType.Field);
                mpc.AddParam("user_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                mpc.AddParam("type", transc.type.ToString(), MultiParamType.Field);
                mpc.AddParam("material_id", transc.material_id.ToString(), MultiParamType.Field);
                mpc.AddParam("qty", transc.qty.ToString(), MultiParamType.Field);
                mpc.AddParam("comment", transc.comment.ToString(), MultiParamType.Field);
                mpc.AddParam("data", transc.data.ToString(), MultiParamType.Field);
                mpc.AddParam("invoice_id", transc.invoice_id.ToString(), MultiParamType.Field);
            

                // The reply is parsed only so that a reply that is not JSON raises an exception
                // and gets logged. The parsed object is thrown away.
                JObject.Parse(await mpc.GetResp(DefaultData._instance.URI,false,0));

          
            }
            catch (Exception e)
            {

                Logger.LightSave(e);
            }

        }


    }

    public class SmsSendResp
    {
        public bool res { get; set; }
        public long mid { get; set; }
        public string err { get; set; } = "";

        public SmsSendResp()
        {
        }
    }

    public class SmsSendTempalte
    {
        public int id { get; set; }
        public int type { get; set; }
        public string name { get; set; }
        public string text { get; set; }
        public string data { get; set; }

        public SmsSendTempalte()
        {
        }
    }

    public class DFRreport
    {
        public bool over;
        public double goal { get; set; }
        public double green { get; set; }
        public double orange { get; set; }
        public double rest { get; set; }
        public double timePercent { get; set; }
        public double total_hours { get; set; }
        public double payroll_hours { get; set; }

        public DFRreport()
        {
        }
    }

    public class DFRreportUserCaseItam
    {
        public List<int> users_id = new List<int>();
        public string users { get; set; } = "";

        /// <summary>
        /// The users text is parsed once, here, so changing users later does not update users_id.
        /// </summary>
        public DFRreportUserCaseItam(long envelopeId, double h, string u)
        {
            env_id = envelopeId;
            hours = h;
            users = u;
            ParseUsers();
        }

        /// <summary>
        /// Splits users on commas and keeps only the pieces that parse as int. For example, "3,x,
        /// 7" gives [3, 7] because int.TryParse allows surrounding spaces, and an empty string adds
        /// nothing.
        /// </summary>
        private void ParseUsers()
        {
            foreach (string s in users.Split(','))
            {
                int id;
                if (int.TryParse(s, out id))
                {
                    users_id.Add(id);
                }
            }
        }

        public double hours { get; set; }
        public long env_id { get; set; }
    }

}
