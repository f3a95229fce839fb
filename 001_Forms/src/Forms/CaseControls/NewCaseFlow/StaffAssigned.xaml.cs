/*
 * Expands or collapses the xGeneral section and forwards two button clicks to the enclosing
 * CaseNewFlow control.
 */
using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;
using IxroVio.Helpers;

namespace IxroVio.Forms.CaseControls.NewCaseFlow;

public partial class StaffAssigned : UserControl {
    internal WFItem env;

    public StaffAssigned() {
        InitializeComponent();
    }

    /// <summary>
    /// Height NaN means auto-size in WPF, so a zero actual height expands the section and anything
    /// taller collapses it. The Tag records the new state as "0" for expanded or "1" for collapsed.
    /// </summary>
    private void Button_Click_1(object sender, RoutedEventArgs e) {
        if (!(xGeneral.ActualHeight > 0)) {
            xGeneral.Height = double.NaN;
            if (sender is Button button) {
                button.Tag = "0";
            }
        }
        else {
            xGeneral.Height = 0.0;
            if (sender is Button button2) {
                button2.Tag = "1";
            }
        }
    }

    /// <summary>
    /// The ancestor is looked up on every click. If no CaseNewFlow is found, the click does
    /// nothing.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e) {
        var parrentObj = ControlHelper.GetParrentObj(this, "CaseNewFlow");
        if (parrentObj != null && parrentObj is CaseNewFlow newCaseFlowMain) {
            newCaseFlowMain.AddPersons_Click(sender, e);
        }
    }

    /// <summary>
    /// Works the same way as Button_Click, but calls btn_msg_Click.
    /// </summary>
    private void Button_Click_2(object sender, RoutedEventArgs e) {
        var parrentObj = ControlHelper.GetParrentObj(this, "CaseNewFlow");
        if (parrentObj != null && parrentObj is CaseNewFlow newCaseFlowMain) {
            newCaseFlowMain.btn_msg_Click(sender, e);
        }
    }
}
