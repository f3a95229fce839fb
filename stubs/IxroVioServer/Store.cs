// Stand-in for IxroVio's back-end server: its store. Named collections of JSON records,
// kept in one JSON file in the data folder (loaded at start, saved after every change).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public class Store
    {
        readonly string file;
        JObject root;

        public Store(string dataDir)
        {
            file = Path.Combine(dataDir, "store.json");
            root = File.Exists(file) ? Json.Parse(File.ReadAllText(file)) as JObject : null;
            root ??= new JObject { ["collections"] = new JObject(), ["seq"] = new JObject() };
        }

        public bool Dirty { get; set; }

        public void Save()
        {
            if (!Dirty) return;
            File.WriteAllText(file + ".tmp", root.ToString(Formatting.Indented));
            File.Move(file + ".tmp", file, true);
            Dirty = false;
        }

        // all records of a collection (created empty on first use)
        public JArray All(string coll)
        {
            var cols = (JObject)root["collections"];
            if (cols[coll] is not JArray a) { a = new JArray(); cols[coll] = a; }
            return a;
        }

        public IEnumerable<JObject> Where(string coll, Func<JObject, bool> pred) => All(coll).OfType<JObject>().Where(pred).ToList();

        public JObject Find(string coll, string key, object value) =>
            All(coll).OfType<JObject>().FirstOrDefault(r => Json.Same(r[key], value));

        public long NextId(string coll)
        {
            var seq = (JObject)root["seq"];
            long cur = seq[coll]?.Value<long>() ?? 0;
            // never hand out an id already in use by a record put into the file by hand
            foreach (var r in All(coll).OfType<JObject>())
                foreach (var p in r.Properties())
                    if (p.Name == IdField(coll) && long.TryParse((string)p.Value, out long v) && v > cur) cur = v;
            seq[coll] = cur + 1;
            Dirty = true;
            return cur + 1;
        }

        // name of the id field of a collection (set by the handlers when they first use it)
        static readonly Dictionary<string, string> idFields = new();
        public static string IdField(string coll) => idFields.TryGetValue(coll, out var f) ? f : "id";
        public static void SetIdField(string coll, string field) => idFields[coll] = field;

        public JObject Add(string coll, JObject rec)
        {
            All(coll).Add(rec);
            Dirty = true;
            return rec;
        }

        // insert or update by id field: id 0/missing => new record with a fresh id; returns the stored record
        public JObject Upsert(string coll, JObject fields)
        {
            string idf = IdField(coll);
            long id = Json.Long(fields[idf]);
            JObject rec = id > 0 ? Find(coll, idf, id) : null;
            if (rec == null)
            {
                rec = new JObject();
                if (id <= 0) id = NextId(coll);
                rec[idf] = id;
                All(coll).Add(rec);
            }
            foreach (var p in fields.Properties())
                if (p.Name != idf) rec[p.Name] = p.Value.DeepClone();
            Dirty = true;
            return rec;
        }

        public int Remove(string coll, Func<JObject, bool> pred)
        {
            var arr = All(coll);
            var gone = arr.OfType<JObject>().Where(pred).ToList();
            foreach (var g in gone) g.Remove();
            if (gone.Count > 0) Dirty = true;
            return gone.Count;
        }
    }

    // small JSON helpers shared by the handlers
    public static class Json
    {
        public static JToken Parse(string s)
        {
            using var r = new JsonTextReader(new StringReader(s)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(r);
        }

        public static JToken TryParse(string s)
        {
            try { return string.IsNullOrWhiteSpace(s) ? null : Parse(s); } catch { return null; }
        }

        public static string Str(JToken t) => t == null || t.Type == JTokenType.Null ? "" : t.Type == JTokenType.Object || t.Type == JTokenType.Array ? t.ToString(Formatting.None) : (string)t;
        public static long Long(JToken t) { var s = Str(t); return long.TryParse(s, out long v) ? v : double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? (long)d : 0; }
        public static double Dbl(JToken t) => Num(Str(t));
        public static bool Bool(JToken t) { var s = Str(t).Trim().ToLowerInvariant(); return s == "true" || s == "1"; }

        public static double Num(string s)
        {
            s = (s ?? "").Trim();
            if (double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d)) return d;
            if (double.TryParse(s.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return d;
            return 0;
        }

        // a number as the client's Value<int>/Value<decimal> read it: integral values as integers (True/False stay booleans)
        public static JValue NumVal(string s) { if (bool.TryParse((s ?? "").Trim(), out bool b)) return new JValue(b); double d = Num(s); return d == Math.Floor(d) && Math.Abs(d) < 9e15 ? new JValue((long)d) : new JValue(d); }

        public static bool Same(JToken t, object v) => t != null && Str(t) == Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);

        public static string Date(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss");
        public static string Now() => Date(DateTime.Now);

        public static DateTime ParseDate(JToken t)
        {
            var s = Str(t);
            if (long.TryParse(s, out long unix) && s.Length >= 9) return DateTimeOffset.FromUnixTimeSeconds(unix).LocalDateTime;
            return DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d
                 : DateTime.TryParse(s, out d) ? d : DateTime.MinValue;
        }

        // a list posted as "1,2,3"
        public static List<string> Csv(string s) => (s ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
    }
}
