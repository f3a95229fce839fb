using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls.mForms.Notes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// The not-paid list (FilterList's "Not paid"): the cases of the chosen list (estimate not paid, deductible or
    /// betterment not paid, invoices not returned, cases of the same vehicle) as NotPaidCaseRow, with a search,
    /// sorting by the header labels and the Excel export (ToExcel). Its layout is built in code (InitializeComponent)
    /// </summary>
    public partial class NotPaidListWindow
    {
        #region Layout

        private bool _contentLoaded;
        internal Grid TopHeaderLine;
        internal Label wTitle;
        internal Grid MainGrid;
        internal Label hdLabel;
        internal TextBox srchText;
        internal Grid crst;
        internal ComboBox NPListType;
        internal StackPanel DTable;
        internal Grid Loader;

        #endregion Layout

        /// <summary>
        /// A list of the window: its name (shown in the choice and in the rows' type) and which cases it holds
        /// </summary>
        public class NotPaidList
        {
            public string name { get; set; }
            public NotPaidCaseRowType type;
            public Func<WFItem, bool> Has;
        }

        // the param that SnoozeCase sets: the case stays out of the lists until then
        public const string SnoozeParam = "np_snooze_date";

        private bool sortDesc;

        public NotPaidListWindow(bool topmost)
        {
            InitializeComponent();
            Name = "NotPaidWindow";
            Title = "Not paid";
            Width = 1200;
            Height = 700;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = topmost;
            hdLabel.Content = "Search";
            crst.Visibility = Visibility.Hidden;

            var heads = ((StackPanel)MainGrid.Children[1]).Children.OfType<Label>().ToList();
            string[] titles = { "RO", "Vehicle", "Estimator", "Insurance", "DED/BETT", "Date", "Left" };
            double[] widths = { 210, 300, 120, 120, 100, 80, 80 };
            for (int i = 0; i < heads.Count && i < titles.Length; i++)
            {
                heads[i].Content = titles[i];
                heads[i].Width = widths[i];
            }
            heads[3].Tag = "Ins";
            heads[4].Tag = "Ded";

            WFEventManager.Instance.RiseAction += EventsAction;
            Closed += (s, e) => WFEventManager.Instance.RiseAction -= EventsAction;
        }

        /// <summary>
        /// Fills the choice of lists; the first one is shown
        /// </summary>
        public void Load()
        {
            NPListType.Items.Clear();
            NPListType.Items.Add(new NotPaidList { name = StringVars.LIST_NOT_PAID_CASES, type = NotPaidCaseRowType.NOT_PAID, Has = EstimateNotPaid });
            NPListType.Items.Add(new NotPaidList { name = StringVars.LIST_NOT_PAID_DEDBETT_CASES, type = NotPaidCaseRowType.NOT_PAID, Has = env => new ColItemData(env).CheckPaidDedBett() });
            NPListType.Items.Add(new NotPaidList { name = StringVars.LIST_NOTRETINV_CASES, type = NotPaidCaseRowType.NOT_RETURNED_INV, Has = env => env.GetBoolParam("not_returned_inv", out bool ntm) && ntm });
            NPListType.Items.Add(new NotPaidList { name = StringVars.LIST_SAME_CASES, type = NotPaidCaseRowType.SAME_CASES, Has = SameCase });
            NPListType.SelectedIndex = 0;
        }

        // a case in a status where it is to be paid (status action 25, as the board's not-paid icon) whose estimate is not
        // marked paid (the case param estimate_paid that the case window sets)
        private static bool EstimateNotPaid(WFItem env)
        {
            return StatusConfig.Instance.CheckStatusAction(env.Status, 25) && !env.IsPaid();
        }

        // another case has the same VIN and the user did not allow it
        private static bool SameCase(WFItem env)
        {
            if (string.IsNullOrWhiteSpace(env.Vin) || (env.GetBoolParam("allow_same", out bool allowed) && allowed))
                return false;
            return DefaultData.Instance.items.Any(i => i.Envelope_id != env.Envelope_id && string.Equals(i.Vin?.Trim(), env.Vin.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private static bool Snoozed(WFItem env)
        {
            return env.GetDateTimeParam(SnoozeParam, out DateTime until) && until > DateTime.Now;
        }

        private async void Fill()
        {
            if (!(NPListType.SelectedItem is NotPaidList list))
                return;
            DTable.Children.Clear();
            Loader.Children.Clear();
            Loader.Children.Add(new Controls.Loader());
            var items = DefaultData.Instance.items.ToList();
            List<WFItem> cases = await Task.Run(() => items.Where(env => !Snoozed(env) && list.Has(env)).OrderByDescending(env => env.transmit_date).ToList());
            foreach (var env in cases)
            {
                var row = new NotPaidCaseRow(list.name, env, list.type);
                // the open-case button has no art: a blank placeholder
                if (row.EditBtn.Child is Image open)
                    open.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/no_image.png"));
                DTable.Children.Add(row);
            }
            Loader.Children.Clear();
            SrchText_TextChanged(srchText, null);
        }

        private void EventsAction(object sender, Events ev, object data)
        {
            if (ev == Events.AllowSameles)
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (NPListType.SelectedItem is NotPaidList list && list.type == NotPaidCaseRowType.SAME_CASES)
                        Fill();
                }));
        }

        private void NPListType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Fill();
        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            crst.Visibility = srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            foreach (var row in DTable.Children.OfType<NotPaidCaseRow>())
            {
                row.SetSearch(srchText.Text);
            }
            var list = NPListType.SelectedItem as NotPaidList;
            wTitle.Content = (list?.name ?? "") + " (" + DTable.Children.OfType<NotPaidCaseRow>().Count(r => r.Visibility == Visibility.Visible) + ")";
        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText.Text = "";
        }

        private void ToExcelClick(object sender, RoutedEventArgs e)
        {
            ToExcel();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        // the header buttons: the one with a flat line minimizes the window, the crossed ones close it
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Grid ?? (sender as FrameworkElement)?.Parent as Grid;
            if (button == null)
                return;
            e.Handled = true;
            if (button.Children.OfType<Line>().Any(l => l.Y1 == l.Y2))
                WindowState = WindowState.Minimized;
            else
                Close();
        }

        private void SortRows(Func<NotPaidCaseRow, object> key)
        {
            var rows = DTable.Children.OfType<NotPaidCaseRow>().ToList();
            sortDesc = !sortDesc;
            rows = sortDesc ? rows.OrderByDescending(key).ToList() : rows.OrderBy(key).ToList();
            DTable.Children.Clear();
            foreach (var row in rows)
            {
                DTable.Children.Add(row);
            }
        }

        private void Label_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            SortRows(r => r.RO.Text);
        }

        private void Label_MouseDown_2(object sender, MouseButtonEventArgs e)
        {
            SortRows(r => r.Vehicle.Content?.ToString() ?? "");
        }

        private void Label_MouseDown_3(object sender, MouseButtonEventArgs e)
        {
            SortRows(r => r.Vin.Text);
        }

        // sorts by the row's label that the header label names in its Tag
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string field = ((Label)sender).Tag?.ToString() ?? "";
            SortRows(r => (r.FindName(field) as ContentControl)?.Content?.ToString() ?? "");
        }

        private void Label_MouseDown_4(object sender, MouseButtonEventArgs e)
        {
            SortRows(r => long.TryParse(r.ddt, out long d) ? d : 0);
        }

        private void Label_MouseDown_5(object sender, MouseButtonEventArgs e)
        {
            SortRows(r => double.TryParse(r.LeftAmnt.Content?.ToString(), out double left) ? left : 0);
        }
    }
}
