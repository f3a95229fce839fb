using IxroVio.Connection;
using IxroVio.Data.DataInfo;
using IxroVio.Data.EstimateRules;
using IxroVio.Data.UpdateQueue;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The loads that fill DefaultData at start (ReadItems starts the ...Old ones each on a thread and
    /// waits for their Loads flags) and the reads that other parts call under these names.
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// Signs in at the server: SessionInfo gets the user and the companies they may work in, each
        /// with its server. Returns null, else what went wrong
        /// </summary>
        public static async Task<string> SignIn(string login, string pass)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "login");
                p.AddParam("login", login);
                p.AddParam("password", pass);
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                if (JSONHelper.GetString(json["status"]) != "ok")
                {
                    return JSONHelper.GetString(json["error"]);
                }
                var res = json["result"];
                var s = SessionInfo.Instance;
                s.user_id = res["user_id"].Value<int>();
                s.Name = JSONHelper.GetString(res["name"]);
                s.login = login;
                s.pass = pass;
                s.Session = JSONHelper.GetString(res["session"]);
                s.XUSERToken = JSONHelper.GetString(res["token"]);
                s.role_acts = res["role_acts"].ToObject<List<int>>();
                s.def_ins = res["def_ins"].Value<int>();
                s.companies = res["companies"].ToObject<List<UserCompanyData>>();
                return null;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return e.Message;
            }
        }

        /// <summary>
        /// Makes one of the signed-in user's companies the active one: its roles, and its server as URI
        /// </summary>
        public static void SetCompany(int company_id)
        {
            var s = SessionInfo.Instance;
            var c = s.GetCompany(company_id);
            s.company_id = c.company_id;
            s.company_type = c.company_type;
            s.roles = c.userRoles;
            DefaultData.Instance.URI = s.GetActiveIp().URL;
        }

        public static List<Persons> GetBtEst(JToken j) => JSONHelper.GetBtEst(j);

        public static Task<List<WFItem>> ReadOneItem(long env_id) => OldReadItemsEdit(env_id);

        public static async void ReadItemsOld()
        {
            await OldReadItems();
            Loads.INS.LoadItems = true;
        }

        public static async void ReadStatusHistoryOld() => await ReadStatusHistory(WFSettings.Instance.DaysRead);

        public static async void ReadConfOld()
        {
            await ReadConf();
            Loads.INS.LoadConf = true;
        }

        public static async void ReadAllDetailOld() => await ReadAllDetail();

        public static async void ReadPartsWHOld() => await ReadPartsWH();

        public static async void ReadAllStaitmentsOld()
        {
            await ReadAllStaitments();
            Loads.INS.LoadStaits = true;
        }

        public static async void ReadCaseNotesOld()
        {
            await ReadCaseNotes();
            Loads.INS.LoadNotes = true;
        }

        public static async void ReadCaseNotesTypesOld()
        {
            await ReadCaseNotesTypes();
            Loads.INS.LoadNTypes = true;
        }

        public static async void ReadAllCaseParamOld() => await ReadAllCaseParam();

        public static async void GegCicleOld() => await GegCicle();

        /// <summary>
        /// The status history of the last days: moves go to h_stat, the rest (type 1000 and up) to knw_stat
        /// </summary>
        public static async Task<bool> ReadStatusHistory(int days)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_status_history");
                p.AddParam("days", days.ToString());
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                JSONHelper.ParseStats(json["result"], out List<StatUSHistory> known, out List<StatUSHistory> history);
                DefaultData.Instance.knw_stat = known;
                DefaultData.Instance.h_stat = history;
                return true;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
            finally
            {
                Loads.INS.LoadHistory = true;
            }
        }

        /// <summary>
        /// The company's configuration: users by group and their params, insurances, statuses, operation types,
        /// complete statuses and zero labor exceptions
        /// </summary>
        public static async Task<bool> ReadConf()
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "mob_readconf");
                p.AddParam("company_id", SessionInfo.Instance.company_id.ToString());
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                var res = json["result"];
                var data = DefaultData.Instance;
                data.users = res["users"].ToObject<List<Persons>>();
                data.estim = res["estim"].ToObject<List<Persons>>();
                data.bodytech = res["bodytech"].ToObject<List<Persons>>();
                data.painters = res["painters"].ToObject<List<Persons>>();
                data.auditors = res["auditors"].ToObject<List<Persons>>();
                data.Insurances = res["insurances"].ToObject<List<InsuranceInfo>>();
                data.OperationTypes = res["operation_types"].ToObject<List<OperationTypes>>();
                data.LaborTypes = res["labor_types"]?.ToObject<List<LaborTypes>>() ?? new List<LaborTypes>();
                data.CaseCheckList = res["check_lists"]?.Select(j => new CheckList.CaseCheckList(j)).ToList() ?? new List<CheckList.CaseCheckList>();
                data.CompleteStatuses = res["complete_statuses"].ToObject<List<int>>();
                data.ZeroLaborExceptions = res["zero_labor"].ToObject<List<ZeroLaborException>>();
                data.StorePlaces = res["store_places"]?.Select(j => new EstStorePlace(j)).ToList() ?? new List<EstStorePlace>();
                data.users_params = res["users_params"]?.Select(j => new UsersParam(j)).ToList() ?? new List<UsersParam>();
                var stat = new ListStat();
                stat.NewParseFromConfig(res["statuses"]);
                data.StatList = stat;
                return true;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
        }

        /// <summary>
        /// The estimate lines of the cases read (["result"]["list"]) and their params (["result"]["param"])
        /// </summary>
        public static async Task<bool> ReadAllDetail()
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_all_details");
                p.AddParam("days", WFSettings.Instance.DaysRead.ToString());
                p.AddParam("like_file", "true");
                p.AddParam("zip_resp", "true");
                byte[] body = ZipHelper.Decompress(await p.GetFile(DefaultData._instance.URI + "/", false, 180000));
                JObject json = JObject.Parse(Encoding.UTF8.GetString(body));
                JSONHelper.ParseDetails(json["result"], out List<DetailItem> dlist, out List<DetailItemParam> pdlist);
                DefaultData.Instance.all_details = dlist;
                DefaultData.Instance.details_params = pdlist;
                return true;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
            finally
            {
                Loads.INS.LoadDet = true;
            }
        }

        public static async Task<bool> ReadPartsWH()
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_whparts");
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                JSONHelper.ParseWHParts(json["result"], out List<WHPart> list);
                DefaultData.Instance.parts_list = list;
                DefaultData.Instance.SetPartParam();
                return true;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
            finally
            {
                Loads.INS.LoadParts = true;
            }
        }

        public static async Task<bool> ReadAllCaseParam()
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_all_case_params");
                p.AddParam("days", WFSettings.Instance.DaysRead.ToString());
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                JSONHelper.ParseCaseParams(json["result"], out List<WFItemParam> list);
                DefaultData.Instance.items_params = list;
                DefaultData.Instance.HandCaseParams();
                return true;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
            finally
            {
                Loads.INS.LoadCasePars = true;
            }
        }

        /// <summary>
        /// The cases worked in the last days (workItems), which the cycle statistics go over
        /// </summary>
        public static async Task<bool> GegCicle()
        {
            try
            {
                return await ReadItemsWork(WFSettings.Instance.DaysRead);
            }
            finally
            {
                Loads.INS.LoadCicle = true;
            }
        }

        public static async void ReadAllCustomDetailOld()
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_custom_details");
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                DefaultData.Instance.CustomDetails = json["result"].ToObject<List<CustomDetail>>();
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
            }
        }

        /// <summary>
        /// The last changes queued on the server (up to limit)
        /// </summary>
        public static async Task<List<QueueUpdateItem>> GetQueueUpdate(int limit)
        {
            var list = new List<QueueUpdateItem>();
            try
            {
                MultiPostSend p = new MultiPostSend();
                p.AddParam("action", "get_queue_update");
                p.AddParam("limit", limit.ToString());
                JObject json = JObject.Parse(await p.GetResp(DefaultData._instance.URI + "/"));
                foreach (var j in json["result"])
                {
                    list.Add(new QueueUpdateItem(JSONHelper.GetLong(j["id"]), JSONHelper.GetLong(j["envelope_id"]),
                        JSONHelper.GetString(j["date"]), JSONHelper.GetString(j["data"]), JSONHelper.GetInt(j["type"])));
                }
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
            }
            return list;
        }

        public static async void GetEstLineRuleTpls()
        {
            List<EstLineRuleTpl> list = new List<EstLineRuleTpl>();
            try
            {
                MultiPostSend mpc = new MultiPostSend();
                mpc.AddParam("action", "get_line_rule_tpls", MultiParamType.Field);
                JObject json = JObject.Parse(await mpc.GetResp(DefaultData._instance.URI + "/"));
                foreach (var f in json["result"])
                {
                    list.Add(new EstLineRuleTpl(f));
                }
                DefaultData.Instance.EstLineRuleTpls = list;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
            }
        }

        /// <summary>
        /// The signed-in user's estimate messages
        /// </summary>
        public static async Task<List<EstMEssage>> ReadMessages(bool all = false, bool statuses = false, long from_id = -1, long less_id = -1, int type = 0, int limit = 200)
        {
            var mes = new List<EstMEssage>();
            try
            {
                MultiPostSend req = new MultiPostSend();
                req.AddParam("action", "get_est_messages", MultiParamType.Field);
                req.AddParam("user_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
                req.AddParam("all", all.ToString(), MultiParamType.Field);
                req.AddParam("statuses", statuses.ToString(), MultiParamType.Field);
                req.AddParam("from_id", from_id.ToString(), MultiParamType.Field);
                req.AddParam("less_id", less_id.ToString(), MultiParamType.Field);
                req.AddParam("type", type.ToString(), MultiParamType.Field);
                req.AddParam("limit", limit.ToString(), MultiParamType.Field);
                JObject j = JObject.Parse(await req.GetResp(DefaultData._instance.URI + "/"));
                foreach (JToken item in j["result"])
                {
                    mes.Add(new EstMEssage(item) { InBound = JSONHelper.GetBool(item["InBound"]) });
                }
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
            }
            return mes;
        }
    }
}
