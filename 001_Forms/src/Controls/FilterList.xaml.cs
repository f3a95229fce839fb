/*
 * Drives a WPF filter bar in which buttons, toggle icons, a custom "days" context menu and two
 * date pickers each turn a user action into a DataInfo.FilterData. That data goes, with an
 * apply/remove flag, to the setFilterData delegate that the host assigns. A button's Tag ("1"
 * active, "0" inactive) and an icon's Opacity (1 active, 0.5 inactive) hold the on/off state, so
 * every click toggles against what is currently shown. GetFilter is the single place that maps
 * button names and menu tags to filter type and value. ClearFilters resets only this visual state
 * and sends nothing to the host.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Helpers;
using DataInfo = IxroVio.Data.DataInfo;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// Interaction logic for FilterList.xaml
    /// </summary>
    public partial class FilterList : ContentControl
    {
        /// <summary>
        /// The bool is true to apply the filter described by data and false to remove it; every
        /// handler here passes both through this delegate.
        /// </summary>
        public delegate void SetFilterData(bool set, DataInfo.FilterData data);
        /// <summary>
        /// Day count chosen from the custom menu; 0 means none. MenuItem_Click sets it and
        /// ClearFilters sets it back to 0.
        /// </summary>
        public int CustomECD = 0;
        /// <summary>
        /// Every call goes through ?.Invoke, so while the host has not assigned this, clicks only
        /// change Tags and opacities.
        /// </summary>
        public SetFilterData setFilterData;
        /// <summary>
        /// Static, so all FilterList instances share these two dates. fbtnTD_Click copies them from
        /// the pickers and nulls them when a toggle turns off; ClearFilters clears the pickers but
        /// does not touch these fields.
        /// </summary>
        public static DateTime? date_from;
        public static DateTime? date_to;
        public FilterList()
        {

            // Must run before SetCMenu, which uses cMenu and looks up EstMenuItemStyle, both of
            // which exist only after the markup is loaded.
            InitializeComponent();
            SetCMenu();
        }

        /// <summary>
        /// Whether btn_cal_Click last opened the "cm" context menu; each click flips it.
        /// </summary>
        private bool chk;

        private void nbtPNT_Click(object sender, RoutedEventArgs e)
        {
            // Hides mGrid by collapsing its height to zero rather than changing its visibility.
            mGrid.Height = 0;
        }

        /// <summary>
        /// Rebuilds cMenu from the configured day counts, so calling it again replaces the items
        /// instead of adding duplicates.
        /// </summary>
        private void SetCMenu()
        {
            cMenu.Items.Clear();
            foreach (var ct in WFSettings.Instance.CustomECD)
            {
                // Only counts above 2 get an item; for example settings 1, 3, 7 yield "Less than 3
                // days" and "Less than 7 days", followed by Reset.
                if (ct > 2)
                {
                    // The Tag carries the day count as text; MenuItem_Click and GetFilter parse it
                    // back into an int.
                    var cMenuItem = new MenuItem { Tag = ct.ToString(), FontSize = 16, Foreground = "#979797".ToBrush() };
                    cMenuItem.Click += MenuItem_Click;
                    cMenuItem.Header = "Less than " + ct + " days"; 
                    // FindResource throws if the key is missing; the "as Style" cast yields null
                    // only if the resource exists but is not a Style.
                    cMenuItem.Style = this.FindResource("EstMenuItemStyle") as Style;
                    cMenu.Items.Add(cMenuItem);
                }
            }
            // Tag "0" makes MenuItem_Click take its removal path and clear the custom filter.
            var cMenuItemreset = new MenuItem { Tag = "0", FontSize = 16, Foreground = "#979797".ToBrush() };
            cMenuItemreset.Click += MenuItem_Click;
            cMenuItemreset.Header = "Reset";
            cMenuItemreset.Style = this.FindResource("EstMenuItemStyle") as Style;
            cMenu.Items.Add(cMenuItemreset);
        }
        /// <summary>
        /// Handler shared by the filter buttons. The clicked button's Tag decides whether this
        /// click turns its filter off ("1") or on, and GetFilter turns the button's Name into the
        /// filter data.
        /// </summary>
        private void fbtnTD_Click(object sender, RoutedEventArgs e)
        {

            // Picker values are copied only when set, so an empty picker leaves the previous
            // static date in place.
            if (dtp_from.SelectedDate != null) { date_from = dtp_from.SelectedDate; }
            if (dtp_to.SelectedDate != null) { date_to = dtp_to.SelectedDate; }
            // Active button: reset its Tag, clear both pickers and static dates, then ask the host
            // to remove this button's filter.
            if (((Button)sender).Tag.ToString() == "1")
            {
                ((Button)sender).Tag = "0";
                dtp_from.SelectedDate = null;
                dtp_to.SelectedDate = null;
                date_from = null;
                date_to = null;
                if (GetFilter(sender, out var f))
                {
                    setFilterData?.Invoke(false, f);
                }
               
            }
            else if (((Button)sender).Name == "fbtnDCRT" && dtp_from.SelectedDate != null && dtp_to.SelectedDate != null)
            {
                // Equal dates pass, so a single-day range is accepted.
                if (dtp_from.SelectedDate <= dtp_to.SelectedDate)
                {
                    if (GetFilter(sender, out var f))
                    {
                        ((Button)sender).Tag = "1";
                        setFilterData?.Invoke(true, f);
                    }
                }
                else
                {
                    // A reversed range shows a message only; the Tag stays "0" and the host is not
                    // called.
                    _ = WMessageBox.Show("Please enter correct date.");
                }
            }
            else
            {
                // Reached by every other inactive button, and also by fbtnDCRT when either picker
                // is empty. GetFilter returning false (an unmapped name) leaves the Tag unchanged.
                if (GetFilter(sender, out var f))
                {
                    ((Button)sender).Tag = "1";
                    setFilterData?.Invoke(true, f);
                }
            }

        }

        /// <summary>
        /// Resets all eleven filter buttons, both pickers, CustomECD and the icon opacities without
        /// invoking setFilterData, so the host must reset its own filter state separately.
        /// </summary>
        public void ClearFilters()
        {
            fbtnCST.Tag = "0";
            fbtnEX.Tag = "0";
            fbtnNN.Tag = "0";            
            fbtnPN.Tag = "0";
            fbtnPR.Tag = "0";
            fbtnSC.Tag = "0";
            fbtnTD.Tag = "0";
            fbtnTR.Tag = "0";
            fbtnUSC.Tag = "0";
            fbtnINS.Tag = "0";            
            fbtnDCRT.Tag = "0";
            dtp_from.SelectedDate = null;
            dtp_to.SelectedDate = null;
            CustomECD = 0;

            // Only Image children are dimmed to the inactive 0.5; other panel children keep their
            // state.
            foreach (var o in IconsPanel.Children)
            {
                if (o is Image)
                {              
                    ((Image)o).Opacity = 0.5;                    
                }
            }
        }

        /// <summary>
        /// Returns false, with a default FilterData, for any sender that is neither a mapped Button
        /// nor a MenuItem. For example, fbtnCST maps to nothing. ECD values per button: fbtnTD 1,
        /// fbtnTR 2, fbtnEX -1, fbtnNN 0.
        /// </summary>
        public bool GetFilter(object sender, out DataInfo.FilterData fdata, List<int> inslist=null)
        {
            bool r = false;
            // Assigned up front so the out parameter has a value on the false path.
            fdata = new DataInfo.FilterData();
            if (sender is Button)
            {
                switch (((Button)sender).Name)
                {
                    case "fbtnTD":
                        fdata = new DataInfo.FilterData(DataInfo.FilterType.ECD, 1);
                        r = true;
                        break;
                    case "fbtnTR":
                        fdata = new DataInfo.FilterData(DataInfo.FilterType.ECD, 2);
                        r = true;
                        break;
                    case "fbtnEX":
                        fdata = new DataInfo.FilterData(DataInfo.FilterType.ECD, -1);
                        r = true;
                        break;
                    case "fbtnNN":
                        fdata = new DataInfo.FilterData(DataInfo.FilterType.ECD, 0);
                        r = true;
                        break;
                    case "fbtnUSC":
                        fdata = new DataInfo.FilterData(DataInfo.FilterType.SUBLET, 1);
                        r = true;
                        break;
                    case "fbtnSC":
                        fdata = new DataInfo.FilterData(DataInfo.FilterType.SUBLET, 2);
                        r = true;
                        break;
                    case "fbtnPR":
                        fdata = new DataInfo.FilterData(DataInfo.FilterType.PART, 1);
                        r = true;
                        break;
                    case "fbtnPN":
                        fdata = new DataInfo.FilterData(DataInfo.FilterType.PART, 2);
                        r = true;
                        break;
                    
                    case "fbtnDCRT":
                        fdata = new DataInfo.FilterData(DataInfo.FilterType.DATECREATED, 1);
                        r = true;
                        break;
                }
                // A non-null inslist overrides whatever the name switch chose, even when the list
                // is empty; FbtnINS_Click relies on this for both apply and remove.
                if (inslist != null)
                {
                    fdata = new DataInfo.FilterData(DataInfo.FilterType.INSURANCE, inslist);
                    r = true;
                }
            }
            // An unparseable Tag becomes 0. Tag "7" gives (ECD, 7); the Reset item gives (ECD, 0),
            // the same pair that fbtnNN produces.
            if (sender is MenuItem)
            {
                int.TryParse(((MenuItem)sender).Tag.ToString(), out int ecd);
                fdata = new DataInfo.FilterData(DataInfo.FilterType.ECD, ecd);
                r = true;
            }
            return r;
        }

        /// <summary>
        /// The list comes from InsuranceSelect's constructor and is checked only after the modal
        /// ShowDialog returns. A non-empty list applies an INSURANCE filter; an empty one marks the
        /// button inactive and sends removal.
        /// </summary>
        private void FbtnINS_Click(object sender, RoutedEventArgs e)
        {
            InsuranceSelect ins = new InsuranceSelect(out
            List<int> inslist);          
            ins.ShowDialog();
          
            if (inslist.Count > 0)
            {
                ((Button)sender).Tag = "1";
                if (GetFilter(sender, out var f, inslist))
                {
                    setFilterData?.Invoke(true, f);
                }
            }
            else
            {
                ((Button)sender).Tag = "0";
                if (GetFilter(sender, out var f, inslist))
                {
                    setFilterData?.Invoke(false, f);
                }
            }
        }

        /// <summary>
        /// Opens the custom-days menu; any exception while opening is swallowed, leaving the bar
        /// unchanged.
        /// </summary>
        private void FbtnCST_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                cMenu.IsOpen = true;
            }
            catch { }
         
        }

        /// <summary>
        /// A positive tag marks fbtnCST active and applies (ECD, days). 0, from Reset or an
        /// unparseable tag, marks it inactive and sends (ECD, 0) for removal.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            int.TryParse(((MenuItem)sender).Tag.ToString(), out int ecd);
            CustomECD = ecd;
            if (ecd > 0)
            {
                fbtnCST.Tag = "1";
                if (GetFilter(sender, out var f))
                {
                    setFilterData?.Invoke(true, f);
                }
            }
            else
            {
                fbtnCST.Tag = "0";
                if (GetFilter(sender, out var f))
                {
                    setFilterData?.Invoke(false, f);
                }
            }
        }

        /// <summary>
        /// Always sends apply=true with no toggle state, so each click is a fresh request rather
        /// than an on/off filter.
        /// </summary>
        private void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
            var fdata = new DataInfo.FilterData(DataInfo.FilterType.Excel, 0);
            setFilterData?.Invoke(true, fdata);
        }

        /// <summary>
        /// Icon click with no effect; no filter is sent.
        /// </summary>
        private void NIcoDBP_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {


        }

        /// <summary>
        /// Pattern shared by the icon handlers: Opacity below 1 means inactive, so a click sets it
        /// to 1 and applies the icon's filter type; otherwise it dims to 0.5 and sends removal.
        /// Opacity is the only record of state.
        /// </summary>
        private void NIcoPIS_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.PARTS_ISSUE);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.PARTS_ISSUE);
                    setFilterData?.Invoke(false, fdata);
                }
            }
        }

        /// <summary>
        /// Same opacity toggle as NIcoPIS_MouseDown, for the NOTPAID icon type.
        /// </summary>
        private void NIcoCNP_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.NOTPAID);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.NOTPAID);
                    setFilterData?.Invoke(false, fdata);
                }
            }

        }

        /// <summary>
        /// Same opacity toggle, for CUSTOMER_MSG.
        /// </summary>
        private void NIcoM_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.CUSTOMER_MSG);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.CUSTOMER_MSG);
                    setFilterData?.Invoke(false, fdata);
                }
            }

        }

        /// <summary>
        /// Same opacity toggle, for INVOICES_ADDED.
        /// </summary>
        private void NIcoI_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.INVOICES_ADDED);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.INVOICES_ADDED);
                    setFilterData?.Invoke(false, fdata);
                }
            }

        }

        /// <summary>
        /// Same opacity toggle, for CUSTOMER_FILES.
        /// </summary>
        private void NIcoO_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.CUSTOMER_FILES);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.CUSTOMER_FILES);
                    setFilterData?.Invoke(false, fdata);
                }
            }

        }

        /// <summary>
        /// Same opacity toggle, for COST_PAINT.
        /// </summary>
        private void NIcoPM_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.COST_PAINT);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.COST_PAINT);
                    setFilterData?.Invoke(false, fdata);
                }
            }

        }

        /// <summary>
        /// Same opacity toggle, for PPD.
        /// </summary>
        private void NIcoIPDD_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.PPD);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.PPD);
                    setFilterData?.Invoke(false, fdata);
                }
            }

        }

        /// <summary>
        /// Same opacity toggle, for SUP_ADDED.
        /// </summary>
        private void NIcoS_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.SUP_ADDED);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.SUP_ADDED);
                    setFilterData?.Invoke(false, fdata);
                }
            }

        }

        /// <summary>
        /// Opens a new NotPaidListWindow only when ControlHelper reports none is open under that
        /// name, which prevents stacking duplicates.
        /// </summary>
        private void NPWin_Click(object sender, RoutedEventArgs e)
        {
            if (ControlHelper.IsNotOpenWIndow("NotPaidWindow"))
            {
                var wnd = new NotPaidListWindow(false);
                wnd.Show();
                // Load runs after Show, so the window is already visible while its data loads.
                wnd.Load();
            }
        }

        /// <summary>
        /// Same opacity toggle, for OFFERS.
        /// </summary>
        private void NIcoOFF_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.OFFERS);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.OFFERS);
                    setFilterData?.Invoke(false, fdata);
                }
            }
        }

        /// <summary>
        /// Date selection changes are ignored here; dates are read from the pickers only when a
        /// filter button is clicked.
        /// </summary>
        private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Alternates between opening and closing the "cm" menu based on chk. PlacementTarget is
        /// set to the clicked button so the menu appears beside it.
        /// </summary>
        private void btn_cal_Click(object sender, RoutedEventArgs e)
        {
            if (!chk)
            {
                var contextMenu = this.FindResource("cm") as ContextMenu;
                contextMenu.PlacementTarget = sender as System.Windows.Controls.Button;
                contextMenu.IsOpen = true;
                chk = true;
            }
            else
            {
                var contextMenu = this.FindResource("cm") as ContextMenu;
                contextMenu.PlacementTarget = sender as System.Windows.Controls.Button;
                contextMenu.IsOpen = false;
                chk = false;
            }

        }

        /// <summary>
        /// Same opacity toggle, for NOT_RETURNED_INV.
        /// </summary>
        private void NIcoNTRTRN_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.NOT_RETURNED_INV);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.NOT_RETURNED_INV);
                    setFilterData?.Invoke(false, fdata);
                }
            }
        }

        /// <summary>
        /// Same opacity toggle, for NO_LABOR.
        /// </summary>
        private void NIcoNOLBR_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.NO_LABOR);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.NO_LABOR);
                    setFilterData?.Invoke(false, fdata);
                }
            }
        }

        /// <summary>
        /// Same opacity toggle, for STORED_PART.
        /// </summary>
        private void NIcoSTORE_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is Image)
            {
                if (((Image)sender).Opacity < 1)
                {
                    ((Image)sender).Opacity = 1;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.STORED_PART);
                    setFilterData?.Invoke(true, fdata);
                }
                else
                {
                    ((Image)sender).Opacity = 0.5;
                    var fdata = new DataInfo.FilterData(DataInfo.FilterType.ICONS, DataInfo.IconFilterType.STORED_PART);
                    setFilterData?.Invoke(false, fdata);
                }
            }
        }
    }
}
