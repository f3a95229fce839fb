/*
 * Shows one case's customer and vehicle fields for a single envelope id in a borderless window,
 * records the user's edits, and saves them. The WFItem constructor stores the id, and
 * Window_Loaded shows the loader and starts GetData. GetData fills the text boxes from DataReader
 * and DefaultData and then sets IsLoaded, which tells the TextChanged handlers to start recording
 * into the shared EditData and the save_prev_pay flag. The save button closes the window and
 * writes the recorded changes to DataReader and DefaultData. It then rereads the item and raises
 * UpdateEdit, so other views can refresh.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for CaseEditWindow.xaml
    /// </summary>
    public partial class CaseEditWindow : Window
    {
        /// <summary>
        /// Envelope id used for every read and write here; it stays 0 when the parameterless
        /// constructor is used.
        /// </summary>
        long env_id;

        /// <summary>
        /// Loader overlay, added to mGrig on load and removed when GetData finishes, on success or
        /// on an empty result.
        /// </summary>
        Loader ld = new Loader();
        public CaseEditWindow()
        {
            InitializeComponent();
        }
        public CaseEditWindow(WFItem it)
        {
            InitializeComponent();
            Car.Content = it.GetYMM();
            env_id = it.Envelope_id;
        }

        /// <summary>
        /// A left double click toggles between maximized and normal; any left press then starts a
        /// window drag.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2) if (WindowState == WindowState.Normal) { WindowState = WindowState.Maximized; } else { WindowState = WindowState.Normal; }
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }

        /// <summary>
        /// The sender Grid's Tag picks the action: 1 closes, 2 toggles maximized, 3 toggles
        /// minimized; a non-Grid sender or an unparsable Tag gives 0 and does nothing, and any
        /// exception is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int i = 0;
                if (sender is Grid)
                {
                    int res;
                    int.TryParse(((Grid)sender).Tag.ToString(), out res);
                    i = res;
                }
                switch (i)
                {
                    case 1:
                        MainCLOSE();
                        break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                            WindowState = WindowState.Normal;
                        else
                            WindowState = WindowState.Maximized;
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                            WindowState = WindowState.Normal;
                        else
                            WindowState = WindowState.Minimized;
                        break;
                }
            }
            catch
            {
            }
        }
        private void MainCLOSE()
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mGrig.Children.Add(ld);
            GetData();
        }

        /// <summary>
        /// Most fields are read by direct key lookup, so each key must be present; only est_id
        /// falls back to an empty string. If the result is empty, Car shows an error and IsLoaded
        /// stays false, so later typing is never recorded.
        /// </summary>
        private async void GetData()
        {
            List<WFItemParam> loc;
            var item = await DataReader.GetOwnCaseData(env_id);

            loc = DefaultData.Instance.GetWFitemParam(env_id);
            WFItemParam prev_pay = loc.FirstOrDefault(i => i.param == "prev_pay");
            if (item.Count > 0)
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    fname.Text = item.ListFields["fname"];
                    lname.Text = item.ListFields["lname"];
                    phone.Text = item.ListFields["phone"];
                    email.Text = item.ListFields["email"];
                    address.Text = item.ListFields["address"];
                    zip.Text = item.ListFields["zip"];

                    claim.Text = item.ListFields["claim"];
                    year.Text = item.ListFields["year"];
                    make.Text = item.ListFields["make"];
                    model.Text = item.ListFields["model"];
                    vin.Text = item.ListFields["vin"];
                    if (prev_pay != null)
                    {
                        Prev_pay.Text = prev_pay.value.ToString();
                    }
                    est_id.Text = item.ListFields.ContainsKey("est_id") ? item.ListFields["est_id"] : "";
                    mGrig.Children.Remove(ld);
                    // Set only after all fields are filled, so the assignments above are not
                    // recorded as edits and do not mark prev_pay for saving.
                    IsLoaded = true;
                }));
            }
            else
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
               {
                   mGrig.Children.Remove(ld);
                   Car.Content = "Connection Error!";
               }));
            }
        }

        private void mGrig_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }

        /// <summary>
        /// Offset and mouse position captured on press: pressing at Y=200 with offset 50 and
        /// dragging to Y=150 scrolls to 50+(200-150)=100.
        /// </summary>
        double hOff;
        Point scrollMousePoint;
        private void hScroll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            hOff = hScroll.VerticalOffset;
            scrollMousePoint = e.GetPosition(hScroll);
        }
        private void hScroll_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                hScroll.ScrollToVerticalOffset(hOff + (scrollMousePoint.Y - e.GetPosition(hScroll).Y));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Accumulates changed field values keyed by each TextBox's Tag, and is saved only if it
        /// holds at least one entry.
        /// </summary>
        EditData edit = new EditData();
        /// <summary>
        /// The window closes before the awaited saves run. Edits go to DataReader first and then to
        /// DefaultData. Prev_pay text that fails to parse is saved as 0. The first item read back
        /// is passed with UpdateEdit.
        /// </summary>
        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
            WFItem iW = new WFItem();
            List<long> ids = new List<long>();
            ids.Add(env_id);
            if (edit.Count > 0)
            {
                await DataReader.SaveEditData(env_id, edit);
                DefaultData.Instance.SaveEditData(env_id, edit);
            }
            if (save_prev_pay)
            {
                double res;
                double.TryParse(Prev_pay.Text, out res);
                DefaultData.Instance.SetCaseParam(env_id, "prev_pay", res.ToString());
                await DataReader.SetCaseParam(env_id, "prev_pay", res.ToString());
            }

            List<WFItem> its = new List<WFItem>();
            its = await DataReader.OldReadItemsEdit(env_id);
            if (its.Count > 0)
            {

                iW = its[0];

                if (iW != null)
                {
                    WFEventManager.Event(null, Events.UpdateEdit, iW);
                }
            }
        }

        bool IsLoaded = false;
        /// <summary>
        /// The sender's Tag names the field. A phone number of 1 to 9 trimmed characters is
        /// skipped, while an empty one is recorded. A VIN of exactly 17 trimmed characters also
        /// starts a vehicle lookup on a worker thread.
        /// </summary>
        private void fname_DataContextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsLoaded) return;
            TextBox t = (TextBox)sender;
            var tag = t.Tag.ToString();
            if (tag == "phone")
            {
                string ph = t.Text;
                if (!string.IsNullOrEmpty(ph) && ph.Trim().Length < 10) { return; }
            }
            edit.SetField(tag, t.Text);
            if (tag == "vin")
            {
                var v = t.Text;
                if(!string.IsNullOrEmpty(v) && v.Trim().Length == 17)
                {
                    Task.Run(() => { LoadByVin(v.Trim()); });
                }
            }
        }

        /// <summary>
        /// Fills make, model and year only where they are still empty, and only when the returned
        /// Make has more than one character; the update is marshalled to the UI thread.
        /// </summary>
        async void LoadByVin(string s)
        {
            var veh = await DataReader.GetMitchellVehicle(s);
            if (veh.Make.Length>1)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    make.Text = string.IsNullOrEmpty(make.Text)?veh.Make:make.Text;
                    model.Text = string.IsNullOrEmpty(model.Text)? veh.Model: model.Text;
                    year.Text = string.IsNullOrEmpty(year.Text)?veh.Year.ToString():year.Text;
                }));
            }
            
        }

        /// <summary>
        /// Rejects a text input when its first character is not a digit.
        /// </summary>
        private void Label_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, 0))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any change after loading sets this, so the save writes prev_pay even if the text ends up
        /// unchanged.
        /// </summary>
        bool save_prev_pay = false;
        private void Prev_pay_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsLoaded) return;
            save_prev_pay = true;
        }
    }
}
