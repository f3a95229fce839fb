/*
 * Builds the warehouse case list from DefaultData and keeps only items that have at least one
 * entry in parts_list with the same envelope id. Each kept item becomes a WHCaseItem with
 * alternating row shading, and all rows are appended to CPList. Search then shows or hides those
 * rows in place through each row's own match test, so nothing is rebuilt while searching.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for WHCaseFlow.xaml
    /// </summary>
    public partial class WHCaseFlow : UserControl
    {
        public WHCaseFlow()
        {
            InitializeComponent();
            Generate();
        }
        public void Generate()
        {
            // Each item scans the whole parts list, so the cost grows with the product of the item
            // count and the part count.
            var items = DefaultData.Instance.items.Where(i => DefaultData.Instance.parts_list.Count(p => p.envelope_id == i.Envelope_id) > 0).ToList();
            // Counting starts at 1, so the first row gets the lighter #979797 and the second row
            // the darker #7F7F7F with Line2 shown.
            int idx = 1;

            foreach (var itm in items)
            {
                string bg = "#979797";
                if (idx % 2 == 0)
                {
                    bg = "#7F7F7F";
                }
                WHCaseItem wHCaseItem = new WHCaseItem(itm);
                if (idx % 2 == 0)
                {
                    wHCaseItem.Line2.Visibility = Visibility.Visible;
                }
                // The same colour goes on both the border and the list pad so each row is one
                // solid band.
                wHCaseItem.mBorder.Background = Extensions.ToBrush(bg);
                wHCaseItem.ListPad.Background = Extensions.ToBrush(bg);
                CPList.Children.Add(wHCaseItem);
                idx++;
            }

        }

        public void Search(object data, bool srch)
        {
            foreach (var itm in CPList.Children)
            {
                if (itm is WHCaseItem wHCaseItem)
                {
                    // With srch false every row is shown again regardless of data; otherwise a row
                    // stays visible only when its Search returns true.
                    if(srch)
                        wHCaseItem.Visibility = wHCaseItem.Search(data) ? Visibility.Visible : Visibility.Collapsed;
                    else
                        wHCaseItem.Visibility = Visibility.Visible;
                }
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void SrchText_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
           
        }
    }
}
