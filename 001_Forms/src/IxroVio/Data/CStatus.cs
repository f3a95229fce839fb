/*
 * Holds the catalog of case statuses and which statuses each role may view or set. ListStat keeps
 * the status list and per-role RoleStatus entries, and publishes itself through the static
 * Instance when constructed; GetTitle and GetStat read Instance rather than the object they are
 * called on. Data comes either from NewParseFromConfig, which reads statuses and role lists from
 * one array, or from Parse followed by ParseRoles, which resolves role status ids against the
 * already loaded list. The query methods answer per-role visibility and return status lists sorted
 * by Index.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroVio.Data
{
    public class CStatus
    {
        /// <summary>
        /// Arguments come in the order id, name, group, index, which is the order Parse passes
        /// them.
        /// </summary>
        public CStatus(int id, string name, int group, int index)
        {
            this.id = id;
            this.Name = name;
            this.Index = index;
            this.Group = group;
        }

        /// <summary>
        /// Parameterless form used when fields are filled one by one and as the empty result of
        /// GetStat.
        /// </summary>
        public CStatus() { }
        public int id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Sort key for the status lists that ListStat sorts and returns.
        /// </summary>
        public int Index { get; set; }

        public int Group { get; set; }
    }

    /// <summary>
    /// Visibled holds statuses the role may view and Setted those it may set, filled from view/move
    /// lists or from role keys "1" and "2".
    /// </summary>
    public class RoleStatus
    {
        public int role_id { get; set; }
        public List<CStatus> Visibled = new List<CStatus>();
        public List<CStatus> Setted = new List<CStatus>();
    }

    public class ListStat
    {
        /// <summary>
        /// Reassigned by every ListStat constructor, so the most recently created instance is the
        /// one static lookups use.
        /// </summary>
        public static ListStat Instance;
        public List<CStatus> List = new List<CStatus>();
        public List<RoleStatus> roleStat = new List<RoleStatus>();
        public ListStat()
        {
            List.Sort((x, y) => x.Index.CompareTo(y.Index));
            Instance = this;
        }
        /// <summary>
        /// Scans the whole list without stopping, so with duplicate ids the last match's name wins;
        /// returns "Unknown" when nothing matches.
        /// </summary>
        public static string GetTitle(int id)
        {
            string s = "Unknown";

            foreach (CStatus s1 in Instance.List)
            {
                if (s1.id == id)
                {
                    s = s1.Name;
                }
            }
            return s;
        }

        /// <summary>
        /// Returns the first status with this id from Instance.List. On a miss it returns false
        /// together with a new empty CStatus, never null.
        /// </summary>
        public bool GetStat(int id, out CStatus stat)
        {
            stat = new CStatus();
            foreach (CStatus s1 in Instance.List)
            {
                if (s1.id == id)
                {
                    stat = s1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sorts the given list in place by Index and returns the same object; List.Sort is not
        /// stable, so statuses sharing an Index may swap order.
        /// </summary>
        public List<CStatus> Sort(List<CStatus> list)
        {
            list.Sort((x, y) => x.Index.CompareTo(y.Index));
            return list;
        }



        /// <summary>
        /// Парсит массив статусов, 
        /// формируя список доступных статусов для роли на просмотр и на установку
        /// </summary>
        /// <param name="arr">Массив статусов из конфига</param>
        public void NewParseFromConfig(JToken arr)
        {
            if (arr is null)
            {
                return;
            }
            try
            {

                // Everything is gathered into locals first, so if reading a token throws, for
                // example on a missing view_list, the catch below leaves List and roleStat as they
                // were.
                List<CStatus> vis = new List<CStatus>();
                Dictionary<int, List<CStatus>> visible = new Dictionary<int, List<CStatus>>();
                Dictionary<int, List<CStatus>> settable = new Dictionary<int, List<CStatus>>();
                foreach (JToken token in arr)
                {
                    CStatus stat = new CStatus();
                    stat.id = Helpers.JSONHelper.GetInt(token["status_id"]);
                    stat.Index = Helpers.JSONHelper.GetInt(token["index"]);
                    stat.Name = Helpers.JSONHelper.GetString(token["Name"]);
                    stat.Group = Helpers.JSONHelper.GetInt(token["group"]);
                    vis.Add(stat);
                    foreach (JToken v in token["view_list"])
                    {
                        int role_id = Helpers.JSONHelper.GetInt(v["role_id"]);
                        if (!visible.ContainsKey(role_id))
                        {
                            visible.Add(role_id, new List<CStatus>());
                        }
                        // Contains compares references and stat is new for each token, so this
                        // check only stops one token from listing the same role twice.
                        if (!visible[role_id].Contains(stat))
                        {
                            visible[role_id].Add(stat);
                        }
                    }
                    foreach (JToken v in token["move_list"])
                    {
                        int role_id = Helpers.JSONHelper.GetInt(v["role_id"]);
                        if (!settable.ContainsKey(role_id))
                        {
                            settable.Add(role_id, new List<CStatus>());
                        }
                        if (!settable[role_id].Contains(stat))
                        {
                            settable[role_id].Add(stat);
                        }
                    }
                }

                // An empty array keeps the current List. Otherwise the old list object is cleared
                // before being replaced, so any code still holding it sees it empty.
                if (vis.Count > 0)
                {
                    List.Clear();
                    List = this.Sort(vis);
                }

                List<RoleStatus> list = new List<RoleStatus>();
                foreach (KeyValuePair<int, List<CStatus>> r in visible)
                {
                    RoleStatus temp = list.FirstOrDefault(i => i.role_id == r.Key);
                    if (temp != null)
                    {
                        temp.Visibled.AddRange(r.Value);
                    }
                    else
                    {
                        RoleStatus rs = new RoleStatus()
                        {
                            role_id = r.Key,
                        };
                        rs.Visibled.AddRange(r.Value);
                        list.Add(rs);
                    }
                }
                foreach (KeyValuePair<int, List<CStatus>> r in settable)
                {
                    // Roles already created from view lists receive their settable statuses on the
                    // same RoleStatus; roles found only in move lists get a new entry.
                    RoleStatus temp = list.FirstOrDefault(i => i.role_id == r.Key);
                    if (temp != null)
                    {
                        temp.Setted.AddRange(r.Value);
                    }
                    else
                    {
                        RoleStatus rs = new RoleStatus()
                        {
                            role_id = r.Key,
                        };
                        rs.Setted.AddRange(r.Value);
                        list.Add(rs);
                    }
                }

                // Role permissions are replaced only when at least one role was found, with the
                // same clearing of the old list as above.
                if (list.Count > 0)
                {
                    roleStat.Clear();
                    roleStat = list;
                }

            }
            catch { }
        }

        /// <summary>
        /// Appends one CStatus per token to the existing List, uppercasing the names of group 1
        /// statuses, then re-sorts by Index. A missing key throws here; nothing is caught.
        /// </summary>
        public void Parse(JToken list)
        {
            if (list is null)
            {
                return;
            }
            foreach (JToken t in list)
            {
                List.Add(new CStatus(t["status_id"].Value<int>(), t["grp"].Value<int>() == 1 ? t["name"].Value<String>().ToUpper() : t["name"].Value<String>(), t["grp"].Value<int>(), t["index"].Value<int>()));
            }
            this.List = this.Sort(List);
        }

        /// <summary>
        /// Expects an object keyed by role id, each value holding array "1" of viewable and array
        /// "2" of settable status ids. Ids are resolved through GetStat, so the status list must be
        /// loaded first, and unknown ids are dropped. Entries are appended to roleStat, and a
        /// non-numeric key makes Convert.ToInt32 throw.
        /// </summary>
        public void ParseRoles(JToken list)
        {
            JObject root = JObject.FromObject(list);

            foreach (KeyValuePair<string, JToken> r in root)
            {
                RoleStatus rs = new RoleStatus();
                rs.role_id = Convert.ToInt32(r.Key);
                foreach (JToken view in r.Value["1"].Value<JToken>())
                {
                    if (this.GetStat(view.Value<int>(), out CStatus status))
                    {
                        rs.Visibled.Add(status);
                    }
                }
                foreach (JToken view in r.Value["2"].Value<JToken>())
                {
                    if (this.GetStat(view.Value<int>(), out CStatus status))
                    {
                        rs.Setted.Add(status);
                    }
                }
                this.roleStat.Add(rs);
            }
        }

        /// <summary>
        /// Returns the first entry for the role, or a new RoleStatus with role_id 0 and empty
        /// lists, so callers can iterate the result without null checks.
        /// </summary>
        public RoleStatus GetRoleStat(int role)
        {
            RoleStatus rs = new RoleStatus();
            foreach (RoleStatus r in this.roleStat)
            {
                if (r.role_id == role)
                {
                    return r;
                }
            }
            return rs;
        }

        /// <summary>
        /// True when any of the roles may view the status; an empty role list or only unknown roles
        /// give false.
        /// </summary>
        public bool IsViewStatus(List<int> roles, int stat)
        {
            bool val = false;
            foreach (int id in roles)
            {
                RoleStatus rs = this.GetRoleStat(id);
                foreach (CStatus sts in rs.Visibled)
                {
                    if (sts.id == stat)
                    {
                        return true;
                    }
                }
            }
            return val;
        }
        /// <summary>
        /// Проверка отображения статуса по ролям
        /// </summary>
        /// <param name="x">Статус</param>
        /// <param name="roles">Роли</param>
        /// <returns></returns>
        public bool CheckShowingStat(int x, List<int> roles)
        {
            // Same check as IsViewStatus with the arguments in the other order.
            foreach (int r in roles)
            {
                RoleStatus rs = this.GetRoleStat(r);
                foreach (CStatus item in rs.Visibled)
                {
                    if (x == item.id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Type 1 gathers viewable statuses, 2 settable ones and 3 both; any other type gives an
        /// empty list. Duplicates across roles are dropped by id and the result is sorted by Index.
        /// Example: role 3 views A (Index 2) and role 5 views A and B (Index 1), so roles [3, 5]
        /// with type 1 give [B, A].
        /// </summary>
        public List<CStatus> GetByRoles(List<int> roles, int type)
        {
            List<CStatus> outList = new List<CStatus>();
            // With SHOW_ALL_BUCKETS the List object itself is returned, so the sort below reorders
            // List and callers receive that same instance, not a copy.
            if(SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_ALL_BUCKETS))
            {
                outList = List;
            }
            else
            {
                foreach (int x in roles)
                {
                    if (type == 1)
                    {
                        foreach (CStatus s in this.GetRoleStat(x).Visibled)
                        {
                            if (!isYet(outList, s))
                            {
                                outList.Add(s);
                            }
                        }
                    }

                    if (type == 2)
                    {
                        foreach (CStatus s in this.GetRoleStat(x).Setted)
                        {
                            if (!isYet(outList, s))
                            {
                                outList.Add(s);
                            }
                        }
                    }
                    if (type == 3)
                    {
                        foreach (CStatus s in this.GetRoleStat(x).Visibled)
                        {
                            if (!isYet(outList, s))
                            {
                                outList.Add(s);
                            }
                        }
                        foreach (CStatus s in this.GetRoleStat(x).Setted)
                        {
                            if (!isYet(outList, s))
                            {
                                outList.Add(s);
                            }
                        }
                    }
                }
            }
            
            outList.Sort(delegate (CStatus x, CStatus y)
            {
                return x.Index.CompareTo(y.Index);
            });
            return outList;
        }

        /// <summary>
        /// Проверка наличия данного статуса в списке доступных
        /// </summary>
        /// <param name="list">Список доступных статусов</param>
        /// <param name="item">Статус</param>
        /// <returns></returns>
        public bool isYet(List<CStatus> list, CStatus item)
        {
            // Matches on id, not object identity, so separately parsed copies of one status count
            // as already present.
            foreach (CStatus o in list)
            {
                if (o.id == item.id)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
