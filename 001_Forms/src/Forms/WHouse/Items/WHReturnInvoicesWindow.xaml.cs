/*
 * Shows pending warehouse return items as invoice rows, with title-bar buttons and drag or
 * double-click control of the window. When the window loads, Load reads the return items from the
 * shared DefaultData instance, groups them into invoice copies on a worker thread, and adds one
 * WHInvoiceRow per invoice to DTable while a Loader control is shown. Closing the window empties
 * the shared return item list and raises UnselectMarkedPart.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Логика взаимодействия для WHReturnInvoicesWindow.xaml
    /// </summary>
    public partial class WHReturnInvoicesWindow : Window
    {
        public WHReturnInvoicesWindow()
        {
            InitializeComponent();
        }
        public void MClose()
        {
            this.Close();
        }
        /// <summary>
        /// The clicked Grid's Tag picks the action: 1 closes, 2 toggles between maximized and
        /// normal, 3 toggles between minimized and normal. A sender that is not a Grid, or a Tag
        /// that is not a number, leaves _tag at 0, so nothing happens; any exception, such as from
        /// a null Tag, is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int _tag = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out _tag);
                }
                switch (_tag)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (this.WindowState == WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (this.WindowState == WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// A double left click toggles between normal and maximized, then every left press also
        /// starts DragMove.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2)
                {
                    if (this.WindowState == WindowState.Normal)
                        this.WindowState = WindowState.Maximized;
                    else
                        this.WindowState = WindowState.Normal;
                }
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        public void Dispose()
        {
            Close();
        }
        /// <summary>
        /// When x is 1, the Loader panel's content is replaced with a new Loader control; any other
        /// value clears the panel. The worker thread only queues the change with BeginInvoke, so
        /// Join waits for the queueing, not for the UI update. The update runs once the UI thread
        /// is free.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    this.Dispatcher.BeginInvoke(
                                new System.Action(() =>
                                {
                                    Loader.Children.Clear();
                                    IxroVio.Forms.Controls.Loader _loader = new IxroVio.Forms.Controls.Loader();
                                    Loader.Children.Add(_loader);
                                }));
                }));
                thread.Start();
                thread.Join();
            }
            else
            {
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    this.Dispatcher.BeginInvoke(
                                new System.Action(() =>
                                {
                                    Loader.Children.Clear();
                                }));
                }));
                thread.Start();
                thread.Join();
            }
        }
        /// <summary>
        /// Each row gets the current child count as its index, so rows are numbered 0, 1, 2 in
        /// invoice order. The loader stays visible until all rows are added.
        /// </summary>
        public async void Load()
        {
            SetLoader(1);
            var invs = await GetInvoices();
            DTable.Children.Clear();
            foreach (var item in invs)
            {
                WHInvoiceRow row = new WHInvoiceRow(item, DTable.Children.Count, false, "");
                DTable.Children.Add(row);
            }
            SetLoader(0);
            Topmost = false;
        }
        private async Task<List<WHInvoice>> GetInvoices()
        {
            List<WHInvoiceItem> items;
            // Return items are read on the calling thread; only the grouping in GetInvList runs
            // inside Task.Run.
            DefaultData.Instance.GetReturnWHItems(out items);
            return await Task.Run(() =>
            {
                return GetInvList(items);
            });
        }
        private List<WHInvoice> GetInvList(List<WHInvoiceItem> items)
        {
            List<WHInvoice> invs = new List<WHInvoice>();
            // Contains only tests membership, so an invoice id that appears several times still
            // yields one invoice. For example, items with invoice_id 7, 7, 9 give two invoices,
            // and the one for 7 holds both of its items.
            List<long> ids = items.Select(i => i.invoice_id).ToList();
            foreach (var item in DefaultData.Instance.whInvoices
                .Where(i => ids.Contains(i.id)))
            {
                WHInvoice inv = new WHInvoice(item);
                inv.freight = decimal.Zero;
                inv.Items = items.Where(i => i.invoice_id == item.id).ToList();
                // Each copy gets f_status 5 and who_pay 3 both as params and as fields, and zero
                // freight, before SetTotal computes its total.
                inv.Params.Add(new WHInvoiceParam() { param = "f_status", value = "5" });
                inv.Params.Add(new WHInvoiceParam() { param = "who_pay", value = "3" });
                inv.f_status = 5;
                inv.who_pay = 3;
                inv.SetTotal();
                invs.Add(inv);
            }
            return invs;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Load();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The shared return list is emptied here, so a later window starts with whatever items
            // are added after this one closes.
            DefaultData.Instance.return_whitems.Clear();
            WFEventManager.Event(null, Events.UnselectMarkedPart, null);
        }
    }
}
