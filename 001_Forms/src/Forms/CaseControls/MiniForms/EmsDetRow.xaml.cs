/*
 * Fills one row of text controls from an EmsDetail, showing price, hours and labor amount to two
 * decimal places.
 */
using IxroVio.Data;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class EmsDetRow : UserControl
    {
        public EmsDetRow() { InitializeComponent(); }

        /// <summary>
        /// Reads d's members without a null check, so d must not be null.
        /// </summary>
        public EmsDetRow(EmsDetail d)
        {
            InitializeComponent();
            Desc.Text = d.LineDescription;
            Oem.Text = d.Oem;
            PartType.Text = d.PartType;
            Price.Text = d.ActPrice.ToString("F2");
            Labor.Text = d.LaborType;
            // Shows ModLbHours when it is above zero and DBHours otherwise; for example,
            // ModLbHours 0 with DBHours 1.5 shows "1.50".
            Hours.Text = d.ModLbHours > 0 ? d.ModLbHours.ToString("F2") : d.DBHours.ToString("F2");
            Amnt.Text = d.LaborAmount.ToString("F2");
        }
    }
}
