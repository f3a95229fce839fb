/*
 * Call record tied to an envelope. Phone keeps only the digits of CallId, so "sip:100-200" gives
 * "100200", and a null CallId makes Phone throw.
 */
using System;
using System.Text.RegularExpressions;

namespace IxroVio.Data
{
    public class WFCalls
    {
        public string CallId { get; set; }
        public long env_id { get; set; }
        public string Phone {
            get {
                return Regex.Replace(CallId, @"[^\d]+", "");
            }
        }
        public string Name { get; set; }
        public string SName { get; set; }
        public DateTime date { get; set; }
        public WFCalls()
        {
            Name = "";
            date = DateTime.Now;
            SName = "";
            CallId = "";
            env_id = 0;
        }
    }
}
