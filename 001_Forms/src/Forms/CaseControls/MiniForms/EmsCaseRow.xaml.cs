/*
 * Summarizes one EmsCase as a row (claim, vehicle, owner, contact, deductible, VIN, file) with a
 * collapsible panel holding one EmsDetRow per detail. After confirmation, the upload button passes
 * the case's file path and the envelope id to DataReader.LoadEms. The parameterless constructor
 * fills nothing and leaves ems null.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.ViewModels;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for EmsCaseRow.xaml
    /// </summary>
    public partial class EmsCaseRow : UserControl
    {
        private EmsCase ems = null;
        private long env_id = 0;

        public EmsCaseRow()
        {
            InitializeComponent();
            DataContext = LanguageVM.INS;
        }
        public EmsCaseRow( EmsCase c, long _env_id = 0)
        {
            InitializeComponent();
            DataContext = LanguageVM.INS;

            ems = c;
            Claim.Text = c.Claim;
            Veh.Text = c.VYear.ToString() + " " + c.Make + " " + c.Model;
            Owner.Text =  c.FirstName + " " + c.LastName;
            Phone.Text =  c.Phone;
            Email.Text =  c.Email;
            // Two decimals after a dollar sign, e.g. 250 shows "Deductible: $250.00".
            Ded.Text = "Deductible: $" +  c.Deductible.ToString("F2");
            Vin.Text = c.Vin;
            File.Text = c.FileName;
            // Defaults to 0 when the caller gives no envelope id.
            env_id = _env_id;

            foreach ( var item in c.Details )
            {

                EmsDetRow i = new EmsDetRow( item );
                DetTable.Children.Add(i);
            }
        }

        /// <summary>
        /// Each click on the row flips the details panel between collapsed and visible.
        /// </summary>
        private void mGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ( Details.Visibility == Visibility.Collapsed )
            {
                Details.Visibility = Visibility.Visible;
            }
            else
            {
                Details.Visibility = Visibility.Collapsed;
            }
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            Owner.Focus();

            // Loading starts only after the user confirms; the follow-up message appears once
            // LoadEms returns.
            if (WMessageBox.Show("Are you sure want to upload estimate?", true, true, false) == DialogResult.OK)
            {
                await DataReader.LoadEms(ems.FilePath, env_id);
                WMessageBox.Show("Estimate will be loaded soon", false, false, true);
            }
        }

        /// <summary>
        /// Return is left unhandled so the key event keeps routing.
        /// </summary>
        private void Button_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = false;
            }
        }
    }
}
