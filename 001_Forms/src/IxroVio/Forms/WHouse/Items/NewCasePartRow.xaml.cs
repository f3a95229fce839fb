/*
 * A WPF row control that shows one warehouse part attached to a case: its OEM number, description,
 * estimate price, a found price taken from DefaultData, a status label and a vendor dropdown. The
 * part passed to the constructor is kept in a field that every handler reads and edits. Each
 * change is written through DataReader first and then into the DefaultData cache. Delete and
 * unbind remove the row from its StackPanel parent, while install changes the part's type and
 * redraws the status.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.miniForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static IxroVio.Forms.WHouse.miniForms.unscheduledForm;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for NewCasePartRow.xaml
    /// </summary>
    public partial class NewCasePartRow
    {
        /// <summary>
        /// The part shown by this row; only the WHPart constructor fills it, so it is null after
        /// the parameterless constructor.
        /// </summary>
        WHPart part;
        public NewCasePartRow() {
            InitializeComponent();
        }

        public NewCasePartRow(WHPart p)
        {
            InitializeComponent();
            part = p;
            OEM.Text = p.oem_number;
            Desc.Text = p.line_description;
            EPrice.Content = "$" + p.price.ToString("N2");
            FPrice.Content = DefaultData.Instance.GetFoundPrice(p).ToString("N2");

            SetVendors();
            SetState();
        }

        void SetState()
        {
            // Install buttons are hidden first so that only received or held parts show them; any
            // status outside the switch also leaves the State label untouched.
            INSTLBtns.Visibility = Visibility.Collapsed;
            switch (part.GetStatus())
            {
                case PartStatus.received:
                case PartStatus.hold:
                    State.Content = "recieved";
                    State.Foreground = "#A9D76C".ToBrush();
                    INSTLBtns.Visibility = Visibility.Visible;
                    break;

                case PartStatus.scheduled:
                    State.Content = "scheduled";
                    State.Foreground = "#444141".ToBrush();
                    break;
                case PartStatus.installed:
                    State.Content = "installed";
                    State.Foreground = "#A9D76C".ToBrush();
                    break;
                case PartStatus.forReturn:
                    State.Content = "for return";
                    State.Foreground = "#FE2828".ToBrush();
                    break;
            }
        }

        private void NoteBtn_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ParNoteWindow parNoteWindow = new ParNoteWindow(part);
            // Whatever TShow returns replaces the part's comment; nothing is saved here.
            part.comment = parNoteWindow.TShow();
        }

        void SetVendors()
        {
            foreach (var v in SubletVendor.Instance.all_vendor_list)
            {
                var label = new Label() { Content = v.name, Tag = v, Foreground = "#FFF".ToBrush() };

                Vendors.Items.Add(label);

                if (part.vendor_id == v.vendor_id)
                {
                    Vendors.SelectedItem = label;
                }
            }
            
            // The No Vendor entry is always appended last with a null Tag and is selected when
            // vendor_id is 0; a vendor_id matching no listed vendor leaves nothing selected.
            Label nullLabel = new Label() { Content = "No Vendor", Tag = null, Foreground = "#FFF".ToBrush() }; ;
            Vendors.Items.Add(nullLabel);

            if(part.vendor_id == 0)
            {
                Vendors.SelectedItem = nullLabel;
            }
        }

        private async void DELBtn_Click(object sender, RoutedEventArgs e)
        {
            // A result of 0 from the confirmation box cancels the delete.
            if (WMessageBox.Show("Are your sure want to delete this part?", true) == 0)
                return;

            // The cache and the row are only changed when DelWHPart returns true.
            if (await DataReader.DelWHPart(part))
            {
                DefaultData.Instance.DelWHPart(part);
                // Any exception from removal, such as a parent that is not a StackPanel, is
                // swallowed.
                try { (Parent as StackPanel).Children.Remove(this); } catch { }
            }
        }

        private async void UNSCHBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WMessageBox.Show("Are your sure want to unbind this part from case?", true) == 0)
                return;

            // Setting envelope_id to 0 detaches the part from its case; the row is removed
            // whatever SavePart returns.
            part.envelope_id = 0;
            await DataReader.SavePart(part);
            DefaultData.Instance.SavePart(part);
            try { (Parent as StackPanel).Children.Remove(this); } catch { }
        }

        private async void INSTLBtns_Click(object sender, RoutedEventArgs e)
        {
            // The button is hidden before saving and stays hidden if the save throws, because the
            // exception is swallowed.
            INSTLBtns.Visibility = Visibility.Collapsed;
            try
            {
                part.type = 3;
                await DataReader.SavePart(part);
                DefaultData.Instance.SavePart(part);
                // SetState reads the status again through GetStatus after the type change.
                SetState();
            }catch { }
        }
    }

}
