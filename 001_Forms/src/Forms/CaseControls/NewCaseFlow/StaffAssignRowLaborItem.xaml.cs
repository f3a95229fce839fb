/*
 * Shows one labor type's name and three numbers as total, paid and left, each formatted to two
 * decimals. For example, 4.5 is shown as "4.50".
 */
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.NewCaseFlow;

public partial class StaffAssignRowLaborItem : UserControl {
    public StaffAssignRowLaborItem() {
        InitializeComponent();
    }

    public StaffAssignRowLaborItem(string name, double v1, double v2, double v3) {
        InitializeComponent();
        V1 = v1;
        V2 = v2;
        V3 = v3;
        Labor.Text = name;
        FLD_TOTAL.Text = v1.ToString("F2");
        FLD_PAID.Text = v2.ToString("F2");
        FLD_LEFT.Text = v3.ToString("F2");
    }

    public double V1 { get; }
    public double V2 { get; }
    public double V3 { get; }
}
