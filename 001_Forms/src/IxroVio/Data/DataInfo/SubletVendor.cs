using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data.DataInfo
{
    /// <summary>
    /// The company's vendors and sublets, as get_sublet_vendors answers them
    /// </summary>
    public class SubletVendor
    {
        private static SubletVendor _instance;
        public static SubletVendor Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SubletVendor();
                }
                return _instance;
            }
        }

        public List<SubletVendorItem> all_vendor_list = new List<SubletVendorItem>();
        public List<SubletItem> all_sublet = new List<SubletItem>();

        /// <summary>
        /// ["result"]["vendors"]: the vendors; ["result"]["sublets"]: the sublets with their "vendors" ids
        /// </summary>
        public void ParseJson(string res)
        {
            JObject json = JObject.Parse(res);
            var vendors = new List<SubletVendorItem>();
            foreach (var v in json["result"]["vendors"])
            {
                vendors.Add(JsonConvert.DeserializeObject<SubletVendorItem>(v.ToString()));
            }
            var sublets = new List<SubletItem>();
            foreach (var s in json["result"]["sublets"])
            {
                var item = new SubletItem()
                {
                    sublet_id = JSONHelper.GetInt(s["sublet_id"]),
                    sublet = JSONHelper.GetString(s["sublet"]),
                    is_sublet = JSONHelper.GetBool(s["is_sublet"]),
                    operation = JSONHelper.GetString(s["operation"]),
                    company_id = JSONHelper.GetInt(s["company_id"]),
                    db_reference = JSONHelper.GetInt(s["db_reference"]),
                    send_type = JSONHelper.GetInt(s["send_type"]),
                };
                if (s["vendors"] != null)
                {
                    foreach (var vid in s["vendors"])
                    {
                        var vendor = vendors.FirstOrDefault(i => i.vendor_id == JSONHelper.GetInt(vid));
                        if (vendor != null)
                        {
                            item.vendors.Add(vendor);
                        }
                    }
                }
                sublets.Add(item);
            }
            all_vendor_list = vendors;
            all_sublet = sublets;
        }

        public string GetVendorName(int vendor_id)
        {
            var vendor = all_vendor_list.FirstOrDefault(i => i.vendor_id == vendor_id);
            return vendor == null ? "" : vendor.name;
        }

        /// <summary>
        /// True when a sublet of that name (any case) is there
        /// </summary>
        public bool CheckSubletExist(string name)
        {
            return all_sublet.Any(i => string.Equals((i.sublet ?? "").Trim(), (name ?? "").Trim(), System.StringComparison.OrdinalIgnoreCase));
        }

        public void AddSublet(SubletItem item)
        {
            all_sublet.RemoveAll(i => i.sublet_id == item.sublet_id);
            all_sublet.Add(item);
        }

        public void AddVendor(SubletVendorItem vendor)
        {
            all_vendor_list.RemoveAll(i => i.vendor_id == vendor.vendor_id);
            all_vendor_list.Add(vendor);
        }

        /// <summary>
        /// The id of the vendor of that name (case ignored), null when there is none
        /// </summary>
        public int? GetVendorId(string name)
        {
            var vendor = all_vendor_list.FirstOrDefault(i => string.Equals((i.name ?? "").Trim(), (name ?? "").Trim(), System.StringComparison.OrdinalIgnoreCase));
            return vendor?.vendor_id;
        }

        /// <summary>
        /// The vendor with that id, null when there is none
        /// </summary>
        public SubletVendorItem GetVendor(int vendor_id)
        {
            return all_vendor_list.FirstOrDefault(i => i.vendor_id == vendor_id);
        }
    }
}
