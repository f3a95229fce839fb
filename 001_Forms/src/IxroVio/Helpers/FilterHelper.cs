/*
 * Decides whether a WFItem passes the filters chosen in the UI. CheckFList combines the typed
 * filters: each non-icon filter goes through CheckFilter to a per-type check and all must pass,
 * then icon filters are matched any-of against the IconFilterType list passed in. Person and
 * statement filters are separate public checks, each with an include variant and a reverse variant
 * that excludes matches. The parts and sublet checks load empty detail and part lists from
 * DefaultData.Instance and store them on the item, and the parts, sublet and ECD checks turn any
 * exception into a failed match.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Helpers
{
    public class FilterHelper
    {
        /// <summary>
        /// Types without a case here, ICONS among them, yield false, which is why CheckFList keeps
        /// ICONS filters out of this call. DATECREATED reads its bounds from the static
        /// FilterList.date_from and date_to, not from f.
        /// </summary>
        private static bool CheckFilter(FilterData f, WFItem env)
        {
            bool res = false;
            switch (f.type)
            {
                case FilterType.ECD:
                    res = CheckECD(env, f.ECD);
                    break;
                case FilterType.SUBLET:
                    res = CheckSublet(env, f.SUBLET);
                    break;
                case FilterType.PART:
                    res = CheckParts(env, f.Parts);
                    break;
                case FilterType.INSURANCE:
                    res = CheckInsurance(env, f.InsList);
                    break;
                case FilterType.DATECREATED:
                    res = CheckDateCreated(env, IxroVio.Forms.Controls.FilterList.date_from, IxroVio.Forms.Controls.FilterList.date_to);
                    break;
            }
            return res;
        }

        /// <summary>
        /// Matches when the item's insurance_id is among the selected ids.
        /// </summary>
        private static bool CheckInsurance(WFItem env, List<int> insList)
        {
            if (insList.Contains(env.insurance_id))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Details and parts are fetched and stored on env only when its lists are empty. A parts
        /// value of 1 matches items whose parts exist and PartsRecieved is true, 2 items whose
        /// parts exist and PartsRecieved is false; any other value, or an exception, gives false.
        /// </summary>
        private static bool CheckParts(WFItem env, int parts)
        {
            try
            {
                if (env.det_list.Count == 0) env.det_list = DefaultData.Instance.GetDetails(env.Envelope_id);
                if (env.parts_list.Count == 0) env.parts_list = DefaultData.Instance.GetParts(env.Envelope_id);

                switch (parts)
                {
                    case 1:
                        if (env.PartsRecieved() && env.PartsExist())
                        {
                            return true;
                        }
                        break;
                    case 2:
                        if (!env.PartsRecieved() && env.PartsExist())
                        {
                            return true;
                        }
                        break;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Counts sublet details: cnt all of them, fr_cnt the complete ones, s_cnt the scheduled
        /// ones not yet complete, since a detail both scheduled and complete is taken back out of
        /// s_cnt. Mode 1 matches when some sublet is neither scheduled nor complete; mode 2 when
        /// every sublet is one of those but not all are complete. With 3 sublets, one complete, one
        /// scheduled and one neither, cnt 3 &gt; 1 + 1, so mode 1 matches and mode 2 does not.
        /// </summary>
        private static bool CheckSublet(WFItem env, int sUBLET)
        {
            try
            {
                if (!env.SubletExist) return false;

                int cnt = 0;
                int s_cnt = 0;
                int fr_cnt = 0;

                if (env.det_list.Count == 0) env.det_list = DefaultData.Instance.GetDetails(env.Envelope_id);
                foreach (var item in env.det_list)
                {
                    if (item.IsSublet)
                    {
                        bool flag = false;
                        cnt++;
                        if (item.IsScheduled())
                        {
                            s_cnt++;
                            flag = true;
                        }
                        if (item.IsComplete())
                        {
                            fr_cnt++;
                            if (flag)
                                s_cnt--;
                        }
                    }
                }
                // When all sublets are complete neither mode matches, and with no sublet details
                // cnt 0 matches neither.
                if (sUBLET == 1 && cnt > fr_cnt + s_cnt) return true;
                else if (sUBLET == 2 && cnt <= s_cnt + fr_cnt && fr_cnt != cnt) return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Bounds are inclusive and a missing bound leaves that side open; with both bounds null no
        /// item matches.
        /// </summary>
        public static bool CheckDateCreated(WFItem env, DateTime? from, DateTime? to)
        {
            if (from != null)
            {
                if (to != null)
                {
                    if (env.create_date >= from)
                    {
                        if (env.create_date <= to) return true;
                        return false;
                    }
                    return false;
                }
                else
                {
                    if (env.create_date >= from) return true;
                    return false;
                }
            }
            else
            {
                if (to != null)
                {
                    if (env.create_date <= to) return true;
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// d selects a bucket: -1 matches a negative estimate, 0 items whose db_hours is 0, and a
        /// positive d a window of days ahead of today.
        /// </summary>
        private static bool CheckECD(WFItem env, int d)
        {
            try
            {
                var curDate = DateTime.Now;
                var timeDif = curDate - env.create_date;
                var dif = timeDif.TotalMinutes;
                // days is db_hours divided by the TouchTime setting, and estDays takes the elapsed
                // minutes off it: db_hours 16 with TouchTime 8 gives 2 days, and an item created
                // 36 hours ago leaves (2880 - 2160) / 1440 = 0.5. A TouchTime of 0 throws and the
                // catch returns false.
                var days = env.db_hours / Convert.ToDecimal(WFSettings.Instance.TouchTime);
                var estDays = (((days * 1440) - Convert.ToDecimal(dif)) / 1440);
                // A manual value md is taken as minutes and replaces the computed estimate; md is
                // also tested below even when GetManualECD returns false.
                if (env.GetManualECD(out double md) && decimal.TryParse(md.ToString(), out decimal mdec))
                {
                    estDays = mdec / 1440;
                }

                if (d == -1)
                {
                    if (estDays < 0)
                    {
                        if (env.db_hours > 0 || md != 0) return true;
                        else return false;
                    }
                    else return false;
                }
                else if (d == 0)
                {
                    if (env.db_hours == 0) return true;
                    else return false;
                }
                else
                {

                    // With a manual value, a manual date if present is cut to midnight
                    // (milliseconds remain, which the rounding absorbs) and measured in whole days
                    // from today: d 1 matches today, d 2 only tomorrow, a larger d anything from
                    // today up to d-1 days ahead. Without a manual date, estDays must lie strictly
                    // between d-1 and d.
                    if (md != 0)
                    {
                        if (env.GetManualECDDate(out DateTime d2))
                        {
                            DateTime dateTime = d2.AddHours(-d2.Hour).AddMinutes(-d2.Minute).AddSeconds(-d2.Second);
                            var dd = dateTime - DateTime.Today;
                            var estDays1 = System.Math.Round(dd.TotalDays);
                            if (d == 1)
                            {
                                if (estDays1 < d && estDays1 >= 0)
                                {
                                    return true;
                                }
                                else return false;
                            }
                            else if (d == 2)
                            {
                                if (estDays1 < d && estDays1 > 0)
                                {
                                    return true;
                                }
                                else return false;
                            }
                            else
                            {
                                if (estDays1 < d && estDays1 >= 0)
                                {
                                    return true;
                                }
                                else return false;
                            }
                        }
                        else
                        {
                            if (estDays < d && estDays > d-1)
                            {
                                return true;
                            }
                            else return false;
                        }
                        
                    }
                    else
                    {
                        

                        // Without a manual value the date is drop_date plus days rounded to whole
                        // days; Math.Round on a decimal rounds halves to even, so 2.5 days adds 2.
                        // The same buckets apply, but d 1 and any d above 2 also require nonzero
                        // days.
                        var qDate = env.drop_date.AddDays(Convert.ToInt32(System.Math.Round(days)));
                        DateTime dateTime = qDate.AddHours(-qDate.Hour).AddMinutes(-qDate.Minute).AddSeconds(-qDate.Second);
                        var dd = dateTime - DateTime.Today;
                        var estDays1 = System.Math.Round(dd.TotalDays);
                        if (d == 1)
                        {
                            if (estDays1 < d && estDays1 >= 0 && days != 0)
                            {
                                return true;
                            }
                            else return false;
                        }
                        else if (d == 2)
                        {
                            if (estDays1 < d && estDays1 > 0)
                            {
                                return true;
                            }
                            else return false;
                        }
                        else
                        {
                            if (estDays1 < d && estDays1 >= 0 && days != 0)
                            {
                                return true;
                            }
                            else return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Every non-icon filter must pass; icon filters are then combined any-of, so one matching
        /// icon is enough. An empty filter list passes.
        /// </summary>
        public static bool CheckFList(List<FilterData> list, WFItem env, List<IconFilterType> lists)
        {

            bool Fpassed = true;
            foreach (var f in list)
            {
                if (f.type != FilterType.ICONS && !CheckFilter(f, env)) Fpassed = false;
            }

            if (Fpassed && list.Any(i => i.type == FilterType.ICONS))
            {
                Fpassed = CheckIconFilters(list.Where(i => i.type == FilterType.ICONS).ToList(), lists);
            }

            return Fpassed;
        }


        /// <summary>
        /// Returns true at the first filter value found in lists2; filters whose val is not an
        /// IconFilterType are passed over.
        /// </summary>
        private static bool CheckIconFilters(List<FilterData> lists1, List<IconFilterType> lists2)
        {
            bool res = false;
            foreach (var item in lists1)
            {
                if (item.val is IconFilterType type)
                {
                    foreach (var item2 in lists2)
                    {
                        if (item2 == type)
                        {
                            return true;
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Reverse variant: passes when no person in env.BtEstList is in plist, or when plist is
        /// empty; both arguments null also pass.
        /// </summary>
        public static bool CheckRevPList(List<Persons> plist, WFItem env)
        {
            int _res = 0;

            if (plist == null && env == null) return true;
            if (plist.Count == 0) return true;
            foreach (var p in env.BtEstList)
            {
                if (plist.Contains(p))
                {
                    _res++;
                }
            }
            if (_res == 0) return true;
            return false;
        }

        /// <summary>
        /// Include variant: counts entries of env.BtEstList found in plist and passes when the
        /// count equals plist.Count, so plist {A, B} with BtEstList {A, B, C} passes. A person
        /// listed twice in BtEstList counts twice.
        /// </summary>
        public static bool CheckPList(List<Persons> plist, WFItem env)
        {
            int _res = 0;

            if (plist == null && env == null) return true;
            if (plist.Count == 0) return true;
            foreach (var p in env.BtEstList)
            {
                if (plist.Contains(p))
                {
                    _res++;
                }
            }
            if (_res == plist.Count) return true;
            return false;
        }


        /// <summary>
        /// Passes when the filter list is empty or DefaultData.Instance.StaitListItems links env to
        /// none of the selected statements.
        /// </summary>
        public static bool CheckRevStait(List<StaitmenInfo> stfilterList, WFItem env)
        {
            bool res = true;
                
            if (stfilterList.Count == 0) return true;
            foreach (var item in stfilterList)
            {
                if (DefaultData.Instance.StaitListItems.Where(i => i.envelope_id == env.Envelope_id && i.statement_id == item.id).ToList().Count > 0) res = false;
            }
            return res;
        }

        /// <summary>
        /// Passes only when StaitListItems links env to every selected statement; an empty filter
        /// list passes because the loop never runs.
        /// </summary>
        public static bool CheckStait(List<StaitmenInfo> stfilterList, WFItem env)
        {
            bool res = true;

            foreach (var item in stfilterList)
            {
                if (DefaultData.Instance.StaitListItems.Where(i => i.envelope_id == env.Envelope_id && i.statement_id == item.id).ToList().Count == 0) res = false;
            }
            return res;
        }
    }
}
