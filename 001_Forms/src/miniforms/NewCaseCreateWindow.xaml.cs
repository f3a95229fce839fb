/*
 * Creates a new case from the vehicle, owner and insurance fields of a dialog, either without a
 * date or scheduled at a chosen date, time and duration. The constructor sets the mode; the
 * parameterless one hides the date area. Both fill the insurance, time and duration lists through
 * SetTimeAndDur, which calls SetIns. Save_Click builds a WFItem and adds it through DataReader. In
 * scheduled mode it then reloads cases so the new id can be found before the schedule is stored.
 * Entering a 17-character VIN looks the vehicle up in the background and fills make, model and
 * year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxroVio.Data;
using IxroVio.Data.EventData;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using IxroVio.Forms.CaseControls.MiniForms;
using System.Threading.Tasks;

namespace IxroVio.Forms.Schedule.miniforms
{
    /// <summary>
    /// Логика взаимодействия для NewCaseCreateWindow.xaml
    /// </summary>
    public partial class NewCaseCreateWindow : Window
    {
        /// <summary>
        /// Minutes used to preselect a duration entry; SetTimeAndDur replaces it with the
        /// working-minute step when that step is positive.
        /// </summary>
        int Duration = 15;
        /// <summary>
        /// Left at its default of midnight in the parameterless constructor, so a slot is
        /// preselected there only when the working hours produce a 0:00 slot.
        /// </summary>
        DateTime time;
        /// <summary>
        /// Decides whether Save_Click also stores a schedule for the created case.
        /// </summary>
        NewCaseWindowType Type;
        #region Jump
        public NewCaseCreateWindow()
        {
            InitializeComponent();
            SetTimeAndDur();
            Type = NewCaseWindowType.NonScheduled;
            DateGrid.Visibility = Visibility.Collapsed;
        }
        public NewCaseCreateWindow(DateTime _time)
        {
            InitializeComponent();
            time = _time;
            pDate.SelectedDate = time;
            SetTimeAndDur();
            Type = NewCaseWindowType.Scheduled;
        }
        public void SetIns()
        {
            var _labels = new List<Label>();

            foreach (var x in DefaultData.Instance.Insurances)
            {
                var l = new Label()
                {
                    Tag = x.id,
                    Content = x.name,
                    Foreground = "#979797".ToBrush()
                };
                addIns.Items.Add(l);
                _labels.Add(l);
            }

            // The per-company default insurance is preselected only when one is configured and is
            // not -1. If no listed insurance has that id, FirstOrDefault yields null and nothing
            // is selected.
            if (WFSettings._instance.DefInsure.ContainsKey(SessionInfo.Instance.company_id)&&WFSettings._instance.DefInsure[SessionInfo.Instance.company_id]!=-1)
            {
                var l = _labels.FirstOrDefault(x => Convert.ToInt32(x.Tag) == WFSettings._instance.DefInsure[SessionInfo.Instance.company_id]);
                addIns.SelectedItem = l;
            }
        }

        public void SetTimeAndDur()
        {
            // A working-minute step of 0 or less falls back to 15 minutes.
            Duration = WFSettings.Instance.WorkMinute>0? WFSettings.Instance.WorkMinute: 15;
            SetIns();
            pTime.Items.Clear();
            var d = DateTime.Today.ToString("M/dd/yyyy");
           
            if (CultureInfo.CurrentCulture.Name == "ru-RU")
            {
                d = DateTime.Today.ToString("dd/MM/yyyy");
            }

            var dt = Helpers.Helpers.GetWorkTime(d, WFSettings.Instance.WorkFrom, WFSettings.Instance.WorkTill, WFSettings.Instance.WorkMinute);
            int i = 0;
            foreach (var x in dt)
            {
                pTime.Items.Add(new Label()
                {
                    Tag = x,
                    Foreground = "#979797".ToBrush(),
                    Content = x.ToString("H:mm")
                });
                // Unlike Scheduling, no fallback selection is made when no slot matches, so pTime
                // can stay unselected.
                if(x.ToString("H:mm") == time.ToString("H:mm"))
                {
                    pTime.SelectedIndex = i;
                }
                i++;
            }

            foreach (Label x in pDur.Items)
            {
                var d1 = int.TryParse(x.Tag.ToString(), out var a1) ? a1 : 0;
                if (d1 == Duration)
                {
                    pDur.SelectedItem = x;
                    return;
                }
            }
        }

        #endregion


        #region TopHeader
        void CloseEvent()
        {
            Close();
        }

        public void MClose() => Close();

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var mode = 0;
                if (sender is Grid)
                {
                    var g = (Grid)sender;
                    var d = int.TryParse(g.Tag.ToString(), out var a) ? a : 0;
                    mode = d;
                }

                switch (mode)
                {
                    case 1: MClose(); break;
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
                            WindowState = WindowState.Minimized;
                        break;
                }

            }
            catch
            {

            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else WindowState = WindowState.Normal;
            }


            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
        #endregion

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            Helpers.SetLoaderHelper.SetLoader(1,this.Dispatcher, Loader);
            var ev = new WFItem();
            // A year that cannot be parsed is stored as 9999.
            var year = int.TryParse(addYear.Text, out var a) ? a : 9999;
            ev.Year = year;
            ev.Vin = addVin.Text;
            ev.company_id = SessionInfo.Instance.company_id;
            // Make and Model need at least two characters; for example, "A" becomes "No Make" or
            // "Model".
            ev.Make = addMake.Text.Length > 1 ? addMake.Text : "No Make";
            ev.Model = addModel.Text.Length > 1 ? addModel.Text : "Model";
            ev.plate = addPlate.Text;
            ev.OwnerName = addName.Text;
            ev.LNAme = addLName.Text;
            ev.OwnerPhone = addPhone.Text;
            ev.Email = addEmail.Text;
            ev.Zip = addZip.Text;
            ev.Addr = addAddr.Text;
            ev.claim = addClaim.Text;
            ev.State = addState.Text;
            ev.City = addCity.Text;
            ev.global_found = true;
            var ems = Helpers.ControlHelper.GetIntTag(CreateEms.SelectedItem);
            var shouldInvite = AddInvite.IsChecked == true;
            var d = pDate.SelectedDate?.ToString("M/dd/yyyy", CultureInfo.InvariantCulture);
            // No selected insurance is saved as id 0.
            ev.insurance_id = addIns.SelectedItem != null ? Helpers.ControlHelper.GetIntTag(addIns.SelectedItem) : 0;

            if (CultureInfo.CurrentCulture.Name == "ru-RU")
            {
                d = pDate.SelectedDate?.ToString("dd/MM/yyyy");
            }

            // Same date and time handling as in Scheduling: the pattern and parsing culture switch
            // together for ru-RU, and a failed parse gives the current moment.
            var dt1 = DateTime.TryParse(d + " " + pTime.Text, CultureInfo.CurrentCulture.Name == "ru-RU" ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture, DateTimeStyles.None, out var a1) ? a1 : DateTime.Now;
            var durd = int.TryParse((pDur.SelectedItem as Label)?.Tag?.ToString(), out var a2) ? a2 : WFSettings.Instance.WorkMinute;
            durd = durd == 0 ? WFSettings.Instance.WorkMinute : durd;

            // A positive returned id marks a successful add; the steps below run only then.
            var env_id = await DataReader.AddNewCase(ev, shouldInvite, ems);

            if (env_id>0 && Type == NewCaseWindowType.Scheduled)
            {
                // Cases are reloaded first so GetItem can find the newly created id before its
                // schedule is written.
                await DataReader.UpdateCases();

                if (DefaultData.Instance.GetItem(env_id, out var env))
                {
                    await DefaultData.SetScheduleDur(env.Envelope_id, durd);
                    // Duration is stored before the date, and the type is fixed at 0 for cases
                    // scheduled from this window.
                    await DefaultData.SetScheduleDate(env.Envelope_id, dt1, 0);
                    WFEventManager.Event(env, Events.ScheduleCase, dt1);
                }
            }
            
            if (env_id > 0)
            {
                // The local item gets the new id before CaseAdded is raised, so listeners receive
                // a case that carries its id.
                ev.Envelope_id = env_id;
                ev.colItemData.Update();
                DefaultData.Instance.IsChangedFrize = true;
                WFEventManager.Event(null, Events.CaseAdded, ev);
            }
            
            // The loader is hidden and the window closes whether or not the add succeeded.
            Helpers.SetLoaderHelper.SetLoader(0, this.Dispatcher, Loader);
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void addVin_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The lookup runs only when the trimmed text is exactly 17 characters, and on a
            // thread-pool thread so typing is not blocked.
            var vin = addVin.Text; if (!string.IsNullOrEmpty(vin) && vin.Trim().Length == 17) Task.Run(() => LoadByVin(vin.Trim()));

        }

        private async void LoadByVin(string s)
        {
            var veh = await DataReader.GetMitchellVehicle(s);

            // A make of one character or less is treated as no result. Otherwise the fields are
            // set through the Dispatcher, because this method runs off the UI thread.
            if (veh.Make.Length > 1)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    addMake.Text = veh.Make;
                    addModel.Text = veh.Model;
                    addYear.Text = veh.Year.ToString();
                }));
            }
        }
    }
}
