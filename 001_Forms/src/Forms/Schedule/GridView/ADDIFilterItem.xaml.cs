/*
 * Runs a borderless dialog that builds a new top-level filter, either a color filter or a choose
 * filter, or edits one that already exists, by adding AND or OR conditions to it. The new-mode
 * constructor creates a fresh filter for the pad type. The edit-mode constructor takes an existing
 * filter and lists the conditions it already has. Each AND or OR press opens AddFilterSet with the
 * shared field dictionary, appends the accepted condition to the filter and adds a FilterListItem
 * row for it. OK writes the color text into a color filter and ends with DialogResult true, and
 * the caller then reads the public filter field.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.Schedule.GridView
{
    /// <summary>
    /// Логика взаимодействия для ADDIFilterItem.xaml
    /// </summary>
    public partial class ADDIFilterItem : Window
    {
        /// <summary>
        /// Result for the caller once ShowDialog returns true; in new mode it stays null when the
        /// pad type matches neither Color nor Choose.
        /// </summary>
        public IFilterItem filter = null;
        private bool isEdit = false;
        private void CloseEvent()
        {
            DialogResult = false;
            this.Close();
        }

        public void MClose()
        {
            DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// Title-bar button handler: the clicked Grid's Tag is parsed as an int, where 1 closes
        /// with a false result, 2 toggles maximized and 3 toggles minimized. A non-Grid sender or
        /// an unparsable Tag gives 0 and does nothing, and any exception, such as from a null Tag,
        /// is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var _tag = 0;
                if (sender is Grid)
                {
                    var _t = 0;
                    var _s = Int32.TryParse(((Grid)sender).Tag.ToString(), out _t);
                    _tag = _t;
                }

                switch (_tag)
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
        /// Only a left press may start DragMove, which lets the borderless window be moved by its
        /// header.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Field key to value dictionary, handed unchanged to every AddFilterSet so it can list the
        /// selectable fields.
        /// </summary>
        private Dictionary<string, object> list = new Dictionary<string, object>();
        /// <summary>
        /// Hex text of the color last picked through the color dialog.
        /// </summary>
        private string color = "#FFF";

        /// <summary>
        /// New mode: a Color pad starts from a fixed default color and shows the color row, while a
        /// Choose pad starts with an empty choose filter.
        /// </summary>
        public ADDIFilterItem(Dictionary<string, object> _list, FilterPadType type)
        {
            InitializeComponent();
            list = _list;
            switch (type)
            {
                case FilterPadType.Color:
                    filter = new ColorFilter("#FFE8E5E5");
                    ColorSet.Visibility = Visibility.Visible;
                    break;
                case FilterPadType.Choose:
                    filter = new ChooseFilter();
                    break;
            }
        }

        /// <summary>
        /// Edit mode: conditions added later go straight into the passed filter instance; the loop
        /// variable named filter is each existing condition, shown as a row, not the field.
        /// </summary>
        public ADDIFilterItem(IFilterItem mFilter, List<IGVFilter> fltrs, Dictionary<string, object> _list, FilterPadType fType)
        {
            InitializeComponent();
            isEdit = true;
            list = _list;
            filter = mFilter;
            switch (fType)
            {
                case FilterPadType.Color:
                    // On a Color pad the passed filter is cast to ColorFilter and its stored color
                    // is shown.
                    SetColor(((ColorFilter)filter).color);
                    ColorSet.Visibility = Visibility.Visible;
                    break;
            }
            foreach (IGVFilter filter in fltrs)
            {
                FilterListItem rand = new FilterListItem(filter);
                FList.Children.Add(rand);
            }
        }

        /// <summary>
        /// With a value, the string is applied to the swatch and the text box, and a string that
        /// ToBrush rejects is ignored by the empty catch. Without a value, the WinForms ColorDialog
        /// opens and its ARGB channels are copied into a WPF brush; cancelling it changes nothing.
        /// </summary>
        public void SetColor(string col = null)
        {
            if (col != null)
            {
                try
                {
                    ColBord.Background = col.ToBrush();
                    ColorVal.Text = col;
                }
                catch
                {
                }
            }
            else
            {

                ColorDialog colorDialog = new ColorDialog();
                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ColBord.Background = new SolidColorBrush(Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B));
                    color = colorDialog.Color.ToHexString();
                    ColorVal.Text = color;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AddFilter(FilterState.AND);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            AddFilter(FilterState.OR);
        }

        /// <summary>
        /// Only an accepted AddFilterSet whose result is an IGVFilter is appended to the filter
        /// with the given state and shown as a row; cancelling changes nothing.
        /// </summary>
        public void AddFilter(FilterState state)
        {
            var addf = new AddFilterSet(list);
            addf.ShowDialog();
            if (addf.DialogResult.HasValue && addf.DialogResult.Value)
            {
                var nFilter = addf.filter;
                if (nFilter is IGVFilter)
                {
                    var _f = (IGVFilter)nFilter;
                    filter.AddFilter(_f, state);
                    FilterListItem rand = new FilterListItem(_f);
                    FList.Children.Add(rand);
                }
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The text box value becomes the filter's color, so both a typed value and one picked
            // in the dialog are kept.
            DialogResult = true;
            if (filter is ColorFilter)
            {
                ((ColorFilter)filter).color = ColorVal.Text;
            }
            Close();
        }

        /// <summary>
        /// Opens the color picker; exceptions from the dialog are swallowed.
        /// </summary>
        private void ColBord_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SetColor();
            }
            catch { }
        }
    }
}
