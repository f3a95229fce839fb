/*
 * Each row of an estimate list is one of two kinds: a case row showing a header, an optional total
 * and a nested list, or a line row showing one detail's description and labor amount. The row kind
 * is fixed by whichever constructor builds it. SetFilter acts only on case rows: it searches the
 * report's detail lines for the filter terms and rebuilds the nested list from line rows of the
 * matches. It also sums their labor and shows or hides the whole row. Clicking the arrow polygon
 * expands or collapses the nested list.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Interaction logic for ESListItem.xaml
    /// </summary>
    public partial class ESListItem : UserControl
    {
        /// <summary>
        /// Given to both constructors; case rows take their header from it and pass it on to every
        /// line row they create.
        /// </summary>
        public WFItem env;
        /// <summary>
        /// Set only by the case constructor; its DetailList is what SetFilter searches.
        /// </summary>
        public EstReportItem rep;
        /// <summary>
        /// Set only by the line constructor; holds the detail line this row displays.
        /// </summary>
        public DetailItem det;
        public ESItemType Type;

        public ESListItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Case row: starts collapsed with no amount, and its nested list stays empty until
        /// SetFilter fills it.
        /// </summary>
        public ESListItem(WFItem _env, EstReportItem _rep)
        {
            InitializeComponent();

            env = _env;
            rep = _rep;

            Type = ESItemType.Case;
            Header.Text = env.GetYMMShort();
            Brdr.Background = "#444141".ToBrush();
            CList.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Line row: displays one detail and never holds children.
        /// </summary>
        public ESListItem(WFItem _env, DetailItem _det)
        {
            InitializeComponent();

            env = _env;
            det = _det;

            Type = ESItemType.Line;
            LineDesc.Text = det.line_description;
            Amnt.Text = det.labor_amount.ToString("N2");
            CList.Visibility = Visibility.Collapsed;
            // Hidden keeps the arrow's layout space while hiding it, since a line row has nothing
            // to expand.
            pBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Matching is a case-insensitive substring test on line_description, and a line matching
        /// any term counts. An empty term list leaves the row visible with an empty nested list and
        /// blank amount. If the list has terms but none match, for example only blanks, the row is
        /// collapsed.
        /// </summary>
        public void SetFilter(System.Collections.Generic.List<string> s)
        {
            if (Type == ESItemType.Case)
            {
                CList.Children.Clear();
                Amnt.Text = "";

                decimal total = 0;
                var esl = new System.Collections.Generic.List<DetailItem>();

                foreach (var si in s)
                {
                    // Blank or whitespace-only terms are ignored, so they neither match every line
                    // nor hide the row.
                    if (si.Trim() == "") continue;

                    var fl = new System.Collections.Generic.List<DetailItem>();
                    fl = rep.DetailList.Where(i => i.line_description.ToUpper().Contains(si.ToUpper())).ToList();

                    if (fl.Count > 0)
                        foreach (var ei in fl)
                        {
                            // A line matching several terms is listed and summed once: with terms
                            // "brake" and "pad", "Brake pad" is added a single time.
                            if (!esl.Contains(ei))
                                esl.Add(ei);
                        }
                }

                foreach (var i in esl)
                {
                    var itm = new ESListItem(env, i);
                    CList.Children.Add(itm);
                    total += i.labor_amount;
                }

                // Matches open the nested list at once and show the summed labor, e.g. 120.50 and
                // 80 give "200.50".
                if (esl.Count > 0)
                {
                    CList.Visibility = Visibility.Visible;
                    Amnt.Text = total.ToString("N2");
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                }

                // Checked last so an empty filter overrides the collapse from the branch above.
                if (s.Count == 0)
                    this.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Toggles the nested list and redraws the arrow, pointing up when expanded and down when
        /// collapsed.
        /// </summary>
        private void Polygon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CList.Visibility == Visibility.Collapsed)
            {
                PointCollection points = new PointCollection();
                points.Add(new Point(0, 5));
                points.Add(new Point(5, 0));
                points.Add(new Point(10, 5));

                CList.Visibility = Visibility.Visible;
                pBtn.Points = points;
            }
            else
            {
                PointCollection points = new PointCollection();
                points.Add(new Point(0, 0));
                points.Add(new Point(10, 0));
                points.Add(new Point(5, 5));

                CList.Visibility = Visibility.Collapsed;
                pBtn.Points = points;
            }
        }
    }
}
