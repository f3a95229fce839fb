/*
 * Builds a clickable row for one part-system invoice, showing its RO and invoice numbers, one
 * label per item description, and the summed item prices. Search decides whether the row matches a
 * filter, and a mouse-down raises PartSysInvChoosen with the invoice through WFEventManager.
 */
using IxroVio.Connection.PartSystems;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Interaction logic for PartSysInvRow.xaml
    /// </summary>
    public partial class PartSysInvRow : UserControl
    {
        public PartSysInvoice inv;

        public PartSysInvRow(PartSysInvoice _inv)
        {
            InitializeComponent();
            inv = _inv;
            RONum.Content = inv.ro_no;
            InvNo.Content = inv.inv_no;

            // Summing in decimal keeps exact cents, so items priced 10.50 and 4.25 show "14.75".
            decimal t = 0;
            foreach (PartSysInvItem it in inv.Items)
            {
                Label l = new Label() { Content = it.desc, Foreground = "#FFF".ToBrush()};
                Parts.Children.Add(l);
                t+=it.price;
            }
            Total.Content = t.ToString("F2");
        }

        public bool Search(string s)
        {
            // An empty query matches every row, so clearing the search shows them all.
            if(s=="")
            {
                return true;
            }
            // Both sides are trimmed and upper-cased, so a query of "ab1" matches RO " AB123 ".
            if (inv.ro_no.Trim().ToUpper().Contains(s.Trim().ToUpper()) || inv.order_no.Trim().ToUpper().Contains(s.Trim().ToUpper()))
            {
                return true;
            }
            return false;

        }

        private void mBrdr_MouseDown(object sender, MouseButtonEventArgs e)
        {
           WFEventManager.Event(this, Events.PartSysInvChoosen, inv);
        }
    }
}
