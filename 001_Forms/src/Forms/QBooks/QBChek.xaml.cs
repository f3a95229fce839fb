/*
 * Builds and submits a QuickBooks check from a window tied to one work item (env). Window_Loaded
 * swaps the main grid for a loader, opens a QBConnect and starts LoadData off the UI thread.
 * LoadData fills vendors, accounts and items from the DefaultData cache, or from QuickBooks when
 * the cache is empty, then restores the grid on the dispatcher. Button_Click adds item rows, and
 * Save_Click turns the header fields and rows into a QBCheck and sends it. Closing logs QuickBooks
 * errors, disconnects and closes the window.
 */
using IxroVio.Data;
using IxroVio.Data.QBData;
using IxroVio.Forms.Controls;
using IxroVio.QBooksConnect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.QBooks
{
    /// <summary>
    /// Interaction logic for QBChek.xaml
    /// </summary>
    public partial class QBChek : Window, IDisposable
    {

        /// <summary>
        /// Created in Window_Loaded, so MClose and Save_Click depend on the window having loaded
        /// first.
        /// </summary>
        private QBConnect qb;
        private List<QBVendors> listVendors;
        private List<string> acclist;
        public string[] QBitems { get; set; }
        public WFItem env;


        /// <summary>
        /// Holds the real content grid (mData) while MainG shows the loader, so it can be put back
        /// after loading.
        /// </summary>
        public Grid MGR { get; private set; }

        public QBChek( WFItem _env)
        {
            InitializeComponent();
            env =   _env;
        }


        private void CloseEvent()
        {
            // Logs every exception collected by the connection, across all of its timestamped
            // error maps, before disconnecting.
            foreach (Dictionary<DateTime, Exception> ders in qb.ErrorList.ErrorList)
            {
                foreach (Exception ex in ders.Values)
                {

                    Logger.LightSave(ex);
                }
            }
   
            Dispose();
            this.Close();
        }


        public void MClose()
        {
            foreach (Dictionary<DateTime, Exception> ders in qb.ErrorList.ErrorList)
            {
                foreach (Exception ex in ders.Values)
                {

                    Logger.LightSave(ex);
                }
            }
            Dispose();
            this.Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;
                if (sender is Grid g)
                {
                    // Only a Grid sender with a numeric Tag counts; any other sender or tag leaves
                    // 0, which falls to the default case and does nothing.
                    tag = int.TryParse(g.Tag.ToString(), out int b) ? b : 0;
                }
                switch (tag)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        {
                            // Tag 2 toggles between maximized and normal, and tag 3 toggles
                            // between minimized and normal.
                            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                        }
                        break;
                    case 3:
                        {
                            WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState.Minimized;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch {; }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
                {
                    // A left double-click toggles maximize. Every left press then starts a window
                    // drag.
                    WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
                }
            }
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            QBCheckRow ali = new QBCheckRow();
            ali.Items.ItemsSource = QBitems;
            // Preselects the item index from settings only when the list has more items than that
            // index. For example, a setting of 5 selects index 5 with 10 items, but falls back to
            // 0 with 3 items.
            ali.Items.SelectedIndex = ali.Items.Items.Count > WFSettings.Instance.QBItemsListCheck ? WFSettings.Instance.QBItemsListCheck : 0;
            IRows.Children.Add(ali);
        }



        private async void Save_Click(object sender, RoutedEventArgs e)
        { 
             

            // Saving needs a date, a payee and an account; if any of them is missing, nothing is
            // sent and the window stays open.
            if (Date.SelectedDate == null || CustomerList.SelectedItem == null || AccList.SelectedItem == null)
                return;
            QBCheck itm = new QBCheck();
            itm.SetDate((DateTime)Date.SelectedDate.Value);
            // The memo joins the work item's YMM text, VIN, claim and env_no with spaces.
            itm.Memo = env.GetYMM() +" " + env.Vin + " " + env.claim +" "+env.env_no;
            itm.PayeeEntityRef = CustomerList.SelectedItem.ToString();
            itm.Account = AccList.SelectedItem.ToString();

            foreach (object o in IRows.Children)
            {
                if (o is QBCheckRow inv)
                {
                    itm.Rows.Add(new QBCheckLine
                    {
                        ItemRef = inv.Items.SelectedItem != null ? inv.Items.SelectedItem.ToString():"" ,
                        Amount = "",
                        Desc = inv.Desc.Text,
                        Quantity = inv.Qty.Text,
                        Cost = inv.Price.Text

                    });

                    // A row whose description contains "TOWING" in any case also records its price
                    // as the tow value for this envelope.
                    if(inv.Desc.Text.ToUpper().IndexOf("TOWING") > -1)
                    {
                        DefaultData.Instance.SetCaseTow(env.Envelope_id, "tmp_towing", inv.Price.Text);
                    }
                }
            }


            var rsp = await qb.AddCheck(itm);
            if (rsp.statusCode == 0)
            { WMessageBox.Show("Check created " + rsp.TxnID,false,false);
            }
            else
            {
                WMessageBox.Show("Check creation failed " + rsp.statusMessage, false, false);
            }

     
                
            // Closes the window whether the check was created or failed.
            MClose();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MGR = mData;
            MainG.Children.Clear();
            MainG.Children.Add(new Loader());

            // The connection and its template objects are created before LoadData runs, because
            // LoadData uses qb.
            qb = new QBConnect(WFSettings.Instance.QBFile);
            qb.QVendor = new QBVendors();
            qb.QBCheck = new QBCheck();
            qb.QBCheckLine = new QBCheckLine();
            listVendors = DefaultData.Instance.listVendors;
            acclist = DefaultData.Instance.acclist;
            QBitems = DefaultData.Instance.QBitems;

            // Runs on a thread-pool thread, so LoadData has to go through the Dispatcher to touch
            // any controls.
            System.Threading.Tasks.Task.Run(() =>
            {
                LoadData();
            });
        }
        private async void LoadData()
        {
            try
            {
            // Queries QuickBooks only for a list the shared cache does not hold yet, and stores
            // the result back so later windows reuse it.
            if (DefaultData.Instance.listVendors.Count == 0)
            {
                var _vendors = await qb.loadVendorsList();
                listVendors = _vendors.Cast<QBVendors>().ToList();
                DefaultData.Instance.listVendors = listVendors;
            }
            if (DefaultData.Instance.acclist.Count == 0)
            {
                acclist = await qb.loadAccountsList();
                DefaultData.Instance.acclist = acclist;
            }
            if (DefaultData.Instance.QBitems == null)
            {
                var obj = await qb.loadItems();
                QBitems = obj;
                DefaultData.Instance.QBitems = QBitems;
            }


                // Fills the combo boxes, shows the add button, hides the loading indicator,
                // defaults the date to today and puts the real content back.
                await this.Dispatcher.BeginInvoke(new Action(() => {


                foreach (var ven in listVendors)
                {
                    CustomerList.Items.Add(ven.Name);
                }
                foreach (var acc in acclist)
                {
                    AccList.Items.Add(acc);
                }

                btAdd.Visibility = Visibility.Visible;
                ldng.Visibility = Visibility.Hidden;
                Date.SelectedDate = DateTime.Today;
                MainG.Children.Clear();
                MainG.Children.Add(MGR);
            }));
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                // On failure the content grid is restored, but the lists stay unfilled and the add
                // button is not made visible.
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MainG.Children.Clear();
                    MainG.Children.Add(MGR);
                }));
            }
        }



        public void Dispose()
        {
            if (qb != null)
            {
                try
                {
                    // Any exception from disconnecting is swallowed, so Dispose never throws.
                    qb.disconnectFromQB();

                }
                catch
                {

                }
            }
        }

    }
}
