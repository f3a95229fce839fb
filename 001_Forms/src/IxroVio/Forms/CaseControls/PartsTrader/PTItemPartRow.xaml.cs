using IxroVio.Data.PartsTrader;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.PartsTrader
{
    /// <summary>
    /// A part of a PartsTrader procurement document (PartsTraderItemRow lists them under the document)
    /// </summary>
    public partial class PTItemPartRow : UserControl
    {
        public PTItemPartRow(ProcurementPart part)
        {
            InitializeComponent();
            PartNumber.Text = part.PartNumber;
            Desc.Text = part.Description;
            PType.Text = part.PartType;
            Qty.Text = part.Quantity.ToString();
            Price.Text = part.Price.ToString("F2");
            Status.Text = part.Status;
        }
    }
}
