/*
 * Shows a parts invoice as a card with its number, repair order, case status, age in days, and one
 * bold text box per line item description. Double-clicking the card opens the invoice in
 * AddPartInvoice by its id.
 */
#define TRACE
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;


namespace IxroVio.Forms.Controls.mForms.PartsInvFlow
{
    /// <summary>
    /// Логика взаимодействия для WFRInvoiceCard.xaml
    /// </summary>
    public partial class WFRInvoiceCard : UserControl
    {
        public Data.WHInvoice inv;

        /// <summary>
        /// Age of the invoice in fractional days, set by SetDays.
        /// </summary>
        public double Days { get; set; }
        public WFRInvoiceCard()
        {
            InitializeComponent();
        }

        public WFRInvoiceCard(Data.WHInvoice _inv)
        {
            InitializeComponent();
            inv = _inv;

            

            InvNo.Text = inv.inv_no;
            InvCaseRo.Text = _inv.ro_num;
            InvCaseStat.Text = inv.case_status;
            SetDays();

            // Each item gets one text box with a thin bottom border that acts as a separator.
            // Items are added only here, so the list does not follow later changes to inv.Items.
            foreach (var item in inv.Items)
            {
                TextBox tb = new TextBox { TextWrapping = TextWrapping.WrapWithOverflow,
                MaxWidth = 230, FontSize=14, 
                FontWeight = FontWeights.Bold,
                Text = item.description,
                Background = null,
                BorderThickness = new Thickness(0,0,0,0.5)
                };
                InvItems.Children.Add(tb);
            }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (inv != null)
            {
                Forms.WHouse.Items.AddPartInvoice ap = new WHouse.Items.AddPartInvoice(inv.id, false, false);
                ap.Show();
            }
        }

        /// <summary>
        /// Public so the age can be refreshed later. Days keeps the fraction while the label rounds
        /// it; for example, 2.6 days shows as "3".
        /// </summary>
        public void SetDays()
        {
            var days = (DateTime.Now - inv.date_invoice).TotalDays;

            Days = days;
            InvDays.Text = days.ToString("F0");
        }
    }
}
