// Stand-in handlers for the case window's part rows (CaseRows): the PartsTrader documents of a case and the
// parts notices of its estimate lines. Each is written from the DataReader method that posts its action (named beside it).
// PartsTrader is an outside service that posts its procurement documents (quotes, orders) of a case's folder to
// the back-end; "pt_procurement" stands for that notification (no client action sends it) and keeps them in the store.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        partial void RegisterCaseRows()
        {
            // PartsTrader's notification of a procurement document of a folder (pt_folder_id, document: its JSON),
            // kept in place of the one of the same folder and document id
            Map("pt_procurement", r =>
            {
                if (string.IsNullOrEmpty(r["pt_folder_id"]) || Json.TryParse(r["document"]) is not JObject doc)
                    return Err("folder and document needed");
                db.Remove("pt_procurements", p => Json.Str(p["pt_folder_id"]) == r["pt_folder_id"] && Json.Str(p["document"]["ProcurementDocId"]) == Json.Str(doc["ProcurementDocId"]));
                return Ok(db.Add("pt_procurements", new JObject { ["id"] = db.NextId("pt_procurements"), ["pt_folder_id"] = r["pt_folder_id"], ["document"] = doc })["id"]);
            });

            // GetPartsTraderInfoItems: ["result"] the procurement documents of the folder (ResponseDateTime, Supplier.CompanyName,
            // ProcurementDocType, ProcurementStatusCode, Parts[]), in the order they were answered
            Map("get_pt_procurements", r => Ok(new JArray(db.Where("pt_procurements", p => Json.Str(p["pt_folder_id"]) == r["pt_folder_id"])
                .Select(p => p["document"]).OrderBy(d => Json.Str(d["ResponseDateTime"])))));

            // SetAddInfoParam (PartsNotifyPlat): who is told about a line's part, the line's parts_notify (mob_readcase gives it back);
            // ["result"] whether the line was found
            Map("set_parts_notify", r =>
            {
                var line = db.Where("details", d => Json.Long(d["envelope_id"]) == r.L("envelope_id") && Json.Long(d["db_reference"]) == r.L("db_reference")).FirstOrDefault();
                if (line == null) return Err("line not found");
                line["parts_notify"] = r.L("parts_notify");
                db.Dirty = true;
                return Ok(true);
            });
        }
    }
}
