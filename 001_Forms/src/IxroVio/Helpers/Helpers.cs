/*
 * Static helpers for a WPF forms app. They read an update-feed JSON into AutoUpdater.NET event
 * args or a build number, group warehouse invoices by vendor id and reorder those groups by vendor
 * name, and build lists of dates and time slots for scheduling. They also convert parts into
 * invoice items and turn loose values into decimals or digit strings. The methods share no state
 * and can be called in any order, and most of them swallow parse failures and return a fallback
 * value instead of throwing.
 */
using AutoUpdaterDotNET;
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Helpers
{
    public class Helpers
    {
        public static UpdateInfoEventArgs ReadVersionJson(string json, bool is64x = false)
        {
            try
            {               
                // The JSON must contain renvara_wf.versions. If that path or one of the values
                // below cannot be read or converted, the exception ends up in the catch.
                dynamic versions = ((dynamic)JsonConvert.DeserializeObject(json)).renvara_wf.versions;

                var tmp = new UpdateInfoEventArgs()
                {
                    CurrentVersion = versions.version,
                    DownloadURL = versions.update,
                    ChangelogURL = versions.changelog,
                    Mandatory = versions.mandatory,
                };

                // For 64-bit installs only the download URL changes, to the update64 entry.
                // Version, changelog and mandatory flag stay the same.
                if (is64x)
                {
                    tmp.DownloadURL = versions.update64;
                }

                return tmp;
            }
            catch
            {
                // The fallback reports the running assembly's own version with empty URLs and not
                // mandatory, so the advertised version equals the installed one.
                var tmp = new UpdateInfoEventArgs()
                {
                    CurrentVersion = Version.Parse(Assembly.GetExecutingAssembly().GetName().Version.ToString()),
                    DownloadURL = "",
                    ChangelogURL = "",
                    Mandatory = false,
                };

                return tmp;
            }
        }

        /// <summary>
        /// Reads versions.current as an integer build number and returns 0 when the JSON, the path
        /// or the number cannot be read. For example, "current": "abc" gives 0.
        /// </summary>
        public static int ParseNewVers(string json)
        {
            int build = 0;

            try
            {
                dynamic versions = ((dynamic)JsonConvert.DeserializeObject(json)).renvara_wf.versions;

                int.TryParse(versions.current.ToString(), out build);
            }
            catch
            {
            }

            return build;
        }

        /// <summary>
        /// Each vendor's invoices keep their input order, and an empty input list gives an empty
        /// dictionary.
        /// </summary>
        public static Dictionary<int, List<WHInvoice>> GetInvoiceDictionary(List<WHInvoice> list)
        {
            Dictionary<int, List<WHInvoice>> dict = new Dictionary<int, List<WHInvoice>>();

            foreach (WHInvoice item in list)
            {
                if (!dict.ContainsKey(item.vendor_id))
                {
                    dict.Add(item.vendor_id, new List<WHInvoice>());
                }

                dict[item.vendor_id].Add(item);
            }

            return dict;
        }

        /// <summary>
        /// Builds a new dictionary whose keys come first in the order of the vendors sorted by
        /// name. Keys of dict with no matching vendor follow in dict's own order. Any exception
        /// returns dict unchanged.
        /// </summary>
        public static Dictionary<int, List<WHInvoice>> ParseInvVendorsByName(List<SubletVendorItem> all_vendor_list, Dictionary<int, List<WHInvoice>> dict)
        {
            try
            {
                Dictionary<int, List<WHInvoice>> d = new Dictionary<int, List<WHInvoice>>();

                // This sorts the caller's list in place. A null name throws, which returns the
                // original dict.
                all_vendor_list.Sort(delegate (SubletVendorItem x, SubletVendorItem y) { return x.name.CompareTo(y.name); });

                List<int> all_vendors = all_vendor_list.Select(i => i.vendor_id).ToList();

                foreach (int id in all_vendors)
                {
                    // This pass reserves a slot only for vendors that actually have invoices, and
                    // it skips duplicate vendor ids.
                    if (dict.ContainsKey(id) && !d.ContainsKey(id))
                    {
                        d.Add(id, new List<WHInvoice>());
                    }
                }

                // The second pass fills the reserved slots with the invoice lists and appends keys
                // that no vendor matched.
                foreach (KeyValuePair<int, List<WHInvoice>> entry in dict)
                {
                    if (d.ContainsKey(entry.Key))
                    {
                        d[entry.Key] = entry.Value;
                    }
                    else
                    {
                        d.Add(entry.Key, entry.Value);
                    }
                }

                return d;
            }
            catch
            {
                return dict;
            }
        }

        /// <summary>
        /// Returns 15 midnight dates, from seven days before today to seven days after, both ends
        /// included.
        /// </summary>
        public static List<DateTime> GetSceduleDays()
        {
            List<DateTime> list = new List<DateTime>();

            DateTime from = DateTime.Today.AddDays(-7);

            while (from <= DateTime.Today.AddDays(7))
            {
                list.Add(from);

                from = from.AddDays(1);
            }

            return list;
        }

        /// <summary>
        /// Uses the same 15-day window centred on current, and each entry keeps current's time of
        /// day.
        /// </summary>
        public static List<DateTime> GetSceduleDays(DateTime current)
        {
            List<DateTime> list = new List<DateTime>();

            DateTime from = current.AddDays(-7);

            while (from <= current.AddDays(7))
            {
                list.Add(from);

                from = from.AddDays(1);
            }

            return list;
        }

        /// <summary>
        /// Produces slots every dur minutes from day+from up to day+till, including till when a
        /// step lands on it exactly. For example, 09:00 to 10:00 with dur 30 gives 09:00, 09:30 and
        /// 10:00.
        /// </summary>
        public static List<DateTime> GetWorkTime(string day, string from, string till, int dur)
        {
            List<DateTime> list = new List<DateTime>();

            // A dur below 1 returns an empty list, which also keeps the loop below from never
            // advancing.
            if (dur < 1)
            {
                return list;
            }

            try
            {
                // Start or end text that cannot be parsed falls back to the current time instead
                // of failing.
                DateTime from_tmp = DateTime.TryParse((day + " " + from), out DateTime tmp_time) ? tmp_time : DateTime.Now;
                DateTime till_tmp = DateTime.TryParse((day + " " + till), out tmp_time) ? tmp_time : DateTime.Now;

                while (from_tmp <= till_tmp)
                {
                    list.Add(from_tmp);
                    from_tmp = from_tmp.AddMinutes(dur);
                }
            }
            catch
            {

            }

            return list;
        }

        /// <summary>
        /// Tries the current culture first, then again with commas turned into dots, and returns 0
        /// if both fail. A null v throws.
        /// </summary>
        public static decimal GetDecimal(object v)
        {
            if (!decimal.TryParse(v.ToString(), out decimal result))
            {
                if (decimal.TryParse(v.ToString().Replace(",", "."), out decimal res))
                {
                    return res;
                }
            }

            return result;
        }

        /// <summary>
        /// Each part becomes an invoice item with invoice_id 0 and its list, net and price
        /// converted through GetDecimal.
        /// </summary>
        public static List<WHInvoiceItem> GetInvItemsFromPatrs(List<WHPart> list)
        {
            List<WHInvoiceItem> tmp = new List<WHInvoiceItem>();

            foreach (WHPart part in list)
            {
                try
                {
                    var inv_part = new WHInvoiceItem()
                    {
                        description = part.line_description,
                        invoice_id = 0,
                        oem_number = part.oem_number,
                        alt_num = part.alt_num,
                        db_ref = part.db_ref,
                        unique_seq = part.unique_seq,
                        list = GetDecimal(part.list),
                        net = GetDecimal(part.net),
                        price = GetDecimal(part.price),
                        qty = part.qty,
                        m_qty = part.m_qty,
                        is_core = part.core_charge,
                        item_type = part.item_type,
                    };

                    tmp.Add(inv_part);
                }
                catch
                {
                }
            }

            return tmp;
        }

        /// <summary>
        /// Keeps only digit characters in their original order, so "A-12 b3" gives "123". A null
        /// input is caught and yields an empty string.
        /// </summary>
        public static string GetDigits(object data)
        {
            string temp = "";

            try
            {
                string dd = data.ToString();

                for (int i = 0; i < dd.Length; i++)
                {
                    if (char.IsDigit(dd[i]))
                    {
                        temp += dd[i].ToString();
                    }
                }
            }
            catch
            {
            }

            return temp;
        }
    }
}
