/*
 * A borderless WPF window that searches warehouse invoices by text, groups the results by vendor
 * and shows one vendor row per group, with invoice rows nested inside each. The constructors set
 * how the result rows are set up: an optional picture is passed to each vendor row for a return
 * process, and an attach flag and an envelope id are copied onto every nested invoice row. Tagged
 * title-bar elements close, maximize or minimize the window, and the header drags it. A search
 * runs on a button click or on Enter, with a loader overlay shown while the rows are built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;

namespace IxroVio.Forms.WHouse.Items
{
    public partial class SrchInvoiceWindow : Window
    {
        private InvoicePic pic;
        /// <summary>
        /// When true, each invoice row's AttachPic is made visible after a search; the envelope
        /// constructor always sets it.
        /// </summary>
        private bool only_attach;
        /// <summary>
        /// Stays 0 unless the envelope constructor sets it; only a positive value is copied to the
        /// invoice rows.
        /// </summary>
        private long env_id;

        public SrchInvoiceWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null picture is allowed; the search then skips SetReturnProcess on the vendor rows.
        /// </summary>
        public SrchInvoiceWindow(InvoicePic _pic, bool _only_attach = false)
        {
            InitializeComponent();
            pic = _pic;
            only_attach = _only_attach;
        }

        public SrchInvoiceWindow(InvoicePic _pic, long _env_id)
        {
            InitializeComponent();
            pic = _pic;
            only_attach = true;
            env_id = _env_id;
        }

        public void MClose()
        {
            Close();
        }

        /// <summary>
        /// The Grid's Tag picks the action: 1 closes, 2 toggles Maximized and Normal, 3 toggles
        /// Minimized and Normal. A sender that is not a Grid, or a tag that does not parse, leaves
        /// the action at 0, which does nothing; exceptions such as a null Tag are swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int action = 0;
                if (sender is Grid)
                {
                    int tag;
                    int.TryParse(((Grid)sender).Tag.ToString(), out tag);
                    action = tag;
                }
                switch (action)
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
            catch
            {
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double left-click toggles between Normal and Maximized; any other state is also
            // set back to Normal.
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
            // Every left press, the double-click included, then starts a drag of the window.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Same as MClose: it only closes the window.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// When x is 1, a new Loader control is shown; any other value clears the panel. Each
        /// thread only queues the change with BeginInvoke, so Join returns before the UI change
        /// runs. The change runs later, when the dispatcher regains control.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread showThread = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Clearing first keeps at most one loader in the panel if the show is
                        // requested twice.
                        Loader.Children.Clear();
                        Controls.Loader loaderControl = new Controls.Loader();
                        Loader.Children.Add(loaderControl);
                    }));
                });
                showThread.Start();
                showThread.Join();
                return;
            }
            Thread hideThread = new Thread(() =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Loader.Children.Clear();
                }));
            });
            hideThread.Start();
            hideThread.Join();
        }

        private async void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            try
            {
                DTable.Children.Clear();
                string query = Srch.Text.Trim();
                List<WHInvoice> invoices = await DataReader.SearchInvoices(query);
                // Groups invoices by vendor_id; for example, ids 5, 7, 5 give two groups: 5 with
                // two invoices and 7 with one.
                Dictionary<int, List<WHInvoice>> byVendor = new Dictionary<int, List<WHInvoice>>();
                foreach (WHInvoice invoice in invoices)
                {
                    if (!byVendor.ContainsKey(invoice.vendor_id))
                    {
                        byVendor.Add(invoice.vendor_id, new List<WHInvoice>());
                    }
                    byVendor[invoice.vendor_id].Add(invoice);
                }
                foreach (KeyValuePair<int, List<WHInvoice>> vendor in byVendor)
                {
                    string vendorName = Data.DataInfo.SubletVendor.Instance.GetVendorName(vendor.Key);
                    WHInvoiceRow vendorRow = new WHInvoiceRow(vendor.Key, vendorName, vendor.Value, true);
                    if (pic != null)
                    {
                        vendorRow.SetReturnProcess(pic);
                    }
                    // Only children that are WHInvoiceRow are set up; any other child is skipped.
                    foreach (object child in vendorRow.PartsTable.Children)
                    {
                        WHInvoiceRow invoiceRow = child as WHInvoiceRow;
                        if (invoiceRow != null)
                        {
                            // Each row's item list is filtered by the same trimmed query that was
                            // used for the search.
                            invoiceRow.SetListInvSrch(invoiceRow.inv.Items, true, query);
                            invoiceRow.SearchInv(query, false);
                            if (only_attach)
                            {
                                invoiceRow.AttachPic.Visibility = Visibility.Visible;
                            }
                            if (env_id > 0L)
                            {
                                invoiceRow.attach_from_envelope = env_id;
                            }
                        }
                    }
                    DTable.Children.Add(vendorRow);
                }
            }
            catch
            {
            }
            // Placed after the catch, so the loader is cleared whether the search succeeds or
            // throws.
            SetLoader(0);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void Srch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter reuses the search handler; it reads neither sender nor args, so nulls are
                // fine.
                SearchBtn_Click(null, null);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }
    }
}
