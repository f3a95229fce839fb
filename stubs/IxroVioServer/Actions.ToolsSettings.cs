// Stand-in for IxroVio's back-end server: the settings' and tools' requests (case check lists and
// their answers, the phone book). The check lists and labor types go out with mob_readconf.
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        void RegisterToolsSettings()
        {
            // SetCheckList: id (0 new), name, object_id, type, roles, data, fields (GetWebFieldList), del;
            // ["result"]["id"] the list's id. Stored as CaseCheckList(JToken) reads it from mob_readconf.
            Map("set_check_list", r =>
            {
                if (r.B("del"))
                    return Ok(new JObject { ["id"] = db.Remove("check_lists", c => Json.Long(c["id"]) == r.L("id")) > 0 ? r.L("id") : 0 });
                var fields = new JArray();
                foreach (var f in (Json.TryParse(r["fields"]) as JArray ?? new JArray()).OfType<JObject>())
                {
                    var o = (JObject)f.DeepClone();
                    if (Json.Long(o["id"]) <= 0) o["id"] = db.NextId("check_list_fields");
                    fields.Add(o);
                }
                var rec = Numbers(r.Fields("fields", "del"), "id", "object_id", "type");
                rec["fields"] = fields;
                if (r.L("id") > 0 && db.Find("check_lists", "id", r.L("id")) == null) return Err("no check list " + r.L("id"));
                return Ok(new JObject { ["id"] = db.Upsert("check_lists", rec)["id"] });
            });
            // SetCheckListAnswer: envelope_id, check_list_id, answer (the list with its values), the ImagePath files
            Map("set_check_list_answer", r =>
            {
                var answer = Json.TryParse(r["answer"]) as JObject;
                if (answer == null) return Err("no answer");
                var names = new JArray();
                foreach (var (_, file) in r.Files)
                {
                    string path = DlPath("check_list", r.L("envelope_id"), r.L("check_list_id"), file.name);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, file.data);
                    names.Add(Path.GetFileName(file.name));
                }
                var rec = db.Upsert("check_list_answers", new JObject
                {
                    ["envelope_id"] = r.L("envelope_id"), ["check_list_id"] = r.L("check_list_id"),
                    ["answer"] = answer, ["files"] = names, ["date"] = Json.Now(),
                });
                return Ok(new JObject { ["id"] = rec["id"] });
            });

            // GetPhones: ["result"] the phone book; SaveUpdatePhoneBook: ["result"]["id"] (del removes the entry)
            Map("get_phone_book", r => Ok(new JArray(db.All("phone_book"))));
            Map("save_phone_book", r =>
            {
                if (r.B("del"))
                    return Ok(new JObject { ["id"] = db.Remove("phone_book", p => Json.Long(p["id"]) == r.L("id")) > 0 ? r.L("id") : 0 });
                var rec = Numbers(r.Fields("del"), "id", "user_id", "type", "obj_id");
                rec["del"] = false;
                return Ok(new JObject { ["id"] = db.Upsert("phone_book", rec)["id"] });
            });
        }
    }
}
