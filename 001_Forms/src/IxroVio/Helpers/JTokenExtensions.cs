using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace IxroVio.Data
{
    /// <summary>
    /// JSONHelper's readers called on the token itself: j["x"].GetBool()
    /// </summary>
    public static class JTokenExtensions
    {
        public static bool GetBool(this JToken j) => JSONHelper.GetBool(j);
        public static long GetLong(this JToken j) => JSONHelper.GetLong(j);
        public static string GetString(this JToken j) => JSONHelper.GetString(j);
        public static decimal GetDecimal(this JToken j) => JSONHelper.GetDecimal(j);
        public static List<Persons> GetBtEst(this JToken j) => JSONHelper.GetBtEst(j);
    }
}
