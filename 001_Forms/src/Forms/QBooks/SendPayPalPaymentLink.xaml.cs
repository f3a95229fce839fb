/*
 * Builds and sends a payment link for the record identified by env_id. The window totals the
 * charge amounts whose checkboxes are ticked, plus an extra amount typed into AddAmnt. It can add
 * a fee grossed up from that total, and shows the amount in Amnt with a breakdown in Desc.
 * Checkbox and AddAmnt handlers call CheckUncheck, which runs CalcTotal and SetPayPalFee, writes
 * Amnt, then builds Desc through GetCheckDesc, which reads Amnt back. Send_Click packs env_id, the
 * Desc text, the amount and the checked type tags, gets a hash and short link from DataReader, and
 * sends the link with a breakdown as a dialog message before closing.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.QBooks
{
    public partial class SendPayPalPaymentLink : Window
    {
        /// <summary>
        /// Record id; it goes into the hashed payload and is passed to GetShortLink and
        /// SendDialogMsg.
        /// </summary>
        private long env_id;
        /// <summary>
        /// msg is the prefix of the message sent with the link, while desc is the prefix of the
        /// on-screen breakdown in Desc.
        /// </summary>
        private string msg;
        private string desc;
        /// <summary>
        /// Holds the result of the last SetPayPalFee call; GetCheckDesc reports this field as it
        /// stands, so it must be recomputed before a description is built.
        /// </summary>
        private double paypal_fee;
        public double prev_pay;

        /// <summary>
        /// Charge amounts are public so the caller can assign them after construction; cor,
        /// prev_pay and add_cost are still zero while the constructor runs, so the initial total
        /// covers only ded, bett and serv.
        /// </summary>
        public double cor;
        public double ded;
        public double bett;
        public double serv;
        public double add_cost;

        /// <summary>
        /// Stays false until Window_Loaded, so Checked, Unchecked and TextChanged events raised
        /// while the window is being built do not run CheckUncheck.
        /// </summary>
        private bool isLoaded = false;
        private double famnt = 0;
        private void CloseEvent()
        {
            this.Close();
        }

        public void MClose()
        {
            CloseEvent();
        }

        /// <summary>
        /// Tag 1 closes, 2 toggles maximized, 3 toggles minimized; any other or unparseable tag
        /// does nothing, and a null Tag throws into the empty catch.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int ell_type = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out int abc);
                    ell_type = abc;
                }

                switch (ell_type)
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
                    default:
                        break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// A left double-click toggles normal/maximized; every left press, including the
        /// double-click, also calls DragMove so the window can be dragged by this grid.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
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

            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        string prev_txt = "";
        public SendPayPalPaymentLink(long env_id,  double _ded, double _bett, double _serv, string desc = "", string msg = "")
        {
            InitializeComponent();
            this.env_id = env_id;
            this.msg = msg;
            this.desc = desc;

            this.ded = _ded;
            this.bett = _bett;
            this.serv = _serv;

            // Example: ded 100, bett 0, serv 0 gives famnt 100, a fee of about 4.12 and Amnt
            // "104.12"; the fee is always included here, whatever the PayPalFees box shows.
            famnt = ded + bett + serv + prev_pay;
            SetPayPalFee(famnt);
            Amnt.Text = (famnt + paypal_fee).ToString("F2");
            Desc.Text = (Amnt.Text + "$ for: " + desc + "\r\n Convenience fee: " + paypal_fee.ToString("F2"));
        }

        private void SetPayPalFee(double amnt)
        {
            // Reset first so a zero or negative amount leaves no fee from an earlier call.
            paypal_fee = 0;
            if (amnt > 0)
            {
                // Gross-up: amnt + fee = (amnt + 0.49) / 0.9651, so that total times 0.9651 minus
                // 0.49 gives back amnt; for 100 this is 100.49 / 0.9651 ≈ 104.124, a fee of about
                // 4.12.
                paypal_fee = (amnt + 0.49) / 0.9651 - amnt;
            }
        }

        public void CheckUncheck()
        {
            // The fee is recomputed on every call, even when PayPalFees is unchecked, so
            // paypal_fee always matches the current total.
            double total = CalcTotal();
            SetPayPalFee(total);
            // A null IsChecked counts as unchecked and shows the total without the fee.
            if (PayPalFees.IsChecked is bool isChecked)
            {
                if (isChecked)
                {
                    Amnt.Text = (total + paypal_fee).ToString("F2");
                }
                else
                {
                    Amnt.Text = (total).ToString("F2");
                }
            }
            else
            {
                Amnt.Text = (total).ToString("F2");
            }

            // Must come after the Amnt write, because GetCheckDesc parses Amnt.Text for its Total
            // line; with the fee checked, the header shows the total without the fee and the Total
            // line includes it.
            Desc.Text = ( "$" + total.ToString("F2") + " for: " + GetCheckDesc(desc));
        }

        private string GetCheckDesc(string _msg)
        {
            string check_msg = _msg;

            // Empty or non-numeric text parses as 0 instead of throwing.
            double.TryParse(Amnt.Text, out double tot_amnt);
            double.TryParse(AddAmnt.Text, out double add_amnt);

            check_msg += "\r\n Total: $" + tot_amnt.ToString("F2");

            // The extra amount is listed only when positive, matching CalcTotal, which adds
            // add_cost only when it is above zero.
            if (add_amnt > 0)
            {
                check_msg += "\r\n Payment: $" + add_amnt.ToString("F2");
            }

            if (EstCheck.IsChecked is bool e_checked)
            {
                if (e_checked)
                {
                    check_msg += "\r\n Cost of repair: $" + cor.ToString("F2");
                }
            }

            if (DedCheck.IsChecked is bool b_checked)
            {
                if (b_checked)
                {
                    check_msg += "\r\n Deductible: $" + ded.ToString("F2");
                }
            }

            if (BettCheck.IsChecked is bool checked_betterment)
            {
                if (checked_betterment)
                {
                    check_msg += "\r\n Betterment: $" + bett.ToString("F2");
                }
            }

            if (ServCheck.IsChecked is bool servchecked)
            {
                if (servchecked)
                {
                    check_msg += "\r\n Additional services requested: $" + serv.ToString("F2");
                }
            }

            if (PrevPayCheck.IsChecked is bool pv_checked)
            {
                if (pv_checked)
                {
                    check_msg += "\r\n Prev Payment: $" + prev_pay.ToString("F2");
                }
            }

            if (PayPalFees.IsChecked is bool ppcheked)
            {
                if (ppcheked)
                {
                    check_msg += "\r\n Convenience fee: $" + paypal_fee.ToString("F2");
                }
            }

            // A company-level text, when present, is appended last, after every amount line.
            SessionInfo.Instance.GetCompanyParams("paypal_add_text", out string txt);
            if(!string.IsNullOrEmpty(txt))
            {
                check_msg += "\r\n" + txt;
            }

            return check_msg;
        }

        private async void Send_Click(object sender, RoutedEventArgs e)
        {
            // The window stays hidden across the awaits; every path that does not close it makes
            // it visible again before showing a message.
            this.Visibility = Visibility.Hidden;
            try
            {
                // Built from msg rather than desc and computed before the amount check; it becomes
                // the text sent ahead of the link.
                var xmsg = GetCheckDesc(msg);
                // The desc entry carries the on-screen Desc text with its line breaks turned into
                // <br>.
                Dictionary<string, string> data = new Dictionary<string, string>()
                {
                    {"env_id", env_id.ToString()},  
                    {"desc", Desc.Text.Replace("\r\n", "<br>").ToString()},
                };
                // The amount is whatever Amnt displays, so it includes the fee when that box is
                // checked; empty or non-numeric text parses as 0 and is rejected below.
                double.TryParse(Amnt.Text, out double amnt);
                if(amnt<= 0)
                {
                    this.Visibility = Visibility.Visible;
                    WMessageBox.Show("Amount is " + amnt.ToString("F2"), false, false, false);
                    return;
                }
                data.Add("amnt", amnt.ToString());
                data.Add("pdata", GetCheckBoxes());


                // Both the hash and the short link must be non-empty; otherwise the window
                // reappears with "Link generation error".
                var hash = await DataReader.GetCryptoHash(data);
                var s_link = await DataReader.GetShortLink(env_id, 2, $"https://customer.payments.example/paypalpay/{hash}", "");
                if (!string.IsNullOrEmpty(hash) && !string.IsNullOrEmpty(s_link))
                {
                    string send_msg = "\r\n " + s_link;
                    if (!string.IsNullOrEmpty(xmsg))
                    {
                        send_msg = xmsg + "\r\n " + s_link;
                    }
                    // A false result is turned into an exception so it reaches the catch, shows
                    // "Link sending error" and leaves the window open.
                    if (!(await DataReader.SendDialogMsg(env_id, send_msg, false)).res)
                        throw new Exception("The link was not sent");
                    MClose();
                    return;
                }
                this.Visibility = Visibility.Visible;
                WMessageBox.Show("Link generation error", false, false, false);
            }
            catch(Exception)
            {
                this.Visibility = Visibility.Visible;
                WMessageBox.Show("Link sending error", false, false, false);
                return;
            }
        }

        /// <summary>
        /// Returns the tags of checked CheckBox children in their panel order, each followed by a
        /// semicolon: tags A and B give "A;B;", and none gives an empty string. Other child types
        /// and null states are skipped.
        /// </summary>
        private string GetCheckBoxes()
        {
            string res = "";
            foreach(var item in TypesCheckboxes.Children)
            {
                if(item is CheckBox)
                {
                    var chkbox = (CheckBox)item;
                    if (chkbox.IsChecked is bool is_checked)
                    {
                        if (is_checked)
                        {
                            res += ControlHelper.GetStringTag(chkbox) + ";";
                        }
                    }
                }
            }

            return res;
        }

        private void PayPalFees_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            CheckUncheck();
        }

        private void PayPalFees_Checked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            CheckUncheck();
        }

        /// <summary>
        /// Sums the ticked components plus a positive add_cost; the fee is never included here,
        /// because CheckUncheck adds it separately. Example: cor 500 and ded 100 ticked with
        /// add_cost 50 gives 650.
        /// </summary>
        private double CalcTotal()
        {
            double total_calc = 0;

            if (add_cost > 0)
            {
                total_calc += add_cost;
            }

            if (EstCheck.IsChecked is bool e_checked)
            {
                if (e_checked)
                {
                    total_calc += cor;
                }
            }
            if (DedCheck.IsChecked is bool b_checked)
            {
                if (b_checked)
                {
                    total_calc += ded;
                }
            }

            if (BettCheck.IsChecked is bool checked_betterment)
            {
                if (checked_betterment)
                {
                    total_calc += bett;
                }
            }

            if (ServCheck.IsChecked is bool servchecked)
            {
                if (servchecked)
                {
                    total_calc += serv;
                }
            }

            if (PrevPayCheck.IsChecked is bool pv_checked)
            {
                if (pv_checked)
                {
                    total_calc += prev_pay;
                }
            }


            return total_calc;
        }

        private void Amnt_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // From here on, the checkbox and AddAmnt handlers recalculate the amount and
            // breakdown.
            isLoaded = true;
        }

        private void PrevPayCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            CheckUncheck();
        }

        private void PrevPayCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            CheckUncheck();
        }

        private void Amnt_KeyUP(object sender, KeyEventArgs e)
        {
           
        }

        private void AddAmnt_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            // Non-numeric or empty text sets add_cost to 0, which drops the extra amount from the
            // total on the next calculation.
            double.TryParse(AddAmnt.Text, out double addamnt);
            this.add_cost = addamnt;
            CheckUncheck();
        }
    }
}
