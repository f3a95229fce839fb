/*
 * Builds an EMS case from a JSON property: the property's name is a file path, and its value holds
 * "owner", "vehicle" and "details". The owner and vehicle fields are read through JSONHelper, and
 * every detail entry becomes an EmsDetail line. The constructor runs its steps in a fixed order
 * and swallows any exception, so a caller must check Loaded before using a case whose fields may
 * be only partly filled. STLlItem is a totals record filled by Newtonsoft deserialization, and it
 * falls back to an empty item when that fails.
 */
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace IxroVio.Data
{
    public class EmsCase
    {
        /// <summary>
        /// Set to true only after the file name, owner, vehicle and details have all been read
        /// without an exception.
        /// </summary>
        public bool Loaded = false;

        public string FileName { get; set; }
        public string FilePath { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Claim { get; set; }
        public double Deductible { get; set; }

        public int VYear { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Vin { get; set; }
        public string Plate { get; set; }

        public List<EmsDetail> Details = new List<EmsDetail>();


        public EmsCase(JToken j)
        {
            try
            {
                GetFileName(j);
                // First on a JProperty is its value, so p is the object that holds the owner,
                // vehicle and details sections.
                JToken p = j.First;
                GetOwner(p["owner"]);
                GetVehicle(p["vehicle"]);
                GetDetails(p["details"]);
                Loaded = true;
            }
            catch
            {
            }

        }

        /// <summary>
        /// Adds one EmsDetail per entry in source order. A missing details section makes the
        /// foreach throw, which the constructor catches, leaving Loaded false.
        /// </summary>
        private void GetDetails(JToken jTokens)
        {
            foreach (var j in jTokens)
            {

                EmsDetail p = new EmsDetail(j);
                Details.Add(p);
            }
        }

        private void GetVehicle(JToken o)
        {
            VYear = JSONHelper.GetInt(o["ProductionYear"]);
            Make = JSONHelper.GetString(o["MakeDesc"]);
            Model = JSONHelper.GetString(o["Model"]);
            Vin = JSONHelper.GetString(o["Vin"]);
            Plate = JSONHelper.GetString(o["PlateNumber"]);
        }

        private void GetOwner(JToken o)
        {
            FirstName = JSONHelper.GetString(o["FirstName"]);
            LastName = JSONHelper.GetString(o["LastName"]);
            Phone = JSONHelper.GetString(o["Phone1"]);
            Email = JSONHelper.GetString(o["Email"]);
            Claim = JSONHelper.GetString(o["ClaimNumber"]);
            Deductible = JSONHelper.GetDouble(o["Deductible"]);
        }

        /// <summary>
        /// FilePath keeps the whole property name, and FileName ends up as the last
        /// backslash-separated segment. For example, "a\b\c.ems" gives "c.ems". A name with no
        /// backslash is kept whole, and the returned value is not used by the constructor.
        /// </summary>
        private string GetFileName(JToken j)
        {
            FileName = "";
            string s = j.ToObject<JProperty>().Name;

            var ss = s.Split('\\');
            FilePath = s;
            foreach (var f in ss)
            {
                FileName = f;

            }
            return s;

        }



    }

    /// <summary>
    /// One estimate line. Each property comes from the key of the same meaning, except that
    /// LaborType is read from "ModLaborTy" and DBHours from "DbHours".
    /// </summary>
    public class EmsDetail {


        public string LineDescription { get; set; }
        public string PartType { get; set; }
        public string LaborType { get; set; }
        public string Oem { get; set; }
        public double ActPrice { get; set; }
        public double DBHours { get; set; }
        public double ModLbHours { get; set; }
        public double LaborAmount { get; set; }
        public double DBPrice { get; set; }
        public int Reference { get; set; }
        public int LineReference { get; set; }


        public EmsDetail(JToken j) {

            LineDescription = JSONHelper.GetString(j["Description"]);
            PartType = JSONHelper.GetString(j["PartType"]);
            LaborType = JSONHelper.GetString(j["ModLaborTy"]);
            Oem = JSONHelper.GetString(j["OemPartNumber"]);
            ActPrice = JSONHelper.GetDouble(j["ActPrice"]);
            DBHours = JSONHelper.GetDouble(j["DbHours"]);
            ModLbHours = JSONHelper.GetDouble(j["ModLbHours"]);
            LaborAmount = JSONHelper.GetDouble(j["LaborAmount"]);
            DBPrice = JSONHelper.GetDouble(j["DbPrice"]);
            Reference = JSONHelper.GetInt(j["Reference"]);
            LineReference = JSONHelper.GetInt(j["LineReference"]);

        } 

    
    }

    internal class EMSTotal
    {
    }

    public class STLlItem
    {
        public string TTLType { get; set; }
        public string TTLTypeRec { get; set; }
        public double TAMNT { get; set; }
        public double NTAMNT { get; set; }
        public double THRS { get; set; }
        public double NT_HRS { get; set; }
        public double TAXAMNT { get; set; }
        public double DISCAMNT { get; set; }

        /// <summary>
        /// The text fields start as empty strings so that an item missing them is never null. The
        /// numeric fields are already zero.
        /// </summary>
        public STLlItem()
        {
            TTLType = "";
            TTLTypeRec = "";
            TAMNT = 0;
            THRS = 0;
        }

        /// <summary>
        /// If the token's JSON cannot be read, is the literal null, or j itself is null (which
        /// makes j.ToString throw inside the try), a fresh empty item is returned instead.
        /// Properties are matched to JSON keys by Newtonsoft's name matching.
        /// </summary>
        public static STLlItem ParseJson(JToken j)
        {
            try
            {
                STLlItem item = JsonConvert.DeserializeObject<STLlItem>(j.ToString());
                if (item != null)
                {
                    return item;
                }
            }
            catch
            {
            }
            return new STLlItem();
        }
    }
}
