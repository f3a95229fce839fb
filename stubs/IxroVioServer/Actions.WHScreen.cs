// Stand-in handlers for the warehouse screen (WHFlow and its tabs): the store places parts are put to.
// Each is written from the DataReader method that posts its action (named beside it). The store places are read
// with the company's conf (ReadConf: mob_readconf's ["store_places"]).
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        partial void RegisterWHScreen()
        {
            // SaveStorePlace: a store place (id 0: a new one) with its parent place (0: a main place), description
            // and data; a place without a description is refused; ["result"]["id"] its id
            Map("save_store_place", r =>
            {
                if (r["description"].Trim() == "") return Err("description is empty");
                if (r.L("parrent") > 0 && db.Find("store_places", "id", r.L("parrent")) == null) return Err("parent place not found");
                var rec = db.Upsert("store_places", new JObject
                {
                    ["id"] = r.L("id"),
                    ["parrent"] = r.L("parrent"),
                    ["description"] = r["description"].Trim(),
                    ["data"] = r["data"],
                });
                return Ok(new JObject { ["id"] = rec["id"] });
            });
        }
    }
}
