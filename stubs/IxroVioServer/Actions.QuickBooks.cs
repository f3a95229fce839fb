// Stand-in for IxroVio's back-end server: case params, short links, and a stand-in for QuickBooks Online,
// the outside service that send_qb_online_request hands the QuickBooks windows' API calls to.
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterQuickBooks()
        {
            // DataReader.SetCaseParam: ["result"] true, the param kept with the case
            Map("set_case_param", r => CaseSet(r, c => SetCaseParam(c, r["param"], r["value"])));
            // DataReader.GetShortLink: ["result"] a short address on this server for the link, which is kept
            Map("get_short_link", r =>
            {
                var rec = Outbox("short_links", r);
                return Ok($"http://127.0.0.1:{port}/s/{rec["id"]}");
            });
            // DataReader.SendQBOnlineRequest (QBOnlineConnect): ["result"] the QuickBooks Online answer. The company's
            // QuickBooks Online records are kept in the store as qbo_<Entity>: `query?query=select * from X [where F = 'v']`
            // reads them ({QueryResponse: {X: [...]}}); an entity posted to its name (`customer`, `invoice`, `payment`,
            // `purchase`) is added, or replaced when it carries the Id and SyncToken of a stored one ({X: record}).
            // Errors come as QuickBooks Online gives them: {Fault: {Error: [{Message, Detail}]}}.
            Map("send_qb_online_request", r =>
            {
                string url = r["req_url"];
                if (url.StartsWith("query"))
                {
                    string q = Uri.UnescapeDataString(url.Substring(url.IndexOf("query=") + 6));
                    var m = Regex.Match(q, @"^select \* from (\w+)(?: where (\w+) = '((?:[^'\\]|\\.)*)')?\s*$", RegexOptions.IgnoreCase);
                    if (!m.Success) return Ok(QboFault("Invalid query", q));
                    string entity = m.Groups[1].Value, field = m.Groups[2].Value, value = Regex.Replace(m.Groups[3].Value, @"\\(.)", "$1");
                    var found = db.Where("qbo_" + entity, x => field == "" || Json.Str(x[field]) == value);
                    return Ok(new JObject { ["QueryResponse"] = new JObject { [entity] = new JArray(found) } });
                }
                string name = url.Length > 0 ? char.ToUpper(url[0]) + url.Substring(1).ToLower() : "";
                if (r["method"] != "POST" || !Regex.IsMatch(name, @"^\w+$") || Json.TryParse(r["raw_data"]) is not JObject rec)
                    return Ok(QboFault("Unsupported request", r["method"] + " " + url));
                return Ok(QboSave(name, rec));
            });
        }

        static JObject QboFault(string msg, string detail) =>
            new JObject { ["Fault"] = new JObject { ["Error"] = new JArray(new JObject { ["Message"] = msg, ["Detail"] = detail }), ["type"] = "ValidationFault" } };

        JObject QboFind(string entity, JToken id) => db.Where("qbo_" + entity, x => Json.Str(x["Id"]) == Json.Str(id)).FirstOrDefault();

        JObject QboSave(string name, JObject rec)
        {
            string coll = "qbo_" + name;
            JObject old = null;
            if (Json.Str(rec["Id"]) != "")
            {
                old = QboFind(name, rec["Id"]);
                if (old == null) return QboFault("Object Not Found", name + " " + Json.Str(rec["Id"]));
                if (Json.Str(old["SyncToken"]) != Json.Str(rec["SyncToken"]))
                    return QboFault("Stale Object Error", "You and " + name + " " + Json.Str(rec["Id"]) + " were working on this at the same time");
            }
            // the references an invoice, payment or check names must be records of this company
            // (their names as the records hold them)
            foreach (var (field, entity) in new[] { ("CustomerRef", "Customer"), ("EntityRef", "Vendor"), ("AccountRef", "Account") })
            {
                if (rec[field] == null) continue;
                var target = QboFind(entity, rec[field]["value"]);
                if (target == null) return QboFault("Invalid Reference Id", field + " " + Json.Str(rec[field]["value"]) + " is not a " + entity);
                rec[field]["name"] = target["DisplayName"] ?? target["Name"];
            }
            if (name == "Customer" || name == "Vendor")
            {
                string dn = Json.Str(rec["DisplayName"]).Trim();
                if (dn == "") return QboFault("Required param missing", "DisplayName");
                if (db.Where(coll, x => Json.Str(x["DisplayName"]).Equals(dn, StringComparison.OrdinalIgnoreCase) && Json.Str(x["Id"]) != Json.Str(rec["Id"])).Any())
                    return QboFault("Duplicate Name Exists Error", "The name supplied already exists: " + dn);
            }
            string now = Json.Now();
            if (name == "Invoice" || name == "Purchase" || name == "Payment")
            {
                double total = name == "Payment" ? Json.Dbl(rec["TotalAmt"]) : (rec["Line"] as JArray ?? new JArray()).Sum(l => Json.Dbl(l["Amount"]));
                if (name == "Invoice")
                {
                    double paid = old == null ? 0 : Json.Dbl(old["TotalAmt"]) - Json.Dbl(old["Balance"]);
                    rec["Balance"] = Math.Round(total - paid, 2);
                    if (Json.Str(rec["DocNumber"]) == "") rec["DocNumber"] = (db.All(coll).Count + 1001).ToString();
                }
                rec["TotalAmt"] = Math.Round(total, 2);
            }
            if (name == "Payment")
            {
                // a payment lowers the balance of the invoices its lines are linked to
                foreach (var l in rec["Line"] as JArray ?? new JArray())
                    foreach (var t in l["LinkedTxn"] as JArray ?? new JArray())
                    {
                        var inv = Json.Str(t["TxnType"]) == "Invoice" ? QboFind("Invoice", t["TxnId"]) : null;
                        if (inv == null) return QboFault("Invalid Reference Id", "Invoice " + Json.Str(t["TxnId"]));
                        inv["Balance"] = Math.Round(Json.Dbl(inv["Balance"]) - Json.Dbl(l["Amount"]), 2);
                    }
            }
            rec["SyncToken"] = old == null ? "0" : (Json.Long(old["SyncToken"]) + 1).ToString();
            rec["MetaData"] = new JObject { ["CreateTime"] = old?["MetaData"]?["CreateTime"] ?? now, ["LastUpdatedTime"] = now };
            if (old == null)
            {
                rec["Id"] = db.NextId(coll).ToString();
                db.Add(coll, rec);
            }
            else
            {
                old.Replace(rec);
                db.Dirty = true;
            }
            return new JObject { [name] = rec };
        }
    }
}
