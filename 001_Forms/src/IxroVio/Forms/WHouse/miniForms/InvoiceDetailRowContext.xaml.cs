/*
 * Keeps a list of context items, one per invoice row, added and removed by row reference;
 * SetDbRefUniq stamps one db_ref and uniq pair onto the items present at that moment.
 */
using System.Windows.Controls;

using IxroVio.Helpers;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Логика взаимодействия для InvoiceDetailRowContext.xaml
    /// </summary>
    public partial class InvoiceDetailRowContext : UserControl
    {
        public InvoiceDetailRowContext()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Items added after this call keep their own values, and children that are not
        /// InvoiceDetRowContextItem are skipped.
        /// </summary>
        public void SetDbRefUniq(int db_ref, int uniq)
        {
            foreach( var itm in ListItems.Children )
            {
                if( itm is InvoiceDetRowContextItem )
                {
                    ((InvoiceDetRowContextItem)itm).db_ref = db_ref;
                    ((InvoiceDetRowContextItem)itm).uniq = uniq;
                }
            }
        }

        public void AddInvoiceRow(AddPartInvoiceRow row)
        {
            InvoiceDetRowContextItem ctx_itm = new InvoiceDetRowContextItem(row);
            ListItems.Children.Add(ctx_itm);
        }

        public void DelInvoiceRow(AddPartInvoiceRow row)
        {
            InvoiceDetRowContextItem ctx_itm = null;
            // The loop does not stop at a match, so if a row was added twice only the last
            // matching item is removed.
            foreach( var itm in ListItems.Children )
            {
                if( itm is InvoiceDetRowContextItem && ((InvoiceDetRowContextItem)itm).invRow == row )
                { ctx_itm = (InvoiceDetRowContextItem)itm; }
            }
            // A row with no item is ignored.
            if( ctx_itm != null ) { ctx_itm.RemoveFromParent(); }
        }
    }
}
