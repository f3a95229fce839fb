/*
 * Shows one estimate detail line as text fields and sets each field's background to a brush taken
 * from that item's comparison properties. The parameterless constructor only builds the visual
 * tree.
 */
using System.Windows.Controls;
using System.Windows.Media;
using IxroVio.Data;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class CompareEstLine : UserControl
    {
        public DetailItem det;
        public CompareEstLine()
        {
            InitializeComponent();
        }

        public CompareEstLine(DetailItem _det)
        {
            InitializeComponent();

            det = _det;
            LineNumber.Text = det.line_number.ToString();
            LineDesc.Text = det.line_description;
            LineOp.Text = DefaultData.GetOperTypeName(det.operation_type);
            // Labor type values of two characters or fewer show as blank; longer ones are replaced
            // by their looked-up name.
            LaborType.Text = det.labor_type.Length > 2 ? DefaultData.GetLaborTypeName(det.labor_type) : "";
            // F2 gives two decimals, so 1.5 hours shows as "1.50".
            Hours.Text = det.mod_db_hours.ToString("F2");
            Qty.Text = det.qty.ToString();
            Price.Text = det.act_price.ToString("F2");
            // Each comparison property is cast to Brush, so a value that is not a Brush throws
            // InvalidCastException here.
            Qty.Background = (Brush)det.ChkCompareQty;
            Price.Background = (Brush)det.ChkComparePrice;
            Hours.Background = (Brush)det.ChkCompareHours;
            LineDesc.Background = (Brush)det.ChkCompareDesc;
            LaborType.Background = (Brush)det.ChkCompareLabrType;
            LineOp.Background = (Brush)det.ChkCompareOp;


        }

    }
}
