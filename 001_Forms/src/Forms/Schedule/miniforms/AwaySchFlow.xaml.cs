/*
 * A WPF form for booking an appointment at a map location. The user picks a date, a time slot, a
 * duration and a bucket, and assigns employees; Save then stores one ScheduleItem with sc_type 1
 * through DataReader.SaveSchItemNew and closes the host window. Both constructors fill the user
 * list and role filter and build the time slots. The second constructor also prefills the form
 * from a case, and both configure the map last. The point to save sits in lat and lon, set either
 * by geocoding typed text or by clicking the map, which also reverse-geocodes into AddressText.
 */
using IxroVio.Data;
using IxroVio.Data.GMapData;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Schedule.miniforms
    {
    /// <summary>
    /// Interaction logic for AwaySchFlow.xaml
    /// </summary>
    public partial class AwaySchFlow : UserControl
        {

        /// <summary>
        /// Stays false until construction ends, so the RoleFilter and AddAddr handlers fired by
        /// InitializeComponent and LoadUsers do nothing.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// The case being scheduled, or null from the parameterless constructor; in that case Save
        /// stores envelope id 0 and an empty env_no.
        /// </summary>
        WFItem env;

        /// <summary>
        /// lat and lon hold the last chosen point, written by SearchAddressLatLon or Gmap_MouseDown
        /// and read by Save; they stay 0 if neither ran.
        /// </summary>
        double lat;
        double lon;


        GMapMarker currentMarker;

        /// <summary>
        /// Matched against the integer tags of pDur items in SetTimeAndDur; the constructors call
        /// SetTimeAndDur with this default, so later changes need another call to take effect.
        /// </summary>
        public int Duration = 0;
        public long envelope_id = 0;
        /// <summary>
        /// Only its H:mm text is compared, so the seconds and the date part never affect which slot
        /// is preselected.
        /// </summary>
        public DateTime Time = DateTime.Now;

        public AwaySchFlow()
            {
            InitializeComponent();

            LoadUsers();
            InDate.SelectedDate = DateTime.Now;
            SetTimeAndDur();

            LoadMAp();
            isLoaded = true;
            }

        public AwaySchFlow(WFItem _env)
            {
            InitializeComponent();
            this.env = _env;
            LoadUsers();
            InDate.SelectedDate = DateTime.Now;
            SetTimeAndDur();
            // The geocode started inside is not awaited, so LoadMAp runs while the lookup may
            // still be pending.
            LoadByEnv();
            LoadMAp();
            isLoaded = true;
            }

        private void LoadByEnv()
            {
            if (env == null)
                {
                return;
                }
            CaseName.Content = $"({env.env_no}) {env.GetYMMShort()}";
            AddressText.Text = env.Addr;
            SearchAddressLatLon(env.Addr);
            }
        /// <summary>
        /// Merges DefaultData.Instance.users rows by user_id. Each row adds its role to the roles
        /// list of the first Persons object seen for that id, so rows (5, role 2) and (5, role 3)
        /// become one SchUserItem carrying both roles. It also collects the distinct roles in
        /// first-seen order for the filter.
        /// </summary>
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
            // Tag 0 stands for no filter, because FilterROles shows every user when given 0.
            RoleFilter.Items.Add(new Label() { Content = "ALL", Foreground = "#FFF".ToBrush(), Tag = 0 });
            // This fires RoleFilter_SelectionChanged, which returns early because isLoaded is
            // still false.
            RoleFilter.SelectedIndex = 0;
            foreach (int role in rss)
                {
                RoleFilter.Items.Add(new Label() { Content = DefaultData.GetRoleName(role), Foreground = "#FFF".ToBrush(), Tag = role });
                }
            }



        public void SetTimeAndDur()
            {
            pTime.Items.Clear();
            // The date text is day-first under ru-RU and month-first otherwise, matching the
            // format Save uses.
            string da = DateTime.Today.ToString("M/dd/yyyy");
            if (System.Globalization.CultureInfo.CurrentCulture.Name == "ru-RU")
                {
                da = DateTime.Today.ToString("dd/MM/yyyy");
                }
            List<DateTime> wts = Helpers.Helpers.GetWorkTime(da, WFSettings.Instance.WorkFrom, WFSettings.Instance.WorkTill, WFSettings.Instance.WorkMinute);
            int index = 0;
            foreach (DateTime dt in wts)
                {
                // Each slot label keeps its DateTime in Tag and shows only H:mm.
                pTime.Items.Add(new Label() { Tag = dt, Foreground = "#979797".ToBrush(), Content = dt.ToString("H:mm") });
                if (dt.ToString("H:mm") == this.Time.ToString("H:mm"))
                    {
                    pTime.SelectedIndex = index;
                    }
                index++;
                }
            // If no slot has the same H:mm as Time, the first slot is selected; with no slots at
            // all nothing is selected.
            if (pTime.SelectedItem == null && pTime.Items.Count > 0)
                {
                pTime.SelectedIndex = 0;
                }
            foreach (Label lbl in pDur.Items)
                {
                int v;
                // A tag that does not parse leaves v at 0, so with Duration 0 such a label counts
                // as a match; the first matching label wins.
                int.TryParse(lbl.Tag.ToString(), out v);
                if (v == Duration)
                    {
                    pDur.SelectedItem = lbl;
                    return;
                    }
                }
            }

        private void PickButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
            {
            SearchAddressLatLon(AddAddr.Text);
            }
        /// <summary>
        /// Trims the input, using "" for null or empty, and geocodes it through DataReader. It then
        /// recenters at zoom 16, replaces every marker with one labelled by the search text and
        /// stores the point for Save. AddressText is left unchanged here.
        /// </summary>
        private async void SearchAddressLatLon(string xaddr)
            {
            string addr = string.IsNullOrEmpty(xaddr) ? "" : xaddr.Trim();
            GMapAddrObj nwm = await DataReader.GetLatLonAddr(addr);
            Gmap.Position = new PointLatLng(nwm.lat, nwm.lon);
            lat = nwm.lat;
            lon = nwm.lon;
            Gmap.Zoom = 16;
            Gmap.Markers.Clear();
            currentMarker = new GMapMarker(new PointLatLng(nwm.lat, nwm.lon))
                {
                Shape = new GMapWMarker(addr),
                Offset = new Point(-15, -60),
                ZIndex = int.MaxValue,
                };
            Gmap.Markers.Add(currentMarker);
            }

        private void Button_Click(object sender, RoutedEventArgs e)
            {
            ASsignEmployee();
            }
        /// <summary>
        /// Copies only users that are checked and currently visible, so checked users hidden by the
        /// role filter are not assigned.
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
        /// <summary>
        /// A user whose id already appears in AssignedUsers is skipped, so repeated clicks add
        /// nobody twice.
        /// </summary>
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

        private void LoadMAp()
            {
            // Tiles come from the server and are also cached by GMap.NET.
            GMaps.Instance.Mode = AccessMode.ServerAndCache;
            Gmap.MinZoom = 8;
            Gmap.MaxZoom = 25;
            Gmap.MouseWheelZoomEnabled = true;
            Gmap.MouseWheelZoomType = MouseWheelZoomType.MousePositionWithoutCenter;
            // This default center and zoom apply until a geocode or a map click moves the view.
            Gmap.Position = new PointLatLng(28, -81);
            Gmap.Zoom = 16;
            Gmap.ShowCenter = false;
            Gmap.MapProvider = GMapProviders.GoogleMap;
            }
        private async void Gmap_MouseDown(object sender, MouseButtonEventArgs e)
            {
            if (e.LeftButton == MouseButtonState.Pressed)
                {
                Point point = e.GetPosition(Gmap);
                // Converts the clicked pixel, rounded to whole pixels, into a map coordinate.
                PointLatLng latLng = Gmap.FromLocalToLatLng(Convert.ToInt32(point.X), Convert.ToInt32(point.Y));
                Gmap.Markers.Clear();

                if (currentMarker != null)
                    {
                    GMapMarker marker = Gmap.Markers.FirstOrDefault(i => i == currentMarker);
                    if (marker != null)
                        {
                        Gmap.Markers.Remove(marker);
                        }
                    }
                // The point is stored before the reverse lookup, so Save uses the clicked spot
                // even if the address text has not arrived yet.
                this.lat = latLng.Lat;
                this.lon = latLng.Lng;
                currentMarker = new GMapMarker(new PointLatLng(latLng.Lat, latLng.Lng))
                    {
                    Shape = new GMapWMarker(""),
                    Offset = new Point(-15, -60),
                    ZIndex = int.MaxValue,
                    };
                Gmap.Markers.Add(currentMarker);

                // The resolved address overwrites AddressText, which Save stores as the item's
                // address.
                GMapAddrObj addr = await DataReader.GetAddrLatLonAddr(latLng.Lat, latLng.Lng);
                AddressText.Text = addr.formatted_address;
                }
            }

        private void AddAddr_TextChanged(object sender, TextChangedEventArgs e)
            {
            if (!this.isLoaded)
                {
                return;
                }
            // Shows the placeholder label only while the address box is empty.
            AddAddrLabel.Visibility = string.IsNullOrEmpty(AddAddr.Text) ? Visibility.Visible : Visibility.Collapsed;
            }

        private void Button_Click_1(object sender, RoutedEventArgs e)
            {
            Save();
            }
        private async void Save()
            {
            long env_id = 0;
            if (env != null)
                {
                env_id = env.Envelope_id;
                }

            // Builds the same culture-dependent date text that SetTimeAndDur uses, then appends
            // the slot text from pTime.
            string da = InDate.SelectedDate?.ToString("M/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            if (System.Globalization.CultureInfo.CurrentCulture.Name == "ru-RU")
                {
                da = InDate.SelectedDate?.ToString("dd/MM/yyyy");
                }

            int bucket = ControlHelper.GetIntTag(cBucket.SelectedItem);
            // The form is hidden before the awaited save; the window closes only after
            // SaveSchItemNew finishes.
            this.Visibility = Visibility.Hidden;
            // If the combined text does not parse, the appointment falls back to the current time.
            DateTime dt = (DateTime.TryParse($"{da} {pTime.Text}", System.Globalization.CultureInfo.CurrentCulture.Name == "ru-RU" ? System.Globalization.CultureInfo.CurrentCulture : System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime _d)) ? _d : DateTime.Now;
            // A pDur tag of "30" gives 30 minutes. A missing selection, an unparseable tag or a
            // tag of 0 falls back to WFSettings.WorkMinute.
            int durd = (int.TryParse((pDur.SelectedItem as Label)?.Tag?.ToString(), out int _d1)) ? _d1 : WFSettings.Instance.WorkMinute;
            durd = durd == 0 ? WFSettings.Instance.WorkMinute : durd;
            string assigns = GetAssignUsers();
            // When no item matches env_id, item is null, so ins_id gets its default and vehicle is
            // "".
            DefaultData.Instance.GetItem(env_id, out WFItem item);
            await DataReader.SaveSchItemNew(new ScheduleItem()
                {
                envelope_id = env_id,
                env_no = env != null ? env.env_no : "",
                date = dt,
                duration = durd,
                ins_id = item != null ? item.insurance_id : default,
                type = 0,
                vehicle = item?.GetYMMShort() ?? "",
                lat = lat,
                lon = lon,
                address = AddressText.Text,
                sc_type = 1,
                assignees = assigns,
                bucket = bucket
                });
            MClose();
            }

        /// <summary>
        /// Joins the assigned ids in display order: ids 4 and 9 give "4,9", and no assignees give
        /// "".
        /// </summary>
        private string GetAssignUsers()
            {
            List<int> ints = new List<int>();
            foreach (object obj in AssignedUsers.Children)
                {
                if (obj is SchAssignItem)
                    {
                    SchAssignItem it = (SchAssignItem)obj;
                    ints.Add(it.id);
                    }
                }
            return string.Join(",", ints);
            }

        private void Cancel_Click(object sender, RoutedEventArgs e)
            {
            MClose();
            }
        /// <summary>
        /// Looks up the host via ControlHelper.GetParrentObj and closes it only when the result is
        /// a Window; otherwise nothing happens.
        /// </summary>
        private void MClose()
            {
            FrameworkElement ob = ControlHelper.GetParrentObj(this, "NewSchedulingWindow");
            if (ob != null && ob is Window)
                {
                ((Window)ob).Close();
                }
            }
        }
    }
