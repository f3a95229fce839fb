/*
 * Backs a warehouse toolbar control made of a search box, whose text is pushed to whatever
 * callback is set in wHSearch, and buttons and menu items that each open a tool window. Text and
 * DataContext changes call wHSearch with srch left at its default of true, while the clear handler
 * sends an empty string with srch set to false. The invoice and vendor buttons add checks: only
 * one invoice window may be open, and a new vendor is saved through DataReader and then cached in
 * DefaultData if it receives a positive id.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.CaseControls.EstLineRuleForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Settings;
using IxroVio.Forms.Tools;
using IxroVio.Forms.WHouse.Items;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Forms.WHouse;
using IxroVio.Forms.Tools.miniForms;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for NewWHMenu.xaml
    /// </summary>
    /// 
    public partial class NewWHMenu : ContentControl
    {
        /// <summary>
        /// Callback shape for search updates; srch defaults to true, and the clear handler passes
        /// false.
        /// </summary>
        public delegate void WHSearch(object sender, object data, bool srch = true);

        /// <summary>
        /// If this is left null, every search handler skips the call and only updates the clear
        /// button and hint label.
        /// </summary>
        public WHSearch wHSearch;

        public NewWHMenu()
        {
            InitializeComponent();
        }

        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Opens the filter list's context menu on a normal click, so no right-click is needed.
        /// </summary>
        private void NbtFLTR_Click(object sender, RoutedEventArgs e)
        {
            this.ListsBtn.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Sends the current text and updates visibility when the DataContext changes; here the
        /// clear button is Collapsed rather than Hidden when the box is empty.
        /// </summary>
        private void SrchText_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.wHSearch != null)
                this.wHSearch(this, this.srchText.Text);

            this.crst.Visibility = this.srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            this.hdLabel.Visibility = this.srchText.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(this.wHSearch != null)
                this.wHSearch(this, this.srchText.Text);

            this.crst.Visibility = this.srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            this.hdLabel.Visibility = this.srchText.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Clears the search box and notifies the listener with srch set to false.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.srchText.Text = "";
            if (this.wHSearch != null)
                this.wHSearch(this, this.srchText.Text, false);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyPart wnd = new AddEmptyPart();
            wnd.Show();
        }

        /// <summary>
        /// When AddPartInvoice.IsOpenWIndow returns false, this is treated as another invoice
        /// window already being open, so a message is shown and no window is created.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (!AddPartInvoice.IsOpenWIndow())
            {
                WMessageBox.Show("One of Invoice window already open, please close it for open another", true, false, true);
                return;
            }

            AddPartInvoice wnd = new AddPartInvoice(false);

            try
            {
                wnd.Show();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows the vendor dialog modally. The vendor is saved only on a true result, and only an
        /// id above 0 is written back to the vendor and cached in DefaultData.
        /// </summary>
        private async void Button_Click_2(object sender, RoutedEventArgs e)
        {
            AddNewVendor adv = new AddNewVendor(false);
            bool? x = adv.ShowDialog();

            if (x is true)
            {
                int v_id = await DataReader.SaveNewVendor(adv.vendor);
                if (v_id > 0)
                {
                    adv.vendor.vendor_id = v_id;
                    DefaultData.Instance.SaveVendor(adv.vendor);
                }
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            ChooseCaseWindow cc = new ChooseCaseWindow(false, false);
            cc.Show();
        }

        /// <summary>
        /// Load is called after Show, so the window is already on screen while it loads.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            CheckEmsWindow cc = new CheckEmsWindow(0);
            cc.Show();
            cc.Load();
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            SubletWindow cc = new SubletWindow(true);
            cc.Show();
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            InvoicePicsWindow InvWnd = new InvoicePicsWindow(true);
            InvWnd.Show();
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            EstRuleTriggers ertWnd = new EstRuleTriggers(true);
            ertWnd.Show();
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            EstLineRuleTpls ertWnd = new EstLineRuleTpls();
            ertWnd.Show();
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            CaseCheckListWindow ertWnd = new CaseCheckListWindow();
            ertWnd.Show();
        }

        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            ZeroLaborExceptionListWindow zlWnd = new ZeroLaborExceptionListWindow();
            zlWnd.Show();
        }
    }
}
