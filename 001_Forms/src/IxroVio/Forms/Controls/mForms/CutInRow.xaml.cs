using IxroVio.Data;
using System.Windows.Controls;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// A part line of CutInWindow: checked lines are set as cut in (or, in un-cut mode, not cut in)
    /// </summary>
    public partial class CutInRow : UserControl
    {
        public DetailItem detail;

        public CutInRow(DetailItem det, bool unCut)
        {
            InitializeComponent();
            detail = det;
            RCheck.Content = det.line_description;
            lbOem.Content = det.oem_number;
            lbPrice.Content = det.act_price.ToString("F2");
        }
    }
}
