// Stand-in handlers for the case screens (case mini forms): a line's hours (case params: Actions.QuickBooks/Schedule).
// Each is written from the DataReader method that posts its action (named beside it).
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterCase()
        {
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
