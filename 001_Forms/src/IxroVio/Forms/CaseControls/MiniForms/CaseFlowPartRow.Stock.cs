using IxroVio.Data;
using IxroVio.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// The part row as the case window's part list makes it (CaseNewFlow.RefreshParts): the estimate's part with the
    /// warehouse part of the same number, its stock/sale/invoice quantities, and what the case's invoices brought of it
    /// </summary>
    public partial class CaseFlowPartRow
    {
        /// <summary>the warehouse part of the same number (null: none in stock)</summary>
        public WHPart stockPart;

        /// <summary>the row's check box (the lines picked for an order)</summary>
        public FrameworkElement mChk => CheckBox;

        public CaseFlowPartRow(DetailItem _item, WHPart similar, CaseNewFlow _flow) : this(_item)
        {
            stockPart = similar;
            mStockRow.Visibility = Visibility.Visible;
            if (similar != null)
                Alt.Text = (string.IsNullOrEmpty(Alt.Text) ? "" : Alt.Text + "\r\n") + "In stock: " + similar.oem_number + " $" + similar.price.ToString("F2");
        }

        /// <summary>
        /// How many of the estimate's part the case's invoice lines brought (same line, sequence or part number);
        /// the row turns green when all of them came
        /// </summary>
        public void SetRecieveSch(List<WHInvoiceItem> prlist)
        {
            if (prlist == null || detail == null)
                return;
            recQty = prlist.Where(i => i.is_core == 0 && i.item_type == (int)WHInvItemType.None &&
                ((i.db_ref != 0 && i.db_ref == detail.db_reference) || (i.unique_seq != 0 && i.unique_seq == detail.unique_sequence)
                || (!string.IsNullOrEmpty(i.oem_number) && (i.oem_number == detail.oem_number || i.oem_number == detail.alt_num)))).Sum(i => i.qty);
            Recieved = recQty > 0 && recQty >= Qty;
            ReceivedSpan.Content = recQty.ToString();
            if (Recieved)
                mBorder.Background = "#FF0E8057".ToBrushColor();
            RecBlock.Background = recQty > Qty ? "#FFE00606".ToBrush() : "#00F9F9F9".ToBrush();
        }
    }
}
