/*
 * Window that lists payroll exceptions as PEXRow controls, filled either from
 * DefaultData.Instance.pex_items or from a list the caller passes in. Grids in the title area
 * close, maximize or minimize the window according to their numeric Tag, and a left press drags
 * the window. Typing in the search box filters the rows in place by hiding those whose description
 * and name both lack the text. A clear glyph shows while there is search text.
 */
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for PEXListWindow.xaml
    /// </summary>
    public partial class PEXListWindow : Window
    {
       

        private void CloseEvent()
        {
            Close();
        }

        public void MClose()
        {
            Close();
        }

        /// <summary>
        /// Dispatches on the sender Grid's Tag: 1 closes, 2 toggles between maximized and normal,
        /// and 3 toggles between minimized and normal. A sender that is not a Grid, or a Tag that
        /// is not numeric, leaves tag at 0 and does nothing. Any exception, such as one from a null
        /// Tag, is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out int t);
                    tag = t;
                }
                switch (tag)
                {
                    case 1:
                        MClose();
                        break;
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
                        {
                            WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch { }
        }
        /// <summary>
        /// A left double-click toggles between normal and maximized. Every left press, the
        /// double-click included, then starts DragMove, and the left-button check keeps DragMove
        /// from running on other buttons.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }

            }

            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Builds one row per entry in the shared pex_items collection and adds them in collection
        /// order.
        /// </summary>
        public PEXListWindow()
        {
            this.InitializeComponent();
            foreach (var it in DefaultData.Instance.pex_items)
            {
                PEXRow row = new PEXRow(it);
                this.List.Children.Add(row);
            }
        }
        /// <summary>
        /// Works the same as the parameterless constructor but shows only the entries in the given
        /// list.
        /// </summary>
        public PEXListWindow(List<PayRollException> list)
        {
            this.InitializeComponent();
            foreach (var it in list)
            {
                PEXRow row = new PEXRow(it);
                this.List.Children.Add(row);
            }
        }
        private void SrchText_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Shows the clear glyph only while the box has text, then reapplies the filter on every
        /// change.
        /// </summary>
        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            crst.Visibility = srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            SearchExp(srchText.Text);
        }
        /// <summary>
        /// Matching ignores case and surrounding whitespace on both sides, and a row stays if
        /// either its description or its name contains the text. For example, a search for ' fuel'
        /// keeps a row named 'Fuel bonus'. Empty text makes every row visible. Rows that do not
        /// match are Collapsed so they take no space, and children that are not PEXRow are left
        /// untouched.
        /// </summary>
        private void SearchExp(string t)
        {
            foreach (var l in List.Children)
            {
                if (l is PEXRow)
                {
                    PEXRow row = (PEXRow)l;
                    if (string.IsNullOrEmpty(t))
                    {
                        row.Visibility = Visibility.Visible;
                        continue;
                    }
                    else if (row.item.description.ToUpper().Trim().Contains(t.ToUpper().Trim()) ||
                        row.item.name.ToUpper().Trim().Contains(t.ToUpper().Trim())
                        )
                    {
                        row.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        row.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the text raises TextChanged, which hides this glyph and makes every row visible
        /// again.
        /// </summary>
        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText.Text = "";
        }
    }
}
