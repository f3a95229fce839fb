/*
 * Static helpers that exchange data with the server through MultiPostSend. Each one builds a form
 * post with an "action" field plus named fields, awaits the reply from either DefaultData's URI
 * (with "/" appended) or its SURI, and usually parses the reply as JSON. Read methods turn the
 * reply into WFItem, GMapAddrObj, PartInvoicePars or a raw JObject. Write methods send case,
 * estimate-line, schedule and payroll data and report the outcome as a bool, an int or the object
 * passed in. Every method catches exceptions and returns a fallback value (an empty list, false,
 * 0, the input, an empty JObject or null), so callers must check that value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Connection;
using IxroVio.Data.GMapData;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// Fetches one case with action "mob_readcases" and one_item set to id, then walks
        /// result.data until an entry's envelope_id equals id. It maps that entry into a WFItem and
        /// stops, so the list holds zero or one item. Any exception, including a missing required
        /// key, raises a ShowError event and returns the list, which is still empty because the add
        /// is the last step before the break.
        /// </summary>
        public static async Task<List<WFItem>> OldReadItemsEdit(long id)
        {
            // The list is created before the try, so both the success path and the failure path
            // return a list and never null.
            List<WFItem> nitems = new List<WFItem>();

            try
            {
                MultiPostSend post = new MultiPostSend();

                post.AddParam("action", "mob_readcases", MultiParamType.Field);
                post.AddParam("one_item", id.ToString(), MultiParamType.Field);

                // Case endpoints use URI with a trailing slash; OCR, geocoding and payroll calls
                // below use SURI instead.
                string resp = await post.GetResp(DefaultData._instance.URI + "/");

                JObject jo = JObject.Parse(resp);
                foreach (var v in jo["result"]["data"])
                {
                    // "count" is read for every entry, before the id check, so an entry whose
                    // count is missing or holds non-integer values throws and ends the whole read.
                    int[] co = v["count"].Select(jv => (int)jv).ToArray();

                    WFItem wfi = new WFItem();
                    // Required keys such as this one are read with Value<T> directly, so an absent
                    // key throws and drops into the catch.
                    long iid = v["envelope_id"].Value<long>();
                    if (id == iid)
                    {
                        wfi.Envelope_id = iid;
                        wfi.company_id = v["company_id"].Value<int>();
                        wfi.claim = v["claim_number"].Value<string>();
                        wfi.ins_name = v["ins_grp_id"].Value<string>();
                        wfi.insurance_id = v["ins_grp_id"].Value<int>();
                        wfi.Year = v["vehicle_production_year"].Value<int>();
                        wfi.Make = v["vehicle_make_desc"].Value<string>();
                        wfi.Model = v["vehicle_model"].Value<string>();
                        wfi.Vin = v["vehicle_vin"].Value<string>();
                        wfi.EstSystem = JSONHelper.GetString(v["est_system"]);
                        wfi.unique_id = JSONHelper.GetString(v["unique_id"]);

                        // Optional keys are checked for null first and get an empty string or 0
                        // when absent, instead of throwing.
                        wfi.OwnerPhone = (v["owner_pone"] == null) ? "" : v["owner_pone"].Value<string>();
                        wfi.Email = (v["owner_email"] == null) ? "" : v["owner_email"].Value<string>();
                        wfi.Addr = JSONHelper.GetString(v["owner_addr"]);

                        wfi.transmit_date = v["transmit_date"].Value<DateTime>();
                        wfi.case_priority = (v["case_priority"] == null) ? 0 : v["case_priority"].Value<int>();
                        wfi.Status = (v["wf_status"] == null) ? 0 : v["wf_status"].Value<int>();
                        wfi.case_closed = JSONHelper.GetBool(v["case_closed"]);
                        // OwnerName comes from the first contact, so an empty contacts array
                        // throws here; all contacts are added again to owners at the end of the
                        // loop body.
                        wfi.OwnerName = v["contacts"][0]["name"].Value<string>();
                        wfi.plate = v["plate_number"].Value<string>();
                        wfi.isReview = v["is_review_invite_enabled"].Value<bool>();
                        wfi.imageUrl = v["image"].Value<string>();
                        wfi.owner_user = (v["owner_user"] == null) ? 0 : v["owner_user"].Value<int>();
                        wfi.invoice_no = (v["invoice_no"] == null) ? "" : v["invoice_no"].Value<string>();
                        wfi.color_coast = (v["color_coast"] == null) ? 0 : v["color_coast"].Value<double>();

                        // When sublets or core_chrg is absent, the flag keeps whatever value
                        // WFItem gives it by default.
                        if (v["sublets"] != null)
                        {
                            wfi.SubletExist = (v["sublets"].Value<bool>());
                        }
                        if (v["core_chrg"] != null)
                        {
                            wfi.CoreChExist = (v["core_chrg"].Value<bool>());
                        }

                        if (v["hrs"] != null)
                        {
                            // Hours arrive as strings and are converted through WFData.TryDecimal
                            // rather than read as numbers.
                            wfi.db_hours = WFData.TryDecimal(v["hrs"].Value<string>());
                        }
                        if (v["mod_hrs"] != null)
                        {
                            wfi.mod_lb_hours = WFData.TryDecimal(v["mod_hrs"].Value<string>());
                        }

                        if (v["database_date"] != null)
                        {
                            wfi.database_date = v["database_date"].Value<DateTime>();
                        }

                        if (v["create_date"] != null)
                        {
                            wfi.create_date = v["create_date"].Value<DateTime>();
                        }


                        if (v["deductible"] != null)
                        {
                            // If TryParse fails, ded is 0, so an unparseable deductible is stored
                            // as 0; an absent key leaves deductable untouched.
                            double.TryParse(v["deductible"].Value<string>(), out double ded);
                            wfi.deductable = ded;
                        }

                        if (v["env_no"] != null)
                        {
                            wfi.env_no = v["env_no"].Value<string>();
                        }

                        if (v["bett_amnt"] != null)
                        {
                            double.TryParse(v["bett_amnt"].Value<string>(), out double bett);
                            wfi.bett_amnt = bett;
                        }

                        // The fallback below copies create_date, which is set above only when that
                        // key exists, so this block must stay after the create_date block.
                        if (v["drop_date"] != null)
                        {
                            // A present but unparseable drop_date, for example an empty string, is
                            // replaced by create_date instead of being left unset.
                            if (DateTime.TryParse(v["drop_date"].Value<string>(), out DateTime dtdrop))
                            {
                                wfi.drop_date = dtdrop;
                            }
                            else
                            {
                                wfi.drop_date = wfi.create_date;
                            }
                        }

                        wfi.EstimateFileId = JSONHelper.GetString(v["est_file_id"]);
                        wfi.est_name = JSONHelper.GetString(v["est_name"]);
                        wfi.pesic = new PESIC(co);
                        wfi.BtEstList = GetBtEst(v);
                        // customer_status sets two flags in steps: 25 sets only isCustomerFiles,
                        // 30 or more sets both, and below 20 or non-numeric sets neither. A
                        // missing key throws before the parse.
                        if(int.TryParse(v["customer_status"].Value<string>(), out int cusfile))
                        {
                            if(cusfile >= 20)
                            {
                                wfi.isCustomerFiles = true;
                            }
                            if (cusfile >= 30)
                            {
                                wfi.isCustomerWA = true;
                            }
                        }

                        // bool.TryParse accepts only "true" or "false" in any letter case, so "1"
                        // or "yes" gives false.
                        bool.TryParse(v["is_scan_files"].Value<string>(), out bool scanfiles);
                        wfi.isScanFiles = scanfiles;
                        
                        
                        wfi.parts_received = JSONHelper.GetString(v["parts_received"]);

                        // The duration is computed last, after status and dates are filled in,
                        // because it is derived from the finished wfi and the shared h_stat
                        // history.
                        wfi.stat_dur = HistoryHelper.GetCurrentDuration(wfi, DefaultData.Instance.h_stat);

                        // Each contact becomes an OwnerInfo; a contact missing cid or own_role
                        // throws and ends the read with an empty result.
                        foreach (var cont in v["contacts"])
                        {
                            wfi.owners.Add(new OwnerInfo()
                            {
                                Name = cont["name"].Value<string>(),
                                cid = cont["cid"].Value<int>(),
                                Role = cont["own_role"].Value<string>()
                            });
                        }
                        nitems.Add(wfi);
                        // Envelope ids are treated as unique, so scanning stops at the first
                        // match.
                        break;
                    }
                    
                }
                return nitems;
            }
            catch (Exception e)
            {
                WFEventManager.Event(null, Events.ShowError, "RenvaRa Server not available!");
                return nitems;
            }

        }

        /// <summary>
        /// Serializes the whole dictionary to JSON and posts it as the "data" field to SURI. It
        /// returns true as soon as the reply parses as a JSON object; the reply's contents are not
        /// checked. Network or parse failures return false.
        /// </summary>
        public static async Task<bool> SendPayReports(Dictionary<int, List<PayRollItem>> li)
        {
            try
            {
                MultiPostSend post = new MultiPostSend();
                string str = JsonConvert.SerializeObject(li);
                post.AddParam("action", "send_payroll_reports", MultiParamType.Field);
                post.AddParam("data", JsonConvert.SerializeObject(li), MultiParamType.Field);
                string resp = await post.GetResp(DefaultData._instance.SURI);
                JObject jo = JObject.Parse(resp);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends action "delete_custom_line" with est_type fixed at 1, then removes the same line
        /// locally through DeleteEstLine with type 1. The local delete runs only after the reply
        /// parses, so a failed request leaves local data unchanged. It returns result.data parsed
        /// as an int, and 0 on non-numeric data or any failure, so 0 cannot tell a failure apart
        /// from a server reply of 0.
        /// </summary>
        public static async Task<int> DeleteCustomDetail(long env_id, int db_ref)
        {
            try
            {
                List<WFItem> nitems = new List<WFItem>();
                MultiPostSend post = new MultiPostSend();

                post.AddParam("action", "delete_custom_line", MultiParamType.Field);
                post.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                post.AddParam("est_type", "1", MultiParamType.Field);
                post.AddParam("db_reference", db_ref.ToString(), MultiParamType.Field);

                string resp = await post.GetResp(DefaultData._instance.URI + "/");
                JObject jo = JObject.Parse(resp);
                DefaultData.Instance.DeleteEstLine(env_id, db_ref, 1);
                int.TryParse(jo["result"]["data"].Value<string>(), out int respInt);
                return respInt;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Posts every field of the detail as a string under action "save_custom_line". It returns
        /// result.data parsed as an int, or 0 when that is not numeric or anything throws.
        /// </summary>
        public static async Task<int> SaveCustomDetail(CustomDetail detail, bool atdb)
        {
            try
            {
                List<WFItem> nitems = new List<WFItem>();
                MultiPostSend post = new MultiPostSend();

                post.AddParam("action", "save_custom_line", MultiParamType.Field);
                // bool.ToString sends "True" or "False" with a capital first letter.
                post.AddParam("add_to_db", atdb.ToString(), MultiParamType.Field);
                post.AddParam("envelope_id", detail.envelope_id.ToString(), MultiParamType.Field);
                // Each field goes through ToString, so a null string field throws before anything
                // is sent and the method returns 0. Numbers are formatted with the current
                // culture, so the decimal separator follows the machine's settings.
                post.AddParam("line_description", detail.line_description.ToString(), MultiParamType.Field);
                post.AddParam("part_type", detail.part_type.ToString(), MultiParamType.Field);
                post.AddParam("oem_part_number", detail.oem_part_number.ToString(), MultiParamType.Field);
                post.AddParam("who_pays", detail.who_pays.ToString(), MultiParamType.Field);
                post.AddParam("mod_labor_ty", detail.mod_labor_ty.ToString(), MultiParamType.Field);
                post.AddParam("labor_operation", detail.labor_operation.ToString(), MultiParamType.Field);
                post.AddParam("line_indicator", detail.line_indicator.ToString(), MultiParamType.Field);
                post.AddParam("line_number", detail.line_number.ToString(), MultiParamType.Field);
                post.AddParam("est_type", detail.est_type.ToString(), MultiParamType.Field);
                post.AddParam("line_reference", detail.line_reference.ToString(), MultiParamType.Field);
                post.AddParam("db_reference", detail.db_reference.ToString(), MultiParamType.Field);
                post.AddParam("unique_sequence", detail.unique_sequence.ToString(), MultiParamType.Field);
                post.AddParam("glass_flag", detail.glass_flag.ToString(), MultiParamType.Field);
                post.AddParam("part_quantity", detail.part_quantity.ToString(), MultiParamType.Field);
                post.AddParam("db_price", detail.db_price.ToString(), MultiParamType.Field);
                post.AddParam("act_price", detail.act_price.ToString(), MultiParamType.Field);
                post.AddParam("db_hours", detail.db_hours.ToString(), MultiParamType.Field);
                post.AddParam("mod_lb_hours", detail.mod_lb_hours.ToString(), MultiParamType.Field);
                post.AddParam("labor_amount", detail.labor_amount.ToString(), MultiParamType.Field);
                post.AddParam("misc_amount", detail.misc_amount.ToString(), MultiParamType.Field);
                post.AddParam("tax", detail.tax.ToString(), MultiParamType.Field);

                string resp = await post.GetResp(DefaultData._instance.URI + "/");
                JObject jo = JObject.Parse(resp);

                int.TryParse(jo["result"]["data"].Value<string>(), out int res);

                return res;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// del picks action "del_custom_line_db" or "edit_custom_line_db". Both send the same field
        /// set as SaveCustomDetail except add_to_db. The same detail instance is returned unchanged
        /// on success and on failure, so the return value says nothing about the outcome.
        /// </summary>
        public static async Task<CustomDetail> EditCustomDetail(CustomDetail detail, bool del = false)
        {
            try
            {
                List<WFItem> nitems = new List<WFItem>();
                MultiPostSend post = new MultiPostSend();
                if (del)
                {
                    post.AddParam("action", "del_custom_line_db", MultiParamType.Field);
                }
                else
                {
                    post.AddParam("action", "edit_custom_line_db", MultiParamType.Field);
                }

                post.AddParam("envelope_id", detail.envelope_id.ToString(), MultiParamType.Field);
                post.AddParam("line_description", detail.line_description.ToString(), MultiParamType.Field);
                post.AddParam("part_type", detail.part_type.ToString(), MultiParamType.Field);
                post.AddParam("oem_part_number", detail.oem_part_number.ToString(), MultiParamType.Field);
                post.AddParam("mod_labor_ty", detail.mod_labor_ty.ToString(), MultiParamType.Field);
                post.AddParam("who_pays", detail.who_pays.ToString(), MultiParamType.Field);
                post.AddParam("labor_operation", detail.labor_operation.ToString(), MultiParamType.Field);
                post.AddParam("line_indicator", detail.line_indicator.ToString(), MultiParamType.Field);
                post.AddParam("line_number", detail.line_number.ToString(), MultiParamType.Field);
                post.AddParam("est_type", detail.est_type.ToString(), MultiParamType.Field);
                post.AddParam("line_reference", detail.line_reference.ToString(), MultiParamType.Field);
                post.AddParam("db_reference", detail.db_reference.ToString(), MultiParamType.Field);
                post.AddParam("unique_sequence", detail.unique_sequence.ToString(), MultiParamType.Field);
                post.AddParam("glass_flag", detail.glass_flag.ToString(), MultiParamType.Field);
                post.AddParam("part_quantity", detail.part_quantity.ToString(), MultiParamType.Field);
                post.AddParam("db_price", detail.db_price.ToString(), MultiParamType.Field);
                post.AddParam("act_price", detail.act_price.ToString(), MultiParamType.Field);
                post.AddParam("db_hours", detail.db_hours.ToString(), MultiParamType.Field);
                post.AddParam("mod_lb_hours", detail.mod_lb_hours.ToString(), MultiParamType.Field);
                post.AddParam("labor_amount", detail.labor_amount.ToString(), MultiParamType.Field);
                post.AddParam("misc_amount", detail.misc_amount.ToString(), MultiParamType.Field);
                post.AddParam("tax", detail.tax.ToString(), MultiParamType.Field);

                string resp = await post.GetResp(DefaultData._instance.URI + "/");
                // The post object is released before parsing; the only use of the reply is that it
                // must parse as JSON, or the catch runs.
                post = null;
                JObject jo = JObject.Parse(resp);

                return detail;
            }
            catch
            {
                return detail;
            }
        }

        /// <summary>
        /// del chooses "delete_sc_items" or "save_sc_items", and every field is sent in both cases.
        /// It returns true once the reply parses as JSON, and false if a field is null, the request
        /// fails or the reply is not JSON.
        /// </summary>
        public static async Task<bool> SaveSchItemNew(ScheduleItem detail, bool del = false)
        {
            try
            {
                List<WFItem> nitems = new List<WFItem>();
                MultiPostSend post = new MultiPostSend();
                if (del)
                {
                    post.AddParam("action", "delete_sc_items", MultiParamType.Field);
                }
                else
                {
                    post.AddParam("action", "save_sc_items", MultiParamType.Field);
                }


                post.AddParam("id", detail.id.ToString(), MultiParamType.Field);
                post.AddParam("envelope_id", detail.envelope_id.ToString(), MultiParamType.Field);
                post.AddParam("sc_type", detail.sc_type.ToString(), MultiParamType.Field);
                post.AddParam("lat", detail.lat.ToString(), MultiParamType.Field);
                post.AddParam("lon", detail.lon.ToString(), MultiParamType.Field);
                post.AddParam("address", detail.address.ToString(), MultiParamType.Field);
                post.AddParam("env_no", detail.env_no.ToString(), MultiParamType.Field);
                post.AddParam("vehicle", detail.vehicle.ToString(), MultiParamType.Field);
                // The date is sent as the number produced by GetUnixTime, not as a formatted date
                // string.
                post.AddParam("date", detail.date.GetUnixTime().ToString(), MultiParamType.Field);
                post.AddParam("duration", detail.duration.ToString(), MultiParamType.Field);
                post.AddParam("bucket", detail.bucket.ToString(), MultiParamType.Field);
                // assignees and data are sent through their own ToString, so the server receives
                // whatever text those types produce.
                post.AddParam("assignees", detail.assignees.ToString(), MultiParamType.Field);
                post.AddParam("data", detail.data.ToString(), MultiParamType.Field);

                string resp = await post.GetResp(DefaultData._instance.URI + "/");
                post = null;
                JObject jo = JObject.Parse(resp);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Uploads the given bytes as the file field "img" and returns the whole parsed reply. On
        /// failure it returns a new empty JObject rather than null, so callers must check for
        /// missing keys, not for null.
        /// </summary>
        public static async Task<JObject> GetOCRData(String filename, byte[] content)
        {
            JObject jo = new JObject();
            try
            {
                MultiPostSend post = new MultiPostSend();
                post.AddParam("action", "get_ocr_data", MultiParamType.Field);
                post.AddParam("type", "data", MultiParamType.Field);
                post.AddParam("img", filename, MultiParamType.File, content);
                string resp = await post.GetResp(DefaultData._instance.SURI);
                JObject oret = JObject.Parse(resp);
                return oret;
            }
            catch
            { }
            return jo;
        }

        /// <summary>
        /// Geocodes an address through action "get_latlon". It reads formatted_address and the
        /// lat/lng of the first entry in data.json.results. Parsed is set to true only after all
        /// three values are read, so an empty results array (index 0 throws), a network error or
        /// bad JSON returns an object whose Parsed was never set to true.
        /// </summary>
        public static async Task<GMapAddrObj> GetLatLonAddr(string addr)
        {
            GMapAddrObj res = new GMapAddrObj();
            JObject jo = new JObject();
            try
            {
                MultiPostSend post = new MultiPostSend();
                post.AddParam("action", "get_latlon", MultiParamType.Field);
                post.AddParam("address", addr, MultiParamType.Field);
                string resp = await post.GetResp(DefaultData._instance.SURI);
                JObject oret = JObject.Parse(resp);
                res.formatted_address = JSONHelper.GetString(oret["data"]["json"]["results"][0]["formatted_address"]);
                res.lat = JSONHelper.GetDouble(oret["data"]["json"]["results"][0]["geometry"]["location"]["lat"]);
                res.lon = JSONHelper.GetDouble(oret["data"]["json"]["results"][0]["geometry"]["location"]["lng"]);
                res.Parsed = true;
                return res;
            }
            catch
            { }
            return res;
        }

        /// <summary>
        /// Reverse lookup through action "get_addr_latlon". It reads the same reply shape as
        /// GetLatLonAddr and follows the same rule that Parsed becomes true only on full success.
        /// </summary>
        public static async Task<GMapAddrObj> GetAddrLatLonAddr(double lat, double lon)
        {
            GMapAddrObj res = new GMapAddrObj();
            JObject jo = new JObject();
            try
            {
                MultiPostSend post = new MultiPostSend();
                post.AddParam("action", "get_addr_latlon", MultiParamType.Field);
                // double.ToString uses the current culture, so on machines whose decimal separator
                // is a comma the coordinates are sent with a comma.
                post.AddParam("lat", lat.ToString(), MultiParamType.Field);
                post.AddParam("lon", lon.ToString(), MultiParamType.Field);
                string resp = await post.GetResp(DefaultData._instance.SURI);

                JObject oret = JObject.Parse(resp);
                res.formatted_address = JSONHelper.GetString(oret["data"]["json"]["results"][0]["formatted_address"]);
                res.lat = JSONHelper.GetDouble(oret["data"]["json"]["results"][0]["geometry"]["location"]["lat"]);
                res.lon = JSONHelper.GetDouble(oret["data"]["json"]["results"][0]["geometry"]["location"]["lng"]);
                res.Parsed = true;
                return res;
            }
            catch
            { }
            return res;
        }

        /// <summary>
        /// Reads the file, uploads it as "img" with the same OCR action as the byte-array overload,
        /// and wraps the reply's "data" node in a PartInvoicePars. It awaits that object's Load
        /// before returning it. Any failure, such as a missing file, a network error, bad JSON or a
        /// throwing Load, returns null.
        /// </summary>
        public static async Task<PartInvoicePars> GetOCRData(FileInfo fn)
        {
            try
            {
                using (FileStream fs = new FileStream(fn.FullName, FileMode.Open, System.IO.FileAccess.Read))
                {
                    Byte[] data = File.ReadAllBytes(fn.FullName);
                    fs.Read(data, 0, Convert.ToInt32(fs.Length));
                    MultiPostSend post = new MultiPostSend();
                    post.AddParam("action", "get_ocr_data", MultiParamType.Field);
                    post.AddParam("type", "data", MultiParamType.Field);
                    post.AddParam("img", fn.Name, MultiParamType.File, data);
                    // The stream is closed before the network call is awaited, so the file is not
                    // held open for the length of the request.
                    fs.Close();
                    string resp = await post.GetResp(DefaultData._instance.SURI);
                    JObject oret = JObject.Parse(resp);
                    // The object is returned only after Load completes, so callers receive it
                    // already loaded.
                    PartInvoicePars pic = new PartInvoicePars(oret["data"]);
                    await pic.Load();
                    return pic;
                }
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Sends action "edit_case" with only envelope_id and owner_user. The reply is never
        /// parsed, so any reply that arrives counts as success; false comes only from an exception
        /// while building or sending the request.
        /// </summary>
        public static async Task<bool> SetOwnerUser(WFItem env)
        {
            try
            {
                MultiPostSend post = new MultiPostSend();
                post.AddParam("action", "edit_case", MultiParamType.Field);
                post.AddParam("envelope_id", env.Envelope_id.ToString(), MultiParamType.Field);
                post.AddParam("owner_user", env.owner_user.ToString(), MultiParamType.Field);
                string resp = await post.GetResp(DefaultData._instance.URI + "/");
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as SetOwnerUser, sending insurance_id as "ins_id". The reply is ignored,
        /// and true means only that the request completed without an exception.
        /// </summary>
        public static async Task<bool> SetInsurance(WFItem env)
        {
            try
            {
                MultiPostSend post = new MultiPostSend();
                post.AddParam("action", "edit_case", MultiParamType.Field);
                post.AddParam("envelope_id", env.Envelope_id.ToString(), MultiParamType.Field);
                post.AddParam("ins_id", env.insurance_id.ToString(), MultiParamType.Field);
                string resp = await post.GetResp(DefaultData._instance.URI + "/");
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
