/*
 * A WPF dialog gathers a warehouse part's description, OEM number, price, comment, core-charge
 * flag and an optional vendor, then saves the part through DataReader and adds it to the shared
 * DefaultData parts list. Callers open it with PShowDialog, which blocks until the window closes
 * and returns the part built by Save, or null if it was closed without saving. Grids tagged 1 to 3
 * close, maximize or minimize the window, and the header grid also drags it.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Tools.miniForms;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class AddEmptyPart
    {
        SubletVendorItem vendor;
        DetailItem detail;
        WHPart part;
        public long env_id;



        public AddEmptyPart()
        {InitializeComponent();}
        /// <summary>
        /// The envelope id given here becomes the saved part's envelope_id; the parameterless
        /// constructor leaves it 0.
        /// </summary>
        public AddEmptyPart(long _env_id)
        {InitializeComponent(); env_id = _env_id;}

        private void CloseEvent()
        {Close();}
        public void MClose()
        {Close();}
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;
                if (sender is System.Windows.Controls.Grid)
                {
                    int parsedTag;
                    // A Tag that does not parse leaves tag at 0, which matches no case; a null Tag
                    // throws and the empty catch swallows it.
                    int.TryParse((sender as System.Windows.Controls.Grid).Tag.ToString(), out parsedTag);
                    tag = parsedTag;
                }
                switch (tag)
                {
                    case 1: MClose(); break;
                    case 2: { if ((this.WindowState == System.Windows.WindowState.Maximized)) { this.WindowState = System.Windows.WindowState.Normal; } else { this.WindowState = System.Windows.WindowState.Maximized; } } break;
                    case 3: { if ((this.WindowState == System.Windows.WindowState.Minimized)) { this.WindowState = System.Windows.WindowState.Normal; } else { this.WindowState = System.Windows.WindowState.Minimized; } } break;// min
                }
            }
            catch { }
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Normal) { this.WindowState = WindowState.Maximized; } else { this.WindowState = WindowState.Normal; }
            }
            if (e.ChangedButton == MouseButton.Left)
            { this.DragMove(); }
        }


        public WHPart PShowDialog()
        {
            // Returns once Save_Click or the tag-1 grid closes the window.
            this.ShowDialog();
            return part;
        }

        private void Vendor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var VW = new AddVendorWindow(true);
            var T = VW.ShowDialog();
            var v = VW.vendor;
            // ShowDialog returns a nullable bool; a cancelled choice keeps whatever vendor was
            // selected before.
            if (T.Value && v != null) { vendor = v; Vendor.Text = v.name + " " + v.phone; }
        }

        private async void Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            part = new WHPart();
            part.line_description = Desc.Text;
            part.oem_number = OEM.Text;
            part.company_id = SessionInfo.Instance.company_id;
            part.envelope_id = env_id;
            part.type = 0;
            double price;
            // Text that does not parse, such as an empty box, gives a price of 0.
            part.price = double.TryParse(Price.Text, out price) ? price : 0;
            part.vendor_id = vendor != null ? vendor.vendor_id : 0;
            part.comment = Comment.Text;
            part.core_charge = corech.IsChecked == true ?1:0;
            // A result above zero is taken as the new id; otherwise the part is still returned,
            // without an id and without being added to the list.
            var ttt = await DataReader.SavePart(part);
            if (ttt > 0) { part.id = ttt; DefaultData.Instance.parts_list.Add(part); }
            Close();
        }

        private void Price_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            Regex reg = new Regex("^[.][0-9]+$|^[0-9]*[.]{0,1}[0-9]*$");
            {
                // Tests the text as it would read with the keystroke inserted at the caret, so
                // "12" plus "." gives "12." and is accepted, while "1.2" plus "." gives "1.2." and
                // is blocked.
                e.Handled = !reg.IsMatch((sender as System.Windows.Controls.TextBox).Text.Insert((sender as System.Windows.Controls.TextBox).SelectionStart, e.Text));
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        { vendor = null; Vendor.Text = "Click to choose"; }

        private void EstCheckBox_KeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}
