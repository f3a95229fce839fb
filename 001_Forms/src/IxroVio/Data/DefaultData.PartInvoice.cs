using System;
using System.Collections.Generic;
using System.Linq;
using IxroVio.Data.PAYROLL;

namespace IxroVio.Data
{
    // The part invoice window (AddPartInvoice and its rows) and the payroll exceptions (PEXWindow): the cache they keep
    public partial class DefaultData
    {
        /// <summary>
        /// The invoice pictures posted into an invoice (or processed) in this session: the invoice window's
        /// picture list leaves them out even before the server's list says so
        /// </summary>
        public List<InvoicePic> countedInvPic = new List<InvoicePic>();

        public bool IsCountedInvPic(InvoicePic pic)
        {
            return countedInvPic.Any(i => i.id == pic.id);
        }

        /// <summary>
        /// Notes in the cached pictures that this one is processed (posted into an invoice, status 2)
        /// </summary>
        public void ProcessInvPicturesNote(long pic_id)
        {
            foreach (var p in InvPiclist.Where(i => i.id == pic_id))
                p.status = 2;
        }

        /// <summary>
        /// The lines of the case's invoices (each knowing its invoice, number and the invoice's status in tmp_stat),
        /// with the invoices and the case's warehouse parts
        /// </summary>
        public List<WHInvoiceItem> GetPartsInvoiceByEnvelope(long envelope_id, out List<WHInvoice> invList, out List<WHPart> wpartList)
        {
            invList = whInvoices.Where(i => i.envelope_id == envelope_id).ToList();
            wpartList = GetParts(envelope_id);
            var res = new List<WHInvoiceItem>();
            foreach (var inv in invList)
            {
                int status = inv.GetStatus();
                foreach (var it in inv.Items)
                {
                    it.invoice_id = inv.id;
                    it.inv_no = inv.inv_no;
                    it.tmp_stat = status;
                    res.Add(it);
                }
            }
            return res;
        }

        /// <summary>
        /// A saved invoice (its id given by the server) takes the place of what the cache held for it
        /// </summary>
        public void SaveInvoice(WHInvoice inv)
        {
            foreach (var it in inv.Items)
                it.invoice_id = inv.id;
            inv.SetItemInvNo();
            whInvoices.RemoveAll(i => i.id == inv.id);
            whInvoices.Add(inv);
        }

        /// <summary>
        /// A deleted invoice leaves the cache
        /// </summary>
        public void DeleteInvoice(WHInvoice inv)
        {
            whInvoices.RemoveAll(i => i.id == inv.id);
        }

        /// <summary>
        /// The loaded case with that RO number, 0 when none is
        /// </summary>
        public long GetCaseIdByRo(string ro_num)
        {
            string ro = (ro_num ?? "").Trim().ToUpper();
            if (ro == "")
                return 0;
            var item = items.Concat(workItems).FirstOrDefault(i => (i.env_no ?? "").Trim().ToUpper() == ro);
            return item == null ? 0 : item.Envelope_id;
        }

        /// <summary>
        /// The RO numbers and the ids of the loaded cases the user is assigned to
        /// </summary>
        public List<string> GetMyRo()
        {
            return items.Where(i => i.CheckIsToMePart()).Select(i => i.env_no).ToList();
        }

        public List<long> GetMyEnvIds()
        {
            return items.Where(i => i.CheckIsToMePart()).Select(i => i.Envelope_id).ToList();
        }

        public bool IsEnvExist(long envelope_id)
        {
            return items.Any(i => i.Envelope_id == envelope_id);
        }

        /// <summary>
        /// A saved payroll exception takes the place of what the cache held for it, its data read
        /// </summary>
        public void SavePEXItem(PayRollException item)
        {
            item.ParseData();
            pex_items.RemoveAll(i => i.id == item.id);
            pex_items.Add(item);
        }

        /// <summary>
        /// All the company's users, the disabled ones too
        /// </summary>
        public List<Persons> GetUsers()
        {
            return GetUsers(false);
        }
    }
}
