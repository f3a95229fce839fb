/*
 * Shows every vendor in the shared SubletVendor list as a VendorRow in STABLE, with alternating
 * row colours. It rebuilds the whole list whenever the shared event manager raises AddNewVendor.
 * The add button appends a row only after the vendor has been saved and given an id. Typing in the
 * search box hides rows whose name does not match, and unloading the control unsubscribes it from
 * the event manager.
 */
using IxroVio.Forms.Controls;
using IxroVio.Forms.Tools.miniForms;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Tools
{
    /// <summary>
    /// Interaction logic for VendorFlow.xaml
    /// </summary>
    public partial class VendorFlow : ContentControl
    {
        /// <summary>
        /// This is the process-wide event manager; the subscription made in the constructor lasts
        /// until Unloaded removes it and clears this field.
        /// </summary>
        private EvenManager.WFEventManager _ev = EvenManager.WFEventManager.Instance;
        public VendorFlow()
        {
            InitializeComponent();
            Generate();
            _ev.RiseAction += _ev_RiseAction;
        }

        private void _ev_RiseAction(object sender, EvenManager.Events ev, object data)
        {
            if (ev == EvenManager.Events.AddNewVendor)
            {
                Generate();
            }
        }
        void Generate()
        {
            // k counts rows from 1, so odd rows (1, 3, …) get #979797 and even rows get #7F7F7F.
            int k = 1;
            // Clearing first lets repeated AddNewVendor events rebuild the list without
            // duplicating rows.
            STABLE.Children.Clear();
            foreach (Data.DataInfo.@SubletVendorItem v in Data.DataInfo.SubletVendor.Instance.all_vendor_list)
            {
                string bg = "#979797";
                if( k%2 == 0 ) bg = "#7F7F7F";
                VendorRow r = new VendorRow(v);
                r.Row.Background = bg.ToBrush();
                STABLE.Children.Add(r);
                k++;
            }
        }
        private void AddVendorBtn_Click(object sender, RoutedEventArgs e)
        {

            AddNewVendor v = new AddNewVendor();
            bool? z = v.ShowDialog();
            Data.DataInfo.SubletVendorItem a = v.vendor;
            // ShowDialog returns false when the dialog closes without setting DialogResult to
            // true, so Value is safe to read here and only an accepted dialog adds a vendor.
            if (z.Value)
                AddVendor(a);
        }

        /// <summary>
        /// SaveNewVendor returns the stored id; a result of 0 or less leaves both the list and the
        /// shared vendor collection untouched. The row colour is picked from the current child
        /// count rather than from a running counter.
        /// </summary>
        public async void AddVendor(Data.DataInfo.SubletVendorItem vendor)
        {
            int vId = await Data.DataReader.SaveNewVendor(vendor);
            if (vId > 0)
            {
                vendor.vendor_id = vId;
                int k = STABLE.Children.Count;
                string bg = "#979797";                
                if (k % 2 == 0) bg = "#7F7F7F";
                VendorRow r = new VendorRow(vendor);
                Data.DataInfo.SubletVendor.Instance.AddVendor(vendor);
                r.Row.Background = bg.ToBrush();
                STABLE.Children.Add(r);

            }
        }

        private void VendorTable_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }

        private void ContentControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The scroll area takes the table's height minus a fixed 180 units, so it is
            // recomputed on every resize.
            fScroll.Height = VendorTable.ActualHeight - 180;
        }

        private void ContentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if(_ev!=null)
            {
                // Removing the handler stops the shared manager from keeping this control alive
                // and from rebuilding a list that is no longer shown.
                _ev.RiseAction -= _ev_RiseAction;
                _ev = null;
            }
        }
        private void SearchExp(string t)
        {
            foreach (UIElement el in STABLE.Children)
            {
                if (el is VendorRow)
                {
                    VendorRow sr = (VendorRow)el;
                    // Empty text shows every row. Otherwise both sides are trimmed and
                    // upper-cased, so a search for " acme" shows a vendor named "ACME Parts".
                    if (string.IsNullOrEmpty(t))
                    {
                        sr.Visibility = Visibility.Visible;
                    }
                    else if (sr.vendor.name.ToUpper().Trim().Contains(t.ToUpper().Trim()))
                    {
                        sr.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        sr.Visibility = Visibility.Collapsed;
                    }
                }
            }
            // The header label is shown only while no filter is applied.
            this.hdLabel.Visibility = (string.IsNullOrEmpty(t) ? Visibility.Visible : Visibility.Hidden);
        }
        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear mark (crst) appears only while there is search text.
            crst.Visibility = (srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden);
            SearchExp(srchText.Text);
        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Setting Text also raises TextChanged, which already filters; the explicit call
            // repeats that with empty text.
            srchText.Text = "";
            SearchExp(srchText.Text);
        }

        private void SrchText_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
