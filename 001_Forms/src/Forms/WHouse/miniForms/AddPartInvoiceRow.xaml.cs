/*
 * A WPF row control for one line of a part invoice: each constructor fills the OEM, description,
 * count and price boxes from one kind of source item and keeps that item for later actions. Owners
 * read the row back through GetList, GetNet, GetCount, GetDCount and GetAmnt, which parse the text
 * boxes and fall back to 0. Editing the count recomputes the amount and the discount text and then
 * calls the owner-assigned setListAmnt delegate. CheckList stores an expected price and quantity
 * that SetDiscnt uses afterwards. The return buttons build a copy of the source invoice that holds
 * only this row's item.
 */
using IxroVio.Connection.PartSystems;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Settings;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms {
    /// <summary>
    /// Interaction logic for AddPartInvoiceRow.xaml
    /// </summary>
    public partial class AddPartInvoiceRow: ContentControl {
        /// <summary>
        /// Set by the DetailItem constructor, or looked up lazily in PPDBtn_Click from the
        /// WHInvoiceItem's sequence and reference.
        /// </summary>
        public DetailItem detail;
        private WHMaterialItem matitem;
        private PIPart p;
        public int db_ref = 0;
        private PartSysInvItem r;
        /// <summary>
        /// Set only by the WHInvoiceItem constructor; the return, add-to-store and price-difference
        /// actions do nothing or take another path when it is null.
        /// </summary>
        private WHInvoiceItem invoicePart;
        private int count = 0;
        public int inv_id; 
        public string comm;
        public int unique_seq { get; set; }
        public int ItemType { get; set; }
        /// <summary>
        /// Expected unit price and quantity, stored by CheckList; SetDiscnt uses the quantity as
        /// the expected count, so the default 1 applies until CheckList runs.
        /// </summary>
        public decimal row_act_price = 0;
        public double row_act_qty = 1;
        public SetGotFocus setFocus;
        public SetListAmnt setListAmnt;
        public bool isChecked = false;
        /// <summary>
        /// True when the last CheckList found the list price different from the expected price.
        /// </summary>
        public bool PartRiceDiff = false;

        public long envelope_id = 0;
        public bool same_oem = false;

        /// <summary>
        /// 1 by default; the WHMaterialItem constructor sets 2, which makes COUNT_TextChanged use
        /// the decimal COUNTD box instead of the integer COUNT box.
        /// </summary>
        public int invoice_type = 1;

        public delegate void SetGotFocus( object sender, RoutedEventArgs e, object row );
        public delegate void SetListAmnt();


        /// <summary>
        /// f picks green or grey, but same_oem overrides both, so same_oem must be set before this
        /// call for it to show.
        /// </summary>
        public void SetExst( bool f = true ) {
            if ( f ) {
                mBorder.Background = "#FF154F2A".ToBrush();
            } else {
                mBorder.Background = "#848181".ToBrush();
            }
            if ( same_oem ) {
                mBorder.Background = "#FF82AA17".ToBrush();
            }
        }

        public PartInvoiceItem item = new PartInvoiceItem();
        /// <summary>
        /// The call to SetItemTypeLabel comes after COUNT is filled, so an item_type of 1 replaces
        /// the copied count with "0".
        /// </summary>
        public AddPartInvoiceRow(PartInvoiceItem _item) {
            InitializeComponent();
            item = _item;
            comm = "";
            OEM.Text = item.oem_number;
            Desc.Text = item.Desc;
            COUNT.Text = item.count.ToString();
            LIST.Text = item.list.ToString();
            NET.Text = item.net.ToString();
            Amnt.Text = item.amnt.ToString();
            ItemType = item.item_type;
            SetItemTypeLabel();
        }

        /// <summary>
        /// With noAmnt, LIST stays empty, so GetList returns 0 and SetDiscnt clears the discount
        /// text.
        /// </summary>
        public AddPartInvoiceRow(DetailItem _item, bool noAmnt = false) {
            InitializeComponent();
            detail = _item;
            envelope_id = detail.envelope_id;
            db_ref = detail.db_reference;
            unique_seq = detail.unique_sequence;
            OEM.Text = detail.oem_number;
            ALT.Text = detail.alt_num;
            comm = "";
            Desc.Text = detail.line_description;
            COUNT.Text = detail.qty.ToString();
            LIST.Text = noAmnt ? "" : detail.act_price.ToString();
        }

        public AddPartInvoiceRow() {
            InitializeComponent();
            comm = "";
        }

        public AddPartInvoiceRow(PIPart p) {
            InitializeComponent();
            OEM.Text = p.OEM;
            Desc.Text = p.Desc;
            COUNT.Text = "1";
            comm = "";
            Amnt.Text = p.Amnt.ToString("N2");
            NET.Text = p.Net.ToString("N2");
            LIST.Text = p.List.ToString("N2");
            this.p = p;
        }
        /// <summary>
        /// Material rows count in decimals, so COUNTD replaces COUNT, and the core, discount, store
        /// and return controls are hidden.
        /// </summary>
        public AddPartInvoiceRow( WHMaterialItem _matitem ) {
            InitializeComponent();
            invoice_type = 2;
            matitem = _matitem;
            // The material id becomes the row sequence; a value outside the int range makes
            // Convert.ToInt32 throw.
            unique_seq = Convert.ToInt32( matitem.id );
            OEM.Text = matitem.ref_num;
            Desc.Text = matitem.description;
            COUNTD.Visibility = Visibility.Visible;
            COUNT.Visibility = Visibility.Hidden;
            IsCore.Visibility = Visibility.Hidden;
            CoreBtn.Visibility = Visibility.Hidden;
            IsCoreBtn.Visibility = Visibility.Hidden;
            Discnt.Visibility = Visibility.Hidden;
            AddToStore.Visibility = Visibility.Hidden;
            PPDBtn.Visibility = Visibility.Hidden;
            ReturnBtn.Visibility = Visibility.Hidden;
            ReturnProcBtn.Visibility = Visibility.Hidden;
        }

        public AddPartInvoiceRow(PartSysInvItem r) {
            InitializeComponent();
            this.r = r;
            comm = "";
            OEM.Text = r.oem;
            Desc.Text = r.desc;
            COUNT.Text = r.qty.ToString();
            // The amount is quantity times price; for example, qty 3 and price 12.5 give "37.50".
            Amnt.Text = ( (decimal)r.qty * r.price ).ToString( "F2" );
            NET.Text = r.net.ToString( "F2" );
            LIST.Text = r.list.ToString( "F2" );
        }

        /// <summary>
        /// count is used only for striping: even rows get the lighter grey. A positive is_core
        /// shows the same button state as IsCoreBtn_Click.
        /// </summary>
        public AddPartInvoiceRow( WHInvoiceItem p1, int count, long env_id ) {
            InitializeComponent();
            invoicePart = p1;
            envelope_id = env_id;
            OEM.Text = invoicePart.oem_number;
            db_ref = p1.db_ref;
            unique_seq = p1.unique_seq;
            comm = p1.comm;
            ALT.Text = p1.alt_num;
            Desc.Text = invoicePart.description;
            COUNT.Text = invoicePart.qty.ToString();
            Amnt.Text = ( invoicePart.price * (decimal)invoicePart.qty ).ToString( "F2" );
            NET.Text = invoicePart.net.ToString( "F2" );
            LIST.Text = invoicePart.list.ToString( "F2" );
            IsCore.IsChecked = ( p1.is_core > 0 );
            if ( p1.is_core > 0 ) { 
                IsCoreBtn.Visibility = Visibility.Hidden;
                NotIsCoreBtn.Visibility = Visibility.Visible;
                CoreBtn.Visibility = Visibility.Hidden;
            }
            string col = "#848181";
            if ( count % 2 == 0 ) {
                col = "#ada9a9";
            }
            mBorder.Background = col.ToBrush();
            ItemType = p1.item_type;
            SetItemTypeLabel();
            if ( invoicePart != null ) {
                AddToStore.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The row is removed only when its parent is a StackPanel. The delegate runs after removal
        /// so that recomputed totals leave this row out. Any exception is swallowed.
        /// </summary>
        private void DElImg_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                if(this.Parent is StackPanel) {
                    (this.Parent as StackPanel).Children.Remove( this );
                    setListAmnt?.Invoke();
                    WFEventManager.Event( this, Events.InvoiceRowDeleted, this );
                }
            } catch {
            }
        }

        /// <summary>
        /// Tries the current culture first, then retries with commas turned into dots; text that
        /// fails both, such as "abc", gives 0.
        /// </summary>
        public double GetList() {
            string list_txt = LIST.Text;
            if(double.TryParse( list_txt, out double lst)) {
                return lst;
            } else {
                double.TryParse( list_txt.Replace(",", ".") , out double lst_t2 );
                return lst_t2;
            }
        }

        /// <summary>
        /// Integer parse only, so "2.5" or an empty box returns 0.
        /// </summary>
        public int GetCount() {
            int.TryParse( COUNT.Text, out int coint );
            return coint;
        }

        public double GetDCount() {
            double.TryParse( COUNTD.Text, out double coint );
            return coint;
        }

        /// <summary>
        /// A positive net clears the red background that SetDiscnt sets when the net exceeds the
        /// price, so calling this getter has a visible side effect.
        /// </summary>
        public double GetNet() {
            string net_txt = NET.Text;
            if ( double.TryParse( net_txt, out double nt ) ) {
                if ( nt > 0 ) {
                    NET.Background = null;
                }
                return nt;
            } else {
                double.TryParse( net_txt.Replace( ",", "."), out double nt_t2 );
                if ( nt_t2 > 0 ) {
                    NET.Background = null;
                }
                return nt_t2;
            }
        }

        public double GetAmnt() {
            string amnt_txt = Amnt.Text;
            if ( double.TryParse( amnt_txt, out double amnt ) ) {
                return amnt;
            } else {
                double.TryParse( amnt_txt.Replace( ",", "." ), out double amnt_t2 );
                return amnt_t2;
            }
        }

        private void COUNT_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            try {
                // Digits, separators, signs and arithmetic operators are allowed so that simple
                // expressions can be typed. An empty composition throws inside char.IsDigit, and
                // the catch swallows it.
                if ( !char.IsDigit( e.Text, 0 ) && !e.Text.Equals( "." ) && !e.Text.Equals( "," ) && !e.Text.Equals( "-" ) && !e.Text.Equals( "+" ) && !e.Text.Equals( "*" ) && !e.Text.Equals( "/" )) {
                    e.Handled = true;
                }
            } catch {
            }
        }

        private void UIGotFocus(object sender, RoutedEventArgs e) {
            setFocus?.Invoke( sender, e, this );
        }

        
        public void COUNT_TextChanged(object sender, TextChangedEventArgs e) {
            // TextChanged can fire while InitializeComponent is still building the tree, before
            // Amnt exists.
            if(Amnt == null) {
                return;
            }
            SetDiscnt(row_act_price);
            if(invoice_type == 2) {
                // Amount is net times count; for example, net 10.5 and count 3 give "31.50".
                // Material rows use the decimal count.
                Amnt.Text = (GetNet()*GetDCount()).ToString( "F2" );
            } else {
                Amnt.Text = (GetNet() * GetCount()).ToString( "F2" );
            }
            setListAmnt?.Invoke();
        }

        /// <summary>
        /// Shows two percentages as "a%/b%". The first is the list-to-net discount per unit. The
        /// second compares the expected price times the expected quantity with net times count. For
        /// example, list 100, net 80, act_pr 90, q 2 and ct 2 give "20.00%/22.22%".
        /// </summary>
        public void SetDiscnt( decimal act_pr = 0 ) {

            double pr = this.GetList();
            double npr = this.GetNet();
            double opr = pr;
            int ct = this.GetCount();
            double q = this.row_act_qty;

            if ( act_pr > 0 ) {
                // A positive expected price replaces the list price for the second percentage and
                // for the net check below; if the round trip through a string fails to parse, the
                // list price is kept.
                pr = double.TryParse( act_pr.ToString(), out double r1 ) ? r1 : pr;
            }

            if ( pr > 0 ) {
                double sc_p = ( ( pr * q - GetNet() * ct ) / ( pr > 0 ? pr : 1 ) ) * 100;

                double sc_pp = ( ( opr - GetNet() ) / ( opr > 0 ? opr : 1 ) ) * 100;

                Discnt.Text = sc_pp.ToString( "F2" ) + "%/" + sc_p.ToString( "F2" ) + "%";
            } else {
                Discnt.Text = "";
            }

            // This compares the net with the replaced price when act_pr was given, so a net above
            // the expected price is flagged even if it is below the list price.
            if ( npr > pr ) {
                NET.Background = "#FFE20B0B".ToBrush();
            }
        }

        /// <summary>
        /// Keeps only digits, '.', ',' and '-' in the sender's text; any sender that is not a
        /// TextBox is left untouched.
        /// </summary>
        private void SetDigits(object sender) {
            if ( sender is TextBox ) {
                string newText = new string(((TextBox)sender).Text.Where( t => ( char.IsDigit(t) || t == '.' ) || t == ',' || t == '-').ToArray());

                ( (TextBox)sender ).Text = newText;
            }
        }

        private void OEM_TextChanged(object sender, TextChangedEventArgs e) {
            setListAmnt?.Invoke();
        }

        private void CoreBtn_Click(object sender, RoutedEventArgs e) {
            WFEventManager.Event(this, Events.NewCoreRow, this);
        }

        /// <summary>
        /// Builds an unsaved copy of the cached source invoice with status 5 and who_pay 3. Its
        /// params carry invoice_id 0 because no id exists yet. The copy holds only this item and no
        /// freight, and it opens in an editor window instead of being saved here.
        /// </summary>
        private void ReturnBtn_MouseDown(object sender, MouseButtonEventArgs e) {

            if ( invoicePart == null ) {
                return;
            }
            WHInvoice app = DefaultData.Instance.whInvoices.FirstOrDefault( x=> x.id == invoicePart.invoice_id);
            if ( app != null ) {
                    WHInvoice newInvoice = new WHInvoice( app ) {
                        Params = { 
                        new WHInvoiceParam { invoice_id = 0, param = "f_status", value = "5" },
                        new WHInvoiceParam { invoice_id = 0, param = "who_pay", value = "3" }
                        },
                        f_status = 5,
                        who_pay = 3
                    };
                newInvoice.Items.Clear();
                newInvoice.Items.Add( invoicePart );
                newInvoice.freight = 0;
                AddPartInvoice rr = new AddPartInvoice( newInvoice, false, false, false ) {
                    notCreateCoreReturn = true,
                    cur_inv_date = app.date_invoice,
                    Topmost = true
                };
                rr.Show();
             
            }
        }

        public void SetBtns( bool show ) {
            ReturnBtn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            ReturnProcBtn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Asks for an image first and stops if none is chosen. The buttons are hidden before the
        /// invoicePart check, so they disappear even when nothing is saved afterwards.
        /// </summary>
        private async void ReturnProcBtn_MouseDown(object sender, MouseButtonEventArgs e) {
            try {

                ReturnProcessPicWindow w = new ReturnProcessPicWindow();
                w.ShowDialog();
                string image = w.image;
                w = null;

                if ( string.IsNullOrEmpty( image ) ) {
                    return;
                }
                ReturnBtn.Visibility = Visibility.Hidden;
                ReturnProcBtn.Visibility = Visibility.Hidden;


                if ( invoicePart == null ) {
                    return;
                }
                WHInvoice app = DefaultData.Instance.whInvoices.FirstOrDefault( x => x.id == invoicePart.invoice_id );
                WHInvoice rinv = new WHInvoice( app );
                rinv.Items.Clear();
                rinv.Items.Add( this.invoicePart );
                rinv.freight = 0;
                rinv.f_status = 6;
                // Saves a copy with status 6; the returned id must be positive before the status,
                // payer and image params are added and the invoice is cached.
                int inx = await DataReader.SaveInvoice( rinv, 0 );
                if ( inx > 0 ) {
                    rinv.Params.Add( new WHInvoiceParam { invoice_id = inx, param = "f_status", value = "6" } );
                    rinv.Params.Add( new WHInvoiceParam { invoice_id = inx, param = "who_pay", value = "3" } );
                    rinv.Params.Add( new WHInvoiceParam { invoice_id = inx, param = "image", value = image } );
                    DefaultData.Instance.SaveInvoice( rinv );
                }
                // Every param, including any copied from the source invoice, is stamped with the
                // returned id and saved one by one. Exceptions anywhere are swallowed.
                foreach ( WHInvoiceParam ip in rinv.Params ) {
                    ip.invoice_id = inx;
                    await DataReader.SetInvoiceParam( ip, 0 );
                }

            } catch {
            }
        }

        private void RepairBtn_Click(object sender, RoutedEventArgs e) {
            if ( invoicePart == null )
                return;
        }

        /// <summary>
        /// Toggles the selection and shows or hides the check marks to match.
        /// </summary>
        private void Check_MouseDown(object sender, MouseButtonEventArgs e) {
            if ( isChecked ) {
                isChecked = false;
            } else {
                isChecked = true;
            }
            CheckLines.Visibility = isChecked ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetCheck( bool v ) {
            this.isChecked = v;
            CheckLines.Visibility = isChecked ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Colours LIST by comparing it with the expected price. For example, list 50 and expected
        /// 45 turn it red, and expected 55 turns it blue. Equal prices or a list of 0 reset it to
        /// transparent.
        /// </summary>
        internal void CheckList( decimal act_price, double _qty ) {

            double pr = GetList();
            double nx = double.TryParse( act_price.ToString(), out double nx_p ) ? nx_p : 0;
            
            row_act_price = act_price;
            row_act_qty = _qty;

            SetDiscnt( act_price );

            // A list of 0 counts as no difference, so empty or unparsable list text never flags
            // the row.
            if ( ( nx != pr ) && ( pr > 0 ) ) {
                if ( nx < pr ) {
                    LIST.Background = "#FFD61717".ToBrush();
                    PartRiceDiff = true;
                } else {
                    LIST.Background = "#FF3F04BD".ToBrush();
                    PartRiceDiff = true;
                }
            } else {
                LIST.Background = "#00FFFFFF".ToBrush();
                PartRiceDiff = false;
            }
        }

        /// <summary>
        /// Does nothing without an envelope. The matching detail must share the sequence, database
        /// reference and envelope.
        /// </summary>
        private void PPDBtn_Click(object sender, RoutedEventArgs e) {

            if ( envelope_id <= 0 ) {
                return;
            }

            if ( invoicePart != null ) {
                if ( detail == null ) {
                    detail = DefaultData.Instance.all_details.FirstOrDefault( i => i.unique_sequence == invoicePart.unique_seq && i.db_reference == invoicePart.db_ref && i.envelope_id == envelope_id );
                }
            }
            if ( detail != null ) {
                // Unlike GetList, this parse has no comma fallback, so text that fails the
                // current-culture parse is sent as 0.
                double new_list = double.TryParse( LIST.Text, out double nl ) ? nl : 0;
                DataReader.SetPartPriceDifferenceNew( detail.envelope_id, detail.line_description, detail.act_price, new_list );
            } else {
                WMessageBox.Show( "Line not recognized", false, false, false );
            }
        }

        private void AddToStore_MouseDown(object sender, MouseButtonEventArgs e) {
            if ( invoicePart != null ) {
                // A stored net of 0 is filled from the NET box before the material dialog opens;
                // that dialog gets an invoice carrying only its id and number.
                if ( invoicePart.net == 0 ) {
                    invoicePart.net = decimal.TryParse( NET.Text, out decimal _v ) ? _v : 0;
                }

                AddWHMaterialItem addWHMM = new AddWHMaterialItem( invoicePart, new WHInvoice() { id = invoicePart.invoice_id, inv_no = invoicePart.inv_no } );
                addWHMM.ShowDialog();
            }
        }

        /// <summary>
        /// Key presses in NET are handed to ControlHelper.SimplMath, which is why the input filter
        /// allows arithmetic operators.
        /// </summary>
        private void NET_KeyDown(object sender, KeyEventArgs e) {
            Helpers.ControlHelper.SimplMath( sender, e );
        }

        /// <summary>
        /// Marking the row as a core hides the button that creates a core row, and unmarking shows
        /// it again.
        /// </summary>
        private void IsCoreBtn_Click(object sender, RoutedEventArgs e) {
            IsCoreBtn.Visibility = Visibility.Hidden;
            NotIsCoreBtn.Visibility = Visibility.Visible;
            CoreBtn.Visibility = Visibility.Hidden;
            IsCore.IsChecked = true;
        }

        private void notIsCoreBtn_Click( object sender, RoutedEventArgs e ) {
            IsCoreBtn.Visibility = Visibility.Visible;
            NotIsCoreBtn.Visibility = Visibility.Hidden;
            CoreBtn.Visibility = Visibility.Visible;
            IsCore.IsChecked = false;
        }

        /// <summary>
        /// The item type comes from the clicked control's integer tag; a failure leaves the type
        /// unchanged.
        /// </summary>
        private void SetItemType(object sender, RoutedEventArgs e) {
            try {
                int val = ControlHelper.GetIntTag( sender );
                ItemType = val;
                SetItemTypeLabel();
            } catch { }
        }

        /// <summary>
        /// Values other than 0, 1 and 2 leave the labels as they are. Back Order (1) also forces
        /// the count to "0".
        /// </summary>
        private void SetItemTypeLabel() {
            switch ( ItemType ) {
            default:
                break;
            case 0:
                IType.Content = "";
                ITypeTT.Content = "";
                break;
            case 1:
                IType.Content = "BO";
                this.COUNT.Text = "0";
                ITypeTT.Content = "Back Order";
                break;
            case 2:
                IType.Content = "S";
                ITypeTT.Content = "Short";
                break;
            }
        }

        /// <summary>
        /// Highlights the row border while the mouse is over it, and clears it on leave.
        /// </summary>
        private void Border_MouseEnter( object sender, MouseEventArgs e ) {
            pBorder.BorderBrush = "#FFF".ToBrush();
        }

        private void Border_MouseLeave( object sender, MouseEventArgs e ) {
            pBorder.BorderBrush = "#00000000".ToBrush();
        }
    }
}
