/*
 * Maps a JSON status object into connection flags and expiry numbers. The JToken constructor does
 * the reading, and the empty constructor leaves every value at its default.
 */
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data
{
    public class QBOnlineAuth
    {
        public bool connected { get; set; }
        public bool need_reconnect { get; set; }
        public long token_expire { get; set; }
        public long connection_expire { get; set; }

        public QBOnlineAuth()
        {

        }

        public QBOnlineAuth(JToken j)
        {
            // connected stays false unless the connected key is present, and its value comes from
            // the nested Result entry.
            if (j["connected"] != null)
            {
                connected = j["connected"]["Result"].GetBool();
            }
            need_reconnect = j["need_relogin"].GetBool();
            token_expire = j["token_expire"].GetLong();
            connection_expire = j["refresh_code_expire"].GetLong();
        }
    }
}
