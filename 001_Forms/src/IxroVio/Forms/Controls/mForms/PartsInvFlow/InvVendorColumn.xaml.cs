using IxroVio.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace IxroVio.Forms.Controls.mForms.PartsInvFlow
{
    /// <summary>
    /// A vendor's column of the parts invoice flow (WFINVFlow): a card (WFRInvoiceCard) per invoice of
    /// the vendor, oldest first, and how many invoices and parts the vendor has in the flow
    /// </summary>
    public partial class InvVendorColumn : UserControl
    {
        public int vendor_id;
        public List<WHPart> parts = new List<WHPart>();

        public InvVendorColumn(int _vendor_id, List<WHInvoice> inv, List<WHPart> _parts)
        {
            InitializeComponent();
            vendor_id = _vendor_id;
            string name = Data.DataInfo.SubletVendor.Instance.GetVendorName(vendor_id);
            tHeader.Content = string.IsNullOrEmpty(name) ? "No Vendor" : name;
            CheckCards(inv, _parts);
        }

        /// <summary>
        /// Brings the cards in line with the vendor's invoices now: gone ones removed, new ones added,
        /// the others' days and case status refreshed
        /// </summary>
        public void CheckCards(List<WHInvoice> inv, List<WHPart> _parts)
        {
            parts = _parts ?? new List<WHPart>();
            var cards = Cards.Children.OfType<WFRInvoiceCard>().ToList();
            foreach (var c in cards.Where(c => !inv.Any(i => i.id == c.inv.id)))
                Cards.Children.Remove(c);
            foreach (var i in inv.OrderBy(i => i.date_invoice))
            {
                var card = cards.FirstOrDefault(c => c.inv.id == i.id);
                if (card == null)
                {
                    Cards.Children.Add(new WFRInvoiceCard(i));
                    continue;
                }
                card.inv = i;
                card.InvCaseStat.Text = i.case_status;
                card.SetDays();
            }
            tCount.Content = inv.Count + " inv., " + parts.Count + " parts";
        }
    }
}
