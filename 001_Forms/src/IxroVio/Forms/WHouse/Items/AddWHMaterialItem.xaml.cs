/*
 * Creates or edits a warehouse material item, with extra part fields for parts. Each constructor
 * fills `item` and the form from a different source: an invoice line, an existing item, or
 * defaults with an optional OEM number. BtOk_Click validates parts through Check and CheckAltNum,
 * copies the form back into `item`, and saves it with DataReader.SaveWHMaterials. It then raises
 * MaterialsDBSaved and, if the typed quantity differs from the item's stored quantity, opens
 * AddWHMaterialTransaction for the difference. Storage places are kept as comma-separated id
 * strings in storedPlace.Tag and shown as names built by ParseStoreDesc.
 */
using System;
using System.Linq;

using IxroVio.EvenManager;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.Properties;
using DataInfo = IxroVio.Data.DataInfo;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for AddWHMaterialItem.xaml
    /// </summary>
    public partial class AddWHMaterialItem : Window
    {
        /// <summary>
        /// Passed to SaveWHMaterials. When it is false, a successful save raises MaterialsDBSaved
        /// after the id is assigned.
        /// </summary>
        private bool in_store = false;
        private bool is_part = false;
        /// <summary>
        /// Set only by the defaults constructor. When true, the chosen storage place is saved to
        /// settings on OK and preloaded the next time.
        /// </summary>
        private bool isNewPart = false;

        /// <summary>
        /// The record being edited. After a successful save its id holds the value returned by
        /// SaveWHMaterials, so callers can read it once the dialog closes.
        /// </summary>
        public WHMaterialItem item = new WHMaterialItem();

        public AddWHMaterialItem(bool store = false)
        {
            InitializeComponent();
            in_store = store;
        }
        /// <summary>
        /// Builds a part from an invoice line. The OEM number fills both ref_num and the OEM field,
        /// and the invoice id, number, vendor name and net price are stored as item values.
        /// </summary>
        public AddWHMaterialItem(WHInvoiceItem it, WHInvoice inv)
        {
            InitializeComponent();
            in_store = true;
            is_part = true;

            item.description = it.description;
            item.ref_num = it.oem_number;
            item.qty = it.qty;
            item.measure_type = WHItemMeasureType.Item;

            item.SetValue(WHMaterialItemVars.IS_PART, "true");
            item.SetValue(WHMaterialItemVars.INVOICE_ID, inv.id.ToString());
            item.SetValue(WHMaterialItemVars.INVOICE_NUM, inv.inv_no.ToString());
            item.SetValue(WHMaterialItemVars.VENDOR, DataInfo.SubletVendor.Instance.GetVendorName(inv.vendor_id));
            item.SetValue(WHMaterialItemVars.PART_NET, it.net.ToString("F2"));

            Desc.Text = item.description;
            Qty.Text = it.qty.ToString("F2");
            Measure.SelectedIndex = 1;

            PartLine1.Visibility = Visibility.Visible;
            PartLine2.Visibility = Visibility.Visible;
            PartLine3.Visibility = Visibility.Visible;
            PartLine4.Visibility = Visibility.Visible;
            PartLine5.Visibility = Visibility.Visible;

            RefNum.Text = it.oem_number;
            OEM.Text = it.oem_number;
            InvNo.Text = inv.inv_no;
            ALTNUM.Text = it.alt_num;
            CHNET.Text = it.net.ToString("F2");
        }

        public AddWHMaterialItem(WHMaterialItem _it, bool _in_store)
        {
            InitializeComponent();
            in_store = _in_store;
            item = _it;

            // The part flag comes from the item's stored IS_PART value, and the part rows are
            // shown only when it is true.
            item.GetBoolData(WHMaterialItemVars.IS_PART, out is_part);
            Desc.Text = item.description;
            Qty.Text = item.qty.ToString("F2");
            Measure.SelectedIndex = 1;
            if (is_part)
            {
                PartLine1.Visibility = Visibility.Visible;
                PartLine2.Visibility = Visibility.Visible;
                PartLine3.Visibility = Visibility.Visible;
                PartLine4.Visibility = Visibility.Visible;
                PartLine5.Visibility = Visibility.Visible;
            }

            RefNum.Text = item.ref_num;
            // Each part field falls back to an empty string when the item has no value stored
            // under that key.
            OEM.Text = item.GetStringData(WHMaterialItemVars.OEM_NUM, out string data) ? data : "";
            InvNo.Text = item.GetStringData(WHMaterialItemVars.INVOICE_NUM, out string data2) ? data2 : "";
            ALTNUM.Text = item.GetStringData(WHMaterialItemVars.ALT_NUM, out string data3) ? data3 : "";
            CHNET.Text = item.GetStringData(WHMaterialItemVars.CRG_NET, out string data4) ? data4 : "";

            // The raw id string stays in Tag, because BtOk saves Tag as STORE_IN, while Text gets
            // the readable path.
            item.GetStringData(WHMaterialItemVars.STORE_IN, out string storedIn);
            if (!string.IsNullOrEmpty(storedIn))
			{
                storedPlace.Tag = storedIn;
                storedPlace.Text = ParseStoreDesc(storedIn);
            }
        }

        /// <summary>
        /// Creates a blank item with quantity 1 and the given OEM number as both reference and OEM.
        /// The part rows are shown even when _isPart is false.
        /// </summary>
        public AddWHMaterialItem(bool _isPart, string oem = "", bool isNew = false)
        {
            InitializeComponent();
            isNewPart = isNew;
            in_store = true;
            is_part = _isPart;

            item.description = "";
            item.ref_num = oem;
            item.qty = 1;
            item.measure_type = WHItemMeasureType.Item;

            item.SetValue(WHMaterialItemVars.IS_PART, _isPart ? "true" : "false");
            // Any exception while reading or parsing the remembered place is ignored, so the form
            // still opens with no place set.
            try
            {
                if (isNewPart && Properties.Settings.Default.StoredPlace != "")
                {
                    storedPlace.Text = ParseStoreDesc(Properties.Settings.Default.StoredPlace);
                    storedPlace.Tag = Properties.Settings.Default.StoredPlace;
                }
            }
            catch (Exception) { }

            Desc.Text = "";
            RefNum.Text = oem;
            Qty.Text = "1";
            Measure.SelectedIndex = 1;

            PartLine1.Visibility = Visibility.Visible;
            PartLine2.Visibility = Visibility.Visible;
            PartLine3.Visibility = Visibility.Visible;
            PartLine4.Visibility = Visibility.Visible;
            PartLine5.Visibility = Visibility.Visible;
            OEM.Text = oem;
            ALTNUM.Text = "";
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (DialogResult.HasValue)
                DialogResult = false;

            Close();
        }

        /// <summary>
        /// Validation applies only to parts, which need a non-empty OEM and an ALT NUM accepted by
        /// CheckAltNum. Each failure shows a message and returns false.
        /// </summary>
        private bool Check()
		{
            if (is_part)
			{
                if(string.IsNullOrEmpty(OEM.Text))
				{
                    WMessageBox.Show("OEM is empty");
                    return false;
                }
                // OEM text that contains ORDER, FROM and DEALER, in any case, is rejected with the
                // same message as an empty OEM.
                if (OEM.Text.ToUpper().Contains("ORDER") && OEM.Text.ToUpper().Contains("FROM") && OEM.Text.ToUpper().Contains("DEALER"))
                {
                    WMessageBox.Show("OEM is empty");
                    return false;
                }
                if (!CheckAltNum(ALTNUM.Text))
				{
                    WMessageBox.Show("Please enter ALT NUM");
                    return false;
                }
            }

            return true;
		}
        /// <summary>
        /// Saves the item, then may open a transaction dialog for a quantity change. Errors are
        /// shown and close the window.
        /// </summary>
        private async void BtOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Check())
                    return;

                // The window is hidden during the save and shown again if the save returns 0 or
                // less, so the user can retry.
                this.Hide();

                double new_qty;
                // Text that does not parse leaves new_qty at 0.
                double.TryParse(Qty.Text, out new_qty);

                if (is_part)
				{
                    if (isNewPart)
					{
                        Properties.Settings.Default.StoredPlace = storedPlace.Tag.ToString();
                        Properties.Settings.Default.Save();
                    }

                    item.SetValue(WHMaterialItemVars.OEM_NUM, OEM.Text);
                    item.SetValue(WHMaterialItemVars.ALT_NUM, ALTNUM.Text);
                    item.SetValue(WHMaterialItemVars.CRG_NET, CHNET.Text);
                    item.SetValue(WHMaterialItemVars.INVOICE_NUM, InvNo.Text);
                    item.SetValue(WHMaterialItemVars.STORE_IN, storedPlace.Tag.ToString());
					item.SetValue(WHMaterialItemVars.STORE_IN_TXT, storedPlace.Text.ToString());
                }
                item.date = DateTime.Today;

                item.description = Desc.Text;
                item.ref_num = RefNum.Text.Trim();
                // The combo index is cast directly to WHItemMeasureType, so the combo's item order
                // must match the enum's order.
                item.measure_type = (WHItemMeasureType)Measure.SelectedIndex;
                item.reference = int.TryParse(Ref.Text, out int result) ? result : 0;
                
                long res = await DataReader.SaveWHMaterials(item, in_store, false);

                // For an item that had no id before the save, the event fires here while item.id
                // is still 0.
                if (item.id == 0)
                    WFEventManager.Event(null, Events.MaterialsDBSaved, item);

                item.id = res;
                if (res > 0)
                {
                    if (!in_store)
                        WFEventManager.Event(null, Events.MaterialsDBSaved, item);

                    Close();

                    // item.qty is never overwritten from the form, so a change becomes a
                    // transaction. For example, stored qty 2 with 5 typed gives new
                    // AddWHMaterialTransaction(item, 3).
                    if (item.qty == new_qty)
                        return;

                    AddWHMaterialTransaction ad_item = new AddWHMaterialTransaction(item, new_qty - item.qty);
                    ad_item.ShowDialog();
                }
                else
                    this.Show();
            }
            catch (Exception ex)
            {
                WMessageBox.Show("Error " + ex.Message);
                Close();
            }
        }

        /// <summary>
        /// Accepts "NONE" in any case, or any text for which CaseHelper.GetDigits returns a
        /// non-negative value. An empty value is rejected.
        /// </summary>
        private bool CheckAltNum(string text)
		{
            if (string.IsNullOrEmpty(text))
                return false;

            if (text.ToUpper() == "NONE")
                return true;

            if (CaseHelper.GetDigits(text) >= 0)
                return true;

            return false;
		}

        /// <summary>
        /// The picker starts from the item's saved STORE_IN value, not the current Tag, and its
        /// returned store string replaces both Tag and Text.
        /// </summary>
        private void ChngPlace_MouseDown(object sender, MouseButtonEventArgs e)
        {
            item.GetStringData(WHMaterialItemVars.STORE_IN, out string stored);

            SetPartToPlace spp = new SetPartToPlace(stored, "");
            spp.ShowDialog();

            storedPlace.Tag = spp.store;
            storedPlace.Text = ParseStoreDesc(spp.store);
        }

        /// <summary>
        /// Turns a comma-separated id list into names joined by "-&gt;". For example, "3,7" becomes
        /// the name for 3, then "-&gt;", then the name for 7. A lone "0" gives "".
        /// </summary>
        private string ParseStoreDesc(string store)
		{
            string res = "";

            var cul = store.Split(',');

            if (cul.Length < 1)
                return "";

            if (cul.Length == 1 && cul[0] == "0")
                return "";

            int i = 0;
            foreach(var ci in cul)
			{
                if (i != 0 && i != cul.Length)
                    res += "->";

                // Parts that do not parse, or are 0 or negative, add no name, though their
                // separator is still added.
                int.TryParse(ci, out int val);
                if (val > 0)
                    res += DefaultData.GetStorePlaceName(val);

                i++;
            }

            return res;
		}
    }
}
