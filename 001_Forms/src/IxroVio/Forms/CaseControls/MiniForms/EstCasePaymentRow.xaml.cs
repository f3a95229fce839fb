/*
 * Shows one case payment as a row with a checkbox and action buttons. The constructor parses the
 * payment, fills the labels and shows the Ded, Bett, Estim and QB buttons according to the
 * payment's boolean flags. The handlers then act on the same stored payment: deleting after
 * confirmation, opening the edit window, the QB receive-payment window or the case window.
 * RowChecked mirrors the checkbox so code holding the row can read whether it is selected.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Forms.QBooks;
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Логика взаимодействия для EstCasePaymentRow.xaml
    /// </summary>
    public partial class EstCasePaymentRow : UserControl
    {
        public bool IsSynced { get; set; }
        /// <summary>
        /// Set once in the constructor, then read by every handler below; OpenCase_Click is the
        /// only one that checks it for null.
        /// </summary>
        public EstCasePayment payment;
        /// <summary>
        /// Starts true and changes only in the checkbox handlers, so an untouched row reads as
        /// selected.
        /// </summary>
        public bool RowChecked = true;

        public EstCasePaymentRow(EstCasePayment cp)
        {
            InitializeComponent();
            payment = cp;
            // Called before any field or flag of the payment is read below.
            payment.ParseData();
            Date.Content = payment.date.ToString("M/d/yyyy");
            Name.Content = payment.name;
            Type.Content = payment.type;
            // "F2" always gives two decimals, e.g. 12.5 shows as 12.50, using the current
            // culture's separator.
            Amnt.Content = payment.amnt.ToString("F2");

            bool ded, bett, estimate;
            payment.GetBoolData("ded", out ded);
            payment.GetBoolData("bett", out bett);
            payment.GetBoolData("is_estimate", out estimate);

            Ded.Visibility = ded ? Visibility.Visible : Visibility.Collapsed;
            Bett.Visibility = bett ? Visibility.Visible : Visibility.Collapsed;
            Estim.Visibility = estimate ? Visibility.Visible : Visibility.Collapsed;

            bool not_qb;
            cp.GetBoolData("not_qb", out not_qb);
            // Only makes the QB button visible; when the flag is not set, the button keeps the
            // visibility given in XAML.
            if (not_qb)
            {
                QBSaveBtn.Visibility = Visibility.Visible;
            }

            // The edit button is shown only when the session's roles include 2 or 23; otherwise it
            // is collapsed.
            EditBtn.Visibility = SessionInfo.Instance.roles.Contains(2) || SessionInfo.Instance.roles.Contains(23) ? Visibility.Visible : Visibility.Collapsed;

        }

        private void DElImg_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Nothing happens unless the dialog returns OK; then the payment is saved with the
            // second argument true, and this row is removed from its parent panel.
            if (WMessageBox.Show(StringVars.SURE_DEL_PAYMENT, true, true, false) == DialogResult.OK)
            {
                DataReader.SavePaymentItem(this.payment,true);
                ControlHelper.RemoveFromParent(this);
            }

        }

        private void EditImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            AddCustomPayment acp = new AddCustomPayment(payment);
            acp.Show();
        }

        private void SavePaymentToQB(object sender, MouseButtonEventArgs e)
        {
            QBReceivePaymentWindow rrw = new QBReceivePaymentWindow(payment);
            rrw.Show();
        }

        private void ChkBox_Checked(object sender, RoutedEventArgs e)
        {
            // A null IsChecked, the indeterminate state, counts as false.
            RowChecked = ChkBox.IsChecked.HasValue ? ChkBox.IsChecked.Value : false;
        }

        private void ChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            RowChecked = ChkBox.IsChecked.HasValue ? ChkBox.IsChecked.Value : false;
        }

        private void OpenCase_Click(object sender, RoutedEventArgs e)
        {
            if (payment != null)
            {
                // The case window is opened for the payment's envelope_id, with false and -1
                // passed through unchanged.
                CaseDetailWindow cws = new CaseDetailWindow(payment.envelope_id, false, -1);
                cws.Show();
            }
        }
    }
}
