/*
 * Posts messages to Slack through its Web API, prefixing each text with a mention of the named
 * workspace user. Settings live on one lazily created shared instance reached through INS, and
 * SetConf must supply the token, channel suffix and templates before anything is sent.
 * SendWFMessage builds text from a numbered template through MessageConstructor and ParseVars.
 * SendMessage resolves the user through GetUser and posts the result. ParseTplSetting turns a JSON
 * setting into the template map.
 */
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace IxroVio.Data.SLACK
{
    public class SlackHandler
    {
        public static SlackHandler _ins;
        private string urlMessage { get; set; } = @"https://slack.com/api/chat.postMessage";
        private string urlUsers { get; set; } = @"https://slack.com/api/users.list";
        private string token { get; set; }
        private string channel_tmpl { get; set; }
        private Dictionary<int, string> tpls = new Dictionary<int, string>();
        public static SlackHandler INS
        {
            get
            {
                if (_ins == null) _ins = new SlackHandler();
                return _ins;
            }
        }
        public void SetConf(string t, string tpl, Dictionary<int, string> _tpls)
        {
            token = t;
            channel_tmpl = tpl;
            tpls = _tpls;
        }


        /// <summary>
        /// Any exception, including a response that is not a JSON object, returns an empty string;
        /// otherwise the raw response text comes back. An unknown user still gets a message sent,
        /// with an empty mention.
        /// </summary>
        public static async Task<string> SendMessage(string user, string text)
        {
            try
            {
                string usr = await GetUser(user);
                var cl = new SlackMultiPostSend();
                var obj = new { channel = GetChanel(), text = usr + " " + text };
                cl.AddParam("", Newtonsoft.Json.JsonConvert.SerializeObject(obj), SlackMultiParamType.Raw);
                string resp = await cl.GetResp(INS.urlMessage, INS.token, false);
                var j = JObject.Parse(resp);
                return resp;
            }
            catch
            {
            }
            return "";
        }
        /// <summary>
        /// This method is async void, so callers cannot await it or observe its outcome.
        /// </summary>
        public static async void SendWFMessage(string login,int type,Dictionary<string,string> vars)
        {
            string text = MessageConstructor(type, vars, INS.tpls);
            var res = await SendMessage(login, text);
        }
        static string GetChanel()
        {
            // The channel name is the local date as yyyy-MM-dd followed by channel_tmpl, so each
            // day targets a different channel.
            return DateTime.Now.ToString("yyyy-MM-dd") +INS.channel_tmpl;
        }
        public static async Task<string> GetUser(string user)
        {
            string id = "";
            try
            {
                var cl = new SlackMultiPostSend();
                var resp = await cl.GetResp(INS.urlUsers, INS.token, true);
                var j = JObject.Parse(resp);
                if (j["members"] != null)
                {
                    foreach (var d in j["members"])
                    {
                        if (JSONHelper.GetString(d["name"]) == user)
                        {
                            id = "<@" + JSONHelper.GetString(d["id"]) + ">";
                        }
                    }
                }
            }
            catch
            {

            }
            return id;
        }
        public static string MessageConstructor(int type, Dictionary<string,string> vars, Dictionary<int,string> tpl)
        {
            // An unknown type yields empty text rather than an error.
            string resp = "";
            if(tpl.ContainsKey(type))
            {
                resp = ParseVars(tpl[type], vars);
            }

            return resp ;
        }
        static string ParseVars(string tp, Dictionary<string, string> vars)
        {
            foreach(var v in vars)
            {
                // Placeholders are case-sensitive, and any placeholder without a matching var
                // stays literal. With RO set to 1052, the default template becomes "{USER} *is
                // working with RO 1052*".
                tp = tp.Replace("{" + v.Key + "}", v.Value);
            }
            return tp;
        }
        public Dictionary<int, string> ParseTplSetting(string s)
        {
            var d = new Dictionary<int, string>();
            try
            {
                JArray arr = JArray.Parse(s);
                foreach (var a in arr)
                {
                    int k = JSONHelper.GetInt(a["id"]);
                    // A repeated id keeps its first template. Any parse error discards everything
                    // read so far and returns the default set.
                    if (!d.ContainsKey(k))
                    {
                        d.Add(k, JSONHelper.GetString(a["tpl"]));
                    }
                }
            }
            catch
            {
                d = GetDefault();
            }
            return d;
        }
        Dictionary<int, string> GetDefault()
        {
            return new Dictionary<int, string>() { { 1, "{USER} *is working with RO {RO}*" } };
        }
    }
}
