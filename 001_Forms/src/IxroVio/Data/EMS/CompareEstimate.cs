/*
 * Builds a flat summary of one stored estimate from a JSON token: the envelope and user ids, date,
 * vehicle, owner contact, claim number, money totals and detail lines. The token is kept in JSON,
 * and each value is read from a fixed path through JSONHelper. The parameterless constructor
 * leaves the initializer defaults in place instead.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IxroVio.Helpers;

namespace IxroVio.Data.EMS
{
    public class CompareEstimate
    {
        public long envelope_id { get; set; }
        public int user_id { get; set; }

        public DateTime Date { get; set; } = DateTime.MinValue;
        public string EstimateID { get; set; } = "";
        public int Year { get; set; } = 99;
        public string Make { get; set; } = "";
        public string Model { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Email { get; set; } = "";
        public string Claim { get; set; } = "";
        public double Total { get; set; } = 0;
        public double Deductible { get; set; } = 0;
        public double Betterment { get; set; } = 0;
        public double Taxble { get; set; } = 0;
        public List<DetailItem> Details = new List<DetailItem>();
        public JToken JSON { get; set; }
        public string file_name { get; set; } = "";

        /// <summary>
        /// Leaves the property defaults: a MinValue date, Year 99, empty strings, zero amounts, an
        /// empty Details list and a null JSON.
        /// </summary>
        public CompareEstimate()
        {
        }

        public CompareEstimate(JToken j)
        {
            JSON = j;

            envelope_id = JSONHelper.GetLong(JSON["envelope_id"]);
            file_name = JSONHelper.GetString(JSON["file_name"]);
            Date = JSONHelper.GetDate(JSON["date"]);
            user_id = JSONHelper.GetInt(JSON["user_id"]);
            // These nested paths assume that data, Vehicle, CarOwner, totalInfo and Details are
            // all present. Indexing a missing key yields null, and indexing that null again throws
            // a NullReferenceException.
            EstimateID = JSONHelper.GetString(JSON["data"]["EstimateFileId"]);
            Year = JSONHelper.GetInt(JSON["data"]["Vehicle"]["ProductionYear"]);
            Make = JSONHelper.GetString(JSON["data"]["Vehicle"]["MakeDesc"]);
            Model = JSONHelper.GetString(JSON["data"]["Vehicle"]["Model"]);
            FirstName = JSONHelper.GetString(JSON["data"]["CarOwner"]["FirstName"]);
            LastName = JSONHelper.GetString(JSON["data"]["CarOwner"]["LastName"]);
            Phone = JSONHelper.GetString(JSON["data"]["CarOwner"]["Phone1"]);
            Email = JSONHelper.GetString(JSON["data"]["CarOwner"]["Email"]);
            Claim = JSONHelper.GetString(JSON["data"]["CarOwner"]["ClaimNumber"]);
            Total = JSONHelper.GetDouble(JSON["data"]["totalInfo"]["TOTAL_AMNT"]);
            Deductible = JSONHelper.GetDouble(JSON["data"]["totalInfo"]["DED_AMNT"]);
            Betterment = JSONHelper.GetDouble(JSON["data"]["totalInfo"]["BETT_AMNT"]);
            Taxble = JSONHelper.GetDouble(JSON["data"]["totalInfo"]["TAX_AMNT"]);

            // The parsed parameter list is discarded. The local named Details hides the field, so
            // the this-qualified assignment below is what stores the lines.
            JSONHelper.ParseDetailsCapitalLineNames(JSON["data"]["Details"]["List"],
                out List<DetailItem> Details, out List<DetailItemParam> DetailParams);

            this.Details = Details;
        }
    }
}
