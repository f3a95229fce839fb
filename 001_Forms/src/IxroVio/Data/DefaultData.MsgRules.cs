using System.Collections.Generic;
using System.Linq;
using IxroVio.Data.EstimateRules;

namespace IxroVio.Data
{
    /// <summary>
    /// The cache members of the estimate line rules (EstRuleTriggers, EstLineRuleTpls) and of the main window's
    /// message place (the new estimate messages and tasks of the user)
    /// </summary>
    public partial class DefaultData
    {
        /// <summary>
        /// A saved line rule takes the place of the cached one with its id (del: it is taken out)
        /// </summary>
        public void AddEstLineRule(EstLineRule rule, bool del)
        {
            EstLineRules.RemoveAll(r => r.id == rule.id);
            if (!del && rule.id > 0)
            {
                EstLineRules.Add(rule);
            }
        }

        /// <summary>
        /// A saved line template takes the place of the cached one with its id (del: it is taken out)
        /// </summary>
        public void AddEstLineRuleTpl(EstLineRuleTpl rule, bool del)
        {
            EstLineRuleTpls.RemoveAll(r => r.id == rule.id);
            if (!del && rule.id > 0)
            {
                EstLineRuleTpls.Add(rule);
            }
        }

        /// <summary>
        /// The cached estimate messages to the user still open: chat messages not read (status not 0) and tasks
        /// neither read nor done (status 1); newest first
        /// </summary>
        public List<EstMEssage> NewEstMessages(int user_id)
        {
            lock (est_messages)
            {
                return est_messages.Where(m => m.user_id == user_id && m.sender_id != user_id
                        && ((m.type == EstMessageType.DIALOG && m.status != 0) || (m.type == EstMessageType.TASK && m.status == 1)))
                    .OrderByDescending(m => m.id).ToList();
            }
        }
    }
}
