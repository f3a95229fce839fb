using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// The invoice drafts AddPartInvoice kept (InvoiceCacheBroker), newest first: a click on one chooses it
    /// (set_cache_inv) and closes, its X deletes it
    /// </summary>
    public partial class InvCacheWindow : Window
    {
        public WHCacheInvoice set_cache_inv = null;

        public InvCacheWindow()
        {
            InitializeComponent();
        }

        public void LoadInvoices()
        {
            InvList.Children.Clear();
            foreach (var c in InvoiceCacheBroker.GetItems().Where(i => i != null && i.invoice != null).OrderByDescending(i => i.date))
            {
                var row = new DockPanel() { Margin = new Thickness(2) };
                var del = new Button() { Content = "X", Width = 24 };
                DockPanel.SetDock(del, Dock.Right);
                del.Click += (s, e) => { InvoiceCacheBroker.DeleteCacheItem(c); InvList.Children.Remove(row); };
                var choose = new Button()
                {
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Content = c.date.ToString("MM/dd/yyyy HH:mm") + "   " + c.invoice.ro_num + "   #" + c.invoice.inv_no + "   " + c.invoice.total.ToString("F2")
                };
                choose.Click += (s, e) => { set_cache_inv = c; Close(); };
                row.Children.Add(del);
                row.Children.Add(choose);
                InvList.Children.Add(row);
            }
        }
    }
}
