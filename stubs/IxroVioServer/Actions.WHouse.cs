// Stand-in for IxroVio's back-end server: the warehouse screens' actions (vendor statements, ...),
// written from the client code that sends them (DataReader.Warehouse.cs). Store-backed.
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterWHouse()
        {
            // GetWHStaitment: ["result"]["data"] the statements of the vendor (0: all) whose period meets date_from..date_to
            Map("get_wh_staitments", r =>
            {
                long from = r.L("date_from"), to = r.L("date_to");
                var list = db.Where("wh_statements", s => (r.I("vendor_id") == 0 || Json.Long(s["vendor_id"]) == r.L("vendor_id"))
                    && Json.Long(s["date_from"]) <= to && Json.Long(s["date_to"]) >= from);
                return Ok(new JObject { ["data"] = new JArray(list.OrderBy(s => Json.Long(s["date_from"]))) });
            });
            // SaveWHStaitment: ["result"]["id"] the statement's id (a new one gets one)
            Map("save_wh_staitment", r =>
            {
                if (r.L("vendor_id") <= 0) return Err("no vendor");
                if (r.L("date_to") < r.L("date_from")) return Err("the period ends before it starts");
                var f = Numbers(r.Fields(), "id", "user_id", "vendor_id", "date", "date_from", "date_to", "status");
                var st = db.Upsert("wh_statements", f);
                return Ok(new JObject { ["id"] = st["id"] });
            });
            // SaveWHStaitment with delete: ["result"]["id"] the id of the statement deleted
            Map("del_wh_staitment", r =>
            {
                int n = db.Remove("wh_statements", s => Json.Long(s["id"]) == r.L("id"));
                return n > 0 ? Ok(new JObject { ["id"] = r.L("id") }) : Err("no such statement");
            });
        }
    }
}
