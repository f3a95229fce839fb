/*
 * Runs a modal dialog that builds one filter condition. The Field list is filled from the
 * dictionary keys: each label shows a display name from FieldDictionary and keeps the raw key in
 * its Tag. The Type index picks a number, text or date condition, and the Act selection sets the
 * comparison kind, showing the second-value block only for the two range kinds. Apply builds the
 * matching condition into the public filter field and ends with DialogResult true, which is what
 * ADDIFilterItem checks before reading it.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IxroVio.Forms.Schedule.GridView
{
    /// <summary>
    /// Логика взаимодействия для AddFilterSet.xaml
    /// </summary>
    public partial class AddFilterSet : Window
    {
        /// <summary>
        /// Comparison kind taken from Act; it keeps the enum's default value until Act changes
        /// after loading.
        /// </summary>
        private GridFilterType GType;
        /// <summary>
        /// Built condition read by the caller; it stays null when the Type index is outside 0 to 2.
        /// </summary>
        public object filter = null;
        /// <summary>
        /// False while the window and its field list are being built, so selection events raised in
        /// that time are ignored by the handlers.
        /// </summary>
        private bool isLoad = false;
        public AddFilterSet(Dictionary<string, object> list)
        {
            InitializeComponent();
            foreach (KeyValuePair<string, object> keyValue in list)
            {
                // Tag holds the raw key that the condition stores; Content shows the readable name
                // in white.
                Label rand = new Label() { Tag = keyValue.Key, Content = FieldDictionary.GetFieldName(keyValue.Key), Foreground = "#FFF".ToBrush() };
                Field.Items.Add(rand);
            }
            isLoad = true;
        }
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
        /// Title-bar button handler: the Grid's Tag is parsed as 1 to close with a false result, 2
        /// to toggle maximized or 3 to toggle minimized; anything else does nothing and exceptions
        /// are swallowed.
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
        /// Only a left press starts DragMove for the borderless window.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Apply: the field key comes from the selected label, or "none" when nothing is selected,
        /// and the number is parsed from TextVal, so "abc" gives 0.0. The second value is passed
        /// only when its block is visible and is otherwise null.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var _field = Field.SelectedItem is Label ? ((Label)Field.SelectedItem).Tag.ToString() : "none";
            var _valf = 0.0;
            var _sss = Double.TryParse(TextVal.Text, out _valf);
            var _thanVal = ThanBlock.Visibility == Visibility.Visible ? ThanVal.Text : null;
            // Index 0 builds a number condition, 1 a text condition and 2 a date condition, with
            // the date falling back to today when none is picked.
            switch (Type.SelectedIndex)
            {
                case 0:
                    filter = new NumFIlter(_field, _valf, GType, _thanVal);
                    break;
                case 1:
                    filter = new StrFIlter(_field, TextVal.Text, GType, _thanVal);
                    break;
                case 2:
                    filter = new DateFilter(_field, DateVal.SelectedDate.HasValue ? DateVal.SelectedDate.Value : DateTime.Today, GType, _thanVal);
                    break;
            }
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            DialogResult = true;
        }

        /// <summary>
        /// Only index 2 swaps the text box for the date picker; every other index, including -1,
        /// keeps the text box.
        /// </summary>
        private void Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isLoad) { return; }
            switch (Type.SelectedIndex)
            {
                case 0:
                    DateVal.Visibility = Visibility.Collapsed;
                    TextVal.Visibility = Visibility.Visible;
                    break;
                case 1:
                    DateVal.Visibility = Visibility.Collapsed;
                    TextVal.Visibility = Visibility.Visible;
                    break;
                case 2:
                    DateVal.Visibility = Visibility.Visible;
                    TextVal.Visibility = Visibility.Collapsed;
                    break;
                default:
                    DateVal.Visibility = Visibility.Collapsed;
                    TextVal.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// The selected label's Tag is parsed as an int and cast to GridFilterType, so an
        /// unparsable Tag gives the kind with value 0. A selection that is not a Label leaves GType
        /// unchanged.
        /// </summary>
        private void Act_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isLoad)
            {
                return;
            }
            if (Act.SelectedItem is Label)
            {
                var xxx = 0;
                int.TryParse(((Label)Act.SelectedItem).Tag.ToString(), out xxx);
                GType = (GridFilterType)xxx;
            }
            switch (GType)
            {
                case GridFilterType.CONTAIN:
                    ThanBlock.Visibility = Visibility.Collapsed;
                    break;
                case GridFilterType.EQUALLY:
                    ThanBlock.Visibility = Visibility.Collapsed;
                    break;
                case GridFilterType.EQUALLY_WREGISTER:
                    ThanBlock.Visibility = Visibility.Collapsed;
                    break;
                case GridFilterType.LESS:
                    ThanBlock.Visibility = Visibility.Collapsed;
                    break;
                case GridFilterType.MORE:
                    ThanBlock.Visibility = Visibility.Collapsed;
                    break;
                case GridFilterType.NOT_CONTAIN:
                    ThanBlock.Visibility = Visibility.Collapsed;
                    break;
                case GridFilterType.NOT_EQUALLY:
                    ThanBlock.Visibility = Visibility.Collapsed;
                    break;
                // Only MORE_THEN and LESS_THAN need a second bound, so only they show ThanBlock.
                case GridFilterType.MORE_THEN:
                    ThanBlock.Visibility = Visibility.Visible;
                    break;
                case GridFilterType.LESS_THAN:
                    ThanBlock.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void Field_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }
    }
}
