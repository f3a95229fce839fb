/*
 * Maps the grid's field keys to the labels shown for them, held by one shared instance created on
 * first use of INS. GetFieldName turns a key into its label, and GetDFLTList gives every known key
 * mapped to itself.
 */
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class FieldDictionary
    {
        /// <summary>
        /// Public and settable, so other code can replace the shared instance that INS returns.
        /// </summary>
        public static FieldDictionary _ins;

        public static FieldDictionary INS
        {
            get
            {
                if (_ins == null)
                {
                    _ins = new FieldDictionary();
                }
                return _ins;
            }
        }

        /// <summary>
        /// The key is the field name in the row data and the value its display label; two keys,
        /// owner_user and OwnerName, share the label "Owner Name".
        /// </summary>
        public Dictionary<string, string> List = new Dictionary<string, string>();

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each key added here must be distinct.
        /// </summary>
        public FieldDictionary()
        {
            List.Add("global_found", "global_found");
            List.Add("claim", "Claim Number");
            List.Add("ins_name", "Insuranse Name");
            List.Add("insurance_id", "Insuranse ID");
            List.Add("plate", "Plate #");
            List.Add("env_no", "RO #");
            List.Add("isCustomerFiles", "CustomerFiles");
            List.Add("isCustomerWA", "CustomerWA");
            List.Add("isScanFiles", "ScanFiles");
            List.Add("SubletExist", "SubletExist");
            List.Add("isReview", "Review");
            List.Add("CoreChExist", "Core Charge exist");
            List.Add("transmit_date", "Update Date");
            List.Add("database_date", "DataBase Date");
            List.Add("create_date", "Creation Date");
            List.Add("drop_date", "Drop Off Date");
            List.Add("db_hours", "Estimate Hours");
            List.Add("mod_lb_hours", "Mod Estimate Hours");
            List.Add("item_ecd_date", "Ecd Date");
            List.Add("color_coast", "Color Coast");
            List.Add("Envelope_id", "Case ID");
            List.Add("owner_user", "Owner Name");
            List.Add("case_priority", "Case Priority");
            List.Add("OwnerName", "Owner Name");
            List.Add("imageUrl", "Image");
            List.Add("OwnerPhone", "Phone");
        }

        /// <summary>
        /// Each key maps to itself, e.g. "claim" to "claim"; a new dictionary is built on every
        /// call, so changing it leaves List unchanged.
        /// </summary>
        public static Dictionary<string, object> GetDFLTList()
        {
            var l = new Dictionary<string, object>();
            foreach (var i in FieldDictionary.INS.List)
            {
                l.Add(i.Key, i.Key);
            }
            return l;
        }

        /// <summary>
        /// Falls back to the key itself: "claim" gives "Claim Number", but an unknown "vin" gives
        /// "vin".
        /// </summary>
        public static string GetFieldName(string f)
        {
            if (INS.List.ContainsKey(f))
            {
                return INS.List[f];
            }
            return f;
        }
    }
}
