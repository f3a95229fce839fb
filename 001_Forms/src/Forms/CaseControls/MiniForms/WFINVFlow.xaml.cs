/*
 * Shows one column per vendor of warehouse invoices and keeps those columns refreshed in the
 * background. Generade clears the column panel and builds an InvVendorColumn for every vendor that
 * InvoiceHelper.ParseInvVendors returns. Update is driven by a repeating timer: it re-reads the
 * same data and hands each existing column its vendor's invoices and parts. Both methods read data
 * off the UI thread and reach Columns only through the Dispatcher. The search box filters columns
 * by header text, and SetHeight fits column heights to the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms.PartsInvFlow;
using IxroVio.Data;
using System.Timers;
using IxroVio.Helpers;

namespace IxroVio.Forms
{
    /// <summary>
    /// Interaction logic for WFINVFlow.xaml
    /// </summary>
    public partial class WFINVFlow : UserControl
    {
        public bool Updating { get; set; }
        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so Update must marshal every UI access
        /// through the Dispatcher.
        /// </summary>
        private System.Timers.Timer upd_timer = new System.Timers.Timer();
        public WFINVFlow()
        {
            InitializeComponent();
            SetTimer();
        }

        private void EstBTMenu_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetHeight();
        }


        private void SetTimer()
        {
            Random r = new Random();
            upd_timer.Elapsed += ForceUpdateTimerTick;
            // r.Next(10, 35) yields 10 to 34, so the period is 12000 to 36000 ms; for example, 10
            // gives 12000 ms. The timer repeats at that fixed period until disposed.
            upd_timer.Interval = 2000 + r.Next(10, 35) * 1000;
            upd_timer.Enabled = true;
        }
        private void ForceUpdateTimerTick(object sender, ElapsedEventArgs e)
        {
            Update();
        }
        public async void Update()
        {
            try
            {
                // Reentry guard: a tick that arrives while a pass is still running returns at
                // once.
                if (Updating)
                {
                    return;
                }
                Console.WriteLine("Start updating WFPart flow");
                Updating = true;
                await DataReader.ReadPartsWH();
                List<WHInvoice> invoices = await DataReader.GetWFRInvoices();
                Dictionary<long, string> case_statuses = DefaultData.Instance.GetCasesSatats();
                Dictionary<int, WHRVendorItem> dict = InvoiceHelper.ParseInvVendors(invoices, DefaultData.Instance.parts_list, case_statuses);
                UIElementCollection list = null;
                int cnt = 0;
                // Only the collection reference and the count are taken on the UI thread; the loop
                // below goes back to the Dispatcher for each element.
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    list = Columns.Children;
                    cnt = Columns.Children.Count;
                }));
                if (list != null)
                {
                    for (int i = 0; i < cnt; i++)
                    {
                        // Awaiting each dispatched action means it runs before i advances, so the
                        // closure sees the current index.
                        await this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (list[i] is InvVendorColumn)
                            {
                                InvVendorColumn ivc = (InvVendorColumn)list[i];
                                // Update only refreshes columns that already exist. A vendor with
                                // no column gets none here, and a column whose vendor has dropped
                                // out of the data keeps its old cards until Generade runs.
                                if (dict.ContainsKey(ivc.vendor_id))
                                {
                                    ivc.CheckCards(dict[ivc.vendor_id].inv, dict[ivc.vendor_id].parts);
                                }
                            }
                        }));
                        // Blocks the calling thread for 20 ms between columns, which spaces out
                        // the UI work.
                        Thread.Sleep(20);
                    }
                }
                Updating = false;
                Console.WriteLine("Stop updating WFPart flow");
            }
            catch (Exception e)
            {
                // Resets the guard so that the next timer tick can try again after a failure.
                Updating = false;
                Console.WriteLine("Error updating WFPart flow " + e.Message); 
            }
        }
        public async void Generade()
        {
            try
            {
                // The old columns are removed before the data is read, so the panel stays empty
                // while the reads run.
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Columns.Children.Clear();
                }));
                await DataReader.ReadPartsWH();
                List<WHInvoice> invoices = await DataReader.GetWFRInvoices();
                Dictionary<long, string> case_statuses = DefaultData.Instance.GetCasesSatats();
                Dictionary<int, WHRVendorItem> dict = InvoiceHelper.ParseInvVendors(invoices, DefaultData.Instance.parts_list, case_statuses);
                foreach (KeyValuePair<int, WHRVendorItem> item in dict)
                {
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // One column per dictionary key, built with the vendor id and that
                        // vendor's invoices and parts; Update later matches columns by this id.
                        InvVendorColumn ivc = new InvVendorColumn(item.Key, item.Value.inv, item.Value.parts);
                        Columns.Children.Add(ivc);
                    }));
                }
            }
            catch (Exception e)
            { }
        }
        public void SetHeight()
        {
            foreach (var item in Columns.Children)
            {
                // The 20 subtracted from the grid's ActualHeight leaves a margin; a child that is
                // not an InvVendorColumn throws on the cast and is skipped.
                try
                {
                    ((InvVendorColumn)item).Height = invGrid.ActualHeight - 20;
                    ((InvVendorColumn)item).MinHeight = invGrid.ActualHeight - 20;
                }
                catch { }
            }
        }
        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear button is visible only while there is text to clear.
            crst.Visibility = srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            SearchExp(srchText.Text) ;
        }

        private void SearchExp(string text)
        {
            foreach (var item in Columns.Children)
            {
                if (item is InvVendorColumn)
                {
                    InvVendorColumn ivc = (InvVendorColumn)item;
                    // Empty text shows every column again.
                    if (string.IsNullOrEmpty(text))
                    {
                        ivc.Visibility = Visibility.Visible;
                        continue;
                    }
                    // Case-insensitive substring match against the column header; for example,
                    // "acme" matches a header of "ACME Parts".
                    if (ivc.tHeader.Content.ToString().ToUpper().Contains(text.ToUpper()))
                    {
                        ivc.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ivc.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing the text raises TextChanged, which hides this button and shows all columns.
            srchText.Text = "";
        }
    }
}
