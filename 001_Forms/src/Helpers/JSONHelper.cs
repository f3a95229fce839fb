/*
 * Turns Newtonsoft JSON tokens from server responses into the application's data objects: cases
 * (WFItem) with their parameters and estimate lines, payroll items with details, status history,
 * warehouse parts and invoices, statements, notes, payments and a configuration record. Small
 * static readers such as GetInt, GetString and GetDate map a missing token or unparseable text to
 * a default, and the larger parsers build on them and on the case-parameter lookups. Most list
 * parsers wrap their loop in a try block whose catch is empty, so a malformed entry ends the loop
 * and the caller gets whatever was collected before it. The payroll readers instead return an
 * empty list on failure, and ParseStats, GetIntArray and ParseCCCConf let exceptions reach the
 * caller. Person and history lookups read the shared DefaultData instance, so its collections have
 * to be filled before assigned people or status durations can be found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Data.PAYROLL;
using Newtonsoft.Json.Linq;

namespace IxroVio.Helpers
{
    /// <summary>
    /// Static helper class with no fields, so its methods share no state and can be called in any
    /// order.
    /// </summary>
    public class JSONHelper
    {
        /// <summary>
        /// Reads the token as text and parses it as an Int32. A null token, non-numeric text or a
        /// value outside the Int32 range all give 0, because TryParse leaves the result at zero on
        /// failure. Example: "42" gives 42 and "4.2" gives 0.
        /// </summary>
        public static Int32 GetInt(JToken j)
        {
            if (j == null) return 0;
            Int32 result;
            Int32.TryParse(j.Value<string>(), out result);
            return result;
        }

        /// <summary>
        /// Same steps as GetInt but for 64-bit values, which is how envelope ids are read in
        /// ParseCaseListClean and ParseHistory; failure again gives 0.
        /// </summary>
        public static long GetLong(JToken j)
        {
            if (j == null) return 0;
            long result;
            Int64.TryParse(j.Value<string>(), out result);
            return result;
        }

        /// <summary>
        /// Decimal parse under the current culture's default number rules; missing or unparseable
        /// text gives 0.
        /// </summary>
        public static decimal GetDecimal(JToken j)
        {
            if (j == null) return 0;
            decimal result;
            Decimal.TryParse(j.Value<string>(), out result);
            return result;
        }

        /// <summary>
        /// Two-step parse. The first attempt uses NumberStyles.Float under the current culture. If
        /// it fails, dots are swapped for commas and the text is parsed again. Example: under a
        /// culture whose decimal separator is a comma, "12.5" fails the first attempt because Float
        /// allows no group separator, then becomes "12,5" and parses as 12.5. Under a dot culture
        /// "12.5" succeeds at once. Anything still unparseable returns 0.
        /// </summary>
        public static double GetDouble(JToken j)
        {
            if (j == null) return 0;
            double i;
            if (double.TryParse(j.Value<string>(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out i)) return i;
            //ок, если не парсится с точкой то может с запятой
            else
            {
                double n;
                // The null-conditional keeps a token whose value is JSON null from throwing;
                // TryParse then fails on null and the method returns 0.
                var v = j.Value<string>()?.Replace(".", ",");
                if (double.TryParse(v, out n))
                {
                    return n;
                }
                else return 0;
            }

        }

        /// <summary>
        /// Fills pdlist2 with one DetailItemParam per array element, reading envelope_id,
        /// db_reference, param and value from each. The list is created before the try, so when a
        /// key is missing or has the wrong type the caller still receives the entries parsed before
        /// it.
        /// </summary>
        internal static void ParseDetParams(JToken jToken, out List<DetailItemParam> pdlist2)
        {
            pdlist2 = new List<DetailItemParam>();
            try
            {
                foreach (JToken j in jToken) //главный элемент массив
                {
                    DetailItemParam p = new DetailItemParam();
                    p.envelope_id = j["envelope_id"].Value<long>();
                    p.db_reference = j["db_reference"].Value<int>();
                    p.param = j["param"].Value<string>();
                    p.value = j["value"].Value<string>();
                    pdlist2.Add(p);
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Converts each element's text to an int and puts 0 for any element that does not parse,
        /// so the result has one entry per element, in the same order. Example: [3, "x", 5] gives
        /// {3, 0, 5}.
        /// </summary>
        public static int[] GetIntArray(JToken jToken)
        {
            List<int> items_countlist = new List<int>();
            foreach (JToken v in jToken)
            {
                int c;
                int.TryParse(v.ToString(), out c);
                items_countlist.Add(c);
            }
            return items_countlist.ToArray();
        }

        /// <summary>
        /// Parses the token's ToString() text as a DateTime under the current culture. A null token
        /// or unparseable text gives DateTime.MinValue, which callers receive in place of a missing
        /// date.
        /// </summary>
        public static DateTime GetDate(JToken j)
        {
            if (j == null) return DateTime.MinValue;
            DateTime i;
            if (DateTime.TryParse(j.ToString(), out i)) return i;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Only a missing token is mapped to the empty string. A present token is converted with
        /// Value&lt;string&gt;(), so numbers and booleans come back as their text.
        /// </summary>
        public static string GetString(JToken j)
        {
            if (j == null) return "";
            return j.Value<string>();
        }

        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any letter case, so a JSON boolean read
        /// back as "True" works. Any other text, including "1", gives false.
        /// </summary>
        public static bool GetBool(JToken j)
        {
            if (j == null) return false;
            Boolean result;
            Boolean.TryParse(j.Value<string>(), out result);
            return result;
        }

        public static List<PayRoll> GetPayRolls(JToken j)
        {
            List<PayRoll> payRolls = new List<PayRoll>();
            try
            {
                // Разбираем элементы
                List<PayRollItem> pi = new List<PayRollItem>();
                foreach (JToken i in j["items"])
                {
                    PayRollItem prit = new PayRollItem(i);
                    pi.Add(prit);
                }

                // Разбираем раскладки
                foreach (JToken i in j["payrolls"])
                {
                }
            }
            catch { }
            return payRolls;
        }

        /// <summary>
        /// Linear search that returns the value of the first parameter whose name equals key, using
        /// ordinal, case-sensitive comparison. Later duplicates are ignored, and no match gives "".
        /// </summary>
        public static string FindCaseParam(string key, List<WFItemParam> resp)
        {
            foreach (var p in resp)
            {
                if (p.param == key)
                {
                    return p.value;
                }
            }
            return "";
        }

        /// <summary>
        /// Builds the list of people assigned to a case from five comma-separated id lists in the
        /// case parameters. est_list is matched against DefaultData estim, bt_list against
        /// bodytech, pnt_list against painters, oth_list against GetOtherUser() and au_list against
        /// auditors. Results are appended in that group order, and within a group in the order of
        /// the DefaultData collection rather than the order of the ids.
        /// </summary>
        public static List<Data.Persons> GetBtEst(List<WFItemParam> resp)
        {
            List<Data.Persons> persons = new List<Data.Persons>();
            try
            {
                string estimators_list = FindCaseParam("est_list", resp);
                if (!String.IsNullOrEmpty(estimators_list) && estimators_list != "")
                {
                    // A single leading comma is dropped before splitting. Example: ",12,15"
                    // becomes "12,15" and then the ids {12, 15}; ids with no matching user_id in
                    // the collection are skipped.
                    if (estimators_list.Length > 0 && estimators_list[0] == ',')
                        estimators_list = estimators_list.Substring(1, estimators_list.Length - 1);

                    // int.Parse throws on an empty or non-numeric piece, such as the one produced
                    // by "12,,15" or a trailing comma. The outer catch swallows that exception, so
                    // the groups not yet read are left out and the persons found so far are
                    // returned.
                    int[] eastim = System.Array.ConvertAll(estimators_list.Split(','), int.Parse);
                    //добавляем эстимейторов
                    foreach (var e in DefaultData._instance.estim)
                    {
                        if (eastim.Contains(e.user_id))
                        {
                            persons.Add(e);
                        }
                    }
                }
                // bt_list goes through the same steps: strip one leading comma, parse the ids,
                // keep the bodytech users whose user_id is among them.
                string bt_list = FindCaseParam("bt_list", resp);
                if (!String.IsNullOrEmpty(bt_list) && bt_list != "")
                {
                    if (bt_list.Length > 0 && bt_list[0] == ',')
                        bt_list = bt_list.Substring(1, bt_list.Length - 1);

                    int[] bt = System.Array.ConvertAll(bt_list.Split(','), int.Parse);
                    foreach (var t in DefaultData._instance.bodytech)
                    {
                        if (bt.Contains(t.user_id))
                        {
                            persons.Add(t);
                        }
                    }
                }
                string pnt_list = FindCaseParam("pnt_list", resp);
                if (!String.IsNullOrEmpty(pnt_list) && pnt_list != "")
                {
                    if (pnt_list.Length > 0 && pnt_list[0] == ',')
                        pnt_list = pnt_list.Substring(1, pnt_list.Length - 1);

                    int[] pnt = System.Array.ConvertAll(pnt_list.Split(','), int.Parse);
                    foreach (var t in DefaultData._instance.painters)
                    {
                        if (pnt.Contains(t.user_id))
                        {
                            persons.Add(t);
                        }
                    }
                }

                string others_list = FindCaseParam("oth_list", resp);
                if (!String.IsNullOrEmpty(others_list) && others_list != "")
                {
                    if (others_list.Length > 0 && others_list[0] == ',')
                        others_list = others_list.Substring(1, others_list.Length - 1);

                    int[] oth = System.Array.ConvertAll(others_list.Split(','), int.Parse);
                    foreach (var t in DefaultData._instance.GetOtherUser())
                    {
                        if (oth.Contains(t.user_id))
                        {
                            persons.Add(t);
                        }
                    }
                }


                // au_list is the last group, so any parse failure in an earlier list means no
                // auditors are added.
                string aud_list = FindCaseParam("au_list", resp);
                if (!String.IsNullOrEmpty(aud_list) && aud_list != "")
                {
                    if (aud_list.Length > 0 && aud_list[0] == ',')
                        aud_list = aud_list.Substring(1, aud_list.Length - 1);

                    int[] eastim = System.Array.ConvertAll(aud_list.Split(','), int.Parse);
                    //добавляем оцнеищиков
                    foreach (var e in DefaultData._instance.auditors)
                    {
                        if (eastim.Contains(e.user_id))
                        {
                            persons.Add(e);
                        }
                    }
                }
            }
            catch { }

            return persons;
        }

        /// <summary>
        /// JSON variant of the method above. It reads the same five keys straight from the case
        /// token instead of from the parameter list, and keeps the same group order and
        /// leading-comma handling. Only au_list is checked for absence. If one of the other four
        /// keys is missing, Value&lt;string&gt;() on the null token throws, the catch ends the
        /// method, and only the groups read before it are returned.
        /// </summary>
        public static List<Data.Persons> GetBtEst(JToken resp)
        {
            List<Data.Persons> persons = new List<Data.Persons>();
            try
            {
                string estimators_list = resp["est_list"].Value<string>();
                if (!String.IsNullOrEmpty(estimators_list) && estimators_list != "")
                {
                    if (estimators_list.Length > 0 && estimators_list[0] == ',')
                        estimators_list = estimators_list.Substring(1, estimators_list.Length - 1);

                    int[] eastim = System.Array.ConvertAll(estimators_list.Split(','), int.Parse);
                    //добавляем эстимейторов
                    foreach (var e in DefaultData._instance.estim)
                    {
                        if (eastim.Contains(e.user_id))
                        {
                            persons.Add(e);
                        }
                    }
                }
                string bt_list = resp["bt_list"].Value<string>();
                if (!String.IsNullOrEmpty(bt_list) && bt_list != "")
                {
                    if (bt_list.Length > 0 && bt_list[0] == ',')
                        bt_list = bt_list.Substring(1, bt_list.Length - 1);

                    int[] bt = System.Array.ConvertAll(bt_list.Split(','), int.Parse);
                    foreach (var t in DefaultData._instance.bodytech)
                    {
                        if (bt.Contains(t.user_id))
                        {
                            persons.Add(t);
                        }
                    }
                }
                string pnt_list = resp["pnt_list"].Value<string>();
                if (!String.IsNullOrEmpty(pnt_list) && pnt_list != "")
                {
                    if (pnt_list.Length > 0 && pnt_list[0] == ',')
                        pnt_list = pnt_list.Substring(1, pnt_list.Length - 1);

                    int[] pnt = System.Array.ConvertAll(pnt_list.Split(','), int.Parse);
                    foreach (var t in DefaultData._instance.painters)
                    {
                        if (pnt.Contains(t.user_id))
                        {
                            persons.Add(t);
                        }
                    }
                }

                string others_list = resp["oth_list"].Value<string>();
                if (!String.IsNullOrEmpty(others_list) && others_list != "")
                {
                    if (others_list.Length > 0 && others_list[0] == ',')
                        others_list = others_list.Substring(1, others_list.Length - 1);

                    int[] oth = System.Array.ConvertAll(others_list.Split(','), int.Parse);
                    foreach (var t in DefaultData._instance.GetOtherUser())
                    {
                        if (oth.Contains(t.user_id))
                        {
                            persons.Add(t);
                        }
                    }
                }


                // The ternary makes a missing au_list behave like an empty one, so cases without
                // it still return the other four groups.
                string aud_list = resp["au_list"] != null ? resp["au_list"].Value<string>() : "";
                if (!String.IsNullOrEmpty(aud_list) && aud_list != "")
                {
                    if (aud_list.Length > 0 && aud_list[0] == ',')
                        aud_list = aud_list.Substring(1, aud_list.Length - 1);

                    int[] eastim = System.Array.ConvertAll(aud_list.Split(','), int.Parse);
                    //добавляем оцнеищиков
                    foreach (var e in DefaultData._instance.auditors)
                    {
                        if (eastim.Contains(e.user_id))
                        {
                            persons.Add(e);
                        }
                    }
                }
            }
            catch { }

            return persons;
        }

        /// <summary>
        /// Parses an array of payroll items, each of which may carry a Details array. Details from
        /// every item are pooled in PRDetails, and each item receives the pooled details whose
        /// roll_id equals its id. Items with status 99 are left out of the result, but their
        /// details still go into the pool.
        /// </summary>
        public static List<PayRollItem> GetPayRollItemDCsFull(JToken j)
        {

            List<PayRollItem> payrollitems = new List<PayRollItem>();
            try
            {
                // Разбираем детали 
                List<PayRollDetail> PRDetails = new List<PayRollDetail>();
                List<PayRollItem> PRItems = new List<PayRollItem>();
                // Разбираем элементы
                foreach (JToken i in j)
                {
                    // Items without a Details key are accepted; this check keeps the inner foreach
                    // from running over a null token.
                    if (i["Details"] != null)
                    {
                        foreach (JToken jd in i["Details"])
                        {
                            PayRollDetail prd = new PayRollDetail(jd);
                            PRDetails.Add(prd);
                        }
                    }

                    PayRollItem prit = new PayRollItem(i);
                    if (prit.status != 99)
                    {
                        // The filter searches the whole pool built so far, not only this item's
                        // own Details. Example: a detail with roll_id 8 listed under the first
                        // item attaches to a later item with id 8. A detail with roll_id 7 listed
                        // under a later item never reaches an earlier item with id 7, because that
                        // item was already processed.
                        prit.Details = PRDetails.Where(k => k.roll_id == prit.id).ToList();
                        PRItems.Add(prit);
                    }

                }
                j = null;
                return PRItems;
            }
            catch
            {
                j = null;
            }
            // On any exception the partly built PRItems is discarded and this empty list is
            // returned, so the caller gets either every item or none.
            return payrollitems;
        }

        /// <summary>
        /// Same pooling and status-99 filter as GetPayRollItemDCsFull, but the items sit under
        /// j["items"]. Every item must also have a Details array: a missing one makes the inner
        /// foreach throw, and through the catch the whole result becomes empty.
        /// </summary>
        public static List<PayRollItem> GetPayRollItemDCs(JToken j)
        {

            List<PayRollItem> payrollitems = new List<PayRollItem>();
            try
            {
                // Разбираем детали 
                List<PayRollDetail> PRDetails = new List<PayRollDetail>();
                List<PayRollItem> PRItems = new List<PayRollItem>();
                // Разбираем элементы
                foreach (JToken i in j["items"])
                {
                    foreach (JToken jd in i["Details"])
                    {
                        PayRollDetail prd = new PayRollDetail(jd);
                        PRDetails.Add(prd);
                    }

                    PayRollItem prit = new PayRollItem(i);
                    if (prit.status != 99)
                    {
                        prit.Details = PRDetails.Where(k => k.roll_id == prit.id).ToList();
                        PRItems.Add(prit);
                    }

                }
                j = null;
                return PRItems;
            }
            catch
            {
                j = null;
            }
            return payrollitems;
        }

        /// <summary>
        /// Here the details come as one top-level "details" array that is read completely before
        /// any item. Every item therefore receives all details with a matching roll_id regardless
        /// of their order. Unlike the two methods above there is no status filter, and a missing
        /// array or a failing entry returns the empty list.
        /// </summary>
        public static List<PayRollItem> GetPayRollItems(JToken j)
        {

            List<PayRollItem> payrollitems = new List<PayRollItem>();
            try
            {
                // Разбираем детали 
                List<PayRollDetail> PRDetails = new List<PayRollDetail>();
                foreach (JToken i in j["details"])
                {
                    PayRollDetail prd = new PayRollDetail(i);
                    PRDetails.Add(prd);
                }
                List<PayRollItem> PRItems = new List<PayRollItem>();
                // Разбираем элементы
                foreach (JToken i in j["items"])
                {
                    PayRollItem prit = new PayRollItem(i);
                    prit.Details = PRDetails.Where(k => k.roll_id == prit.id).ToList();
                    PRItems.Add(prit);
                }
                j = null;
                return PRItems;
            }
            catch
            {
                j = null;
            }
            return payrollitems;
        }

        /// <summary>
        /// Same lookup as FindCaseParam: the first exact, case-sensitive match wins, and "" is
        /// returned when the name is absent.
        /// </summary>
        public static string GetStringCaseParam(string par, List<WFItemParam> pars)
        {
            string r = "";
            foreach (WFItemParam p in pars)
            {
                if (p.param == par)
                {
                    return p.value;
                }
            }
            return r;
        }

        /// <summary>
        /// The string value is converted implicitly to a JToken and read through GetInt, so a
        /// non-numeric value gives 0, just like a missing parameter. Only the first parameter with
        /// the name is used. Example: a wf_status of "12" gives 12, and "abc" gives 0.
        /// </summary>
        public static int GetIntCaseParam(string par, List<WFItemParam> pars)
        {
            Int32 r = 0;
            foreach (WFItemParam p in pars)
            {
                if (p.param == par)
                {
                    return GetInt(p.value);
                }
            }
            return r;
        }


        /// <summary>
        /// Парсинг заявок
        /// </summary>
        /// <param name="obr"></param>
        /// <returns></returns>
        public static List<WFItem> ParseCaseListClean(JToken obr, out List<WFItemParam> case_params, out List<DetailItem> dlist, out List<DetailItemParam> pdlist)
        {
            List<WFItem> list = new List<WFItem>();
            // All out lists are created before the null check, so the caller gets non-null lists
            // even when obr is null.
            case_params = new List<WFItemParam>();
            dlist = new List<DetailItem>();
            pdlist = new List<DetailItemParam>();
            if (obr == null) return list;
            try
            {
                // Each element holds one case under the "Envelope" key, next to an AddInfoCount
                // array.
                foreach (JToken o in obr)
                {
                    // The (int) cast needs the AddInfoCount key to exist and every entry in it to
                    // be numeric. Otherwise the exception ends the whole loop through the catch
                    // below.
                    int[] items_countlist = o["AddInfoCount"].Select(jv => (int)jv).ToArray();
                    WFItem item = new WFItem();

                    item.Envelope_id = GetLong(o["Envelope"]["EnvelopeId"]);

                    List<WFItemParam> envelope_params = new List<WFItemParam>();
                    // These parameters feed the later lookups (case_priority, wf_status,
                    // invoice_no, customer_status and others), so they are parsed before the item
                    // fields.
                    ParseCaseParams(o["Envelope"]["Params"]["list"], out envelope_params);

                    List<DetailItemParam> det_env_params = new List<DetailItemParam>();
                    // Detail parameters are stamped with the envelope id already read for this
                    // case, not with an id taken from each entry.
                    ParseDetailsParamsClean(item.Envelope_id, o["Envelope"]["DetParams"]["list"], out det_env_params);

                    List<DetailItem> d; List<DetailItemParam> p;
                    ParseDetailsCapitalLineNames(o["Envelope"]["Details"]["List"], out d, out p);

                    // Parameters and estimate lines go into the shared out lists before the closed
                    // check. Closed cases therefore add data to case_params, pdlist and dlist even
                    // though they are not added to the returned list.
                    case_params.AddRange(envelope_params);
                    pdlist.AddRange(det_env_params);
                    dlist.AddRange(d);

                    item.company_id = GetInt(o["Envelope"]["CompanyId"]);
                    // If an intermediate object such as CarOwner or Vehicle is missing, the first
                    // indexer returns null and the next one throws, which ends the loop. The
                    // returned list then holds the earlier cases, while the out lists also hold
                    // this case's parameters and lines.
                    item.claim = GetString(o["Envelope"]["CarOwner"]["ClaimNumber"]);
                    item.ins_name = GetString(o["Envelope"]["Insurance"]["Name"]);
                    item.insurance_id = GetInt(o["Envelope"]["InsuranceGroupId"]);
                    item.Year = GetInt(o["Envelope"]["Vehicle"]["ProductionYear"]);
                    item.Make = GetString(o["Envelope"]["Vehicle"]["MakeDesc"]);
                    item.Model = GetString(o["Envelope"]["Vehicle"]["Model"]);
                    item.Vin = GetString(o["Envelope"]["Vehicle"]["Vin"]);
                    item.EstSystem = GetString(o["Envelope"]["EstSystemString"]);
                    item.unique_id = GetString(o["Envelope"]["UniqueId"]);

                    item.OwnerPhone = GetString(o["Envelope"]["CarOwner"]["Phone1"]);
                    item.Email = GetString(o["Envelope"]["CarOwner"]["Email"]);

                    item.transmit_date = GetDate(o["Envelope"]["TransmitDate"]);
                    item.case_priority = GetIntCaseParam("case_priority", envelope_params);

                    item.Status = GetIntCaseParam("wf_status", envelope_params);
                    item.case_closed = GetBool(o["Envelope"]["CaseClosed"]);
                    // Only open cases are filled in and added. A CaseClosed value that
                    // Boolean.TryParse reads as true drops the case from the returned list.
                    if (!item.case_closed)
                    {
                        item.OwnerName = GetString(o["Envelope"]["CarOwner"]["FirstName"]) + " " + GetString(o["Envelope"]["CarOwner"]["LastName"]);
                        item.plate = GetString(o["Envelope"]["Vehicle"]["PlateNumber"]);
                        item.isReview = GetBool(o["Envelope"]["CarOwner"]["is_review_invite_enabled"]);
                        item.imageUrl = GetString(o["Envelope"]["Image"]);
                        item.owner_user = GetInt(o["Envelope"]["CaseOwnerId"]);
                        item.invoice_no = GetStringCaseParam("invoice_no", envelope_params);
                        // color_coast goes through GetDouble and its comma fallback. deductible
                        // and bett_amnt below use a single double.TryParse under the current
                        // culture and become 0 when that fails.
                        item.color_coast = GetDouble(GetStringCaseParam("color_coast", envelope_params));

                        // These flags and hour totals are computed from this case's own lines d
                        // and detail parameters, not from the accumulated out lists.
                        item.SubletExist = CaseHelper.SubletExist(d, det_env_params);
                        item.CoreChExist = CaseHelper.CoreChrgExist(det_env_params);
                        item.db_hours = CaseHelper.GetDbHours(d);
                        item.mod_lb_hours = CaseHelper.GetModDbHours(d);
                        item.database_date = GetDate(o["Envelope"]["DatabaseDate"]);
                        item.create_date = GetDate(o["Envelope"]["CreateDate"]);
                        double t;
                        double.TryParse(GetStringCaseParam("deductible", envelope_params), out t);
                        item.deductable = t;
                        item.env_no = GetStringCaseParam("env_no", envelope_params);
                        double b;
                        double.TryParse(GetStringCaseParam("bett_amnt", envelope_params), out b);
                        item.bett_amnt = b;
                        DateTime ddr;
                        // A missing or unparseable drop_date falls back to create_date, which is
                        // why create_date is read first.
                        if (DateTime.TryParse(GetStringCaseParam("drop_date", envelope_params), out ddr))
                        {
                            item.drop_date = ddr;
                        }
                        else
                        {
                            item.drop_date = item.create_date;
                        }
                        item.pesic = new PESIC(items_countlist);
                        // Assigned people come from this case's parameter id lists matched against
                        // the DefaultData collections.
                        item.BtEstList = GetBtEst(envelope_params);
                        // The customer_status thresholds are cumulative: 20 or more sets
                        // isCustomerFiles, and 30 or more also sets isCustomerWA. Example: 25
                        // gives files only, 30 gives both, and 10 or a missing value (0) gives
                        // neither.
                        int cs = GetIntCaseParam("customer_status", envelope_params);
                        if (cs >= 20)
                        {
                            item.isCustomerFiles = true;
                        }
                        if (cs >= 30)
                        {
                            item.isCustomerWA = true;
                        }
                        bool isf;
                        // Any is_snap_files text other than a true or false word leaves
                        // isScanFiles false.
                        bool.TryParse(GetStringCaseParam("is_snap_files", envelope_params), out isf);
                        item.isScanFiles = isf;
                        item.parts_received = "";

                        // Called after the other fields are set, so the duration calculation
                        // receives the filled-in item together with the shared h_stat collection.
                        item.stat_dur = HistoryHelper.GetCurrentDuration(item, DefaultData.Instance.h_stat);

                        // разберем владельцев
                        item.owners.Add(new OwnerInfo() { Name = item.OwnerName, cid = 0, Role = "Owner" });
                        // The single owner entry added just above has cid 0 and role "Owner",
                        // which is the entry GetOwner looks for when reading an owner back.
                        list.Add(item);
                    }

                }
            } catch (Exception)
            {
            }
            // Because the catch is empty, a failure partway through returns the cases parsed so
            // far with no sign of the error.
            return list;
        }


        /// <summary>
        /// Парсинг заявок
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public static List<WFItem> ParseCaseList(JToken ob)
        {
            // Flat-format counterpart of ParseCaseListClean. Each element carries its fields at
            // the top level under snake_case names, including a contacts array, and closed cases
            // are not filtered out.
            List<WFItem> list = new List<WFItem>();
            if (ob == null) return list;
            try
            {
                foreach (JToken o in ob)
                {
                    int[] items_countlist = o["count"].Select(jv => (int)jv).ToArray();
                    WFItem item = new WFItem();
                    // Fields read with a direct Value<> call, such as envelope_id, company_id,
                    // claim_number, the vehicle fields, transmit_date, plate_number, image,
                    // customer_status and is_scan_files, must be present. A missing one stops the
                    // loop through the catch, and the cases already parsed are returned. Fields
                    // behind a null check or read through GetString fall back to defaults.
                    item.Envelope_id = o["envelope_id"].Value<long>();
                    item.company_id = o["company_id"].Value<int>();
                    item.claim = o["claim_number"].Value<string>();
                    item.ins_name = o["ins_grp_id"].Value<string>();
                    item.insurance_id = o["ins_grp_id"].Value<int>();
                    item.Year = o["vehicle_production_year"].Value<int>();
                    item.Make = o["vehicle_make_desc"].Value<string>();
                    item.Model = o["vehicle_model"].Value<string>();
                    item.Vin = o["vehicle_vin"].Value<string>();
                    item.EstSystem = GetString(o["est_system"]);
                    item.unique_id = GetString(o["unique_id"]);
                    item.OwnerPhone = o["owner_pone"] != null ? o["owner_pone"].Value<string>() : "";
                    item.Email = o["owner_email"] != null ? o["owner_email"].Value<string>() : "";
                    item.Addr = GetString(o["owner_addr"]);
                    item.transmit_date = o["transmit_date"].Value<DateTime>();
                    item.case_priority = o["case_priority"] != null ? o["case_priority"].Value<int>() : 0;
                    item.Status = o["wf_status"] != null ? o["wf_status"].Value<int>() : 0;
                    // OwnerName comes from the first contact, so an empty contacts array makes
                    // this index throw and ends parsing.
                    item.OwnerName = o["contacts"][0]["name"].Value<string>();
                    item.plate = o["plate_number"].Value<string>();
                    item.isReview = o["is_review_invite_enabled"].Value<Boolean>();
                    item.imageUrl = o["image"].Value<string>();
                    item.owner_user = (o["owner_user"] != null ? o["owner_user"].Value<int>() : 0);
                    item.invoice_no = (o["invoice_no"] != null ? o["invoice_no"].Value<string>() : "");
                    item.color_coast = (o["color_coast"] != null ? o["color_coast"].Value<double>() : 0);
                    item.parts_received = GetString(o["parts_received"]);
                    // Optional flags, totals and dates are assigned only when their key is
                    // present; otherwise WFItem's own defaults stay in place.
                    if (o["sublets"] != null)
                    {
                        item.SubletExist = o["sublets"].Value<bool>();
                    }
                    if (o["core_chrg"] != null)
                    {
                        item.CoreChExist = o["core_chrg"].Value<bool>();
                    }
                    if (o["hrs"] != null)
                    {
                        item.db_hours = WFData.TryDecimal(o["hrs"].Value<string>());
                    }
                    if (o["mod_hrs"] != null)
                    {
                        item.mod_lb_hours = WFData.TryDecimal(o["mod_hrs"].Value<string>());
                    }
                    if (o["database_date"] != null)
                    {
                        item.database_date = o["database_date"].Value<DateTime>();
                    }
                    if (o["create_date"] != null)
                    {
                        item.create_date = o["create_date"].Value<DateTime>();
                    }
                    if (o["deductible"] != null)
                    {
                        double t;
                        double.TryParse(o["deductible"].Value<string>(), out t);
                        item.deductable = t;
                    }
                    if (o["env_no"] != null)
                    {
                        item.env_no = o["env_no"].Value<string>();
                    }
                    if (o["bett_amnt"] != null)
                    {
                        double b;
                        double.TryParse(o["bett_amnt"].Value<string>(), out b);
                        item.bett_amnt = b;
                    }
                    // Unlike the clean parser, a missing drop_date key leaves the field at its
                    // default. Only a present but unparseable value falls back to create_date, and
                    // create_date is itself set only when it was supplied.
                    if (o["drop_date"] != null)
                    {
                        DateTime ddr;
                        if (DateTime.TryParse(o["drop_date"].Value<string>(), out ddr))
                        {
                            item.drop_date = ddr;
                        }
                        else
                        {
                            item.drop_date = item.create_date;
                        }
                    }

                    item.pesic = new PESIC(items_countlist);

                    // GetBtEst(JToken) reads est_list, bt_list and the other id lists from this
                    // same element.
                    item.BtEstList = GetBtEst(o);
                    int csb;
                    // Value<string>() returns the text of a numeric JSON value, so customer_status
                    // may arrive as either a number or a string. The same 20 and 30 thresholds
                    // apply as in the clean parser.
                    int.TryParse(o["customer_status"].Value<string>(), out csb);
                    if (csb >= 20)
                    {
                        item.isCustomerFiles = true;
                    }
                    if (csb >= 30)
                    {
                        item.isCustomerWA = true;
                    }
                    bool isf;
                    bool.TryParse(o["is_scan_files"].Value<string>(), out isf);
                    item.isScanFiles = isf;

                    item.stat_dur = HistoryHelper.GetCurrentDuration(item, DefaultData.Instance.h_stat);
                    //разберем владельцев
                    foreach (JToken oi in o["contacts"])
                    {
                        // Every contact is added with its own cid and own_role, so the owners list
                        // can hold several entries, where the clean parser adds only one.
                        item.owners.Add(new OwnerInfo() { Name = oi["name"].Value<string>(), cid = oi["cid"].Value<int>(), Role = oi["own_role"].Value<string>() });
                    }
                    list.Add(item);
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Парсинг cтатистики
        /// </summary>
        /// <param name="ob"></param>
        public static void ParseStats(JToken ob, out List<StatUSHistory> known, out List<StatUSHistory> history)
        {
            // Splits status records by type: a type below 1000 goes to history, and 1000 or above
            // goes to known. Example: type 5 goes to history, and type 1000 goes to known. There
            // is no try block, so a missing required field or a start_datetime that is not a date
            // throws to the caller.
            known = new List<StatUSHistory>();
            history = new List<StatUSHistory>();
            // A null input returns two empty lists.
            if (ob == null) return;
            foreach (JToken o in ob)
            {
                StatUSHistory item = new StatUSHistory();
                item.envelope_id = o["envelope_id"].Value<long>();
                item.status_id = o["status_id"].Value<int>();
                item.start_datetime = o["start_datetime"].Value<DateTime>();
                item.user_id = o["user_id"].Value<int>();
                item.from_status_id = o["from_status_id"].Value<int>();
                item.to_status_id = o["to_status_id"].Value<int>();
                item.comment = o["comment"].Value<string>();
                item.type = o["type"].Value<int>();
                item.pid = o["pid"].Value<int>();

                // data is the only optional field here and is read through GetString; every other
                // field is read directly.
                item.data = GetString(o["data"]);
                if (item.type < 1000)
                {
                    history.Add(item);
                }
                else
                {
                    known.Add(item);
                }



            }
        }

        /// <summary>
        /// Парсинг деталей из строк записей описания сметы
        /// </summary>
        /// Capital lene names
        /// EnvelopeId
        /// CostType
        /// LineNumber 
        /// LineIndicator
        /// Reference 
        /// EstType 
        /// Description
        /// ContinueLine
        /// OemPartNumber
        /// PartType
        /// PartQuantity
        /// LaborOperation
        /// FlatRateHours
        /// ActPrice
        /// LaborAmount
        /// ModLaborTy
        /// LaborTax
        /// ActualMarkup
        /// PartDsmkM
        /// ApMarkup
        /// DbPrice
        /// DbHours
        /// DiscountPerItem
        /// TaxPart
        /// LineLocation
        /// ModLbHours
        /// DbTime
        /// LineStartG1
        /// LineEndG3
        /// MsrpAmount
        /// ReconPCode
        /// ReconVcard
        /// AltPartNumber
        /// BitwisePartIndicatorFlag
        /// LineReference
        /// ForcedLaborHours
        /// LaborHoursJ
        /// ApMarkupPercent
        /// ActualMarkupPercent
        /// AssemblySel
        /// MsrpPartPrice
        /// PartsTotalCost
        /// CalculatedLaborCost
        /// MiscSublt
        /// MiscAmount
        /// WhoPays
        /// MiscPartPlus
        /// ParsedOperationTime
        /// UniqueSequence
        /// <param name="ob"></param>
        public static void ParseDetailsCapitalLineNames(JToken ob, out List<DetailItem> dlist, out List<DetailItemParam> pdlist)
        {
            // The out lists are created first, so callers get empty lists on null input. A failure
            // inside the loop leaves the lines parsed before it in dlist.
            dlist = new List<DetailItem>();
            pdlist = new List<DetailItemParam>();
            try
            {
                if (ob == null) return;
                foreach (JToken j in ob)//главный элемент массив
                {
                    DetailItem item = new DetailItem();

                    // EnvelopeId, LineNumber, Reference, Description, OemPartNumber, PartType,
                    // LaborOperation, LaborAmount, DbHours, DbPrice and ActPrice are read
                    // directly, so a missing one ends parsing through the catch.
                    item.envelope_id = j["EnvelopeId"].Value<long>();
                    item.line_number = j["LineNumber"].Value<int>();
                    item.line_indicator = GetString(j["LineIndicator"]);
                    int refi;
                    // Nested ternary: a LineReference that is missing or does not parse as an int
                    // gives 1. Example: "3" gives 3, "A" gives 1, and an absent key gives 1.
                    item.line_ref = j["LineReference"] != null ? int.TryParse(j["LineReference"].Value<string>(), out refi) ? refi : 1 : 1;
                    item.db_reference = j["Reference"].Value<int>();
                    item.est_type = j["EstType"] == null ? 0 : j["EstType"].Value<int>();
                    item.line_description = j["Description"].Value<string>();
                    item.oem_number = j["OemPartNumber"].Value<string>();
                    // This format sets the parts notification to 0, whereas ParseDetails reads
                    // parts_notify from each line.
                    item.parts_notyfy = 0;
                    item.part_type = j["PartType"].Value<string>();
                    // Quantity defaults to 1 when PartQuantity is absent.
                    item.qty = j["PartQuantity"] != null ? j["PartQuantity"].Value<Int32>() : 1;
                    item.labor_type = j["ModLaborTy"] == null ? "" : j["ModLaborTy"].Value<string>();
                    item.operation_type = j["LaborOperation"].Value<string>();
                    item.labor_amount = j["LaborAmount"].Value<decimal>();
                    item.db_hours = j["DbHours"].Value<decimal>();
                    item.db_price = j["DbPrice"].Value<decimal>();
                    item.part_dmsk_m = GetDecimal(j["PartDsmkM"]);
                    item.misc_amount = GetDecimal(j["MiscAmount"]);
                    item.misc_sublet = GetInt(j["MiscSublt"]);
                    item.mod_hours_j = GetBool(j["LaborHoursJ"]);
                    item.unique_sequence = GetInt(j["UniqueSequence"]);
                    item.alt_num = GetString(j["AltPartNumber"]);
                    item.who_pays = GetString(j["WhoPays"]);
                    var plus = j["ModLbHours"];
                    // ModLbHours is taken as text and parsed further down. An absent key becomes
                    // "0", and text that decimal.TryParse rejects also gives 0.
                    string s = plus != null ? plus.Value<string>() : "0";
                    var taxl = j["LaborTax"];
                    // The labor and part tax flags default to true when their keys are absent.
                    item.labor_tax = taxl != null ? taxl.Value<bool>() : true;
                    var taxp = j["TaxPart"];
                    item.part_tax = taxp != null ? taxp.Value<bool>() : true;
                    decimal i;
                    decimal.TryParse(s, out i);
                    item.mod_db_hours = i;
                    item.act_price = j["ActPrice"].Value<decimal>();
                    dlist.Add(item);
                }
                //параметры детализации если есть
                if (!(ob is JArray) && ob["param"] != null)
                {
                    // These parameter entries carry their own envelope_id, unlike the ones read by
                    // ParseDetailsParamsClean.
                    foreach (JToken k in ob["param"])
                    {
                        DetailItemParam p = new DetailItemParam();
                        p.envelope_id = k["envelope_id"].Value<long>();
                        p.db_reference = k["db_reference"].Value<int>();
                        p.param = k["param"].Value<string>();
                        p.value = k["value"].Value<string>();
                        pdlist.Add(p);
                    }
                }
            }
            catch
            {

            }

        }

        public static void ParseDetailsParamsClean(long env_id, JToken ob, out List<DetailItemParam> pdlist)
        {
            // Every parameter is stamped with env_id from the caller, and no envelope_id is read
            // from the entries. A failing entry keeps the ones parsed before it.
            pdlist = new List<DetailItemParam>();
            try
            {
                if (ob == null) return;
                //параметры детализации если есть
                foreach (JToken k in ob)
                {
                    DetailItemParam p = new DetailItemParam();
                    p.envelope_id = env_id;
                    p.db_reference = k["db_reference"].Value<int>();
                    p.param = k["param"].Value<string>();
                    p.value = k["value"].Value<string>();
                    pdlist.Add(p);
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// Парсинг деталей смет
        /// </summary>
        /// <param name="ob"></param>
        public static void ParseDetails(JToken ob, out List<DetailItem> dlist, out List<DetailItemParam> pdlist)
        {
            // Reads the snake_case detail format, in which ob is an object holding a "list" array
            // of lines and a "param" array of detail parameters.
            dlist = new List<DetailItem>();
            pdlist = new List<DetailItemParam>();
            try
            {
                if (ob == null) return;
                foreach (JToken j in ob["list"])
                {
                    DetailItem item = new DetailItem();

                    item.envelope_id = j["envelope_id"].Value<long>();
                    item.line_number = j["line_number"].Value<int>();
                    item.line_indicator = GetString(j["line_indicator"]);
                    int refi;
                    item.line_ref = j["line_ref"] != null ? int.TryParse(j["line_ref"].Value<string>(), out refi) ? refi : 1 : 1;
                    item.db_reference = j["db_reference"].Value<int>();
                    item.est_type = j["est_type"] == null ? 0 : j["est_type"].Value<int>();
                    item.line_description = j["line_description"].Value<string>();
                    item.oem_number = j["oem_part_number"].Value<string>();
                    // parts_notify is required here, while parts_notify_customer is optional and
                    // defaults to 0 through GetInt.
                    item.parts_notyfy = j["parts_notify"].Value<int>();
                    item.parts_notify_customer = GetInt(j["parts_notify_customer"]);
                    item.part_type = j["part_type"].Value<string>();
                    item.qty = j["parts_qty"] != null ? j["parts_qty"].Value<Int32>() : 1;
                    item.labor_type = j["labor_type"] == null ? "" : j["labor_type"].Value<string>();
                    item.operation_type = j["labor_operation"].Value<string>();
                    item.labor_amount = j["labor_amount"].Value<decimal>();
                    item.db_hours = j["db_hours"].Value<decimal>();
                    item.db_price = j["db_price"].Value<decimal>();
                    item.misc_amount = GetDecimal(j["misc_amount"]);
                    item.misc_sublet = GetInt(j["misc_sublet"]);
                    item.mod_hours_j = GetBool(j["labor_hours_j"]);
                    item.unique_sequence = GetInt(j["unique_sequence"]);
                    item.part_dmsk_m = GetDecimal(j["part_dmsk_m"]);
                    item.alt_num = GetString(j["alt_part_number"]);
                    item.who_pays = GetString(j["who_pays"]);
                    var plus = j["mod_lb_hours"];
                    string s = plus != null ? plus.Value<string>() : "0";
                    var taxl = j["labor_tax"];
                    item.labor_tax = taxl != null ? taxl.Value<bool>() : true;
                    var taxp = j["part_tax"];
                    item.part_tax = taxp != null ? taxp.Value<bool>() : true;
                    decimal i;
                    decimal.TryParse(s, out i);
                    item.mod_db_hours = i;
                    item.act_price = j["act_price"].Value<decimal>();
                    dlist.Add(item);
                }

                // The "param" array is read without a null check. If it is absent, the foreach
                // throws and the catch swallows it, so the lines already in dlist are kept and
                // pdlist stays empty.
                foreach (JToken k in ob["param"])
                {
                    DetailItemParam p = new DetailItemParam();
                    p.envelope_id = k["envelope_id"].Value<long>();
                    p.db_reference = k["db_reference"].Value<int>();
                    p.param = k["param"].Value<string>();
                    p.value = k["value"].Value<string>();
                    pdlist.Add(p);
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Парсинг деталей на складе
        /// </summary>
        /// <param name="ob"></param>
        public static void ParseWHParts(JToken ob, out List<WHPart> list)
        {
            // Every field except unique_seq is read directly, including both dates, so an entry
            // missing one ends the loop and keeps the parts parsed before it; price is read with
            // Value<int>().
            list = new List<WHPart>();
            try
            {
                if (ob == null) return;
                foreach (JToken j in ob)//главный элемент массив
                {
                    WHPart item = new WHPart();

                    item.envelope_id = j["envelope_id"].Value<long>();
                    item.id = j["id"].Value<int>();
                    item.company_id = j["company_id"].Value<int>();
                    item.line_description = j["line_description"].Value<string>();
                    item.oem_number = j["oem_number"].Value<string>();
                    item.vendor_id = j["vendor_id"].Value<int>();
                    item.price = j["price"].Value<int>();
                    item.db_ref = j["db_ref"].Value<int>();
                    item.unique_seq = GetInt(j["unique_seq"]);
                    item.type = j["type"].Value<int>();
                    item.comment = j["comment"].Value<string>();

                    item.date_add = j["date_add"].Value<DateTime>();
                    item.date_use = j["date_use"].Value<DateTime>();

                    list.Add(item);

                }
            }
            catch
            {

            }

        }



        public static void ParseCaseParams(JToken ob, out List<WFItemParam> list)
        {
            // Each entry becomes a WFItemParam with its own envelope_id, param and value. Input
            // order is kept, so FindCaseParam's first-match rule sees the first occurrence of a
            // name.
            list = new List<WFItemParam>();
            try
            {
                if (ob == null) return;
                foreach (JToken j in ob)
                {
                    WFItemParam item = new WFItemParam();
                    item.envelope_id = j["envelope_id"].Value<long>();
                    item.param = j["param"].Value<string>();
                    item.value = j["value"].Value<string>();
                    list.Add(item);
                }
            }
            catch
            {

            }

        }

        public static void ParseStaitments(JToken ob, out List<StaitmenInfo> sList, out List<StaitmentItem> stList)
        {
            // The two sections are independent. Each is read only when it is a JArray, so a
            // missing or non-array "staitments" or "list" just leaves its out list empty.
            sList = new List<StaitmenInfo>();
            stList = new List<StaitmentItem>();
            try
            {
                if (ob == null) return;
                //айтемы
                if (ob["staitments"] is JArray)
                {
                    foreach (JToken j in ob["staitments"])
                    {
                        StaitmenInfo s = new StaitmenInfo();
                        s.id = j["id"].Value<int>();
                        s.index = j["index"].Value<int>();
                        s.Name = j["Name"].Value<string>();
                        s.Group = j["Group"].Value<int>();
                        sList.Add(s);
                    }
                }
                //список
                if (ob["list"] is JArray)
                {
                    foreach (JToken j in ob["list"])
                    {
                        StaitmentItem item = new StaitmentItem();

                        item.id = j["id"].Value<int>();
                        item.index = j["index"].Value<int>();
                        item.Name = j["Name"].Value<string>();
                        item.Group = j["Group"].Value<int>();

                        item.statement_id = j["statement_id"].Value<int>();
                        // envelope_id is read with Value<int>(), so an id above Int32.MaxValue
                        // throws and ends parsing with the items gathered so far.
                        item.envelope_id = j["envelope_id"].Value<int>();

                        stList.Add(item);
                    }
                }
            }
            catch
            {

            }

        }

        public static void ParseCaseNotes(JToken ob, out List<CaseNotes> list)
        {
            // Each note is deserialized inside its own try, so a note that fails stays a default
            // CaseNotes instead of ending the loop, and the list keeps one entry per input
            // element.
            list = new List<CaseNotes>();
            try
            {
                if (ob == null) return;
                foreach (JToken j in ob)
                {
                    CaseNotes item = new CaseNotes();
                    try
                    {
                        item = Newtonsoft.Json.JsonConvert.DeserializeObject<CaseNotes>(j.ToString());
                    }
                    catch { }

                    list.Add(item);
                }
            }
            catch
            {

            }

        }


        public static void ParseWHInvoices(JToken ob, out List<WHInvoice> list)
        {
            // Uses the same per-entry fallback as ParseCaseNotes: an entry whose WHInvoice(JToken)
            // constructor throws is replaced by a default WHInvoice. There is no null check on ob,
            // so a null ob ends in the outer catch and gives an empty list.
            list = new List<WHInvoice>();
            try
            {
                foreach (JToken j in ob)
                {
                    WHInvoice item = new WHInvoice();
                    try
                    {
                        item = new WHInvoice(j);
                    }
                    catch { }

                    list.Add(item);
                }
            }
            catch
            {

            }

        }


        /// <summary>
        /// Returns the name of the first contact whose cid parses to 0, the entry
        /// ParseCaseListClean creates for the owner. With no such contact the result is "".
        /// Example: contacts [{cid:5}, {cid:0, name:"A"}] give "A".
        /// </summary>
        public static string GetOwner(JToken jTokens)
        {
            string s = "";
            if (jTokens != null)
            {
                try
                {
                    foreach (var j in jTokens)
                    {
                        int cid;
                        // cid is compared after int.TryParse on its text, so a string "0" matches
                        // as well as the number 0. A contact lacking cid throws here, and the
                        // catch returns "" if no match was found before it.
                        if (int.TryParse(j["cid"].ToString(), out cid) && cid == 0)
                        {
                            s = GetString(j["name"]);
                            break;
                        }
                    }
                }
                catch { }

            }
            return s;
        }

        /// <summary>
        /// Reads the same status fields as ParseStats, but through the Get* helpers. Missing fields
        /// therefore become 0, "" or DateTime.MinValue instead of throwing, and records are not
        /// split by type.
        /// </summary>
        public static List<StatUSHistory> ParseHistory(JToken jTokens)
        {
            List<StatUSHistory> list = new List<StatUSHistory>();
            if (jTokens == null) return list;
            try
            {
                foreach (var o in jTokens)
                {
                    StatUSHistory item = new StatUSHistory();

                    item.envelope_id = GetLong(o["envelope_id"]);
                    item.status_id = GetInt(o["status_id"]);
                    item.start_datetime = GetDate(o["start_datetime"]);
                    item.user_id = GetInt(o["user_id"]);
                    item.from_status_id = GetInt(o["from_status_id"]);
                    item.to_status_id = GetInt(o["to_status_id"]);
                    item.comment = GetString(o["comment"]);
                    item.type = GetInt(o["type"]);
                    item.pid = GetInt(o["pid"]);
                    item.data = GetString(o["data"]);

                    list.Add(item);
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Takes raw JSON text rather than a token, and null or empty text returns an empty list.
        /// Invalid JSON, a missing "List" key or an entry that will not deserialize is swallowed,
        /// and the items deserialized before the failure are returned.
        /// </summary>
        public static List<STLlItem> GetQBSTotals(string v)
        {
            List<STLlItem> list = new List<STLlItem>();
            if (String.IsNullOrEmpty(v)) return list;
            try
            {
                JObject result = JObject.Parse(v);
                foreach (var j in result["List"])
                {
                    list.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<STLlItem>(j.ToString()));
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Each element is handed to the EstCasePayment constructor. The first one that throws
        /// stops the loop, and the payments built before it are returned.
        /// </summary>
        public static List<EstCasePayment> ParsePaymentsList(JToken j)
        {
            List<EstCasePayment> list = new List<EstCasePayment>();
            if (j == null) return list;
            try
            {
                foreach (var v in j)
                {
                    EstCasePayment item = new EstCasePayment(v);
                    list.Add(item);
                }
            }
            catch
            {

            }
            return list;
        }

        /// <summary>
        /// Overwrites eight fields on the given conf and returns the same instance, so the caller's
        /// object is changed in place. Missing keys give "" or false through the Get* helpers.
        /// There is no try block and no null check on j, so a null j throws to the caller.
        /// </summary>
        public static CCCConfig ParseCCCConf(CCCConfig conf, JToken j)
        {
            conf.login = JSONHelper.GetString(j["login"]);
            conf.enable = JSONHelper.GetBool(j["enable"]);
            conf.create_ccc = JSONHelper.GetBool(j["create_ccc"]);
            conf.upload_pics = JSONHelper.GetBool(j["upload_pics"]);
            conf.check_mech = JSONHelper.GetBool(j["check_mech"]);
            conf.set_ccc_ro = JSONHelper.GetBool(j["set_ccc_ro"]);
            conf.set_job_id = JSONHelper.GetBool(j["set_job_id"]);
            conf.only_check_mech = JSONHelper.GetBool(j["only_check_mech"]);
            return conf;
        }
    }
}
