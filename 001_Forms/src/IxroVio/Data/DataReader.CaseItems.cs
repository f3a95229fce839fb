/*
 * Fetches case data from the server with multipart POST requests and maps the JSON replies onto
 * the app's case objects. ReadOneWFItem asks for a case summary and builds a WFItem from the
 * returned records. ReadAddItems downloads a compressed reply holding the case's attachments,
 * audio, estimate lines, parameters, parts, payrolls and invoices, bundles them into an AddData
 * and caches it through DefaultData.Instance.AddCaseDet. SetBtEst posts the user ids of one type,
 * taken from a case's BtEstList by GetBtEstList, and PingInternet checks reachability. Each public
 * method catches exceptions and returns a default or partial value instead of throwing.
 */
using IxroVio.Connection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data
{  
    public partial class DataReader
    {
        /// <summary>
        /// Sends "mob_readcases" with the day window from WFSettings and the single envelope id,
        /// then maps every record in result.data onto a WFItem.
        /// </summary>
        public static async Task<WFItem> ReadOneWFItem(long env_id)
        {
            // Returned unchanged when the reply has no records or when parsing throws before the
            // first record is finished, so callers get an empty WFItem rather than null.
            WFItem env = new WFItem();
            try
            {                
                MultiPostSend poster = new MultiPostSend();
                poster.AddParam("action", "mob_readcases", MultiParamType.Field);
                poster.AddParam("days", WFSettings.Instance.DaysRead.ToString(), MultiParamType.Field);
                poster.AddParam("ids", env_id.ToString(), MultiParamType.Field);
                var resp = await poster.GetResp(DefaultData._instance.URI+"/", false, 0);
                // The reply text must be a JSON object whose result.data is an array of case
                // records; anything else throws and ends in the catch below.
                var items = Newtonsoft.Json.Linq.JObject.Parse(resp)["result"]["data"];
                foreach (var item in items)
                {
                    // The "count" array is turned into an int array for the PESIC constructor; a
                    // missing "count" key makes the cast throw, which abandons the whole read.
                    int[] vi = ((IEnumerable<JToken>)item["count"]).Select(jv => (int)jv).ToArray();
                    // Unguarded Value<T>() reads need their keys to be present. Keys guarded by a
                    // null check fall back to 0 or an empty string when absent.
                    WFItem env1 = new WFItem
                    {
                        Envelope_id = item["envelope_id"].Value<long>(),
                        company_id = item["company_id"].Value<int>(),
                        claim = item["claim_number"].Value<string>(),
                        ins_name = item["ins_grp_id"].Value<string>(),
                        insurance_id = item["ins_grp_id"].Value<int>(),
                        Year = item["vehicle_production_year"].Value<int>(),
                        Make = item["vehicle_make_desc"].Value<string>(),
                        Model = item["vehicle_model"].Value<string>(),
                        Vin = item["vehicle_vin"].Value<string>(),
                        EstSystem = JSONHelper.GetString(item["est_system"]),
                        unique_id = JSONHelper.GetString(item["unique_id"]),
                        transmit_date = item["transmit_date"].Value<DateTime>(),
                        Status = item["wf_status"] != null ? item["wf_status"].Value<int>() : 0,
                        case_closed = JSONHelper.GetBool(item["case_closed"]),
                        OwnerName = JSONHelper.GetOwner(item["contacts"]),
                        plate = item["plate_number"].Value<string>(),
                        imageUrl = item["image"].Value<string>(),
                        isReview = item["is_review_invite_enabled"].Value<bool>(),
                        case_priority = item["case_priority"] != null ? item["case_priority"].Value<int>() : 0,
                        owner_user = item["owner_user"] != null ? item["owner_user"].Value<int>() : 0,
                        color_coast = item["color_coast"] != null ? item["color_coast"].Value<double>() : 0,
                        invoice_no = item["invoice_no"] != null ? item["invoice_no"].Value<string>() : "",
                        OwnerPhone = item["owner_pone"] != null ? item["owner_pone"].Value<string>() : "",
                        Email = item["owner_email"] != null ? item["owner_email"].Value<string>() : "",
                        Addr = JSONHelper.GetString(item["owner_addr"]),
                        est_name = JSONHelper.GetString(item["est_name"]),
                        EstimateFileId = JSONHelper.GetString(item["est_file_id"]),
                        pesic = new PESIC(vi),
                        BtEstList = GetBtEst(item)
                    };
                    // The optional keys below are only applied when present, so an absent key
                    // leaves the WFItem's own default in place.
                    if (item["sublets"] != null)
                    {
                        env1.SubletExist = item["sublets"].Value<bool>();
                    }
                    if (item["core_chrg"] != null)
                    {
                        env1.CoreChExist = item["core_chrg"].Value<bool>();
                    }
                    if (item["hrs"] != null)
                    {
                        // Hours arrive as text and go through WFData.TryDecimal instead of a
                        // direct decimal read.
                        env1.db_hours = WFData.TryDecimal(item["hrs"].Value<string>());
                    }
                    if (item["mod_hrs"] != null)
                    {
                        env1.mod_lb_hours = WFData.TryDecimal(item["mod_hrs"].Value<string>());
                    }
                    if (item["database_date"] != null)
                    {
                        env1.database_date = item["database_date"].Value<DateTime>();
                    }
                    if (item["create_date"] != null)
                    {
                        env1.create_date = item["create_date"].Value<DateTime>();
                    }
                    if (item["deductible"] != null)
                    {
                        double amount_d;
                        // A failed TryParse leaves amount_d at 0. For example, "150.5" stores
                        // 150.5, while a non-numeric string stores 0.
                        double.TryParse(item["deductible"].Value<string>(), out amount_d);
                        env1.deductable = amount_d;
                    }
                    if (item["env_no"] != null)
                    {
                        env1.env_no = item["env_no"].Value<string>();
                    }
                    if (item["bett_amnt"] != null)
                    {
                        double bettamount_d;
                        double.TryParse(item["bett_amnt"].Value<string>(), out bettamount_d);
                        env1.bett_amnt = bettamount_d;
                    }

                    // An unparsable drop_date falls back to create_date. That is why create_date
                    // has to be assigned above this block, or the fallback would copy an unset
                    // value.
                    if (item["drop_date"] != null)
                    {
                        DateTime drop_d;
                        if (DateTime.TryParse(item["drop_date"].Value<string>(), out drop_d))
                        {
                            env1.drop_date = drop_d;
                        } else
                        {
                            env1.drop_date = env1.create_date;
                        }
                    }
                    // customer_status is compared against two thresholds. A status of 25 sets only
                    // isCustomerFiles, 30 or more sets both flags, and unparsable text parses to 0
                    // and sets neither.
                    int int_iwf;
                    int.TryParse(item["customer_status"].Value<string>(),out int_iwf);
                    if (int_iwf >= 20)
                    {
                        env1.isCustomerFiles = true;
                    }
                    if(int_iwf >= 30)
                    {
                        env1.isCustomerWA = true;
                    }
                    bool isScanFiles;
                    // A failed TryParse leaves isScanFiles false, so any text other than a
                    // recognised boolean is treated as false.
                    bool.TryParse(item["is_scan_files"].Value<string>(), out isScanFiles);

                    env1.isScanFiles = isScanFiles;                    
                    env1.parts_received = JSONHelper.GetString(item["parts_received"]);
                    // Computed from the filled env1 and the shared status history in
                    // DefaultData.Instance.h_stat, so it runs after the other assignments.
                    env1.stat_dur = HistoryHelper.GetCurrentDuration(env1, DefaultData.Instance.h_stat);

                    // Each contact becomes an OwnerInfo. The same "contacts" token also feeds
                    // JSONHelper.GetOwner for OwnerName above.
                    foreach (var owner in item["contacts"])
                    {
                        env1.owners.Add(new OwnerInfo { Name = owner["name"].Value<string>(), cid = owner["cid"].Value<int>(), Role = owner["own_role"].Value<string>() });
                    }
                    // Each record overwrites env, so when the reply holds several records only the
                    // last one is returned.
                    env = env1;
                }

                
            }
            catch (Exception e)
            {
            }
            return env;
        }
        /// <summary>
        /// Requests "mob_readcase" with like_file and zip_resp set and reads the reply as bytes. It
        /// decompresses them with ZipHelper, decodes them as UTF-8 and reads each named section
        /// under "result". The finished AddData is cached and returned. On failure it returns
        /// whatever was built so far.
        /// </summary>
        public static async Task<AddData> ReadAddItems(long env_id)
        {
            // env_id is set up front and case_params are added directly to this object. The other
            // lists are attached only after every section has parsed.
            AddData add_data = new AddData { env_id = env_id };
            List<AddInfoItem> _list = new List<AddInfoItem>();
            List<PrecItem> plist = new List<PrecItem>();
            List<DetailItem> dlist = new List<DetailItem>();
            List<DetailItemParam> dplist = new List<DetailItemParam>();
            List<AudioItem> audioItems = new List<AudioItem>();
            List<string> clist = new List<string>();
            try
            {
                MultiPostSend poster = new MultiPostSend();
                poster.AddParam("action", "mob_readcase", MultiParamType.Field);
                poster.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                poster.AddParam("like_file", "true", MultiParamType.Field);
                poster.AddParam("zip_resp", "true", MultiParamType.Field);
                Byte[] resp = await poster.GetFile(DefaultData._instance.URI+"/", false, 180000);
                Byte[] decompressed = ZipHelper.Decompress(resp);
                // Each add_info entry becomes an AddInfoItem. All its keys are read without null
                // checks, so one missing key ends the whole read.
                var items = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["add_info"];

                foreach (var item in items)
                {
                    AddInfoItem a_info = new AddInfoItem();
                    a_info.id = item["id"].Value<int>();
                    a_info.file = item["file_name"].Value<string>();
                    a_info.prec_id = item["prec_id"].Value<int>();
                    a_info.reference = item["reference"].Value<int>();
                    a_info.note = item["note"].Value<string>();
                    a_info.type = item["type"].Value<int>();
                    a_info.env_id = item["envelope_id"].Value<long>();
                    a_info.user_id = item["user_id"].Value<int>();
                    a_info.updated = item["updated"].Value<DateTime>();
                    _list.Add(a_info);
                }

                // audio_info rows map to AudioItem. Here envelope_id is read as int, while
                // add_info reads it as long.
                var items_audio = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["audio_info"];

                foreach(var item in items_audio)
                {
                    AudioItem audio = new AudioItem { audio_id = item["audio_id"].Value<int>(),
                    envelope_id = item["envelope_id"].Value<int>(),
                    addinfo_id = item["addinfo_id"].Value<int>(),
                    filename = item["filename"].Value<string>() };
                    audioItems.Add(audio);
                }

                var items_customer = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["customer_files"];

                // Customer file names are plain strings. Each is appended to _list after the
                // add_info entries as an AddInfoItem with type 10, zero ids and an empty note.
                foreach (var item in items_customer)
                {
                    AddInfoItem a_info = new AddInfoItem();
                    a_info.id = 0;
                    a_info.file = item.Value<string>();
                    a_info.prec_id = 0;
                    a_info.reference = 0;
                    a_info.note = "";
                    a_info.type = 10;
                    _list.Add(a_info);
                }

                var items_detail = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["detail_list"];
                foreach (var item in items_detail)
                {
                    DetailItem d_item = new DetailItem();
                    d_item.envelope_id = item["envelope_id"].Value<long>();
                    d_item.line_number = ((JToken)item["line_number"]).Value<int>();
                    d_item.line_indicator = JSONHelper.GetString(item["line_indicator"]);
                    int i_ref;
                    // line_ref defaults to 1 when the key is absent or its text is not an integer.
                    // For example, "3" gives 3, and "" or "a" gives 1.
                    d_item.line_ref = item["line_ref"] != null ? int.TryParse(((JToken)item["line_ref"]).Value<string>(), out i_ref) ? i_ref : 1 : 1;
                    d_item.db_reference = ((JToken)item["db_reference"]).Value<int>();
                    d_item.est_type = item["est_type"] == null ? 0 : ((JToken)item["est_type"]).Value<int>();
                    d_item.line_description = ((JToken)item["line_description"]).Value<string>();
                    d_item.oem_number = ((JToken)item["oem_part_number"]).Value<string>();
                    d_item.parts_notyfy = ((JToken)item["parts_notify"]).Value<int>();
                    d_item.parts_notify_customer = JSONHelper.GetInt(item["parts_notify_customer"]);
                    d_item.part_type = ((JToken)item["part_type"]).Value<string>();
                    // A missing parts_qty is taken as a quantity of 1.
                    d_item.qty = item["parts_qty"] != null ? ((JToken)item["parts_qty"]).Value<int>() : 1;
                    d_item.labor_type = item["labor_type"] == null ? "" : ((JToken)item["labor_type"]).Value<string>();
                    d_item.operation_type = ((JToken)item["labor_operation"]).Value<string>();
                    d_item.labor_amount = ((JToken)item["labor_amount"]).Value<decimal>();
                    d_item.db_hours = ((JToken)item["db_hours"]).Value<decimal>();
                    d_item.db_price = ((JToken)item["db_price"]).Value<decimal>();
                    d_item.misc_amount = JSONHelper.GetDecimal(item["misc_amount"]);
                    d_item.part_dmsk_m = JSONHelper.GetDecimal(item["part_dmsk_m"]);
                    d_item.misc_sublet = JSONHelper.GetInt(item["misc_sublet"]);
                    d_item.mod_hours_j = JSONHelper.GetBool(item["labor_hours_j"]);
                    d_item.unique_sequence = JSONHelper.GetInt(item["unique_sequence"]);
                    d_item.alt_num = JSONHelper.GetString(item["alt_part_number"]);
                    d_item.who_pays = JSONHelper.GetString(item["who_pays"]);
                    // mod_lb_hours is kept as text, defaulting to "0", and parsed below with
                    // decimal.TryParse. Unparsable text also ends up as 0.
                    string mod_h = item["mod_lb_hours"] != null ? ((JToken)item["mod_lb_hours"]).Value<string>() : "0";
                    // Both tax flags default to true when the reply omits them.
                    d_item.labor_tax = item["labor_tax"] != null ? ((JToken)item["labor_tax"]).Value<bool>() : true;
                    d_item.part_tax = item["part_tax"] != null ? ((JToken)item["part_tax"]).Value<bool>() : true;

                    d_item.labor_included = JSONHelper.GetBool(item["labor_included"]);
                    decimal d_h;
                    decimal.TryParse(mod_h, out d_h);
                    d_item.mod_db_hours = d_h;
                    d_item.act_price = ((JToken)item["act_price"]).Value<decimal>();
                    dlist.Add(d_item);
                }

                var items_dparams = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["det_params"];
                foreach (var item in items_dparams)
                {
                    DetailItemParam d_item = new DetailItemParam();
                    // The envelope id comes from the method argument, not from the det_params row.
                    d_item.envelope_id = env_id;
                    d_item.db_reference = item["db_reference"].Value<int>();
                    d_item.param = item["param"].Value<string>();
                    d_item.value = item["value"].Value<string>();
                    dplist.Add(d_item);
                }

                // Case parameters go straight into add_data.case_params, so they remain on the
                // returned object even if a later section throws.
                var items_cparams = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["case_params"];
                foreach (var item in items_cparams)
                {
                    WFItemParam cparam = new WFItemParam();
                    cparam.envelope_id = env_id;
                    cparam.param = JSONHelper.GetString(item["param"]);
                    cparam.value = JSONHelper.GetString(item["value"]);
                    add_data.case_params.Add(cparam);
                }

                // Each prec_list row becomes a PrecItem with its index, code, description and
                // pictures_to_make count.
                var items_prec = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["prec_list"];
                foreach (var item in items_prec)
                {
                    PrecItem a_info = new PrecItem();
                    a_info.prec_id = item["prec_id"].Value<int>();
                    a_info.idx = item["idx"].Value<int>();
                    a_info.pictures_to_make = item["pictures_to_make"].Value<int>();
                    a_info.code = item["code"].Value<string>();
                    a_info.desc = item["desc"].Value<string>();
                    plist.Add(a_info);
                }
                // customer_files is read a second time, here as a plain string list. The same
                // names therefore appear both in clist and as type 10 entries in addList.
                var items_customer_ = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["customer_files"];
                foreach (var item in items_customer_)
                {
                    string cfile = item.Value<string>();
                    clist.Add(cfile);
                }
                // Payments and history are parsed by JSONHelper from their own sections of the
                // same decompressed reply.
                add_data.payments = JSONHelper.ParsePaymentsList(Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["payments"]);
                add_data.history = JSONHelper.ParseHistory(Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["history"]);
                add_data.addList = _list;
                add_data.audioItems = audioItems;
                add_data.plist = plist;
                add_data.dlist = dlist;
                add_data.clist = clist;
                add_data.dplist = dplist;
                List<WHPart> lparts;
                // Parts and invoices come back through out parameters and are then attached to
                // add_data.
                JSONHelper.ParseWHParts(Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["parts"], out lparts);
                add_data.parts = lparts;
                add_data.payroll = JSONHelper.GetPayRollItemDCsFull(Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["payrolls"]);
                List<WHInvoice> winvoices;
                JSONHelper.ParseWHInvoices(Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(decompressed))["result"]["invoices"],out winvoices);
                add_data.invoices = winvoices;
                // The result is cached per envelope only when every section parsed, because any
                // exception above skips this call.
                DefaultData.Instance.AddCaseDet(env_id,add_data);
                return add_data;
            }
            catch (Exception e)
            {
                // The partial result keeps env_id and any case_params already added. The list
                // fields assigned after parsing are not set on this path.
                return add_data;
            }
        }

        /// <summary>
        /// Delegates to MultiPostSend.PingInternet for the given url and turns any exception into
        /// false.
        /// </summary>
        public static async Task<bool> PingInternet(string url = "https://google.com")
        {
            try
            {
                MultiPostSend poster = new MultiPostSend();
                return await poster.PingInternet(url);
            }
            catch
            {
                return false;
            }
            
        }

        /// <summary>
        /// Posts "set_btest_user" with the envelope id, a comma-separated id list of the given
        /// type, the type, the user id and the set_user value. It returns true once the request
        /// completes without throwing; the reply content is not inspected.
        /// </summary>
        public static async Task<bool> SetBtEst(int type, WFItem item, int uid, int setted)
        {

            string list = "";
            try
            {
                // Built before the request, so an exception while reading BtEstList is caught here
                // and yields false.
                list = GetBtEstList(type, item);
                MultiPostSend poster = new MultiPostSend();
                poster.AddParam("action", "set_btest_user", MultiParamType.Field);
                poster.AddParam("envelope_id", item.Envelope_id.ToString(), MultiParamType.Field);
                poster.AddParam("list", list, MultiParamType.Field);
                poster.AddParam("type", type.ToString(), MultiParamType.Field);
                poster.AddParam("user", uid.ToString(), MultiParamType.Field);
                poster.AddParam("set_user", setted.ToString(), MultiParamType.Field);
                await poster.GetResp(DefaultData._instance.URI,false,0);
                return true;
            } catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Joins the user_id of every person in item.BtEstList whose type equals v. For example,
        /// persons (type 1, id 5), (type 2, id 7) and (type 1, id 9) with v = 1 give "5,9,", which
        /// is trimmed to "5,9".
        /// </summary>
        private static string GetBtEstList(int v, WFItem item)
        {
            string uids = "";
            foreach (Persons p in item.BtEstList)
            {
                if (p.type == v)
                {
                    uids += p.user_id.ToString()+",";
                }
            }
            // With no matching person the string stays empty and is returned as is, since
            // Substring with length -1 would throw.
            if (uids == "")
            {
                return uids;
            }
            // Drops the trailing comma added after the last id.
            return uids.Substring(0,uids.Length-1);
        }
    }

}
