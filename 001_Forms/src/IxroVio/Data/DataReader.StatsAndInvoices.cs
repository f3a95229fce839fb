/*
 * Wraps server actions for personal stats, bucket and estimate reports, work-item loading, case
 * pushes and invoices. Each method builds a form-field POST with an "action" name, sends it to
 * DefaultData's URI plus "/", and reads the JSON under result.data. The report methods GetBSTats
 * and GetESTats first call ReadItemsWork, which replaces DefaultData.Instance.workItems with
 * freshly parsed cases. Only after that do they resolve envelope ids to WFItem objects through
 * DefaultData.Instance.GetItem. Almost every method swallows exceptions and returns an empty or
 * partial result instead of throwing.
 */
using IxroVio.Connection;
using IxroVio.Connection.PartSystems;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// Fetches per-person stats for the last "days" days and flattens them into one list.
        /// </summary>
        public static async Task<List<PersStatItem>> GetPersStat(int days = 30)
        {
            var list = new List<PersStatItem>();
            try
            {
                MultiPostSend ss = new MultiPostSend();
                ss.AddParam("action", "get_pers_stat", MultiParamType.Field);
                ss.AddParam("days", days.ToString(), MultiParamType.Field);
                var jarray = JObject.Parse(await ss.GetResp(DefaultData._instance.URI + "/"));
                // result.data is read as an object whose property names are numeric keys; each
                // property holds an array of stat entries.
                foreach (var propery in jarray["result"]["data"])
                {
                    var jprop = propery.ToObject<JProperty>();
                    // A key that is not a whole number becomes 0. For example, a key "42" holding
                    // two entries yields two PersStatItem objects, both built with 42.
                    long d1 = long.TryParse(jprop.Name, out long out_value) ? out_value : 0;
                    foreach (var stat in jprop.Value)
                    {
                        var a = new PersStatItem(d1, stat);
                        list.Add(a);
                    }
                }
            }
            catch { }
            return list;
        }
        /// <summary>
        /// Builds a bucket report grouped first by ins_id and then by the resolved WFItem. Rows
        /// whose envelope id cannot be resolved are dropped.
        /// </summary>
        public static async Task<Dictionary<int, Dictionary<WFItem, BucketsReportItem>>> GetBSTats(int status_id1, DateTime d1, DateTime d2)
        {
            var list = new Dictionary<int, Dictionary<WFItem, BucketsReportItem>>();
            try
            {
                MultiPostSend ss = new MultiPostSend();
                ss.AddParam("action", "bucket_stat", MultiParamType.Field);
                ss.AddParam("stat", status_id1.ToString(), MultiParamType.Field);
                ss.AddParam("start_date", d1.ToString("yyyy-MM-dd H:mm"), MultiParamType.Field);
                ss.AddParam("end_date", d2.ToString("yyyy-MM-dd H:mm"), MultiParamType.Field);
                var st_json = await ss.GetResp(DefaultData._instance.URI + "/");
                var jarray = JObject.Parse(st_json);
                List<BucketsReportItem> slist = new List<BucketsReportItem>();
                // The day span is turned to text and parsed as an int. A whole span such as 7 days
                // gives 7, while a fractional span such as 7.5 fails the parse and uses 200. This
                // refresh runs before the GetItem lookups below, and its boolean result is not
                // checked.
                await ReadItemsWork(int.TryParse((d2 - d1).TotalDays.ToString(), out int out_t) ? out_t : 200);
                foreach (var itemk in jarray["result"]["data"])
                {
                    BucketsReportItem item = new BucketsReportItem();
                    // envelope_id and ins_id are read without null checks, so a row missing either
                    // one throws, and the outer catch ends the whole report.
                    item.envelope_id = itemk["envelope_id"].Value<long>();
                    item.ins_id = itemk["ins_id"].Value<int>();
                    // Optional numeric fields default to 0 when absent.
                    item.hrs = itemk["hrs"] != null ? itemk["hrs"].Value<double>() : 0;
                    item.mod_hrs = itemk["mod_hrs"] != null ? itemk["mod_hrs"].Value<double>() : 0;
                    item.total = itemk["total"] != null ? itemk["total"].Value<double>() : 0;
                    item.status = itemk["status"] != null ? itemk["status"].Value<int>() : 0;
                    // Each entry of the row's "list" array becomes a StatUSHistory in the item's
                    // history list.
                    foreach (var itempp in itemk["list"])
                    {
                        var itema = JsonConvert.DeserializeObject<StatUSHistory>(itempp.ToString());
                        item.List.Add(itema);
                    }
                    slist.Add(item);
                }
                foreach (var item in slist)
                {
                    // An ins_id group is created before the lookup, so a group can be left empty
                    // if none of its envelopes resolve.
                    if (!list.ContainsKey(item.ins_id))
                    {
                        list.Add(item.ins_id, new Dictionary<WFItem, BucketsReportItem>());
                    }
                    if (DefaultData.Instance.GetItem(item.envelope_id, out WFItem witem, true))
                    {
                        // Adding the same WFItem twice to one group throws, and the outer catch
                        // swallows it. The method then returns the groups filled so far.
                        list[item.ins_id].Add(witem, item);
                    }
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Builds an estimate report keyed directly by the resolved WFItem, with no grouping by
        /// ins_id.
        /// </summary>
        public static async Task<Dictionary<WFItem, EstReportItem>> GetESTats(int status_id1, DateTime d1, DateTime d2)
        {
            var list = new Dictionary<WFItem, EstReportItem>();
            try
            {
                MultiPostSend ss = new MultiPostSend();
                ss.AddParam("action", "estimate_stat", MultiParamType.Field);
                ss.AddParam("stat", status_id1.ToString(), MultiParamType.Field);
                ss.AddParam("start_date", d1.ToString("yyyy-MM-dd H:mm"), MultiParamType.Field);
                ss.AddParam("end_date", d2.ToString("yyyy-MM-dd H:mm"), MultiParamType.Field);
                var st_json = await ss.GetResp(DefaultData._instance.URI + "/");
                var jarray = JObject.Parse(st_json);
                List<EstReportItem> slist = new List<EstReportItem>();
                // Refreshes the shared work items over the requested span, using the same
                // day-count parsing and fallback of 200 as GetBSTats.
                await ReadItemsWork(int.TryParse((d2 - d1).TotalDays.ToString(), out int out_t) ? out_t : 200);
                foreach (var itemk in jarray["result"]["data"])
                {
                    EstReportItem item = new EstReportItem();
                    item.envelope_id = itemk["envelope_id"].Value<long>();
                    item.ins_id = itemk["ins_id"].Value<int>();
                    item.hrs = itemk["hrs"] != null ? itemk["hrs"].Value<double>() : 0;
                    item.mod_hrs = itemk["mod_hrs"] != null ? itemk["mod_hrs"].Value<double>() : 0;
                    item.total = itemk["total"] != null ? itemk["total"].Value<double>() : 0;
                    item.status = itemk["status"] != null ? itemk["status"].Value<int>() : 0;
                    // Unlike the bucket report, each row also needs a "details" array, which
                    // becomes DetailItem entries, as well as the "list" history array.
                    foreach (var itempp in itemk["details"])
                    {
                        var itema = JsonConvert.DeserializeObject<DetailItem>(itempp.ToString());
                        item.DetailList.Add(itema);
                    }
                    foreach (var itempp in itemk["list"])
                    {
                        var itema = JsonConvert.DeserializeObject<StatUSHistory>(itempp.ToString());
                        item.List.Add(itema);
                    }
                    slist.Add(item);
                }
                foreach (var item in slist)
                {
                    // Unresolved envelopes are skipped. A duplicate WFItem throws and ends the
                    // loop, leaving a partial dictionary.
                    if (DefaultData.Instance.GetItem(item.envelope_id, out WFItem witem, true))
                    {
                        list.Add(witem, item);
                    }
                }
            }
            catch { }
            return list;
        }
        /// <summary>
        /// Downloads the cases for the last "days" days, parses each into a WFItem, and replaces
        /// DefaultData.Instance.workItems with the new list. It returns true on success.
        /// </summary>
        public static async Task<bool> ReadItemsWork(int days)
        {
            try
            {
                // Items collect in a local list, so the shared list is swapped only after every
                // row has parsed. Any failure leaves the previous workItems untouched.
                List<WFItem> nitems = new List<WFItem>();
                MultiPostSend ss = new MultiPostSend();
                ss.AddParam("action", "mob_readcases", MultiParamType.Field);
                ss.AddParam("days", days.ToString(), MultiParamType.Field);
                var jarray = JObject.Parse(await ss.GetResp(DefaultData._instance.URI + "/"));
                foreach (var item in jarray["result"]["data"])
                {
                    // The "count" array must be present. Its values are cast to int and passed to
                    // the PESIC constructor further down.
                    int[] stat_count = item["count"].Select(jv => (int)jv).ToArray();
                    WFItem item1 = new WFItem();
                    item1.Envelope_id = item["envelope_id"].Value<long>();
                    item1.company_id = item["company_id"].Value<int>();
                    item1.claim = item["claim_number"].Value<string>();
                    // ins_name and insurance_id are both read from ins_grp_id, once as text and
                    // once as an int.
                    item1.ins_name = item["ins_grp_id"].Value<string>();
                    item1.insurance_id = item["ins_grp_id"].Value<int>();
                    item1.Year = item["vehicle_production_year"].Value<int>();
                    item1.Make = item["vehicle_make_desc"].Value<string>();
                    item1.Model = item["vehicle_model"].Value<string>();
                    item1.Vin = item["vehicle_vin"].Value<string>();
                    item1.EstSystem = JSONHelper.GetString(item["est_system"]);
                    item1.unique_id = JSONHelper.GetString(item["unique_id"]);
                    item1.OwnerPhone = item["owner_pone"] != null ? item["owner_pone"].Value<string>() : "";
                    item1.Email = item["owner_email"] != null ? item["owner_email"].Value<string>() : "";
                    item1.Addr = JSONHelper.GetString(item["owner_addr"]);
                    // transmit_date, plate_number, is_review_invite_enabled, image,
                    // customer_status and is_scan_files are read without null checks. If any one
                    // of them is missing, the whole load fails.
                    item1.transmit_date = item["transmit_date"].Value<DateTime>();
                    item1.case_priority = item["case_priority"] != null ? item["case_priority"].Value<int>() : 0;
                    item1.Status = item["wf_status"] != null ? item["wf_status"].Value<int>() : 0;
                    item1.OwnerName = JSONHelper.GetOwner(item["contacts"]);
                    item1.plate = item["plate_number"].Value<string>();
                    item1.isReview = item["is_review_invite_enabled"].Value<bool>();
                    item1.imageUrl = item["image"].Value<string>();
                    item1.owner_user = item["owner_user"] != null ? item["owner_user"].Value<int>() : 0;
                    item1.invoice_no = item["invoice_no"] != null ? item["invoice_no"].Value<string>() : "";
                    item1.color_coast = item["color_coast"] != null ? item["color_coast"].Value<double>() : 0;
                    if (item["sublets"] != null)
                    {
                        item1.SubletExist = item["sublets"].Value<bool>();
                    }
                    if (item["core_chrg"] != null)
                    {
                        item1.CoreChExist = item["core_chrg"].Value<bool>();
                    }
                    if (item["hrs"] != null)
                    {
                        item1.db_hours = WFData.TryDecimal(item["hrs"].Value<string>());
                    }
                    if (item["mod_hrs"] != null)
                    {
                        item1.mod_lb_hours = WFData.TryDecimal(item["mod_hrs"].Value<string>());
                    }
                    if (item["database_date"] != null)
                    {
                        item1.database_date = item["database_date"].Value<DateTime>();
                    }
                    if (item["create_date"] != null)
                    {
                        item1.create_date = item["create_date"].Value<DateTime>();
                    }
                    if (item["deductible"] != null)
                    {
                        // A deductible that is present but not numeric leaves ded at 0, so
                        // deductable becomes 0.
                        double.TryParse(item["deductible"].Value<string>(), out double ded);
                        item1.deductable = ded;
                    }
                    if (item["env_no"] != null)
                    {
                        item1.env_no = item["env_no"].Value<string>();
                    }
                    if (item["bett_amnt"] != null)
                    {
                        double.TryParse(item["bett_amnt"].Value<string>(), out double ded);
                        item1.bett_amnt = ded;
                    }
                    // A drop_date that is present but unparsable falls back to create_date. This
                    // relies on create_date having been set a few lines earlier, so the order of
                    // those steps matters.
                    if (item["drop_date"] != null)
                    {
                        if (DateTime.TryParse(item["drop_date"].Value<string>(), out DateTime drop_date))
                        {
                            item1.drop_date = drop_date;
                        }
                        else
                        {
                            item1.drop_date = item1.create_date;
                        }
                    }
                    item1.EstimateFileId = JSONHelper.GetString(item["est_file_id"]);
                    item1.est_name = JSONHelper.GetString(item["est_name"]);
                    item1.pesic = new PESIC(stat_count);
                    item1.BtEstList = GetBtEst(item);
                    // customer_status is parsed from text, and a failed parse gives 0. Values from
                    // 20 upward set isCustomerFiles, and values from 30 upward also set
                    // isCustomerWA. For example, 25 sets only isCustomerFiles, while 30 sets both.
                    int.TryParse(item["customer_status"].Value<string>(), out int custstatus);
                    if (custstatus >= 20)
                    {
                        item1.isCustomerFiles = true;
                    }
                    if (custstatus >= 30)
                    {
                        item1.isCustomerWA = true;
                    }
                    // Only the text "true" or "false", in any letter case, parses. Anything else
                    // leaves isScanFiles false.
                    bool.TryParse(item["is_scan_files"].Value<string>(), out bool isscan);
                    item1.isScanFiles = isscan;
                    item1.parts_received = JSONHelper.GetString(item["parts_received"]);
                    // The current duration is computed from the partly filled item and
                    // DefaultData's h_stat. It therefore sees every field assigned above it, but
                    // not the owners list added below.
                    item1.stat_dur = HistoryHelper.GetCurrentDuration(item1, DefaultData.Instance.h_stat);
                    foreach (var itemp in item["contacts"])
                    {
                        // Each contact must have name, cid and own_role. These go into owners,
                        // separately from OwnerName, which was taken from the same contacts array
                        // earlier.
                        var owner = new OwnerInfo() { Name = itemp["name"].Value<string>(), cid = itemp["cid"].Value<int>(), Role = itemp["own_role"].Value<string>() };
                        item1.owners.Add(owner);
                    }
                    nitems.Add(item1);
                }
                DefaultData.Instance.workItems = nitems;
                return true;

            }
            catch (Exception)
            {
                // On failure the code sets LoadItems on Loads.INS and raises a ShowError event
                // instead of throwing, then reports false.
                Loads.INS.LoadItems = true;
                WFEventManager.Event(null, Events.ShowError, "RenvaRa Server not available!");
                return false;
            }
        }
        /// <summary>
        /// Sends a freeze request for one envelope, recording the current session user and an
        /// optional comment. The parsed response is discarded.
        /// </summary>
        public static async Task SetCaseDifferenceFreeze(long envelope_id, string comment = "")
        {
            try
            {
                MultiPostSend ss = new MultiPostSend();
                ss.AddParam("action", "set_case_diff_freeze", MultiParamType.Field);
                ss.AddParam("envelope_id", envelope_id.ToString(), MultiParamType.Field);
                // act_user comes from the session, so a user must be set in SessionInfo before
                // this is called.
                ss.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                ss.AddParam("comment", comment, MultiParamType.Field);
                var jarray = JObject.Parse(await ss.GetResp(DefaultData._instance.URI + "/"));
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Asks the server to push a case by envelope id. Because the method is async void, callers
        /// cannot await it or learn whether it succeeded, and every exception is swallowed inside.
        /// </summary>
        public static async void PushCaseToCCC(long envelope_id)
        {
            try
            {
                MultiPostSend ss = new MultiPostSend();
                ss.AddParam("action", "push_case_to_ccc", MultiParamType.Field);
                ss.AddParam("envelope_id", envelope_id.ToString(), MultiParamType.Field);
                var jarray = JObject.Parse(await ss.GetResp(DefaultData._instance.URI + "/"));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Loads invoices with their line items. On error it returns the invoices gathered before
        /// the failure.
        /// </summary>
        public static async Task<List<PartSysInvoice>> GetKeystone()
        {
            var det = new List<PartSysInvoice>();
            try
            {
                MultiPostSend ss = new MultiPostSend();
                ss.AddParam("action", "get_keystone_inv", MultiParamType.Field);
                var jarray = JObject.Parse(await ss.GetResp(DefaultData._instance.URI + "/"));
                foreach (var item in jarray["result"]["data"])
                {
                    var a = new PartSysInvoice();
                    a.inv_no = item["inv_no"].Value<string>();
                    a.order_no = item["order_no"].Value<string>();
                    a.ro_no = item["ro_no"].Value<string>();
                    a.date = item["date"].Value<DateTime>();
                    // The numeric Status is reduced to two values: anything above 0 maps to 1 and
                    // anything else maps to 0. For example, 3 becomes 1 and -1 becomes 0.
                    a.Status = (PartSysInvoiceStatus)(item["Status"].Value<int>() > 0 ? 1 : 0);
                    foreach (var item2 in item["Items"])
                    {
                        var b = new PartSysInvItem();
                        b.desc = item2["desc"].Value<string>();
                        b.oem = item2["oem"].Value<string>();
                        // price, list and net are read as decimal, and qty as int. A missing field
                        // throws, which stops the whole load.
                        b.price = item2["price"].Value<decimal>();
                        b.qty = item2["qty"].Value<int>();
                        b.list = item2["list"].Value<decimal>();
                        b.net = item2["net"].Value<decimal>();
                        a.Items.Add(b);
                    }
                    det.Add(a);
                }
                return det;
            }
            catch (Exception)
            {
                return det;
            }
        }
        /// <summary>
        /// Deletes an invoice on behalf of the session user. It returns the server's true/false
        /// result along with any statements the server sends back.
        /// </summary>
        public static async Task<WHStaitmentResp> DeleteInvoice(long inv)
        {
            bool res = false;
            WHStaitmentResp respx = new WHStaitmentResp();
            List<WHStaitment> stList = new List<WHStaitment>();
            try
            {
                MultiPostSend ss = new MultiPostSend();
                ss.AddParam("action", "del_invoices", MultiParamType.Field);
                ss.AddParam("id", inv.ToString(), MultiParamType.Field);
                ss.AddParam("user_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                var jarray = JObject.Parse(await ss.GetResp(DefaultData._instance.URI + "/"));
                // If result.data is not a boolean the call throws, and res stays false.
                res = jarray["result"]["data"].Value<bool>();
                // Statements are collected only when result.st reads as true and result.staitments
                // is a JSON array. Otherwise the list stays empty.
                if (JSONHelper.GetBool(jarray["result"]["st"]))
                {
                    if (jarray["result"]["staitments"] !=null && jarray["result"]["staitments"] is JArray ja1)
                    {
                        foreach (var it in jarray["result"]["staitments"])
                        {
                            var wh = new WHStaitment(it);
                            stList.Add(wh);
                        }
                    }
                }
                // staitments is assigned only if every earlier step succeeded. After an exception
                // it keeps whatever value a new WHStaitmentResp starts with.
                respx.staitments = stList;
            }
            catch (Exception)
            {
            }
            // del_res is set outside the try, so it is always filled in, and is false whenever the
            // request or parse failed.
            respx.del_res = res;
            return respx;
        }
        /// <summary>
        /// Creates or updates an invoice and returns the id from result.data. It returns 0 if any
        /// step fails.
        /// </summary>
        public static async Task<int> SaveInvoice(WHInvoice inv, int upay = 0)
        {
            int id = 0;
            try
            {
                MultiPostSend ss = new MultiPostSend();
                ss.AddParam("action", "save_invoice", MultiParamType.Field);
                ss.AddParam("id", inv.id.ToString(), MultiParamType.Field);
                ss.AddParam("envelope_id", inv.envelope_id.ToString(), MultiParamType.Field);
                ss.AddParam("company_id", inv.company_id.ToString(), MultiParamType.Field);
                ss.AddParam("inv_no", inv.inv_no.ToString(), MultiParamType.Field);
                ss.AddParam("ro_num", inv.ro_num.ToString(), MultiParamType.Field);
                // Both dates are sent as year-month-day with no time part.
                ss.AddParam("date_invoice", inv.date_invoice.ToString("yyyy-MM-dd"), MultiParamType.Field);
                ss.AddParam("date_shipped", inv.date_shipped.ToString("yyyy-MM-dd"), MultiParamType.Field);
                // parts, freight, tax and total use the default ToString, so their text follows
                // the current culture's number format.
                ss.AddParam("parts", inv.parts.ToString(), MultiParamType.Field);
                ss.AddParam("freight", inv.freight.ToString(), MultiParamType.Field);
                ss.AddParam("tax", inv.tax.ToString(), MultiParamType.Field);
                ss.AddParam("total", inv.total.ToString(), MultiParamType.Field);
                ss.AddParam("vendor_id", inv.vendor_id.ToString(), MultiParamType.Field);
                ss.AddParam("f_status", inv.f_status.ToString(), MultiParamType.Field);
                ss.AddParam("is_fixed", inv.is_fixed.ToString(), MultiParamType.Field);
                ss.AddParam("who_pay", inv.who_pay.ToString(), MultiParamType.Field);
                // upay defaults to 0, which sends pay_user as 0 when no paying user is given.
                ss.AddParam("pay_user", upay.ToString(), MultiParamType.Field);
                // The line items are sent as a single JSON string field, not as separate form
                // fields.
                ss.AddParam("items", JsonConvert.SerializeObject(inv.Items), MultiParamType.Field);
                ss.AddParam("user_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                // The session user id is sent twice, once as user_id and once as act_user.
                ss.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                var jarray = JObject.Parse(await ss.GetResp(DefaultData._instance.URI + "/"));
                id = jarray["result"]["data"].Value<int>();
            }
            catch (Exception)
            {
            }
            return id;
        }
    }
}
