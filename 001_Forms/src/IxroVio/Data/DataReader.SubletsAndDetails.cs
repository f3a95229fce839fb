/*
 * Wraps individual server actions in static async calls. The actions cover warehouse parts,
 * sublets and their vendors, case reports, case edits, labor payments, detail parameters and
 * dialog messages. Each method builds a MultiPostSend with an "action" name plus its fields,
 * awaits the response from DefaultData._instance.URI (SURI for the status config), and maps the
 * JSON "result" into a return value. Failures are caught inside each method and become a fallback
 * value such as 0, false, null, an empty or partly filled object, or a default from DefaultData.
 * Callers therefore cannot tell a transport error from a negative server answer. GetParts and
 * ReadStatusConfig also write shared state in DefaultData.Instance and StatusConfig.Instance.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Data.Reports;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;


namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// Sends every WHPart field as a string and returns the integer the server puts in
        /// "result". That is 0 when "result" is not an integer or when any step, including building
        /// the parameters, throws.
        /// </summary>
        public static async Task<int> SavePart(WHPart part)
        {
            int res_id = 0;
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "save_whpart");
                p.AddParam("id", part.id.ToString());
                p.AddParam("envelope_id", part.envelope_id.ToString());
                p.AddParam("oem_number", part.oem_number.ToString());
                p.AddParam("inv_no", part.inv_no.ToString());
                p.AddParam("line_description", part.line_description.ToString());
                p.AddParam("company_id", part.company_id.ToString());
                p.AddParam("comment", part.comment.ToString());
                p.AddParam("db_ref", part.db_ref.ToString());
                p.AddParam("price", part.price.ToString());
                p.AddParam("net", part.net.ToString());
                p.AddParam("list", part.list.ToString());
                p.AddParam("type", part.type.ToString());
                p.AddParam("vendor_id", part.vendor_id.ToString());
                p.AddParam("used", part._used.ToString());
                p.AddParam("core_charge", part.core_charge.ToString());

                // "result" is read as a string and then parsed, so a value such as "42" yields 42,
                // while "abc" falls through to return 0.
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                string sres = jres["result"].Value<string>();
                int res = 0;
                if(int.TryParse(sres, out res))
                {
                    return res;
                }
            }
            catch (Exception)
            {

                return res_id;
            }
            return res_id;
        }

        /// <summary>
        /// Returns true only when "result" parses as a boolean true. bool.TryParse accepts "true"
        /// or "True" but not "1", so a server answer of 1 gives false here.
        /// </summary>
        public static async Task<bool> ReexportResult(long envelope_id, bool no_date = false)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "reexport_result");
                p.AddParam("no_date", no_date.ToString());
                p.AddParam("envelope_id", envelope_id.ToString());

                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                string sres = jres["result"].Value<string>();
                bool res = false;
                if(bool.TryParse(sres, out res))
                {
                    return res;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// The first argument is sent as the incoming envelope and the second (named data) as the
        /// outgoing envelope of the merge.
        /// </summary>
        public static async Task<bool> SendMerge(long envelope_id, long data)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "mob_merge");
                p.AddParam("in_envelope_id", envelope_id.ToString());
                p.AddParam("out_envelope_id", data.ToString());

                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                string sres = jres["result"].Value<string>();
                bool res = false;
                if (bool.TryParse(sres, out res))
                {
                    return res;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Requests a compressed case report for a date range and builds one CaseReportItem per
        /// element of "result". The list is created before the request, so on any failure the
        /// caller gets the items added so far, which may be none.
        /// </summary>
        public static async Task<List<CaseReportItem>> GetReportItems(int status, DateTime from, DateTime to, long env_id = 0)
        {
            List<CaseReportItem> res = new List<CaseReportItem>();
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "case_report");
                // Both bounds are sent as Unix time through DateHelper, so the caller's DateTime
                // kind affects which instants are requested.
                p.AddParam("from", DateHelper.GetUnixTime(@from).ToString());
                p.AddParam("to", DateHelper.GetUnixTime(to).ToString());
                p.AddParam("status", status.ToString());
                p.AddParam("envelope_id", env_id.ToString());
                p.AddParam("like_file", "true");
                p.AddParam("zip_resp", "true");
                // The status value doubles as a filter selector. For example, -25 adds both
                // "closed" and "not_complete", -15 adds only "closed", and -5 or any non-negative
                // status adds neither.
                if(status < -9) p.AddParam("closed", "true");
                if (status < -19) p.AddParam("not_complete", "true");
                // The response is taken as raw bytes rather than text because zip_resp asks the
                // server for a compressed body.
                byte[] resp = await p.GetFile(DefaultData._instance.URI + "/",false,180000);
                p = null;
                // Decompression runs on the thread pool through Task.Run so that the awaiting
                // context is not blocked while a large report is inflated.
                byte[] ret = await Task.Run(() => { return ZipHelper.Decompress(resp); });
                // The decompressed bytes are decoded as UTF-8 before JSON parsing.
                JObject jres = JObject.Parse(Encoding.UTF8.GetString(ret));
                foreach (var item in jres["result"])
                {
                    res.Add(new CaseReportItem(item));
                }
                return res;
            }
            catch (Exception ex)
            {

            }
            return res;
        }

        /// <summary>
        /// Sends a value for one detail, identified by its db_reference, under the "set_det_cat_in"
        /// action. Returns true only when "result" parses as true.
        /// </summary>
        public static async Task<bool> SetCutInParam(long envelope_id, string valdbref, string val)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "set_det_cat_in");
                p.AddParam("envelope_id", envelope_id.ToString());
                p.AddParam("db_reference", valdbref);
                p.AddParam("value", val);

                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                string sres = jres["result"].Value<string>();
                bool res = false;
                if (bool.TryParse(sres, out res))
                {
                    return res;
                }
                return false;
            }
            catch { return false; }
        }
        /// <summary>
        /// Unlike the flat results above, the returned id is read from the nested "result.id"
        /// field. Returns 0 when that field is absent, not an integer, or the call fails.
        /// </summary>
        public static async Task<int> DeleteSublet(int sublet_id)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "delete_sublet");
                p.AddParam("sublet_id", sublet_id.ToString());

                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                string sres = jres["result"]["id"].Value<string>();
                int res = 0;
                if (int.TryParse(sres, out res))
                {
                    return res;
                }
                return 0;
            }
            catch { return 0; }
        }


        /// <summary>
        /// Removes the link between a vendor and a sublet and returns the id from "result.id", or 0
        /// on any failure. The action name is sent exactly as the server expects it, spelling
        /// included.
        /// </summary>
        public static async Task<int> DeleteVendorToSublet(int vendor_id,int sid)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "delete_vendot_to_sublet");
                p.AddParam("vendor_id", vendor_id.ToString());
                p.AddParam("sublet_id", sid.ToString());

                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                string sres = jres["result"]["id"].Value<string>();
                int res = 0;
                if (int.TryParse(sres, out res))
                {
                    return res;
                }
                return 0;
            }
            catch { return 0; }
        }


        /// <summary>
        /// Creates the vendor-to-sublet link and returns "result.id", or 0. Uses the same parameter
        /// pair as DeleteVendorToSublet, so the two calls address the same link.
        /// </summary>
        public static async Task<int> SetVendorToSublet(int vendor_id,int sid)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "set_vendot_to_sublet");
                p.AddParam("vendor_id", vendor_id.ToString());
                p.AddParam("sublet_id", sid.ToString());

                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                string sres = jres["result"]["id"].Value<string>();
                int res = 0;
                if (int.TryParse(sres, out res))
                {
                    return res;
                }
                return 0;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Saves a sublet item and returns the new "result.sublet_id", or 0. The is_sublet flag
        /// travels as 1 or 0 rather than as a boolean string.
        /// </summary>
        public static async Task<int> SaveNewSublet(SubletItem it)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "save_sublet_item");
                p.AddParam("sublet", it.sublet);
                p.AddParam("db_reference", it.db_reference.ToString());
                p.AddParam("is_sublet", (it.is_sublet ? 1 : 0).ToString());
                p.AddParam("operation", it.operation);
                p.AddParam("send_type",it.send_type.ToString());


                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                string sres = jres["result"]["sublet_id"].Value<string>();
                int res = 0;
                if (int.TryParse(sres, out res))
                {
                    return res;
                }
                return 0;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Saves a sublet vendor and returns "result.vendor_id", or 0 when the server gives no
        /// parsable id or the call fails.
        /// </summary>
        public static async Task<int> SaveNewVendor(SubletVendorItem vendor)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "save_sublet_vendors");
                p.AddParam("name", vendor.name);
                p.AddParam("vendor_id", vendor.vendor_id.ToString());
                p.AddParam("email", vendor.email);
                p.AddParam("phone", vendor.phone);
                p.AddParam("type_labor", vendor.type_labor);
                p.AddParam("zip", vendor.zip.ToString());
                p.AddParam("alias", vendor.alias.ToString());

                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                string sres = jres["result"]["vendor_id"].Value<string>();
                int res = 0;
                if (int.TryParse(sres, out res))
                {
                    return res;
                }
                return 0;
            }
            catch { return 0; }
        }
        /// <summary>
        /// Loads the company's status configuration from the SURI endpoint and hands the whole
        /// response object to StatusConfig.Instance.ParseJson. Returns true only if the request,
        /// the parse and ParseJson all complete without throwing.
        /// </summary>
        public static async Task<bool> ReadStatusConfig()
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_status_config");
                p.AddParam("company_id", SessionInfo.Instance.company_id.ToString());
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.SURI));
                StatusConfig.Instance.ParseJson(jres);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Fills an EditData from the case's "vehicle" and "contact" sections and "est_id". Because
        /// fields are set one by one inside the try block, a missing section stops the sequence
        /// partway. For example, an absent "contact" leaves the five vehicle fields set and all
        /// contact fields unset, and the partial object is still returned.
        /// </summary>
        public static async Task<EditData> GetOwnCaseData(long env_id)
        {
            EditData data = new EditData();
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "mob_read_pdf_case");
                p.AddParam("envelope_id", env_id.ToString());
                p.AddParam("cid", "0");
                
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));

                data.SetField("vin", jres["vehicle"]["Vin"].Value<string>());
                data.SetField("year", jres["vehicle"]["ProductionYear"].Value<string>());
                data.SetField("make", jres["vehicle"]["MakeDesc"].Value<string>());
                data.SetField("model", jres["vehicle"]["Model"].Value<string>());
                data.SetField("plate", jres["vehicle"]["PlateNumber"].Value<string>());
                data.SetField("phone", jres["contact"]["f_phone"].Value<string>());
                data.SetField("email", jres["contact"]["f_mail"].Value<string>());

                data.SetField("fname", jres["contact"]["f_name"].Value<string>());
                data.SetField("lname", jres["contact"]["f_last_name"].Value<string>());
                data.SetField("zip", jres["contact"]["f_zip"].Value<string>());

                data.SetField("address", jres["contact"]["f_address"].Value<string>());
                data.SetField("claim", jres["contact"]["f_claim"].Value<string>());
                data.SetField("est_id", JSONHelper.GetString(jres["est_id"]));

            }
            catch (Exception)
            {
            }
            return data;
        }
        /// <summary>
        /// Starts from DefaultData.Instance.DefaultLaborPay, which is also the value returned on
        /// any failure or when the server's payment list is empty.
        /// </summary>
        public static async Task<LaborPayment> GetLaborPayment(long envelope_id)
        {
            LaborPayment res = DefaultData.Instance.DefaultLaborPay;

            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_payment");
                p.AddParam("envelope_id", envelope_id.ToString());

                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                // The "result" token is serialized back to a string and then deserialized, which
                // lets Json.NET map it straight onto LaborPayment's properties.
                res = JsonConvert.DeserializeObject<LaborPayment>(JsonConvert.SerializeObject(jres["result"]));
                // An empty List is treated the same as no answer, so callers always receive a
                // payment with entries unless the default itself has none.
                if(res.List.Count == 0)
                {
                    res = DefaultData.Instance.DefaultLaborPay;
                }
            }
            catch (Exception ex)
            {
                res = DefaultData.Instance.DefaultLaborPay;
            }

            return res;
        }

        /// <summary>
        /// Returns a pair holding the server's success flag and "LockedBy". With the default of
        /// (false, ""), a failed request looks the same as a refusal with no locking user named.
        /// </summary>
        public static async Task<KeyValuePair<bool,string>> SetLineHour(long envelope_id, int line_num, double v1, bool isRef)
        {
            KeyValuePair<bool, string> res = new KeyValuePair<bool, string>(false, "");
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "set_ccc_line_hour");
                p.AddParam("envelope_id", envelope_id.ToString());
                p.AddParam("line_number", line_num.ToString());
                // The hour is sent through double.ToString() and the refinish flag as a boolean
                // string.
                p.AddParam("hour", v1.ToString());
                p.AddParam("isRefinish", isRef.ToString());
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                bool lastres = JSONHelper.GetBool(jres["result"]);
                string lockedBy = JSONHelper.GetString(jres["LockedBy"]);
                res = new KeyValuePair<bool, string>(lastres, lockedBy);
            }
            catch (Exception ex)
            {
            }

            return res;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or learn whether the parameter was
        /// stored. The response is ignored and exceptions are swallowed inside.
        /// </summary>
        public static async void SetDetParam(long envelope_id, int db_ref, string v1, string v2)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "set_det_param");
                p.AddParam("envelope_id", envelope_id.ToString());
                p.AddParam("db_reference", db_ref.ToString());
                p.AddParam("param", v1);
                p.AddParam("value", v2);
                await p.GetResp(DefaultData._instance.URI + "/");
             }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Fire-and-forget like SetDetParam: it removes the named parameter of one detail and
        /// discards the server's answer.
        /// </summary>
        public static async void DeleteDetParam(long envelope_id, int db_ref, string v1)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "delete_detail_param");
                p.AddParam("envelope_id", envelope_id.ToString());
                p.AddParam("db_reference", db_ref.ToString());
                p.AddParam("param", v1);
                await p.GetResp(DefaultData._instance.URI + "/");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Posts every pair in data.ListFields as its own form field next to action and
        /// envelope_id. Returns true once a response arrives, without reading its content, and
        /// false only if something throws.
        /// </summary>
        public static async Task<bool> SaveEditData(long env_id, EditData data)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "edit_case");
                p.AddParam("envelope_id", env_id.ToString());
                foreach (var p1 in data.ListFields)
                {
                    p.AddParam(p1.Key, p1.Value);
                }

                await p.GetResp(DefaultData._instance.URI + "/");
                p = null;
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        /// <summary>
        /// Fetches a single case through the list action by passing its id as "one_item" and wraps
        /// "result.data" in a WFItem. Returns null on any failure, so callers must check for null
        /// before use.
        /// </summary>
        public static async Task<WFItem> GetOneItem(long env_id)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "mob_readcases");
                p.AddParam("one_item", env_id.ToString());


                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                return new WFItem(jres["result"]["data"]);

            }
            catch (Exception ex)
            {

                return null;
            }
        }




        /// <summary>
        /// Adds a warehouse part to a case and reports only whether the request completed, not what
        /// the server answered.
        /// </summary>
        public static async Task<bool> AddPart(string num, string desc, long env_id, int core)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "add_whpart");
                p.AddParam("core_charge", core.ToString());
                p.AddParam("envelope_id", env_id.ToString());
                p.AddParam("oem_number", num);
                p.AddParam("line_description", desc);
                // The "used" flag is derived from the envelope. For example, env_id 1234 sends 1,
                // while env_id 0 (no case) sends 0.
                p.AddParam("used", (env_id > 0 ? 1 : 0).ToString());

                await p.GetResp(DefaultData._instance.URI + "/");
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }


        /// <summary>
        /// The result dictionary has key 0 holding a List&lt;ShortDetail&gt; and key 1 holding a
        /// List&lt;WHInvoice&gt;. Both are typed as object, so callers must cast them. Both lists
        /// are created and added before the request, so the caller always gets both keys, possibly
        /// empty or partly filled after a failure.
        /// </summary>
        public static async Task<Dictionary<int, object>> GetParts(string s, bool invs = false)
        {
            var res = new Dictionary<int, object>();
            var det = new List<ShortDetail>();
            var invoices = new List<WHInvoice>();
            res.Add(0, det);
            res.Add(1, invoices);
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_parts");
                p.AddParam("number", s);
                p.AddParam("include_invoices", invs.ToString());


                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                // Each part entry is read with strict Value<T> conversions, so a missing field
                // throws. The outer catch then returns the parts collected before that entry.
                foreach (var item in jres["result"])
                {

                    ShortDetail sh = new ShortDetail();
                    sh.envelope_id = item["envelope_id"].Value<long>();
                    sh.db_reference = item["db_reference"].Value<long>();
                    sh.description = item["description"].Value<string>();
                    sh.oem_part_number = item["oem_part_number"].Value<string>();
                    sh.alt_part_number = item["alt_part_number"].Value<string>();
                    det.Add(sh);
                }
                // When the server includes "res_plist", the shared parts parameter list in
                // DefaultData is replaced and SetPartParam is called. The replacement happens only
                // after every entry deserializes, and the inner catch keeps a bad entry from
                // aborting the part and invoice results.
                if (jres["res_plist"] != null)
                {
                    var li = new List<WHPartParam>();
                    try
                    {
                        foreach (var item in jres["res_plist"])
                        {

                            WHPartParam wpp = JsonConvert.DeserializeObject<WHPartParam>(item.ToString());

                            li.Add(wpp);
                        }
                        DefaultData.Instance.parts_param_list = null;
                        DefaultData.Instance.parts_param_list = li;
                        DefaultData.Instance.SetPartParam();
                    }
                    catch
                    { }
                }
                // Invoices are returned only when the server sends "result_invoices", which
                // depends on the include_invoices flag sent above.
                if (jres["result_invoices"] != null)
                {
                    foreach (var item in jres["result_invoices"])
                    {
                        var wh = new WHInvoice(item);

                        invoices.Add(wh);
                    }
                }
                return res;

            }
            catch (Exception ex)
            {

                return res;
            }
        }

        /// <summary>
        /// Sends a dialog message, or a note when as_note is true, on behalf of the session user.
        /// Returns an SmsSendResp carrying the server's message id, error text and result flag.
        /// </summary>
        public static async Task<SmsSendResp> SendDialogMsg(long env_id,string text,bool as_note = false)
        {
            SmsSendResp res = new SmsSendResp();
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "send_dialog_msg");
                p.AddParam("envelope_id", env_id.ToString());
                p.AddParam("user_id", SessionInfo.Instance.user_id.ToString());
                p.AddParam("text", text);
                p.AddParam("as_note", as_note.ToString());
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                res.mid = JSONHelper.GetLong(jres["mid"]);
                res.err = JSONHelper.GetString(jres["err"]);
                // "result" is read last and strictly. If it is missing or not boolean, the
                // returned object still carries the mid and err already filled in, with res left
                // at its default.
                res.res = jres["result"].Value<bool>();
                return res;
            }
            catch (Exception ex)
            {

                return res;
            }
        }
        /// <summary>
        /// Returns null, not an empty list, when the request or parsing fails, so callers must
        /// separate "no templates" (empty list) from failure (null).
        /// </summary>
        public static async Task<List<SmsSendTempalte>> GetTemplates()
        {
            try
            {
                var ret = new List<SmsSendTempalte>();
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_sms_templates");
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                // Each template is built from its id, type, name, text and data fields through
                // JSONHelper readers.
                foreach (var item in jres["result"])
                {
                    var res = new SmsSendTempalte();
                    res.id = JSONHelper.GetInt(item["id"]);
                    res.type = JSONHelper.GetInt(item["type"]);
                    res.name = JSONHelper.GetString(item["name"]);
                    res.text = JSONHelper.GetString(item["text"]);
                    res.data = JSONHelper.GetString(item["data"]);
                    ret.Add(res);
                }
                return ret;
            }
            catch
            {
                return null;
            }
        }
    }
}
