using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Adds a payroll line (or edits the one given): employee, labor type, date, hours at the employee's rate, comment
    /// </summary>
    public partial class AddPayRollItemWindow : Window
    {
        public PayRollItem item = new PayRollItem();
        private bool loaded = false;

        public AddPayRollItemWindow()
        {
            InitializeComponent();
            SetData();
        }

        public AddPayRollItemWindow(PayRollItem _item)
        {
            InitializeComponent();
            item = _item;
            SetData();
        }

        /// <summary>
        /// A line of the given type for the user
        /// </summary>
        public AddPayRollItemWindow(int user_id, int type)
        {
            InitializeComponent();
            item.user_id = user_id;
            item.type = type;
            item.rate = DefaultData.Instance.GetRateUser(user_id);
            SetData();
        }

        public AddPayRollItemWindow(WFItem env)
        {
            InitializeComponent();
            SetCase(env);
            SetData();
        }

        public AddPayRollItemWindow(WFItem env, string labor_type)
        {
            InitializeComponent();
            SetCase(env);
            item.labor_type = labor_type;
            SetData();
        }

        private void SetCase(WFItem env)
        {
            item.envelope_id = env.Envelope_id;
            item.env_no = env.env_no;
            item.vehicle = env.GetYMMShort();
        }

        private void SetData()
        {
            UserList.Items.Clear();
            foreach (Persons u in DefaultData.Instance.GetUsers(false))
            {
                Label l = new Label { Tag = u.user_id, Content = u.name };
                UserList.Items.Add(l);
                if (u.user_id == item.user_id)
                    UserList.SelectedItem = l;
            }
            LaborType.Items.Clear();
            foreach (LaborTypes lt in DefaultData.Instance.LaborTypes)
            {
                Label l = new Label { Tag = lt.code, Content = lt.description };
                LaborType.Items.Add(l);
                if ((lt.code ?? "").Trim().ToUpper() == (item.labor_type ?? "").Trim().ToUpper())
                    LaborType.SelectedItem = l;
            }
            PayDate.SelectedDate = item.date == DateTime.MinValue ? DateTime.Today : item.date;
            Hours.Text = item.hours.ToString("F2");
            Rate.Text = item.rate.ToString("F2");
            Comment.Text = item.comment;
            loaded = true;
            SetTotal();
        }

        private static double Num(string t)
        {
            double.TryParse((t ?? "").Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out double v);
            return v;
        }

        private void SetTotal()
        {
            Total.Content = (Num(Hours.Text) * Num(Rate.Text)).ToString("F2");
        }

        private void Amount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!loaded) return;
            SetTotal();
        }

        private void UserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!loaded) return;
            Rate.Text = DefaultData.Instance.GetRateUser(UserList.SelectedItem.GetIntTag()).ToString("F2");
        }

        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            if (UserList.SelectedItem == null)
            {
                WMessageBox.Show("Choose the employee", true, false, true);
                return;
            }
            SaveBtn.IsEnabled = false;
            item.user_id = UserList.SelectedItem.GetIntTag();
            item.employee = DefaultData.Instance.GetNameOfUser(item.user_id);
            item.labor_type = LaborType.SelectedItem == null ? item.labor_type : ControlHelper.GetStringTag(LaborType.SelectedItem).Trim().ToUpper();
            item.date = PayDate.SelectedDate ?? DateTime.Now;
            item.hours = Num(Hours.Text);
            item.rate = Num(Rate.Text);
            item.amnt = item.hours * item.rate;
            item.comment = Comment.Text.Trim();
            await DataReader.SavePayRollItem(item);
            WFEventManager.Event(this, Events.PayRollSaved, item);
            try
            {
                DialogResult = item.id > 0; // shown with ShowDialog: the caller learns whether it was saved
            }
            catch (InvalidOperationException)
            {
                Close(); // shown with Show
            }
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
    }
}
