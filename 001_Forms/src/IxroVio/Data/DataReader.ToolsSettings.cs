using IxroVio.Connection;
using IxroVio.Data.CheckList;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The settings' and tools' requests: case check lists and their answers, the phone book
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// Saves a case check list (del: deletes it) and keeps DefaultData.CaseCheckList as the server has it;
        /// a new list gets the id the server answers (["result"]["id"])
        /// </summary>
        public static async Task<bool> SetCheckList(CaseCheckList clist, bool del = false)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "set_check_list");
                p.AddParam("id", clist.CaseCheckListId.ToString());
                p.AddParam("name", clist.CaseCheckListName);
                p.AddParam("object_id", clist.CaseCheckObjectId.ToString());
                p.AddParam("type", ((int)clist.Type).ToString());
                p.AddParam("roles", clist._roles ?? "");
                p.AddParam("data", clist.data ?? "");
                p.AddParam("fields", clist.GetWebFieldList());
                p.AddParam("del", del ? "1" : "0");
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                int id = JSONHelper.GetInt(jres["result"]["id"]);
                if (id <= 0)
                    return false;
                var list = DefaultData.Instance.CaseCheckList;
                list.RemoveAll(i => i.CaseCheckListId == id);
                if (!del)
                {
                    clist.CaseCheckListId = id;
                    list.Add(clist);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
        }

        /// <summary>
        /// Sends a case's answer to a check list (the fields with their values, as CaseCheckList(envelope_id, JToken)
        /// reads them back) and the picture files of its ImagePath fields
        /// </summary>
        public static async Task<bool> SetCheckListAnswer(long env_id, CaseCheckList clist, List<string> files)
        {
            try
            {
                var answer = new JObject
                {
                    ["CaseCheckListId"] = clist.CaseCheckListId,
                    ["CaseCheckListName"] = clist.CaseCheckListName,
                    ["CaseCheckObjectId"] = clist.CaseCheckObjectId,
                    ["CaseCheckListEnvelope"] = env_id,
                    ["Type"] = (int)clist.Type,
                    ["roles"] = clist._roles ?? "",
                    ["data"] = clist.data ?? "",
                    ["fields"] = new JArray(clist.Fields.Select(f => new JObject
                    {
                        ["CaseCheckListFieldId"] = f.CaseCheckListFieldId,
                        ["CaseCheckListFieldTitle"] = f.CaseCheckListFieldTitle,
                        ["CaseCheckListFieldIndex"] = f.CaseCheckListFieldIndex,
                        ["CaseCheckListFieldRequired"] = f.CaseCheckListFieldRequired,
                        ["data"] = f.data ?? "",
                        ["Type"] = (int)f.Type,
                        ["CaseCheckListFieldValue"] = f.CaseCheckListFieldValue == null ? null : JToken.FromObject(f.CaseCheckListFieldValue),
                    })),
                };
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "set_check_list_answer");
                p.AddParam("envelope_id", env_id.ToString());
                p.AddParam("check_list_id", clist.CaseCheckListId.ToString());
                p.AddParam("answer", answer.ToString(Newtonsoft.Json.Formatting.None));
                int n = 0;
                foreach (var f in files.Where(i => !string.IsNullOrEmpty(i) && File.Exists(i)))
                {
                    p.AddParam("file" + n++, Path.GetFileName(f), MultiParamType.File, File.ReadAllBytes(f));
                }
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                return JSONHelper.GetString(jres["status"]) == "ok";
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
        }

        /// <summary>
        /// The company's phone book (["result"]), kept in DefaultData.Phones
        /// </summary>
        public static async Task<List<PhoneBook>> GetPhones()
        {
            var list = new List<PhoneBook>();
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_phone_book");
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                foreach (var j in jres["result"])
                {
                    var ph = j.ToObject<PhoneBook>();
                    ph.ParseData();
                    list.Add(ph);
                }
                DefaultData.Phones = list;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
            }
            return list;
        }

        /// <summary>
        /// Saves a phone book entry (a new one gets the id the server answers, ["result"]["id"]); del deletes it
        /// </summary>
        public static async Task<bool> SaveUpdatePhoneBook(PhoneBook ph)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "save_phone_book");
                p.AddParam("id", ph.id.ToString());
                p.AddParam("user_id", ph.user_id.ToString());
                p.AddParam("type", ph.type.ToString());
                p.AddParam("obj_id", ph.obj_id.ToString());
                p.AddParam("name", ph.name ?? "");
                p.AddParam("phone", ph.phone ?? "");
                p.AddParam("del", ph.del ? "1" : "0");
                p.AddParam("data", ph.data ?? "");
                JObject jres = JObject.Parse(await p.GetResp(DefaultData._instance.URI));
                int id = JSONHelper.GetInt(jres["result"]["id"]);
                if (id <= 0)
                    return false;
                ph.id = id;
                return true;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
        }
    }
}
