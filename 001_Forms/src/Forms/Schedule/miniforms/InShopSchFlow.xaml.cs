/*
 * A WPF form for giving a case an in-shop appointment date, time slot, duration and a type taken
 * from cBucket. Employee listing, role filtering and time-slot building work as in AwaySchFlow.
 * Save_Click writes the duration and date through DefaultData and raises the ScheduleCase,
 * UnscheduleCase and ScheduleNewItem events. It may also ask to move the case to a status that has
 * action 29, then closes the host NewSchedulingWindow with the chosen date. The parameterless
 * constructor loads only users, not time slots.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using GMap.NET.WindowsPresentation;
using System.Threading.Tasks;

namespace IxroVio.Forms.Schedule.miniforms
    {
    /// <summary>
    /// Interaction logic for InShopSchFlow.xaml
    /// </summary>
    public partial class InShopSchFlow : UserControl
        {

        bool isLoaded;
        WFItem env;


        /// <summary>
        /// Set to the saved date just before closing; it stays DateTime.MinValue after Cancel.
        /// </summary>
        public DateTime sc_date = DateTime.MinValue;
        public DateTime Time = DateTime.Now;
        /// <summary>
        /// Preselects the pDur item whose tag parses to 15, if there is one.
        /// </summary>
        public int Duration = 15;


        public InShopSchFlow()
            {
            InitializeComponent();

            LoadUsers();

            isLoaded = true;
            }

        public InShopSchFlow(WFItem _env)
            {
            InitializeComponent();
            this.env = _env;
            LoadUsers();
            SetTimeAndDur();
            LoadByEnv();
            isLoaded = true;
            }

        private void LoadByEnv()
            {
            if (env == null)
                {
                return;
                }
            CaseName.Content = $"({env.env_no}) {env.GetYMMShort()}";
            }
        private void LoadUsers()
            {
            Dictionary<int, Persons> rs = new Dictionary<int, Persons>();
            List<int> rss = new List<int>();
            foreach (Persons p in DefaultData.Instance.users)
                {
                if (!rss.Contains(p.role))
                    {
                    rss.Add(p.role);
                    }
                if (!rs.ContainsKey(p.user_id))
                    {
                    rs.Add(p.user_id, p);
                    }
                rs[p.user_id].roles.Add(p.role);
                }
            foreach (KeyValuePair<int, Persons> s in rs)
                {
                SchUserItem u = new SchUserItem(s.Value.name, s.Value.user_id, s.Value.roles);
                UList.Children.Add(u);
                }

            RoleFilter.Items.Clear();
            RoleFilter.Items.Add(new Label() { Content = "ALL", Foreground = "#FFF".ToBrush(), Tag = 0 });
            RoleFilter.SelectedIndex = 0;
            foreach (int role in rss)
                {
                RoleFilter.Items.Add(new Label() { Content = DefaultData.GetRoleName(role), Foreground = "#FFF".ToBrush(), Tag = role });
                }
            }

        /// <summary>
        /// Public so a caller can set Time and Duration first and then rebuild the slots and
        /// selection; an unmatched Time selects the first slot.
        /// </summary>
        public void SetTimeAndDur()
            {
            pTime.Items.Clear();
            string da = DateTime.Today.ToString("M/dd/yyyy");
            if (System.Globalization.CultureInfo.CurrentCulture.Name == "ru-RU")
                {
                da = DateTime.Today.ToString("dd/MM/yyyy");
                }
            List<DateTime> wts = Helpers.Helpers.GetWorkTime(da, WFSettings.Instance.WorkFrom, WFSettings.Instance.WorkTill, WFSettings.Instance.WorkMinute);
            int index = 0;
            foreach (DateTime dt in wts)
                {
                pTime.Items.Add(new Label() { Tag = dt, Foreground = "#979797".ToBrush(), Content = dt.ToString("H:mm") });
                if (dt.ToString("H:mm") == this.Time.ToString("H:mm"))
                    {
                    pTime.SelectedIndex = index;
                    }
                index++;
                }
            if (pTime.SelectedItem == null && pTime.Items.Count > 0)
                {
                pTime.SelectedIndex = 0;
                }
            foreach (Label lbl in pDur.Items)
                {
                int v;
                int.TryParse(lbl.Tag.ToString(), out v);
                if (v == Duration)
                    {
                    pDur.SelectedItem = lbl;
                    return;
                    }
                }
            }

        /// <summary>
        /// Only checked users that are visible under the current role filter are assigned, and
        /// AddAssignEmployee skips ids already listed.
        /// </summary>
        private void ASsignEmployee()
            {
            foreach (object obj in UList.Children)
                {
                if (obj is SchUserItem)
                    {
                    SchUserItem it = (SchUserItem)obj;
                    if (it.Visibility == Visibility.Visible && it.IsChecked)
                        {
                        AddAssignEmployee(it.UserName, it.id);
                        }
                    }
                }
            }
        private void AddAssignEmployee(string uName, int id)
            {
            foreach (object obj in AssignedUsers.Children)
                {
                if (obj is SchAssignItem)
                    {
                    if (((SchAssignItem)obj).id == id)
                        {
                        return;
                        }
                    }
                }
            SchAssignItem ai = new SchAssignItem(uName, id, 0);
            AssignedUsers.Children.Add(ai);
            }

        private void RoleFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
            if (!this.isLoaded)
                {
                return;
                }
            int roleId = ControlHelper.GetIntTag(RoleFilter.SelectedItem);
            FilterROles(roleId);
            }
        private void FilterROles(int x)
            {
            foreach (object obj in UList.Children)
                {
                if (obj is SchUserItem)
                    {
                    SchUserItem it = (SchUserItem)obj;
                    if (x == 0)
                        {
                        it.Visibility = Visibility.Visible;
                        }
                    else if (it.CheckRole(x))
                        {
                        it.Visibility = Visibility.Visible;
                        }
                    else
                        {
                        it.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }

        private void Button_Click(object sender, RoutedEventArgs e)
            {
            ASsignEmployee();
            }

        private async void Save_Click(object sender, RoutedEventArgs e)
            {
            long env_id = 0;
            if (env != null)
                {
                env_id = env.Envelope_id;
                }

            string da = InDate.SelectedDate?.ToString("M/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            if (System.Globalization.CultureInfo.CurrentCulture.Name == "ru-RU")
                {
                da = InDate.SelectedDate?.ToString("dd/MM/yyyy");
                }

            // The cBucket tag is passed to SetScheduleDate as the schedule type.
            int type = ControlHelper.GetIntTag(cBucket.SelectedItem);
            this.Visibility = Visibility.Hidden;
            // An unparseable date and slot text falls back to the current time.
            DateTime dt = (DateTime.TryParse($"{da} {pTime.Text}", System.Globalization.CultureInfo.CurrentCulture.Name == "ru-RU" ? System.Globalization.CultureInfo.CurrentCulture : System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime _d)) ? _d : DateTime.Now;
            // A missing selection or a tag of 0 falls back to WFSettings.WorkMinute.
            int durd = (int.TryParse((pDur.SelectedItem as Label)?.Tag?.ToString(), out int _d1)) ? _d1 : WFSettings.Instance.WorkMinute;
            durd = durd == 0 ? WFSettings.Instance.WorkMinute : durd;
            // The duration and the date are written one after the other, each awaited, before any
            // event is raised.
            await DefaultData.SetScheduleDur(env_id, durd);
            await DefaultData.SetScheduleDate(env_id, dt, type);


            WFEventManager.Event(env, Events.ScheduleCase, dt);

            DefaultData.Instance.GetItem(env_id, out WFItem itd);
            ScheduleItem item = new ScheduleItem()
                {
                envelope_id = env_id,
                date = dt,
                duration = durd,
                ins_id = itd != null ? itd.insurance_id : default,
                type = 0,
                labor_hours = Convert.ToDouble(env?.mod_lb_hours),
                vehicle = itd?.GetYMMShort()
                };
            // For each status, looks for an action with id 29. break leaves only the inner loop,
            // so every status that has such an action is checked and may prompt again. For
            // example, two such statuses can mean two confirmations.
            foreach (StatusItem sti in StatusConfig.Instance.List)
                {
                foreach (StatusAction ai in sti.actions)
                    {
                    if (ai.action_id == 29)
                        {
                        // Prompts only when a case exists and is not already in that status.
                        if (env != null && env.Status != sti.status_id && WMessageBox.Show(StringVars.SURE_APPOINTMENT, true, true) == DialogResult.OK)
                            {
                            WFEventManager.Event(null, Events.MoveToClicked, null);
                            _ = Task.Run(() =>
                            {
                                // The delay entry is recorded only when the case's status is 0 at
                                // the time the background task runs.
                                if (env != null && env.Status == 0 && env.Status != sti.status_id)
                                    {
                                    DelayManager.Instance.AddEvent(new Data.EventData.DelayChangeInfo() { env_id = env.Envelope_id, Status = sti.status_id, FStatus = env.Status });
                                    }
                            });
                            }
                        break;
                        }
                    }
                }
            // UnscheduleCase with the envelope id is raised before ScheduleNewItem with the new
            // item.
            WFEventManager.Event(null, Events.UnscheduleCase, item.envelope_id);
            WFEventManager.Event(null, Events.ScheduleNewItem, item);

            // Only for the first cBucket entry and a found case whose
            // colItemData.MitchellJobVisibility is true, a MitchellMSG is built with a note naming
            // the appointment date.
            if (cBucket.SelectedIndex == 0 && itd != null && itd.colItemData.MitchellJobVisibility)
                {
                MitchellMSG msg = new MitchellMSG(itd);
                msg.NoteText.Text = $"Appointment scheduled on {dt:M/dd/yyyy}";
                }

            sc_date = dt;
            // Hands the date to the host's XMClose; if the host is not a NewSchedulingWindow,
            // nothing closes.
            MClose(sc_date);
            }

        private void Cancel_Click(object sender, RoutedEventArgs e)
            {
            MClose();
            }
        /// <summary>
        /// Closes the host without a date, leaving sc_date unchanged.
        /// </summary>
        private void MClose()
            {
            FrameworkElement ob = ControlHelper.GetParrentObj(this, "NewSchedulingWindow");
            if (ob != null && ob is Window)
                {
                ((Window)ob).Close();
                }
            }
        private void MClose(DateTime dt)
            {
            FrameworkElement ob = ControlHelper.GetParrentObj(this, "NewSchedulingWindow");
            if (ob != null && ob is NewSchedulingWindow)
                {
                ((NewSchedulingWindow)ob).XMClose(dt);
                }
            }
        }
    }
