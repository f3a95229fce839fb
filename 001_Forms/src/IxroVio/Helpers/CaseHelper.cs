/*
 * Static helpers for case records. They total labor hours and pay per labor type or per assigned
 * user from detail lines, sum priced add-on services from JSON with optional company tax, fill
 * placeholders in message templates, and test whether details are sublet or visible to the current
 * user. They also extract digits or rates from strings. Apart from reads of the SessionInfo and
 * DefaultData singletons, the methods are stateless. The payroll methods fit together by type:
 * GetPayRollLabors and GetNewPayRollLabors produce EnvPayLabor entries, ChecklaborAmnt can reduce
 * an entry, and GetLabListFromUsers splits GetNewPayRollLabors' per-user result by labor type.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Data.PAYROLL;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroVio.Helpers
{
    public class CaseHelper
    {
        /// <summary>
        /// Groups detail lines by labor type, trimmed and upper-cased so " lab" and "LAB" share one
        /// entry, and fetches each type's rate from pAYDATA once, when the type is first seen. A
        /// line's hours are mod_db_hours when positive, otherwise db_hours. For example, a LAB line
        /// with mod 0 and db 2.5 at rate 40 adds 2.5 hours and 100 to amnt. Lines with a blank
        /// labor_type are skipped.
        /// </summary>
        public static Dictionary<string, EnvPayLabor> GetPayRollLabors(List<DetailItem> det_list, LaborPayment pAYDATA)
        {
            Dictionary<string,EnvPayLabor> labors = new Dictionary<string, EnvPayLabor>();
            foreach(var d in det_list)
            {
                if (String.IsNullOrEmpty(d.labor_type))
                    continue;
                if(!labors.ContainsKey(d.labor_type.Trim().ToUpper()))
                {
                    labors.Add(d.labor_type.Trim().ToUpper(), new EnvPayLabor() { labor_type = d.labor_type.Trim().ToUpper(), rate = pAYDATA.GetLabRate(d.labor_type.Trim().ToUpper()) });
                }
                var hours = d.mod_db_hours > 0 ? d.mod_db_hours : d.db_hours;
                // Only lines with positive hours get a PayRollDetail, but the totals below are
                // updated either way, so zero or negative hours still feed hours and amnt.
                if (hours > 0)
                {
                    labors[d.labor_type.Trim().ToUpper()].det_list.Add(new PayRollDetail(d));
                }
                labors[d.labor_type.Trim().ToUpper()].hours += GetDouble(hours);
                    labors[d.labor_type.Trim().ToUpper()].amnt += labors[d.labor_type.Trim().ToUpper()].rate * GetDouble(hours);
            }
            return labors;
        }
        /// <summary>
        /// Sums the price field of each element of a JSON array, then adds GetCompanyTax of that
        /// sum when withTax is set. Any exception is swallowed and the total reached so far is
        /// returned, so malformed JSON gives 0 and a failing tax lookup gives the untaxed sum.
        /// </summary>
        public static decimal GetAddServicesTotalDecimal(string param, bool withTax = true)
        {
            double total = 0;
            try
            {
                var arr = JToken.Parse(param);
                foreach (var item in arr)
                {
                    total += JSONHelper.GetDouble(item["price"]);
                }
                if (withTax)
                {
                    var tax = Data.SessionInfo.Instance.GetCompanyTax(total);
                    total += tax;
                }
            }
            catch { }
            return Convert.ToDecimal(total);
        }
        /// <summary>
        /// Same computation as GetAddServicesTotalDecimal, returned as a double without the decimal
        /// conversion.
        /// </summary>
        public static double GetAddServicesTotal(string param, bool withTax = true)
        {
            double total = 0;
            try
            {
                var arr = JToken.Parse(param);
                foreach (var item in arr)
                {
                    total += JSONHelper.GetDouble(item["price"]);
                }
                if (withTax)
                {
                    var tax = Data.SessionInfo.Instance.GetCompanyTax(total);
                    total += tax;
                }
            }
            catch { }
            return total;
        }

        /// <summary>
        /// Sets item to the first WFItem with the given envelope id, or to a new empty WFItem when
        /// none matches; the return value is true in both cases.
        /// </summary>
        public static bool GetWFItemFromList(List<WFItem> l, long envelope_id, out WFItem item)
        {
            item = new WFItem();
            var ret = l.FirstOrDefault(i => i.Envelope_id == envelope_id);
            if (ret != null)
                item = ret;
            return true;
        }

        /// <summary>
        /// Maps LAB to person type 2 and LAR to 3, then returns the user_id of the first person of
        /// that type, or 0 when none matches. Any other key searches for type -1.
        /// </summary>
        public static int GetLaborUser(string key, List<Persons> btEstList)
        {
            int type = -1;
            switch (key)
            {
                case "LAB":
                    type = 2;
                    break;
                case "LAR":
                    type = 3;
                    break;
                default: break;
            }
            var est_user = btEstList.FirstOrDefault(i => i.type == type);
            if (est_user != null)
                return est_user.user_id;
            return 0;
        }

        /// <summary>
        /// Every PayRollItem with the same labor type (case and outer spaces ignored) whose status
        /// is PAYED or PROCESSED reduces value.hours. The result is rounded to one decimal and amnt
        /// is recomputed as hours times rate. Example: 6 hours with 2 paid and 1.5 processed leaves
        /// 2.5. The passed object is changed and returned.
        /// </summary>
        public static EnvPayLabor ChecklaborAmnt(EnvPayLabor value, List<PayRollItem> l2)
        {
            double less_hours = 0;
            var l3 = l2.Where(i => i.labor_type.ToUpper().Trim() == value.labor_type.ToUpper().Trim()).ToList();
            foreach (var esl in l3.ToList())
            {
                if (esl.status == (int)PayRollStatus.PAYED)
                {
                    less_hours += esl.hours;
                }
                if (esl.status == (int)PayRollStatus.PROCESSED)
                {
                    less_hours += esl.hours;
                }
            }
            value.hours = Math.Round(value.hours - less_hours, 1);
            value.amnt = value.hours * value.rate;
            return value;
        }
        /// <summary>
        /// Compares names with all spaces removed and upper-cased, and returns the first vendor
        /// that passes PrecContain at 90 percent, putting its stored name in xname; xname stays
        /// empty on no match.
        /// </summary>
        public static bool CheckExistVendor(string name, List<SubletVendorItem> all_vendor_list, out string xname)
        {
            xname = "";
            var nname = name.Replace(" ", "").Trim().ToUpper();
            foreach(var n in all_vendor_list)
            {
                var n1 = n.name.Replace(" ", "").Trim().ToUpper();
                // The input name is the first argument, so the percentage is measured against its
                // length; a vendor name that starts with the whole input, such as ACME against
                // ACMEAUTO, matches.
                if(PrecContain(nname, n1, 90))
                {
                    xname = n.name;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts characters that are equal at the same position in n1 and n2, stopping at the end
        /// of n2, and returns true when matches divided by n1's length, as a percentage, reach v.
        /// Example: ABCD against ABXD gives 3 of 4, 75 percent, below 90. An empty n1 gives 0/0,
        /// which is NaN, so the result is false.
        /// </summary>
        public static bool PrecContain(string n1,string n2, double v)
        {
            int k = 0;
            int r = 0;
            double d1;
            double d2;
            foreach (var h in n1)
            {
                if (n2.Length - 1 < k)
                    break;
                if (n2[k] == h)
                    r++;
                k++;
            }
            double.TryParse(r.ToString(), out d1);
            double.TryParse(n1.Length.ToString(), out d2);
            if((d1/d2)*100 >= v)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills {KEY} placeholders in msg with values from env and the current time; replacement
        /// is case-sensitive, so only upper-case placeholders such as {NAME} are filled. ECD uses
        /// xdate when given, otherwise the manual_ecd parameter parsed as a date and written
        /// MM/dd/yyyy, or empty if it doesn't parse. Any exception returns the literal error
        /// instead of a partly filled message.
        /// </summary>
        public static string ParseECDMessage(string msg,WFItem env, string xdate = "")
        {
            try
            {
                string t1;
                DateTime man1;
                // man_ecd is t1 whichever way GetParam returns.
                var man_ecd = env.GetParam("manual_ecd", out t1) ? t1 : t1;
                var man_date = DateTime.TryParse(man_ecd, out man1) ? man1 : DateTime.MinValue;

                var pt = new Dictionary<string, object>()
                {
                    { "COR", env.GetCor(false).ToString("F2")},
                    { "ECD", String.IsNullOrEmpty(xdate) ? (man_date == DateTime.MinValue ? "" : man_date.ToString("MM/dd/yyyy")) : xdate},
                    { "DED", env.deductable.ToString("F2") },
                    { "BET",env.bett_amnt.ToString("F2") },
                    { "PHONE", env.OwnerPhone != null ? env.OwnerPhone : ""},
                    { "YEAR", DateTime.Now.ToString("yyyy") },
                    { "MONTH", DateTime.Now.ToString("MM") },
                    { "DAY", DateTime.Now.ToString("dd") },
                    { "TIME", DateTime.Now.ToString("HH:mm") },
                    { "NAME", env.OwnerName != null ? env.OwnerName : "" },
                    { "HOURS",env.GetHours().ToString("F2")}

                };
                foreach (var p in pt)
                {
                    msg = msg.Replace("{" + p.Key.ToUpper() + "}", p.Value.ToString());
                }
            }
            catch
            {
                return "error";
            }

            return msg;
        }

        /// <summary>
        /// Admin, owner and bookkeeper roles always see the detail, as does any user for whom the
        /// session singleton allows SHOW_CASE_TABS; that check reads SessionInfo.Instance, not the
        /// instance argument. Otherwise the result is true only when the detail's assigned_user
        /// parameter, matched by envelope and db_reference in DefaultData, equals the user's id.
        /// </summary>
        public static bool CheckDetailForMe(DetailItem d, SessionInfo instance)
        {
            if (instance.roles.Contains((int)UserRole.ADMIN) || instance.roles.Contains((int)UserRole.OWNER)
                || instance.roles.Contains((int)UserRole.BOOKKEEPER))
            {
                return true;
            }
            if(SessionInfo.Instance.CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS))
            {
                return true;
            }
            var par_detail = DefaultData.Instance.details_params.FirstOrDefault(i => i.envelope_id == d.envelope_id
            && i.db_reference == d.db_reference && i.param == "assigned_user");
            if (par_detail != null)
            {
                int xuser;
                // A value that isn't an integer leaves xuser at 0.
                int.TryParse(par_detail.value, out xuser);
                if (xuser == instance.user_id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Buckets the envelope's details by their assigned_user parameter and returns one
        /// WorkOrderItem per user, each holding a single CarOrder for this vehicle with that user's
        /// details as OrderDetails.
        /// </summary>
        public static List<WorkOrderItem> GetOrderList(WFItem env)
        {
            var ret = new List<WorkOrderItem>();
            Dictionary<int, List<DetailItem>> det_list = new Dictionary<int, List<DetailItem>>();
            foreach(var d in env.det_list)
            {
                int xuser;
                env.GetIntDetParam("assigned_user", d.db_reference, out xuser);
                if (!det_list.ContainsKey(xuser))
                    det_list.Add(xuser, new List<DetailItem>());
                det_list[xuser].Add(d);
            }
            foreach(var k in det_list)
            {
                var x = new WorkOrderItem() { user_id = k.Key};
                var car = new CarOrder() { env_id = env.Envelope_id, RO = env.env_no, Veh = env.GetYMMShort(), Vin = env.Vin };
                foreach (var v in k.Value)
                {
                    var od = new OrderDetail(v);
                    car.Details.Add(od);
                }
                x.Orders.Add(car);
                ret.Add(x);
            }
            return ret;
        }

        /// <summary>
        /// Builds a payroll entry per assigned user. A detail that has a left-over user from
        /// GetLeftOverUser is also listed under that user, so one detail can count for two people.
        /// Rate is fixed at 10 and amnt stays 0; only hours are totaled.
        /// </summary>
        public static Dictionary<int, EnvPayLabor> GetNewPayRollLabors(List<DetailItem> det_list)
        {
            Dictionary<int, EnvPayLabor> ret = new Dictionary<int, EnvPayLabor>();
            try
            {
                Dictionary<int, List<DetailItem>> users = new Dictionary<int, List<DetailItem>>();
                foreach(var d in det_list)
                {
                    int xuser;
                    d.GetIntParam("assigned_user", out xuser);
                    if (!users.ContainsKey(xuser))
                        users.Add(xuser, new List<DetailItem>());
                    users[xuser].Add(d);
                    decimal auth_hours;
                    int auth_user;
                    if(d.GetLeftOverUser(out auth_user, out auth_hours))
                    {
                        if (!users.ContainsKey(auth_user))
                            users.Add(auth_user, new List<DetailItem>());
                        users[auth_user].Add(d);
                    }
                }
                foreach(var d in users)
                {
                    var pel = new EnvPayLabor()
                    {
                        amnt = 0,
                        hours = 0,
                        rate = 10,
                        db_ref = 0,
                        labor_type = "",
                        det_list = new List<PayRollDetail>()
                    };
                    foreach (var u in d.Value)
                    {
                        var pr = new PayRollDetail(u);
                        int auth_user;
                        decimal auth_hours;
                        // Under the left-over user's key, the detail counts auth_hours instead of
                        // the hours PayRollDetail took from it; under any other key it keeps those
                        // hours.
                        if(u.GetLeftOverUser(out auth_user, out auth_hours))
                        {
                            if(auth_user == d.Key)
                            {
                                pr.hours = auth_hours;
                            }
                        }
                        // Lines with no labor amount contribute zero hours but stay in det_list.
                        if (u.labor_amount == 0)
                            pr.hours = 0;
                        pel.det_list.Add(pr);
                        pel.hours += GetDouble(pr.hours);
                        // labor_type ends up as that of the user's last detail.
                        pel.labor_type = u.labor_type;
                    }
                    if (!ret.ContainsKey(d.Key))
                        ret.Add(d.Key, pel);
                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Expects a JSON object whose List array holds LaborType and LaborRate pairs, and returns
        /// the rate of the first entry whose type matches lab, ignoring case and outer spaces; 0 on
        /// no match or bad JSON.
        /// </summary>
        public static double ParseEMSRate(string lab, string value)
        {
            double ret = 0;
            try
            {
                var data = JObject.Parse(value);
                foreach(var l in data["List"])
                {
                    if(JSONHelper.GetString(l["LaborType"]).ToUpper().Trim() == lab.ToUpper().Trim())
                    {
                        ret = JSONHelper.GetDouble(l["LaborRate"]);
                        break;
                    }
                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Converts any value through its string form, so decimals and strings both work; null or
        /// unparsable text gives 0. Parsing and numeric ToString both use the current culture.
        /// </summary>
        public static double GetDouble(object d)
        {
            if (d == null)
                return 0;
            double ret;
            double.TryParse(d.ToString(), out ret);
            return ret;
        }

        /// <summary>
        /// Splits each user's EnvPayLabor into one entry per labor_type found in its details,
        /// tagged with the user id as uid. Only det_list, labor_type and uid are set; hours and
        /// amnt keep their defaults.
        /// </summary>
        public static List<EnvPayLabor> GetLabListFromUsers(Dictionary<int, EnvPayLabor> nelist)
        {
            List<EnvPayLabor> ret = new List<EnvPayLabor>();
            foreach(var u in nelist)
            {
                Dictionary<string, EnvPayLabor> labs = new Dictionary<string, EnvPayLabor>();
                foreach (var p in u.Value.det_list)
                {
                    if (!labs.ContainsKey(p.labor_type))
                        labs.Add(p.labor_type, new EnvPayLabor() { labor_type = p.labor_type,uid = u.Key });
                    labs[p.labor_type].det_list.Add(p);
                }
                foreach(var l in labs)
                {
                    ret.Add(l.Value);
                }
            }
            return ret;
        }

        /// <summary>
        /// A PAS part counts as sublet unless it has an is_sublet parameter whose value isn't true;
        /// other details need an explicit is_sublet of true. bool.TryParse accepts True or true, so
        /// a value of 1 reads as false.
        /// </summary>
        public static bool SubletExist(List<DetailItem> dets, List<DetailItemParam> pars)
        {
            foreach(var d in dets)
            {
                if (d.part_type == "PAS")
                {
                    string xuser;
                    if (FindParam(pars, d.db_reference, "is_sublet", out xuser))
                    {
                        bool xres;
                        bool.TryParse(xuser, out xres);
                        if (xres)
                            return true;
                        // An explicit non-true flag on a PAS part skips the generic check below
                        // and moves on to the next detail.
                        continue;
                    }
                    return true;
                }
                string valu;
                if (FindParam(pars, d.db_reference, "is_sublet", out valu))
                {
                    bool xres;
                    bool.TryParse(valu, out xres);
                    if (xres)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the value of the first parameter that matches both name and db_reference; dval
        /// is empty when none does.
        /// </summary>
        private static bool FindParam(List<DetailItemParam> pars, int db_reference, string v, out string dval)
        {
            dval = string.Empty;
            foreach(var d in pars)
            {
                if(d.param == v && d.db_reference == db_reference)
                {
                    dval = d.value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sum of db_hours over the list; an empty list gives 0.
        /// </summary>
        public static decimal GetDbHours(List<DetailItem> dets)
        {
            decimal ret = new decimal();
            foreach(var d in dets)
            {
                ret += d.db_hours;
            }
            return ret;
        }
        public static decimal GetModDbHours(List<DetailItem> dets)
        {
            decimal ret = new decimal();
            foreach (var d in dets)
            {
                ret += d.mod_db_hours;
            }
            return ret;
        }
        /// <summary>
        /// Joins every digit in s, in order, and parses the result; for example RO-12A34 gives
        /// 1234. Null, empty or digit-free input gives -1. A digit run too long for a long makes
        /// TryParse fail and set res to 0.
        /// </summary>
        public static long GetDigits(string s)
        {
            long res = -1;
            if (!String.IsNullOrEmpty(s))
            {
                var rest = "";
                foreach (var rr in s)
                {
                    if (Char.IsDigit(rr))
                        rest += rr.ToString();
                }
                if (!String.IsNullOrEmpty(rest))
                    long.TryParse(rest, out res);
            }
            return res;
        }


        /// <summary>
        /// True if any parameter named core_chrg holds the integer 1, whichever detail it belongs
        /// to.
        /// </summary>
        public static bool CoreChrgExist(List<DetailItemParam> pars)
        {
            foreach(var p in pars)
            {
                int core_res;
                if(p.param == "core_chrg" && int.TryParse(p.value, out core_res) && core_res == 1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
