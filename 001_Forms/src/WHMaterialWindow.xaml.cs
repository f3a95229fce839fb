/*
 * Lists warehouse materials as WHMaterialRow controls in the List panel. The constructor stores
 * the store flag and starts an async load that shows a loader, adds one row per item returned by
 * DataReader.GetWHMaterials, then clears the loader. A search box filters rows by description or
 * id. An add button opens AddWHMaterialItem and appends a row for the saved item. RiseEvent
 * appends rows for MaterialsDBSaved events, and the remaining handlers drive the custom title bar:
 * close, maximize, minimize and dragging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;


namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for WHMaterialWindow.xaml
    /// </summary>
    public partial class WHMaterialWindow : Window
    {
        /// <summary>
        /// Shared event manager; MClose detaches RiseEvent from its RiseAction.
        /// </summary>
        WFEventManager _events = WFEventManager.Instance;
        public bool store = false;
        /// <summary>
        /// store selects which materials GetWHMaterials returns and is passed to each loaded or
        /// added row.
        /// </summary>
        public WHMaterialWindow(bool _store = false)
        {
            InitializeComponent();

            store = _store;
            GetData();
        }

        /// <summary>
        /// Reacts only to MaterialsDBSaved carrying a WHMaterialItem. The row is built through
        /// Dispatcher.BeginInvoke so the UI change runs on the window's thread, and it is always
        /// created with store false.
        /// </summary>
        public void RiseEvent(object sender, Events ev, object data)
        {
            if (ev == Events.MaterialsDBSaved)
            {
                if (data is WHMaterialItem)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        WHMaterialRow de = new WHMaterialRow((WHMaterialItem)data, false);
                        List.Children.Add(de);

                    }));
                }
            }
        }

        /// <summary>
        /// async void called from the constructor: the constructor returns at the first await, and
        /// rows appear after the data arrives.
        /// </summary>
        private async void GetData()
        {
            SetLoader(1);
            var getwh = await DataReader.GetWHMaterials(store);
            foreach (var wh in getwh)
            {
                var uc = new WHMaterialRow(wh, store);
                List.Children.Add(uc);
            }
            SetLoader(0);
        }

        /// <summary>
        /// x = 1 puts a single fresh Loader in the Loader panel, and any other value empties it.
        /// The helper thread only queues the change with BeginInvoke, so Join returns before the
        /// panel is updated.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                var ThreadBlocking = new System.Threading.Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        var lder = new Loader();
                        Loader.Children.Add(lder);
                    }));
                });
                ThreadBlocking.Start();
                ThreadBlocking.Join();
            }
            else
            {
                var ThreadBlocking = new System.Threading.Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                ThreadBlocking.Start();
                ThreadBlocking.Join();
            }
        }
        #region WindowFunctions
        public void MClose()
        {
            Close();
            _events.RiseAction -= RiseEvent;
        }

        /// <summary>
        /// Reads the clicked Grid's Tag: 1 closes, 2 toggles maximized and 3 toggles minimized. A
        /// non-Grid sender or unparsable tag leaves 0 and nothing happens, and any exception is
        /// swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var tag = 0;
            try
            {
                #region set Tag
                if (sender is Grid)
                {
                    Int32.TryParse(((Grid)sender).Tag.ToString(), out int res);
                    tag = res;
                }
                #endregion
                switch (tag)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (this.WindowState == System.Windows.WindowState.Maximized)
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = System.Windows.WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (this.WindowState == System.Windows.WindowState.Minimized)
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = System.Windows.WindowState.Minimized;
                        }
                        break;
                }
            }
            catch
            {
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double-click toggles between maximized and normal.
            if (e.ClickCount == 2 && e.ChangedButton == MouseButton.Left)
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                }
            }

            // Any left press starts dragging the borderless window.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        #endregion

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear button is shown only while there is search text.
            crst.Visibility = srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            SearchExp(srchText.Text);
        }
        /// <summary>
        /// Matching is case-insensitive substring search after trimming both sides, on description
        /// or id. For example, " bol " matches "Bolt" and "12" matches id 312. Empty text shows
        /// every row, and rows with a null item or non-row children are left unchanged.
        /// </summary>
        private void SearchExp(string t)
        {
            foreach (var v in List.Children)
            {
                if (v is WHMaterialRow)
                {
                    var o = (WHMaterialRow)v;
                    bool b = string.IsNullOrEmpty(t);
                    if (o.item != null)
                    {
                        if (b)
                        {
                            o.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            if (o.item.description.ToUpper().Trim().Contains(t.ToUpper().Trim()) || o.item.id.ToString().ToUpper().Trim().Contains(t.ToUpper().Trim()))
                            {
                                o.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                o.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
        }
        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting the text raises TextChanged, which runs the search with empty text and shows
            // all rows again.
            srchText.Text = "";
        }

        private async void ADdListMaterials_Click(object sender, RoutedEventArgs e)
        {
            AddWHMaterialItem mdl = new AddWHMaterialItem(false);
            // A row is added only when the dialog returns true and the saved item has an id above
            // 0; it uses this window's store flag.
            bool? dl = mdl.ShowDialog();
            if (dl==true)
            {
                var md = mdl.item;
                if (md.id>0)
                {
                    WHMaterialRow db = new WHMaterialRow(md, store);
                    List.Children.Add(db);
                }
            }
        }
    }
}
