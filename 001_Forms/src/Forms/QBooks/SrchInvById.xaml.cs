/*
 * Looks up invoices by the ID typed into InvId and lists their PO numbers in EnvId. A button click
 * or the Return key clears EnvId, shows a loader, awaits loadInvoicesById on a QBConnect opened
 * with the file from WFSettings, writes the results, and removes the loader even on error. Grids
 * tagged 1, 2 or 3 close the window, toggle maximize or toggle minimize. Dragging the background
 * moves the window, and double-clicking it toggles maximize.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.QBooks
{
    /// <summary>
    /// Interaction logic for SrchInvById.xaml
    /// </summary>
    public partial class SrchInvById : Window
    {
        public SrchInvById()
        {
            InitializeComponent();
        }

        public void MClose()
        {
            this.Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The tag stays 0 when the sender is not a Grid or its Tag does not parse, so no
                // case matches. Any exception, such as a null Tag, is discarded and the click does
                // nothing.
                int tag = 0;
                if (sender is Grid) Int32.TryParse(((Grid)sender).Tag.ToString(), out tag);
                switch (tag)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (this.WindowState == WindowState.Maximized) this.WindowState = WindowState.Normal;
                        else this.WindowState = WindowState.Maximized;
                        break;
                    case 3:
                        if (this.WindowState == WindowState.Minimized) this.WindowState = WindowState.Normal;
                        else this.WindowState = WindowState.Minimized;
                        break;
                }
            }
            catch
            {
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double left-click goes Normal to Maximized, and any other state goes to Normal.
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2)
                    if (this.WindowState == WindowState.Normal)
                        this.WindowState = WindowState.Maximized;
                    else
                        this.WindowState = WindowState.Normal;
            // DragMove runs on every left press, including the second press of a double-click.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // EnvId is cleared first because the loop uses an empty EnvId to decide whether to
            // prepend ", ".
            EnvId.Text = "";
            SetLoader(1);
            try
            {
                QBooksConnect.QBConnect connection = new QBooksConnect.QBConnect(Data.WFSettings.Instance.QBFile);
                var invoices = (await connection.loadInvoicesById(InvId.Text)).Cast<QBooksConnect.QBInvoiceTmp>().ToList<QBooksConnect.QBInvoiceTmp>();

                if (invoices.Count == 0) EnvId.Text = "not found";
                foreach (QBooksConnect.QBInvoiceTmp invoice in invoices)
                {
                    // Example: PO numbers "A12", "" and "B7" give "A12, no ro, B7".
                    if (!String.IsNullOrEmpty(invoice.PONumber))
                        EnvId.Text += ((String.IsNullOrEmpty(EnvId.Text)) ? "" : ", ") + invoice.PONumber;
                    else EnvId.Text += ((String.IsNullOrEmpty(EnvId.Text)) ? "" : ", ") + "no ro";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
            finally
            {
                SetLoader(0);
            }
        }

        public void SetLoader(int x)
        {
            if (x == 1)
            {
                // The worker thread only queues the work with BeginInvoke, so Join waits for the
                // queuing, not the UI change. Clear and Add run later on the UI thread, and
                // clearing first keeps at most one loader.
                System.Threading.Thread x1 = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Loader.Children.Clear();
                        Controls.Loader loader = new Controls.Loader();
                        Loader.Children.Add(loader);
                    }));
                });
                x1.Start();
                x1.Join();
            }
            else
            {
                System.Threading.Thread x1 = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Loader.Children.Clear();
                    }));
                });
                x1.Start();
                x1.Join();
            }
        }

        private void InvId_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Button_Click ignores its arguments, so nulls are passed. Because it is async
                // void, it runs without being awaited.
                Button_Click(null, null);
            }
        }
    }
}
