/*
 * Lets the user choose a storage place by walking the place hierarchy through a chain of combo
 * boxes, and returns the chosen path in the public store field as comma-separated ids. On load the
 * first combo (Main) lists the root places, and the incoming path is reselected level by level.
 * Each selection removes the combos below it and appends a combo of the chosen place's children.
 * OK rebuilds store from the current selections, while Cancel leaves the value that was passed in.
 */
using IxroVio.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for SetPartToPlace.xaml
    /// </summary>
    public partial class SetPartToPlace : Window
    {
        /// <summary>
        /// Holds the comma-separated id path: it is read by Sel on load and overwritten by
        /// ParseStore on OK, so the caller reads the result here after the dialog closes.
        /// </summary>
        public string store = "";
        public SetPartToPlace(string _store, string editData = "")
        {
            InitializeComponent();
            store = _store;
            ParsePlaces();
            _editData = editData;
        }

        private void ParsePlaces()
        {
            string[] s = this.store.Split(',');
        }

        private string _editData = "";

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtOk_Click(object sender, RoutedEventArgs e)
        {
            // Assigned before Close so the caller sees the new path; Cancel skips this step.
            store = ParseStore();
            Close();
        }
        private string ParseStore()
        {
            List<int> ints = new List<int>();
            // Children are walked in panel order, so ids come out root first, e.g. "3,7".
            foreach (object part in this.PlacesList.Children)
            {
                if (part is ComboBox)
                {
                    int t = Helpers.ControlHelper.GetIntTag(((ComboBox)part).SelectedItem);
                    // The "Main" entry has tag 0, so picking it contributes no id.
                    if(t > 0)
                    {
                        ints.Add( t);
                    }
                }
            }
            return String.Join(",", ints);
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Uid "0" makes Main the top of the chain that DeleteChildComb compares against.
            Main.Items.Clear();
            Main.Uid = "0";
            // A tag of 0 marks "Main" as having no parent; SetNewCombo adds no combo for it.
            Label l = new Label() { Foreground = "#FFF".ToBrushColor(), Content = "Main", Tag = 0 };
            Main.Items.Add(l);
            foreach (EstStorePlace item in DefaultData.Instance.StorePlaces)
            {
                if (item.parrent == 0)
                {
                    l = new Label() { Foreground = "#FFF".ToBrushColor(), Content = item.description, Tag = item.id };
                    Main.Items.Add(l);
                }
            }
            // Runs after Main is filled, so the saved path can be matched against its labels.
            Sel();
        }

        /// <summary>
        /// Restores a saved path, e.g. "3,7": selecting 3 in Main raises SelectionChanged, which
        /// appends the children combo; the loop then reaches that combo and selects 7.
        /// </summary>
        private void Sel()
        {
            try
            {
                // Count is reread on every pass, so combos added by selection events during the
                // loop are visited too.
                for (int i = 0; i < this.PlacesList.Children.Count; i++)
                {
                    if (this.PlacesList.Children[i] is ComboBox)
                    {
                        ComboBox com = (ComboBox)this.PlacesList.Children[i];
                        int tag = Helpers.ControlHelper.GetIntTag(com);
                        string[] ids = store.Split(',');
                        foreach (string id in ids)
                        {
                            foreach (var item in com.Items)
                            {
                                if (item is Label)
                                {
                                    Label l = (Label)item;
                                    if (l.Tag != null && l.Tag.ToString() == id.ToString()) com.SelectedItem = l;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Forms.Controls.WMessageBox.Show("Error: " + ex.Message, true, true, false);
            }
        }

        private void Main_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox combo = (ComboBox)sender;
                int selId = Helpers.ControlHelper.GetIntTag(combo.SelectedItem);
                // Clearing the deeper combos first means a changed choice never leaves stale
                // sub-levels below it.
                DeleteChildComb(combo);
                SetNewCombo(selId);
            }
        }

        private void SetNewCombo(int id)
        {
            // Taken before any removal and stored as the new combo's Uid, ranking it after the
            // combos already shown.
            int count = this.PlacesList.Children.Count;
            List<EstStorePlace> list = DefaultData.Instance.StorePlaces.Where(i => i.parrent == id).ToList();
            // Ids of 0 or less add nothing, so choosing "Main" only clears the deeper levels.
            if (id > 0)
            {
                // Removes a combo already tagged with this id, so the same level is not shown
                // twice.
                FoundDelCombo(id);
                if (list.Count > 0)
                {
                    ComboBox c = new ComboBox
                    {
                        Background = "#FF535151".ToBrushColor(),
                        Style = (System.Windows.Style)this.FindResource("NCombo"),
                        Foreground = "#FFF".ToBrushColor(),
                        Margin = new Thickness(0, 5, 0, 0),
                        Tag = id,
                        Uid = count.ToString()
                    };
                    foreach (EstStorePlace item in list)
                    {
                        Label l = new Label() { Foreground = "#FFF".ToBrushColor(), Content = item.description, Tag = item.id };
                        c.Items.Add(l);
                    }
                    // The new combo uses the same handler, so choosing a child can open the next
                    // level.
                    c.SelectionChanged += Main_SelectionChanged;
                    this.PlacesList.Children.Add(c);
                }
            }
        }

        /// <summary>
        /// Removes each combo whose tag equals id, unhooking its handler before it leaves the
        /// panel.
        /// </summary>
        private void FoundDelCombo(int id)
        {
            List<ComboBox> delList = new List<ComboBox>();
            List<int> ids = new List<int>();
            foreach (object part in this.PlacesList.Children)
            {
                if (part is ComboBox)
                {
                    ComboBox part2 = (ComboBox)part;
                    int t = Helpers.ControlHelper.GetIntTag(part);
                    if (t == id || ids.Contains(t))
                    {
                        delList.Add(part2);
                        ids.Add(t);
                    }
                }
            }
            foreach (ComboBox item in delList)
            {
                //Remove event
                item.SelectionChanged -= Main_SelectionChanged;
                PlacesList.Children.Remove(item);
            }
        }

        /// <summary>
        /// Example: with Main at Uid 0 and combos at Uids 1 and 2, count is 3; a change in Main
        /// gives 0 + 1 &lt; 3, so both deeper combos are removed.
        /// </summary>
        private void DeleteChildComb(ComboBox sndr)
        {
            int count = this.PlacesList.Children.Count;
            List<ComboBox> delList = new List<ComboBox>();
            if (Convert.ToInt32(sndr.Uid) + 1 < count)
            {
                foreach (object part in this.PlacesList.Children)
                {
                    if (part is ComboBox)
                    {
                        ComboBox part2 = (ComboBox)part;
                        if (Convert.ToInt32(part2.Uid) > Convert.ToInt32(sndr.Uid)) delList.Add(part2);
                    }
                }
                foreach (ComboBox item in delList)
                {
                    PlacesList.Children.Remove(item);
                }
            }
        }
    }
}
