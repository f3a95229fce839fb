/*
 * Holds two row controls. SubletRow shows a saved sublet with its vendors, and each vendor has an
 * " x " label that unlinks it. Its add button's Tag holds the sublet id, which is used to link a
 * vendor picked in AddVendorWindow and append that vendor to the list. Deleting the sublet removes
 * the row from its parent panel. VendorAddRow shows one vendor's name, labor type and contact
 * lines, and reports clicks through the clickRow delegate, which AddVendorWindow uses to return
 * the choice.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Tools.miniForms
{
    /// <summary>
    /// Логика взаимодействия для SubletRow.xaml
    /// </summary>
    public partial class SubletRow : ContentControl
    {
        public SubletItem sublet;
        public SubletRow()
        {
            InitializeComponent();
        }
        public SubletRow(SubletItem item)
        {
            InitializeComponent();
            sublet = item;
            SubletNAme.Text = item.sublet;
            IsSublet.Tag = item.is_sublet ? "1" : "0";
            // The Tag carries the sublet id so that Button_Click can read it back as the target of
            // a new vendor link.
            AddBtn.Tag = item.sublet_id;
            foreach (var ven in item.vendors)
            {
                // Each remove label carries both ids in its Tag, and LDelMouseDown reads them back
                // by these same keys, so the key names must match there.
                var data = new Dictionary<string, int>
                {
                    { "vendor_id", ven.vendor_id },
                    { "sid", item.sublet_id },
                };
                StackPanel sp = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };
                Label v = new Label
                {
                    Content = ven.name,
                };
                sp.Children.Add(v);
                Label x = new Label
                {
                    Content = " x ",
                    Tag = data,
                    Cursor = Cursors.Hand
                };
                x.MouseDown += LDelMouseDown;
                sp.Children.Add(x);
                // Each vendor is a horizontal panel inside VendorsList; LDelMouseDown relies on
                // this two-level nesting to find the panel and remove it.
                VendorsList.Children.Add(sp);
            }
            AutoSend.IsChecked = item.send_type==1;
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Flips the toggle's Tag between "1" and "0" on screen only; nothing here writes the
        /// change to sublet or to storage.
        /// </summary>
        private void MBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            int bt;
            int.TryParse(btn.Tag.ToString(),out bt);
            if (bt == 1)
            {
                btn.Tag = "0";
                return;
            }
            btn.Tag = "1";
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SubletVendorItem v = null;
            AddVendorWindow av = new AddVendorWindow(false);
            int bt;
            // The Tag holds sublet_id as an int, so ToString and a parse give back the id, or 0 if
            // parsing fails.
            int.TryParse(((Button)sender).Tag.ToString(),out bt);
            var d = av.ShowDialog();
            v = av.vendor;
            if (d.Value && v != null)
            {
                SetVendor(v, bt);
            }
        }
        private async void SetVendor(SubletVendorItem v, int sid)
        {
            int a = await DataReader.SetVendorToSublet(v.vendor_id, sid);
            var data = new Dictionary<string, int>
            {
                { "vendor_id", v.vendor_id },
                { "sid", sid },
            };
            // The vendor's panel is added only when the link call returns a positive result, so
            // the list shows only vendors that were linked.
            if (a > 0)
            {
                StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal };
                Label vn = new Label
                {
                    Content = v.name,
                };
                sp.Children.Add(vn);
                Label x = new Label
                {
                    Content = " x ",
                    Tag = data,
                    Cursor = Cursors.Hand
                };
                x.MouseDown += LDelMouseDown;
                sp.Children.Add(x);
                VendorsList.Children.Add(sp);
            }
        }

        private async void LDelMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                try
                {
                    Label l = (Label)sender;
                    Dictionary<string, int> data = (Dictionary<string, int>)l.Tag;
                    var d = WMessageBox.Show("Are your sure want to delete this vendor?", true, true, false);
                    // Cancel leaves both the stored link and the on-screen panel untouched.
                    if (d == DialogResult.Cancel) { return; }
                    int id;
                    // A missing key leaves its id at 0.
                    data.TryGetValue("vendor_id", out id);
                    int sid;
                    data.TryGetValue("sid", out sid);
                    await DataReader.DeleteVendorToSublet(id, sid);
                    // Walks from the label to its vendor panel and then to VendorsList, and
                    // removes the panel after the delete call has finished; a failed cast here
                    // falls into the empty catch.
                    StackPanel sp = (StackPanel)l.Parent;
                    StackPanel sp1 = ((StackPanel)sp.Parent);
                    sp1.Children.Remove(sp);
                }
                catch { }
            }
        }

        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var d = WMessageBox.Show("Are your sure want to delete this sublet labor?", true, true, false);
            if (d == DialogResult.Cancel)
            {
                return;
            }
            // The sublet is deleted in storage first; if the parent is not a StackPanel, the cast
            // throws and the catch leaves the row on screen.
            await DataReader.DeleteSublet(sublet.sublet_id);
            try
            {
                StackPanel sp = (StackPanel)Parent;
                sp.Children.Remove(this);
            }
            catch 
            {

            }
        }
    }

    /// <summary>
    /// Логика взаимодействия для VendorAddRow.xaml
    /// </summary>
    public partial class VendorAddRow : ContentControl
    {
        public SubletVendorItem vendor;
        /// <summary>
        /// Assigned by the owner; while it is null, clicks do nothing because of the
        /// null-conditional invoke.
        /// </summary>
        public ClickRow clickRow;

        public delegate void ClickRow(SubletVendorItem item);

        public VendorAddRow()
        {
            InitializeComponent();
        }
        public VendorAddRow(SubletVendorItem item)
        {

            InitializeComponent();
            vendor = item;
            VendorName.Text = item.name;
            VendorLabor.Text = item.type_labor;
            // Email, phone and zip are stacked on three lines, separated by CR LF.
            VendorInfo.Text = item.email+"\r\n"+item.phone+"\r\n"+item.zip;

        }

        private void Row_MouseDown(object sender, MouseButtonEventArgs e)
        {
            clickRow?.Invoke(vendor);
        }
    }


}
