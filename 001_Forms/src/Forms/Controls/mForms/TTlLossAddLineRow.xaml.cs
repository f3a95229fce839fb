/*
 * A row control that shows one custom detail line for editing and lets the user pick who it is
 * assigned to. The constructor fills the text boxes from the detail and then builds the assignee
 * list. Once isLoaded is set, each TextChanged handler writes its parsed value back into that same
 * detail, and ParseDetailRow re-reads every box before the owner saves. Labor amount is only ever
 * written as rate times hours. The rate shown is per hour, derived from labor amount and hours,
 * and SetRate can replace it.
 */
using IxroVio.Data;
using IxroVio.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Interaction logic for TTlLossAddLineRow.xaml
    /// </summary>
    public partial class TTlLossAddLineRow : UserControl
    {
        /// <summary>
        /// Stays false while the constructor fills the boxes, so the TextChanged handlers ignore
        /// the values SetDetail writes.
        /// </summary>
        private bool isLoaded = false;
        public CustomDetail detail;
        private long env_id;
        public TTlLossAddLineRow(CustomDetail _detail, long _env_id)
        {
            InitializeComponent();
            env_id = _env_id;
            // The row edits this new CustomDetail built from the passed one, and the owner reads
            // it back through this public field.
            detail = new CustomDetail(_detail);
            SetDetail();
            isLoaded = true;
            // Runs after isLoaded is set; it only touches the assignee list, not the detail.
            SetUserList();
        }

        private WFItem menv;
        public bool IsRowChecked
        {
            get
            {
                if (Chk.IsChecked.HasValue)
                {
                    return Chk.IsChecked.Value;
                }
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the assignee list: three fixed entries tagged -3, -2 and 0, then users. With
        /// all false, only users who appear in the envelope's BtEstList are listed; with all true,
        /// every user is listed and the drop-down is opened.
        /// </summary>
        private void SetUserList(bool all = false)
        {
            // If the lookup fails, the previous menv (or null) is kept, and with null no user
            // passes CheckUsersEnvelope.
            if (DefaultData.Instance.GetItem(env_id, out WFItem env, false, false))
            {
                menv = env;
            }

            UserList.Items.Clear();
            Label i1 = new Label() { Tag = -3, Content = "Shop Profit", Foreground = IxroVio.Data.Extensions.ToBrushColor("#FFF") };
            _ = UserList.Items.Add(i1);
            Label i2 = new Label() { Tag = -2, Content = "Shop Employee", Foreground = IxroVio.Data.Extensions.ToBrushColor("#FFF") };
            _ = UserList.Items.Add(i2);
            Label i3 = new Label() { Tag = 0, Content = "No employee", Foreground = IxroVio.Data.Extensions.ToBrushColor("#FFF") };
            _ = UserList.Items.Add(i3);
            foreach (Persons i in DefaultData.Instance.GetUsers(false))
            {
                if (all || CheckUsersEnvelope(i.user_id))
                {
                    // Disabled users stay selectable but are drawn in grey.
                    Label l = new Label() { Tag = i.user_id, Content = i.name, Foreground = (i.disabled) ? Extensions.ToBrush("#FF7A7A7A") : Extensions.ToBrush("#FFF") };
                    _ = UserList.Items.Add(l);
                }
            }

            // After Clear nothing is selected, so the first fixed entry, tagged -3, becomes the
            // default; the count is never zero here because three entries are always added.
            if (UserList.SelectedItem == null && UserList.Items.Count > 0)
            {
                UserList.SelectedIndex = 0;
            }
            if (all)
            {
                UserList.UpdateLayout();
                UserList.IsDropDownOpen = true;
            }
            _ = UserList.Focus();

        }

        /// <summary>
        /// True only when menv is loaded and has an entry whose user_id matches uid.
        /// </summary>
        private bool CheckUsersEnvelope(int uid)
        {
            if (menv != null)
            {
                if (menv.BtEstList.FirstOrDefault(i => i.user_id == uid) != null)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        private void SetDetail()
        {
            try
            {
                Desc.Text = detail.line_description;

                Price.Text = detail.act_price.ToString("F2");

                // Quantity always starts at 1, whatever the stored detail holds.
                Qty.Text = "1";
                Hours.Text = detail.mod_lb_hours.ToString("F2");
                // The hourly rate is labor amount over hours; for example, 150 over 2.00 hours
                // shows 75.00. With zero hours it falls back to 1.
                double h1 = detail.mod_lb_hours != 0 ? detail.labor_amount / detail.mod_lb_hours : 1;
                Rate.Text = h1.ToString("F2");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies every box into the detail in one pass, before the owner saves. Price, quantity or
        /// hours that do not parse keep their old value, but a rate that does not parse becomes 0.
        /// Labor amount is then rate times the current hours; for example, 75 and 2 give 150.
        /// </summary>
        public void ParseDetailRow()
        {
            if(double.TryParse(Price.Text, out double p))
            {
                detail.act_price = p;
            }
            if(int.TryParse(Qty.Text, out int qt))
            {
                detail.part_quantity = qt;
            }
            if(double.TryParse(Hours.Text, out double hr))
            {
                detail.mod_lb_hours = hr;
            }
            double.TryParse(Rate.Text, out double rt);
            detail.labor_amount = rt * detail.mod_lb_hours;
            detail.line_description = Desc.Text.Trim();

        }

        private void Price_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(!isLoaded)
            {
                return;
            }
            if (double.TryParse(Price.Text, out double p))
            {
                detail.act_price = p;
            }
        }

        private void Qty_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            if (int.TryParse(Qty.Text, out int qt))
            {
                detail.part_quantity = qt;
            }
        }

        private void Hours_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            if (double.TryParse(Hours.Text, out double hr))
            {
                detail.mod_lb_hours = hr;
            }
        }

        private void Rate_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            // When the text is not a number, rt is 0, so labor amount becomes 0. Editing hours
            // alone does not recompute labor amount; that happens on the next rate edit or in
            // ParseDetailRow.
            double.TryParse(Rate.Text, out double rt);
            detail.labor_amount = rt * detail.mod_lb_hours;
        }

        private void Desc_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }

            detail.line_description = Desc.Text.Trim();

        }
        /// <summary>
        /// Looks up the rate for this detail's labor type in the rates string; a result of 0 or
        /// less keeps the current rate text. Setting Rate.Text fires Rate_TextChanged, which
        /// updates labor amount because this is called after construction.
        /// </summary>
        public void SetRate(string rates)
        {
            double rate = 0;
            if (detail.mod_labor_ty.Length > 0 && !string.IsNullOrEmpty(rates))
            {
                rate = CaseHelper.ParseEMSRate(detail.mod_labor_ty, rates);
            }

            this.Rate.Text = (rate > 0) ? rate.ToString("F2") : Rate.Text;
        }

        /// <summary>
        /// Expands the list to every user, not only those on the envelope, and opens it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SetUserList(true);
        }
    }
}
