/*
 * Sends workflow and payroll changes to a remote server and loads open repair cases from it. Every
 * method builds a MultiPostSend form with an "action" name plus its fields, posts it to
 * DefaultData's URI or SURI, and parses the reply as JSON. Labor assignment is applied to local
 * DefaultData state first and then sent in the background. Most send methods swallow every
 * exception, so a failure only shows up as a false, zero or empty result, or not at all.
 * OldReadItems fills DefaultData.Instance.items with the open cases and then runs the other Read*
 * loaders one after another.
 */
using IxroVio.Connection;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;

namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// Marks each detail as assigned or unassigned for the user, then sends the same change to
        /// the server in one request covering the whole list.
        /// </summary>
        public static void SaveLabors(long env, int user_id, List<DetailItem> d, bool isChecked)
        {
            var items = DefaultData.Instance.pex_items.Where(i => i.type == PayrollExceptionType.default_it).ToList();
            foreach (var it in d)
            {
                // The local state is updated on the calling thread before the background send
                // starts, so it changes even if the request later fails.
                DefaultData.Instance.SetAssignUserTODetail(env, user_id, it.db_reference, isChecked);
            }

            // The send runs on a thread-pool task that is discarded, so this method returns at
            // once and never learns the server result.
            _ = Task.Run(() =>
             {
                 // The copy is taken so that later changes to the caller's list do not change
                 // which details the background request sends.
                 List<DetailItem> di = new List<DetailItem>(d);
                 // Because di is a List<DetailItem>, overload resolution picks the list overload,
                 // which sends the comma-joined db_reference values.
                 SendSaveLabor(env, user_id, di, isChecked);
             });
        }
        /// <summary>
        /// Assigns a single detail by its numeric id. The same number goes into both db_ref and
        /// details_id, and the labor code is always the fixed value shown. Being async void,
        /// callers cannot await it, and any error is discarded.
        /// </summary>
        public static async void SendSaveLabor(long env, int uid, int d, bool force)
        {
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "set_assign_user");
                Param.AddParam("envelope_id", env.ToString());
                Param.AddParam("user_id", uid.ToString());
                Param.AddParam("db_ref", d.ToString());
                Param.AddParam("labor", "LABAS");
                Param.AddParam("force", force.ToString());
                Param.AddParam("details_id", d.ToString());
                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI));
            }
            catch
            {

            }
        }
        /// <summary>
        /// Sets one named parameter to one value on several details in a single request.
        /// </summary>
        public static async void SetDetailsParamsByList(long env, int uid, List<DetailItem> d, string pname, string pval)
        {
            try
            {
                // The ids are joined with commas, so details with db_reference 12 and 15 give
                // "12,15". An empty list sends an empty string.
                string ids = string.Join(",", d.Select(i=>i.db_reference).ToList());
                var Param = new MultiPostSend();
                Param.AddParam("action", "set_det_param_by_list");
                Param.AddParam("envelope_id", env.ToString());
                Param.AddParam("user_id", uid.ToString());
                Param.AddParam("details_id", ids);
                Param.AddParam("param_name", pname);
                Param.AddParam("param_value", pval);
                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI));
            }
            catch
            {

            }
        }
        /// <summary>
        /// List form of the assignment request. It sends only details_id, with no db_ref or labor
        /// field, and the server gets one request however many details there are.
        /// </summary>
        public static async void SendSaveLabor(long env, int uid,List<DetailItem> d, bool force)
        {
            try
            {
                string ids = string.Join(",", d.Select(i => i.db_reference).ToList());
                var Param = new MultiPostSend();
                Param.AddParam("action", "set_assign_user");
                Param.AddParam("envelope_id", env.ToString());
                Param.AddParam("user_id", uid.ToString());
                Param.AddParam("details_id", ids);
                Param.AddParam("force", force.ToString());
                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI));
            }
            catch
            {

            }
        }
        /// <summary>
        /// Single-detail form that takes db_ref and the labor code from the DetailItem itself.
        /// </summary>
        public static async void SendSaveLabor(long env, int uid,DetailItem d, bool force)
        {
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "set_assign_user");
                Param.AddParam("envelope_id", env.ToString());
                Param.AddParam("user_id", uid.ToString());
                Param.AddParam("db_ref", d.db_reference.ToString());
                Param.AddParam("labor", d.labor_type);
                Param.AddParam("force", force.ToString());
                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI));
            }
            catch
            {

            }
        }
        /// <summary>
        /// Asks the server to update the user payroll list for the envelope. No data is sent beyond
        /// the envelope id, and the reply is parsed but not used.
        /// </summary>
        public static async void UpdateUserPayrollList(long env)
        {
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "update_user_payroll");
                Param.AddParam("envelope_id", env.ToString());
                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI));
            }
            catch
            {
 
            }
        }

        /// <summary>
        /// Unlike the async void senders, this returns a Task, so callers can await it. Failures
        /// are still swallowed, so a completed task does not mean the server deleted anything.
        /// </summary>
        public static async Task DeleteAddInfo(AddInfoItem it)
        {
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "mob_del_common_addinfo");
                Param.AddParam("envelope_id", it.env_id.ToString());
                Param.AddParam("reference", it.reference.ToString());
                Param.AddParam("id", it.id.ToString());
                Param.AddParam("info_type", it.type.ToString());
                // The file name goes with the type, reference and id, so the server can find the
                // stored file as well as the record.
                Param.AddParam("file_name", it.file);

                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI));
            }
            catch
            {

            }
        }
        /// <summary>
        /// Assignment by labor code alone. It sends a fixed db_ref of "0", so the request names no
        /// particular detail.
        /// </summary>
        public static async void SendSaveLabor(long env, int uid, string lab, bool force)
        {
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "set_assign_user");
                Param.AddParam("envelope_id", env.ToString());
                Param.AddParam("user_id", uid.ToString());
                Param.AddParam("db_ref", "0");
                Param.AddParam("labor", lab);
                Param.AddParam("force", force.ToString());
                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Posts to SURI rather than URI. A true result only means the reply parsed as JSON; its
        /// content is never checked.
        /// </summary>
        public static async Task<bool> SetCCCJobID(long envelope_id, string val)
        {
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "set_ccc_job_id");
                Param.AddParam("envelope_id", envelope_id.ToString());
                Param.AddParam("job_id", val);
                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.SURI));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Saves a payroll and returns the id from the server's "result" field. A value of 0 stands
        /// both for a reply whose result is not an integer and for any exception.
        /// </summary>
        public static async Task<int> SavePayRoll(PayRoll item)
        {
            int id = 0;
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "save_payroll");
                Param.AddParam("roll_id", item.roll_id.ToString());
                Param.AddParam("envelope_id", item.envelope_id.ToString());
                Param.AddParam("company_id", SessionInfo.Instance.company_id.ToString());
                Param.AddParam("ro_num", item.ro_num.ToString());
                // The date is sent as whole seconds since DateTime.MinValue, because Ticks count
                // 100 ns units. For example, 864,000,000,000 ticks divided by 10,000,000 gives
                // 86400, which is one day. Fractions of a second are truncated.
                Param.AddParam("date_create", (item.date_create.Ticks / TimeSpan.TicksPerSecond).ToString());
                Param.AddParam("status", item.status.ToString());
                Param.AddParam("comment", (string)item.comment.ToString());
                // The payroll lines go as one JSON array string in a single form field.
                Param.AddParam("items", JsonConvert.SerializeObject(item.List));

                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.SURI));
                int result;
                // If "result" is not a valid integer, TryParse leaves result at 0. If the field is
                // missing, the dereference throws and the catch below also returns 0.
                int.TryParse(((JObject)resp)["result"].Value<string>(), out result);
                return result;
            }
            catch
            {
                return id;
            }
        }
 
        /// <summary>
        /// The message text is prefixed with the session user's name and a CRLF, so the server
        /// receives "Name\r\ntext". True means only that the reply parsed.
        /// </summary>
        public static async Task<bool> SetMitchellMSG(long envelope_id, String v)
        {
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "send_mitchell_msg");
                Param.AddParam("envelope_id", envelope_id.ToString());
                Param.AddParam("msg", SessionInfo.Instance.Name + "\r\n" + v);

                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI + "/"));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores one translated line keyed by its English text and language code, tagged with the
        /// current session user.
        /// </summary>
        public static async Task<bool> SaveTranslation(string line_description, string v, string language)
        {
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "save_lang_item");
                Param.AddParam("user_id", SessionInfo.Instance.user_id.ToString());
                Param.AddParam("eng", line_description);
                Param.AddParam("text", v);
                Param.AddParam("lang", language);

                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI + "/"));
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Looks up translations for many English lines in one request. The list is sent as a JSON
        /// array, and the "result" object is read back as an English-to-translation map.
        /// </summary>
        public static async Task<Dictionary<string, string>> GetTranslation(List<string> lines, string language)
        {
            // Created up front so that any failure, whether network, parse or deserialize, returns
            // an empty dictionary rather than null.
            Dictionary<string, string> list = new Dictionary<string, string>();

            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "get_langs");
                Param.AddParam("user_id", SessionInfo.Instance.user_id.ToString());
                Param.AddParam("list", JsonConvert.SerializeObject(lines));
                Param.AddParam("lang", language);

                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI + "/"));
                list = JsonConvert.DeserializeObject<Dictionary<string,string>>(resp["result"].ToString());
                return list;
                
            }
            catch
            {
                return list;
            }
        }

        /// <summary>
        /// The date is formatted with DateTime.ToString(), which follows the current thread
        /// culture, so the text the server receives depends on the machine's regional settings.
        /// </summary>
        public static async Task<bool> SetMitchellStaus(long envelope_id,string stat,DateTime date)
        {
            try
            {
                var Param = new MultiPostSend();
                Param.AddParam("action", "send_mitchell_status");
                Param.AddParam("envelope_id", envelope_id.ToString());
                Param.AddParam("status", (string)stat);
                Param.AddParam("date", (string)date.ToString());

                var resp = JObject.Parse(await Param.GetResp(DefaultData._instance.URI + "/"));
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Loads every case transmitted within the configured number of days and keeps only open
        /// ones. The parsed cases replace DefaultData.Instance.items, and then the other loaders
        /// run. It returns true only if parsing and all the loaders finish without throwing.
        /// </summary>
        public static async Task<bool> OldReadItems()
        {
            try
            {
                // Cases are collected in a local list and published only after the whole loop
                // succeeds. If any record throws, the previous items stay in place.
                List<WFItem> nitems = new List<WFItem>();
                MultiPostSend Param = new MultiPostSend();
                Param.AddParam("action", "mob_readcases");
                Param.AddParam("days", WFSettings.Instance.DaysRead.ToString());
                var rItems = await Param.GetResp(DefaultData._instance.URI + "/");
                var resp = JObject.Parse(rItems);
                foreach (var it in resp["result"]["data"])
                {
                    // "count" must be an array of integers. It feeds the PESIC built further down.
                    int[] arr = it["count"].Select(jv => (int)jv).ToArray();
                    WFItem d = new WFItem();
                    d.Envelope_id = it["envelope_id"].Value<long>();
                    d.company_id = it["company_id"].Value<int>();
                    d.claim = it["claim_number"].Value<string>();
                    // The same ins_grp_id token is read twice, once as text for the name and once
                    // as an integer id.
                    d.ins_name = it["ins_grp_id"].Value<string>();
                    d.insurance_id = it["ins_grp_id"].Value<int>();
                    d.Year = it["vehicle_production_year"].Value<int>();
                    d.Make = it["vehicle_make_desc"].Value<string>();
                    d.Model = it["vehicle_model"].Value<string>();
                    d.Vin = it["vehicle_vin"].Value<string>();
                    d.EstSystem = JSONHelper.GetString(it["est_system"]);
                    d.unique_id = JSONHelper.GetString(it["unique_id"]);
                    // Keys are used exactly as the server spells them. A missing phone or email
                    // becomes an empty string instead of throwing.
                    d.OwnerPhone = it["owner_pone"]!=null ?it["owner_pone"].Value<string>() : "";
                    d.Email = it["owner_email"]!=null ? it["owner_email"].Value<string>() : "";
                    d.Addr = JSONHelper.GetString(it["owner_addr"]);
                    d.transmit_date = it["transmit_date"].Value<DateTime>();
                    d.case_priority = it["case_priority"] != null ?  it["case_priority"].Value<int>() : 0;
                    d.Status = it["wf_status"] != null ? it["wf_status"].Value<int>() : 0;
                    // Fields above are read for every case, but only cases where case_closed is
                    // false get the rest of their fields and are added to the list.
                    d.case_closed = JSONHelper.GetBool(it["case_closed"]);

                    if (d.case_closed == false)
                    {
                        // This reads contacts[0] without a check. A case with no contacts throws,
                        // which aborts the whole load and goes to the error event below.
                        d.OwnerName = it["contacts"][0]["name"].Value<string>();
                        d.plate = it["plate_number"].Value<string>();
                        d.isReview = it["is_review_invite_enabled"].Value<bool>();
                        d.imageUrl = it["image"].Value<string>();
                        d.owner_user = it["owner_user"] != null ? it["owner_user"].Value<int>() : 0;
                        d.invoice_no = it["invoice_no"] != null ? it["invoice_no"].Value<string>() : "";
                        d.color_coast = it["color_coast"] != null ? it["color_coast"].Value<double>() : 0;

                        if (it["sublets"] != null)
                        {
                            d.SubletExist = it["sublets"].Value<bool>();
                        }

                        if (it["core_chrg"] != null)
                        {
                            d.CoreChExist = it["core_chrg"].Value<bool>();
                        }

                        if (it["hrs"] != null)
                        {
                            // Hours arrive as strings and are converted by WFData.TryDecimal.
                            d.db_hours = WFData.TryDecimal(it["hrs"].Value<string>());
                        }

                        if (it["mod_hrs"] != null)
                        {
                            d.mod_lb_hours= WFData.TryDecimal(it["mod_hrs"].Value<string>());
                        }

                        if (it["database_date"] != null)
                        {
                            d.database_date= it["database_date"].Value<DateTime>();
                        }
                        if (it["create_date"] != null)
                        {
                            d.create_date = it["create_date"].Value<DateTime>();
                        }
                        if (it["deductible"] != null)
                        {
                            double res = 0;
                            // A deductible that cannot be parsed as a number leaves the value at 0
                            // instead of failing the case.
                            double.TryParse(it["deductible"].Value<string>(), out res);
                            d.deductable = res;
                        }
                        if (it["env_no"] != null)
                        {
                            d.env_no = it["env_no"].Value<string>();
                        }
                        if (it["bett_amnt"] != null)
                        {
                            double res = 0;
                            double.TryParse(it["bett_amnt"].Value<string>(), out res);
                            d.bett_amnt = res;
                        }

                        // This runs after create_date is read, so the fallback below can use it.
                        if (it["drop_date"] != null)
                        {
                            DateTime ddate;
                            if(DateTime.TryParse(it["drop_date"].Value<string>(), out ddate))
                            {
                                d.drop_date = ddate;
                            }
                            else
                            {
                                // An unparsable drop date falls back to whatever create_date
                                // holds. If create_date was absent, that is the item's default
                                // value.
                                d.drop_date = d.create_date;
                            }

                        }

                        d.EstimateFileId = JSONHelper.GetString(it["est_file_id"]);
                        d.est_name = JSONHelper.GetString(it["est_name"]);
                        d.pesic = new PESIC(arr);
                        d.BtEstList = GetBtEst(it);

                        int cust_status;
                        int.TryParse(it["customer_status"].Value<string>(), out cust_status);
                        // The thresholds stack. A status of 25 sets only isCustomerFiles, 30 or
                        // more sets both flags, and a value that does not parse counts as 0 and
                        // sets neither.
                        if (cust_status >= 20)
                        {
                            d.isCustomerFiles = true;
                        }
                        if (cust_status >= 30)
                        {
                            d.isCustomerWA = true;
                        }

                        bool isScan = false;
                        // bool.TryParse accepts only "true" or "false" in any letter case. Values
                        // such as "1" leave isScanFiles false.
                        bool.TryParse(it["is_scan_files"].Value<string>(), out isScan);
                        d.isScanFiles = isScan;

                        // This is computed after the case fields above are filled, since it is
                        // given the item together with the loaded status history.
                        d.stat_dur = HistoryHelper.GetCurrentDuration(d, DefaultData.Instance.h_stat);

                        // Every contact, including the first one used for OwnerName, is added to
                        // owners with its id and role.
                        foreach (var itOwner in it["contacts"])
                        {
                            d.owners.Add(new OwnerInfo
                            {
                                Name = itOwner["name"].Value<string>(),
                                cid = itOwner["cid"].Value<int>(),
                                Role = itOwner["own_role"].Value<string>()
                            });
                        }
                        nitems.Add(d);
                    }
                }
                // The new list replaces the old one in one assignment rather than being merged
                // into it.
                DefaultData.Instance.items = nitems;
                // Each loader is awaited in turn, so they run in this exact order and never at the
                // same time. An exception escaping any of them skips the rest and the true return.
                await Task.Run(() => ReadStatusHistory(100));
                await Task.Run(() => ReadConf());
                await Task.Run(() => ReadAllDetail());
                await Task.Run(() => ReadPartsWH());
                await Task.Run(() => ReadAllStaitments());
                await Task.Run(() => ReadCaseNotes());
                await Task.Run(() => ReadCaseNotesTypes());
                await Task.Run(() => ReadAllCaseParam());
                await Task.Run(() => GegCicle());

                return true;
            }
            catch (Exception)
            {
                // Any exception from the request, from parsing or from the loaders is reported as
                // this one message through the event manager. The original exception is discarded.
                EvenManager.WFEventManager.Event(null, Events.ShowError, "RenvaRa Server not available!");
            }


            return false;
        }

    }
}
