/*
 * Schedule toolbar that does not act on its controls itself and forwards them to its owner through
 * public delegate fields. Most actions become integer codes on clickBTButton: 1 and 2 from
 * buttons, 10/11 from the month-week toggle, 20, 30/35 from the arrows, 50/51 from the map toggle,
 * and 101 from a date change, which SMapFLow.ClickButton acts on. Two toggle flags, MyChecked and
 * IsMapChecked, each drive a sliding-knob animation and a swap of label colours. The bucket combo
 * is refilled whenever map mode changes, and isLoaded keeps construction-time selection changes
 * from reaching setBucketFilter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Schedule.miniforms;

namespace IxroVio.Forms.Schedule
{
    /// <summary>
    /// Lógica de interacción para SMenu.xaml
    /// </summary>
    public partial class SMenu : UserControl
    {
        /// <summary>
        /// The owner assigns these delegate fields, and handlers call them only when they are set.
        /// </summary>
        public delegate void SearchQuery(object data, bool search);
        public delegate void ArrowClick(object data, bool rigth);
        public delegate void ClickBTButton(int type);

        public SearchQuery srhcQuery;
        public ArrowClick arrowClick;
        public ClickBTButton clickBTButton;
        public delegate void SetGridView();
        public SetGridView setGridView;
        public delegate void SetBtnFilter(bool op, bool comp);
        public SetBtnFilter setBtnFilter;
        /// <summary>
        /// Set true only at the end of the constructor, so the combo selection made by SetBuckets
        /// during construction does not call setBucketFilter.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// While false, the next month-week toggle sends 11; while true, it sends 10.
        /// </summary>
        public bool MyChecked = false;
        public bool IsMapChecked = false;

        public delegate void SetBucketFilter(bool op, int id);
        public SetBucketFilter setBucketFilter;

        /// <summary>
        /// Starts as today and follows the date picker, being updated just before code 101 is sent.
        /// </summary>
        public DateTime MapDate = DateTime.Today;

        public SMenu()
        {
            InitializeComponent();
            SchedFilter sf = new SchedFilter();
            // Routed through SetFilter, which reads setBtnFilter at call time, so an owner can
            // assign setBtnFilter after construction and still receive filter changes.
            sf.setFilter += SetFilter;
            Buttons.Children.Add(sf);
            
            MDate.SelectedDate = DateTime.Today;
            SetBuckets();
            isLoaded = true;
        }

        void SetFilter(bool op, bool comp)
        {
            if (setBtnFilter != null)
                setBtnFilter(op, comp);
        }

        /// <summary>
        /// Does the same as the TextChanged handler: with text present it hides the hdLabel
        /// placeholder and shows the crst clear control, and in both cases it forwards the text
        /// with search set to true.
        /// </summary>
        private void SrchText_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (srchText.Text.Length > 0)
            {
                hdLabel.Visibility = Visibility.Hidden;
                crst.Visibility = Visibility.Visible;
            }
            else
            {
                hdLabel.Visibility = Visibility.Visible;
                crst.Visibility = Visibility.Hidden;
            }

            if (srhcQuery != null)
                srhcQuery(srchText.Text, true);
        }

        /// <summary>
        /// Runs on every edit, so the owner receives the query once per keystroke.
        /// </summary>
        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srchText.Text.Length > 0)
            {
                hdLabel.Visibility = Visibility.Hidden;
                crst.Visibility = Visibility.Visible;
            }
            else
            {
                hdLabel.Visibility = Visibility.Visible;
                crst.Visibility = Visibility.Hidden;
            }

            if (srhcQuery != null)
                srhcQuery(srchText.Text, true);
        }

        /// <summary>
        /// The combo always starts with ALL (status_id -10). Outside calendar mode it adds DROP OFF
        /// (0) and PICK UP (1); in calendar mode it adds one upper-cased entry per StatusConfig
        /// item. Every Tag is a StatusItem, which the cast in BucketsCombo_SelectionChanged relies
        /// on.
        /// </summary>
        void SetBuckets(bool calendar = false)
        {
            // Clearing can leave no selected item; BucketsCombo_SelectionChanged skips that case
            // through its null check.
            BucketsCombo.Items.Clear();

            BucketsCombo.Items.Add(new Label()
            {
                Foreground = "#FFF".ToBrush(),
                Content = "ALL",
                Tag = new Data.StatusItem() { status_id = -10 }
            });

            if (!calendar)
            {
                BucketsCombo.Items.Add(new Label()
                {
                    Foreground = "#FFF".ToBrush(),
                    Content = "DROP OFF",
                    Tag = new Data.StatusItem() { status_id = 0 }
                });

                BucketsCombo.Items.Add(new Label()
                {
                    Foreground = "#FFF".ToBrush(),
                    Content = "PICK UP",
                    Tag = new Data.StatusItem() { status_id = 1 }
                });
            }
            else
            {
                foreach (Data.StatusItem i in Data.StatusConfig.Instance.List)
                {
                    BucketsCombo.Items.Add(new Label()
                    {
                        Foreground = "#FFF".ToBrush(),
                        Content = i.Name.ToUpper(),
                        Tag = i
                    });
                }
            }

            // After construction this selection raises setBucketFilter(true, -10), so each change
            // of mode resets the filter to ALL.
            BucketsCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// MyChecked is forced to false so the toggle always flips it to true and sends 11,
        /// whatever the prior state. Passing null event args works because the handler never reads
        /// them.
        /// </summary>
        public void SetToggleWeek()
        {
            MyChecked = false;
            MonthWeekToggle_MouseDown(this, null);
           
        }

        /// <summary>
        /// Clears the search and sends the empty text with search set to false, unlike typing.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText.Text = "";
            if (srhcQuery != null)
                srhcQuery(srchText.Text, false);
        }

        /// <summary>
        /// The left arrow sends arrowClick(false) and then code 35; the right arrow sends true and
        /// then 30.
        /// </summary>
        private void LefttArr_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (arrowClick != null)
                arrowClick(this, false);

            clickBTButton(35);
        }

        private void RightArr_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (arrowClick != null)
                arrowClick(this, true);

            clickBTButton(30);
        }

        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (clickBTButton != null)
                clickBTButton(1);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (clickBTButton != null)
                clickBTButton(2);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (setGridView != null)
                setGridView();
        }
        private void OnlyMyBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Flips MyChecked, sending 11 when it becomes true and 10 when it becomes false. The knob
        /// then slides over 0.3 s to a left margin of 25 when checked or -25 when not, and the two
        /// labels swap foregrounds.
        /// </summary>
        private void MonthWeekToggle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!MyChecked)
            {
                MyChecked = true;
                if (clickBTButton != null)
                    clickBTButton(11);
            }
            else
            {
                MyChecked = false;
                if (clickBTButton != null)
                    clickBTButton(10);
            }


            ThicknessAnimation movetolft = new ThicknessAnimation(new Thickness(25, 0, 0, 0), TimeSpan.FromSeconds(0.3));
            ThicknessAnimation movetorgt = new ThicknessAnimation(new Thickness(-25, 0, 0, 0), TimeSpan.FromSeconds(0.3));
            if (MyChecked)
            {
                elips.BeginAnimation(Label.MarginProperty, movetolft);
                LMWm.Foreground = "#FFF".ToBrush();
                LMWw.Foreground = "#017FFB".ToBrush();
            }
            else
            {
                elips.BeginAnimation(Label.MarginProperty, movetorgt);
                LMWw.Foreground = "#FFF".ToBrush();
                LMWm.Foreground = "#017FFB".ToBrush();

            }
            
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // SWFlow's static offsets are set before code 20 is sent, so they are already in place
            // when the owner handles it.
            SWFlow.rightAdd = 1;
            SWFlow.leftAdd = 0;
            if (clickBTButton != null)
            {
                clickBTButton(20);
            }
        }

        /// <summary>
        /// Turning map mode on sends 51, fills the buckets from StatusConfig, shows MapButtons1 and
        /// collapses CalendarStaffToggle; turning it off reverses each step with 50. The code is
        /// sent before SetBuckets, so the owner handles the mode change before the bucket reset
        /// sends setBucketFilter(true, -10).
        /// </summary>
        private void MapMonthWeekToggle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsMapChecked)
            {
                IsMapChecked = true;

                if (clickBTButton != null)
                    clickBTButton(51);

                SetBuckets(true);
            }
            else
            {
                IsMapChecked = false;

                if (clickBTButton != null)
                    clickBTButton(50);

                SetBuckets();
            }

            ThicknessAnimation movetolft = new ThicknessAnimation(new Thickness(25, 0, 0, 0), TimeSpan.FromSeconds(0.3));
            ThicknessAnimation movetorgt = new ThicknessAnimation(new Thickness(-25, 0, 0, 0), TimeSpan.FromSeconds(0.3));

            if (IsMapChecked)
            {
                Melips.BeginAnimation(Label.MarginProperty, movetolft);
                MLMWm.Foreground = "#FFF".ToBrush();
                MLMWw.Foreground = "#017FFB".ToBrush();

                MapButtons1.Visibility = Visibility.Visible;
                CalendarStaffToggle.Visibility = Visibility.Collapsed;
            }
            else
            {
                Melips.BeginAnimation(Label.MarginProperty, movetorgt);
                MLMWw.Foreground = "#FFF".ToBrush();
                MLMWm.Foreground = "#017FFB".ToBrush();

                MapButtons1.Visibility = Visibility.Collapsed;
                CalendarStaffToggle.Visibility = Visibility.Visible;
            }
        }
        private void CalMonthWeekToggle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            NewSchedulingWindow newScheduling = new NewSchedulingWindow();
            // ShowDialog blocks this handler until the new-scheduling window closes.
            newScheduling.ShowDialog();
        }

        private void MDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared picker sends nothing, and MapDate keeps its last date.
            if (!MDate.SelectedDate.HasValue)
                return;

            MapDate = MDate.SelectedDate.Value;

            if (clickBTButton != null)
                clickBTButton(101);
        }

        private void BucketsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isLoaded)
                return;

            if (BucketsCombo.SelectedItem != null)
            {
                // The Tag is always a StatusItem from SetBuckets, so ALL sends -10 and PICK UP
                // sends 1, always with true as the first argument.
                Data.StatusItem si = (Data.StatusItem)((Label)BucketsCombo.SelectedItem).Tag;
                if (setBucketFilter != null)
                    setBucketFilter(true, si.status_id);
            }
        }
    }
}
