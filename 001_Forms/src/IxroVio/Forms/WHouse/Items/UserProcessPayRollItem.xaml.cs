/*
 * Summarizes one user's payroll items: one row per item, a money total and an hours total. Type 0
 * items add amount and hours, while types 1 and -1 subtract only when their amount is positive.
 * When the company setting allows it, an insurance row computed from the running total is inserted
 * at the top, and the totals are then recomputed from the rows so that row counts. Rows call
 * SetInsTotal back whenever their amount or check state changes.
 */
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for UserProcessPayRollItem.xaml
    /// </summary>
    public partial class UserProcessPayRollItem : UserControl
    {
        /// <summary>
        /// Same list instance the caller passed in; the rows hold its items, so edits in a row
        /// change these objects.
        /// </summary>
        public List<PayRollItem> payrolls = new List<PayRollItem>();
        /// <summary>
        /// Insurance amount the user already has, compared against the company limit.
        /// </summary>
        public double insAmnt;
        public int user;
        double total = 0;
        double htotal = 0;
        double ins_ttl = 0;
        double hins_ttl = 0;
        public UserProcessPayRollItem(int u, List<PayRollItem> prls, double ins)
        {
            InitializeComponent();
            user = u;
            this.payrolls = prls;
            this.insAmnt = ins;
            InsAmnt.Content = StringVars.USER_INS_AMNT + " " +ins.ToString("F2");
            this.UserName.Content = DefaultData.Instance.GetNameOfUser(u);
            PayrollsList.Children.Clear();
            foreach(PayRollItem item in prls)
            {
                UserProcessPayRollRow row = new UserProcessPayRollRow(item);
                PayrollsList.Children.Add(row);
                if (item.type == 0)
                {
                    // Example: a type 0 item of 100 over 5 hours and a type 1 item of 20 over 1
                    // hour give total 80 and hours 4.
                    total += item.amnt;
                    htotal += item.hours;
                }
                if (item.type == 1 && item.amnt > 0)
                {
                    total -= item.amnt;
                    htotal -= item.hours;
                }
                if (item.type == (-1) && item.amnt > 0)
                {
                    total -= item.amnt;
                }
            }
            // Needs the total from the loop above as its base, so it must run after the loop and
            // before SetInsTotal.
            SetInsPayRoll();
            SetInsTotal();
            Total.Content = total.ToString("F2");
        }

        /// <summary>
        /// Recomputes both totals from the rows currently displayed, not from the payrolls list, so
        /// it includes an inserted insurance row. A new insurance row is skipped while it is
        /// unchecked. In this pass, type -1 items also subtract their hours.
        /// </summary>
        public void SetInsTotal()
        {
            total = 0;
            htotal = 0;
            foreach(Object ch in PayrollsList.Children)
            {
                if(ch is UserProcessPayRollRow)
                {
                    UserProcessPayRollRow row = (UserProcessPayRollRow)ch;
                    PayRollItem item = row.payroll;
                    if (row.NewInsPayRoll && !row.isChecked) { }
                    else
                    {
                        if (item.type == 0)
                        {
                            total += item.amnt;
                            htotal += item.hours;
                        }
                        if (item.type == 1 && item.amnt > 0)
                        {
                            total -= item.amnt;
                            htotal -= item.hours;
                        }
                        if (item.type == (-1) && item.amnt > 0)
                        {
                            total -= item.amnt;
                            htotal -= item.hours;
                        }
                    }
                    
                }
            }
            Total.Content = total.ToString("F2");
            TotalHrs.Content = htotal.ToString("F2");
        }

        /// <summary>
        /// Does nothing unless set_insurance_payrolls is on or the user's insurance already meets
        /// the limit. The new amount is total times the percent, capped so that insAmnt plus the
        /// addition does not exceed the limit. Example: limit 1000, insAmnt 950, total 2000 and 5
        /// percent give 100, capped to 50; at rate 25 that is 2 hours and an amount of 50. A rate
        /// of 0 gives 0 hours and 0 amount.
        /// </summary>
        private void SetInsPayRoll()
        {
            if (!SessionInfo.Instance.GetBoolCompanyParams("set_insurance_payrolls")) return;
            double ins_limit, add_percent;
            SessionInfo.Instance.GetDoubleCompanyParams("insurance_payrolls_limit", out ins_limit);
            SessionInfo.Instance.GetDoubleCompanyParams("insurance_payrolls_percent", out add_percent);
            double rate = DefaultData.Instance.GetRateUser(user);
            if (this.insAmnt < ins_limit)
            {
                ins_ttl = total * add_percent / 100;
                if (this.insAmnt + ins_ttl > ins_limit)
                {
                    ins_ttl = ins_limit - this.insAmnt;
                }
                hins_ttl = (rate > 0) ? ins_ttl / rate : 0;
                // No id is assigned here, and the row treats id 0 as a new, editable insurance
                // entry.
                UserProcessPayRollRow row = new UserProcessPayRollRow(new PayRollItem()
                {
                    amnt = rate * hins_ttl,
                    hours = hins_ttl,
                    type = 1,
                    rate = rate,
                    db_reference = 0,
                    date = DateTime.Now,
                    user_id = user,
                    status=2,
                    employee = UserName.Content.ToString()
                });
                // Index 0 shows the insurance row first; as type 1 it is subtracted when the
                // totals are recomputed.
                PayrollsList.Children.Insert(0, row);
            }
        }
}
}
