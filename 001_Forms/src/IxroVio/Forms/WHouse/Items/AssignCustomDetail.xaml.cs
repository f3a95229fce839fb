/*
 * A window that adds a repair custom-detail line to an invoice's envelope and assigns it to an
 * employee. The constructor copies the envelope id and invoice total and fills the labor types,
 * preselecting LAB. It fills the employee list with users on the envelope's estimate list, then
 * sets Loaded so the selection handlers start reacting, and derives hours as total divided by the
 * labor rate. Changing the labor type picks an employee whose estimate role matches and recomputes
 * the hours. OK passes the edited values to SetRepairLine, which saves the line and then records
 * the assigned user in both the database and the DefaultData cache.
 */
namespace IxroVio.Forms.WHouse.Items;

using Controls;
using Data;
using Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Interaction logic for AssignCustomDetail.xaml
/// </summary>
public partial class AssignCustomDetail : Window
{
    /// <summary>
    /// Keeps the selection and text handlers idle while the constructor fills the lists; it becomes
    /// true only near the end of the constructor.
    /// </summary>
    private bool Loaded = false;
    private long envelope_id = 0;
    /// <summary>
    /// Repair amount: replaced by the invoice total in the constructor and by any nonzero Total
    /// entry on OK.
    /// </summary>
    private decimal amnt = 44.00m;
    private int user_id = 0;
    /// <summary>
    /// Upper-cased, trimmed code of the chosen labor type; while it is empty, CheckUserLabor
    /// returns false for everyone.
    /// </summary>
    private string labor_type = "";
    /// <summary>
    /// OEM number of the invoice's first item, or empty when the invoice has no items.
    /// </summary>
    private string oem = "";

    public AssignCustomDetail(WHInvoice invoice)
    {
        InitializeComponent();
        envelope_id = invoice.envelope_id;
        amnt = invoice.total;
        // Selecting LAB here raises LaborType_SelectionChanged while Loaded is still false, so
        // labor_type stays empty and no employee is auto-picked yet.
        SetLabors("LAB");
        SetUserList(false);
        Comment.Text = invoice.inv_no + " " + (invoice.Items.Count > 0 ? invoice.Items[0].description : "");
        oem = invoice.Items.Count > 0 ? invoice.Items[0].oem_number : "";
        Total.Text = amnt.ToString("F2");
        Loaded = true;
        // Runs after Total.Text is filled, because the hours are computed from that text.
        SetRateHours("LAB");
    }

    /// <summary>
    /// Writes Total / rate into Hours, for example a total of 440 at rate 55 gives "8.00"; Hours is
    /// left as it is when no positive rate is found, and an unparsable Total gives "0.00".
    /// </summary>
    private void SetRateHours(string lab)
    {
        this.GetRate(lab, out var rate);
        if (rate <= 0) return;

        double.TryParse(Total.Text, out var sum);

        Hours.Text = (sum / rate).ToString("F2");
    }
    private void SetLabors(string? lab = "")
    {
        LaborType.Items.Clear();

        foreach (var ll in DefaultData.Instance.LaborTypes)
        {
            // The LaborTypes object is kept in Tag so the selection handlers can read its code.
            var t = new Label() { HorizontalAlignment = HorizontalAlignment.Center, Foreground = "#FFF".ToBrushColor(), Tag = ll, Content = ll.description };
            LaborType.Items.Add(t);

            if (!string.IsNullOrEmpty(lab))
            {
                if (lab == ll.code)
                    LaborType.SelectedItem = t;
            }
        }
    }
    private void UserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!Loaded)
            return;

        UserList.Background = "#33040406".ToBrushColor();

        // Tag holds the user id; the "No employee" entry carries 0, so choosing it sets user_id to
        // 0.
        if (UserList.SelectedItem is Label l && int.TryParse(l.Tag.ToString(), out var i))
            this.user_id = i;
    }
    /// <summary>
    /// Rebuilds the list with a "No employee" entry first, then either every user from
    /// GetUsers(false) or only those on the envelope's estimate list, with disabled users shown in
    /// grey. With all set, the drop-down is opened after a layout pass.
    /// </summary>
    private void SetUserList(bool all = false)
    {
        UserList.Items.Clear();

        var t = new Label() { Tag = 0, Content = "No employee", Foreground = "#FFF".ToBrushColor() };

        UserList.Items.Add(t);

        var users = DefaultData.Instance.GetUsers(false);
        foreach (var p in users)
        {
            if (all || CheckUsersEnvelope(p.user_id))
            {
                var l = new Label() { Tag = p.user_id, Content = p.name, Foreground = p.disabled ? "#FF7A7A7A".ToBrushColor() : "#FFF".ToBrushColor() };
                UserList.Items.Add(l);
            }
        }
        // The list was just cleared, so this selects index 0, the "No employee" entry.
        if (UserList.SelectedItem == null && UserList.Items.Count > 0)
            UserList.SelectedIndex = 0;

        if (all)
        {
            UserList.UpdateLayout();
            UserList.IsDropDownOpen = true;
        }
    }
    /// <summary>
    /// True only when the envelope id is positive, the envelope is found and one of its BtEstList
    /// entries has this user id.
    /// </summary>
    private bool CheckUsersEnvelope(int uid)
    {
        if (envelope_id > 0)
        {
            if (DefaultData.Instance.GetItem(envelope_id, out var env, false))
            {
                var cb = env.BtEstList.FirstOrDefault(i => i.user_id == uid);
                if (cb != null)
                {
                    return true;
                }
                return false;
            }
        }
        else
            return false;


        return false;
    }
    /// <summary>
    /// Maps the current labor code to a role number and looks for an estimate entry with this user
    /// and that role; codes other than the four listed leave the role at 0.
    /// </summary>
    private bool CheckUserLabor(int uid)
    {
        if (string.IsNullOrEmpty(this.labor_type))
            return false;

        var lab = 0;
        switch (labor_type)
        {
            case "LAB":
                lab = 3;
                break;

            case "LAR":
                lab = 13;
                break;
            case "LAM":
                lab = 17;
                break;
            case "LAF":
                lab = 16;
                break;
        }

        if (DefaultData.Instance.GetItem(envelope_id, out var env, false))
        {
            var cb = env.BtEstList.FirstOrDefault(i => i.user_id == uid && i.role == lab);
            if (cb != null)
            {
                return true;
            }
            return false;
        }

        return false;
    }
    /// <summary>
    /// Every matching user is selected in turn, so when several match, the last one in the list
    /// ends up selected and stored in user_id; with no match the selection is unchanged.
    /// </summary>
    private void SetLabUser()
    {
        if (!Loaded)
            return;

        foreach (var I in UserList.Items)
        {
            if (I is Label L && int.TryParse(L.Tag.ToString(), out var uid))
            {

                if (CheckUserLabor(uid))
                {
                    user_id = uid;
                    UserList.SelectedItem = I;
                }
            }
        }
    }
    private void LaborType_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

        if (!Loaded) return;

        if (LaborType.SelectedItem is Label label)
        {
            if (label.Tag is LaborTypes t)
            {
                labor_type = t.code.ToUpper().Trim();
            }
            // labor_type must be set first, because CheckUserLabor and the rate lookup read it.
            this.SetLabUser();
            SetRateHours(labor_type);
        }
    }

    /// <summary>
    /// Saves a vendor-paid ("V") repair line with operation OP9, zero part price and quantity, and
    /// the given hours and amount; it does nothing without an envelope. The assigned user is
    /// written as a detail parameter only when the save returns a nonzero reference.
    /// </summary>
    private async void SetRepairLine(string comment, string oem, string labor_type, double hours, decimal repairAmnt)
    {
        if (this.envelope_id == 0) return;

        var custom_detail = new CustomDetail() { envelope_id = this.envelope_id, line_description = $"Repair:{comment}", oem_part_number = oem, part_type = "", who_pays = "V" };

        custom_detail.mod_labor_ty = labor_type;
        custom_detail.labor_operation = "OP9";
        custom_detail.glass_flag = 0;

        custom_detail.mod_lb_hours = hours;
        custom_detail.act_price = 0;
        custom_detail.part_quantity = 0;
        // The decimal is converted through its string form; if that parse fails, the amount
        // becomes 1.
        custom_detail.labor_amount = double.TryParse(repairAmnt.ToString(), out var dec_amnt) ? dec_amnt : 1;

        var res = false;
        custom_detail.db_reference = await DataReader.SaveCustomDetail(custom_detail, res);
        if (custom_detail.db_reference == 0)
            return;

        DataReader.SetDetParam(this.envelope_id, custom_detail.db_reference, "assigned_user", this.user_id.ToString());
        DefaultData.Instance.SetDetParam(this.envelope_id, custom_detail.db_reference, "assigned_user", this.user_id.ToString());
    }
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private void BtOk_Click(object sender, RoutedEventArgs e)
    {
        // SetRepairLine is async void and is not awaited, so the window closes while the save may
        // still be running.
        this.Hide();

        double.TryParse(Hours.Text, out var hour);

        // A zero or unparsable Total keeps the previous amount.
        decimal.TryParse(Total.Text, out var amnt);

        if (amnt != 0)
        {
            this.amnt = amnt;
        }
        // Reading the selection again covers the LAB preselected in the constructor, which the
        // selection handler skipped.
        if (LaborType.SelectedItem is Label label)
        {
            if (label.Tag is LaborTypes t)
            {
                labor_type = t.code.ToUpper().Trim();
            }
        }
        this.SetRepairLine(Comment.Text.Trim(), oem, labor_type, hour, this.amnt);
        base.Close();
    }

    /// <summary>
    /// Replaces the filtered list with all users and opens it.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        this.SetUserList(true);
    }

    private void Hours_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!Loaded)
            return;
        Hours.Background = "#33040406".ToBrushColor();
    }

    private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            // Begin dragging the window
            this.DragMove();
        }
    }

    private void Comment_TextChanged(object sender, TextChangedEventArgs e)
    {

    }
    /// <summary>
    /// First parses the envelope's "payment_rate" parameter for the labor code. If that yields 0,
    /// it falls back to the session's JSON rates for the envelope's insurance id, which stays 0
    /// when the envelope is not found.
    /// </summary>
    private void GetRate(string lab, out double rate)
    {
        rate = 0;
        var ss = DefaultData.Instance.GetWFitemParam(envelope_id);
        var ins = 0;
        if (DefaultData.Instance.GetItem(envelope_id , out var env, false))
            ins = env.insurance_id;

        var par = ss.FirstOrDefault(i => i.param == "payment_rate");
        if (par != null && !string.IsNullOrEmpty(par.value))
            rate = CaseHelper.ParseEMSRate(lab, par.value);

        if (rate == 0)
        {
            var jj = SessionInfo.Instance.laborRateSetting.GetJsonRates(ins);
            rate = CaseHelper.ParseEMSRate(lab, jj);
        }
    }

    /// <summary>
    /// Key presses in Hours are passed to ControlHelper.SimplMath.
    /// </summary>
    private void Hours_KeyDown(object sender, KeyEventArgs e) => ControlHelper.SimplMath(sender, e);
}
