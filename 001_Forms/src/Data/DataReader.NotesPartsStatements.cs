/*
 * Wraps a set of server requests. Each method builds a MultiPostSend form whose "action" field
 * names the request, posts it to DefaultData._instance.URI (mostly with a trailing slash) or to
 * SURI, and parses the JSON reply with Newtonsoft. Some methods return the parsed objects. Others
 * store them on shared singletons (DefaultData.Instance, WFSettings.Instance,
 * SubletVendor.Instance, CaseNotesTypes) and return only a bool, so callers read the data from
 * those singletons after awaiting. Every method catches all exceptions and maps failure to a
 * default: false, 0, an empty or partly filled list, or, for messages, the previously cached list.
 * The cache-filling readers assign their lists only after the whole reply has parsed, so a failed
 * call leaves the earlier cached data in place.
 */
using IxroVio.Connection;
using IxroVio.Data.DataInfo;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    public partial class DataReader
    {
        /// <summary>
        /// Sends only the action field and passes the raw reply text to
        /// SubletVendor.Instance.ParseJson, which fills the shared vendor instance. True means
        /// neither the request nor that parse threw; it does not mean any vendors were found.
        /// </summary>
        public static async Task<bool> GetSubletVendors()
        {
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "get_sublet_vendors", MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/", false);
                DataInfo.SubletVendor.Instance.ParseJson(res);

                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Posts the query to SURI and reads data.items, building one FoundedPart per item. A
        /// failure part way through, such as a missing data key or an item the FoundedPart
        /// constructor rejects, still returns the parts added before it. The list can therefore be
        /// partial, and it is empty on a network failure.
        /// </summary>
        public static async Task<List<FoundedPart>> SearchPart(string query)
        {
            List<FoundedPart> parts = new List<FoundedPart>();
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "search_part", MultiParamType.Field);
                multiPostSend.AddParam("query", query, MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.SURI);
                JObject json = JObject.Parse(res);
                var list = json["data"]["items"];
                foreach (var item in list)
                {
                    FoundedPart part = new FoundedPart(item);
                    parts.Add(part);
                }
            }
            catch (Exception)
            {
            }
            return parts;
        }

        /// <summary>
        /// Reads the dialog messages for one envelope; env_id defaults to 0 and is sent as "0". The
        /// days field comes from WFSettings.Instance.DaysRead. A successful read replaces
        /// DefaultData.Instance.DMeassages, and a failed read returns the list cached by the last
        /// success.
        /// </summary>
        public static async Task<List<DMessage>> ReadMessges(long env_id = 0)
        {
            List<DMessage> list = new List<DMessage>();
            // Proceeds only if the session has role 2 or the SHOW_CUSTOMER_MSGS action. Otherwise
            // it returns an empty list and leaves the cached messages untouched.
            if (!SessionInfo.Instance.roles.Contains(2) && !SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CUSTOMER_MSGS))
                return list;
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "get_dialog_msgs", MultiParamType.Field);
                multiPostSend.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("days", WFSettings.Instance.DaysRead.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("like_file", "true", MultiParamType.Field);
                multiPostSend.AddParam("zip_resp", "true", MultiParamType.Field);

                // The reply is requested zipped, so it is fetched as raw bytes rather than text.
                // The third argument works out to 180000. ZipHelper.Decompress unpacks the bytes,
                // which are then decoded as UTF-8 before JSON parsing.
                byte[] resp = await multiPostSend.GetFile(DefaultData._instance.URI + "/", false, 3 * 60000);
                var body = ZipHelper.Decompress(resp);

                JObject json = JObject.Parse(Encoding.UTF8.GetString(body));
                var jlist = json["result"];
                foreach (var i in jlist)
                {
                    DMessage dMessage = new DMessage();
                    dMessage.envelope_id = i["envelope_id"].Value<long>();
                    dMessage.id = i["id"].Value<int>();
                    dMessage.date = i["date"].Value<DateTime>();
                    dMessage.text = i["text"].Value<string>();
                    dMessage.from = i["from"].Value<string>();
                    // Any "from" value other than the exact string "0" marks the message inbound.
                    // A null "from" also compares unequal to "0" and counts as inbound.
                    dMessage.InBound = dMessage.from != "0";
                    dMessage.to_num = JSONHelper.GetString(i["to_num"]);
                    dMessage.user_id = JSONHelper.GetInt(i["user_id"]);
                    dMessage.not_sended = JSONHelper.GetInt(i["not_sended"]);
                    dMessage.last_error = JSONHelper.GetString(i["last_error"]);
                    list.Add(dMessage);
                }
                // Sorts ascending by date, so the oldest message comes first. List.Sort is not
                // stable, so messages with equal dates may swap order.
                list.Sort((x, y) => x.date.CompareTo(y.date));
                // The cache is replaced only here, after every item has parsed. An exception on
                // any item skips this line and falls to the catch below.
                DefaultData.Instance.DMeassages = list;
            }
            catch (Exception)
            {
                // Returns whatever the cache held before this call instead of an empty list, so
                // the caller still gets the earlier messages after a timeout or a bad reply.
                list = DefaultData.Instance.DMeassages;
                return list;
            }
            return list;
        }

        /// <summary>
        /// Downloads the given url as bytes, passing true and 10 to GetFile. Any failure yields a
        /// zero-length array rather than null, so callers should test Length.
        /// </summary>
        public static async Task<byte[]> GetFileT(string url)
        {
            byte[] file = new byte[0];
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                file = await multiPostSend.GetFile(url, true, 10);
            }
            catch
            {
            }
            return file;
        }

        /// <summary>
        /// Creates a case from a WFItem and returns the new envelope id, or 0 on any failure.
        /// Mileage, arrival_type, veh_action and note are sent as fixed "0", "0", "0" and "".
        /// is_create_new is always "1". Invite maps to create_customer "1" or "0", and ems is sent
        /// as its number.
        /// </summary>
        public static async Task<long> AddNewCase(WFItem env, bool Invite = false, int ems = 0)
        {
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "mob_save_new_case", MultiParamType.Field);
                multiPostSend.AddParam("make", env.Make, MultiParamType.Field);
                multiPostSend.AddParam("model", env.Model, MultiParamType.Field);
                // Only vin, plate, LNAme and Email are replaced by an empty string when null.
                // Make, Model, claim, owner name, phone and the address fields are passed exactly
                // as they are.
                multiPostSend.AddParam("vin", env.Vin ?? "", MultiParamType.Field);
                multiPostSend.AddParam("plate", env.plate ?? "", MultiParamType.Field);
                multiPostSend.AddParam("build", env.Year.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("milage", "0", MultiParamType.Field);
                // Owner and company ids come from the SessionInfo singleton, so the session must
                // be filled before this call.
                multiPostSend.AddParam("case_owner_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("arrival_type", "0", MultiParamType.Field);
                multiPostSend.AddParam("veh_action", "0", MultiParamType.Field);
                multiPostSend.AddParam("note", "", MultiParamType.Field);
                multiPostSend.AddParam("ins_grp_id", env.insurance_id.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("claim", env.claim, MultiParamType.Field);
                multiPostSend.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("create_customer", Invite ? "1" : "0", MultiParamType.Field);
                multiPostSend.AddParam("first_name", env.OwnerName, MultiParamType.Field);
                multiPostSend.AddParam("last_name", env.LNAme?? "", MultiParamType.Field);
                multiPostSend.AddParam("email", env.Email ??"", MultiParamType.Field);
                multiPostSend.AddParam("cell", env.OwnerPhone, MultiParamType.Field);
                multiPostSend.AddParam("zip", env.Zip, MultiParamType.Field);
                multiPostSend.AddParam("address", env.Addr, MultiParamType.Field);
                multiPostSend.AddParam("state", env.State, MultiParamType.Field);
                multiPostSend.AddParam("city", env.City, MultiParamType.Field);
                multiPostSend.AddParam("is_create_new", "1", MultiParamType.Field);
                multiPostSend.AddParam("create_ems", ems.ToString(), MultiParamType.Field);
                var res = await multiPostSend.GetResp(DefaultData._instance.URI);
                JObject json = JObject.Parse(res);
                long id = 0;
                // The id is read as a string and then parsed. A reply of envelope_id 57 gives "57"
                // and returns 57. A non-numeric value fails TryParse and the method falls through
                // to return 0, the same value as a failure.
                if (long.TryParse(json["result"]["envelope_id"].Value<string>(), out id))
                {
                    return id;
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Loads the statement definitions (result.staitments) and the statement-to-envelope links
        /// (result.list) into DefaultData.Instance. If either key is missing or is not an array,
        /// that list stays empty but is still stored, and the method returns true. A missing result
        /// key throws on indexing, and the method returns false.
        /// </summary>
        public static async Task<bool> ReadAllStaitments()
        {
            List<DataInfo.StaitmenInfo> sList = new List<DataInfo.StaitmenInfo>();
            List<DataInfo.StaitmentItem> stList = new List<DataInfo.StaitmentItem>();
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "get_staitments", MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"]["staitments"] is JArray)
                {
                    var jlist = json["result"]["staitments"];
                    foreach (var i in jlist)
                    {
                        DataInfo.StaitmenInfo staitmenInfo = new DataInfo.StaitmenInfo();
                        staitmenInfo.id = i["id"].Value<int>();
                        staitmenInfo.index = i["index"].Value<int>();
                        staitmenInfo.Name = i["Name"].Value<string>();
                        staitmenInfo.Group = i["Group"].Value<int>();
                        sList.Add(staitmenInfo);
                    }
                }

                if (json["result"]["list"] is JArray)
                {
                    var jlist = json["result"]["list"];
                    foreach (var i in jlist)
                    {
                        DataInfo.StaitmentItem staitmentItem = new DataInfo.StaitmentItem();
                        staitmentItem.id = i["id"].Value<int>();
                        staitmentItem.index = i["index"].Value<int>();
                        staitmentItem.Name = i["Name"].Value<string>();
                        staitmentItem.Group = i["Group"].Value<int>();
                        staitmentItem.statement_id = i["statement_id"].Value<int>();
                        staitmentItem.envelope_id = i["envelope_id"].Value<int>();
                        stList.Add(staitmentItem);
                    }
                }
                // Both cached lists are written only after both arrays have parsed. Each property
                // is first set to null and then to the new list.
                DefaultData.Instance.StaitList = null;
                DefaultData.Instance.StaitListItems = null;
                DefaultData.Instance.StaitList = sList;
                DefaultData.Instance.StaitListItems = stList;
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the boolean in result when the reply has one. A reply without a result key
        /// counts as success, and only an exception gives false.
        /// </summary>
        public static async Task<bool> DeleteStaitments(int sid)
        {
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "delete_staitments", MultiParamType.Field);
                multiPostSend.AddParam("sid", sid.ToString(), MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"] != null)
                {
                    return json["result"].Value<bool>();
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Links statement sid to envelope env_id and returns the integer the server puts in
        /// result. It returns 0 when result is absent or the call fails.
        /// </summary>
        public static async Task<int> SaveStaitments(long env_id, int sid)
        {
            int id = 0;
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "save_staitments", MultiParamType.Field);
                multiPostSend.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("statement_id", sid.ToString(), MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"] != null)
                {
                    id = json["result"].Value<int>();
                }
                return id;
            }
            catch
            {
            }
            return id;
        }

        /// <summary>
        /// Fetches the notes for one envelope and returns them without caching. An item that fails
        /// to deserialize is replaced by a default CaseNotes, so the list has one entry per array
        /// element.
        /// </summary>
        public static async Task<List<CaseNotes>> ReadCaseNotes(long env_id)
        {
            List<CaseNotes> List = new List<CaseNotes>();
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "get_notes", MultiParamType.Field);
                multiPostSend.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"] is JArray)
                {
                    var jlist = json["result"];
                    foreach (var i in jlist)
                    {
                        CaseNotes caseNotes = new CaseNotes();
                        try
                        {
                            // On a deserialize failure caseNotes keeps the default instance
                            // created just above, and that instance is still added.
                            caseNotes = JsonConvert.DeserializeObject<CaseNotes>(i.ToString());
                        }
                        catch
                        {
                        }
                        List.Add(caseNotes);
                    }
                }
                return List;
            }
            catch
            {
            }
            return List;
        }

        /// <summary>
        /// Same request without an envelope_id. The result goes to DefaultData.Instance.CaseNotes
        /// instead of being returned. It returns false only when the request or the outer parse
        /// throws, and the old cache then stays.
        /// </summary>
        public static async Task<bool> ReadCaseNotes()
        {
            List<CaseNotes> List = new List<CaseNotes>();
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "get_notes", MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"] is JArray)
                {
                    var jlist = json["result"];
                    foreach (var i in jlist)
                    {
                        CaseNotes caseNotes = new CaseNotes();
                        try
                        {
                            caseNotes = JsonConvert.DeserializeObject<CaseNotes>(i.ToString());
                        }
                        catch
                        {
                        }
                        List.Add(caseNotes);
                    }
                }
                DefaultData.Instance.CaseNotes = null;
                DefaultData.Instance.CaseNotes = List;
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Reads the note types from SURI under data and hands them to CaseNotesTypes.SetList.
        /// SetList is still called with an empty list when data is not an array. Items that fail to
        /// deserialize become default CaseNoteTypeItem entries.
        /// </summary>
        public static async Task<bool> ReadCaseNotesTypes()
        {
            List<CaseNoteTypeItem> List = new List<CaseNoteTypeItem>();
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "get_note_types", MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.SURI);
                JObject json = JObject.Parse(res);
                if (json["data"] is JArray)
                {
                    var jlist = json["data"];
                    foreach (var i in jlist)
                    {
                        CaseNoteTypeItem caseNotes = new CaseNoteTypeItem();
                        try
                        {
                            caseNotes = JsonConvert.DeserializeObject<CaseNoteTypeItem>(i.ToString());
                        }
                        catch
                        {
                        }
                        List.Add(caseNotes);
                    }
                }

                CaseNotesTypes.SetList(List);
                return true;
            }
            catch
            {
                // Loads.INS.LoadNTypes is set only on this failure path. A successful load leaves
                // it unchanged.
                Loads.INS.LoadNTypes = true;
            }

            return false;
        }

        /// <summary>
        /// Sends the whole note serialized as JSON and returns the integer in result. It returns 0
        /// when result is absent or the call fails.
        /// </summary>
        public static async Task<int> DeleteCaseNote(CaseNotes note)
        {
            int id = 0;
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "del_notes", MultiParamType.Field);
                multiPostSend.AddParam("note", JsonConvert.SerializeObject(note), MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"] != null)
                {
                    id = json["result"].Value<int>();
                }
                return id;
            }
            catch
            {
            }
            return id;
        }

        /// <summary>
        /// Like DeleteCaseNote, but also sends the acting user id from the session. It returns the
        /// integer in result, or 0.
        /// </summary>
        public static async Task<int> SetCaseNote(CaseNotes note)
        {
            int id = 0;
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "set_notes", MultiParamType.Field);
                multiPostSend.AddParam("note", JsonConvert.SerializeObject(note), MultiParamType.Field);
                multiPostSend.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"] != null)
                {
                    id = json["result"].Value<int>();
                }
                return id;
            }
            catch
            {
            }
            return id;
        }

        /// <summary>
        /// Sends only the part id. The reply content is not examined: any reply that parses as a
        /// JSON object returns true.
        /// </summary>
        public static async Task<bool> DelWHPart(WHPart part)
        {
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "del_whpart", MultiParamType.Field);
                multiPostSend.AddParam("id", part.id.ToString(), MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Sends all four parameter fields via ToString and returns the integer in result. It
        /// returns 0 when result is absent or the call fails.
        /// </summary>
        public static async Task<int> SetPartParam(WHPartParam param)
        {
            int id = 0;
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "set_whpart_param", MultiParamType.Field);
                multiPostSend.AddParam("id", param.id.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("part_id", param.part_id.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("param", param.param.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("value", param.value.ToString(), MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"] != null)
                {
                    id = json["result"].Value<int>();
                }
                return id;
            }
            catch
            {
            }
            return id;
        }

        /// <summary>
        /// Sends the same four fields as SetPartParam. It returns result read as a bool, and false
        /// when result is absent or the call fails.
        /// </summary>
        public static async Task<bool> DelPartParam(WHPartParam param)
        {
            bool id = false;
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "del_whpart_param", MultiParamType.Field);
                multiPostSend.AddParam("id", param.id.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("part_id", param.part_id.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("param", param.param.ToString(), MultiParamType.Field);
                multiPostSend.AddParam("value", param.value.ToString(), MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"] != null)
                {
                    id = json["result"].Value<bool>();
                }
                return id;
            }
            catch
            {
            }
            return id;
        }

        /// <summary>
        /// Rebuilds WFSettings.Instance.QBItemsList from the result.data object. The reply's own
        /// property names are discarded and each value is stored under a 1-based index in reply
        /// order, so {"a":"X","b":"Y"} becomes {1:"X",2:"Y"}. It returns true even when data is not
        /// an object, and the stored list is then left unchanged.
        /// </summary>
        public static async Task<bool> ReadQBItemss()
        {
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "get_qb_items", MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"]["data"] is JObject)
                {
                    Dictionary<int, string> dic = new Dictionary<int, string>();
                    var jobj = json["result"]["data"];
                    int index = 1;
                    foreach (var i in jobj)
                    {
                        // Each element of a JObject is a JProperty, and First is its value, read
                        // here as a string.
                        var pair = i.First.Value<string>();
                        if (!dic.ContainsKey(index))
                        {
                            dic.Add(index, pair);
                            ++index;
                        }
                    }
                    WFSettings.Instance.QBItemsList = dic;
                }
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Saves the items string and then rebuilds QBItemsList from the reply, numbering entries
        /// from 1 exactly as ReadQBItemss does.
        /// </summary>
        public static async Task<bool> SaveQBItemss(string items)
        {
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "save_qb_items", MultiParamType.Field);
                multiPostSend.AddParam("qb_items", items, MultiParamType.Field);
                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"]["data"] is JObject)
                {
                    Dictionary<int, string> dic = new Dictionary<int, string>();
                    var jobj = json["result"]["data"];
                    int index = 1;
                    foreach (var i in jobj)
                    {
                        var pair = i.First.Value<string>();
                        if (!dic.ContainsKey(index))
                        {
                            dic.Add(index, pair);
                            ++index;
                        }
                    }
                    WFSettings.Instance.QBItemsList = dic;
                }
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Posts the query and maps each element of result.data to a WFShortItem. A failure part
        /// way through returns the items already added, and an empty list if nothing was added.
        /// </summary>
        public static async Task<List<WFShortItem>> SearchCases(string query)
        {
            List<WFShortItem> list = new List<WFShortItem>();
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "search_case", MultiParamType.Field);
                multiPostSend.AddParam("query", query, MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.URI + "/");
                JObject json = JObject.Parse(res);
                if (json["result"]["data"] is JArray)
                {
                    var jlist = json["result"]["data"];
                    foreach (var i in jlist)
                    {
                        list.Add(new WFShortItem(i));
                    }
                }
                return list;
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Sends the details, vendors and case, each serialized to JSON, together with the session
        /// user name and the extension from WFSettings.Instance.AsteriskInfo, to SURI.
        /// </summary>
        public static async Task<bool> SendToVendorPart(List<DetailItem> details,
            List<SubletVendorItem> vendors, WFItem env)
        {
            try
            {
                MultiPostSend multiPostSend = new MultiPostSend();
                multiPostSend.AddParam("action", "send_to_vendor_parts", MultiParamType.Field);
                multiPostSend.AddParam("details", JsonConvert.SerializeObject(details), MultiParamType.Field);
                multiPostSend.AddParam("vendors", JsonConvert.SerializeObject(vendors), MultiParamType.Field);
                multiPostSend.AddParam("env", JsonConvert.SerializeObject(env), MultiParamType.Field);
                multiPostSend.AddParam("user_name", SessionInfo.Instance.Name, MultiParamType.Field);
                multiPostSend.AddParam("user_ext", WFSettings.Instance.AsteriskInfo.extend, MultiParamType.Field);

                var res = await multiPostSend.GetResp(DefaultData._instance.SURI);
                JObject json = JObject.Parse(res);
                // Succeeds only when result.data is true. A missing result or data key throws, and
                // the method returns false.
                if (json["result"]["data"].Value<bool>())
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
