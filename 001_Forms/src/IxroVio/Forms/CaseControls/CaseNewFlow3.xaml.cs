/*
 * Builds the whole visual tree of a case view in code: a content control with a chat and dialog
 * side panel, a header, a left menu, a scrolling stack of case sections, and overlay grids.
 * InitializeComponent hooks the control's own Loaded, Unloaded and SizeChanged events, sets a root
 * grid as Content, and nests every element under it. Elements are added in the order that fixes
 * their default z-order, so later siblings draw above earlier ones. The Place and Item helpers
 * attach a new child and return it, so creating, attaching and storing an element happen in one
 * expression. Fields keep the elements other code must reach, while elements that only need a
 * handler get no field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace IxroVio.Forms.CaseControls
{
    public partial class CaseNewFlow3 : ContentControl, System.IDisposable
    {
        #region layout elements
        /// <summary>
        /// Root grid and the control's Content. It holds mGrid first, then Loader, MoveToFlow and
        /// DialogCenterGrid, so by default those overlays draw above the main layout.
        /// </summary>
        internal Grid MainPlace;
        /// <summary>
        /// Holds MenuGrid, TopHeaderLine1 and FlowGrid, added in that order.
        /// </summary>
        internal Grid mGrid;
        internal Border MenuGrid;
        internal Grid LeftPanel;
        internal Grid MenuPlace;
        internal Border DialogLeftBorder;
        internal Grid DialogGrid;
        internal Label oPhone;
        internal Image PhoneBtn;
        internal Label PhoneToolTip;
        /// <summary>
        /// MaximizeDialog and MinimizeDialog are both wired to the same MaximizeDialog_MouseDown
        /// handler.
        /// </summary>
        internal Image MaximizeDialog;
        internal Image MinimizeDialog;
        internal Grid ChatFlow;
        internal Label noMSG;
        /// <summary>
        /// Its content is Gr_message, which stacks the Dialog and Templates panels in one scroll
        /// region.
        /// </summary>
        internal ScrollViewer mScroll;
        internal Grid Gr_message;
        internal StackPanel Dialog;
        internal StackPanel Templates;
        internal Grid MainGrid;
        internal Grid Gr_find1;
        internal WrapPanel temp_dock;
        internal Grid grid_srch;
        internal Label hdLabelTemp;
        internal TextBox srchTextTempl;
        internal Grid crstTemp;
        internal Button AddTemplate;
        /// <summary>
        /// Lowercase loader sits inside MainGrid of the chat panel and is a different element from
        /// Loader, which overlays the whole control.
        /// </summary>
        internal Grid loader;
        /// <summary>
        /// Holds dInput, SendBtn, SendBtnAsNote and PLCHolder. PLCHolder is added last, so by
        /// default it draws over the input box and catches its own clicks.
        /// </summary>
        internal Grid SendBtns;
        internal TextBox dInput;
        /// <summary>
        /// Created empty and set as dInput's context menu.
        /// </summary>
        internal ContextMenu cmtext;
        internal Button SendBtn;
        internal ToolTip tlt;
        internal Image UpArr;
        /// <summary>
        /// Shares SendBtn's right-click handler but has its own Click handler.
        /// </summary>
        internal Button SendBtnAsNote;
        internal Image UpArrAsNote;
        internal Label PLCHolder;
        internal Grid TopHeaderLine1;
        internal Grid FlowGrid;
        internal Grid lMenu;
        internal StackPanel mButtonsList;
        internal Button AddPicBtn;
        internal Button PrecBtn;
        internal Button SuppBtn;
        internal Button InvBtn;
        internal Button DetBtn;
        internal Button ComplBtn;
        internal Button PartsnewBtn;
        /// <summary>
        /// Its context menu is actionMenu, with Opened and Closed wired. Named fields point only to
        /// the entries other code needs, and the rest are created unnamed.
        /// </summary>
        internal Button TAction;
        internal MenuItem cMenuTitle;
        internal MenuItem listColumns;
        internal MenuItem ExportMenuItem;
        internal MenuItem contextNote;
        internal MenuItem edata;
        internal MenuItem epardata;
        internal MenuItem ECDCustom;
        internal MenuItem CutIn;
        internal MenuItem Schedule;
        internal MenuItem ExportBtns;
        internal MenuItem ExportColorApp;
        internal MenuItem MitchellMenuBtns;
        internal MenuItem SendMitchellEMSItem;
        internal MenuItem DisableStatusMSG;
        /// <summary>
        /// Wired to the same DisableStatusMSG_Click handler as DisableStatusMSG.
        /// </summary>
        internal MenuItem EnableStatusMSG;
        internal MenuItem sQBSettM;
        /// <summary>
        /// AddInvoiceBtn, EditInvoiceBtn and AddCheck all share AddInvoiceBtn_Click, while
        /// AddInvPayment has its own handler.
        /// </summary>
        internal MenuItem AddInvoiceBtn;
        internal MenuItem EditInvoiceBtn;
        internal MenuItem AddInvPayment;
        internal MenuItem AddCheck;
        /// <summary>
        /// Parent of three unnamed entries that all use MenuItem_Click_4.
        /// </summary>
        internal MenuItem sPrioi;
        internal MenuItem sTask;
        /// <summary>
        /// Parent of eight entries: the first raises CSIRequest, and the seven from the loop share
        /// Notif_customer.
        /// </summary>
        internal MenuItem sNotif;
        /// <summary>
        /// Content of an unnamed button appended last to mButtonsList, whose Click goes to
        /// UpdtCd_MouseDown.
        /// </summary>
        internal Image UpdtCd;
        internal Grid Gr_find;
        internal Label hdLabel;
        internal TextBox srchText;
        /// <summary>
        /// Its content MainScroll holds cFlow, and every case section below is placed in cFlow.
        /// </summary>
        internal ScrollViewer scrl_Cnf;
        internal Grid MainScroll;
        internal Grid cFlow;
        /// <summary>
        /// Accepts drops. CaseInfo, CaseCustomerInfo, CaseBTInfo and Tabs all share the
        /// CaseInfo_Drop handler.
        /// </summary>
        internal Grid CaseInfo;
        internal TextBox lblRo;
        internal Label EnvId;
        internal TextBox lblVin;
        /// <summary>
        /// labelVin, labelVin2 and labelVin3 use the ...Vin double-click handler, while lblVin and
        /// the other info boxes share LabelYearMakeModel_MouseDoubleClick.
        /// </summary>
        internal TextBox labelVin;
        internal TextBox labelVin2;
        internal TextBox labelVin3;
        internal TextBox lblClaim;
        internal TextBox lblPlate;
        internal TextBox EstSys;
        internal Label MitchellJob;
        /// <summary>
        /// Holds four borders from a loop, all wired to SetDamageLevel.
        /// </summary>
        internal StackPanel DLevelMarks;
        internal TextBox lblIns;
        internal TextBox lblCDate;
        internal TextBox lblUpdt;
        internal Image UpdtTrans;
        internal Image UpdtTransOlder;
        internal TextBox lblestid;
        internal TextBox lblschd;
        internal Label PaidLbl;
        internal Label ClosedLbl;
        internal Label TTLLOsslbl;
        internal Button btn_edit;
        internal Label SendCommToMitchellBtn;
        internal StackPanel CommentList;
        internal TextBox CaseComment;
        internal Image CarImg;
        internal Grid CaseCustomerInfo;
        internal TextBlock lblCustomer;
        internal TextBox Phone;
        internal TextBox Email;
        internal Grid ServicesListGrid;
        internal Label lb_totalCAD;
        internal Button btn_changetotal;
        internal StackPanel ServicesList;
        internal Button btn_ok;
        internal WrapPanel CustomerFiles;
        internal Grid gDeduct;
        internal Image imgDeduct2;
        internal Label lblTotal;
        internal Label lblAddTotal;
        internal Label prevPaid;
        internal Image imgDeduct;
        internal Label lblDeduct;
        internal Grid CaseBTInfo;
        internal Button AddPersons;
        internal Button btn_msg;
        internal Button btn_OpenMsg;
        internal StackPanel EstList;
        internal StackPanel EstimList;
        internal StackPanel BTList;
        internal StackPanel BodyList;
        internal StackPanel PNTList;
        internal StackPanel PaintList;
        internal StackPanel OTHList;
        internal StackPanel OtherList;
        internal Grid WorkOrder;
        internal StackPanel WorkOrderList;
        internal Grid Tabs;
        /// <summary>
        /// Holds nine buttons, eight unnamed ones from the loop and then PartsTraderBtn, all
        /// sharing PatBtnsClick.
        /// </summary>
        internal StackPanel PadButtons;
        internal Button PartsTraderBtn;
        internal Grid CaseDetTable;
        internal StackPanel STackTAble;
        internal StackPanel Stckp_Buttons;
        internal Button SendToVendor;
        internal Button Orders;
        internal Button AssgnBtn;
        internal Button FreezeAssign;
        internal Button ProcessExc;
        internal Button SetPaidBtn;
        internal Button RefreshBtn;
        internal Button SetUnPaidBtn;
        internal Button SetCaseClosed;
        internal Button SetCaseOpen;
        internal Button SuplDiff;
        internal Button AddToCCC;
        internal Button AddToCCCPM;
        internal StackPanel stacpnl_btn_vsSet;
        internal Grid Grd_filt;
        internal TextBox Filter;
        internal Grid crst;
        internal ComboBox AssgnFilter;
        internal ComboBox OperFilter;
        internal ComboBox LaborFilter;
        internal ComboBox CstmHrsFilter;
        internal Label TTLPrice;
        internal Grid DTable;
        internal Grid CheckBox;
        internal Grid EstGal;
        internal Label TTLHours;
        internal Grid CasePartTable;
        internal StackPanel PartList;
        internal Grid CasePartEstTable;
        internal Button PartsBtn;
        internal Button SendToVendor2;
        internal Button SchedToVendor;
        internal Button AddInvBtn2;
        internal Button TransmittParts;
        internal Button RefreshPartBtn;
        internal TextBox FilterParts;
        internal Grid crstPart;
        internal ComboBox PartsRecFilter;
        internal Grid PartsCheckBox;
        internal Grid PartGal;
        internal StackPanel PartEstList;
        internal Grid PaymentsTable;
        internal Button AddPaymentBtn;
        internal Button pmntExcelBtn;
        internal Button pmntShowPaypallBtn;
        internal Label lb_total;
        internal Label lb_left;
        internal StackPanel PaymentsList;
        internal Grid CasePartSchTable;
        internal Grid ScCheckBox;
        internal Grid ScGal;
        internal Button PartsSchBtn;
        internal Button SchedDateToVendor;
        internal Button DelWhPart;
        internal StackPanel PartSchList;
        internal Grid PartsTraderGrid;
        internal Button RefreshPTLines;
        internal Button OpenPTBtn;
        internal StackPanel PatrsTraderRows;
        internal Grid InvoiceTable;
        internal Button AddInvBtn;
        internal TextBox FilterInvoice;
        internal ComboBox VendorFilter;
        internal ComboBox VendorsCmb;
        internal ComboBox StatusFiltInv;
        /// <summary>
        /// The two unnamed labels placed just before it also use lb_total1_MouseDown.
        /// </summary>
        internal Label lb_total1;
        internal StackPanel InvList;
        internal Grid Reporttable;
        internal Button RefRepButton;
        internal TextBlock RepEstName;
        internal TextBlock RepSales;
        internal TextBlock RepHours;
        internal TextBlock RepCost;
        internal TextBlock RepActHours;
        internal TextBlock RepGPAmnt;
        internal TextBlock RepGPPrec;
        internal TextBlock RepGPPrecActual;
        internal StackPanel ReportList;
        internal Grid PayRollTAble;
        /// <summary>
        /// Holds thirteen grids, each with a label wired to LabPT_MouseDown. Only gLA1, gLA2 and
        /// gLA3 also carry a uLabLabel label.
        /// </summary>
        internal StackPanel LaborGrids;
        internal Grid gLAB;
        internal Label LabPT;
        internal Grid gLAR;
        internal Label LarPT;
        internal Grid gLAM;
        internal Label LamPT;
        internal Grid gLAF;
        internal Label LafPT;
        internal Grid gLAG;
        internal Label LagPT;
        internal Grid gLAD;
        internal Label LadPT;
        internal Grid gLAE;
        internal Label LaePT;
        internal Grid gLAI;
        internal Label LaiPT;
        internal Grid gLAS;
        internal Label LasPT;
        internal Grid gLAU;
        internal Label LauPT;
        internal Grid gLA1;
        internal Label uLabLabelLA1;
        internal Label La1PT;
        internal Grid gLA2;
        internal Label uLabLabelLA2;
        internal Label La2PT;
        internal Grid gLA3;
        internal Label uLabLabelLA3;
        internal Label La3PT;
        internal Button RefreshPayrolls;
        internal Button AddPayBtn;
        internal TextBox PayPrecent;
        internal Image PrecSave;
        internal Grid labPrecGrid;
        internal TextBox LARPayPrecent;
        internal Image LarPrecSave;
        internal TextBox LABPayPrecent;
        internal Image LabPrecSave;
        internal TextBox LAMPayPrecent;
        internal Image LamPrecSave;
        internal Polygon LPOpen;
        internal Polygon LPClose;
        internal StackPanel PayRollList;
        internal Grid grd_Scroll;
        internal Grid sc;
        internal Button DownScroll;
        internal Button UpperScroll;
        /// <summary>
        /// Added to MainPlace after mGrid, so by default it covers the whole layout.
        /// </summary>
        internal Grid Loader;
        /// <summary>
        /// Overlay holding MoveToPlate, whose seven radio buttons all share RPrec_Click.
        /// </summary>
        internal Grid MoveToFlow;
        internal Grid MoveToPlate;
        internal RadioButton rPrec;
        internal RadioButton rEst;
        internal RadioButton rSup;
        internal RadioButton rInv;
        internal RadioButton rCom;
        internal RadioButton rPar;
        internal RadioButton rCust;
        internal Image nwimblArr;
        internal Label imgName;
        internal Image img;
        internal ComboBox combMoveTo;
        internal TextBox addPicComm;
        /// <summary>
        /// Last child of MainPlace, so by default it draws above every other element.
        /// </summary>
        internal Grid DialogCenterGrid;
        #endregion

        /// <summary>
        /// Adds child to the panel's Children and returns it typed as T, so the caller keeps the
        /// concrete type without a cast.
        /// </summary>
        private static T Place<T>(Panel parent, T child) where T : UIElement
        {
            // WPF rejects an element that already has a parent. Every call here passes a freshly
            // created element, so this does not arise.
            parent.Children.Add(child);
            return child;
        }

        /// <summary>
        /// Takes ItemsControl so the same helper serves a ContextMenu and a parent MenuItem that
        /// nests a submenu.
        /// </summary>
        private static MenuItem Item(ItemsControl parent, MenuItem item)
        {
            parent.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Loaded, Unloaded and SizeChanged are hooked before any child exists. Loaded is raised
        /// only once the control joins a live tree, so subscribing here does not miss it.
        /// </summary>
        private void InitializeComponent()
        {
            SizeChanged += ContentControl_SizeChanged;
            Unloaded += ContentControl_Unloaded;
            Loaded += ContentControl_Loaded;

            MainPlace = new Grid();
            Content = MainPlace;
            mGrid = Place(MainPlace, new Grid());

            #region dialog panel
            MenuGrid = Place(mGrid, new Border());
            LeftPanel = new Grid();
            MenuGrid.Child = LeftPanel;
            MenuPlace = Place(LeftPanel, new Grid());
            DialogLeftBorder = Place(MenuPlace, new Border());
            DialogGrid = new Grid();
            DialogLeftBorder.Child = DialogGrid;

            oPhone = Place(DialogGrid, new Label());
            oPhone.MouseDown += oPhone_MouseDown;
            PhoneBtn = Place(DialogGrid, new Image());
            PhoneBtn.MouseDown += PhoneBtn_MouseDown;
            PhoneToolTip = Place(DialogGrid, new Label());
            MaximizeDialog = Place(DialogGrid, new Image());
            MaximizeDialog.MouseDown += MaximizeDialog_MouseDown;
            MinimizeDialog = Place(DialogGrid, new Image());
            MinimizeDialog.MouseDown += MaximizeDialog_MouseDown;

            ChatFlow = Place(DialogGrid, new Grid());
            noMSG = Place(ChatFlow, new Label());
            mScroll = Place(ChatFlow, new ScrollViewer());
            mScroll.PreviewMouseDown += MScroll_PreviewMouseDown;
            mScroll.MouseMove += MScroll_MouseMove_1;
            Gr_message = new Grid();
            mScroll.Content = Gr_message;
            Dialog = Place(Gr_message, new StackPanel());
            Templates = Place(Gr_message, new StackPanel());
            Templates.Loaded += Templates_Loaded;

            MainGrid = Place(ChatFlow, new Grid());
            Gr_find1 = Place(MainGrid, new Grid());
            temp_dock = Place(Gr_find1, new WrapPanel());
            grid_srch = Place(temp_dock, new Grid());
            hdLabelTemp = Place(grid_srch, new Label());
            srchTextTempl = Place(grid_srch, new TextBox());
            srchTextTempl.TextChanged += srchText1_TextChanged_1;
            crstTemp = Place(grid_srch, new Grid());
            crstTemp.MouseDown += crstTemp_MouseDown;
            AddTemplate = Place(Gr_find1, new Button());
            AddTemplate.Click += AddTemplate_Click;
            loader = Place(MainGrid, new Grid());

            SendBtns = Place(ChatFlow, new Grid());
            dInput = Place(SendBtns, new TextBox());
            dInput.TextChanged += dInput_TextChanged;
            dInput.PreviewLostKeyboardFocus += dInput_PreviewLostKeyboardFocus;
            dInput.KeyDown += DInput_KeyDown;
            cmtext = new ContextMenu();
            dInput.ContextMenu = cmtext;
            SendBtn = Place(SendBtns, new Button());
            SendBtn.Click += Button_Click;
            SendBtn.MouseRightButtonDown += SendBtn_MouseRightButtonDown;
            tlt = new ToolTip();
            SendBtn.ToolTip = tlt;
            UpArr = new Image();
            SendBtn.Content = UpArr;
            SendBtnAsNote = Place(SendBtns, new Button());
            SendBtnAsNote.Click += SendBtnAsNote_Click;
            SendBtnAsNote.MouseRightButtonDown += SendBtn_MouseRightButtonDown;
            UpArrAsNote = new Image();
            SendBtnAsNote.Content = UpArrAsNote;
            PLCHolder = Place(SendBtns, new Label());
            PLCHolder.MouseDown += PLCHolder_MouseDown;
            #endregion

            #region header
            TopHeaderLine1 = Place(mGrid, new Grid());
            TopHeaderLine1.MouseDown += Grid_MouseDown;
            Place(TopHeaderLine1, new Grid()).MouseDown += Ellipse_MouseDown;
            Place(TopHeaderLine1, new Polygon()).MouseDown += Ellipse_MouseDown;
            Place(TopHeaderLine1, new Polygon()).MouseDown += Ellipse_MouseDown;
            Place(TopHeaderLine1, new Label()).MouseDown += Ellipse_MouseDown;
            #endregion

            FlowGrid = Place(mGrid, new Grid());

            #region menu
            lMenu = Place(FlowGrid, new Grid());
            mButtonsList = Place(lMenu, new StackPanel());
            Place(mButtonsList, new Button()).Click += Menu_Click;
            AddPicBtn = Place(mButtonsList, new Button());
            AddPicBtn.Click += AddPicBtn_Click;
            PrecBtn = Place(mButtonsList, new Button());
            PrecBtn.Click += Menu_Click;
            SuppBtn = Place(mButtonsList, new Button());
            SuppBtn.Click += Menu_Click;
            InvBtn = Place(mButtonsList, new Button());
            InvBtn.Click += Menu_Click;
            DetBtn = Place(mButtonsList, new Button());
            DetBtn.Click += Menu_Click;
            ComplBtn = Place(mButtonsList, new Button());
            ComplBtn.Click += Menu_Click;
            PartsnewBtn = Place(mButtonsList, new Button());
            PartsnewBtn.Click += Menu_Click;
            Place(mButtonsList, new Button()).Click += Menu_Click;
            Place(mButtonsList, new Button()).Click += Menu_Click;

            TAction = Place(mButtonsList, new Button());
            TAction.Click += TAction_Click;
            ContextMenu actionMenu = new ContextMenu();
            actionMenu.Opened += TAction_ContextMenuOpening;
            actionMenu.Closed += TAction_ContextMenuClosing;
            TAction.ContextMenu = actionMenu;

            cMenuTitle = Item(actionMenu, new MenuItem());
            listColumns = Item(actionMenu, new MenuItem());
            listColumns.Click += listColumns_Click;
            Item(actionMenu, new MenuItem()).Click += MenuItem_Click_8;
            Item(actionMenu, new MenuItem()).Click += MenuItem_Click_7;
            Item(actionMenu, new MenuItem()).Click += MenuItem_Click_9;
            Item(actionMenu, new MenuItem()).Click += MenuItem_Click_11;
            Item(actionMenu, new MenuItem()).Click += MenuItem_Click_12;
            Item(actionMenu, new MenuItem()).Click += MenuItem_Click_13;
            ExportMenuItem = Item(actionMenu, new MenuItem());
            Item(ExportMenuItem, new MenuItem()).Click += MenuItem_Click_14;
            contextNote = Item(actionMenu, new MenuItem());
            contextNote.Click += ContextNote_Click;
            edata = Item(actionMenu, new MenuItem());
            edata.Click += MenuItem_Click_6;
            epardata = Item(actionMenu, new MenuItem());
            epardata.Click += epardata_Click;
            ECDCustom = Item(actionMenu, new MenuItem());
            ECDCustom.Click += ECDCustom_Click;
            CutIn = Item(actionMenu, new MenuItem());
            CutIn.Click += CutIn_Click;
            Schedule = Item(actionMenu, new MenuItem());
            Schedule.Click += Schedule_Click;
            ExportBtns = Item(actionMenu, new MenuItem());
            ExportColorApp = Item(ExportBtns, new MenuItem());
            ExportColorApp.Click += ExportColorApp_Click;
            MitchellMenuBtns = Item(actionMenu, new MenuItem());
            SendMitchellEMSItem = Item(MitchellMenuBtns, new MenuItem());
            SendMitchellEMSItem.Click += SendMitchellEMS_Click;
            DisableStatusMSG = Item(MitchellMenuBtns, new MenuItem());
            DisableStatusMSG.Click += DisableStatusMSG_Click;
            EnableStatusMSG = Item(MitchellMenuBtns, new MenuItem());
            EnableStatusMSG.Click += DisableStatusMSG_Click;
            sQBSettM = Item(actionMenu, new MenuItem());
            AddInvoiceBtn = Item(sQBSettM, new MenuItem());
            AddInvoiceBtn.Click += AddInvoiceBtn_Click;
            EditInvoiceBtn = Item(sQBSettM, new MenuItem());
            EditInvoiceBtn.Click += AddInvoiceBtn_Click;
            AddInvPayment = Item(sQBSettM, new MenuItem());
            AddInvPayment.Click += AddInvPayment_Click;
            AddCheck = Item(sQBSettM, new MenuItem());
            AddCheck.Click += AddInvoiceBtn_Click;
            sPrioi = Item(actionMenu, new MenuItem());
            Item(sPrioi, new MenuItem()).Click += MenuItem_Click_4;
            Item(sPrioi, new MenuItem()).Click += MenuItem_Click_4;
            Item(sPrioi, new MenuItem()).Click += MenuItem_Click_4;
            sTask = Item(actionMenu, new MenuItem());
            sTask.Click += MenuItem_Click_5;
            Item(actionMenu, new MenuItem()).Click += MenuItem_Click_1;
            Item(actionMenu, new MenuItem()).Click += MenuItem_Click_10;
            sNotif = Item(actionMenu, new MenuItem());
            Item(sNotif, new MenuItem()).Click += CSIRequest;
            for (int i = 0; i < 7; i++)
                Item(sNotif, new MenuItem()).Click += Notif_customer;

            Button updateButton = Place(mButtonsList, new Button());
            updateButton.Click += UpdtCd_MouseDown;
            UpdtCd = new Image();
            updateButton.Content = UpdtCd;
            #endregion

            #region search
            Gr_find = Place(FlowGrid, new Grid());
            hdLabel = Place(Gr_find, new Label());
            srchText = Place(Gr_find, new TextBox());
            srchText.TextChanged += srchText_TextChanged;
            #endregion

            scrl_Cnf = Place(FlowGrid, new ScrollViewer());
            scrl_Cnf.ScrollChanged += ScrollViewer_ScrollChanged;
            MainScroll = new Grid();
            scrl_Cnf.Content = MainScroll;
            cFlow = Place(MainScroll, new Grid());

            #region case info
            CaseInfo = Place(cFlow, new Grid());
            CaseInfo.AllowDrop = true;
            CaseInfo.Drop += CaseInfo_Drop;
            CaseInfo.SizeChanged += CaseInfo_SizeChanged;
            lblRo = Place(CaseInfo, new TextBox());
            lblRo.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            EnvId = Place(CaseInfo, new Label());
            lblVin = Place(CaseInfo, new TextBox());
            lblVin.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            labelVin = Place(CaseInfo, new TextBox());
            labelVin.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClickVin;
            labelVin2 = Place(CaseInfo, new TextBox());
            labelVin2.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClickVin;
            labelVin3 = Place(CaseInfo, new TextBox());
            labelVin3.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClickVin;
            lblClaim = Place(CaseInfo, new TextBox());
            lblClaim.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            lblPlate = Place(CaseInfo, new TextBox());
            lblPlate.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            EstSys = Place(CaseInfo, new TextBox());
            EstSys.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            ContextMenu estSysMenu = new ContextMenu();
            Item(estSysMenu, new MenuItem()).Click += SetEstSystem;
            EstSys.ContextMenu = estSysMenu;
            MitchellJob = Place(CaseInfo, new Label());
            MitchellJob.MouseDown += MitchellJob_MouseDown;
            DLevelMarks = Place(CaseInfo, new StackPanel());
            for (int i = 0; i < 4; i++)
                Place(DLevelMarks, new Border()).MouseDown += SetDamageLevel;
            lblIns = Place(CaseInfo, new TextBox());
            lblIns.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            lblCDate = Place(CaseInfo, new TextBox());
            lblCDate.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            lblUpdt = Place(CaseInfo, new TextBox());
            lblUpdt.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            UpdtTrans = Place(CaseInfo, new Image());
            UpdtTrans.MouseDown += UpdtTrans_MouseDown;
            UpdtTransOlder = Place(CaseInfo, new Image());
            UpdtTransOlder.MouseDown += UpdtTrans_MouseDown2;
            lblestid = Place(CaseInfo, new TextBox());
            lblestid.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            lblschd = Place(CaseInfo, new TextBox());
            Place(CaseInfo, new Button()).Click += Button_Click_5;
            Place(CaseInfo, new Button()).Click += Button_Click_6;
            PaidLbl = Place(CaseInfo, new Label());
            ClosedLbl = Place(CaseInfo, new Label());
            TTLLOsslbl = Place(CaseInfo, new Label());
            btn_edit = Place(CaseInfo, new Button());
            btn_edit.Click += btn_edit_Click;
            SendCommToMitchellBtn = Place(CaseInfo, new Label());
            SendCommToMitchellBtn.MouseDown += SendCommToMitchellBtn_MouseDown;
            CommentList = Place(CaseInfo, new StackPanel());
            CaseComment = Place(CaseInfo, new TextBox());
            CaseComment.TextChanged += CaseComment_TextChanged;
            CarImg = Place(CaseInfo, new Image());
            #endregion

            #region customer
            CaseCustomerInfo = Place(cFlow, new Grid());
            CaseCustomerInfo.AllowDrop = true;
            CaseCustomerInfo.Drop += CaseInfo_Drop;
            lblCustomer = Place(CaseCustomerInfo, new TextBlock());
            Phone = Place(CaseCustomerInfo, new TextBox());
            Phone.MouseDoubleClick += Phone_MouseDoubleClick;
            Phone.TextChanged += Phone_TextChanged;
            Email = Place(CaseCustomerInfo, new TextBox());
            Email.MouseDoubleClick += Phone_MouseDoubleClick;
            Email.TextChanged += Phone_TextChanged;
            ServicesListGrid = Place(CaseCustomerInfo, new Grid());
            lb_totalCAD = Place(ServicesListGrid, new Label());
            btn_changetotal = Place(ServicesListGrid, new Button());
            btn_changetotal.Click += btn_changetotal_Click;
            ServicesList = Place(ServicesListGrid, new StackPanel());
            btn_ok = Place(ServicesListGrid, new Button());
            btn_ok.Click += btn_ok_Click;
            CustomerFiles = Place(CaseCustomerInfo, new WrapPanel());
            gDeduct = Place(CaseCustomerInfo, new Grid());
            imgDeduct2 = Place(gDeduct, new Image());
            lblTotal = Place(gDeduct, new Label());
            lblAddTotal = Place(gDeduct, new Label());
            prevPaid = Place(gDeduct, new Label());
            imgDeduct = Place(gDeduct, new Image());
            lblDeduct = Place(gDeduct, new Label());
            #endregion

            #region lines
            CaseBTInfo = Place(cFlow, new Grid());
            CaseBTInfo.AllowDrop = true;
            CaseBTInfo.Drop += CaseInfo_Drop;
            AddPersons = Place(CaseBTInfo, new Button());
            AddPersons.Click += AddPersons_Click;
            btn_msg = Place(CaseBTInfo, new Button());
            btn_msg.Click += btn_msg_Click;
            btn_OpenMsg = Place(CaseBTInfo, new Button());
            btn_OpenMsg.Click += btn_OpenMsg_Click;
            EstList = Place(cFlow, new StackPanel());
            EstimList = Place(EstList, new StackPanel());
            BTList = Place(cFlow, new StackPanel());
            BodyList = Place(BTList, new StackPanel());
            PNTList = Place(cFlow, new StackPanel());
            PaintList = Place(PNTList, new StackPanel());
            OTHList = Place(cFlow, new StackPanel());
            OtherList = Place(OTHList, new StackPanel());
            WorkOrder = Place(cFlow, new Grid());
            WorkOrderList = Place(WorkOrder, new StackPanel());
            #endregion

            #region tabs
            Tabs = Place(cFlow, new Grid());
            Tabs.AllowDrop = true;
            Tabs.Drop += CaseInfo_Drop;
            PadButtons = Place(Tabs, new StackPanel());
            for (int i = 0; i < 8; i++)
                Place(PadButtons, new Button()).Click += PatBtnsClick;
            PartsTraderBtn = Place(PadButtons, new Button());
            PartsTraderBtn.Click += PatBtnsClick;
            #endregion

            #region case details
            CaseDetTable = Place(cFlow, new Grid());
            STackTAble = Place(CaseDetTable, new StackPanel());
            Stckp_Buttons = Place(STackTAble, new StackPanel());
            Place(Stckp_Buttons, new Label()).MouseDown += HideEst_MouseDown;
            Place(Stckp_Buttons, new Button()).Click += Button_Click_2;
            SendToVendor = Place(Stckp_Buttons, new Button());
            SendToVendor.Click += SendToVendor_Click;
            Orders = Place(Stckp_Buttons, new Button());
            Orders.Click += Orders_Click;
            AssgnBtn = Place(Stckp_Buttons, new Button());
            AssgnBtn.Click += AssgnBtn_Click;
            FreezeAssign = Place(Stckp_Buttons, new Button());
            FreezeAssign.Click += FreezeAssign_Click;
            ProcessExc = Place(Stckp_Buttons, new Button());
            ProcessExc.Click += ProcessExc_Click;
            SetPaidBtn = Place(Stckp_Buttons, new Button());
            SetPaidBtn.Click += SetPaidBtn_Click;
            RefreshBtn = Place(Stckp_Buttons, new Button());
            RefreshBtn.Click += RefreshBtn_Click;
            SetUnPaidBtn = Place(Stckp_Buttons, new Button());
            SetUnPaidBtn.Click += SetUnPaidBtn_Click;
            SetCaseClosed = Place(Stckp_Buttons, new Button());
            SetCaseClosed.Click += SetCaseClosed_Click;
            SetCaseOpen = Place(Stckp_Buttons, new Button());
            SetCaseOpen.Click += SetCaseOpen_Click;
            SuplDiff = Place(Stckp_Buttons, new Button());
            SuplDiff.Click += SuplDiff_Click;
            AddToCCC = Place(Stckp_Buttons, new Button());
            AddToCCC.Click += AddToCCC_Click;
            AddToCCCPM = Place(Stckp_Buttons, new Button());
            AddToCCCPM.Click += AddToCCCPM_Click;
            stacpnl_btn_vsSet = Place(STackTAble, new StackPanel());
            Place(stacpnl_btn_vsSet, new Button()).Click += Button_Click_1;
            Grd_filt = Place(STackTAble, new Grid());
            Filter = Place(Grd_filt, new TextBox());
            Filter.TextChanged += TextBlock_DataContextChanged;
            crst = Place(Grd_filt, new Grid());
            crst.MouseDown += crst_MouseDown;
            AssgnFilter = Place(Grd_filt, new ComboBox());
            AssgnFilter.SelectionChanged += AssgnFilter_SelectionChanged;
            OperFilter = Place(Grd_filt, new ComboBox());
            OperFilter.SelectionChanged += OperFilter_SelectionChanged;
            LaborFilter = Place(Grd_filt, new ComboBox());
            LaborFilter.SelectionChanged += LaborFilter_SelectionChanged;
            CstmHrsFilter = Place(Grd_filt, new ComboBox());
            CstmHrsFilter.SelectionChanged += CstmHrsFilter_SelectionChanged;
            TTLPrice = Place(Grd_filt, new Label());
            DTable = Place(STackTAble, new Grid());
            CheckBox = Place(DTable, new Grid());
            CheckBox.MouseDown += EstssCheckChange;
            EstGal = Place(DTable, new Grid());
            TTLHours = Place(STackTAble, new Label());
            #endregion

            #region parts
            CasePartTable = Place(cFlow, new Grid());
            Place(CasePartTable, new Label()).MouseDown += HideParts_MouseDown;
            PartList = Place(CasePartTable, new StackPanel());

            CasePartEstTable = Place(cFlow, new Grid());
            Place(CasePartEstTable, new Label()).MouseDown += HideParts_MouseDown;
            PartsBtn = Place(CasePartEstTable, new Button());
            PartsBtn.Click += PartsBtn_Click;
            SendToVendor2 = Place(CasePartEstTable, new Button());
            SendToVendor2.Click += SendToVendorParts_Click;
            SchedToVendor = Place(CasePartEstTable, new Button());
            SchedToVendor.Click += SchedToVendor_Click;
            AddInvBtn2 = Place(CasePartEstTable, new Button());
            AddInvBtn2.Click += AddInvBtn_Click;
            TransmittParts = Place(CasePartEstTable, new Button());
            TransmittParts.Click += TransmittParts_Click;
            RefreshPartBtn = Place(CasePartEstTable, new Button());
            RefreshPartBtn.Click += RefreshPartBtn_Click;
            FilterParts = Place(CasePartEstTable, new TextBox());
            FilterParts.TextChanged += FilterParts_TextChanged;
            crstPart = Place(CasePartEstTable, new Grid());
            crstPart.MouseDown += crstPart_MouseDown;
            PartsRecFilter = Place(CasePartEstTable, new ComboBox());
            PartsRecFilter.SelectionChanged += PartsRecFilter_SelectionChanged;
            PartsCheckBox = Place(CasePartEstTable, new Grid());
            PartsCheckBox.MouseDown += PartsCheckChange;
            PartGal = Place(CasePartEstTable, new Grid());
            PartEstList = Place(CasePartEstTable, new StackPanel());
            #endregion

            #region payments
            PaymentsTable = Place(cFlow, new Grid());
            AddPaymentBtn = Place(PaymentsTable, new Button());
            AddPaymentBtn.Click += AddPaymentBtn_Click;
            pmntExcelBtn = Place(PaymentsTable, new Button());
            pmntExcelBtn.Click += pmntExcelBtn_Click;
            pmntShowPaypallBtn = Place(PaymentsTable, new Button());
            pmntShowPaypallBtn.Click += pmntShowPaypallBtn_Click;
            lb_total = Place(PaymentsTable, new Label());
            lb_left = Place(PaymentsTable, new Label());
            PaymentsList = Place(PaymentsTable, new StackPanel());
            #endregion

            #region schedule
            CasePartSchTable = Place(cFlow, new Grid());
            ScCheckBox = Place(CasePartSchTable, new Grid());
            ScCheckBox.MouseDown += ScCheckChange;
            ScGal = Place(CasePartSchTable, new Grid());
            PartsSchBtn = Place(CasePartSchTable, new Button());
            PartsSchBtn.Click += PartsSchBtn_Click;
            SchedDateToVendor = Place(CasePartSchTable, new Button());
            SchedDateToVendor.Click += SchedDateToVendor_Click;
            DelWhPart = Place(CasePartSchTable, new Button());
            DelWhPart.Click += DelWhPart_Click;
            PartSchList = Place(CasePartSchTable, new StackPanel());
            #endregion

            #region parts trader
            PartsTraderGrid = Place(cFlow, new Grid());
            RefreshPTLines = Place(PartsTraderGrid, new Button());
            RefreshPTLines.Click += RefreshPTLines_Click;
            OpenPTBtn = Place(PartsTraderGrid, new Button());
            OpenPTBtn.Click += OpenPTBtn_Click;
            PatrsTraderRows = Place(PartsTraderGrid, new StackPanel());
            #endregion

            #region invoices
            InvoiceTable = Place(cFlow, new Grid());
            AddInvBtn = Place(InvoiceTable, new Button());
            AddInvBtn.Click += AddInvBtn_Click;
            FilterInvoice = Place(InvoiceTable, new TextBox());
            FilterInvoice.TextChanged += FilterInvoice_TextChanged;
            VendorFilter = Place(InvoiceTable, new ComboBox());
            VendorFilter.SelectionChanged += VendorFilter_SelectionChanged;
            VendorsCmb = Place(InvoiceTable, new ComboBox());
            VendorsCmb.SelectionChanged += VendorsCmb_SelectionChanged;
            StatusFiltInv = Place(InvoiceTable, new ComboBox());
            StatusFiltInv.SelectionChanged += StatusFiltInv_SelectionChanged;
            Place(InvoiceTable, new Label()).MouseDown += lb_total1_MouseDown;
            Place(InvoiceTable, new Label()).MouseDown += lb_total1_MouseDown;
            lb_total1 = Place(InvoiceTable, new Label());
            lb_total1.MouseDown += lb_total1_MouseDown;
            InvList = Place(InvoiceTable, new StackPanel());
            #endregion

            #region report
            Reporttable = Place(cFlow, new Grid());
            RefRepButton = Place(Reporttable, new Button());
            RefRepButton.Click += RefRepButton_Click;
            RepEstName = Place(Reporttable, new TextBlock());
            RepSales = Place(Reporttable, new TextBlock());
            RepHours = Place(Reporttable, new TextBlock());
            RepCost = Place(Reporttable, new TextBlock());
            RepActHours = Place(Reporttable, new TextBlock());
            RepGPAmnt = Place(Reporttable, new TextBlock());
            RepGPPrec = Place(Reporttable, new TextBlock());
            RepGPPrecActual = Place(Reporttable, new TextBlock());
            ReportList = Place(Reporttable, new StackPanel());
            #endregion

            #region payroll
            PayRollTAble = Place(cFlow, new Grid());
            LaborGrids = Place(PayRollTAble, new StackPanel());
            gLAB = Place(LaborGrids, new Grid());
            LabPT = Place(gLAB, new Label());
            LabPT.MouseDown += LabPT_MouseDown;
            gLAR = Place(LaborGrids, new Grid());
            LarPT = Place(gLAR, new Label());
            LarPT.MouseDown += LabPT_MouseDown;
            gLAM = Place(LaborGrids, new Grid());
            LamPT = Place(gLAM, new Label());
            LamPT.MouseDown += LabPT_MouseDown;
            gLAF = Place(LaborGrids, new Grid());
            LafPT = Place(gLAF, new Label());
            LafPT.MouseDown += LabPT_MouseDown;
            gLAG = Place(LaborGrids, new Grid());
            LagPT = Place(gLAG, new Label());
            LagPT.MouseDown += LabPT_MouseDown;
            gLAD = Place(LaborGrids, new Grid());
            LadPT = Place(gLAD, new Label());
            LadPT.MouseDown += LabPT_MouseDown;
            gLAE = Place(LaborGrids, new Grid());
            LaePT = Place(gLAE, new Label());
            LaePT.MouseDown += LabPT_MouseDown;
            gLAI = Place(LaborGrids, new Grid());
            LaiPT = Place(gLAI, new Label());
            LaiPT.MouseDown += LabPT_MouseDown;
            gLAS = Place(LaborGrids, new Grid());
            LasPT = Place(gLAS, new Label());
            LasPT.MouseDown += LabPT_MouseDown;
            gLAU = Place(LaborGrids, new Grid());
            LauPT = Place(gLAU, new Label());
            LauPT.MouseDown += LabPT_MouseDown;
            gLA1 = Place(LaborGrids, new Grid());
            uLabLabelLA1 = Place(gLA1, new Label());
            La1PT = Place(gLA1, new Label());
            La1PT.MouseDown += LabPT_MouseDown;
            gLA2 = Place(LaborGrids, new Grid());
            uLabLabelLA2 = Place(gLA2, new Label());
            La2PT = Place(gLA2, new Label());
            La2PT.MouseDown += LabPT_MouseDown;
            gLA3 = Place(LaborGrids, new Grid());
            uLabLabelLA3 = Place(gLA3, new Label());
            La3PT = Place(gLA3, new Label());
            La3PT.MouseDown += LabPT_MouseDown;
            RefreshPayrolls = Place(PayRollTAble, new Button());
            RefreshPayrolls.Click += RefreshPayrolls_Click;
            AddPayBtn = Place(PayRollTAble, new Button());
            AddPayBtn.Click += AddPayBtn_Click;
            PayPrecent = Place(PayRollTAble, new TextBox());
            PayPrecent.TextChanged += PayPrecent_TextChanged;
            PrecSave = Place(PayRollTAble, new Image());
            PrecSave.MouseDown += PrecSave_MouseDown;
            labPrecGrid = Place(PayRollTAble, new Grid());
            LARPayPrecent = Place(labPrecGrid, new TextBox());
            LARPayPrecent.TextChanged += LARPayPrecent_TextChanged;
            LarPrecSave = Place(labPrecGrid, new Image());
            LarPrecSave.MouseDown += LarPrecSave_MouseDown;
            LABPayPrecent = Place(labPrecGrid, new TextBox());
            LABPayPrecent.TextChanged += LABPayPrecent_TextChanged;
            LabPrecSave = Place(labPrecGrid, new Image());
            LabPrecSave.MouseDown += LabPrecSave_MouseDown;
            LAMPayPrecent = Place(labPrecGrid, new TextBox());
            LAMPayPrecent.TextChanged += LAMPayPrecent_TextChanged;
            LamPrecSave = Place(labPrecGrid, new Image());
            LamPrecSave.MouseDown += LamPrecSave_MouseDown;
            LPOpen = Place(PayRollTAble, new Polygon());
            LPOpen.MouseDown += LPOpen_MouseDown;
            LPClose = Place(PayRollTAble, new Polygon());
            LPClose.MouseDown += LPClose_MouseDown;
            PayRollList = Place(PayRollTAble, new StackPanel());
            #endregion

            #region scroll buttons
            grd_Scroll = Place(FlowGrid, new Grid());
            sc = Place(grd_Scroll, new Grid());
            DownScroll = Place(sc, new Button());
            DownScroll.Click += DownScroll_MouseDown;
            UpperScroll = Place(sc, new Button());
            UpperScroll.Click += UpperScroll_Click;
            #endregion

            Loader = Place(MainPlace, new Grid());

            #region move picture
            MoveToFlow = Place(MainPlace, new Grid());
            MoveToPlate = Place(MoveToFlow, new Grid());
            rPrec = Place(MoveToPlate, new RadioButton());
            rPrec.Click += RPrec_Click;
            rEst = Place(MoveToPlate, new RadioButton());
            rEst.Click += RPrec_Click;
            rSup = Place(MoveToPlate, new RadioButton());
            rSup.Click += RPrec_Click;
            rInv = Place(MoveToPlate, new RadioButton());
            rInv.Click += RPrec_Click;
            rCom = Place(MoveToPlate, new RadioButton());
            rCom.Click += RPrec_Click;
            rPar = Place(MoveToPlate, new RadioButton());
            rPar.Click += RPrec_Click;
            rCust = Place(MoveToPlate, new RadioButton());
            rCust.Click += RPrec_Click;
            nwimblArr = Place(MoveToPlate, new Image());
            imgName = Place(MoveToPlate, new Label());
            img = Place(MoveToPlate, new Image());
            combMoveTo = Place(MoveToPlate, new ComboBox());
            addPicComm = Place(MoveToPlate, new TextBox());
            Place(MoveToPlate, new Button()).Click += Button_Click_3;
            Place(MoveToPlate, new Button()).Click += Button_Click_4;
            #endregion

            DialogCenterGrid = Place(MainPlace, new Grid());
        }
    }
}
