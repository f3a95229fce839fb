/*
 * Holds the sublet records. A vendor record, a link between a vendor and a sublet, and a sublet
 * item that carries its list of vendors.
 */
using DocumentFormat.OpenXml.Bibliography;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data.DataInfo
{
    public class SubletVendorItem
    {
        public int vendor_id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public int company_id { get; set; }
        public string type_labor { get; set; }
        public int zip { get; set; }
        public string alias { get; set; } = "";
        /// <summary>
        /// The default is a placeholder: "No Vendor" with vendor id 0 and company -1.
        /// </summary>
        public SubletVendorItem()
        {
            vendor_id = 0;
            name = "No Vendor";
            zip = 0;
            company_id = -1;
        }
        /// <summary>
        /// Copies every field except vendor_id, so the record keeps its identity.
        /// </summary>
        public void Update(SubletVendorItem vendor)
        {
            name = vendor.name;
            email = vendor.email;
            phone = vendor.phone;
            company_id = vendor.company_id;
            type_labor = vendor.type_labor;
            zip = vendor.zip;
            alias = vendor.alias;
        }
        /// <summary>
        /// Aliases are kept as one ';'-separated string. An empty alias is replaced, and otherwise
        /// the new alias is appended, so "A" plus "B" gives "A;B". Repeated aliases are not
        /// checked.
        /// </summary>
        public void AddAlias(string pTVendor)
        {
            List<string> als = alias.Split(';').ToList();
            if (als.Count == 1 && String.IsNullOrEmpty(als[0]))
            {
                alias = pTVendor;
            }
            else
            {
                als.Add(pTVendor);
                alias = String.Join(";", als);
            }
        }
    }

    public class SubletList
    {
        public int vendor_id { get; set; }
        public int sublet_id { get; set; }
    }

    public class SubletItem
    {
        public int sublet_id { get; set; }
        public string sublet { get; set; }
        public bool is_sublet { get; set; }
        public string operation { get; set; }
        public int company_id { get; set; }
        public int db_reference { get; set; }
        public int send_type { get; set; }
        public List<SubletVendorItem> vendors = new List<SubletVendorItem>();
    }
}
