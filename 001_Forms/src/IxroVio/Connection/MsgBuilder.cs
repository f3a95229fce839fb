/*
 * Builds JSON message strings for the connection: each static method serializes an anonymous
 * object holding a fixed action name plus the caller's token, producing properties action and
 * token.
 */
using Newtonsoft.Json;

namespace IxroVio.Connection
{
    public class MsgBuilder
    {
        public static string SendGetData(string token)
        {
            var reply = new
            {
                action = "get_data",
                token
            };
            return JsonConvert.SerializeObject(reply);
        }

        public static string SendPong(string token)
        {
            var reply = new
            {
                action = "pong",
                token
            };
            return JsonConvert.SerializeObject(reply);
        }
    }
}
