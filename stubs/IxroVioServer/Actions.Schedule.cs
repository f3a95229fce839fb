// Stand-in for IxroVio's back-end server: the schedule. A case's schedule (drop-off / pick-up date, duration)
// is kept in its case params; the away appointments (save_sc_items, in Actions.Misc) are read by date and type.
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterSchedule()
        {
            // DataReader.DeleteCaseParam: ["result"] true once the case has no such param (also when it had none)
            Map("delete_case_param", r =>
            {
                if (db.Find("cases", "envelope_id", r.L("envelope_id")) == null) return Err("no such case");
                db.Remove("case_params", p => Json.Long(p["envelope_id"]) == r.L("envelope_id") && Json.Str(p["param"]) == r["param"]);
                return Ok(true);
            });

            // DataReader.GetScheduleItems: ["result"] the items of sc_type whose date is in [from, to) (unix times),
            // by date, with what ScheduleItem.ParseItems shows of their case (picture counts as the case list has
            // them, insurance, repair mark, labor hours)
            Map("get_sc_items", r =>
            {
                DateTime from = Json.ParseDate(r["from"]), to = Json.ParseDate(r["to"]);
                var list = db.Where("schedule", s => Json.Long(s["sc_type"]) == r.L("sc_type"))
                    .Where(s => { var d = Json.ParseDate(s["date"]); return d >= from && d < to; })
                    .OrderBy(s => Json.ParseDate(s["date"]))
                    .Select(s =>
                    {
                        var o = (JObject)s.DeepClone();
                        long env = Json.Long(s["envelope_id"]);
                        var infos = db.Where("add_info", x => Json.Long(x["envelope_id"]) == env).ToList();
                        o["count"] = new JArray(new[] { 0, 1, 2, 4, 3 }.Select(t => infos.Count(x => Json.Long(x["type"]) == t)));
                        if (db.Find("cases", "envelope_id", env) is JObject c)
                        {
                            o["ins_id"] = Json.Long(c["ins_grp_id"]);
                            var mark = db.Where("case_params", p => Json.Long(p["envelope_id"]) == env && Json.Str(p["param"]) == "repair_mark").FirstOrDefault();
                            o["repair_mark"] = mark == null ? 0 : Json.Long(mark["value"]);
                            o["labor_hours"] = db.Where("details", d => Json.Long(d["envelope_id"]) == env).Sum(d => Json.Dbl(d["mod_lb_hours"]));
                        }
                        return o;
                    });
                return Ok(new JArray(list));
            });
        }
    }
}
