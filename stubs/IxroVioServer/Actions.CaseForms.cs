// Stand-in handlers for the case's mini forms (the picture viewer ImageFlow): a picture's audio notes and moving a
// picture to another part of the case. Each is written from the DataReader method that posts its action (named beside it).
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        partial void RegisterCaseForms()
        {
            Store.SetIdField("audio_info", "audio_id");

            // ReadAudioItems: ["result"] the audio notes (audio_info: audio_id, envelope_id, addinfo_id, filename)
            // recorded on the picture addinfo_id
            Map("get_audio_items", r => Ok(new JArray(db.Where("audio_info", a => Json.Long(a["addinfo_id"]) == r.L("addinfo_id")))));

            // the mobile app's audio note on a picture (the program only plays them): the file goes where
            // GET /audio/{envelope}/{file} serves it, its record into audio_info (ReadAddItems, get_audio_items)
            Map("mob_upload_audio", r =>
            {
                var pic = db.Where("add_info", a => Json.Long(a["id"]) == r.L("addinfo_id") && Json.Long(a["envelope_id"]) == r.L("envelope_id")).FirstOrDefault();
                if (pic == null) return Err("file not found");
                if (!r.Files.TryGetValue("file", out var file)) return Err("no file");
                string name = Path.GetFileName(file.name);
                string path = Path.Combine(dataDir, "files", "audio", r.L("envelope_id").ToString(), name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, file.data);
                var rec = db.Upsert("audio_info", new JObject { ["envelope_id"] = r.L("envelope_id"), ["addinfo_id"] = r.L("addinfo_id"), ["filename"] = name });
                return Ok(new JObject { ["audio_id"] = rec["audio_id"] });
            });

            // MoveAttachTo: the picture id of the case goes to type (0 precondition, 1 estimate, 2 supplement, 4 invoice,
            // 5 common), reference and prec_id; its file moves with it. ["result"] true
            Map("move_attach_to", r =>
            {
                var a = db.Where("add_info", x => Json.Long(x["id"]) == r.L("id") && Json.Long(x["envelope_id"]) == r.L("envelope_id")).FirstOrDefault();
                if (a == null) return Err("file not found");
                string name = Json.Str(a["file_name"]);
                string from = DlPath(a["type"], a["envelope_id"], a["reference"], name);
                string to = DlPath(r.L("type"), a["envelope_id"], r.L("reference"), name);
                if (File.Exists(from) && from != to)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Move(from, to, true);
                }
                a["type"] = r.L("type");
                a["reference"] = r.L("reference");
                a["prec_id"] = r.L("prec_id");
                a["updated"] = Json.Now();
                db.Dirty = true;
                return Ok(true);
            });
        }
    }
}
