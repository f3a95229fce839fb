/*
 * Holds one rental car record. Parse fills each property from the same-named JSON key through
 * Helpers.JSONHelper. Env_id is not among those keys, so it keeps the 0 from the constructor or
 * whatever value was set before.
 */
using System.Text;

namespace IxroVio.Data
{
    public class RentalCar
    {
        /// <summary>
        /// Inside this class the simple name System binds to this property, so a namespace path
        /// that starts with System needs a global:: prefix here.
        /// </summary>
        public string System { get; set; }
        public string OwnerName { get; set; }
        public string Status { get; set; }
        public string Vehicle { get; set; }
        public string Insurance { get; set; }
        public int RentalDays { get; set; }
        public string _url { get; set; }
        public string Claim { get; set; }
        public string Phone { get; set; }
        public long Env_id { get; set; }

        public RentalCar()
        {
            Env_id = 0;
        }
        public void Parse(Newtonsoft.Json.Linq.JToken j)
        {
            System = Helpers.JSONHelper.GetString(j["System"]);
            OwnerName = Helpers.JSONHelper.GetString(j["OwnerName"]);
            Status = Helpers.JSONHelper.GetString(j["Status"]);
            Vehicle = Helpers.JSONHelper.GetString(j["Vehicle"]);
            Insurance = Helpers.JSONHelper.GetString(j["Insurance"]);
            RentalDays = Helpers.JSONHelper.GetInt(j["RentalDays"]);
            _url = Helpers.JSONHelper.GetString(j["_url"]);
            Claim = Helpers.JSONHelper.GetString(j["Claim"]);
            Phone = Helpers.JSONHelper.GetString(j["Phone"]);
        }
    }
}
