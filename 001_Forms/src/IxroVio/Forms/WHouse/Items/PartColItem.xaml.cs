/*
 * Displays one warehouse part as a draggable card inside a column. The constructor fills in the
 * OEM number, description and price, and looks up the linked case in DefaultData to show its short
 * year/make/model, then builds the vendor list. Changing the vendor, binding a case or unbinding
 * one saves the part through DataReader.SavePart. A confirmed delete through DataReader.DelWHPart
 * also drops the part from DefaultData and from the parent StackPanel. Search filters cards by
 * keyword, and a left-button drag carries the card itself for PartColumn.Grid_Drop to read back.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.miniForms;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Lógica de interacción para PartColItem.xaml
    /// </summary>
    public partial class PartColItem : ContentControl
    {
        /// <summary>
        /// Part record shown by this card; PartColumn changes its type through this field after a
        /// drop.
        /// </summary>
        public WHPart part;
        /// <summary>
        /// Case found from part.envelope_id, or null when the lookup fails; CarName,
        /// Border_MouseDown and ContextMenu_Opened depend on it.
        /// </summary>
        WFItem env;
        /// <summary>
        /// Stays false while SetVendors fills the list, so the SelectionChanged raised by setting
        /// SelectedItem there does not save the part.
        /// </summary>
        bool Loads;
        public PartColItem(WHPart _part)
        {
            InitializeComponent();
            part = _part;
            env = DefaultData.Instance.GetItem(part.envelope_id, out WFItem outenv) ? outenv : null;
            OEM.Text = part.oem_number;
            Desc.Text = part.line_description;
            // A price of zero or less shows nothing; 1234.5 shows as "$1,234.50" under a culture
            // that groups with commas.
            ActPrice.Content = part.price > 0 ? ("$" + part.price.ToString("N2")) : "";

            FndPrice.Content = "";

            // The car label shows whenever an envelope id is set, even when the lookup above found
            // no case.
            CarLbl.Visibility = part.envelope_id > 0 ? Visibility.Visible : Visibility.Collapsed;
            CarName.Content = (env!=null)? env.GetYMMShort():"";
            SetVendors();
        }
        void SetVendors()
        {
            // Each vendor becomes a Label whose Tag holds the vendor item, which
            // Vendors_SelectionChanged reads to get the vendor id.
            foreach(SubletVendorItem vendor in SubletVendor.Instance.all_vendor_list)
            {
                Label it = new Label
                {
                    Content = vendor.name,
                    Tag = vendor,
                    Foreground = "#FFF".ToBrush()
                };
                Vendors.Items.Add(it);
                if (part.vendor_id == vendor.vendor_id)
                {
                    Vendors.SelectedItem = it;
                }
            }
            // Added last with a null Tag, and selected when the part's vendor_id is 0.
            Label novendor = new Label
            {
                Content = "No Vendor",
                Tag = null,
                Foreground = "#FFF".ToBrush()
            };
            Vendors.Items.Add(novendor);
            if (part.vendor_id == 0)
            {
                Vendors.SelectedItem = novendor;
            }
            Loads = true;
        }
        public void SetEnv(long env_id)
        {
            // The lookup uses part.envelope_id, so callers set that field before calling.
            env = DefaultData.Instance.GetItem(part.envelope_id, out WFItem outenv) ? outenv : null;
            CarLbl.Visibility = part.envelope_id > 0 ? Visibility.Visible : Visibility.Collapsed;
            CarName.Content = (env != null) ? env.GetYMMShort() : "";
        }
        public bool Search(object data)
        {
            bool matches = false;
            // Keyword and fields are both upper-cased, so matching ignores case; an empty or blank
            // keyword matches every card.
            string keyword = data.ToString().Trim().ToUpper();
            if (keyword.Length == 0) return true;
            if (OEM.Text.ToUpper().Contains(keyword) || Desc.Text.ToUpper().Contains(keyword) || CarName.Content.ToString().ToUpper().Contains(keyword) )
                matches = true;
            return matches; 
        }
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A drag starts only when the pointer is off the vendor list and both text fields, so
            // those controls stay usable.
            if (e.LeftButton == MouseButtonState.Pressed && !Vendors.IsMouseOver 
                                                         && !OEM.IsMouseOver
                                                         && !Desc.IsMouseOver)
            {
                DataObject dragData = new DataObject();
                // DataFormats.Locale is the format PartColumn.Grid_Drop reads the card back from.
                dragData.SetData(DataFormats.Locale, (object)this);
                dragData.SetData("Object", (object)this);
                DragDrop.DoDragDrop((DependencyObject)this, (object)dragData, DragDropEffects.Move);
            }
        }

        private async void Vendors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Loads)
                return;
            {
                // A vendor Tag sets vendor_id; the No Vendor entry's null Tag sets it to 0.
                if (Vendors.SelectedItem is Label lab)
                {
                    object tag = lab.Tag;
                    if (tag is SubletVendorItem MySuppliersItem)
                    {
                        part.vendor_id = MySuppliersItem.vendor_id;
                    }
                    else
                    {
                        part.vendor_id = 0;
                    }
                    // A positive result is taken as the stored id and written back before
                    // DefaultData is updated; zero or less skips both steps.
                    int _partorcode = await DataReader.SavePart(part);
                    if (_partorcode > 0)
                    {
                        part.id = _partorcode;
                        DefaultData.Instance.SavePart(part);
                    }
                }
            }
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens case details only for a found case with a positive Envelope_id.
            if ( env!= null && env.Envelope_id>0)
            {
                CaseDetailWindow InfoWindow = new CaseDetailWindow(env);
                InfoWindow.Show();
                return;
            }
            WMessageBox.Show("Case not found");
        }

        private async void Bind_Click(object sender, RoutedEventArgs e)
        {
            BindCaseWindow BSelWFE = new BindCaseWindow();
            BSelWFE.ShowDialog();
            // Whatever env_id the dialog leaves is saved, 0 included, unlike PartColumn.BindCase
            // which stops on 0.
            long env = BSelWFE.env_id;
            part.envelope_id = env;
            await DataReader.SavePart(part);
            SetEnv(env);
        }

        private async void sDel_Click(object sender, RoutedEventArgs e)
        {
            if (WMessageBox.Show($"Are you sure want to delete this part from storage", true, true) == DialogResult.OK)
            {
                // DefaultData and the parent change only after the server delete reports success;
                // the empty catch covers a parent that is not a StackPanel.
                if (await DataReader.DelWHPart(part))
                {
                    DefaultData.Instance.DelWHPart(part);
                    try
                    {
                        ((StackPanel)(Parent)).Children.Remove(this);
                    }
                    catch { }
                }
            }
        }

        private async void sUnbnd_Click(object sender, RoutedEventArgs e)
        {
            // The binding is cleared on screen before the save, so the card shows no car even if
            // the save fails.
            part.envelope_id = 0;
            env = null;
            SetEnv(0);
            await DataReader.SavePart(part);
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The unbind item shows only while a case is loaded.
            sUnbnd.Visibility = env != null ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
