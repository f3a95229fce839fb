/*
 * Wraps each server call the program makes for pictures, rental cars, payroll exceptions, part
 * prices, exports, invoice and RO lookups, warehouse materials, staff time and estimate history as
 * static async methods. Each one builds a MultiPostSend form whose "action" field selects the
 * server operation, awaits GetResp against DefaultData._instance.URI, and usually parses the reply
 * with JObject.Parse, reading values under "result". Failures are caught inside each method and,
 * in most of them, logged through Logger.LightSave, so callers get a fallback value (false, 0, an
 * empty or partial list, or the unchanged input) rather than an exception. A few readers also
 * refresh caches on DefaultData.Instance once a reply has been fully parsed.
 */
using IxroVio.Connection;
using IxroVio.Data.DataInfo;
using IxroVio.Data.EMS;
using IxroVio.Data.PAYROLL;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// Uploads an invoice picture into envelope env_id as upload type 4 with reference 0,
        /// optionally setting the envelope number from ro. Returns true whether or not the upload
        /// succeeded; failures are only logged.
        /// </summary>
        public static async Task<bool> SendInvPicToDC(long env_id, string filename, byte[] content, String ro = "")
        {
            try
            {
                // Prefixes the name with the current millisecond (0 to 999), so at millisecond 42
                // "inv.jpg" is sent as "42inv.jpg"; the same prefixed name goes into common_info
                // and the file part.
                filename = DateTime.Now.Millisecond.ToString() + filename;
                // common_info is a JSON object with an empty note and description, source 0 and
                // the current user id; its file field must match the file part name below.
                string shinfo = JsonConvert.SerializeObject(new { id = 0, note = "", description = "", date = DateTime.Now, user_id = SessionInfo.Instance.user_id, source = 0, file = filename });
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "upload_image_info");
                rPost.AddParam("envelope_id", env_id.ToString());
                rPost.AddParam("reference", "0");
                rPost.AddParam("upload_type", "4");
                rPost.AddParam("common_info", shinfo);
                // set_env_no is only posted when ro is neither null nor empty, so the default ""
                // leaves the envelope number untouched.
                if (!string.IsNullOrEmpty(ro)) { rPost.AddParam("set_env_no", ro); }
                rPost.AddParam("file", filename, MultiParamType.File, content);
                string vis = await rPost.GetResp(DefaultData._instance.URI);
               
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return true;
        }
        /// <summary>
        /// Uploads a picture described by an AddInfoItem: envelope, reference, upload type, note
        /// and source (prec_id) all come from it. Unlike SendInvPicToDC the filename is sent
        /// unchanged and the result is false when an exception is caught.
        /// </summary>
        public static async Task<bool> SendPicToDC(AddInfoItem it, string filename, byte[] content)
        {

            try
            {
                string shinfo = JsonConvert.SerializeObject(new { id = 0, note = it.note, description = "", date = DateTime.Now, user_id = SessionInfo.Instance.user_id, source = it.prec_id, file = filename });
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "upload_image_info");
                rPost.AddParam("envelope_id", it.env_id.ToString());
                rPost.AddParam("reference", it.reference.ToString());
                rPost.AddParam("upload_type", it.type.ToString());
                rPost.AddParam("common_info", shinfo);
                // not_save_inv is always "true" on this path, which separates it from
                // SendInvPicToDC, where the field is not sent.
                rPost.AddParam("not_save_inv", "true");
                rPost.AddParam("file", filename, MultiParamType.File, content);
                string vis = await rPost.GetResp(DefaultData._instance.URI);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Routes an InvoicePic through SendPicToDC as type 4, reference 0, using pic.image as both
        /// the item's file and the upload name. The bool from SendPicToDC does not affect the
        /// result; false comes back only when an exception is raised here, for example when pic is
        /// null.
        /// </summary>
        public static async Task<bool> SaveInvPicToAddInfo(InvoicePic pic, byte[] content)
        {
            try
            {

                await SendPicToDC(new AddInfoItem() { id = 0, env_id = pic.envelope_id, type = 4, prec_id = 0, note = "", reference = 0, file = pic.image }, pic.image, content);


            }
            catch
            {
                return false;

            }
            return true;

        }
        /// <summary>
        /// Posts the invoice picture's id, envelope, RO number and status. Returns true in every
        /// case, and errors are logged.
        /// </summary>
        public static async Task<bool> SaveInvoicePic(InvoicePic pic)
        {
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "update_invoice_pics");
                rPost.AddParam("envelope_id", pic.envelope_id.ToString());
                rPost.AddParam("id", pic.id.ToString());
                rPost.AddParam("ro_num", pic.ro_num);
                rPost.AddParam("status", pic.status.ToString());
                await rPost.GetResp(DefaultData._instance.URI);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return true;

        }
        /// <summary>
        /// Asks the server to copy the named picture into envelope env_id. Returns true whether or
        /// not the request succeeded.
        /// </summary>
        public static async Task<bool> CopyInvPicFromCase(long env_id, string pic)
        {
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "copy_inv_pic");
                rPost.AddParam("envelope_id", env_id.ToString());
                rPost.AddParam("filename", pic.ToString());
                await rPost.GetResp(DefaultData._instance.URI);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return true;
        }
        /// <summary>
        /// Tells the server to send a "cam_on" socket message for user_id, carrying the local
        /// camera IP and port from WFSettings. Because it is async void, callers cannot await it or
        /// see its errors, so the catch is what keeps exceptions away from the caller's context.
        /// </summary>
        public static async void SendSocketCamOn(int user_id)
        {
            try
            {

              
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "socket_send");
                rPost.AddParam("socket_action", "cam_on");
                rPost.AddParam("user_id", user_id.ToString());
                rPost.AddParam("ip", WFSettings.Instance.LocalCamIP);
                rPost.AddParam("port", WFSettings.Instance.LocalCamPort.ToString());
                await rPost.GetResp(DefaultData._instance.URI);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }
        /// <summary>
        /// Sends the matching "cam_off" socket message; it sends no user or address, and is
        /// fire-and-forget like SendSocketCamOn.
        /// </summary>
        public static async void SendSocketCamOff()
        {
            try
            {
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "socket_send");
                rPost.AddParam("socket_action", "cam_off");
                await rPost.GetResp(DefaultData._instance.URI);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }
        /// <summary>
        /// Posts rental hours for an envelope. The date is sent as MM/dd/yyyy and the hours with
        /// two decimals, so 7.5 becomes "7.50" (the separator follows the current culture).
        /// </summary>
        public static async Task<bool> UpdateRentalCars(long env, DateTime date, double hrs)
        {
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "update_rentals");
                rPost.AddParam("envelope_id", env.ToString());
                rPost.AddParam("date", date.ToString("MM/dd/yyyy"));
                rPost.AddParam("hours", hrs.ToString("F2"));
                string result = await rPost.GetResp(DefaultData._instance.URI);
                // The parsed object is not read; parsing acts only as a check, so a reply that is
                // not a JSON object throws and the method returns false.
                JObject jObject = JObject.Parse(result);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Loads all rental cars and replaces DefaultData.Instance.rentals with them. If the
        /// request fails the list is empty; if parsing fails partway, the cars read so far are
        /// returned and the cache keeps its old value.
        /// </summary>
        public static async Task<List<RentalCar>> GetRentalCars()
        {
            List<RentalCar> dat = new List<RentalCar>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "get_rentals");
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);
                dat = new List<RentalCar>();
                // A missing "result" key makes the foreach throw, which lands in the catch and is
                // logged.
                JToken jArr = jObject["result"];
                foreach (JToken jToken in jArr)
                {
                    RentalCar rc = new RentalCar();
                    rc.Parse(jToken);
                    // Each car's envelope id is looked up locally from its claim through
                    // FindSaneClaim, not taken from the reply.
                    rc.Env_id = DefaultData.Instance.FindSaneClaim(rc.Claim);
                    dat.Add(rc);
                }
                // The cache is replaced only after every entry has been parsed.
                DefaultData.Instance.rentals = dat;

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return dat;

        }
        /// <summary>
        /// Loads payroll exceptions, building each one from its JSON token, and stores the list in
        /// DefaultData.Instance.pex_items. On failure it returns the empty or partly filled list,
        /// and the cache is not touched.
        /// </summary>
        public static async Task<List<PayRollException>> GetPayRollExceptions()
        {
            List<PayRollException> dat = new List<PayRollException>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "get_payroll_exception");
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);

                dat = new List<PayRollException>();
                JToken jArr = jObject["result"];
                foreach (JToken jToken in jArr)
                {
                    PayRollException ex = new PayRollException(jToken);
                    dat.Add(ex);
                }

                DefaultData.Instance.pex_items = dat;

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return dat;

        }
        /// <summary>
        /// Saves or, with del true, deletes a payroll exception on the server and returns the same
        /// item with its id replaced by the id the server reports. On any failure the item comes
        /// back with its original id.
        /// </summary>
        public static async Task<PayRollException> SavePayRollException(PayRollException item, bool del = false)
        {
            try
            {
                //KEEP LOCAL DATA UPDATED!!!
                DefaultData.Instance.DelPex(item);

                // DelPex runs before the request, so its local effect stays even if the save then
                // fails.
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "save_payroll_exception");
                rPost.AddParam("id", item.id.ToString());
                rPost.AddParam("db_ref", item.db_ref.ToString());
                rPost.AddParam("name", item.name);
                rPost.AddParam("description", item.description);
                rPost.AddParam("labor", item.labor);
                rPost.AddParam("operation", item.operation);
                rPost.AddParam("data", item.data);
                rPost.AddParam("type", item.type.ToString());
                // bool.ToString gives "True" or "False", so the server receives those capitalised
                // strings.
                rPost.AddParam("del", del.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);

                // A new item sent with its current id gets the server-assigned id here; this line
                // is skipped if the reply has no result.id and parsing throws.
                int id = JSONHelper.GetInt(jObject["result"]["id"]);
                item.id = id;

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return item;

        }
        /// <summary>
        /// Records an actual price for one part line, identified by envelope, db_ref and unique id,
        /// on behalf of the current user. act_price is sent with two decimals, and the result is
        /// false only when an exception is caught.
        /// </summary>
        public static async Task<bool> SetPartPriceDifference(long env, int db_ref, int uniq, double act_price)
        {
            try
            {
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "export_ppd");
                rPost.AddParam("envelope_id", env.ToString());
                rPost.AddParam("db_ref", db_ref.ToString());
                rPost.AddParam("unique_id", uniq.ToString());
                rPost.AddParam("user_id", SessionInfo.Instance.user_id.ToString());
                rPost.AddParam("act_price", act_price.ToString("F2"));
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Looks up make, model, VIN and year for a VIN. Both paths return the same Vehicle object,
        /// so on failure the caller gets a default Vehicle or one filled only up to the field that
        /// threw; a null vin throws at vin.ToString() and yields an empty Vehicle.
        /// </summary>
        public static async Task<Vehicle> GetMitchellVehicle(string vin)
        {
            Vehicle veh = new Vehicle();


            try
            {
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "get_mitchell_veh_info");
                rPost.AddParam("vin", vin.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);
                veh.Make = JSONHelper.GetString(jObject["result"]["MakeValue"]);
                veh.Model = JSONHelper.GetString(jObject["result"]["ModelValue"]);
                veh.Vin = JSONHelper.GetString(jObject["result"]["Vin"]);
                veh.Year = JSONHelper.GetInt(jObject["result"]["YearValue"]);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return veh;

            }

            return veh;
        }
        /// <summary>
        /// Sets a new price for a line found by description within an envelope. The old price
        /// (decimal) and new price (double) are both sent with two decimals, so 12.3 becomes
        /// "12.30".
        /// </summary>
        public static async Task<bool> SetPartPriceDifferenceNew(long env, string description, decimal old_price, double act_price)
        {
            try
            {
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "set_line_pdd");
                rPost.AddParam("envelope_id", env.ToString());
                rPost.AddParam("description", description.ToString());
                rPost.AddParam("old_price", old_price.ToString("F2"));
                rPost.AddParam("user_id", SessionInfo.Instance.user_id.ToString());
                rPost.AddParam("new_price", act_price.ToString("F2"));
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Requests the color export for an envelope. Returns true when the reply parses as JSON
        /// and false when any step throws.
        /// </summary>
        public static async Task<bool> ExportColorApp(long env)
        {
            try
            {
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "export_color_app");
                rPost.AddParam("envelope_id", env.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Asks the server to copy the envelope's EMS files to the target named by app. Same true
        /// or false rule as ExportColorApp.
        /// </summary>
        public static async Task<bool> ExportEMSToApp(long env, string app)
        {
            try
            {
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "copy_ems_files_to_app");
                rPost.AddParam("envelope_id", env.ToString());
                rPost.AddParam("app", app.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Asks the server to copy the envelope's EMS files for the Entegral export. Same true or
        /// false rule as ExportColorApp.
        /// </summary>
        public static async Task<bool> ExportEntegral(long env)
        {
            try
            {
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "copy_ems_entegral");
                rPost.AddParam("envelope_id", env.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);

            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return false;
            }
            return true;
        }
      
        /// <summary>
        /// Returns true when the search by invoice number and vendor finds at least one other
        /// invoice, with a different id, whose GetStatus matches that of no. The invoice itself is
        /// skipped by id, so re-checking a saved invoice does not match itself; any error returns
        /// false.
        /// </summary>
        public static async Task<bool> CheckInvoiceNum(WHInvoice no)
        {
            List<WHInvoice> res = new List<WHInvoice>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "search_inv_no");
                rPost.AddParam("invoice_no", no.inv_no.ToString());
                rPost.AddParam("vendor_id", no.vendor_id.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);
                foreach (JToken item in jObject["result"]["data"])
                {
                    
                    WHInvoice inv = new WHInvoice(item);
                    // Both conditions must hold: an invoice with another id but a different status
                    // is not counted.
                    if (inv.id != no.id && inv.GetStatus() == no.GetStatus())
                    {
                        res.Add(inv);
                    }

                }
                // The list is only counted, so the method stops at the first non-empty result
                // rather than returning the matches.
                if (res.Count > 0) { return true; };
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return false;
        }
        /// <summary>
        /// Overload that returns the matching invoices themselves, excluding the one whose id
        /// equals inv_id, and passes eq as "True" or "False" in the equals field. Unlike the other
        /// overload it does not compare status; on error it returns whatever was collected before
        /// the failure.
        /// </summary>
        public static async Task<List<WHInvoice>> CheckInvoiceNum(string inv_no, long inv_id, int vendor, bool eq =  false)
        {
            List<WHInvoice> res = new List<WHInvoice>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "search_inv_no");
                rPost.AddParam("invoice_no", inv_no.ToString());
                rPost.AddParam("vendor_id", vendor.ToString());
                rPost.AddParam("equals", eq.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);
                foreach (JToken item in jObject["result"]["data"])
                {

                    WHInvoice inv = new WHInvoice(item);
                   
                    if (inv.id != inv_id)
                    {
                        res.Add(inv);
                    }

                }
                
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return res;
        }
        /// <summary>
        /// Returns true when the envelope-number search reply lists at least one envelope id for
        /// ro, and false when it lists none or the request or parsing fails.
        /// </summary>
        public static async Task<bool> CheckRONum(string ro)
        {
            List<long> req = new List<long>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "search_env_no");
                rPost.AddParam("env_no", ro);
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);
                foreach (JToken item in jObject["result"]["data"])
                {

                    long env_id = JSONHelper.GetLong(item);

                    req.Add(env_id);

                }
                if (req.Count > 0) { return true; };
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
            return false;
        }
       
        /// <summary>
        /// Loads staff time entries from the date dt, which is sent with DateTime.ToString() and so
        /// in the current culture's default format. On error the entries read so far are returned.
        /// </summary>
        public static async Task<List<WorkTimeItem>> GetStufTime(DateTime dt)
        {
            List<WorkTimeItem> res = new List<WorkTimeItem>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "get_staff_time");
                rPost.AddParam("from", dt.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);
                foreach (JToken item in jObject["result"]["data"])
                {
                    WorkTimeItem wit = new WorkTimeItem(item);
                    res.Add(wit);
                }


                return res;
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }

            return res;
        }
        /// <summary>
        /// Fetches the EMS file list from result.EMSList and keeps only cases whose Loaded flag is
        /// set. Any error returns the cases collected before it.
        /// </summary>
        public static async Task<List<EmsCase>> GetEmsFilescases()
        {
            List<EmsCase> res = new List<EmsCase>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "check_ems_files");  
                string result = await rPost.GetResp(DefaultData._instance.URI);
                JObject jObject = JObject.Parse(result);
                foreach (JToken item in jObject["result"]["EMSList"])
                {
                    EmsCase cs = new EmsCase(item);
                    if (cs.Loaded)
                    {
                  

                        res.Add(cs);

                    }

                }


                return res;
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }

            return res;
        }
        /// <summary>
        /// Searches invoices by free text. An empty query returns an empty list without calling the
        /// server, a null query throws at q.Length and also yields an empty list, and errors here
        /// are not logged.
        /// </summary>
        public static async Task<List<WHInvoice>> SearchInvoices(string q)
        {
            List<WHInvoice> det = new List<WHInvoice>();
            try
            {
                if (q.Length == 0) { return det; }
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "search_invoice");   
                rPost.AddParam("query", q);
                // From here on, the methods post to the base URI with a trailing "/" added.
                string result = await rPost.GetResp(DefaultData._instance.URI +"/");
                JObject jObject = JObject.Parse(result);
                foreach (JToken item in jObject["result"]["data"])
                {

                    WHInvoice obj = new WHInvoice(item);

                    det.Add(obj);

                }
                return det;
            }
            catch (Exception ex)
            {
                return det;
            }
           
        }
        /// <summary>
        /// Asks the server to load EMS files from filePath, sent Base64-encoded from its UTF-8
        /// bytes so that any character in the path survives the form field. Returns true only when
        /// the reply parses as JSON.
        /// </summary>
        public static async Task<bool> LoadEms(string filePath, long env_id = 0)
        {
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "force_ems_files");
                rPost.AddParam("filep", Convert.ToBase64String(Encoding.UTF8.GetBytes(filePath)));
                rPost.AddParam("type", "1");
                // current_envelope_id is only sent for a positive env_id, so the default 0 leaves
                // it out entirely.
                if (env_id > 0) { rPost.AddParam("current_envelope_id", env_id.ToString()); }
                string result = await rPost.GetResp(DefaultData._instance.URI +"/");
                JObject jObject = JObject.Parse(result);
              
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        /// <summary>
        /// Loads warehouse materials, filling each item's Data from GetF1Vals. When store is true,
        /// the full list is passed to DefaultData.Instance.UpdateWhParts; on error the partial list
        /// is returned with no log and no cache update.
        /// </summary>
        public static async Task<List<WHMaterialItem>> GetWHMaterials(bool store)
        {
            List<WHMaterialItem> dat = new List<WHMaterialItem>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "get_materials");
                rPost.AddParam("store", store.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI +"/");
                JObject jObject = JObject.Parse(result);
          
                foreach (JToken item in jObject["result"])
                {
   

           
                        WHMaterialItem rt = new WHMaterialItem(item);
                    rt.Data = rt.GetF1Vals();

                    dat.Add(rt);
                    

                }
                if (store)
                {
                    DefaultData.Instance.UpdateWhParts(dat);
                }
               
                return dat;
            }
            catch (Exception ex)
            {
                return dat;
            }

        }
        /// <summary>
        /// Saves, or with del true deletes, a warehouse material and returns the id from result.id,
        /// or 0 when anything fails. A null field among those converted with ToString also throws
        /// and gives 0.
        /// </summary>
        public static async Task<long> SaveWHMaterials(WHMaterialItem item, bool store, bool del = false)
        {
            long id = 0;

            try
            {

                // The current user id is written into the item before the request, so the item
                // stays changed even when the save fails.
                item.SetValue(WHMaterialItemVars.USER_ADD, SessionInfo.Instance.user_id.ToString());
       
           
                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "save_materials");
                rPost.AddParam("store", store.ToString());
                rPost.AddParam("del", del.ToString());
                rPost.AddParam("id", item.id.ToString());
                rPost.AddParam("measure_type", ((int)item.measure_type).ToString());
                rPost.AddParam("qty", item.qty.ToString());
                rPost.AddParam("reference", item.reference.ToString());
                rPost.AddParam("data", item.data.ToString());
                rPost.AddParam("date", item.date.ToString());
                rPost.AddParam("description", item.description.ToString());
                rPost.AddParam("ref_num", item.ref_num.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI +"/");
                JObject jObject = JObject.Parse(result);
                id = JSONHelper.GetLong(jObject["result"]["id"]);
                return id;



            }
            catch (Exception ex)
            {
                return id;
            }


        }
        /// <summary>
        /// Posts a staff time record, with its date sent as Unix time, and returns the server's
        /// result.res flag, or false on any failure. xdate defaults to 0 and is always sent.
        /// </summary>
        public static async Task<bool> SaveWorkTime(WorkTimeItem item, long xdate = 0, bool del =false)
        {
            bool res = false;

            try
            {

              

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "staff_time");
                rPost.AddParam("user_id", item.user_id.ToString());
                rPost.AddParam("status", item.status.ToString());
                rPost.AddParam("xdate", xdate.ToString());
                rPost.AddParam("date", DateHelper.GetUnixTime(item.date).ToString());
                rPost.AddParam("id", item.id.ToString());
                rPost.AddParam("lat", item.lat.ToString());
                rPost.AddParam("lon", item.lon.ToString());
                // The del field is only added when del is true, so normal saves send no del value
                // at all.
                if (del) { rPost.AddParam("del", del.ToString()); }
                string result = await rPost.GetResp(DefaultData._instance.URI +"/");
                JObject jObject = JObject.Parse(result);
                res = JSONHelper.GetBool(jObject["result"]["res"]);


                return res;



            }
            catch (Exception ex)
            {
                return res;
            }


        }
        /// <summary>
        /// Reads the saved estimate history for an envelope as CompareEstimate items. Errors are
        /// swallowed without logging, and the items parsed before a failure are still returned.
        /// </summary>
        public static async Task<List<CompareEstimate>> ReadSavedEstimates(long envelope_id)
        {
            List<CompareEstimate> res = new List<CompareEstimate>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "get_estimate_history");
                rPost.AddParam("envelope_id", envelope_id.ToString());
                string result = await rPost.GetResp(DefaultData._instance.URI +"/");
                JObject jObject = JObject.Parse(result);
                foreach (JToken item in jObject["result"])
                {
                    CompareEstimate est = new CompareEstimate(item);
                    res.Add(est);
                }

            }
            catch
            {
            }

            return res;
        }
        /// <summary>
        /// Asks the server to add the estimate named by fname to the envelope's history and returns
        /// the list from the reply. Only the name is posted, with no file content, and errors are
        /// swallowed in the same way as in ReadSavedEstimates.
        /// </summary>
        public static async Task<List<CompareEstimate>> UploadSavedEstimates(long envelope_id, string fname)
        {
            List<CompareEstimate> res = new List<CompareEstimate>();
            try
            {

                MultiPostSend rPost = new MultiPostSend();
                rPost.AddParam("action", "upload_estimate_history");
                rPost.AddParam("envelope_id", envelope_id.ToString());
                rPost.AddParam("fname", fname);
                string result = await rPost.GetResp(DefaultData._instance.URI +"/");
                JObject jObject = JObject.Parse(result);
                foreach (JToken item in jObject["result"])
                {
                    CompareEstimate est = new CompareEstimate(item);
                    res.Add(est);
                }

            }
            catch
            {
            }

            return res;
        }
    }
}
