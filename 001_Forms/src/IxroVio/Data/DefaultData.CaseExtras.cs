using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
    /// <summary>
    /// The cache members of the windows that the case window opens: the payment methods (AddCustomPayment)
    /// and the read state of the estimate messages (MessageFromCNF, EstMessageItem)
    /// </summary>
    public partial class DefaultData
    {
        /// <summary>
        /// The payment methods a payment can be taken by: the QuickBooks payment methods read, then those the
        /// case payments already name
        /// </summary>
        public IEnumerable<string> PayMethods
        {
            get
            {
                return paymentMethods.Select(m => m.Name).Concat(payments.Select(p => p.type))
                    .Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()).Distinct().ToList();
            }
        }

        /// <summary>
        /// Marks as read (status 0) the open messages of a type (1: chat) that the user from sent to the user to.
        /// Returns how many
        /// </summary>
        public int UpdateStatusEstMessage(int from, int to, int type = 1)
        {
            lock (est_messages)
            {
                var open = est_messages.Where(m => m.sender_id == from && m.user_id == to && m._type == type && m.status != 0).ToList();
                foreach (var m in open)
                {
                    m.status = 0;
                }
                return open.Count;
            }
        }

        /// <summary>
        /// Keeps the status that a message got (a task done, a message read) in the cached messages
        /// </summary>
        public void UpdateStatusEstMessage(EstMEssage msg)
        {
            lock (est_messages)
            {
                foreach (var m in est_messages.Where(m => m.id == msg.id))
                {
                    m.status = msg.status;
                }
            }
        }
    }
}
