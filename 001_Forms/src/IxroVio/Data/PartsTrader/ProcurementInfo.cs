using System;
using System.Collections.Generic;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data.PartsTrader
{
    /// <summary>
    /// A PartsTrader procurement document of a case's folder (a quote, an order, ...): when it was answered,
    /// by which supplier, its kind and status, and its parts
    /// </summary>
    public class ProcurementInfo
    {
        public DateTime ResponseDateTime { get; set; }
        public ProcurementSupplier Suplier { get; set; } = new ProcurementSupplier();
        public string ProcurementDocType { get; set; } = "";
        public string ProcurementStatusCode { get; set; } = "";
        public List<ProcurementPart> Parts { get; set; } = new List<ProcurementPart>();

        public ProcurementInfo(JToken j)
        {
            ResponseDateTime = JSONHelper.GetDate(j["ResponseDateTime"]);
            Suplier = new ProcurementSupplier { CompanyName = JSONHelper.GetString(j["Supplier"]?["CompanyName"]) };
            ProcurementDocType = JSONHelper.GetString(j["ProcurementDocType"]);
            ProcurementStatusCode = JSONHelper.GetString(j["ProcurementStatusCode"]);
            if (j["Parts"] is JArray parts)
                foreach (var p in parts)
                    Parts.Add(new ProcurementPart(p));
        }
    }

    public class ProcurementSupplier
    {
        public string CompanyName { get; set; } = "";
    }

    /// <summary>
    /// A part line of a procurement document
    /// </summary>
    public class ProcurementPart
    {
        public string PartNumber { get; set; } = "";
        public string Description { get; set; } = "";
        public string PartType { get; set; } = "";
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public string Status { get; set; } = "";

        public ProcurementPart(JToken j)
        {
            PartNumber = JSONHelper.GetString(j["PartNumber"]);
            Description = JSONHelper.GetString(j["Description"]);
            PartType = JSONHelper.GetString(j["PartType"]);
            Quantity = JSONHelper.GetInt(j["Quantity"]);
            Price = JSONHelper.GetDecimal(j["Price"]);
            Status = JSONHelper.GetString(j["Status"]);
        }
    }
}
