/*
 * A WPF dialog that assigns an envelope's labor lines (DetailItem rows) to an employee and saves
 * the assignment. Each constructor seeds the shared state: the person whose role picks the default
 * labor type, the details list, the envelope, and whether the employee comes from a dropdown
 * ("from line" mode). Details with a line reference and labor type become AssignLaborItem rows.
 * SetMarkDetails shows and checks the rows whose labor type matches the main Labors combo or any
 * extra LaborCombo, then refreshes the total. Save_Click collects the checked rows, optionally
 * enforces an assigned-hours limit, saves through DataReader, optionally splits half the hours to
 * a second user, and raises refresh events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using IxroVio.Forms.CaseControls.Buttons;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Data;
using IxroVio.Helpers;
using IxroVio.ViewModels;
using Newtonsoft.Json.Linq;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for AssigneLaborWindow.xaml
    /// </summary>
    public partial class AssigneLaborWindow : Window
    {
        /// <summary>
        /// Employee whose labor is being assigned. It is null in the envelope, single-detail and
        /// list constructors; Save then takes the user from the dropdown or leaves it 0.
        /// </summary>
        public Persons person;
        public List<DetailItem> det_list;
        /// <summary>
        /// Envelope id. SetDetails overwrites it with the first detail's envelope_id, so it follows
        /// the details list rather than the constructor argument.
        /// </summary>
        public long env;
        /// <summary>
        /// Envelope item used by CheckUsersEnvelope to limit the user lists to users in its
        /// BtEstList. It stays null when the lookup fails, and then only the three fixed entries
        /// appear until "show all" is used.
        /// </summary>
        public WFItem menv;
        /// <summary>
        /// Tag of the selected UserList item. Save_Click reads it on every save but only uses it as
        /// the target user in from-line mode.
        /// </summary>
        public int user_id;

        /// <summary>
        /// When true, Save assigns to the dropdown user instead of person.
        /// </summary>
        bool isFromLine = false;
        /// <summary>
        /// Set at the end of each constructor so UserList_SelectionChanged ignores the automatic
        /// selection made while the window is being built.
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// When set, Save removes the "do_not_assign" detail parameter for env and db_ref. The list
        /// constructor sets it without changing db_ref, so db_ref stays 0 there.
        /// </summary>
        private bool do_not_erase = false;
        private int db_ref = 0;
        /// <summary>
        /// Set only by the list constructor; Save then raises MarkAllDrop.
        /// </summary>
        private bool _mark = false;

        /// <summary>
        /// Set to true as soon as Save starts, before the hours-limit prompt can cancel the save.
        /// </summary>
        public bool CstmDialogResult = false;

        /// <summary>
        /// Collects the labor codes of every other role the same user holds: each user record
        /// sharing p.user_id is mapped through GetLabRole, and codes equal to main_lb or empty are
        /// skipped.
        /// </summary>
        public List<string> GetAddRoles(string main_lb, Persons p)
        {
            List<string> labs = new List<string>();
            foreach (var po in DefaultData.Instance.users.Where(i => i.user_id == p.user_id).ToList())
            {
                string ss = GetLabRole(po.role);
                if (!string.IsNullOrEmpty(ss) && main_lb != ss)
                {
                    labs.Add(ss);
                }
            }
            return labs;
        }

        private WFEventManager _ev = WFEventManager.Instance;

        /// <summary>
        /// Person mode: the role's labor is preselected and extra roles get their own LaborCombo
        /// rows. Rows are added unchecked.
        /// </summary>
        public AssigneLaborWindow(Persons _p, List<DetailItem> _det_list)
        {
            InitializeComponent();

            this.DataContext = LanguageVM.INS;

            person = _p;
            var rl = GetLabRole(person.role);
            var labs = GetAddRoles(rl, person);
            // Selecting here fires Labors_SelectionChanged while DetRows is still empty, so the
            // final SetMarkDetails call is what actually marks the rows.
            SetLabors(rl);
            SetAddLabors(labs);
            UserNAme.Content = person.name;
            det_list = _det_list;
            SetDetails();

            _ev.RiseAction += RiseEvents;

            isLoaded = true;

            SetMarkDetails();
        }

        /// <summary>
        /// Envelope mode: loads every detail of the envelope and picks the employee from a
        /// dropdown. No labor is preselected, so rows stay unmarked until a labor type is chosen.
        /// </summary>
        public AssigneLaborWindow(WFItem _env)
        {
            InitializeComponent();

            this.DataContext = LanguageVM.INS;

            person = null;
            SetLabors();
            det_list = DefaultData.Instance.GetDetails(_env.Envelope_id);
            menv = _env;
            env = _env.Envelope_id;
            SetDetails();

            _ev.RiseAction += RiseEvents;
            SetFromLine();
            isFromLine = true;

            isLoaded = true;
        }

        /// <summary>
        /// Single-detail mode: the row is prechecked, Force is on, and db_ref is kept so Save can
        /// clear that detail's do_not_assign mark.
        /// </summary>
        public AssigneLaborWindow(DetailItem detail, bool _isFromLine = false)
        {
            InitializeComponent();

            this.DataContext = LanguageVM.INS;

            det_list = new List<DetailItem>();

            person = null;
            SetLabors();
            do_not_erase = true;
            db_ref = detail.db_reference;

            WFItem wf;
            // menv stays null when the envelope item cannot be fetched.
            if (DefaultData.Instance.GetItem(detail.envelope_id, out wf, false, false))
                menv = wf;

            det_list.Add(detail);
            SetDetails(true);
            Force.IsChecked = true;

            _ev.RiseAction += RiseEvents;
            isFromLine = _isFromLine;
            if (isFromLine)
            {
                SetFromLine();
            }

            isLoaded = true;
        }

        /// <summary>
        /// List mode: the envelope comes from the first detail. The Count check avoids indexing an
        /// empty list, and all rows start checked.
        /// </summary>
        public AssigneLaborWindow(List<DetailItem> details, bool _isFromLine = false)
        {
            InitializeComponent();

            this.DataContext = LanguageVM.INS;

            _mark = true;

            det_list = new List<DetailItem>();

            person = null;
            SetLabors();
            do_not_erase = true;

            WFItem wf;
            if (details.Count > 0 && DefaultData.Instance.GetItem(details[0].envelope_id, out wf, false, false))
                menv = wf;

            det_list.AddRange(details);
            SetDetails(true);
            Force.IsChecked = true;

            _ev.RiseAction += RiseEvents;
            isFromLine = _isFromLine;
            if (isFromLine)
            {
                SetFromLine();
            }

            isLoaded = true;
        }

        /// <summary>
        /// Person-from-PersonItem mode. The labor code is computed first but applied only after
        /// isLoaded. Selecting it triggers SetMarkDetails, which hides rows of other labor types.
        /// </summary>
        public AssigneLaborWindow(PersonItem ob, DetailItem detail, bool _isFromLine = false)
        {
            InitializeComponent();

            this.DataContext = LanguageVM.INS;

            det_list = new List<DetailItem>();

            person = ob.person;
            var cur_lab = GetLabRole(person.role);
            SetLabors();
            UserNAme.Content = person.name;
            det_list.Add(detail);
            SetDetails(true);
            Force.IsChecked = true;

            _ev.RiseAction += RiseEvents;
            isFromLine = _isFromLine;
            if (isFromLine)
            {
                SetFromLine();
            }

            isLoaded = true;
            SetCurLabor(cur_lab);

        }

        /// <summary>
        /// Replaces the fixed name label with the user dropdown.
        /// </summary>
        private void SetFromLine()
        {
            UserNAme.Visibility = Visibility.Collapsed;
            UserStack.Visibility = Visibility.Visible;
            SetUserList();
        }

        private void CloseEvent()
        {
            _ev.RiseAction -= RiseEvents;
            Close();
        }

        public void MClose() { _ev.RiseAction -= RiseEvents; Close(); }

        /// <summary>
        /// The clicked Grid's Tag chooses the action: 1 closes (and unsubscribes), 2 toggles
        /// maximized, 3 toggles minimized. Non-Grid senders give tag 0 and nothing happens. Tag
        /// conversion errors are swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;
                if (sender is Grid)
                    tag = Convert.ToInt32(((Grid)sender).Tag);

                switch (tag)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// A left double-click toggles maximized and normal. Every left press also starts DragMove,
        /// so the title area both drags and resizes.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // double klick region
                if (e.ClickCount == 2)
                {
                    if (WindowState == WindowState.Normal)
                    {
                        WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        WindowState = WindowState.Normal;
                    }
                }
            }

            // drag move region
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Toggled by Check_MouseDown and pushed to the visible rows by SetDetChecked.
        /// </summary>
        bool isAllChecked = false;

        /// <summary>
        /// True only when menv exists and its BtEstList has an entry for uid.
        /// </summary>
        private bool CheckUsersEnvelope(int uid)
        {
            if (menv != null)
            {
                var qw = menv.BtEstList.FirstOrDefault(i => i.user_id == uid);
                if (qw != null)
                {
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the employee dropdown. Three fixed entries come first with tags -3, -2 and 0,
        /// then users (all users, or only those on the envelope). Clearing empties the selection,
        /// so index 0 is selected: "Shop Profit" (tag -3) is the default target unless the user
        /// changes it.
        /// </summary>
        private void SetUserList(bool all = false)
        {
            UserList.Items.Clear();

            var label3 = new Label() { Tag = -3, Content = "Shop Profit", Foreground = "#FFF".ToBrushColor() };
            UserList.Items.Add(label3);

            var label2 = new Label() { Tag = -2, Content = "Shop Employee", Foreground = "#FFF".ToBrushColor() };
            UserList.Items.Add(label2);

            var label = new Label() { Tag = 0, Content = "No employee", Foreground = "#FFF".ToBrushColor() };
            UserList.Items.Add(label);

            foreach (var val in DefaultData.Instance.GetUsers(false))
            {
                if (all || CheckUsersEnvelope(val.user_id))
                {
                    // Disabled users are listed in grey but stay selectable.
                    var label1 = new Label() { Tag = val.user_id, Content = val.name, Foreground = val.disabled ? "#FF7A7A7A".ToBrush() : "#FFF".ToBrush() };
                    UserList.Items.Add(label1);
                }
            }
            if (UserList.SelectedItem == null && UserList.Items.Count > 0) UserList.SelectedIndex = 0;

            // "Show all" also opens the dropdown; UpdateLayout lets the new items render before it
            // opens.
            if (all)
            {
                UserList.UpdateLayout();
                UserList.IsDropDownOpen = true;
            }

            UserList.Focus();
        }

        /// <summary>
        /// Appends rows without clearing DetRows, so each call adds more rows. Null details, and
        /// details with line_ref 0 or no labor_type, get no row, but env still comes from the first
        /// list entry.
        /// </summary>
        public void SetDetails(bool set = false)
        {
            if (det_list.Count > 0)
            {
                env = det_list[0].envelope_id;
            }
            foreach (var det in det_list)
            {
                if (det != null)
                {
                    if (det.line_ref != 0 && !string.IsNullOrEmpty(det.labor_type))
                    {
                        var row = new AssignLaborItem(det);
                        if (set)
                        {
                            row.setCheck(true);
                        }
                        DetRows.Children.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Each item's Tag holds the LaborTypes object; GetLabor and SetCurLabor read its code.
        /// When ch_lab matches a code, that item is selected, which raises Labors_SelectionChanged.
        /// </summary>
        public void SetLabors(string ch_lab = "")
        {
            Labors.Items.Clear();
            foreach (var val in DefaultData.Instance.LaborTypes)
            {
                var label = new Label() { HorizontalAlignment = HorizontalAlignment.Center, Foreground = "#FFF".ToBrushColor(), Tag = val, Content = val.description };
                Labors.Items.Add(label);
                if (!string.IsNullOrEmpty(ch_lab) && ch_lab == val.code)
                    Labors.SelectedItem = label;
            }
        }

        /// <summary>
        /// One LaborCombo per extra labor code; their labors are added to the match set in
        /// SetMarkDetails.
        /// </summary>
        public void SetAddLabors(List<string> labs)
        {
            foreach (String lb in labs)
            {
                var ss = new LaborCombo(lb);
                LabList.Children.Add(ss);
            }
        }

        /// <summary>
        /// Selects the Labors item whose code equals lab; if several match, the last one wins.
        /// </summary>
        private void SetCurLabor(string lab)
        {
            foreach (object it in Labors.Items)
            {
                if (it is Label)
                {
                    var lb = (Label)it;
                    if (lb.Tag != null && lb.Tag is LaborTypes && ((LaborTypes)lb.Tag).code == lab)
                        Labors.SelectedItem = it;
                }
            }
        }

        /// <summary>
        /// Any SetLaborsCombo event raised through the manager re-marks the rows, so changes in the
        /// extra LaborCombo rows are reflected here.
        /// </summary>
        private void RiseEvents(object sender, Events ev, object data)
        {
            if (ev == Events.SetLaborsCombo)
            {
                SetMarkDetails();
            }
        }

        /// <summary>
        /// Builds the set of active labor codes (main combo plus non-empty extra combos) and shows
        /// only the matching rows. For example, with main LAB and an extra LAR, LAB and LAR rows
        /// are shown and checked, while a LAM row is hidden and unchecked, so it is neither saved
        /// nor totaled.
        /// </summary>
        private void SetMarkDetails()
        {
            List<string> labors = new List<string>();
            var gl = GetLabor();
            if (!string.IsNullOrEmpty(gl))
                labors.Add(gl);
            foreach (object el in LabList.Children)
            {
                if (el is LaborCombo && !string.IsNullOrEmpty(((LaborCombo)el).GetLabor()))
                    labors.Add(((LaborCombo)el).GetLabor());
            }
            foreach (object t in DetRows.Children)
            {
                if (t is AssignLaborItem)
                {
                    var assi = (AssignLaborItem)t;
                    if (labors.Contains(assi.det.labor_type))
                    {
                        // Rows flagged non_assgn_exc are shown but keep their current check state.
                        if (!assi.non_assgn_exc)
                            assi.setCheck(true);
                        assi.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Hidden rows are cleared through the field rather than setCheck.
                        assi.isChecked = false;
                        assi.Visibility = Visibility.Collapsed;
                    }
                }
            }
            SetTotal();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (DialogResult != null)
            {
                DialogResult = false;
            }

            if (_ev != null)
                _ev.RiseAction -= RiseEvents;

            Close();
        }

        /// <summary>
        /// Save flow: resolve the target user, clear do_not_assign if requested, then save the
        /// checked rows (with the hours check and half split) or, when no row is checked, the whole
        /// selected labor type. Afterwards it refreshes payroll and totals.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            user_id = UserList.SelectedItem.GetIntTag();
            CstmDialogResult = true;
            List<DetailItem> checked_det = GetChecked();
            string lab = GetLabor();
            int uid = 0;
            // Target user: the dropdown in from-line mode, otherwise person, otherwise 0.
            if (isFromLine)
                uid = user_id;
            else
                if (person != null)
                uid = person.user_id;

            // clear the do-not-assign mark of the detail
            if (do_not_erase)
            {
                // Removed from both the in-memory data and through DataReader so the two stay in
                // step.
                DefaultData.Instance.DeleteDetParam(env, db_ref, "do_not_assign");
                DataReader.DeleteDetParam(env, db_ref, "do_not_assign");
            }
            if (checked_det.Count > 0)
            {
                // check assigned total hours
                if (WFSettings.Instance.CheckAssignedHours)
                {
                    double v = 0;
                    // Example: checked rows with 3.5 and 6.5 hours give 10. A user already at 195
                    // gives assigned 205 and v 195. A missing or unparsable max_hours gives 0,
                    // which becomes 200. Since 205 > 200, the prompt appears.
                    double assigned = Convert.ToDouble(checked_det.Select(i => i.mod_db_hours).Sum());
                    if (DefaultData.Instance.AssignedHours.ContainsKey(uid))
                    {
                        assigned += DefaultData.Instance.AssignedHours[uid];
                        v = DefaultData.Instance.AssignedHours[uid]; // set small number for message box if this users already has some amount of hours
                    }
                    string paramve;
                    DefaultData.Instance.GetUserParam(uid, "max_hours", out paramve);
                    // A failed parse leaves limit at 0, which the next line treats as "no
                    // setting".
                    Double.TryParse(paramve, out double limit);
                    limit = limit > 0 ? limit : 200;
                    if (assigned > limit)
                    {
                        var employe_name = DefaultData.Instance.GetNameOfUser(uid);
                        var mb = WMessageBox.Show(employe_name + " already has " + v.ToString("F2") + " hours assigned to (will be " + assigned.ToString("F2") + " hours). Are you sure you still want to assign " + employe_name + "?", true, true, false);
                        if (mb == Data.DialogResult.Cancel)
                        {
                            // Cancelling closes the window without saving anything.
                            Close(); return;
                        }
                    }
                }

                // The Force checkbox is passed through; an indeterminate (null) state counts as
                // false.
                DataReader.SaveLabors(env, uid, checked_det, Force.IsChecked == null ? false : (bool)Force.IsChecked);

                // half
                if (HalfCheck.IsChecked == true)
                {
                    int hlf_user = UserListHalf.SelectedItem.GetIntTag();
                    // Only "No employee" (tag 0) skips the split; the Shop Profit and Shop
                    // Employee entries (negative tags) still receive it.
                    if (hlf_user != 0)
                    {
                        foreach (DetailItem det in checked_det)
                        {
                            decimal rem = det.mod_db_hours / 2;
                            DefaultData.Instance.SetDetParam(det.envelope_id, det.db_reference,
                                "assign_leftovers", hlf_user + ":" + rem);

                            DataReader.SetDetParam(det.envelope_id, det.db_reference,
                                "assign_leftovers", hlf_user + ":" + rem);

                            // for visual effect
                            DefaultData.Instance.SetDetParam(det.envelope_id, det.db_reference,
                                "custom_hours", rem.ToString("F2"));

                            DataReader.SetDetParam(det.envelope_id, det.db_reference,
                                "custom_hours", rem.ToString("F2"));
                        }
                    }
                }
            }
            else
                if (!string.IsNullOrEmpty(lab))
            {
                // With no rows checked, the selected labor type is sent as a whole for this
                // envelope and user.
                DataReader.SendSaveLabor(env, uid, lab, Force.IsChecked == null ? false : (bool)Force.IsChecked);
            }

            // These refreshes run whichever save path was taken, even when nothing was saved.
            DataReader.UpdateUserPayrollList(env);
            WFEventManager.Event(this, Events.SetCaseBTTotals, null);
            WFEventManager.Event(this, Events.SetAssignetLaborHours, null);

            if (_mark)
                WFEventManager.Event(this, Events.MarkAllDrop, CaseDetailWindow.lowerLine);

            Close();
        }

        /// <summary>
        /// Returns the selected LaborTypes code, or an empty string when nothing valid is selected.
        /// </summary>
        private string GetLabor()
        {
            string lab = "";
            if (Labors.SelectedItem is Label)
            {
                var it = (Label)Labors.SelectedItem;
                if (it.Tag != null && it.Tag is LaborTypes)
                {
                    return ((LaborTypes)it.Tag).code;
                }
            }
            return lab;
        }

        /// <summary>
        /// Checked rows in DetRows order; rows hidden by SetMarkDetails are already unchecked.
        /// </summary>
        private List<DetailItem> GetChecked()
        {
            List<DetailItem> dets = new List<DetailItem>();
            foreach (object ch in DetRows.Children)
            {
                if (ch is AssignLaborItem)
                {
                    if (((AssignLaborItem)ch).isChecked)
                    {
                        dets.Add(((AssignLaborItem)ch).det);
                    }
                }
            }
            return dets;
        }

        /// <summary>
        /// The displayed total sums GetExcAmntHours, while the hours-limit check in Save sums
        /// mod_db_hours.
        /// </summary>
        private void SetTotal()
        {
            decimal total = 0M;
            foreach (var it in GetChecked())
            {
                total += it.GetExcAmntHours();
            }
            Total.Text = total.ToString("F2");
        }

        private void EnaleMitchell_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void EnaleMitchell_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AddLaborRow();
        }

        /// <summary>
        /// A blank LaborCombo adds nothing to the match set until a labor is chosen in it.
        /// </summary>
        private void AddLaborRow()
        {
            var sss = new LaborCombo("");
            LabList.Children.Add(sss);
        }

        private void Labors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetMarkDetails();
        }

        /// <summary>
        /// Keeps user_id in sync with the dropdown once loading has finished.
        /// </summary>
        private void UserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // skip the first load
            if (!isLoaded)
                return;
            if (UserList.SelectedItem is Label)
                if (Int32.TryParse(((Label)UserList.SelectedItem).Tag.ToString(), out int r))
                    user_id = r;
        }

        /// <summary>
        /// Maps a person role to a labor code. LaborPDR, LaborWoodTech and any other role return an
        /// empty string, which selects nothing in SetLabors and is skipped by GetAddRoles.
        /// </summary>
        public string GetLabRole(int role)
        {
            string r = "";
            switch (role)
            {
                case (int)PersonRole.LaborBrSpr:
                    r = "LAB";
                    break;
                case (int)PersonRole.LaborRepair:
                    r = "LAR";
                    break;
                case (int)PersonRole.LaborMeh:
                    r = "LAM";
                    break;
                case (int)PersonRole.LaborFrame:
                    r = "LAF";
                    break;
                case (int)PersonRole.LaborGlass:
                    r = "LAG";
                    break;
                case (int)PersonRole.LaborPDR:
                    break;
                case (int)PersonRole.LaborWoodTech:
                    break;
            }
            return r;
        }

        /// <summary>
        /// Rebuilds the dropdown with every user, not just those on the envelope, and opens it.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            SetUserList(true);
        }

        /// <summary>
        /// Recomputes the total on mouse-up in the rows area, so toggling a row by clicking updates
        /// the total.
        /// </summary>
        private void ScrollViewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SetTotal();
        }

        /// <summary>
        /// Enter runs the full save with null arguments; Escape mirrors Cancel, including
        /// unsubscribing.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                Save_Click(null, null);
            }

            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (DialogResult != null)
                {
                    DialogResult = false;
                }

                if (_ev != null)
                    _ev.RiseAction -= RiseEvents;

                Close();
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Toggles the check-all state and its visual mark, then applies it to the rows.
        /// </summary>
        private void Check_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isAllChecked)
                isAllChecked = false;
            else
                isAllChecked = true;

            CheckLines.Visibility = isAllChecked ? Visibility.Visible : Visibility.Collapsed;

            SetDetChecked();
        }

        /// <summary>
        /// Only visible rows change, so rows hidden for other labor types stay unchecked and out of
        /// the total.
        /// </summary>
        private void SetDetChecked()
        {
            foreach (object ch in DetRows.Children)
            {
                if (ch is AssignLaborItem)
                {
                    var chk = (AssignLaborItem)ch;
                    if (chk.Visibility == Visibility.Visible)
                    {
                        chk.setCheck(isAllChecked);
                    }
                }
            }

            SetTotal();
        }

        private void HalfCheck_Checked(object sender, RoutedEventArgs e)
        {
            SetHUList();
        }

        /// <summary>
        /// Shows and refills the second-user list only while HalfCheck is checked; unchecking just
        /// hides it.
        /// </summary>
        private void SetHUList()
        {
            if (HalfCheck.IsChecked == true)
            {
                SetHalfUserList();
                UserStackHalf.Visibility = Visibility.Visible;
            }
            else
            {
                UserStackHalf.Visibility = Visibility.Collapsed;
            }
        }

        private void HalfCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            SetHUList();
        }

        /// <summary>
        /// Same fixed entries and filtering as SetUserList, without opening the dropdown or taking
        /// focus; index 0 ("Shop Profit") is selected after the rebuild.
        /// </summary>
        private void SetHalfUserList(bool all = false)
        {
            UserListHalf.Items.Clear();

            var label3 = new Label() { Tag = -3, Content = "Shop Profit", Foreground = "#FFF".ToBrushColor() };
            UserListHalf.Items.Add(label3);

            var label2 = new Label() { Tag = -2, Content = "Shop Employee", Foreground = "#FFF".ToBrushColor() };
            UserListHalf.Items.Add(label2);

            var label = new Label() { Tag = 0, Content = "No employee", Foreground = "#FFF".ToBrushColor() };
            UserListHalf.Items.Add(label);

            foreach (var val in DefaultData.Instance.GetUsers(false))
            {
                if (all || CheckUsersEnvelope(val.user_id))
                {
                    var label1 = new Label() { Tag = val.user_id, Content = val.name, Foreground = val.disabled ? "#FF7A7A7A".ToBrush() : "#FFF".ToBrush() };
                    UserListHalf.Items.Add(label1);
                }
            }
            if (UserListHalf.SelectedItem == null && UserListHalf.Items.Count > 0) UserListHalf.SelectedIndex = 0;
        }

        /// <summary>
        /// Refills the half-split list with every user.
        /// </summary>
        private void HShowAllBtn_Click(object sender, RoutedEventArgs e)
        {
            SetHalfUserList(true);
        }
    }
}
