/*
 * Loads phones and sublet vendors, then lists every sublet as a SubletRow in STABLE with
 * alternating colours. Menu buttons tagged 1 and 2 swap the content of mTarget between the saved
 * main grid and a new VendorFlow, and the pressed button stays disabled. Adding a sublet saves it
 * first and appends a row only once an id comes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Forms.Tools.miniForms;
using IxroVio.Forms.Controls;
using IxroVio.Data.DataInfo;
using IxroVio.Data;

namespace IxroVio.Forms.Tools
{
    /// <summary>
    /// Interaction logic for VendorsTool.xaml
    /// </summary>
    public partial class VendorsTool : ContentControl
    {
        private bool isVen = false;
        /// <summary>
        /// Keeps a reference to EstTable so menu 1 can put it back after mTarget has been cleared
        /// for the vendor view.
        /// </summary>
        public Grid MAINg;
        public VendorsTool(bool _isVen = false)
        {
            InitializeComponent();
            isVen = _isVen;
            // GeneradeMain is async void, so the constructor returns before the data arrives and
            // the rows appear later.
            GeneradeMain();

        }

        

        private async void GeneradeMain()
        {
            // The two loads run one after the other, and the sublet list is read only after both
            // have finished.
            await Data.DataReader.GetPhones();
            await Data.DataReader.GetSubletVendors();


            int k = 1;
            foreach (SubletItem c in Data.DataInfo.SubletVendor.Instance.all_sublet)
            {
                string bg = "#979797";
                if ( k % 2 == 0) bg = "#7F7F7F";
                SubletRow r = new SubletRow(c);
                r.Row.Background = bg.ToBrush();
                STABLE.Children.Add(r);
                k++;

            }

            // With the flag set, the vendor list replaces the main grid as soon as the sublets
            // have been listed.
            if (isVen)
            {
                SetVendorsList();
            }
        }

        public void SetVendorsList()
        {
            if (MAINg == null) MAINg = EstTable;
            mTarget.Children.Clear();
            VendorFlow v = new VendorFlow();
            v.Height = mPlace.ActualHeight ;
            mTarget.Children.Add(v);
        }
        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            int t;
            // Tags other than 1 and 2 change no content; they only move the disabled state to this
            // button.
            int.TryParse(((Button)sender).Tag.ToString(), out t);
            switch (t)
            {

                case 1: mTarget.Children.Clear();
                    if (MAINg != null) mTarget.Children.Add(MAINg);
                    break;
                case 2:
                    if (MAINg == null) MAINg = EstTable;
                    mTarget.Children.Clear();
                    VendorFlow v = new VendorFlow();
                    v.Height = mPlace.ActualHeight - 50;
 
                    mTarget.Children.Add(v);

                    break;
            }

            // Every button is re-enabled first and then the clicked one is disabled, so the button
            // for the current view cannot be pressed again.
            foreach (object b in mButtonsList.Children)
            {
                if (b is Button)
                {
                    ((Button)b).IsEnabled = true;
                    ((Button)b).UpdateLayout();
                }
            }

            ((Button)sender).IsEnabled = false;
            ((Button)sender).UpdateLayout();
        }

        private void AddSubletBtn_Click(object sender, RoutedEventArgs e)
        {
            AddSubletWindow a = new AddSubletWindow();
            bool? y = a.ShowDialog();
            SubletItem it = a.sublet;
            // ShowDialog yields false unless the dialog set DialogResult to true, so only an
            // accepted dialog adds a sublet.
            if (y.Value) AddSublet(it);
        }

        private async void AddSublet(SubletItem it)
        {
            // A returned id of 0 or less means nothing was stored, so no row is added and the
            // shared list is left unchanged.
            int newId = await DataReader.SaveNewSublet(it);
            if (newId > 0)
            {
                it.sublet_id = newId;
                int k = STABLE.Children.Count;
                string bg = "#979797";                
                if ( k % 2 == 0) bg = "#7F7F7F";
                SubletRow r = new SubletRow(it);
                r.Row.Background = bg.ToBrush();
                STABLE.Children.Add(r);
                SubletVendor.Instance.AddSublet(it);
            }
        }

        private void EstTable_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }

        private void mPlace_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The scroll area follows the placeholder's height, less a fixed 50 units.
            mScroll.Height = mPlace.ActualHeight - 50;
        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {

        }


        
    }
}
