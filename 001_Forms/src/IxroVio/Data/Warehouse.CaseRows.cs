using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace IxroVio.Data
{
    /// <summary>
    /// An invoice's status (its f_status param) past the open ones (0..2: bought and received)
    /// </summary>
    public enum WHStatus
    {
        WaitingForReturn = 5,
        Returned = 6,
        CoreNotReturned = 7
    }

    /// <summary>
    /// Who pays for an invoice (who_pay); Wh: the shop's warehouse
    /// </summary>
    public enum WHClaim
    {
        Wh = 0
    }

    /// <summary>
    /// An invoice line's kind (item_type): a plain line, a back order, a short (special) one
    /// </summary>
    public enum WHInvItemType
    {
        None = 0,
        BackOrder = 1,
        Special = 2
    }

    /// <summary>
    /// One of the part numbers an invoice line is known by: part_no 0 the OEM number, 1 the alternative one
    /// </summary>
    public class WHLineOem
    {
        public string oem_num { get; set; } = "";
        public int part_no { get; set; }
    }

    public partial class WHInvoice
    {
        /// <summary>
        /// The invoice's lines as warehouse material items (the case's part rows match them to its estimate lines)
        /// </summary>
        [JsonIgnore]
        public List<WHMaterialItem> materials => Items.Select(i => new WHMaterialItem(this, i)).ToList();
    }

    public partial class WHInvoiceItem
    {
        [JsonIgnore]
        public string line_desc => description;

        /// <summary>
        /// The line's OEM and alternative numbers, those it has
        /// </summary>
        [JsonIgnore]
        public List<WHLineOem> oem_numbers
        {
            get
            {
                var l = new List<WHLineOem>();
                if (!string.IsNullOrEmpty(oem_number)) l.Add(new WHLineOem { oem_num = oem_number, part_no = 0 });
                if (!string.IsNullOrEmpty(alt_num)) l.Add(new WHLineOem { oem_num = alt_num, part_no = 1 });
                return l;
            }
        }
    }

    public partial class WHMaterialItem
    {
        private WHInvoiceItem item;

        /// <summary>
        /// The invoice's kind (WHInvoice.type) the material came in on
        /// </summary>
        [JsonIgnore]
        public int type { get; set; }
        /// <summary>
        /// The quantity bought on the invoice (0 when the invoice is a return or a credit)
        /// </summary>
        [JsonIgnore]
        public double purchase { get; set; }
        /// <summary>
        /// The quantity received (an open invoice's plain lines, no back order or short)
        /// </summary>
        [JsonIgnore]
        public double recieved { get; set; }
        [JsonIgnore]
        public string db_reference { get; set; } = "";
        [JsonIgnore]
        public string line_description { get; set; } = "";

        public WHMaterialItem(WHInvoice inv, WHInvoiceItem it)
        {
            item = it;
            id = it.id;
            description = it.description ?? "";
            line_description = description;
            ref_num = it.oem_number;
            reference = it.db_ref;
            db_reference = it.db_ref != 0 ? it.db_ref.ToString() : "";
            qty = it.qty;
            date = inv.date_invoice;
            type = inv.type;
            int status = inv.GetStatus();
            purchase = status < (int)WHStatus.WaitingForReturn ? it.qty : 0;
            recieved = status <= 2 && it.item_type == (int)WHInvItemType.None ? it.qty : 0;
            SetValue(WHMaterialItemVars.INVOICE_ID, inv.id.ToString());
            SetValue(WHMaterialItemVars.INVOICE_NUM, inv.inv_no ?? "");
            SetValue(WHMaterialItemVars.OEM_NUM, it.oem_number ?? "");
            SetValue(WHMaterialItemVars.VENDOR, inv.vendor_id.ToString());
            SetValue(WHMaterialItemVars.PART_NET, it.net.ToString());
        }

        /// <summary>
        /// The invoice line a material came from (a store material: a line made of it)
        /// </summary>
        public static implicit operator WHInvoiceItem(WHMaterialItem m)
        {
            if (m.item != null) return m.item;
            m.GetStringData(WHMaterialItemVars.OEM_NUM, out string oem);
            m.GetLongData(WHMaterialItemVars.INVOICE_ID, out long inv_id);
            return new WHInvoiceItem { id = m.id, description = m.description, oem_number = oem ?? "", alt_num = "", comm = "", db_ref = m.reference, qty = (int)m.qty, invoice_id = inv_id };
        }
    }

    public partial class WHPart
    {
        [JsonIgnore]
        public string db_reference => db_ref != 0 ? db_ref.ToString() : "";

        /// <summary>
        /// The estimate line a case's part stands for
        /// </summary>
        public static explicit operator DetailItem(WHPart p)
        {
            var d = new DetailItem
            {
                envelope_id = p.envelope_id,
                db_reference = p.db_ref,
                line_description = p.line_description,
                oem_number = p.oem_number,
                alt_num = p.alt_num,
                qty = p.qty,
                unique_sequence = p.unique_seq,
                act_price = (decimal)p.price,
                part_type = "PAN"
            };
            return d;
        }
    }
}
