/*
 * Displays one invoice detail line (part, labor or material) as a WPF row showing its OEM number,
 * description, quantity, price, amount and received count. It is built from a DetailItem or from a
 * WHMaterialItem, and both paths fill the same text fields. When the price is zero, the list field
 * falls back to the misc or labor amount. The owner then calls SetCountRec to color the received
 * count and fill the collapsible list of invoice items, and CheckList to compare ExtList against
 * the line's price. Row clicks raise ClickDetRow through WFEventManager, while the image click
 * goes to the linkButtonClick delegate.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Forms.Controls;using static IxroVio.Forms.Controls.Extensions;

namespace IxroVio.Forms.WHouse.miniForms
{
    public partial class AddPartInvoiceDetRow : ContentControl
    {
        
        /// <summary>
        /// CheckList parses this as a decimal; empty or non-numeric text leaves the List background
        /// unchanged.
        /// </summary>
        public string ExtList = "";
        /// <summary>
        /// Only the material constructor sets this, to 2; rows built from a DetailItem keep 0.
        /// </summary>
        public int invoice_type = 0;
        public DetailItem detail;
        public bool IsExist = false;
        public bool OverPrice = false;
        public bool isNonPartLine = false;
        /// <summary>
        /// Tracks the gray shade SetExist picks, but not the green same_oem override.
        /// </summary>
        public string CurrentColor = "#FF292929";

        /// <summary>
        /// Invoked from Image_MouseDown with this row and its detail; when unset, the
        /// null-conditional call does nothing.
        /// </summary>
        public LinkButtonClick linkButtonClick;
        public delegate void LinkButtonClick(AddPartInvoiceDetRow sender, DetailItem item);

        public AddPartInvoiceDetRow(DetailItem _item)
        {
            InitializeComponent();

            detail = _item;
            OEM.Text = detail.oem_number; 
            // Both branches format identically with two decimals, for example 12.5 becomes
            // "12.50".
            List.Text = detail.act_price > 0? detail.act_price.ToString("F2") : detail.act_price.ToString("F2");
            // The misc amount replaces the price only when the price is exactly zero and misc is
            // positive.
            if(detail.act_price == 0 && detail.misc_amount > 0)
            {
                List.Text = detail.misc_amount.ToString("F2");
            }
            var _opr = DefaultData.Instance.OperationTypes.FirstOrDefault(i => i.code == detail.operation_type);
            
            HrsCOUNT.Text = detail.mod_db_hours.ToString("F2");
            // The lookup result is read without a null check, so OperationTypes must hold an entry
            // whose code matches operation_type.
            Labors.Text = _opr.description;
            Desc.Text = detail.line_description;
            COUNT.Text = detail.qty.ToString();
            Alt.Text = detail.alt_num;
            // The amount is price times quantity, for example 12.50 × 3 gives "37.50".
            Amnt.Text =  (detail.act_price * detail.qty).ToString("F2");
            // A non-part line with zero price shows its labor amount in both List and Amnt,
            // overriding the misc fallback above.
            if(!IsPart(detail) && detail.act_price == 0)
            {
                
                List.Text = detail.labor_amount.ToString("F2");
                Amnt.Text = detail.labor_amount.ToString("F2");
            }
        }

        /// <summary>
        /// When true, SetExist paints the row green regardless of the exists state.
        /// </summary>
        internal bool same_oem = false;
        /// <summary>
        /// Filled by SetCountRec from the first WHPart whose db_ref matches this detail.
        /// </summary>
        public int dflt_vendor = 0;

        public AddPartInvoiceDetRow(WHMaterialItem _mitem)
        {
            InitializeComponent();
            invoice_type = 2;
            // Builds a DetailItem from the material: the material id is converted to int for both
            // sequence and reference, the type is "PAN", and the operation code is empty, so
            // OperationTypes needs an entry with an empty code.
            detail = new DetailItem()
            {
                oem_number = _mitem.ref_num,
                line_description = _mitem.description,
                unique_sequence = Convert.ToInt32(_mitem.id),
                db_reference = Convert.ToInt32(_mitem.id),
                part_type = "PAN",
                operation_type = ""
            };

            OEM.Text = detail.oem_number;
            List.Text = detail.act_price > 0 ? detail.act_price.ToString("F2") : detail.act_price.ToString("F2");
            var _opr = DefaultData.Instance.OperationTypes.FirstOrDefault(i => i.code == detail.operation_type);

            HrsCOUNT.Text = detail.mod_db_hours.ToString("F2");
            Labors.Text = _opr.description;
            Desc.Text = detail.line_description;
            COUNT.Text = detail.qty.ToString();
            Alt.Text = detail.alt_num;
            Amnt.Text = (detail.act_price * detail.qty).ToString("F2");
            if (!IsPart(detail) && detail.act_price == 0)
            {

                List.Text = detail.labor_amount.ToString("F2");
                Amnt.Text = detail.labor_amount.ToString("F2");
            }
        }

        public void SetColapse(bool c)
        {
            if(c)
            {
                Visibility = Visibility.Collapsed;
            }
            else
            {
                Visibility = Visibility.Visible;
            }
           
        }

        private void COUNT_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character is tested; any input that is not a digit or "." is marked
            // handled and therefore blocked.
            if (!Char.IsDigit(e.Text, 0) && !e.Text.Equals("."))
                e.Handled = true;
        }

        private void mBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The event fires on every click; the grid is only expanded here (NaN means auto
            // height), never collapsed.
            WFEventManager.Event(this, Events.ClickDetRow, detail);
            if(PartInvGrid.Height == 0)
            {
                PartInvGrid.Height = Double.NaN;
            }
        }

        public void SetExist(bool exs)
        {
            IsExist = exs;
            // Rows that already exist get the lighter gray; other rows keep the default dark
            // background.
            mBorder.Background = exs ? "#FF615F5F".ToBrush() : "#FF292929".ToBrush();
            CurrentColor = exs ? "#FF615F5F" : "#FF292929";
            if (same_oem)
            {
                mBorder.Background = "#FF82AA17".ToBrush();
            }
        }

        public bool IsPart()
        {
            bool _r = false;
            if(detail != null)
            {
                _r = IsPart(detail);
            }

            return _r;
        }

        public bool IsLabor()
        {
            bool _r = false;
            if (detail != null)
            {
                // A non-empty labor_type marks the line as labor, independent of IsPart.
                if(detail.labor_type.Length > 0)
                {
                    _r = true;
                }
            }

            return _r;
        }

        /// <summary>
        /// Returns true for part types containing "PA" except exactly "PAS" and "PAE": "PAN" is
        /// true, "PAS" is false and "LAB" is false.
        /// </summary>
        static bool IsPart(DetailItem r)
        {
            if (r.part_type.Contains("PA"))
            {
                if (r.part_type.Contains("PA") || r.part_type.Contains("PAA") || r.line_description.ToUpper().Contains("TOW"))
                {
                    if (r.part_type != "PAS" && r.part_type != "PAE")
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        public void CheckList()
        {
            decimal cur=0;
            if (decimal.TryParse(ExtList, out cur))
            {
                // The reference price is act_price when positive, otherwise db_price. For ExtList
                // "15.00", act_price 0 and db_price 12, the entered value is higher, so List turns
                // red.
                decimal _cur = detail.act_price > 0 ? detail.act_price : detail.db_price;

                if (cur != _cur)
                {
                    // Any mismatch, higher or lower, sets OverPrice; nothing in this method clears
                    // it back to false.
                    OverPrice = true;
                    if (cur > _cur)
                    {
                        List.Background = "#FFD61717".ToBrush();
                    }
                    else
                    {
                        List.Background = "#FF3F04BD".ToBrush();
                    }



                }
                else
                {
                    // A matching price restores the row's normal shade.
                    List.Background = IsExist? "#FF615F5F".ToBrush() : "#FF292929".ToBrush();


                }

            }
        }

        /// <summary>
        /// Returns the displayed text for column codes 1–6, and an empty string for any other code;
        /// values are strings, so ordering is textual.
        /// </summary>
        public string GetSortVal(int type)
        {
            string _a = "";
            switch(type)
            {
                case 1:
                    _a = OEM.Text;

                    break;
                case 2:
                    _a = Desc.Text;
                    break;
                case 3:
                    _a = COUNT.Text;
                    break;
                case 4:
                    _a = List.Text;
                    break;
                case 5:
                    _a = Amnt.Text;
                    break;
                case 6:
                    _a = RECEIVED.Text;
                    break;
            }

            return _a;
        }

        public void SetCountRec(int rec_count, List<WHInvoiceItem> outPartList, List<WHInvoice> invList, List<WHPart> wpartList=null)
        {
            if (detail != null)
            {
                    // The three tests are exclusive: red when more was received than ordered, gray
                    // when less, green when equal.
                    if (rec_count > detail.qty)
                    {
                        RECEIVED.Background = "#FFE00606".ToBrush();
                    }
                    if (rec_count < detail.qty)
                    {
                        RECEIVED.Background = "#FF686565".ToBrush();
                    }
                    if (rec_count == detail.qty)
                    {
                        RECEIVED.Background = "#FF247804".ToBrush();
                    }
            }
            

            // The count text is set even when detail is null.
            RECEIVED.Text = rec_count.ToString();

            // Adds invoice items to PartInvList without removing earlier children.
            SetPartInvItems(outPartList, invList);

            if(wpartList != null)
            {
                var _part = wpartList.FirstOrDefault(i => i.db_ref == detail.db_reference);
                if(_part != null)
                {
                    dflt_vendor = _part.vendor_id;
                }
            }
        }
        private void SetPartInvItems(List<WHInvoiceItem> outPartList, List<WHInvoice> invList)
        {
            foreach (WHInvoiceItem p in outPartList)
            {
                // Invoice items whose invoice is not in invList are skipped.
                WHInvoice inv = invList.FirstOrDefault(i => i.id == p.invoice_id);
                if (inv != null)
                {
                    PartInvToolItem ptool = new PartInvToolItem(inv, p, 0, detail.act_price);
                    PartInvList.Children.Add(ptool);

                }
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it bubbling to parent mouse handlers.
            e.Handled = true;
            linkButtonClick?.Invoke(this, detail);
        }

        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the invoice list between auto height (NaN) and hidden (zero).
            if (PartInvGrid.Height == 0)
            {
                PartInvGrid.Height = Double.NaN;
                return;
            }
            PartInvGrid.Height = 0;
        }

        private void NamedContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }

        

    }
}
