/*
 * Builds the case screen's whole visual tree in code rather than markup, and wires each control's
 * events to handler methods of the class. The root grid has three columns: the side menu in column
 * 0, the chat panel in column 1, and the case flow in column 2. The flow column holds the general
 * info, comments, customer, staff and tab sections, plus scroll buttons and the "move to" pop-up.
 * The fields stay null until InitializeComponent assigns them, so no handler can use them before
 * it runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace IxroVio.Forms.CaseControls
{
    public partial class CaseNewFlow : System.Windows.Controls.ContentControl, System.IDisposable
    {
        #region Layout

        /// <summary>
        /// Root element, set as the control's Content; it holds mGrid and, added after it,
        /// DialogCenterGrid.
        /// </summary>
        internal Grid MainPlace;
        /// <summary>
        /// Three columns: two Auto columns size to the menu and chat panels, and the star column
        /// gives the flow grid the remaining width.
        /// </summary>
        internal Grid mGrid;
        internal Grid MenuGrid;
        internal Grid xMenu;
        internal Grid xMenuBlock;
        internal Grid xChatGrid;
        internal Border DialogLeftBorder;
        internal Grid DialogGrid;
        internal Image MaximizeDialog;
        internal Image MinimizeDialog;
        internal Label CustomerFname;
        internal Grid ChatGrid;
        /// <summary>
        /// Sits in the same ChatGrid cell as mScroll, so both occupy one area.
        /// </summary>
        internal Label noMSG;
        internal ScrollViewer mScroll;
        /// <summary>
        /// Content of mScroll; Dialog and Templates are both its children, so they share one
        /// scrolling area.
        /// </summary>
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
        internal Grid TopHeaderLine1;
        /// <summary>
        /// Different from Loader, which differs only in case: this one sits in DialogGrid, while
        /// Loader sits in FlowGrid.
        /// </summary>
        internal Grid loader;
        internal TextBox dInput;
        /// <summary>
        /// Attached as dInput's context menu; it has no items when built.
        /// </summary>
        internal ContextMenu cmtext;
        internal Button SendBtn;
        internal Grid FlowGrid;
        internal StackPanel mButtonsList;
        internal Button AddPicBtn;
        internal Button PrecBtn;
        internal Button SuppBtn;
        internal Button InvBtn;
        internal Button DetBtn;
        internal Button ComplBtn;
        internal Button PartsnewBtn;
        /// <summary>
        /// Opens actionsMenu, whose Opened and Closed events go to TAction_ContextMenuOpening and
        /// TAction_ContextMenuClosing.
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
        /// <summary>
        /// DisableStatusMSG (Tag 51) and EnableStatusMSG (Tag 50) share DisableStatusMSG_Click, so
        /// the Tag is what tells the two clicks apart.
        /// </summary>
        internal MenuItem SendMitchellEMSItem;
        internal MenuItem DisableStatusMSG;
        internal MenuItem EnableStatusMSG;
        internal MenuItem sQBSettM;
        /// <summary>
        /// Add invoice (Tag 14), Edit invoice (Tag 15) and Write check (Tag 16) all route to
        /// AddInvoiceBtn_Click.
        /// </summary>
        internal MenuItem AddInvoiceBtn;
        internal MenuItem EditInvoiceBtn;
        /// <summary>
        /// The Tag is read from env.invoice_no while the menu is being built, so env must already
        /// be set when InitializeComponent runs.
        /// </summary>
        internal MenuItem AddInvPayment;
        internal MenuItem AddCheck;
        /// <summary>
        /// Its three children Normal, High and Urgent carry Tags 0, 1 and 2 and share
        /// MenuItem_Click_4.
        /// </summary>
        internal MenuItem sPrioi;
        internal MenuItem sTask;
        /// <summary>
        /// Besides the CSI item, a loop adds seven items that share Notif_customer; only the first
        /// gets a header ("Review invitation") and a Tag (20).
        /// </summary>
        internal MenuItem sNotif;
        /// <summary>
        /// Used as the Content of a button whose Click goes to UpdtCd_MouseDown.
        /// </summary>
        internal Image UpdtCd;
        internal Grid InfoColumn;
        internal Grid Gr_find;
        internal Label hdLabel;
        internal TextBox srchText;
        internal ScrollViewer scrl_Cnf;
        internal Grid MainScroll;
        /// <summary>
        /// Parent of the general info, comments, customer, services, staff, work order and tab
        /// sections, all added as its children.
        /// </summary>
        internal Grid cFlow;
        internal ComboBox DamageLevel;
        internal Grid xGeneralInfoBlock;
        internal TextBox LBL_RO;
        internal Label EnvId;
        internal TextBox labelVin;
        internal TextBox labelVin2;
        internal TextBox labelVin3;
        internal TextBox LBL_CLAIM;
        internal TextBox LBL_PLATE;
        internal TextBox LBL_ESTSYS;
        internal TextBox LBL_ESTID;
        internal TextBox LBL_INS;
        internal Image EditInsurance;
        internal TextBox LBL_CRTD;
        internal TextBox LBL_UPDATED;
        internal TextBlock lblUpdt;
        internal TextBlock lblArch;
        internal Image CarImg;
        /// <summary>
        /// PaidLbl, ClosedLbl and TTLLOsslbl start Hidden, so they use layout space while staying
        /// invisible.
        /// </summary>
        internal Label PaidLbl;
        internal Label ClosedLbl;
        internal Label TTLLOsslbl;
        internal TextBlock lblschd;
        internal Image EditscheduleBtn;
        internal Image UnscheduleBtn;
        internal Grid xCommentGrid;
        internal ScrollViewer xCommentScroll;
        internal StackPanel CommentList;
        internal TextBox AddCommentTextBox;
        internal Grid CaseCustomerInfo;
        internal Grid xGeneralCustomerInfo;
        internal TextBox LBL_NAME;
        internal TextBox Phone;
        internal TextBox Email;
        internal Label LBL_COR;
        internal Label LBL_PREVPAY;
        internal Label LBL_DED;
        internal Label LBL_BETT;
        internal Label LBL_ADDSERV;
        internal Button btn_ok;
        internal Grid xCustomerFiles;
        internal WrapPanel xCustomerFilesList;
        internal Grid ServicesListGrid;
        internal Label lb_totalCAD;
        internal Button btn_changetotal;
        internal StackPanel ServicesList;
        internal Grid CaseBTInfo;
        internal Button btn_OpenMsg;
        internal Grid xGeneralStaffInfo;
        internal StackPanel EstimList;
        internal StackPanel BodyList;
        internal StackPanel PaintList;
        internal StackPanel OTHList;
        internal Grid WorkOrder;
        internal StackPanel WorkOrderList;
        internal Grid Tabs;
        /// <summary>
        /// Pad buttons get Tags 1 to 8 in the order of padNames, so for example "Payroll" gets 4
        /// and "Payments" gets 8; all share PatBtnsClick.
        /// </summary>
        internal StackPanel PadButtons;
        /// <summary>
        /// Tag 10 sits outside the 1 to 8 range of the pad buttons, but the button uses the same
        /// PatBtnsClick handler.
        /// </summary>
        internal Button PartsTraderBtn;
        internal Grid CaseDetTable;
        internal Grid xEstTAble;
        internal MenuItem SetPaidBtn;
        internal MenuItem SetUnPaidBtn;
        internal MenuItem SetCaseClosed;
        internal MenuItem SetCaseOpen;
        internal MenuItem AddToCCCBtn;
        internal MenuItem AddToCCCPM;
        internal ComboBox AssgnFilter;
        internal ComboBox OperFilter;
        internal ComboBox LaborFilter;
        internal ComboBox CstmHrsFilter;
        internal TextBox Filter;
        internal Grid crst;
        /// <summary>
        /// A Grid, not a check box control: its MouseDown goes to CheckLinesChange, and it contains
        /// CheckLinesChkElips and CheckLinesGal.
        /// </summary>
        internal Grid CheckBox;
        internal Ellipse CheckLinesChkElips;
        internal Grid CheckLinesGal;
        internal Label TTLHours;
        internal Label TTLPrice;
        internal StackPanel STackTAble;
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
        /// The header labels "Date" (Tag 1), "No" (Tag 2) and this one (Tag 3) all route to
        /// lb_total1_MouseDown.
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
        /// Stacks one grid per labor category; each category's PT label routes to LabPT_MouseDown.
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
        /// <summary>
        /// Only gLA1, gLA2 and gLA3 get a second label next to the PT label.
        /// </summary>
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
        /// <summary>
        /// LPOpen and LPClose are separate polygons with their own handlers.
        /// </summary>
        internal Polygon LPOpen;
        internal Polygon LPClose;
        internal StackPanel PayRollList;
        internal Grid grd_Scroll;
        internal Grid sc;
        internal Button DownScroll;
        internal Button UpperScroll;
        internal Grid Loader;
        internal Grid MoveToFlow;
        internal Grid MoveToPlate;
        /// <summary>
        /// The seven step radio buttons share stepsPanel as their parent, so WPF keeps only one of
        /// them checked at a time; all of them route to RPrec_Click.
        /// </summary>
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
        /// Added to MainPlace after mGrid, so by Grid child order it draws on top of the whole
        /// layout.
        /// </summary>
        internal Grid DialogCenterGrid;

        #endregion Layout

        /// <summary>
        /// The control's Loaded, Unloaded and SizeChanged handlers are attached before any child is
        /// built. Children are created in document order, and each is added to its parent right
        /// away. The lambdas on the search, new-window and total-loss items read env only when
        /// clicked, while AddInvPayment reads it here.
        /// </summary>
        private void InitializeComponent()
        {
            SizeChanged += ContentControl_SizeChanged;
            Unloaded += ContentControl_Unloaded;
            Loaded += ContentControl_Loaded;

            #region Main place

            MainPlace = new Grid();
            Content = MainPlace;

            mGrid = new Grid();
            mGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mGrid.ColumnDefinitions.Add(new ColumnDefinition());
            MainPlace.Children.Add(mGrid);

            #endregion Main place

            #region Side menu

            MenuGrid = new Grid();
            Grid.SetColumn(MenuGrid, 0);
            mGrid.Children.Add(MenuGrid);

            xMenu = new Grid();
            MenuGrid.Children.Add(xMenu);

            Button showHideMenuButton = new Button { Content = "Menu" };
            showHideMenuButton.Click += ShowHideMenu;
            xMenu.Children.Add(showHideMenuButton);

            xMenuBlock = new Grid();
            MenuGrid.Children.Add(xMenuBlock);

            StackPanel menuBlockPanel = new StackPanel();
            xMenuBlock.Children.Add(menuBlockPanel);

            Button menuButton1 = new Button { Content = "Result" };
            menuButton1.Click += mMenuClick1;
            menuBlockPanel.Children.Add(menuButton1);

            Button menuButton2 = new Button { Content = "Case folder" };
            menuButton2.Click += mMenuClick2;
            menuBlockPanel.Children.Add(menuButton2);

            Button menuButton3 = new Button { Content = "Re-export" };
            menuButton3.Click += mMenuClick3;
            menuBlockPanel.Children.Add(menuButton3);

            Button menuButton4 = new Button { Content = "Merge case" };
            menuButton4.Click += mMenuClick4;
            menuBlockPanel.Children.Add(menuButton4);

            Button menuButton7 = new Button { Content = "Refresh" };
            menuButton7.Click += mMenuClick7;
            menuBlockPanel.Children.Add(menuButton7);

            Button menuButton8 = new Button { Content = "Add file" };
            menuButton8.Click += mMenuClick8;
            menuBlockPanel.Children.Add(menuButton8);

            Button menuButton9 = new Button { Content = "Edit case data" };
            menuButton9.Click += mMenuClick9;
            menuBlockPanel.Children.Add(menuButton9);

            Button menuLshButton = new Button();
            menuLshButton.Click += Button_Click_8;
            menuBlockPanel.Children.Add(menuLshButton);

            Button menuMitchButton1 = new Button { Content = "Mitchell export" };
            menuMitchButton1.Click += mMenuClickMitch1;
            menuBlockPanel.Children.Add(menuMitchButton1);

            Button menuMitchButton2 = new Button { Content = "Mitchell export and send" };
            menuMitchButton2.Click += mMenuClickMitch2;
            menuBlockPanel.Children.Add(menuMitchButton2);

            Button menuMitchButton3 = new Button { Content = "Mitchell message" };
            menuMitchButton3.Click += mMenuClickMitch3;
            menuBlockPanel.Children.Add(menuMitchButton3);

            Button menuMitchButton4 = new Button { Content = "Mitchell job status" };
            menuMitchButton4.Click += mMenuClickMitch4;
            menuBlockPanel.Children.Add(menuMitchButton4);

            Button menuLshButton2 = new Button();
            menuLshButton2.Click += Button_Click_8;
            menuBlockPanel.Children.Add(menuLshButton2);

            Button menuCccButton2 = new Button { Content = "Set CCC job id" };
            menuCccButton2.Click += mMenuClickCCC2;
            menuBlockPanel.Children.Add(menuCccButton2);

            Button menuCccButton3 = new Button { Content = "Push to CCC" };
            menuCccButton3.Click += mMenuClickCCC3;
            menuBlockPanel.Children.Add(menuCccButton3);

            Button menuAssignmentButton = new Button();
            menuAssignmentButton.Click += Button_Click_9;
            menuBlockPanel.Children.Add(menuAssignmentButton);

            Button menuCccButton1 = new Button { Content = "Export CCC" };
            menuCccButton1.Click += mMenuClickCCC1;
            menuBlockPanel.Children.Add(menuCccButton1);

            Button menuButton5 = new Button { Content = "Close case" };
            menuButton5.Click += mMenuClick5;
            menuBlockPanel.Children.Add(menuButton5);

            Button menuButton6 = new Button { Content = "Delete" };
            menuButton6.Click += mMenuClick6;
            menuBlockPanel.Children.Add(menuButton6);

            #endregion Side menu

            #region Chat

            xChatGrid = new Grid();
            Grid.SetColumn(xChatGrid, 1);
            mGrid.Children.Add(xChatGrid);

            DialogLeftBorder = new Border();
            xChatGrid.Children.Add(DialogLeftBorder);

            DialogGrid = new Grid();
            xChatGrid.Children.Add(DialogGrid);

            MaximizeDialog = new Image();
            MaximizeDialog.MouseDown += MaximizeDialog_MouseDown;
            DialogGrid.Children.Add(MaximizeDialog);

            MinimizeDialog = new Image();
            MinimizeDialog.MouseDown += MaximizeDialog_MouseDown;
            DialogGrid.Children.Add(MinimizeDialog);

            CustomerFname = new Label();
            DialogGrid.Children.Add(CustomerFname);

            Button addTabButton = new Button { Content = "Call" };
            addTabButton.Click += Button_Click_7;
            DialogGrid.Children.Add(addTabButton);

            ChatGrid = new Grid();
            DialogGrid.Children.Add(ChatGrid);

            noMSG = new Label { Content = "No messages" };
            ChatGrid.Children.Add(noMSG);

            mScroll = new ScrollViewer();
            ChatGrid.Children.Add(mScroll);

            Gr_message = new Grid();
            mScroll.Content = Gr_message;

            Dialog = new StackPanel();
            Gr_message.Children.Add(Dialog);

            Templates = new StackPanel();
            Templates.Loaded += Templates_Loaded;
            Gr_message.Children.Add(Templates);

            MainGrid = new Grid();
            DialogGrid.Children.Add(MainGrid);

            Gr_find1 = new Grid();
            MainGrid.Children.Add(Gr_find1);

            temp_dock = new WrapPanel();
            Gr_find1.Children.Add(temp_dock);

            grid_srch = new Grid();
            Gr_find1.Children.Add(grid_srch);

            hdLabelTemp = new Label();
            grid_srch.Children.Add(hdLabelTemp);

            srchTextTempl = new TextBox();
            srchTextTempl.TextChanged += srchText1_TextChanged_1;
            grid_srch.Children.Add(srchTextTempl);

            crstTemp = new Grid();
            crstTemp.MouseDown += crstTemp_MouseDown;
            grid_srch.Children.Add(crstTemp);

            AddTemplate = new Button { Content = "Templates" };
            AddTemplate.Click += AddTemplate_Click;
            Gr_find1.Children.Add(AddTemplate);

            TopHeaderLine1 = new Grid();
            TopHeaderLine1.MouseDown += Grid_MouseDown;
            DialogGrid.Children.Add(TopHeaderLine1);

            Grid ellipseGrid = new Grid();
            ellipseGrid.MouseDown += Ellipse_MouseDown;
            TopHeaderLine1.Children.Add(ellipseGrid);

            Polygon ellipsePolygon1 = new Polygon();
            ellipsePolygon1.MouseDown += Ellipse_MouseDown;
            TopHeaderLine1.Children.Add(ellipsePolygon1);

            Polygon ellipsePolygon2 = new Polygon();
            ellipsePolygon2.MouseDown += Ellipse_MouseDown;
            TopHeaderLine1.Children.Add(ellipsePolygon2);

            Label ellipseLabel = new Label();
            ellipseLabel.MouseDown += Ellipse_MouseDown;
            TopHeaderLine1.Children.Add(ellipseLabel);

            loader = new Grid();
            DialogGrid.Children.Add(loader);

            dInput = new TextBox();
            dInput.TextChanged += dInput_TextChanged;
            DialogGrid.Children.Add(dInput);

            cmtext = new ContextMenu();
            dInput.ContextMenu = cmtext;

            SendBtn = new Button { Content = "Send" };
            SendBtn.Click += Button_Click;
            SendBtn.MouseRightButtonDown += SendBtn_MouseRightButtonDown;
            DialogGrid.Children.Add(SendBtn);

            Button sendAsNoteButton = new Button { Content = "Send as note" };
            sendAsNoteButton.Click += SendBtnAsNote_Click;
            DialogGrid.Children.Add(sendAsNoteButton);

            #endregion Chat

            #region Flow

            FlowGrid = new Grid();
            Grid.SetColumn(FlowGrid, 2);
            mGrid.Children.Add(FlowGrid);

            mButtonsList = new StackPanel();
            FlowGrid.Children.Add(mButtonsList);

            Button menuButtonFirst = new Button { Content = "Case" };
            menuButtonFirst.Click += Menu_Click;
            mButtonsList.Children.Add(menuButtonFirst);

            AddPicBtn = new Button { Content = "Add file" };
            AddPicBtn.Click += AddPicBtn_Click;
            mButtonsList.Children.Add(AddPicBtn);

            PrecBtn = new Button { Content = "Pre-condition" };
            PrecBtn.Click += Menu_Click;
            mButtonsList.Children.Add(PrecBtn);

            SuppBtn = new Button { Content = "Supplement" };
            SuppBtn.Click += Menu_Click;
            mButtonsList.Children.Add(SuppBtn);

            InvBtn = new Button { Content = "Invoice" };
            InvBtn.Click += Menu_Click;
            mButtonsList.Children.Add(InvBtn);

            DetBtn = new Button { Content = "Estimate" };
            DetBtn.Click += Menu_Click;
            mButtonsList.Children.Add(DetBtn);

            ComplBtn = new Button { Content = "Complete" };
            ComplBtn.Click += Menu_Click;
            mButtonsList.Children.Add(ComplBtn);

            PartsnewBtn = new Button { Content = "Parts" };
            PartsnewBtn.Click += Menu_Click;
            mButtonsList.Children.Add(PartsnewBtn);

            Button menuButtonNext1 = new Button { Content = "History" };
            menuButtonNext1.Click += Menu_Click;
            mButtonsList.Children.Add(menuButtonNext1);

            Button menuButtonNext2 = new Button { Content = "Customer files" };
            menuButtonNext2.Click += Menu_Click;
            mButtonsList.Children.Add(menuButtonNext2);

            TAction = new Button { Content = "Actions" };
            TAction.Click += TAction_Click;
            mButtonsList.Children.Add(TAction);

            #region Actions menu

            ContextMenu actionsMenu = new ContextMenu();
            actionsMenu.Opened += TAction_ContextMenuOpening;
            actionsMenu.Closed += TAction_ContextMenuClosing;
            TAction.ContextMenu = actionsMenu;

            cMenuTitle = new MenuItem();
            actionsMenu.Items.Add(cMenuTitle);

            listColumns = new MenuItem { Header = "Move to" };
            listColumns.Click += listColumns_Click;
            actionsMenu.Items.Add(listColumns);

            MenuItem menuItem8 = new MenuItem { Header = "Check EMS" };
            menuItem8.Click += MenuItem_Click_8;
            actionsMenu.Items.Add(menuItem8);

            MenuItem menuItem7 = new MenuItem { Header = "Estimates" };
            menuItem7.Click += MenuItem_Click_7;
            actionsMenu.Items.Add(menuItem7);

            MenuItem menuItem9 = new MenuItem { Header = "Add payment" };
            menuItem9.Click += MenuItem_Click_9;
            actionsMenu.Items.Add(menuItem9);

            MenuItem menuItem11 = new MenuItem { Header = "Send PayPal payment link" };
            menuItem11.Click += MenuItem_Click_11;
            actionsMenu.Items.Add(menuItem11);

            MenuItem menuItem12 = new MenuItem { Header = "Freeze the estimate" };
            menuItem12.Click += MenuItem_Click_12;
            actionsMenu.Items.Add(menuItem12);

            MenuItem menuItem13 = new MenuItem { Header = "Add CCC line" };
            menuItem13.Click += MenuItem_Click_13;
            actionsMenu.Items.Add(menuItem13);

            ExportMenuItem = new MenuItem { Header = "Export EMS" };
            actionsMenu.Items.Add(ExportMenuItem);

            MenuItem menuItem14 = new MenuItem { Header = "Entegral" };
            menuItem14.Click += MenuItem_Click_14;
            ExportMenuItem.Items.Add(menuItem14);

            contextNote = new MenuItem { Header = "Notes" };
            contextNote.Click += ContextNote_Click;
            actionsMenu.Items.Add(contextNote);

            edata = new MenuItem { Header = "Edit case data" };
            edata.Click += MenuItem_Click_6;
            actionsMenu.Items.Add(edata);

            epardata = new MenuItem { Header = "Edit params" };
            epardata.Click += epardata_Click;
            actionsMenu.Items.Add(epardata);

            ECDCustom = new MenuItem { Header = "Set ECD" };
            ECDCustom.Click += ECDCustom_Click;
            actionsMenu.Items.Add(ECDCustom);

            CutIn = new MenuItem { Header = "Cut in" };
            CutIn.Click += CutIn_Click;
            actionsMenu.Items.Add(CutIn);

            this.Schedule = new MenuItem { Header = "Schedule" };
            this.Schedule.Click += Schedule_Click;
            actionsMenu.Items.Add(this.Schedule);

            ExportBtns = new MenuItem { Header = "Export" };
            actionsMenu.Items.Add(ExportBtns);

            ExportColorApp = new MenuItem { Header = "Color app" };
            ExportColorApp.Click += ExportColorApp_Click;
            ExportBtns.Items.Add(ExportColorApp);

            MitchellMenuBtns = new MenuItem { Header = "Mitchell" };
            actionsMenu.Items.Add(MitchellMenuBtns);

            SendMitchellEMSItem = new MenuItem { Header = "Send Mitchell EMS" };
            SendMitchellEMSItem.Click += SendMitchellEMS_Click;
            MitchellMenuBtns.Items.Add(SendMitchellEMSItem);

            DisableStatusMSG = new MenuItem { Header = "Disable Mitchell status messages", Tag = 51 };
            DisableStatusMSG.Click += DisableStatusMSG_Click;
            actionsMenu.Items.Add(DisableStatusMSG);

            EnableStatusMSG = new MenuItem { Header = "Enable Mitchell status messages", Tag = 50 };
            EnableStatusMSG.Click += DisableStatusMSG_Click;
            actionsMenu.Items.Add(EnableStatusMSG);

            sQBSettM = new MenuItem { Header = "QuickBooks" };
            actionsMenu.Items.Add(sQBSettM);

            AddInvoiceBtn = new MenuItem { Header = "Add invoice", Tag = 14 };
            AddInvoiceBtn.Click += AddInvoiceBtn_Click;
            sQBSettM.Items.Add(AddInvoiceBtn);

            EditInvoiceBtn = new MenuItem { Header = "Edit invoice", Tag = 15 };
            EditInvoiceBtn.Click += AddInvoiceBtn_Click;
            sQBSettM.Items.Add(EditInvoiceBtn);

            AddInvPayment = new MenuItem { Header = "Receive payment", Tag = env.invoice_no };
            AddInvPayment.Click += AddInvPayment_Click;
            sQBSettM.Items.Add(AddInvPayment);

            AddCheck = new MenuItem { Header = "Write check", Tag = 16 };
            AddCheck.Click += AddInvoiceBtn_Click;
            sQBSettM.Items.Add(AddCheck);

            MenuItem srchInvItem = new MenuItem { Header = "Find QuickBooks invoices by number" };
            srchInvItem.Click += (s, e) => new QBooks.SrchInvById().Show();
            sQBSettM.Items.Add(srchInvItem);

            sPrioi = new MenuItem { Header = "Priority" };
            actionsMenu.Items.Add(sPrioi);

            MenuItem priorityItem1 = new MenuItem { Header = "Normal", Tag = 0 };
            priorityItem1.Click += MenuItem_Click_4;
            sPrioi.Items.Add(priorityItem1);

            MenuItem priorityItem2 = new MenuItem { Header = "High", Tag = 1 };
            priorityItem2.Click += MenuItem_Click_4;
            sPrioi.Items.Add(priorityItem2);

            MenuItem priorityItem3 = new MenuItem { Header = "Urgent", Tag = 2 };
            priorityItem3.Click += MenuItem_Click_4;
            sPrioi.Items.Add(priorityItem3);

            sTask = new MenuItem { Header = "Task" };
            sTask.Click += MenuItem_Click_5;
            actionsMenu.Items.Add(sTask);

            MenuItem menuItem1 = new MenuItem { Header = "Result" };
            menuItem1.Click += MenuItem_Click_1;
            actionsMenu.Items.Add(menuItem1);

            MenuItem menuItem10 = new MenuItem { Header = "Case folder" };
            menuItem10.Click += MenuItem_Click_10;
            actionsMenu.Items.Add(menuItem10);

            sNotif = new MenuItem { Header = "Customer messages" };
            actionsMenu.Items.Add(sNotif);

            MenuItem csiRequestItem = new MenuItem { Header = "CSI request" };
            csiRequestItem.Click += CSIRequest;
            sNotif.Items.Add(csiRequestItem);

            for (int i = 0; i < 7; i++)
            {
                MenuItem notifItem = new MenuItem();
                if (i == 0)
                {
                    notifItem.Header = "Review invitation";
                    notifItem.Tag = 20;
                }
                notifItem.Click += Notif_customer;
                sNotif.Items.Add(notifItem);
            }

            MenuItem newWindowItem = new MenuItem { Header = "Open in the new case window" };
            newWindowItem.Click += (s, e) => new CaseDetailWindowNEW(env.Envelope_id, false, -1).Show();
            actionsMenu.Items.Add(newWindowItem);

            MenuItem ttlLossItem = new MenuItem { Header = "Add the total loss lines" };
            ttlLossItem.Click += (s, e) => new Controls.mForms.TotallLossAddLines(env.Envelope_id).Show();
            actionsMenu.Items.Add(ttlLossItem);

            #endregion Actions menu

            Button updateCaseButton = new Button();
            updateCaseButton.Click += UpdtCd_MouseDown;
            mButtonsList.Children.Add(updateCaseButton);

            UpdtCd = new Image();
            updateCaseButton.Content = UpdtCd;

            InfoColumn = new Grid();
            FlowGrid.Children.Add(InfoColumn);

            Gr_find = new Grid();
            InfoColumn.Children.Add(Gr_find);

            hdLabel = new Label();
            Gr_find.Children.Add(hdLabel);

            srchText = new TextBox();
            srchText.TextChanged += srchText_TextChanged;
            Gr_find.Children.Add(srchText);

            scrl_Cnf = new ScrollViewer();
            scrl_Cnf.ScrollChanged += ScrollViewer_ScrollChanged;
            InfoColumn.Children.Add(scrl_Cnf);

            MainScroll = new Grid();
            scrl_Cnf.Content = MainScroll;

            cFlow = new Grid();
            MainScroll.Children.Add(cFlow);

            #endregion Flow

            #region General info

            DamageLevel = new ComboBox();
            DamageLevel.MouseEnter += DamageLevel_MouseEnter;
            DamageLevel.SelectionChanged += DamageLevel_SelectionChanged;
            cFlow.Children.Add(DamageLevel);

            Button hideGeneralInfoButton = new Button { Content = "Hide" };
            hideGeneralInfoButton.Click += Hide_Geninfo;
            cFlow.Children.Add(hideGeneralInfoButton);

            xGeneralInfoBlock = new Grid();
            cFlow.Children.Add(xGeneralInfoBlock);

            LBL_RO = new TextBox();
            LBL_RO.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            xGeneralInfoBlock.Children.Add(LBL_RO);

            EnvId = new Label();
            xGeneralInfoBlock.Children.Add(EnvId);

            labelVin = new TextBox();
            labelVin.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClickVin;
            xGeneralInfoBlock.Children.Add(labelVin);

            labelVin2 = new TextBox();
            labelVin2.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClickVin;
            xGeneralInfoBlock.Children.Add(labelVin2);

            labelVin3 = new TextBox();
            labelVin3.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClickVin;
            xGeneralInfoBlock.Children.Add(labelVin3);

            LBL_CLAIM = new TextBox();
            LBL_CLAIM.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            xGeneralInfoBlock.Children.Add(LBL_CLAIM);

            LBL_PLATE = new TextBox();
            LBL_PLATE.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            xGeneralInfoBlock.Children.Add(LBL_PLATE);

            LBL_ESTSYS = new TextBox();
            LBL_ESTSYS.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            xGeneralInfoBlock.Children.Add(LBL_ESTSYS);

            LBL_ESTID = new TextBox();
            LBL_ESTID.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            xGeneralInfoBlock.Children.Add(LBL_ESTID);

            LBL_INS = new TextBox();
            LBL_INS.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            xGeneralInfoBlock.Children.Add(LBL_INS);

            EditInsurance = new Image();
            EditInsurance.MouseDown += EditInsurance_MouseDown;
            xGeneralInfoBlock.Children.Add(EditInsurance);

            LBL_CRTD = new TextBox();
            LBL_CRTD.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            xGeneralInfoBlock.Children.Add(LBL_CRTD);

            LBL_UPDATED = new TextBox();
            LBL_UPDATED.MouseDoubleClick += LabelYearMakeModel_MouseDoubleClick;
            xGeneralInfoBlock.Children.Add(LBL_UPDATED);

            lblUpdt = new TextBlock();
            lblUpdt.MouseDown += lblUpdt_MouseDown;
            xGeneralInfoBlock.Children.Add(lblUpdt);

            lblArch = new TextBlock();
            lblArch.MouseDown += lblArch_MouseDown;
            xGeneralInfoBlock.Children.Add(lblArch);

            CarImg = new Image();
            xGeneralInfoBlock.Children.Add(CarImg);

            PaidLbl = new Label { Content = "PAID", Visibility = Visibility.Hidden };
            xGeneralInfoBlock.Children.Add(PaidLbl);

            ClosedLbl = new Label { Content = "CLOSED", Visibility = Visibility.Hidden };
            xGeneralInfoBlock.Children.Add(ClosedLbl);

            TTLLOsslbl = new Label { Content = "TOTAL LOSS", Visibility = Visibility.Hidden };
            xGeneralInfoBlock.Children.Add(TTLLOsslbl);

            lblschd = new TextBlock();
            xGeneralInfoBlock.Children.Add(lblschd);

            EditscheduleBtn = new Image();
            EditscheduleBtn.MouseDown += EditscheduleBtn_MouseDown;
            xGeneralInfoBlock.Children.Add(EditscheduleBtn);

            UnscheduleBtn = new Image();
            UnscheduleBtn.MouseDown += UnscheduleBtn_MouseDown;
            xGeneralInfoBlock.Children.Add(UnscheduleBtn);

            #endregion General info

            #region Comments

            xCommentGrid = new Grid();
            cFlow.Children.Add(xCommentGrid);

            xCommentScroll = new ScrollViewer();
            xCommentGrid.Children.Add(xCommentScroll);

            CommentList = new StackPanel();
            xCommentScroll.Content = CommentList;

            AddCommentTextBox = new TextBox();
            AddCommentTextBox.Loaded += AddCommentTextBox_Loaded;
            xCommentGrid.Children.Add(AddCommentTextBox);

            Button addCommentButton = new Button { Content = "Add comment" };
            addCommentButton.Click += AddCommItem;
            xCommentGrid.Children.Add(addCommentButton);

            #endregion Comments

            #region Customer info

            CaseCustomerInfo = new Grid();
            CaseCustomerInfo.Drop += CaseInfo_Drop;
            cFlow.Children.Add(CaseCustomerInfo);

            Button hideCustomerInfoButton = new Button { Content = "Hide" };
            hideCustomerInfoButton.Click += Hide_Custinfo;
            CaseCustomerInfo.Children.Add(hideCustomerInfoButton);

            xGeneralCustomerInfo = new Grid();
            CaseCustomerInfo.Children.Add(xGeneralCustomerInfo);

            LBL_NAME = new TextBox();
            xGeneralCustomerInfo.Children.Add(LBL_NAME);

            Phone = new TextBox();
            xGeneralCustomerInfo.Children.Add(Phone);

            Email = new TextBox();
            xGeneralCustomerInfo.Children.Add(Email);

            LBL_COR = new Label();
            xGeneralCustomerInfo.Children.Add(LBL_COR);

            LBL_PREVPAY = new Label();
            xGeneralCustomerInfo.Children.Add(LBL_PREVPAY);

            LBL_DED = new Label();
            xGeneralCustomerInfo.Children.Add(LBL_DED);

            LBL_BETT = new Label();
            xGeneralCustomerInfo.Children.Add(LBL_BETT);

            LBL_ADDSERV = new Label();
            xGeneralCustomerInfo.Children.Add(LBL_ADDSERV);

            btn_ok = new Button { Content = "Save" };
            btn_ok.Click += btn_ok_Click;
            xGeneralCustomerInfo.Children.Add(btn_ok);

            xCustomerFiles = new Grid();
            CaseCustomerInfo.Children.Add(xCustomerFiles);

            xCustomerFilesList = new WrapPanel();
            xCustomerFiles.Children.Add(xCustomerFilesList);

            ServicesListGrid = new Grid();
            cFlow.Children.Add(ServicesListGrid);

            lb_totalCAD = new Label();
            ServicesListGrid.Children.Add(lb_totalCAD);

            btn_changetotal = new Button { Content = "Change total" };
            btn_changetotal.Click += btn_changetotal_Click;
            ServicesListGrid.Children.Add(btn_changetotal);

            ServicesList = new StackPanel();
            ServicesListGrid.Children.Add(ServicesList);

            #endregion Customer info

            #region Staff info

            CaseBTInfo = new Grid();
            CaseBTInfo.Drop += CaseInfo_Drop;
            cFlow.Children.Add(CaseBTInfo);

            Button addPersonsButton = new Button { Content = "Add staff" };
            addPersonsButton.Click += AddPersons_Click;
            CaseBTInfo.Children.Add(addPersonsButton);

            Button messageButton = new Button { Content = "Chat" };
            messageButton.Click += btn_msg_Click;
            CaseBTInfo.Children.Add(messageButton);

            btn_OpenMsg = new Button { Content = "Message to staff" };
            btn_OpenMsg.Click += btn_OpenMsg_Click;
            CaseBTInfo.Children.Add(btn_OpenMsg);

            Button hideStaffInfoButton = new Button { Content = "Hide" };
            hideStaffInfoButton.Click += Hide_Staffinfo;
            CaseBTInfo.Children.Add(hideStaffInfoButton);

            xGeneralStaffInfo = new Grid();
            CaseBTInfo.Children.Add(xGeneralStaffInfo);

            EstimList = new StackPanel();
            xGeneralStaffInfo.Children.Add(EstimList);

            BodyList = new StackPanel();
            xGeneralStaffInfo.Children.Add(BodyList);

            PaintList = new StackPanel();
            xGeneralStaffInfo.Children.Add(PaintList);

            OTHList = new StackPanel();
            xGeneralStaffInfo.Children.Add(OTHList);

            WorkOrder = new Grid();
            cFlow.Children.Add(WorkOrder);

            WorkOrderList = new StackPanel();
            WorkOrder.Children.Add(WorkOrderList);

            #endregion Staff info

            #region Tabs

            Tabs = new Grid();
            Tabs.Drop += CaseInfo_Drop;
            cFlow.Children.Add(Tabs);

            PadButtons = new StackPanel();
            Tabs.Children.Add(PadButtons);

            string[] padNames = { "Estimate", "Parts", "Invoices", "Payroll", "Estimate parts", "Scheduled parts", "Report", "Payments" };
            for (int i = 0; i < 8; i++)
            {
                Button padButton = new Button { Content = padNames[i], Tag = i + 1 };
                padButton.Click += PatBtnsClick;
                PadButtons.Children.Add(padButton);
            }

            PartsTraderBtn = new Button { Content = "PartsTrader", Tag = 10 };
            PartsTraderBtn.Click += PatBtnsClick;
            PadButtons.Children.Add(PartsTraderBtn);

            Button maximizeEstViewButton = new Button { Content = "Maximize" };
            maximizeEstViewButton.Click += MaximizeEstView;
            Tabs.Children.Add(maximizeEstViewButton);

            #endregion Tabs

            #region Estimate table

            CaseDetTable = new Grid();
            Tabs.Children.Add(CaseDetTable);

            xEstTAble = new Grid();
            CaseDetTable.Children.Add(xEstTAble);

            Button actionEstButton = new Button { Content = "Actions" };
            actionEstButton.Click += ActionEstButtonClick;
            CaseDetTable.Children.Add(actionEstButton);

            ContextMenu actionEstMenu = new ContextMenu();
            actionEstButton.ContextMenu = actionEstMenu;

            MenuItem supplementItem = new MenuItem { Header = "Supplement pictures" };
            supplementItem.Click += Button_Click_2;
            actionEstMenu.Items.Add(supplementItem);

            MenuItem sendToVendorItem = new MenuItem { Header = "Send to vendor" };
            sendToVendorItem.Click += SendToVendor_Click;
            actionEstMenu.Items.Add(sendToVendorItem);

            MenuItem ordersItem = new MenuItem { Header = "Print orders" };
            ordersItem.Click += Orders_Click;
            actionEstMenu.Items.Add(ordersItem);

            MenuItem assignItem = new MenuItem { Header = "Assign labor" };
            assignItem.Click += AssgnBtn_Click;
            actionEstMenu.Items.Add(assignItem);

            MenuItem freezeAssignItem = new MenuItem { Header = "Freeze assignment" };
            freezeAssignItem.Click += FreezeAssign_Click;
            actionEstMenu.Items.Add(freezeAssignItem);

            MenuItem processExcItem = new MenuItem { Header = "Process exceptions" };
            processExcItem.Click += ProcessExc_Click;
            actionEstMenu.Items.Add(processExcItem);

            SetPaidBtn = new MenuItem { Header = "Set paid" };
            SetPaidBtn.Click += SetPaidBtn_Click;
            actionEstMenu.Items.Add(SetPaidBtn);

            SetUnPaidBtn = new MenuItem { Header = "Set unpaid" };
            SetUnPaidBtn.Click += SetUnPaidBtn_Click;
            actionEstMenu.Items.Add(SetUnPaidBtn);

            SetCaseClosed = new MenuItem { Header = "Close RO" };
            SetCaseClosed.Click += SetCaseClosed_Click;
            actionEstMenu.Items.Add(SetCaseClosed);

            SetCaseOpen = new MenuItem { Header = "Reopen RO" };
            SetCaseOpen.Click += SetCaseOpen_Click;
            actionEstMenu.Items.Add(SetCaseOpen);

            MenuItem suplDiffItem = new MenuItem { Header = "Estimate difference" };
            suplDiffItem.Click += SuplDiff_Click;
            actionEstMenu.Items.Add(suplDiffItem);

            AddToCCCBtn = new MenuItem { Header = "Add rule lines to system" };
            AddToCCCBtn.Click += AddToCCC_Click;
            actionEstMenu.Items.Add(AddToCCCBtn);

            AddToCCCPM = new MenuItem { Header = "Add paint materials" };
            AddToCCCPM.Click += AddToCCCPM_Click;
            actionEstMenu.Items.Add(AddToCCCPM);

            AssgnFilter = new ComboBox();
            AssgnFilter.SelectionChanged += AssgnFilter_SelectionChanged;
            CaseDetTable.Children.Add(AssgnFilter);

            OperFilter = new ComboBox();
            OperFilter.SelectionChanged += OperFilter_SelectionChanged;
            CaseDetTable.Children.Add(OperFilter);

            LaborFilter = new ComboBox();
            LaborFilter.SelectionChanged += LaborFilter_SelectionChanged;
            CaseDetTable.Children.Add(LaborFilter);

            CstmHrsFilter = new ComboBox();
            CstmHrsFilter.SelectionChanged += CstmHrsFilter_SelectionChanged;
            CaseDetTable.Children.Add(CstmHrsFilter);

            Filter = new TextBox();
            Filter.TextChanged += TextBlock_DataContextChanged;
            CaseDetTable.Children.Add(Filter);

            crst = new Grid();
            crst.MouseDown += crst_MouseDown;
            CaseDetTable.Children.Add(crst);

            CheckBox = new Grid();
            CheckBox.MouseDown += CheckLinesChange;
            CaseDetTable.Children.Add(CheckBox);

            CheckLinesChkElips = new Ellipse();
            CheckBox.Children.Add(CheckLinesChkElips);

            CheckLinesGal = new Grid();
            CheckBox.Children.Add(CheckLinesGal);

            TTLHours = new Label();
            CaseDetTable.Children.Add(TTLHours);

            TTLPrice = new Label();
            CaseDetTable.Children.Add(TTLPrice);

            STackTAble = new StackPanel();
            CaseDetTable.Children.Add(STackTAble);

            #endregion Estimate table

            #region Parts

            CasePartTable = new Grid();
            Tabs.Children.Add(CasePartTable);

            Label hidePartsLabel = new Label();
            hidePartsLabel.MouseDown += HideParts_MouseDown;
            CasePartTable.Children.Add(hidePartsLabel);

            PartList = new StackPanel();
            CasePartTable.Children.Add(PartList);

            CasePartEstTable = new Grid();
            Tabs.Children.Add(CasePartEstTable);

            Label hidePartsEstLabel = new Label();
            hidePartsEstLabel.MouseDown += HideParts_MouseDown;
            CasePartEstTable.Children.Add(hidePartsEstLabel);

            PartsBtn = new Button { Content = "Print parts" };
            PartsBtn.Click += PartsBtn_Click;
            CasePartEstTable.Children.Add(PartsBtn);

            SendToVendor2 = new Button { Content = "Send to vendor" };
            SendToVendor2.Click += SendToVendorParts_Click;
            CasePartEstTable.Children.Add(SendToVendor2);

            SchedToVendor = new Button { Content = "Schedule" };
            SchedToVendor.Click += SchedToVendor_Click;
            CasePartEstTable.Children.Add(SchedToVendor);

            AddInvBtn2 = new Button { Content = "Add invoice" };
            AddInvBtn2.Click += AddInvBtn_Click;
            CasePartEstTable.Children.Add(AddInvBtn2);

            TransmittParts = new Button { Content = "Transmit parts" };
            TransmittParts.Click += TransmittParts_Click;
            CasePartEstTable.Children.Add(TransmittParts);

            RefreshPartBtn = new Button { Content = "Refresh" };
            RefreshPartBtn.Click += RefreshPartBtn_Click;
            CasePartEstTable.Children.Add(RefreshPartBtn);

            FilterParts = new TextBox();
            FilterParts.TextChanged += FilterParts_TextChanged;
            CasePartEstTable.Children.Add(FilterParts);

            crstPart = new Grid();
            crstPart.MouseDown += crstPart_MouseDown;
            CasePartEstTable.Children.Add(crstPart);

            PartsRecFilter = new ComboBox();
            PartsRecFilter.SelectionChanged += PartsRecFilter_SelectionChanged;
            CasePartEstTable.Children.Add(PartsRecFilter);

            PartsCheckBox = new Grid();
            PartsCheckBox.MouseDown += PartsCheckChange;
            CasePartEstTable.Children.Add(PartsCheckBox);

            PartGal = new Grid();
            PartsCheckBox.Children.Add(PartGal);

            PartEstList = new StackPanel();
            CasePartEstTable.Children.Add(PartEstList);

            #endregion Parts

            #region Payments

            PaymentsTable = new Grid();
            Tabs.Children.Add(PaymentsTable);

            AddPaymentBtn = new Button { Content = "Add payment" };
            AddPaymentBtn.Click += AddPaymentBtn_Click;
            PaymentsTable.Children.Add(AddPaymentBtn);

            pmntExcelBtn = new Button();
            pmntExcelBtn.Click += pmntExcelBtn_Click;
            PaymentsTable.Children.Add(pmntExcelBtn);

            pmntShowPaypallBtn = new Button { Content = "PayPal payments" };
            pmntShowPaypallBtn.Click += pmntShowPaypallBtn_Click;
            PaymentsTable.Children.Add(pmntShowPaypallBtn);

            lb_total = new Label();
            PaymentsTable.Children.Add(lb_total);

            lb_left = new Label();
            PaymentsTable.Children.Add(lb_left);

            PaymentsList = new StackPanel();
            PaymentsTable.Children.Add(PaymentsList);

            #endregion Payments

            #region Parts schedule

            CasePartSchTable = new Grid();
            Tabs.Children.Add(CasePartSchTable);

            ScCheckBox = new Grid();
            ScCheckBox.MouseDown += ScCheckChange;
            CasePartSchTable.Children.Add(ScCheckBox);

            ScGal = new Grid();
            ScCheckBox.Children.Add(ScGal);

            PartsSchBtn = new Button();
            PartsSchBtn.Click += PartsSchBtn_Click;
            CasePartSchTable.Children.Add(PartsSchBtn);

            SchedDateToVendor = new Button { Content = "Set receive date" };
            SchedDateToVendor.Click += SchedDateToVendor_Click;
            CasePartSchTable.Children.Add(SchedDateToVendor);

            DelWhPart = new Button { Content = "Delete" };
            DelWhPart.Click += DelWhPart_Click;
            CasePartSchTable.Children.Add(DelWhPart);

            PartSchList = new StackPanel();
            CasePartSchTable.Children.Add(PartSchList);

            PartsTraderGrid = new Grid();
            Tabs.Children.Add(PartsTraderGrid);

            RefreshPTLines = new Button { Content = "Refresh" };
            RefreshPTLines.Click += RefreshPTLines_Click;
            PartsTraderGrid.Children.Add(RefreshPTLines);

            OpenPTBtn = new Button { Content = "Open in PartsTrader" };
            OpenPTBtn.Click += OpenPTBtn_Click;
            PartsTraderGrid.Children.Add(OpenPTBtn);

            PatrsTraderRows = new StackPanel();
            PartsTraderGrid.Children.Add(PatrsTraderRows);

            #endregion Parts schedule

            #region Invoices

            InvoiceTable = new Grid();
            Tabs.Children.Add(InvoiceTable);

            AddInvBtn = new Button { Content = "Add invoice" };
            AddInvBtn.Click += AddInvBtn_Click;
            InvoiceTable.Children.Add(AddInvBtn);

            FilterInvoice = new TextBox();
            FilterInvoice.TextChanged += FilterInvoice_TextChanged;
            InvoiceTable.Children.Add(FilterInvoice);

            VendorFilter = new ComboBox();
            VendorFilter.SelectionChanged += VendorFilter_SelectionChanged;
            InvoiceTable.Children.Add(VendorFilter);

            VendorsCmb = new ComboBox();
            VendorsCmb.SelectionChanged += VendorsCmb_SelectionChanged;
            InvoiceTable.Children.Add(VendorsCmb);

            StatusFiltInv = new ComboBox();
            StatusFiltInv.SelectionChanged += StatusFiltInv_SelectionChanged;
            InvoiceTable.Children.Add(StatusFiltInv);

            Label invoiceTotalLabel1 = new Label { Content = "Date", Tag = 1 };
            invoiceTotalLabel1.MouseDown += lb_total1_MouseDown;
            InvoiceTable.Children.Add(invoiceTotalLabel1);

            Label invoiceTotalLabel2 = new Label { Content = "No", Tag = 2 };
            invoiceTotalLabel2.MouseDown += lb_total1_MouseDown;
            InvoiceTable.Children.Add(invoiceTotalLabel2);

            lb_total1 = new Label { Tag = 3 };
            lb_total1.MouseDown += lb_total1_MouseDown;
            InvoiceTable.Children.Add(lb_total1);

            InvList = new StackPanel();
            InvoiceTable.Children.Add(InvList);

            #endregion Invoices

            #region Reports

            Reporttable = new Grid();
            Tabs.Children.Add(Reporttable);

            RefRepButton = new Button { Content = "Refresh" };
            RefRepButton.Click += RefRepButton_Click;
            Reporttable.Children.Add(RefRepButton);

            RepEstName = new TextBlock();
            Reporttable.Children.Add(RepEstName);

            RepSales = new TextBlock();
            Reporttable.Children.Add(RepSales);

            RepHours = new TextBlock();
            Reporttable.Children.Add(RepHours);

            RepCost = new TextBlock();
            Reporttable.Children.Add(RepCost);

            RepActHours = new TextBlock();
            Reporttable.Children.Add(RepActHours);

            RepGPAmnt = new TextBlock();
            Reporttable.Children.Add(RepGPAmnt);

            RepGPPrec = new TextBlock();
            Reporttable.Children.Add(RepGPPrec);

            RepGPPrecActual = new TextBlock();
            Reporttable.Children.Add(RepGPPrecActual);

            ReportList = new StackPanel();
            Reporttable.Children.Add(ReportList);

            #endregion Reports

            #region Payroll

            PayRollTAble = new Grid();
            Tabs.Children.Add(PayRollTAble);

            LaborGrids = new StackPanel();
            PayRollTAble.Children.Add(LaborGrids);

            gLAB = new Grid();
            LaborGrids.Children.Add(gLAB);
            LabPT = new Label { Name = "LabPT" };
            LabPT.MouseDown += LabPT_MouseDown;
            gLAB.Children.Add(LabPT);

            gLAR = new Grid();
            LaborGrids.Children.Add(gLAR);
            LarPT = new Label { Name = "LarPT" };
            LarPT.MouseDown += LabPT_MouseDown;
            gLAR.Children.Add(LarPT);

            gLAM = new Grid();
            LaborGrids.Children.Add(gLAM);
            LamPT = new Label { Name = "LamPT" };
            LamPT.MouseDown += LabPT_MouseDown;
            gLAM.Children.Add(LamPT);

            gLAF = new Grid();
            LaborGrids.Children.Add(gLAF);
            LafPT = new Label { Name = "LafPT" };
            LafPT.MouseDown += LabPT_MouseDown;
            gLAF.Children.Add(LafPT);

            gLAG = new Grid();
            LaborGrids.Children.Add(gLAG);
            LagPT = new Label { Name = "LagPT" };
            LagPT.MouseDown += LabPT_MouseDown;
            gLAG.Children.Add(LagPT);

            gLAD = new Grid();
            LaborGrids.Children.Add(gLAD);
            LadPT = new Label { Name = "LadPT" };
            LadPT.MouseDown += LabPT_MouseDown;
            gLAD.Children.Add(LadPT);

            gLAE = new Grid();
            LaborGrids.Children.Add(gLAE);
            LaePT = new Label { Name = "LaePT" };
            LaePT.MouseDown += LabPT_MouseDown;
            gLAE.Children.Add(LaePT);

            gLAI = new Grid();
            LaborGrids.Children.Add(gLAI);
            LaiPT = new Label { Name = "LaiPT" };
            LaiPT.MouseDown += LabPT_MouseDown;
            gLAI.Children.Add(LaiPT);

            gLAS = new Grid();
            LaborGrids.Children.Add(gLAS);
            LasPT = new Label { Name = "LasPT" };
            LasPT.MouseDown += LabPT_MouseDown;
            gLAS.Children.Add(LasPT);

            gLAU = new Grid();
            LaborGrids.Children.Add(gLAU);
            LauPT = new Label();
            LauPT.MouseDown += LabPT_MouseDown;
            gLAU.Children.Add(LauPT);

            gLA1 = new Grid();
            LaborGrids.Children.Add(gLA1);
            uLabLabelLA1 = new Label();
            gLA1.Children.Add(uLabLabelLA1);
            La1PT = new Label { Name = "La1PT" };
            La1PT.MouseDown += LabPT_MouseDown;
            gLA1.Children.Add(La1PT);

            gLA2 = new Grid();
            LaborGrids.Children.Add(gLA2);
            uLabLabelLA2 = new Label();
            gLA2.Children.Add(uLabLabelLA2);
            La2PT = new Label { Name = "La2PT" };
            La2PT.MouseDown += LabPT_MouseDown;
            gLA2.Children.Add(La2PT);

            gLA3 = new Grid();
            LaborGrids.Children.Add(gLA3);
            uLabLabelLA3 = new Label();
            gLA3.Children.Add(uLabLabelLA3);
            La3PT = new Label { Name = "La3PT" };
            La3PT.MouseDown += LabPT_MouseDown;
            gLA3.Children.Add(La3PT);

            RefreshPayrolls = new Button { Content = "Refresh" };
            RefreshPayrolls.Click += RefreshPayrolls_Click;
            PayRollTAble.Children.Add(RefreshPayrolls);

            AddPayBtn = new Button { Content = "Add payroll" };
            AddPayBtn.Click += AddPayBtn_Click;
            PayRollTAble.Children.Add(AddPayBtn);

            PayPrecent = new TextBox();
            PayPrecent.TextChanged += PayPrecent_TextChanged;
            PayRollTAble.Children.Add(PayPrecent);

            PrecSave = new Image();
            PrecSave.MouseDown += PrecSave_MouseDown;
            PayRollTAble.Children.Add(PrecSave);

            labPrecGrid = new Grid();
            PayRollTAble.Children.Add(labPrecGrid);

            LARPayPrecent = new TextBox();
            LARPayPrecent.TextChanged += LARPayPrecent_TextChanged;
            labPrecGrid.Children.Add(LARPayPrecent);

            LarPrecSave = new Image();
            LarPrecSave.MouseDown += LarPrecSave_MouseDown;
            labPrecGrid.Children.Add(LarPrecSave);

            LABPayPrecent = new TextBox();
            LABPayPrecent.TextChanged += LABPayPrecent_TextChanged;
            labPrecGrid.Children.Add(LABPayPrecent);

            LabPrecSave = new Image();
            LabPrecSave.MouseDown += LabPrecSave_MouseDown;
            labPrecGrid.Children.Add(LabPrecSave);

            LAMPayPrecent = new TextBox();
            LAMPayPrecent.TextChanged += LAMPayPrecent_TextChanged;
            labPrecGrid.Children.Add(LAMPayPrecent);

            LamPrecSave = new Image();
            LamPrecSave.MouseDown += LamPrecSave_MouseDown;
            labPrecGrid.Children.Add(LamPrecSave);

            LPOpen = new Polygon();
            LPOpen.MouseDown += LPOpen_MouseDown;
            labPrecGrid.Children.Add(LPOpen);

            LPClose = new Polygon();
            LPClose.MouseDown += LPClose_MouseDown;
            labPrecGrid.Children.Add(LPClose);

            PayRollList = new StackPanel();
            PayRollTAble.Children.Add(PayRollList);

            #endregion Payroll

            #region Scroll and pop-ups

            grd_Scroll = new Grid();
            FlowGrid.Children.Add(grd_Scroll);

            sc = new Grid();
            grd_Scroll.Children.Add(sc);

            DownScroll = new Button { Content = "Down" };
            DownScroll.Click += DownScroll_MouseDown;
            sc.Children.Add(DownScroll);

            UpperScroll = new Button { Content = "Up" };
            UpperScroll.Click += UpperScroll_Click;
            sc.Children.Add(UpperScroll);

            Loader = new Grid();
            FlowGrid.Children.Add(Loader);

            MoveToFlow = new Grid();
            FlowGrid.Children.Add(MoveToFlow);

            MoveToPlate = new Grid();
            MoveToFlow.Children.Add(MoveToPlate);

            StackPanel stepsPanel = new StackPanel();
            MoveToPlate.Children.Add(stepsPanel);

            rPrec = new RadioButton { Content = "Pre-condition" };
            rPrec.Click += RPrec_Click;
            stepsPanel.Children.Add(rPrec);

            rEst = new RadioButton { Content = "Estimate" };
            rEst.Click += RPrec_Click;
            stepsPanel.Children.Add(rEst);

            rSup = new RadioButton { Content = "Supplement" };
            rSup.Click += RPrec_Click;
            stepsPanel.Children.Add(rSup);

            rInv = new RadioButton { Content = "Invoice" };
            rInv.Click += RPrec_Click;
            stepsPanel.Children.Add(rInv);

            rCom = new RadioButton { Content = "Complete" };
            rCom.Click += RPrec_Click;
            stepsPanel.Children.Add(rCom);

            rPar = new RadioButton { Content = "Parts" };
            rPar.Click += RPrec_Click;
            stepsPanel.Children.Add(rPar);

            rCust = new RadioButton { Content = "Customer" };
            rCust.Click += RPrec_Click;
            stepsPanel.Children.Add(rCust);

            nwimblArr = new Image();
            MoveToPlate.Children.Add(nwimblArr);

            imgName = new Label();
            MoveToPlate.Children.Add(imgName);

            img = new Image();
            MoveToPlate.Children.Add(img);

            combMoveTo = new ComboBox();
            MoveToPlate.Children.Add(combMoveTo);

            addPicComm = new TextBox();
            MoveToPlate.Children.Add(addPicComm);

            Button movePictureButton = new Button { Content = "Cancel" };
            movePictureButton.Click += Button_Click_3;
            MoveToPlate.Children.Add(movePictureButton);

            Button partsTraderButton = new Button { Content = "Move" };
            partsTraderButton.Click += Button_Click_4;
            MoveToPlate.Children.Add(partsTraderButton);

            DialogCenterGrid = new Grid();
            MainPlace.Children.Add(DialogCenterGrid);

            #endregion Scroll and pop-ups
        }
    }
}
