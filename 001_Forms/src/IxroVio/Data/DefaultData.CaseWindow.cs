using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The case window's cache work: the case it opens, its priority, closing params, deletion, status history,
    /// and the quantities QuickBooks sold/invoiced of its part lines
    /// </summary>
    public partial class DefaultData
    {
        /// <summary>
        /// The parts of the cases' lines as QuickBooks holds them (in stock, sold, invoiced)
        /// </summary>
        public List<SalePart> sale_parts = new List<SalePart>();

        /// <summary>
        /// Puts a case just read from the server in the cache: the cached case (which the board's card shows) takes
        /// its values, a case not cached yet is added
        /// </summary>
        public void SetOneItem(WFItem env)
        {
            var cached = items.FirstOrDefault(x => x.Envelope_id == env.Envelope_id);
            if (cached != null)
                cached.UpdateItem(env);
            else
                items.Add(env);
        }

        /// <summary>
        /// Hands each cached case its params as read into items_params (IsClosed, IsPaid read them from the case)
        /// </summary>
        public void HandCaseParams()
        {
            foreach (WFItem item in items.ToList())
                item.Params = GetWFitemParam(item.Envelope_id);
        }

        /// <summary>
        /// Sets the case's priority, here (the case and its param) and on the server
        /// </summary>
        public Task<bool> SetPriority(long envelope_id, int priority)
        {
            if (GetItem(envelope_id, out WFItem item, true, false))
                item.case_priority = priority;
            SetCaseParam(envelope_id, "case_priority", priority.ToString());
            return DataReader.SetCasePriority(envelope_id, priority);
        }

        /// <summary>
        /// A case param read as a bool; false when it is missing or not a bool
        /// </summary>
        public bool GetBoolCaseParam(long envelope_id, string param, out bool value)
        {
            value = false;
            return GetCaseParam(envelope_id, param, out string v) && bool.TryParse(v, out value);
        }

        /// <summary>
        /// Renews the board card data of the cached case (after its dates or params changed)
        /// </summary>
        public void UpdateItemsCollData(long envelope_id)
        {
            if (GetItem(envelope_id, out WFItem item, true, false) && item.colItemData != null)
                item.colItemData.Update();
        }

        /// <summary>
        /// Deletes the case: out of the cache here and on the server
        /// </summary>
        public Task<bool> DeleteCase(long envelope_id)
        {
            items.RemoveAll(i => i.Envelope_id == envelope_id);
            items_params.RemoveAll(i => i.envelope_id == envelope_id);
            return DataReader.DeleteCase(envelope_id);
        }

        /// <summary>
        /// A part in stock (of no case, not used) with the OEM or the alternative number; false when none
        /// </summary>
        public bool GetSimilarWHPart(string oem, out WHPart found, string alt = "")
        {
            string o = (oem ?? "").Trim().ToUpper();
            string a = (alt ?? "").Trim().ToUpper();
            found = parts_list.FirstOrDefault(p => p.envelope_id == 0 && p.type == (int)WHPartType.AVAIL && !string.IsNullOrEmpty(p.oem_number)
                && ((o != "" && p.oem_number.Trim().ToUpper() == o) || (a != "" && p.oem_number.Trim().ToUpper() == a)));
            return found != null;
        }

        /// <summary>
        /// The case's status history, oldest first
        /// </summary>
        public List<StatUSHistory> GetStatusHistory(long envelope_id)
        {
            return h_stat.Where(h => h.envelope_id == envelope_id).OrderBy(h => h.start_datetime).ToList();
        }
    }
}
