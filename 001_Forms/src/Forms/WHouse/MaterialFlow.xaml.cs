/*
 * Lists warehouse items as WHMaterialRow controls in DTable, showing materials or parts according
 * to the constructor flag. Load fetches items into listl, skips those whose IS_PART flag equals
 * is_m, and in the parts view switches toolbar buttons and fills the StorePlace combo. The search
 * box and the store-place filter then show or hide rows in place without removing them. Items
 * saved elsewhere arrive through WFEventManager as extra rows.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.WHouse.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using static IxroVio.Data.Extensions;
using static IxroVio.EvenManager.WFEventManager;
using static IxroVio.Helpers.ControlHelper;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for MaterialFlow.xaml
    /// </summary>
    public partial class MaterialFlow : UserControl
    {
        /// <summary>
        /// This is the cached result of the last fetch, which Load reuses when not_load is true.
        /// </summary>
        List<WHMaterialItem> listl = new List<WHMaterialItem>();
        WFEventManager _events = WFEventManager.Instance;
        /// <summary>
        /// The constructor sets this last, and until then both selection handlers return early.
        /// </summary>
        bool FisLoaded = false;
        bool is_m;
        public MaterialFlow(bool is_material = false)
        {
            InitializeComponent();
            this.is_m = is_material;
            Load(is_material);
            _events.RiseAction += RiseEvent;
            FisLoaded = true;
        }

        /// <summary>
        /// Only MaterialsDBSaved with a WHMaterialItem payload is handled. The row is built through
        /// the dispatcher so it lands on the UI thread, and it is appended without Load's IS_PART
        /// filter or the store-place check.
        /// </summary>
        public void RiseEvent(object sender, Events ev, object data)
        {
            if (ev == Events.MaterialsDBSaved)
            {
                if (data is WHMaterialItem)
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        WHMaterialRow rw = new WHMaterialRow((WHMaterialItem)data);
                        DTable.Children.Add(rw);
                    }));
            }
        }



        private async void Load(bool is_material, bool not_load = false)
        {
            SetLoader(1);
            if (!not_load) listl = await DataReader.GetWHMaterials(true);
            var list = listl;

            DTable.Children.Clear();

            foreach (var s in list)
            {

                // An item is kept only when its IS_PART flag differs from is_m, so the materials
                // view shows non-parts and the parts view shows parts.
                s.GetBoolData(WHMaterialItemVars.IS_PART, out bool is_part);
                if (is_m == is_part)
                    continue;

                WHMaterialRow s1 = new WHMaterialRow(s,!is_m);
                DTable.Children.Add(s1);
            }
            // This tests the parameter, not is_m, so TypeSel_SelectionChanged's Load(true) leaves
            // the store-place combo and buttons alone even in the parts view.
            if (!is_material)
                LoadStorePlaces();
            SetLoader(0);
        }

        private void LoadStorePlaces()
        { 
            StorePlace.Visibility = Visibility.Visible;
            ListStorePLaces.Visibility = Visibility.Visible;

            ListMaterials.Visibility = Visibility.Collapsed;
            AddInvMaterials.Visibility = Visibility.Collapsed;

            btn_part.Visibility = Visibility.Visible;
            btn_srchpart.Visibility = Visibility.Visible;

            // Tag 0 marks the All entry, which CheckStoreId matches to every item. Clearing the
            // items first stops repeated loads from duplicating entries. Selecting this entry
            // fires StorePlace_SelectionChanged, which after construction shows every row.
            Label l = new Label();
            l.Foreground = "#FFF".ToBrushColor();
            l.Content = "All";
            l.Tag = 0;
            StorePlace.Items.Clear();
            StorePlace.Items.Add(l);
            StorePlace.SelectedItem = l;


            // Each further entry carries its store place id in Tag, which
            // StorePlace_SelectionChanged reads back.
            foreach (EstStorePlace place in DefaultData.Instance.StorePlaces)
            {
                l = new Label();
                l.Foreground = "#FFF".ToBrushColor();
                l.Content = place.description;
                l.Tag = place.id;
                StorePlace.Items.Add(l);
            }
        }

        /// <summary>
        /// Passing 1 shows the loader and any other value clears it. Join returns once the change
        /// is queued with BeginInvoke, not once the panel has changed.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                System.Threading.Thread companyListThread = new System.Threading.Thread(delegate ()
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Controls.Loader tb = new Controls.Loader();
                        Loader.Children.Add(tb);

                    }));
                });
                companyListThread.Start();
                companyListThread.Join();
            }
            else
            {
                System.Threading.Thread companyListThread = new System.Threading.Thread(delegate ()
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();

                    }));
                });
                companyListThread.Start();
                companyListThread.Join();
            }

        }

        private void StackPanel_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Wheel delta is positive when scrolling up, so one notch of 120 lowers the offset by
            // 120 and moves the view up.
            mScroll.ScrollToVerticalOffset(mScroll.VerticalOffset - e.Delta);
        }

        private void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ListMaterials_Click(object sender, RoutedEventArgs e)
        {
            WHMaterialWindow win = new WHMaterialWindow(false);
            win.Show();
        }

        

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = srchText.Text.Trim().ToUpper();
            // This compares the untrimmed text, so input of only spaces takes the other branch
            // with an empty search string, which matches any non-null label.
            if (srchText.Text == "")
            {
                hdLabel.Content = "Start typing for search";
                foreach (var ui in DTable.Children)
                {
                    if (ui is WHMaterialRow)
                    {
                        WHMaterialRow stg = (WHMaterialRow)ui;
                        stg.Visibility = Visibility.Visible;
                    }
                }


            }
            else
            {
                hdLabel.Content = "";
                foreach (var ui in DTable.Children)
                {
                    if (ui is WHMaterialRow)
                    {
                        WHMaterialRow stg = (WHMaterialRow)ui;
                        // The && binds tighter than ||, so each null check guards only its own
                        // Contains. A row stays visible if its name, id or extra info holds the
                        // text, ignoring case.
                        if (stg.Name.Content != null && stg.Name.Content.ToString().ToUpper().Contains(searchText) ||
                            stg.Id != null && stg.Id.Content.ToString().ToUpper().Contains(searchText) ||
                            stg.AddInfo.Content != null && stg.AddInfo.Content.ToString().ToUpper().Contains(searchText))
                        {
                            stg.Visibility = Visibility.Visible;
                        }

                        else
                        {
                            stg.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        private void crst_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AddWHMaterialItem add = new AddWHMaterialItem(true);
            add.ShowDialog();
        }

        private void LoadBtn_Click(object sender, RoutedEventArgs e)
        {
            // This reloads from the server with is_m, so the store-place list is rebuilt only in
            // the parts view.
            if (is_m)
                Load(true);
            else 
                Load(false);
        }

        private void TypeSel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!FisLoaded) return;
            Load(true);
        }

        private void ListStorePLaces_Click(object sender, RoutedEventArgs e)
        {
            StorePlacesListWindow win = new StorePlacesListWindow();
            win.Show();
        }

        private void StorePlace_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!FisLoaded || StorePlace.SelectedItem == null) return;
            // The tag is 0 for All, or a store place id.
            int x = StorePlace.SelectedItem.GetIntTag();

            SortByPlace(x);
        }
        private void SortByPlace(int x)
        {
            
            // Setting visibility here overrides any text-search filtering, and rows whose item is
            // null keep their current state.
            foreach (var ui in DTable.Children)
            {
                if (ui is WHMaterialRow)
                {
                    WHMaterialRow stg = (WHMaterialRow)ui;
                    if (stg.item != null)
                    {
                        if (CheckStoreId(stg.item, x))
                            stg.Visibility = Visibility.Visible;
                        else
                            stg.Visibility = Visibility.Collapsed;
                    }   
                }
            }
        }
        /// <summary>
        /// STORE_IN holds comma-separated ids matched as whole tokens. For "3,12", x = 12 matches
        /// but x = 1 does not, and a space after a comma stops the next id from matching.
        /// </summary>
        private bool CheckStoreId(WHMaterialItem item, int x)
        {
            if (x == 0) return true;
            item.GetStringData(WHMaterialItemVars.STORE_IN, out string store);
            if (store.Split(',').Contains(x.ToString())) return true;
            return false;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var x = new AddPartsWindow();
            x.Show();
        }

        /// <summary>
        /// Being static, this dictionary is shared by every instance.
        /// </summary>
        public static Dictionary<long, string> PrintDic = new Dictionary<long, string>();

        private void AddInvMaterials_Click(object sender, RoutedEventArgs e)
        {
            AddPartInvoice add = new AddPartInvoice();
            add.Show();

        }
    }
}
