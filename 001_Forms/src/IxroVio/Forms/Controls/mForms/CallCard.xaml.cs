/*
 * A card showing one call (WFCalls), optionally linked to a case. With a case, it shows the case
 * number, year/make/model, owner and status name. The case block and detail menu are visible only
 * when the case id is positive, and the caller's name is shown only then. Menu items start a new
 * case from the call or open the linked case. Clicking the owner image raises an AsterStartCall
 * event with the phone number.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Schedule.miniforms;
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Логика взаимодействия для CallCard.xaml
    /// </summary>
    public partial class CallCard : ContentControl
    {
        private WFItem _env = null;
        public string phone;
        /// <summary>
        /// Non-null default so MenuItem_Click can read Name and CallId even on a card built with
        /// the parameterless constructor.
        /// </summary>
        WFCalls call = new WFCalls { Name = "", CallId = "" };
        public CallCard()
        {
            InitializeComponent();
        }
        public CallCard(WFCalls call)
        {
            InitializeComponent();
            MSG.Text = call.Name + Environment.NewLine + call.Phone;
            // Example: 5 March 2024 at 14:07 shows as "Mar  05, 2024 at 02:07 PM", with two spaces
            // after the month.
            tDate.Content = call.date.ToString("MMM  dd, yyyy") + " at " + call.date.ToString("hh:mm tt");
            DeailMenu.Visibility = Visibility.Collapsed;
            this.call = call;
            phone = call.Phone;
            PhoneToolTip.Content = phone;
        }
        public CallCard(WFCalls call, WFItem env)
        {
            InitializeComponent();
            _env = env;
            CarName.Text = env.env_no + " " + env.GetYMM();
            CarOwner.Content = env.OwnerName;
            CarInfo.Visibility = env.Envelope_id > 0 ? Visibility.Visible : Visibility.Collapsed;
            DeailMenu.Visibility = env.Envelope_id > 0 ? Visibility.Visible: Visibility.Collapsed;
            StatusConfig.Instance.GetNameStatus(env.Status, out string status);
            CarStatus.Content = status;
            MSG.Text =( env.Envelope_id > 0 ? call.Name : "" )+ Environment.NewLine + call.Phone;
            // Given the DateTime itself, so it shows in WPF's default format rather than the
            // format used by the call-only constructor.
            tDate.Content = call.date;
            this.call = call;
            phone = call.Phone;
            PhoneToolTip.Content = phone;
        }

        /// <summary>
        /// Prefills the new-case form: the phone box gets CallId, not Phone, and year and make get
        /// fixed values.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var wind = new NewCaseCreateWindow();
            wind.addPhone.Text = call.CallId;
            wind.addName.Text = call.Name;
            wind.addYear.Text =  "2020";
            wind.addMake.Text = "NO Make";
            wind.Show();
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            if (_env is not null && _env.Envelope_id > 0)
            {
                var det = new CaseDetailWindow(_env.Envelope_id, false);
                det.Show();
            }
        }

        private void OwnImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // phone stays null on a card built with the parameterless constructor, so no event is
            // raised there.
            if (phone != null)
            {
                WFEventManager.Event(this, Events.AsterStartCall, phone);
            }
        }
    }
}
