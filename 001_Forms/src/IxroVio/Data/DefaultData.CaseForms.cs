using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IxroVio.Data
{
    /// <summary>
    /// The cache of the case's mini forms: staff on a case (AddStaffForCase), a deleted picture (ImageFlow),
    /// the calls list (ChatFlow's calls) and the mark that the case list changed (NewCaseCreateWindow)
    /// </summary>
    public partial class DefaultData
    {
        /// <summary>
        /// The phone calls that came in, the last first (ChatFlow(true) shows them as CallCards)
        /// </summary>
        public List<WFCalls> wfCalls = new List<WFCalls>();

        /// <summary>
        /// Set when a case was added or changed so that the lists frozen from the cases read them again
        /// </summary>
        public bool IsChangedFrize { get; set; }

        /// <summary>
        /// True when the person (same user and staff list) is not on the case yet, false when it is already
        /// </summary>
        public bool CheckPersonExist(long env_id, Persons p)
        {
            if (GetItem(env_id, out WFItem env, false, false))
                return !env.BtEstList.Any(i => i.user_id == p.user_id && i.type == p.type);
            return true;
        }

        /// <summary>
        /// Takes a deleted picture/file out of its case's list
        /// </summary>
        public void DelAddInfo(AddInfoItem it)
        {
            if (GetItem(it.env_id, out WFItem env, false, false))
                env.add_info.RemoveAll(i => i.id == it.id && i.file == it.file);
        }

        /// <summary>
        /// A call that came in (the ring of the phone system) goes first in wfCalls, with the case whose
        /// owner has that phone number (the last ten digits; the newest case) and the owner's name
        /// </summary>
        public WFCalls AddCall(string callerId)
        {
            var call = new WFCalls { CallId = callerId ?? "", date = DateTime.Now };
            string last10(string phone)
            {
                string d = Regex.Replace(phone ?? "", @"[^\d]+", "");
                return d.Length > 10 ? d.Substring(d.Length - 10) : d;
            }
            string number = last10(call.CallId);
            var env = number.Length == 0 ? null : items.Where(i => last10(i.OwnerPhone) == number).OrderByDescending(i => i.Envelope_id).FirstOrDefault();
            if (env != null)
            {
                call.env_id = env.Envelope_id;
                call.Name = env.OwnerName;
            }
            wfCalls.Insert(0, call);
            return call;
        }
    }
}
