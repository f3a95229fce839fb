/*
 * A row for one PayPal transaction. The row fills its text cells from a PayPalData record and from
 * the matching workflow item in DefaultData. The row keeps a checked flag for the host to read,
 * and a click opens a QuickBooks receive-payment window for the record.
 */
using IxroVio.Data;
using IxroVio.Forms.QBooks;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// Interaction logic for PayPalRow.xaml
    /// </summary>
    public partial class PayPalRow : UserControl
    {
        /// <summary>
        /// Selection flag read by the host. Clicks toggle it in CheckChange, and SetCheck sets it
        /// directly.
        /// </summary>
        public bool isChecketd = false;

        PayPalData _p;

        public PayPalRow(PayPalData p)
        {
            InitializeComponent();

            // Any exception while filling the cells is swallowed. The row is still built, and
            // cells after the failing step keep their XAML content.
            try
            {
                WFItem ds;
                // Looks up the workflow item by Env_id; its env_no fills the RO cell.
                DefaultData.Instance.GetItem(p.Env_id, out ds, false, false);
                _p = p;
                ORDER_ID.Text = p.Order_id.ToString();
                Date.Text = p.Date.ToString();
                ORDER_AMNT.Text = p.Order_amnt.ToString();
                NET_AMNT.Text = p.Net_amnt.ToString();
                CaseName.Text = DefaultData.Instance.GetCaseName(p.Env_id);
                // Shows only the third dot-separated part of the event type's text. For example,
                // "A.B.C" shows "C".
                EVENT_TYPE.Text = p.EventType.ToString().Split('.')[2];
                RO.Text = ds.env_no;
            }
            catch (Exception)
            { }
        }

        public void SetCheck(bool val)
        {
            if (val)
            {
                isChecketd = true;
            }
            else
            {
                isChecketd = false;
            }
        }

        private void CheckChange(object sender, MouseButtonEventArgs e)
        {
            if (isChecketd)
            {
                isChecketd = false;
            }
            else
            {
                isChecketd = true;
            }
        }

        private void SavePaymentToQB(object sender, MouseButtonEventArgs e)
        {
            // Opens a non-modal window for this row's record, so each click opens another window.
            QBReceivePaymentWindow Window = new QBReceivePaymentWindow(_p);
            Window.Show();
        }
    }
}
