/*
 * Carries one proxy message and converts it to and from a line of five Base64 fields, each holding
 * UTF-8 text, joined by semicolons in the order type, appName, appId, XML, guid. The Base64
 * alphabet has no semicolon, so splitting on it separates the fields exactly.
 */
using System;
using System.Text;

namespace QBProxyApp.QuickBooks
{
    public class QBMessage
    {
        public int type { get; set; }
        public string appName { get; set; } = "";
        public string appId { get; set; } = "";
        public string XML { get; set; } = "";
        public string guid { get; set; } = "";

        public QBMessage(string rmsg)
        {
            string[] msgSplits = rmsg.Split(';');
            int parsedType;
            // Missing fields default to empty strings and an unparsable type to 0; malformed
            // Base64 throws FormatException.
            type = Int32.TryParse((msgSplits.Length > 0 ? Encoding.UTF8.GetString(Convert.FromBase64String(msgSplits[0])) : ""), out parsedType) ? parsedType : 0;
            appName = msgSplits.Length > 1 ? Encoding.UTF8.GetString(Convert.FromBase64String(msgSplits[1])) : "";
            appId = msgSplits.Length > 2 ? Encoding.UTF8.GetString(Convert.FromBase64String(msgSplits[2])) : "";
            XML = msgSplits.Length > 3 ? Encoding.UTF8.GetString(Convert.FromBase64String(msgSplits[3])) : "";
            guid = msgSplits.Length > 4 ? Encoding.UTF8.GetString(Convert.FromBase64String(msgSplits[4])) : "";
        }

        public QBMessage(int type, string appName, string appId, string xML, string guid)
        {
            this.type = type;
            this.appName = appName;
            this.appId = appId;
            XML = xML;
            this.guid = guid;
        }

        public string ToHashString()
        {
            // For example, type 2 encodes as "Mg==", and an empty field leaves nothing between its
            // semicolons.
            return $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(type.ToString()))};" +
                $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(this.appName))};" +
                $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(this.appId))};" +
                $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(this.XML))};" +
                $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(this.guid))}";
        }
    }
}
