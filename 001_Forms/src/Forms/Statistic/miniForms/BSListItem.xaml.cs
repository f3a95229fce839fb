/*
 * Shows one row of a two-level buckets statistics list: an insurance row holds a collapsible list
 * of case rows, and each case row is built from a WFItem and its BucketsReportItem. Case rows
 * compute up to three stage durations and a cycle value through HistoryHelper and write them as
 * two-decimal text. Insurance rows then read that text back from their children and combine it.
 * ReCalc runs the same path for new stats and cycle ranges, children first and insurance totals
 * after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Логика взаимодействия для BSListItem.xaml
    /// </summary>
    public partial class BSListItem : UserControl
    {
        //определяем текущий тип строки
        public BSItemType type;

        //кейс, если строка кейса
        public WFItem env;

        //строка отчёта, если кейса
        public BucketsReportItem Blist;

        //конструктор для заголовка
        public BSListItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds an insurance row by looking up ins among the DefaultData insurances for the
        /// header; if no id matches, the header keeps its XAML text. Every entry of list becomes a
        /// case row in the collapsed CList. Restat runs last because it reads the children's
        /// already filled text.
        /// </summary>
        public BSListItem(int ins, Dictionary<WFItem, BucketsReportItem> list, List<KeyValuePair<int, int>> stats,
            KeyValuePair<int, int> cycle)
        {
            InitializeComponent();
            type = BSItemType.Insurance;

            Brdr.Background = "#444141".ToBrush();

            var insinf = DefaultData.Instance.Insurances.FirstOrDefault(i => i.id == ins);
            if (insinf != null) Header.Text = insinf.name.ToUpper();

            CList.Visibility = Visibility.Collapsed;
            foreach (var li in list)
            {
                BSListItem ni = new BSListItem(li.Key, li.Value, stats, cycle);
                CList.Children.Add(ni);
            }

            Restat();
        }

        /// <summary>
        /// Builds a case row. Blist must be set before LoadCase, because LoadCase divides its hours
        /// by the cycle duration.
        /// </summary>
        public BSListItem(WFItem _env, BucketsReportItem list, List<KeyValuePair<int, int>> stats,
            KeyValuePair<int, int> cycle)
        {
            InitializeComponent();
            type = BSItemType.Case;
            env = _env;
            Blist = list;

            // Removing the toggle handler stops case rows from expanding, since they have no child
            // list; the arrow is hidden for the same reason.
            Header.MouseDown -= Polygon_MouseDown;
            Header.Text = env.GetYMMShort();
            TotalHrs.Text = list.hrs.ToString("N2");
            TotalAmnt.Text = list.total.ToString("N2");
            CList.Visibility = Visibility.Collapsed;
            pBtn.Visibility = Visibility.Hidden;

            LoadCase(list, stats, cycle);
        }

        /// <summary>
        /// Case rows recompute from the stored Blist. Insurance rows recalculate each child first
        /// and only then call Restat; in the other order the totals would come from the old child
        /// text.
        /// </summary>
        public void ReCalc(List<KeyValuePair<int, int>> stats, KeyValuePair<int, int> cycle)
        {
            if (type == BSItemType.Case)
            {
                LoadCase(Blist, stats, cycle);
            }

            if (type == BSItemType.Insurance)
            {
                foreach (var ci in CList.Children)
                {
                    if (ci is BSListItem)
                    {
                        var cin = (BSListItem) ci;
                        cin.ReCalc(stats, cycle);
                    }
                }

                Restat();
            }
        }

        /// <summary>
        /// Makes two passes over the child rows. In both passes a child value counts only if it is
        /// positive, and a zero count is replaced by 1, so an empty list gives 0. The first pass
        /// averages Stats1..3: children with 2, blank and 4 give 6 / 2 = 3.00. The second pass
        /// averages Cycle but sums hours and amount.
        /// </summary>
        private void Restat()
        {
            if (type == BSItemType.Insurance)
            {
                for (int i = 1; i < 4; i++)
                {
                    double val = 0;
                    double vcount = 0;
                    foreach (var ci in CList.Children)
                    {
                        if (ci is BSListItem)
                        {
                            var cin = (BSListItem) ci;
                            double d = cin.GetStat(i);
                            if (d > 0)
                            {
                                val += d;
                                vcount++;
                            }
                        }
                    }

                    vcount = vcount == 0 ? 1 : vcount;

                    SetStats(i, val / vcount);
                }

                for (int i = 1; i < 4; i++)
                {
                    double val = 0;
                    double vcount = 0;
                    foreach (var ci in CList.Children)
                    {
                        if (ci is BSListItem)
                        {
                            var cin = (BSListItem) ci;
                            double d = 0;
                            if (i == 1) d = cin.GetCycle();
                            if (i == 2) d = cin.GetHrs();
                            if (i == 3) d = cin.GetAmnt();

                            if (d > 0)
                            {
                                val += d;
                                vcount++;
                            }
                        }
                    }

                    vcount = vcount == 0 ? 1 : vcount;

                    var avg = val / vcount;
                    if (i == 1) Cycle.Text = avg.ToString("N2");
                    if (i == 2) TotalHrs.Text = val.ToString("N2");
                    if (i == 3) TotalAmnt.Text = val.ToString("N2");
                }
            }
        }

        /// <summary>
        /// Fills Stats1..3 in order, one duration per stats pair. SetStats ignores positions past
        /// 3, so a fourth pair is computed but not shown.
        /// </summary>
        private void LoadCase(BucketsReportItem list, List<KeyValuePair<int, int>> stats, KeyValuePair<int, int> cycle)
        {
            int i = 1;
            foreach (KeyValuePair<int, int> st in stats)
            {
                double dur = HistoryHelper.GetdurationDay(list, st.Key, st.Value, env.create_date);
                SetStats(i, dur);
                i++;
            }

            //часы за дни прохода цикла, сумма часов циклов за дни цикла
            double cdur = HistoryHelper.GetdurationCycleDay(list, cycle.Key, cycle.Value, env.create_date);
            // Cycle shows hours per cycle day: 12 hours over a duration of 4 gives 3.00. A zero
            // duration leaves the field blank.
            double avg = cdur == 0 ? 0 : (double) Blist.hrs / cdur;

            Cycle.Text = cdur != 0 ? avg.ToString("N2") : "";
        }

        /// <summary>
        /// Zero is written as an empty string. GetStat reads an empty field as 0, so Restat leaves
        /// zero stages out of its averages.
        /// </summary>
        private void SetStats(int x, double d)
        {
            switch (x)
            {
                case 1:
                    Stats1.Text = d != 0 ? d.ToString("N2") : "";
                    break;
                case 2:
                    Stats2.Text = d != 0 ? d.ToString("N2") : "";
                    break;
                case 3:
                    Stats3.Text = d != 0 ? d.ToString("N2") : "";
                    break;
            }
        }

        /// <summary>
        /// Reads the value back from the displayed text, so the result is rounded to two decimals
        /// by the N2 format. Empty or unparsable text gives 0, and so does any x outside 1..3.
        /// </summary>
        public double GetStat(int x)
        {
            string val = "0";

            if (x == 1) val = Stats1.Text;
            if (x == 2) val = Stats2.Text;
            if (x == 3) val = Stats3.Text;

            double d = 0;
            double.TryParse(val, out d);

            return d;
        }

        /// <summary>
        /// Cycle, hours and amount use the same round trip through the displayed text as GetStat.
        /// </summary>
        public double GetCycle()
        {
            double d = 0;
            double.TryParse(Cycle.Text, out d);

            return d;
        }

        public double GetHrs()
        {
            double d = 0;
            double.TryParse(TotalHrs.Text, out d);

            return d;
        }

        public double GetAmnt()
        {
            double d = 0;
            double.TryParse(TotalAmnt.Text, out d);

            return d;
        }

        /// <summary>
        /// Toggles the child list; the triangle points up while the list is open and down while it
        /// is closed.
        /// </summary>
        private void Polygon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CList.Visibility == Visibility.Collapsed)
            {
                PointCollection p = new PointCollection();
                p.Add(new Point(0, 5));
                p.Add(new Point(5, 0));
                p.Add(new Point(10, 5));

                CList.Visibility = Visibility.Visible;
                pBtn.Points = p;
            }
            else
            {
                PointCollection p = new PointCollection();
                p.Add(new Point(0, 0));
                p.Add(new Point(10, 0));
                p.Add(new Point(5, 5));

                CList.Visibility = Visibility.Collapsed;
                pBtn.Points = p;
            }
        }
    }
}
