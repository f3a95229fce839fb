// Stand-in handlers for the case screens (case mini forms): case params and a line's hours.
// Each is written from the DataReader method that posts its action (named beside it).
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterCase()
        {
            // SetCaseParam: {envelope_id, param, value} into the case params that get_all_case_params reads back
            Map("set_case_param", r =>
            {
                var c = Case(r.L("envelope_id"));
                if (c == null) return Err("case not found");
                SetCaseParam(c, r["param"], r["value"]);
                return Ok(true);
            });
            // DeleteCaseParam: the case's param goes; ["result"] whether there was one
            Map("delete_case_param", r =>
            {
                if (Case(r.L("envelope_id")) == null) return Err("case not found");
                return Ok(db.Remove("case_params", p => Json.Long(p["envelope_id"]) == r.L("envelope_id") && Json.Str(p["param"]) == r["param"]) > 0);
            });
            // SetLineHour: the hours of the case's estimate line line_number; ["result"] whether the line was
            // found, ["LockedBy"] who holds the estimate file (nobody here)
            Map("set_ccc_line_hour", r =>
            {
                var line = db.Where("details", d => Json.Long(d["envelope_id"]) == r.L("envelope_id") && Json.Long(d["line_number"]) == r.L("line_number")).FirstOrDefault();
                if (line != null) { line["mod_lb_hours"] = r.N("hour"); db.Dirty = true; }
                var answer = Ok(line != null);
                answer["LockedBy"] = "";
                return answer;
            });
        }
    }
}
