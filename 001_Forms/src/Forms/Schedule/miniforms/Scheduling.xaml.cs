/*
 * Shows a dialog for scheduling an existing case: it picks a date, a time slot within working
 * hours and a duration, then saves them and announces the appointment. Either constructor loads
 * the case and its stored duration, then calls SetTimeAndDur to fill the time list and preselect
 * the duration. Save_Click parses the picked values, stores duration before date, and raises
 * ScheduleCase and ScheduleNewItem events. It may also ask to move the case to a status and queue
 * that change. When the window closes after saving, sc_date holds the saved appointment time for
 * the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Data.EventData;
using IxroVio.Helpers;
using System.Globalization;
using StringVars = IxroVio.Data.StringVars;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.Schedule.miniforms
{
    /// <summary>
    /// Логика взаимодействия для Scheduling.xaml
    /// </summary>
    public partial class Scheduling : Window
    {
        /// <summary>
        /// The case being scheduled; it stays null when the first constructor gets null, and in the
        /// second constructor it is whatever GetItem returns.
        /// </summary>
        public WFItem env;
        private long env_id;
        /// <summary>
        /// Duration in minutes used to preselect a pDur entry; 15 applies only until a constructor
        /// replaces it.
        /// </summary>
        public int Duration =15;
        /// <summary>
        /// Only the hour and minute matter: SetTimeAndDur selects the time slot whose "H:mm" text
        /// equals this value's.
        /// </summary>
        public DateTime Time = DateTime.Now;
        /// <summary>
        /// Stays DateTime.MinValue unless Save_Click completes, so a caller can tell a cancelled
        /// dialog from a saved one.
        /// </summary>
        public DateTime sc_date = DateTime.MinValue;
        public Scheduling(WFItem _env)
        {
            InitializeComponent();
            // With a null case the window keeps its defaults and SetTimeAndDur is never called, so
            // the time list stays empty and env_id stays 0.
            if (_env == null)
                return;

            env = _env;
            env_id = env.Envelope_id;
            wTitle.Content = env.GetYMMShort() +" "+env.env_no;
            var dur = 0;
            // A stored duration of 0 or less, or none at all, falls back to the working-minute
            // step; for example, 0 with a 30-minute step gives Duration 30.
            DefaultData.Instance.GetIntParam(env.Envelope_id, "sc_duration", out dur);
            Duration = dur > 0 ? dur : WFSettings.Instance.WorkMinute;
            // The stored schedule date both fills the date picker and sets Time, which decides the
            // preselected time slot.
            DefaultData.Instance.GetScheduleDate(env, out Time);
            pDate.SelectedDate = Time;
            SetTimeAndDur();
        }

        public Scheduling(long _env,DateTime dt)
        {
            InitializeComponent();
            env_id = _env;
            DefaultData.Instance.GetItem(env_id, out env, false, false);
            var dur = 0;
            DefaultData.Instance.GetIntParam(env_id, "sc_duration", out dur);
            Duration = dur > 0 ? dur : WFSettings.Instance.WorkMinute;
            // Only the date picker takes dt; Time keeps its initial value, so the time slot is
            // matched against the moment the window was created.
            pDate.SelectedDate = dt;

            SetTimeAndDur();
        }

        public void SetTimeAndDur()
        {
            pTime.Items.Clear();
            // Today's date is the base for building the slot list, so only the times of the
            // generated slots are used. The text format follows the ru-RU day-first order so
            // GetWorkTime can read it.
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
                // Matching is done on "H:mm" text, so a Time of 10:37 matches no slot in a
                // 15-minute grid, while 10:30 does.
                if (x.ToString("H:mm") == Time.ToString("H:mm"))
                {
                    pTime.SelectedIndex = i;
                }
                i++;
            }

            // If nothing matched, the first slot is chosen so that pTime.Text is never empty while
            // slots exist.
            if(pTime.SelectedItem == null && pTime.Items.Count > 0)
            {
                pTime.SelectedIndex = 0;
            }

            foreach (Label x in pDur.Items)
            {
                // Duration entries carry their minutes in Tag; a tag that is not a number counts
                // as 0 and can match only a Duration of 0.
                var d1 = int.TryParse(x.Tag.ToString(), out var a1) ? a1 : 0;
                if (d1 == Duration)
                {
                    pDur.SelectedItem = x;
                    // The first matching entry wins; if none matches, the pDur selection is left
                    // as it was.
                    return;
                }
            }
        }
        #region TopHeader
        void CloseEvent()
        {
            Close();
        }

        public void MClose() => Close();

        /// <summary>
        /// The Grid's Tag picks the caption action: 1 closes, 2 toggles maximized, and 3 toggles
        /// minimized. Any other tag, or a sender that is not a Grid, does nothing. A null Tag
        /// throws inside the try and is swallowed.
        /// </summary>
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
            // A left double-click toggles between Normal and Maximized, and a Minimized window
            // also goes back to Normal. Every left press then starts a drag.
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

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // The date text pattern and the culture passed to TryParse below are chosen together.
            // ru-RU uses "dd/MM/yyyy" with the current culture, and every other culture uses
            // "M/dd/yyyy" with the invariant culture, so the joined date and time string parses.
            var d = pDate.SelectedDate?.ToString("M/dd/yyyy", CultureInfo.InvariantCulture);

            if (CultureInfo.CurrentCulture.Name == "ru-RU")
            {
                d = pDate.SelectedDate?.ToString("dd/MM/yyyy");
            }

            var type = Helpers.ControlHelper.GetIntTag(SchType.SelectedItem);
            // The window is hidden before the awaited saves and stays hidden until Close.
            Visibility = Visibility.Hidden;
            // An unparsable date and time string falls back to the current moment, so a save
            // always has a time.
            var dt1 = DateTime.TryParse(d + " " + pTime.Text, CultureInfo.CurrentCulture.Name == "ru-RU" ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture, DateTimeStyles.None, out var a1) ? a1 : DateTime.Now;
            var durd = int.TryParse((pDur.SelectedItem as Label)?.Tag?.ToString(), out var a2) ? a2 : WFSettings.Instance.WorkMinute;
            // A missing, non-numeric or zero duration tag ends up as the working-minute step.
            durd = durd == 0 ? WFSettings.Instance.WorkMinute : durd;
            // Duration is written before the date, so listeners of the events below see both
            // values.
            await DefaultData.SetScheduleDur(env_id, durd);
            await DefaultData.SetScheduleDate(env_id, dt1,type);
            WFEventManager.Event(env, Events.ScheduleCase, dt1);
            DefaultData.Instance.GetItem(env_id, out var envItem);
            var item = new ScheduleItem()
            {
                envelope_id = env_id,
                date = dt1,
                duration = durd,
                ins_id = envItem != null ? envItem.insurance_id : default,
                type = 0,
                vehicle = envItem?.GetYMMShort() ?? ""
            };

            foreach (var x in StatusConfig.Instance.List)
            {
                foreach (var y in x.actions)
                {
                    // A status whose actions include action 29 is a target for offering the move.
                    // The break stops scanning that status's actions after the first match, but
                    // the outer loop still checks the remaining statuses.
                    if (y.action_id == 29)
                    {
                        if (this.env != null && this.env.Status != x.status_id)
                        {
                            if(WMessageBox.Show(StringVars.SURE_APPOINTMENT, true, true) == Data.DialogResult.OK)
                            {
                                WFEventManager.Event(null, Events.MoveToClicked, null);
                                // The queued change is added on a thread-pool thread and only when
                                // the case's current status is 0; its FStatus is that current
                                // status.
                                _ = Task.Run(() =>
                                {
                                    if (env != null)
                                    {
                                        if (env.Status == 0)
                                        {
                                            if (this.env.Status != x.status_id)
                                            {
                                                DelayManager.Instance.AddEvent(new DelayChangeInfo()
                                                {
                                                    env_id = env.Envelope_id,
                                                    Status = x.status_id,
                                                    FStatus = env.Status
                                                });
                                            }
                                        }
                                    }
                                });
                            }
                        }
                        break;
                    }
                }


            }
            WFEventManager.Event(null, Events.ScheduleNewItem,item);
            
            // The first scheduling type with a visible Mitchell job builds a MitchellMSG whose
            // note carries the appointment date in "M/dd/yyyy" form.
            if (SchType.SelectedIndex == 0)
            {
                if (envItem != null && envItem.colItemData.MitchellJobVisibility)
                {
                    var msg = new MitchellMSG(envItem);
                    msg.NoteText.Text = "Appointment scheduled on " + dt1.ToString("M/dd/yyyy");
                }
            }
            
            sc_date = dt1;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
