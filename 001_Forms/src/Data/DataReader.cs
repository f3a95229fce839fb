/*
 * Sends requests to the application server and turns its JSON replies into objects or flags. Every
 * method here that contacts the server builds a MultiPostSend whose "action" field names the
 * server operation, posts it to DefaultData._instance.URI (sometimes with "/" appended) or to
 * SURI, and parses the reply with Newtonsoft's JObject, reading data under the "result" key.
 * Several calls also update shared state held in DefaultData.Instance or read the current user and
 * company from SessionInfo.Instance. Most methods catch every exception and return a fallback
 * value, so a failed call looks to the caller like a false, empty or unchanged result. ReadItems
 * starts many loaders on separate threads and waits on flags in the shared Loads.INS object before
 * it marks loading complete.
 */
using IxroVio.Connection;
using IxroVio.Data.EstimateRules;
using IxroVio.Data.Reports;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// Returns true only when the reply's "result" value is exactly the string "ok". Any other
        /// value, and any exception raised while sending or parsing, gives false.
        /// </summary>
        public static async Task<bool> Ping()
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "ping", MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI + "/"));

                if(j["result"].Value<string>() == "ok")
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Hands the server a raw body, a target URL and a method name (the parameter "nethod") for
        /// it to forward, and returns the server's reply text without parsing it. Any exception
        /// gives an empty string.
        /// </summary>
        public static async Task<string> SendQBOnlineRequest(string req, string url,string nethod)
        {
            try
            {

                var r = new MultiPostSend();
                r.AddParam("action", "send_qb_online_request", MultiParamType.Field);
                r.AddParam("req_url", url, MultiParamType.Field);
                r.AddParam("raw_data", req, MultiParamType.Field);
                r.AddParam("method", nethod, MultiParamType.Field);

                string json = await r.GetResp(DefaultData._instance.URI + "/");
                return json;

            }
            catch (Exception)
            {
            }
            return "";

        }

        /// <summary>
        /// Starts from a default QBOnlineAuth built by the parameterless constructor, so a failed
        /// call still returns a non-null object. On success, the "result" token is passed to the
        /// token constructor.
        /// </summary>
        public static async Task<QBOnlineAuth> GetQBOnlineCheck()
        {
            var resul = new QBOnlineAuth();
            try
            {

                var r = new MultiPostSend();
                r.AddParam("action", "qb_online_ping", MultiParamType.Field);
                JObject j = JObject.Parse(await r.GetResp(DefaultData._instance.URI + "/"));
                resul = new QBOnlineAuth(j["result"]);
            }
            catch (Exception)
            {
            }
            return resul;

        }

        /// <summary>
        /// The reply's "result" token is turned into a bool by JSONHelper.GetBool, and any
        /// exception gives false.
        /// </summary>
        public static async Task<bool> GetQBOnlineAuth()
        {
            try
            {

                var r = new MultiPostSend();
                r.AddParam("action", "get_qb_online_token", MultiParamType.Field);
                JObject j = JObject.Parse(await r.GetResp(DefaultData._instance.URI + "/"));
                return JSONHelper.GetBool(j["result"]);



            }
            catch (Exception)
            {

            }
            return false;
        }


        /// <summary>
        /// Sends the source and target case ids plus two flags for each kind of data: one to
        /// include it and one with a "_move" suffix. bool.ToString sends "True" or "False", so
        /// est=true with estMove=false posts details=True and details_move=False. The method
        /// returns true as soon as the reply parses as JSON, and it does not read the reply's
        /// content.
        /// </summary>
        public static async Task<bool> CopyCaseData(long from, long to, bool est, bool inv, bool payrolls, bool pics, bool msgs, bool invPic, bool estMove, bool invMove, bool payrollsMove, bool picsMove, bool msgsMove, bool invPicMove)
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "copy_case_data", MultiParamType.Field);
                req.AddParam("from", from.ToString(), MultiParamType.Field);
                req.AddParam("to", to.ToString(), MultiParamType.Field);
                req.AddParam("details", est.ToString(), MultiParamType.Field);
                req.AddParam("invoices", inv.ToString(), MultiParamType.Field);
                req.AddParam("payrolls", payrolls.ToString(), MultiParamType.Field);
                req.AddParam("pics", pics.ToString(), MultiParamType.Field);
                req.AddParam("msgs", msgs.ToString(), MultiParamType.Field);
                req.AddParam("inv_pics", invPic.ToString(), MultiParamType.Field);

                req.AddParam("details_move", estMove.ToString(), MultiParamType.Field);
                req.AddParam("invoices_move", invMove.ToString(), MultiParamType.Field);
                req.AddParam("payrolls_move", payrollsMove.ToString(), MultiParamType.Field);
                req.AddParam("pics_move", picsMove.ToString(), MultiParamType.Field);
                req.AddParam("msgs_move", msgsMove.ToString(), MultiParamType.Field);
                req.AddParam("inv_pics_move", invPicMove.ToString(), MultiParamType.Field);

                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI + "/"));
                return true;

            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// The date range goes out as date-only yyyy-MM-dd strings, so the times of day on fr and
        /// to are dropped. like_file and zip_resp ask for the reply as a compressed body, which is
        /// why it is fetched with GetFile rather than GetResp.
        /// </summary>
        public static async Task<List<SentReport>> GetSentReport(int user_id, DateTime fr, DateTime to)
        {
            var list = new List<SentReport>();

            try
            {

                MultiPostSend req = new MultiPostSend();
                req.AddParam("action", "get_report_sended", MultiParamType.Field);
                req.AddParam("user_id", user_id.ToString(), MultiParamType.Field);
                req.AddParam("date_from", fr.ToString("yyyy-MM-dd"), MultiParamType.Field);
                req.AddParam("date_to", to.ToString("yyyy-MM-dd"), MultiParamType.Field);
                req.AddParam("like_file", "true", MultiParamType.Field);
                req.AddParam("zip_resp", "true", MultiParamType.Field);


                // GetFile's bytes are decompressed by ZipHelper and then decoded as UTF-8 before
                // parsing. The false and 180000 arguments are passed through to GetFile unchanged.
                var product = System.Text.Encoding.UTF8.GetString(ZipHelper.Decompress(await req.GetFile(DefaultData._instance.URI + "/", false, 180000)));

                JObject j = JObject.Parse(product);

                // Each element under "result" becomes one SentReport. If an element fails to
                // convert, the catch returns the reports added so far, so the list can be partial.
                foreach (JToken item in j["result"])
                {
                    var i = new SentReport(item);
                    list.Add(i);
                }
            }
            catch (Exception)
            {

            }


            return list;

        }

        //estimate rules save
        public static async Task<Int64> SaveEstLineRule(EstLineRule rule, bool del = false)
        {

            // Sends every rule field as text, with Type sent as its integer value, plus the delete
            // flag and the acting user id. The id in the reply is written back into rule.id, so a
            // newly created rule gets its server id. If building the request, sending it or
            // reading result.id throws, rule.id keeps its old value and that value is returned.
            try
            {

                MultiPostSend req = new MultiPostSend();
                req.AddParam("action", "save_line_rules", MultiParamType.Field);
                req.AddParam("id", rule.id.ToString(), MultiParamType.Field);
                req.AddParam("operation", rule.operation.ToString(), MultiParamType.Field);
                // Calling ToString on a null field throws before anything is sent. The catch then
                // makes the method return the unchanged id.
                req.AddParam("description", rule.description.ToString(), MultiParamType.Field);
                req.AddParam("val", rule.Val.ToString(), MultiParamType.Field);
                req.AddParam("type", ((int)rule.Type).ToString(), MultiParamType.Field);
                req.AddParam("data", rule.data.ToString(), MultiParamType.Field);
                req.AddParam("del", del.ToString(), MultiParamType.Field);
                req.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI + "/"));
                rule.id = JSONHelper.GetLong(j["result"]["id"]);
            }
            catch
            {

            }

            return rule.id;

        }

        //estimate rules save
        public static async Task<Int64> SaveEstLineRuleTpl(EstLineRuleTpl rule, bool del = false)
        {

            // Works like SaveEstLineRule for templates. It also sends the part and labor types,
            // the or/and lists, and the qty, tax, hours and price values. The server id from
            // result.id replaces rule.id only when the whole call succeeds.
            try
            {

                MultiPostSend req = new MultiPostSend();
                req.AddParam("action", "save_line_rule_tpl", MultiParamType.Field);
                req.AddParam("id", rule.id.ToString(), MultiParamType.Field);
                req.AddParam("operation", rule.operation.ToString(), MultiParamType.Field);
                req.AddParam("desc", rule.desc.ToString(), MultiParamType.Field);

                req.AddParam("part_type", rule.part_type.ToString(), MultiParamType.Field);
                req.AddParam("labor_type", rule.labor_type.ToString(), MultiParamType.Field);
                req.AddParam("or_list", rule.or_list.ToString(), MultiParamType.Field);
                req.AddParam("and_list", rule.and_list.ToString(), MultiParamType.Field);

                req.AddParam("qty", rule.qty.ToString(), MultiParamType.Field);
                req.AddParam("tax", rule.tax.ToString(), MultiParamType.Field);
                req.AddParam("hours", rule.hours.ToString(), MultiParamType.Field);
                req.AddParam("price", rule.price.ToString(), MultiParamType.Field);

                req.AddParam("data", rule.data.ToString(), MultiParamType.Field);
                req.AddParam("del", del.ToString(), MultiParamType.Field);
                req.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI + "/"));
                rule.id = JSONHelper.GetLong(j["result"]["id"]);


            }
            catch
            {

            }

            return rule.id;

        }

        /// <summary>
        /// Reads through ReadOneItem and returns the single item only when the list has exactly one
        /// entry. Zero entries or more than one entry give null.
        /// </summary>
        public static async Task<WFItem> ReadOneCase(long env_id)
        {
            var list = await ReadOneItem(env_id);
            if (list.Count == 1)
            {
                return list[0];
            }
            return null;
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it or see when it finishes. The reply is
        /// parsed but discarded, and errors are swallowed.
        /// </summary>
        public static async void SetDemoCases()
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "test_cases", MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI + "/"));
            }
            catch
            {

            }
        }
        /// <summary>
        /// Uploads one additional-info file entry: its envelope id, its file value, the description
        /// text and v sent as the "send" field. As an async void method, it returns to the caller
        /// at its first await, and failures are swallowed silently.
        /// </summary>
        public static async void SendOneMitch(AddInfoItem it, string text, int v)
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "upload_one_mitchell", MultiParamType.Field);
                req.AddParam("envelope_id", it.env_id.ToString(), MultiParamType.Field);
                req.AddParam("file", it.file.ToString(), MultiParamType.Field);
                req.AddParam("desc", text.ToString(), MultiParamType.Field);
                req.AddParam("send", v.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI + "/"));

            }
            catch
            {

            }
        }
        /// <summary>
        /// Each key/value pair in vals becomes its own form field alongside "action", and the
        /// request goes to SURI. Returns the reply's "result" as a string, or an empty string if
        /// anything throws.
        /// </summary>
        public static async Task<string> GetCryptoHash(Dictionary<string, string> vals)
        {
            string hash = "";
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "crypto_encode", MultiParamType.Field);
                foreach (var item in vals)
                {
                    req.AddParam(item.Key, item.Value, MultiParamType.Field);
                }

                string resp = await req.GetResp(DefaultData._instance.SURI);
                req = null;
                JObject j = JObject.Parse(resp);
                hash = JSONHelper.GetString(j["result"]);
            }
            catch
            {

            }
            return hash;
        }

        /// <summary>
        /// The image bytes are attached as a file part named imageName rather than as a text field.
        /// Unlike most methods here, a failure is shown to the user in a WMessageBox with the
        /// exception message.
        /// </summary>
        public static async void SendRotateImage(AddInfoItem it, byte[] image, string imageName, string format)
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "save_image_content", MultiParamType.Field);
                req.AddParam("envelope_id", it.env_id.ToString(), MultiParamType.Field);
                req.AddParam("file", imageName, MultiParamType.File, image);
                req.AddParam("reference", it.reference.ToString(), MultiParamType.Field);
                req.AddParam("format", format, MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI + "/"));

            }
            catch (Exception ee)
            {
                WMessageBox.Show("Image save error Error \r\n" + ee.Message, true, false, false);
            }
        }
        /// <summary>
        /// Updates the local cache through DefaultData.Instance.SetEstSystem only after the server
        /// call returns without throwing. If the request fails, the local estimating-system value
        /// stays as it was.
        /// </summary>
        public static async void SetEstSystem(Int64 envelope_id, string e)
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "set_est_system", MultiParamType.Field);
                req.AddParam("envelope_id", envelope_id.ToString(), MultiParamType.Field);
                req.AddParam("est_system", e.ToString(), MultiParamType.Field);
                await req.GetResp(DefaultData._instance.URI);
                IxroVio.Data.DefaultData.Instance.SetEstSystem(envelope_id, e);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Posts the save action and the envelope id to SURI and awaits the reply. The reply is
        /// parsed but not returned, and exceptions are swallowed.
        /// </summary>
        public static async Task SaveClosedExceptions(Int64 env_id, List<CaseReportSavedExc> caseReportSavedExcs)
        {

            try
            {

                var req = new MultiPostSend();
                req.AddParam("action", "save_closed_report_exception", MultiParamType.Field);
                req.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.SURI));

            }
            catch
            {

            }
        }

        /// <summary>
        /// Each entry under result.data becomes a ReportExceptionItem. The shared
        /// DefaultData.Instance.ReportExceptions is replaced only when at least one entry came
        /// back, so an empty reply or a failure keeps the previously cached list.
        /// </summary>
        public static async Task<List<IReportException>> GetReportExceptions()
        {
            var list = new List<IReportException>();
            try
            {

                var req = new MultiPostSend();
                req.AddParam("action", "get_report_exception", MultiParamType.Field);
                req.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.SURI));
                foreach (JToken item in j["result"]["data"])
                {
                    list.Add(new ReportExceptionItem(item));
                }
                if (list.Count > 0)
                {
                    // Assigns the same list object that is returned, so later changes the caller
                    // makes to the returned list also show up in the cache.
                    Data.DefaultData.Instance.ReportExceptions = list;
                }

            }
            catch
            {

            }
            return list;
        }

        /// <summary>
        /// Sends the note text for the additional-info entry with the given id in the given
        /// envelope. It is fire-and-forget, and errors are swallowed.
        /// </summary>
        public static async void SetImageNote(Int64 env_id, int id, string text)
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "update_addinfo_note", MultiParamType.Field);
                req.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                req.AddParam("add_info_id", id.ToString(), MultiParamType.Field);
                req.AddParam("note", text, MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI));

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Removes the item from the local cache with DelRepex before the request is sent. Because
        /// the removal is not repeated or reversed in the catch, after a failure the item is out of
        /// the cache and keeps its old id. On success, item.id is replaced by the reply's
        /// result.id.
        /// </summary>
        public static async Task<ReportExceptionItem> SaveReportException(ReportExceptionItem item, bool del = false)
        {
            try
            {
                Data.DefaultData.Instance.DelRepex(item);
                var req = new MultiPostSend();
                req.AddParam("action", "save_report_exception", MultiParamType.Field);
                req.AddParam("id", item.id.ToString(), MultiParamType.Field);
                req.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);

                req.AddParam("db_ref", item.db_ref.ToString(), MultiParamType.Field);
                req.AddParam("name", item.name, MultiParamType.Field);
                req.AddParam("description", item.description, MultiParamType.Field);
                req.AddParam("data", item.data, MultiParamType.Field);
                req.AddParam("type", item.type.ToString(), MultiParamType.Field);
                req.AddParam("del", del.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.SURI));
                int id = JSONHelper.GetInt(j["result"]["id"]);
                item.id = id;

            }
            catch (Exception ee)
            {
                // Failures here are recorded through Logger.LightSave instead of being shown to
                // the user.
                Logger.LightSave(ee);
            }
            return item;
        }

        /// <summary>
        /// Sends every payment field as text, with the delete flag and the acting user id, to URI.
        /// </summary>
        public static async Task<int> SavePaymentItem(EstCasePayment cp, bool del = false)
        {
            try
            {

                var req = new MultiPostSend();
                req.AddParam("action", "save_case_payments", MultiParamType.Field);
                req.AddParam("id", cp.id.ToString(), MultiParamType.Field);
                req.AddParam("amnt", cp.amnt.ToString(), MultiParamType.Field);
                req.AddParam("fee_amnt", cp.fee_amnt.ToString(), MultiParamType.Field);
                req.AddParam("data", cp.data.ToString(), MultiParamType.Field);
                req.AddParam("comment", cp.comment.ToString(), MultiParamType.Field);
                req.AddParam("date", cp.date.ToString(), MultiParamType.Field);
                req.AddParam("envelope_id", cp.envelope_id.ToString(), MultiParamType.Field);
                req.AddParam("name", cp.name.ToString(), MultiParamType.Field);
                req.AddParam("target", cp.target.ToString(), MultiParamType.Field);
                req.AddParam("type", cp.type.ToString(), MultiParamType.Field);
                req.AddParam("del", del.ToString(), MultiParamType.Field);
                req.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);



                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI));
                int id = JSONHelper.GetInt(j["result"]["id"]);
                // A returned id above zero is the only sign of success. For example, a reply id of
                // 57 sets cp.id to 57 and adds the payment to the local cache through AddPaymnet.
                // A reply id of 0 leaves both cp.id and the cache unchanged.
                if (id > 0)
                {
                    cp.id = id;
                    Data.DefaultData.Instance.AddPaymnet(cp);
                }


            }
            catch
            {

            }

            return cp.id;

        }

        /// <summary>
        /// Does the same work as GetReportExceptions but returns void, which lets ReadItems pass it
        /// straight to a Thread constructor. The thread ends at the first await, and the cache
        /// update happens later, when the reply arrives.
        /// </summary>
        public static async void GetReportExceptionsVoid()
        {
            var list = new List<IReportException>();
            try
            {

                var req = new MultiPostSend();
                req.AddParam("action", "get_report_exception", MultiParamType.Field);
                req.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.SURI));
                foreach (JToken item in j["result"]["data"])
                {
                    list.Add(new ReportExceptionItem(item));
                }
                if (list.Count > 0)
                {
                    Data.DefaultData.Instance.ReportExceptions = list;
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// The id argument is an object converted with ToString, so a null id throws inside the try
        /// and the method returns an empty list. Entries under result.data become ObjHistoryItem
        /// objects, and a failure partway returns the ones read so far.
        /// </summary>
        public static async Task<List<ObjHistoryItem>> ReadObjHisory(int grp, object id)
        {
            List<ObjHistoryItem> list = new List<ObjHistoryItem>();
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "get_obj_history", MultiParamType.Field);
                req.AddParam("grp", grp.ToString(), MultiParamType.Field);
                req.AddParam("id", id.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.SURI));
                foreach (JToken item in j["result"]["data"])
                {
                    ObjHistoryItem i = new ObjHistoryItem(item);
                    list.Add(i);
                }
            }
            catch (Exception)
            {

            }
            return list;


        }


        /// <summary>
        /// Sends an estimate for the envelope, with the estimate id, the recipient in "to" and a
        /// message. Returns true once the reply parses, and false on any exception.
        /// </summary>
        public static async Task<bool> SendMitchellEstimate(Int64 env_id, string id, string email, string msg)
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "send_mitchell_est", MultiParamType.Field);
                req.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                req.AddParam("eid", id, MultiParamType.Field);
                req.AddParam("to", email, MultiParamType.Field);
                req.AddParam("msg", msg, MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI));

            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches the case messages as a compressed body through GetFile, then decompresses and
        /// UTF-8 decodes it. On an exception, it returns whatever messages were already added.
        /// </summary>
        public static async Task<List<EstMEssage>> ReadCaseMessages(Int64 id)
        {
            var mes = new List<EstMEssage>();

            try
            {

                MultiPostSend req = new MultiPostSend();
                req.AddParam("action", "get_est_case_messages", MultiParamType.Field);
                req.AddParam("envelope_id", id.ToString(), MultiParamType.Field);


                var product = System.Text.Encoding.UTF8.GetString(ZipHelper.Decompress(await req.GetFile(DefaultData._instance.URI)));

                JObject j = JObject.Parse(product);

                foreach (JToken item in j["result"])
                {
                    EstMEssage mn = new EstMEssage();
                    // Converts the JToken to an EstMEssage by serializing it back to JSON text and
                    // deserializing that text. Properties are mapped onto the class by
                    // Newtonsoft's usual name rules.
                    mn = JsonConvert.DeserializeObject<EstMEssage>(JsonConvert.SerializeObject(item));

                    mes.Add(mn);


                }
                return mes;

            }
            catch (Exception)
            {

                return mes;

            }
        }

        /// <summary>
        /// Replaces Loads.INS with a fresh instance before any loader starts, so flags left over
        /// from an earlier load cannot end the wait early. Inside Task.Run, each loader runs on its
        /// own thread.
        /// </summary>
        public static async Task<bool> ReadItems()
        {
            Loads.INS = new Loads();
            await Task.Run(() =>
            {
                Thread t = new Thread(DataReader.ReadItemsOld);
                t.Start();

                Thread tsaits = new Thread(DataReader.ReadStatusHistoryOld);
                tsaits.Start();
                Thread t1 = new Thread(DataReader.ReadConfOld);
                t1.Start();
                Thread t2 = new Thread(DataReader.ReadAllDetailOld);
                t2.Start();
                Thread t22 = new Thread(DataReader.ReadPartsWHOld);
                t22.Start();
                Thread t3 = new Thread(DataReader.ReadAllStaitmentsOld);
                t3.Start();
                Thread tn = new Thread(DataReader.ReadCaseNotesOld);
                tn.Start();
                Thread tnt = new Thread(DataReader.ReadCaseNotesTypesOld);
                tnt.Start();

                Thread tparm = new Thread(DataReader.ReadAllCaseParamOld);
                tparm.Start();
                Thread tparsm = new Thread(DataReader.GegCicleOld);
                tparsm.Start();


                Thread t4 = new Thread(DataReader.ReadAllCustomDetailOld);
                t4.Start();

                Thread tp = new Thread(DataReader.GetReportExceptionsVoid);
                tp.Start();
                Thread tj = new Thread(DataReader.GetAllPayRollItems);
                tj.Start();

                // Exits only once all six flags are true: LoadItems, LoadConf, LoadStaits,
                // LoadNotes, LoadNTypes and LoadCicle. The other loaders, such as details, parts,
                // case parameters, custom details, report exceptions and payroll, are not waited
                // for and may still be running when FullLoad is set. If one of the six flags is
                // never set, neither this loop nor ReadItems ever finishes.
                while (true)
                {
                    if (Loads.INS.LoadItems && Loads.INS.LoadConf && Loads.INS.LoadStaits
                     && Loads.INS.LoadNotes
                     && Loads.INS.LoadNTypes && Loads.INS.LoadCicle
                        )
                    {
                        break;
                    }

                }


            });
            // FullLoad is set only after the waiting task completes. Next, a garbage collection is
            // forced, a console message is written and GetQueueUpdate is awaited, and then true is
            // returned.
            Loads.INS.FullLoad = true;
            GC.Collect();

            Console.WriteLine("Load  complete");
            await GetQueueUpdate(999999);
            return true;
        }
        /// <summary>
        /// The whole part list is serialized by Newtonsoft into a single JSON text field named
        /// "list". Returns true when the reply parses, and false on any exception.
        /// </summary>
        public static async Task<bool> SaveWHPartList(List<WHPart> parts)
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "save_whpart_list", MultiParamType.Field);
                req.AddParam("list", JsonConvert.SerializeObject(parts), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI));

            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the envelope id and the sublet id. The reply is parsed but ignored, and exceptions
        /// are swallowed, so the caller gets no result.
        /// </summary>
        public static async Task SendSublet(Int64 env, int sid)
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "send_sublet", MultiParamType.Field);
                req.AddParam("envelope_id", env.ToString(), MultiParamType.Field);
                req.AddParam("sublet_id", sid.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI));

            }
            catch
            {

            }
        }
        /// <summary>
        /// Triggers the server's picture-export action for the envelope id taken from the WFItem.
        /// Errors are swallowed, and nothing is returned.
        /// </summary>
        public static async Task ExportCCC(WFItem env)
        {
            try
            {
                var req = new MultiPostSend();
                req.AddParam("action", "export_ccc_pics", MultiParamType.Field);
                req.AddParam("envelope_id", env.Envelope_id.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI));

            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs synchronously. First it updates the local assignment for every id in d through
        /// SetAssignUserTODetail, so the cache reflects the change before any server call is made.
        /// </summary>
        public static void SaveLabors(Int64 env, int user_id, List<int> d, bool isChecked)
        {
            var payrollExceptions = DefaultData.Instance.pex_items.Where(i => i.type == 0).ToList();

            foreach (var userid in d)
            {
                DefaultData.Instance.SetAssignUserTODetail(env, user_id, userid, isChecked);
            }

            // Queues one Task.Run per id to call SendSaveLabor. The tasks are not awaited, so
            // SaveLabors returns before the sends finish, and their order is not fixed. Each
            // lambda captures its own foreach variable, so every task sends its own id.
            foreach (var item in d)
            {
                Task.Run(() =>
                {
                    SendSaveLabor(env, user_id, item, isChecked);
                });
            }
        }

    }
}
