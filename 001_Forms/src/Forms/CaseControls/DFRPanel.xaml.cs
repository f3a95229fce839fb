/*
 * Draws three bars with their labels: a time bar filled to timePercent of its track, a green bar
 * comparing green hours with goal, and an orange bar showing orange's share of orange plus rest.
 * Values come in through the full constructor or Update, which also copy green, orange and rest
 * into the tmp_ fields; UpdateTmp swaps in other values for display and UpdateTmpBack restores
 * them from those copies. SetLines runs the three bar methods, and each bar method then fills its
 * labels. Every UI change is queued on the Dispatcher because the bars are sized from ActualWidth,
 * which has a value only after layout.
 */
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for DFRPanel.xaml
    /// </summary>
    public partial class DFRPanel : UserControl
    {
        /// <summary>
        /// Target hours; green is measured against it, and a goal of 0 is treated as 1 when
        /// dividing.
        /// </summary>
        public double goal { get; set; }
        public bool IsTmp { get; set; }
        public double green { get; set; }
        public double orange { get; set; }
        public double rest { get; set; }
        public double timePercent { get; set; }
        /// <summary>
        /// Copies of the last values given to the constructor or Update, so UpdateTmpBack can undo
        /// UpdateTmp.
        /// </summary>
        public double tmp_green { get; set; }
        public double tmp_orange { get; set; }
        public double tmp_rest { get; set; }
        /// <summary>
        /// Fraction for the second green bar (GreenLinePrec), capped at 1 when sizing it and shown
        /// times 100 as a percent.
        /// </summary>
        public double prec_h { get; set; }

        /// <summary>
        /// Set by SetGreenLine when green is more than goal, which switches the green bar into the
        /// mode that shows only the excess.
        /// </summary>
        public bool over;
        /// <summary>
        /// Item count and amount shown in WIPCNT and WIPCOR; WCOR is shown as "$" plus two
        /// decimals.
        /// </summary>
        public int WCNT;
        public double WCOR;
        public DFRPanel()
        {
            InitializeComponent();
        }

        public DFRPanel(double goal, double green, double orange, double rest, double timePercent, int wcnt, double wcor, double prlhours)
        {
            InitializeComponent();
            this.goal = goal;
            this.green = green;
            this.orange = orange;
            this.rest = rest;
            this.timePercent = timePercent;
            tmp_green = green;
            tmp_orange = orange;
            tmp_rest = rest;
            prec_h = prlhours;
            WCNT = wcnt;
            WCOR = wcor;
        }

        /// <summary>
        /// Replaces every value and the tmp_ copies, then redraws with update set, so each bar
        /// animates from its current width instead of from 0.
        /// </summary>
        public void Update(double goal, double green, double orange, double rest, double timePercent, int wcnt, double wcor, double prlhours)
        {
            InitializeComponent();
            this.goal = goal;
            this.green = green;
            this.orange = orange;
            this.rest = rest;
            this.timePercent = timePercent;
            tmp_green = green;
            tmp_orange = orange;
            tmp_rest = rest;
            prec_h = prlhours;
            WCNT = wcnt;
            WCOR = wcor;
            SetLines(true);
        }

        /// <summary>
        /// Changes only the displayed green, orange and rest; goal, timePercent and the tmp_ copies
        /// stay as they are.
        /// </summary>
        public void UpdateTmp(double green, double orange, double rest)
        {
            InitializeComponent();
            IsTmp = true;
            this.green = green;
            this.orange = orange;
            this.rest = rest;
            SetLines(true);
        }

        public void UpdateTmpBack()
        {
            InitializeComponent();
            IsTmp = false;
            green = tmp_green;
            orange = tmp_orange;
            rest = tmp_rest;
            SetLines(true);
        }


        /// <summary>
        /// update is passed to the green and orange bars only; when it is false their animations
        /// start at width 0.
        /// </summary>
        public void SetLines(bool update = false)
        {
            try
            {
                SetTimeLine();
                SetGreenLine(update);
                SetOrangeLine(update);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the dark line to timePercent of the full line's width, capped at full width from
        /// 100 up; for example 40 on a 300 px track gives 120 px.
        /// </summary>
        public async void SetTimeLine()
        {
            if (timePercent >= 100)
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var width = TimeLineFullLine.ActualWidth;
                    TimeLineDarkLine.Width = width;
                    WIPCNT.Text = WCNT.ToString();
                    WIPCOR.Text = "$" + WCOR.ToString("F2");
                }));
            }
            else
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var width = TimeLineFullLine.ActualWidth;
                    TimeLineDarkLine.Width = timePercent / 100 * width;
                }));


            }
            // The count and amount are written whatever the branch.
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                WIPCNT.Text = WCNT.ToString();
                WIPCOR.Text = "$" + WCOR.ToString("F2");
            })); ;
        }

        public async void SetOrangeLine(bool update = false)
        {

            // dif is orange's share of orange plus rest; for example orange 3 and rest 1 give
            // 0.75. A sum of 0 counts as full when orange is positive and as empty otherwise.
            var sum = orange + rest;
            double dif = 0;
            double w = 0;
            double acwidth = 0;
            if (sum == 0)
            {
                dif = orange > 0 ? 1 : 0;
            }
            else
            {
                dif = orange / sum;
            }



            // At a full share the bar stops 20 px short of the track, the track takes the bar's
            // colour and OrangeGrid spans the whole track.
            if (dif >= 1)
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    double width = 0;
                    // When redrawing, the animation starts from the bar's current Width so it
                    // moves from where it is.
                    if (update)
                        width = OrangeLine.Width;

                    w = OrangeFullLine.ActualWidth;
                    acwidth = w - 20;
                    var animation = new DoubleAnimation(width, w - 20, new Duration(TimeSpan.FromMilliseconds(900)));
                    OrangeLine.BeginAnimation(WidthProperty, animation);
                    OrangeFullLine.Background = OrangeLine.Background;
                    OrangeGrid.Width = Math.Abs(w);

                }));
            }
            else
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    double width = 0;
                    if (update)
                        width = OrangeLine.Width;

                    w = OrangeFullLine.ActualWidth;
                    // Continuing the example, a 200 px track gives a 150 px bar and a 50 px
                    // OrangeGrid for the remainder.
                    acwidth = w * dif;
                    var animation = new DoubleAnimation(width, w * dif, new Duration(TimeSpan.FromMilliseconds(900)));
                    OrangeLine.BeginAnimation(WidthProperty, animation);
                    OrangeFullLine.Background = "#E2B288".ToBrush();
                    OrangeGrid.Width = Math.Abs(w - (w * dif));
                }));
            }
            // Awaiting the dispatcher operation lets the queued action finish first, so acwidth
            // holds the width set inside it.
            SetOrangeLabel(acwidth);
        }

        public async void SetGreenLine(bool update = false)
        {
            // Example: goal 40 and green 50 give 1.25; over is set and dif drops to 0.25, so on a
            // 400 px track the bar is 100 px and shows only the part above goal.
            var dif = (green / (goal != 0 ? goal : 1));
            double w = 0;
            var gdif = prec_h * 100;

            if (dif > 1)
            {
                over = true;
                dif -= 1;
            }
            else
            {
                over = false;
            }


            if (over)
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    double width = 0;
                    if (update)
                        width = GreenLine.Width;

                    w = GreenFullLine.ActualWidth;
                    var animation = new DoubleAnimation(width, w * dif, new Duration(TimeSpan.FromMilliseconds(900)));
                    GreenLine.BeginAnimation(WidthProperty, animation);
                    GreenFullLine.Background = "#1D7342".ToBrush();
                    GreenLine.Background = "#1C4E31".ToBrush();
                    GreenPercent.Margin = new Thickness(w * dif, -15, 0, 0);
                    GoalRightHoursLabelPrec.Content = gdif.ToString("F0") + "%";
                    GoalGrid.Width = Math.Abs(w - (w * dif));
                    // Clears any running animation on GreenLinePrec; a held animation value would
                    // otherwise override the width set directly below.
                    GreenLinePrec.BeginAnimation(WidthProperty, null);
                    // prec_h is capped at 1, so this bar never goes past the full track.
                    if (prec_h > 1)
                        GreenLinePrec.Width = Math.Abs(w);
                    else
                        GreenLinePrec.Width = Math.Abs((w * prec_h));
                }));
            }
            else
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    double width = 0;
                    double wideabspr = 0;
                    if (update)
                        width = GreenLine.Width;
                    if (update)
                        wideabspr = GreenLinePrec.Width;


                    w = GreenFullLine.ActualWidth;
                    var animation = new DoubleAnimation(width, w * dif, new Duration(TimeSpan.FromMilliseconds(900)));
                    GreenLine.BeginAnimation(WidthProperty, animation);
                    GreenLine.Background = "#1D7342".ToBrush();
                    GreenFullLine.Background = "#D9D9D9".ToBrush();
                    // Outside over mode the percent label sits 15 px left of the bar's end; in
                    // over mode it starts at the end.
                    GreenPercent.Margin = new Thickness((w * dif) - 15, -15, 0, 0);
                    GoalGrid.Width = Math.Abs(w - (w * dif));
                    GoalRightHoursLabelPrec.Content = gdif.ToString("F0") + "%";
                    // Same cap of 1 as in over mode, but here the width is animated from its
                    // current value.
                    if (prec_h > 1)
                    {
                        var animationPrec = new DoubleAnimation(wideabspr, w, new Duration(TimeSpan.FromMilliseconds(900)));
                        GreenLinePrec.BeginAnimation(WidthProperty, animationPrec);
                    }
                    else
                    {
                        var animationPrec = new DoubleAnimation(wideabspr, w * prec_h, new Duration(TimeSpan.FromMilliseconds(900)));
                        GreenLinePrec.BeginAnimation(WidthProperty, animationPrec);
                    }
                }));
            }
            // w was set inside the awaited action, so this is the green bar's final pixel width.
            SetGreenLabel(w * dif);
        }

        public void SetGreenLabel(double gwidth)
        {
            // Percent of goal; above 100 only the excess is kept, so green 50 with goal 40 gives
            // 125, then 25, shown as "+25.0%".
            var z = (green / (goal > 0 ? goal : 1)) * 100;

            if (z > 100)
                z -= 100;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Over goal, the hour labels show the surplus (for example "+10.00 hrs") and the
                // goal labels read ACHIEVED; otherwise they show hours done and hours left.
                if (green > goal)
                {
                    GreenCenterLabel.Content = "+" + (green - goal).ToString("F2") + " hrs";
                    GreenRightLabel.Content = "+" + (green - goal).ToString("F2") + " hrs";
                    GoalCenterLabel.Content = "ACHIEVED";
                    GoalLeftLabel.Content = "ACHIEVED";
                    GoalCenterLabel.Foreground = "#FFF".ToBrush();
                    GoalLeftLabel.Foreground = "#FFF".ToBrush();
                    GreenPercent.Foreground = "#1D7342".ToBrush();
                    GreenPercent.Content = "+" + z.ToString("F1") + "%";
                }
                else
                {
                    GreenCenterLabel.Content = green.ToString("F2") + " hrs";
                    GreenRightLabel.Content = green.ToString("F2") + " hrs";
                    GoalCenterLabel.Content = (goal - green).ToString("F2") + " hrs left";
                    GoalLeftLabel.Content = (goal - green).ToString("F2") + " hrs left";
                    GoalCenterLabel.Foreground = "#333".ToBrush();
                    GoalLeftLabel.Foreground = "#333".ToBrush();
                    GreenPercent.Foreground = "#D9D9D9".ToBrush();
                    GreenPercent.Content = z.ToString("F1") + "%";
                }
                GoalRightHoursLabel.Content = goal.ToString("F2") + " hrs";

                // If less than 110 px of track is left to the right of the bar, the left-aligned
                // goal label is used instead of the centred one.
                if (GreenFullLine.ActualWidth - gwidth < 110)
                {
                    GoalLeftLabel.Visibility = Visibility.Visible;
                    GoalCenterLabel.Visibility = Visibility.Hidden;
                }
                else
                {
                    GoalLeftLabel.Visibility = Visibility.Hidden;
                    GoalCenterLabel.Visibility = Visibility.Visible;
                }

                // A bar narrower than 110 px shows its hours in the label outside it instead of
                // the centred one.
                if (gwidth < 110)
                {
                    GreenRightLabel.Visibility = Visibility.Visible;
                    GreenCenterLabel.Visibility = Visibility.Hidden;
                }
                else
                {
                    GreenRightLabel.Visibility = Visibility.Hidden;
                    GreenCenterLabel.Visibility = Visibility.Visible;
                }
            }));
        }

        /// <summary>
        /// owidth is the orange bar's pixel width; the same 110 px rule as SetGreenLabel picks
        /// between the centred and side labels for orange and rest.
        /// </summary>
        public void SetOrangeLabel(double owidth)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                OrangeCenterLabel.Content = orange.ToString("F2") + " hrs";
                OrangeRightLabel.Content = orange.ToString("F2") + " hrs";
                RestCenterLabel.Content = rest.ToString("F2") + " hrs";
                RestLeftLabel.Content = rest.ToString("F2") + " hrs";
                OrangeFullLabel.Content = (orange + rest).ToString("F2") + " hrs";

                if (OrangeFullLine.ActualWidth - owidth < 110)
                {
                    RestLeftLabel.Visibility = Visibility.Visible;
                    RestCenterLabel.Visibility = Visibility.Hidden;
                }
                else
                {
                    RestLeftLabel.Visibility = Visibility.Hidden;
                    RestCenterLabel.Visibility = Visibility.Visible;
                }


                if (owidth < 110)
                {
                    OrangeRightLabel.Visibility = Visibility.Visible;
                    OrangeCenterLabel.Visibility = Visibility.Hidden;
                }
                else
                {
                    OrangeRightLabel.Visibility = Visibility.Hidden;
                    OrangeCenterLabel.Visibility = Visibility.Visible;
                }
            }));
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from this control and, if the result is a WFlow, calls its ShowHideDFR.
            var t_wflow = ControlHelper.GetParrentObj(this, nameof(WFlow));
            if (t_wflow is WFlow)
            {
                (t_wflow as WFlow).ShowHideDFR();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after layout so ActualWidth has values; update is false, so the bars grow from
            // 0.
            SetLines();
        }

        /// <summary>
        /// Writes whole hours into the secondary goal labels. SetGreenLine writes a percent to
        /// GoalRightHoursLabelPrec, so that label shows whichever of the two ran last.
        /// </summary>
        public void SetPayblHour(System.Collections.Generic.KeyValuePair<double, double> gprlk)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GoalCenterLabelPrec.Content = gprlk.Key.ToString("F0") + " hrs";
                GoalRightHoursLabelPrec.Content = gprlk.Value.ToString("F0") + " hrs";
            }));
        }
    }
}
