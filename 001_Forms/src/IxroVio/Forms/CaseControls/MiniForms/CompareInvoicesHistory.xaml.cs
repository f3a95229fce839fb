/*
 * Shows two stored invoice history entries side by side and colours what differs between them. The
 * constructor turns each entry's JSON into a ReqInvoiceHistory and offers every entry in both
 * combo boxes. Picking an entry on either side fills that side's text boxes and rebuilds both item
 * panels. Compare then paints each pair of header fields green when the texts match and red when
 * they differ. CompareItems pairs item rows by their db_ref and unique_seq texts, colours each
 * matched field and marks rows with no partner orange. All comparisons run on the formatted text
 * shown on screen, not on the underlying values.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for CompareInvoicesHistory.xaml
    /// </summary>
    public partial class CompareInvoicesHistory : Window
    {
        List<ReqInvoiceHistory> obj1 = new List<ReqInvoiceHistory>();
        /// <summary>
        /// Shared brushes for equal (green) and differing (red) fields; Compare and CompareItem
        /// paint with these same two instances.
        /// </summary>
        System.Windows.Media.SolidColorBrush green = "#1D7342".ToBrush();
        System.Windows.Media.SolidColorBrush red = "#EB5757".ToBrush();
        /// <summary>
        /// History entries passed to the constructor; each entry's req holds the JSON of one
        /// snapshot, and its type and date form the combo box caption.
        /// </summary>
        List<ObjHistoryItem> l;

        /// <summary>
        /// Builds the two selection lists and sets the initial selections, which raises both
        /// SelectionChanged handlers so the window opens already filled and compared.
        /// </summary>
        public CompareInvoicesHistory(List<ObjHistoryItem> _l)
        {
            InitializeComponent();
            // Bindings in the window resolve against the shared LanguageVM.INS instance.
            this.DataContext = LanguageVM.INS;
            l = _l;

            List<Label> leftInvoices = new List<Label>();
            List<Label> rightInvoices = new List<Label>();

            foreach (var item in l)
            {
                // req is passed through CorrectionJson first so that lists stored as quoted
                // strings deserialize as real JSON arrays.
                var obj = JsonConvert.DeserializeObject<ReqInvoiceHistory>(CorrectionJson(item.req));
                
                // Left and right get separate Label instances because a WPF element can sit in
                // only one parent. Both Tags point to the same deserialized object, so the two
                // sides read identical data for the same entry.
                var leftLabel = new Label { Content = HistoryHelper.GetActObjHistory(item.type).ToString() + " | "  + item.date.ToString(), Tag = obj, Foreground = Brushes.White };
                var rightLabel = new Label { Content = HistoryHelper.GetActObjHistory(item.type).ToString() + " | "  + item.date.ToString(), Tag = obj, Foreground = Brushes.White };

                leftInvoices.Add(leftLabel);
                rightInvoices.Add(rightLabel);
            }

            cmb_left.ItemsSource = leftInvoices;
            cmb_right.ItemsSource = rightInvoices;

            // The window opens with the first entry on the left and the last on the right. With a
            // single entry both sides show the same snapshot and every field turns green. With an
            // empty list the right index becomes -1, which leaves that side unselected.
            cmb_left.SelectedIndex = 0;
            cmb_right.SelectedIndex = leftInvoices.Count - 1;

            // Each header grid gets a row control built with the parameterless constructor, with
            // no item behind it.
            gr_headerl.Children.Add(new InvoiceHistoryRowUC());
            gr_headerr.Children.Add(new InvoiceHistoryRowUC());
        }

        /// <summary>
        /// Maps the who_pay code to display text. Any code outside 0 to 4 yields an empty string,
        /// so two unknown codes still compare as equal in Compare.
        /// </summary>
        private string GetWhoPayName(int id)
        {
            switch (id)
            {
                case 0: return "Insurance";
                case 1: return "Customer";
                case 2: return "Shop";
                case 3: return "Vendor";
                case 4: return "Employee";
                default: return "";
            }
        }

        /// <summary>
        /// Codes 3 and 4, and anything else not listed, return an empty string, so two such codes
        /// show as a match.
        /// </summary>
        private string GetStatusName(int id)
        {
            switch (id)
            {
                case 0: return "New";
                case 1: return "Fixed";
                case 2: return "Paid";
                case 5: return "Return (Waiting for pick up)";
                case 6: return "Return (Processed)";
                case 7: return "Repair credit";
                default: return "";
            }
        }

        /// <summary>
        /// Removes the quote directly before every opening bracket and directly after every closing
        /// bracket, anywhere in the text. For example, {"items":"[]"} becomes {"items":[]}, so the
        /// value parses as an array instead of a string. The replacement is blind to context, so it
        /// also applies inside other string values.
        /// </summary>
        private string CorrectionJson(string s)
        {
            var before = "\"[";
            var after = "]\"";
            s = s.Replace(before, "[");
            s = s.Replace(after, "]");
            return s;
        }

        private void CloseEvent()
        {
            this.Close();
        }

        /// <summary>
        /// Closes the window; the title-bar button whose Tag is 1 ends up here.
        /// </summary>
        public void MClose() => Close();

        #region Moving window

        /// <summary>
        /// Handles the title-bar buttons by the integer in the sender Grid's Tag: 1 closes, 2
        /// toggles maximized/normal and 3 toggles minimized/normal. A Tag that does not parse
        /// leaves btnOrder at 0 and nothing happens. A null Tag throws on ToString, and the empty
        /// catch swallows it.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int btnOrder = 0;
                if (sender is Grid o)
                {
                    int.TryParse(o.Tag.ToString(), out int i);
                    btnOrder = i;
                }
                switch (btnOrder)
                {
                    case 1: MClose(); break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                            WindowState = WindowState.Normal;
                        else
                            WindowState = WindowState.Maximized;
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                            WindowState = WindowState.Normal;
                        else
                            WindowState = WindowState.Minimized;
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A left double-click toggles between maximized and normal. Every left press then falls
        /// through to DragMove, so the title area also works as a drag handle.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
                {
                    if (this.WindowState == WindowState.Normal) this.WindowState = WindowState.Maximized;
                    else this.WindowState = WindowState.Normal;
                }
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        #endregion
        
        /// <summary>
        /// Returns every header text box on both sides to a transparent background before a new
        /// comparison is painted.
        /// </summary>
        private void DefaultBackground()
        {
            tbx_namel.Background = Brushes.Transparent;
            tbx_dateinvl.Background = Brushes.Transparent;
            tbx_actionl.Background = Brushes.Transparent;
            tbx_clientl.Background = Brushes.Transparent;
            tbx_dateshippedl.Background = Brushes.Transparent;
            tbx_freightl.Background = Brushes.Transparent;
            tbx_partsl.Background = Brushes.Transparent;
            tbx_roNl.Background = Brushes.Transparent;
            tbx_taxl.Background = Brushes.Transparent;
            tbx_vendorl.Background = Brushes.Transparent;
            tbx_totall.Background = Brushes.Transparent;
            tbx_whopayl.Background = Brushes.Transparent;
            tbx_statusl.Background = Brushes.Transparent;
            tbx_envIdl.Background = Brushes.Transparent;

            tbx_namer.Background = Brushes.Transparent;
            tbx_dateinvr.Background = Brushes.Transparent;
            tbx_actionr.Background = Brushes.Transparent;
            tbx_clientr.Background = Brushes.Transparent;
            tbx_dateshippedr.Background = Brushes.Transparent;
            tbx_freightr.Background = Brushes.Transparent;
            tbx_partsr.Background = Brushes.Transparent;
            tbx_roNr.Background = Brushes.Transparent;
            tbx_taxr.Background = Brushes.Transparent;
            tbx_vendorr.Background = Brushes.Transparent;
            tbx_totalr.Background = Brushes.Transparent;
            tbx_whopayr.Background = Brushes.Transparent;
            tbx_statusr.Background = Brushes.Transparent;
            tbx_envIdr.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Each pair uses ordinal, case-sensitive string equality on the displayed text. For
        /// example, with a two-decimal currency culture, freight values of 10.001 and 10.004 both
        /// render as the same currency text and turn green. Trailing spaces or a different letter
        /// case turn a pair red.
        /// </summary>
        private void Compare()
        {
            DefaultBackground();

            if (tbx_namel.Text == tbx_namer.Text)
            {
                tbx_namel.Background = green;
                tbx_namer.Background = green;
            }
            else
            {
                tbx_namel.Background = red;
                tbx_namer.Background = red;
            }

            if (tbx_dateinvl.Text == tbx_dateinvr.Text)
            {
                tbx_dateinvl.Background = green;
                tbx_dateinvr.Background = green;
            }
            else
            {
                tbx_dateinvl.Background = red;
                tbx_dateinvr.Background = red;
            }

            if (tbx_actionr.Text == tbx_actionl.Text)
            {
                tbx_actionl.Background = green;
                tbx_actionr.Background = green;
            }
            else
            {
                tbx_actionl.Background = red;
                tbx_actionr.Background = red;
            }

            if (tbx_clientl.Text == tbx_clientr.Text)
            {
                tbx_clientl.Background = green;
                tbx_clientr.Background = green;
            }
            else
            {
                tbx_clientl.Background = red;
                tbx_clientr.Background = red;
            }

            if (tbx_dateshippedl.Text == tbx_dateshippedr.Text)
            {
                tbx_dateshippedl.Background = green;
                tbx_dateshippedr.Background = green;
            }
            else
            {
                tbx_dateshippedl.Background = red;
                tbx_dateshippedr.Background = red;
            }

            if (tbx_freightl.Text == tbx_freightr.Text)
            {
                tbx_freightl.Background = green;
                tbx_freightr.Background = green;
            }
            else
            {
                tbx_freightl.Background = red;
                tbx_freightr.Background = red;
            }

            if (tbx_partsl.Text == tbx_partsr.Text)
            {
                tbx_partsl.Background = green;
                tbx_partsr.Background = green;
            }
            else
            {
                tbx_partsl.Background = red;
                tbx_partsr.Background = red;
            }

            if (tbx_roNl.Text == tbx_roNr.Text)
            {
                tbx_roNl.Background = green;
                tbx_roNr.Background = green;
            }
            else
            {
                tbx_roNl.Background = red;
                tbx_roNr.Background = red;
            }

            if (tbx_taxl.Text == tbx_taxr.Text)
            {
                tbx_taxl.Background = green;
                tbx_taxr.Background = green;
            }
            else
            {
                tbx_taxl.Background = red;
                tbx_taxr.Background = red;
            }

            if (tbx_vendorl.Text == tbx_vendorr.Text)
            {
                tbx_vendorl.Background = green;
                tbx_vendorr.Background = green;
            }
            else
            {
                tbx_vendorl.Background = red;
                tbx_vendorr.Background = red;
            }

            if (tbx_totall.Text == tbx_totalr.Text)
            {
                tbx_totall.Background = green;
                tbx_totalr.Background = green;
            }
            else
            {
                tbx_totall.Background = red;
                tbx_totalr.Background = red;
            }

            if (tbx_whopayl.Text == tbx_whopayr.Text)
            {
                tbx_whopayl.Background = green;
                tbx_whopayr.Background = green;
            }
            else
            {
                tbx_whopayl.Background = red;
                tbx_whopayr.Background = red;
            }

            if (tbx_statusl.Text == tbx_statusr.Text)
            {
                tbx_statusl.Background = green;
                tbx_statusr.Background = green;
            }
            else
            {
                tbx_statusl.Background = red;
                tbx_statusr.Background = red;
            }

            if (tbx_envIdl.Text == tbx_envIdr.Text)
            {
                tbx_envIdl.Background = green;
                tbx_envIdr.Background = green;
            }
            else
            {
                tbx_envIdl.Background = red;
                tbx_envIdr.Background = red;
            }
        }

        /// <summary>
        /// Fills the left column from the chosen entry, recompares the header fields, then rebuilds
        /// both item panels and recompares the rows.
        /// </summary>
        private async void cmb_left_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmb_left.SelectedItem is Label label)
            {
                if(label.Tag is ReqInvoiceHistory item)
                {
                    // The work is queued through Dispatcher.BeginInvoke and awaited. When the
                    // constructor sets both SelectedIndex values, this queued work therefore runs
                    // after both selections are in place and can read cmb_right's choice.
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tbx_namel.Text = DefaultData._instance.GetNameOfUser(item.act_user);
                        tbx_dateinvl.Text = item.date_invoice.ToString();
                        tbx_actionl.Text = item.action;
                        tbx_clientl.Text = item.client;
                        tbx_dateshippedl.Text = item.date_shipped.ToString();
                        // "c" formats with the current culture's currency pattern; the right side
                        // uses the same format, so equal amounts produce equal text.
                        tbx_freightl.Text = item.freight.ToString("c");
                        tbx_partsl.Text = item.parts;
                        tbx_roNl.Text = item.ro_num;
                        tbx_taxl.Text = item.tax;
                        tbx_vendorl.Text = SubletVendor.Instance.GetVendorName(item.vendor_id);
                        tbx_totall.Text = item.total.ToString("c");
                        tbx_whopayl.Text = GetWhoPayName(item.who_pay);
                        // Codes are shown through GetWhoPayName and GetStatusName, so two
                        // different unknown codes both display as empty and count as a match.
                        tbx_statusl.Text = GetStatusName(item.f_status);
                        tbx_envIdl.Text = item.envelope_id.ToString();

                        // Header colours are recomputed after every change on either side, since
                        // both sides' text boxes feed Compare.
                        Compare();

                        // Both item panels are rebuilt rather than recoloured, because
                        // CompareItems and CompareItem paint the row controls themselves. Fresh
                        // rows start from the plain grey background, so colours from the previous
                        // pairing cannot linger.
                        stp_sel.Children.Clear();

                        foreach (var i in item.items)
                        {
                            var uc = new InvoiceHistoryRowUC(i);
                            uc.Background = "#7F7F7F".ToBrush();
                            stp_sel.Children.Add(uc);
                        }

                        // If the right combo has no selection yet, stp_na keeps the rows it
                        // already had, and CompareItems compares against those.
                        if (cmb_right.SelectedItem is Label ol && ol.Tag is ReqInvoiceHistory other)
                        {
                            stp_na.Children.Clear();
                            foreach (var j in other.items)
                            {
                                var ouc = new InvoiceHistoryRowUC(j);
                                ouc.Background = "#7F7F7F".ToBrush();
                                // Right-panel rows are fixed at a height of 40 in both handlers,
                                // while left-panel rows keep their default height.
                                ouc.Height = 40;
                                stp_na.Children.Add(ouc);
                            }
                        }

                        CompareItems(stp_sel, stp_na);
                    }));
                }
            }
        }

        /// <summary>
        /// Matches rows across the two panels by equal db_ref and unique_seq text. Matched pairs
        /// get field-level colours from CompareItem, and rows without a partner on the other side
        /// get an orange background.
        /// </summary>
        private void CompareItems(StackPanel left, StackPanel right)
        {
            // If either panel is empty, nothing is coloured and every row stays grey. An entry
            // with no items therefore does not flag the other side's rows as unmatched.
            if (left.Children.Count != 0 && right.Children.Count != 0)
            {
                foreach (InvoiceHistoryRowUC lihr in left.Children)
                {
                    bool found = false;
                    // Every right row with the same keys is compared, because found does not stop
                    // the loop. With duplicate keys, the left row's field borders end up coloured
                    // by the last matching right row.
                    foreach (InvoiceHistoryRowUC rihr in right.Children)
                    {
                        if (lihr.tbx_db_ref.Text == rihr.tbx_db_ref.Text && lihr.tbx_unique_seq.Text == rihr.tbx_unique_seq.Text)
                        {
                            CompareItem(lihr, rihr, false);
                            found = true;
                        }
                    }
                    // An orange background marks a left row whose key pair does not appear on the
                    // right, for example an item added in only one snapshot.
                    if (!found) lihr.Background = Brushes.Orange;
                }
                // This second pass only finds right rows that have no partner; matched right rows
                // were already coloured during the first pass.
                foreach (InvoiceHistoryRowUC rihr in right.Children)
                {
                    bool found = false;
                    foreach (InvoiceHistoryRowUC lihr in left.Children)
                    {
                        if (lihr.tbx_db_ref.Text == rihr.tbx_db_ref.Text && lihr.tbx_unique_seq.Text == rihr.tbx_unique_seq.Text)
                            found = true;
                    }
                    if (!found) rihr.Background = Brushes.Orange;
                }
            }
        }

        /// <summary>
        /// Colours each field border of a row pair green for equal text and red otherwise.
        /// CompareItems calls it only for rows whose keys already match, so from there the orange
        /// branch at the end is not reached.
        /// </summary>
        private void CompareItem(InvoiceHistoryRowUC lihr, InvoiceHistoryRowUC rihr, bool f = false)
        {
            if (lihr.tbx_db_ref.Text == rihr.tbx_db_ref.Text && lihr.tbx_unique_seq.Text == rihr.tbx_unique_seq.Text)
            {
                if (lihr.tbx_alt_num.Text == rihr.tbx_alt_num.Text)
                {
                    lihr.br_alt_num.Background = green;
                    rihr.br_alt_num.Background = green;
                }
                else
                {
                    lihr.br_alt_num.Background = red;
                    rihr.br_alt_num.Background = red;
                }

                if (lihr.tbx_comm.Text == rihr.tbx_comm.Text)
                {
                    lihr.br_comm.Background = green;
                    rihr.br_comm.Background = green;
                }
                else
                {
                    lihr.br_comm.Background = red;
                    rihr.br_comm.Background = red;
                }

                // IsChecked is a nullable bool, so two unset (null) check boxes count as equal,
                // while null against false is painted red.
                if (lihr.cbx_is_core.IsChecked == rihr.cbx_is_core.IsChecked)
                {
                    lihr.br_is_core.Background = green;
                    rihr.br_is_core.Background = green;
                }
                else
                {
                    lihr.br_is_core.Background = red;
                    rihr.br_is_core.Background = red;
                }

                if (lihr.tbx_item_type.Text == rihr.tbx_item_type.Text)
                {
                    lihr.br_item_type.Background = green;
                    rihr.br_item_type.Background = green;
                }
                else
                {
                    lihr.br_item_type.Background = red;
                    rihr.br_item_type.Background = red;
                }

                if (lihr.tbx_m_qty.Text == rihr.tbx_m_qty.Text)
                {
                    lihr.br_m_qty.Background = green;
                    rihr.br_m_qty.Background = green;
                }
                else
                {
                    lihr.br_m_qty.Background = red;
                    rihr.br_m_qty.Background = red;
                }

                if (lihr.tbx_oem_number.Text == rihr.tbx_oem_number.Text)
                {
                    lihr.br_oem_number.Background = green;
                    rihr.br_oem_number.Background = green;
                }
                else
                {
                    lihr.br_oem_number.Background = red;
                    rihr.br_oem_number.Background = red;
                }

                if (lihr.tbx_description.Text == rihr.tbx_description.Text)
                {
                    lihr.br_description.Background = green;
                    rihr.br_description.Background = green;
                }
                else
                {
                    lihr.br_description.Background = red;
                    rihr.br_description.Background = red;
                }

                if (lihr.tbx_price.Text == rihr.tbx_price.Text)
                {
                    lihr.br_price.Background = green;
                    rihr.br_price.Background = green;
                }
                else
                {
                    lihr.br_price.Background = red;
                    rihr.br_price.Background = red;
                }

                if (lihr.tbx_net.Text == rihr.tbx_net.Text)
                {
                    lihr.br_net.Background = green;
                    rihr.br_net.Background = green;
                }
                else
                {
                    lihr.br_net.Background = red;
                    rihr.br_net.Background = red;
                }

                if (lihr.tbx_list.Text == rihr.tbx_list.Text)
                {
                    lihr.br_list.Background = green;
                    rihr.br_list.Background = green;
                }
                else
                {
                    lihr.br_list.Background = red;
                    rihr.br_list.Background = red;
                }

                if (lihr.tbx_qty.Text == rihr.tbx_qty.Text)
                {
                    lihr.br_qty.Background = green;
                    rihr.br_qty.Background = green;
                }
                else
                {
                    lihr.br_qty.Background = red;
                    rihr.br_qty.Background = red;
                }
            }
            else
            {
                lihr.Background = Brushes.Orange;
                rihr.Background = Brushes.Orange;
            }
        }

        /// <summary>
        /// Mirror of the left handler: fills the right text boxes, rebuilds stp_na from the chosen
        /// entry and stp_sel from the left selection, then recompares. A change to row building or
        /// colouring here must be matched in cmb_left_SelectionChanged, or the two sides will paint
        /// differently depending on which combo changed last.
        /// </summary>
        private async void cmb_right_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmb_right.SelectedItem is Label label)
            {
                if (label.Tag is ReqInvoiceHistory item)
                {
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tbx_namer.Text = DefaultData._instance.GetNameOfUser(item.act_user);
                        tbx_dateinvr.Text = item.date_invoice.ToString();
                        tbx_actionr.Text = item.action;
                        tbx_clientr.Text = item.client;
                        tbx_dateshippedr.Text = item.date_shipped.ToString();
                        tbx_freightr.Text = item.freight.ToString("c");
                        tbx_partsr.Text = item.parts;
                        tbx_roNr.Text = item.ro_num;
                        tbx_taxr.Text = item.tax;
                        tbx_vendorr.Text = SubletVendor.Instance.GetVendorName(item.vendor_id);
                        tbx_totalr.Text = item.total.ToString("c");
                        tbx_whopayr.Text = GetWhoPayName(item.who_pay);
                        tbx_statusr.Text = GetStatusName(item.f_status);
                        tbx_envIdr.Text = item.envelope_id.ToString();

                        Compare();

                        stp_na.Children.Clear();

                        foreach (var i in item.items)
                        {
                            var uc = new InvoiceHistoryRowUC(i);
                            uc.Background = "#7F7F7F".ToBrush();
                            uc.Height = 40;
                            stp_na.Children.Add(uc);
                        }

                        // Rebuilding the left panel here also clears the colours that CompareItems
                        // left on its rows from the previous pairing.
                        if (cmb_left.SelectedItem is Label ol && ol.Tag is ReqInvoiceHistory other)
                        {
                            stp_sel.Children.Clear();
                            foreach (var j in other.items)
                            {
                                var ouc = new InvoiceHistoryRowUC(j);
                                ouc.Background = "#7F7F7F".ToBrush();
                                stp_sel.Children.Add(ouc);
                            }
                        }

                        CompareItems(stp_sel, stp_na);
                    }));
                }
            }
        }

        public static void SplitterTo(string s)
        {

        }
    }
}
