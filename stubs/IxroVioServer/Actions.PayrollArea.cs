// Stand-in for IxroVio's back-end server: the payroll screens' balances (DataReader.GetUsersInsurance,
// DataReader.GetUserPayrolls), computed from the stored payroll lines.
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterPayrollArea()
        {
            // the company's payroll lines that are not deleted (99)
            IEnumerable<JObject> Lines(Req r) => db.Where("payroll_items", p => Json.Long(p["status"]) != 99
                && (!r.Has("company_id") || p["company_id"] == null || Json.Long(p["company_id"]) == r.L("company_id")));

            // GetUsersInsurance: ["result"] [{user_id, amnt}] the amounts of each user's lines of the given type
            Map("get_users_insurance", r => Ok(new JArray(Lines(r).Where(p => Json.Long(p["type"]) == r.L("type"))
                .GroupBy(p => Json.Long(p["user_id"]))
                .Select(g => new JObject { ["user_id"] = g.Key, ["amnt"] = Math.Round(g.Sum(p => Json.Dbl(p["amnt"])), 2) }))));

            // GetUserPayrolls: ["result"] each user's labor lines on a case (types 0 and 3) by labor type, added up;
            // only_negative keeps the balances below zero
            Map("get_user_payrolls", r => Ok(new JArray(Lines(r).Where(p => Json.Long(p["type"]) == 0 || Json.Long(p["type"]) == 3)
                .GroupBy(p => (user: Json.Long(p["user_id"]), env: Json.Long(p["envelope_id"]), lab: Json.Str(p["labor_type"]).Trim().ToUpper()))
                .Select(g =>
                {
                    var last = g.OrderBy(p => Json.ParseDate(p["date"])).Last();
                    var c = Case(g.Key.env);
                    return new JObject
                    {
                        ["user_id"] = g.Key.user, ["envelope_id"] = g.Key.env, ["labor_type"] = g.Key.lab,
                        ["hours"] = Math.Round(g.Sum(p => Json.Dbl(p["hours"])), 2), ["amnt"] = Math.Round(g.Sum(p => Json.Dbl(p["amnt"])), 2),
                        ["rate"] = Json.Dbl(last["rate"]), ["date"] = Json.Date(Json.ParseDate(last["date"])),
                        ["env_no"] = c == null ? "" : Json.Str(c["env_no"]),
                        ["vehicle"] = c == null ? "" : $"{c["vehicle_production_year"]} {c["vehicle_make_desc"]} {c["vehicle_model"]}".Trim(),
                    };
                })
                .Where(b => !r.B("only_negative") || Json.Dbl(b["hours"]) < 0))));
        }
    }
}
