/*
 * Warehouse intake screen: pressing Return with text in the search bar looks up that part number
 * and fills the Founded panel with WHItem entries for matching invoices, for details found in
 * envelope items, and a final entry for adding the part fresh. ClickItem passes an entry's number,
 * description and envelope id to AddPart, which stores the part and shows a confirmation label. A
 * spinner in the Loader panel covers the lookup, and the core field mirrors the checkbox until
 * each add resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Threading;
using IxroVio.Data;
using IxroVio.Forms.Auth;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for AddParts.xaml
    /// </summary>
    public partial class AddParts : UserControl
    {
        /// <summary>
        /// 1 when the core checkbox is ticked at add time, else 0; it is sent with AddPart and set
        /// back to 0 after every attempt.
        /// </summary>
        public int core = 0;
        public AddParts()
        {
            InitializeComponent();
        }

        private void InBar_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                if (!string.IsNullOrEmpty(inBar.Text))
                    CheckPart();
            }
        }

        /// <summary>
        /// An x of 1 shows a fresh Loader control and any other value clears the panel. The worker
        /// thread only queues the change with BeginInvoke, so Join returns at once and the update
        /// runs later on the UI thread.
        /// </summary>
        public void SetLoader(int x)
        {
            if(x == 1)
            {
                Thread thread = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() => {
                        Loader.Children.Clear();
                        Controls.Loader l = new Controls.Loader();
                        Loader.Children.Add(l);
                    }));
                });
                thread.Start();
                thread.Join();

            }
            else
            {
                Thread thread = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() => {

                        Loader.Children.Clear();
                    }));
                });
                thread.Start();
                thread.Join();
            }
        }

        async void CheckPart()
        {
            Founded.Children.Clear();
            SetLoader(1);
            string num = inBar.Text;

            try
            {
                // Entry 0 holds the short details and entry 1 the invoices; a missing entry or a
                // failed call lands in the empty catch, leaving only what was already added.
                Dictionary<int,dynamic> result = await Data.DataReader.GetParts(num, true);
                List<ShortDetail> details = result[0];
                List<WHInvoice> invs = result[1];

                // Find details in envelopes whether they were ordered or are for one invoice
                List<WFItem> items = await DataReader.GetItemsByIds(details.Select(i => i.envelope_id).ToList()); // envelopei sa tih idjeva

                foreach (WHInvoice inv in invs)
                {
                    WHItem i = new WHItem(inv,num.Trim());
                    Founded.Children.Add(i);
                }

                // A detail whose envelope id has no matching item is skipped.
                foreach (ShortDetail detail in details)
                {
                    WFItem item;
                    if (CaseHelper.GetWFItemFromList(items, detail.envelope_id, out item))
                    {
                        WHItem i = new WHItem(detail.oem_part_number, detail.description, item,detail.alt_part_number);
                        Founded.Children.Add(i);
                    }
                }

                // Put part in warehouse
                WHItem add = new WHItem(num, "", "");
                Founded.Children.Add(add);
            }
            catch
            {
            }

            // Reached after success or a swallowed exception, so the spinner is removed either
            // way.
            SetLoader(0);
        }


        private void ClickItem(object sender, MouseButtonEventArgs e)
        {
            WHItem item = (WHItem)sender;
            AddPart(item.num, item.desc, item.env_id);
        }

        public async void AddPart(string num,string desc,long env_id)
        {
            core = corech.IsChecked == true ? 1 : 0;
            Founded.IsEnabled = false;// Disable founded while adding
            // Detaching ClickItem from each WHItem stops another click from starting a second add
            // while this one awaits; the handlers are not reattached here.
            foreach(var w in Founded.Children)
            {
                if(w is WHItem)
                {
                    ((WHItem)w).MouseDown -= ClickItem;
                }
            }

            // On a false result the entries stay listed without click handlers, and the panel is
            // re-enabled below.
            if(await DataReader.AddPart(num, desc, env_id, core))
            {
                Founded.Children.Clear();
                inBar.Text = "";
                Founded.IsEnabled = true;
                SetLbl(desc);
            }
            core = 0;
            corech.IsChecked = false;
            inBar.Focus();
            Founded.IsEnabled = true;
        }

        public void SetLbl(string s = "")
        {
            TextBlock lbl = new TextBlock();
            // For example, desc "Filter" gives "Filter added to warehouse.".
            lbl.Text = s + " added to warehouse.";
            lbl.Foreground = "#FFFFFF".ToBrush();
            lbl.FontSize = 42;
            lbl.TextWrapping = TextWrapping.Wrap;
            lbl.TextAlignment = TextAlignment.Center;

            Founded.Children.Add(lbl);
        }

        private void EstCheckBox_KeyDown(object sender, KeyEventArgs e)
        {
            // AddPart reads the checkbox again itself, so this only keeps core current between
            // adds.
            core = corech.IsChecked == true ? 1 : 0;
        }
    }
}
