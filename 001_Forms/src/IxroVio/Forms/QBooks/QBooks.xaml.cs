/*
 * Builds an accounting invoice in a WPF window, either for a customer picked from a list
 * (parameterless constructor) or for a single WFItem case in create or edit mode. Window_Loaded
 * opens the connection `qb` and runs one of three loaders on a worker thread. Each loader fills
 * the DefaultData lookup caches only when they are empty, then returns to the UI thread through
 * the Dispatcher to bind the combo boxes and build the QBInvRow lines in IRows. Each generated
 * line reports edits through setTotalEvent to SetTotal, which recomputes subtotal, tax and total.
 * Tax is 7% up to 5000 and 6% above it. Save_Click and Edit_Click first append subtotal, tax and
 * split-parts lines through SetSalesTax, then send every line with AddInvoice or ModInvoice.
 */
namespace IxroVio.Forms.QBooks
{
	using IxroVio.Data;
	using IxroVio.Data.QBData;
	using IxroVio.Helpers;
	using IxroVio.QBooksConnect;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// Логика взаимодействия для QBooks.xaml
	/// </summary>
	public partial class QBooks : Window, IDisposable
	{
		/// <summary>
		/// Created in Window_Loaded. CloseEvent, MClose and the save paths all dereference it, so
		/// they rely on the window having loaded first.
		/// </summary>
		private QBConnect qb = null;

		/// <summary>
		/// First invoice returned for env.invoice_no in edit mode. While it is null, Edit_Click
		/// falls back to the create path.
		/// </summary>
		private QBInvoice editInvoice = null;
		List<QBCustomers> listCustomers = new List<QBCustomers>();
		List<QBInvoice> listQBInvoices = new List<QBInvoice>();
		List<QBVendors> listVendors = new List<QBVendors>();
		List<QBPaymentMethod> paymentMethods = new List<QBPaymentMethod>();
		/// <summary>
		/// Item names are later replaced by AddSItems with the cached names plus two trailing
		/// subtotal and tax item names.
		/// </summary>
		private string[] terms;
		private string[] taxs;
		private string[] items;
		private string[] vias;
		private bool edit;
		/// <summary>
		/// True only for the customer-list mode. It decides which loader runs and whether the
		/// customer name comes from CustomerList or AddCustomer.
		/// </summary>
		private bool All = true;
		/// <summary>
		/// Extra amount accumulated by LoadRows or LoadRowsByTotals and shown in row 9.
		/// CheckTax(true) writes it back into that row to undo the tax adjustment.
		/// </summary>
		private decimal Add = 0;
		/// <summary>
		/// Holds the designer grid mData while MainG shows the loader, so the loaders can put it
		/// back when they finish.
		/// </summary>
		Grid MGR = null;
		public WFItem env = null;
		/// <summary>
		/// Labor rates used for the price of rows 1 to 5. It is replaced per case by
		/// DataReader.GetLaborPayment before any rows are built.
		/// </summary>
		private LaborPayment PAYDATA = DefaultData.Instance.DefaultLaborPay;
		/// <summary>
		/// Lines of the edited invoice that have an empty ItemRef. Edit_Click appends them
		/// unchanged so ModInvoice keeps them.
		/// </summary>
		private List<InvoiceRows> DescRowslist = new List<InvoiceRows>();
		/// <summary>
		/// Non-taxable parts amount from QBHelper.GetPartsAmounts. SetTotal treats it as
		/// non-taxable only when NonTaxPartSTL is zero.
		/// </summary>
		private decimal NonTaxPart = 0;
		/// <summary>
		/// Non-taxable amount summed from the totals data in LoadRowsByTotals. When it is above
		/// zero, SetTotal and GetTotals use it in place of NonTaxPart.
		/// </summary>
		private double NonTaxPartSTL = 0;
		List<QBSaleReps> reps = new List<QBSaleReps>();
		/// <summary>
		/// Copies the cached item names into an array two slots longer and fills the last two slots
		/// with the subtotal and county-tax item names, falling back to the literals when the
		/// settings are null. Example: 5 cached names give 7 entries, with the extra two at indexes
		/// 5 and 6. QBitems must be non-null, because its Length is read before the try.
		/// </summary>
		public void AddSItems()
		{
			int m = DefaultData.Instance.QBitems.Length + 2;
			try
			{
				string[] q = new string[m];
				int x = 0;
				foreach (var d in DefaultData.Instance.QBitems)
				{
					q[x] = d;
					x++;
				}
				q[x] = WFSettings.Instance.QBSubtotal != null ? WFSettings.Instance.QBSubtotal : "Subtotal";
				x++;
				q[x] = WFSettings.Instance.QBCountyTax != null ? WFSettings.Instance.QBCountyTax : "1% Sales Tax";
				items = q;
			}
			catch
			{
			}
		}
		/// <summary>
		/// Splits on single spaces and reverses the words, but rebuilds the string only when there
		/// are fewer than three pieces. Example: "Smith John" becomes "John Smith". "Ann Marie
		/// Smith" is returned trimmed and unchanged. "A  B" also stays unchanged, because the
		/// double space yields an empty third piece.
		/// </summary>
		private string ReversName(string s)
		{
			string[] ss = s.Trim().Split(new char[] { ' ' });
			Array.Reverse(ss);
			if (ss.Length < 3)
			{
				s = "";
				foreach (var w in ss)
					s += w + " ";
			}
			return s.Trim();
		}
		/// <summary>
		/// Customer-list mode: the customer box is hidden and the list shown. No env is set, so the
		/// row-building and tax-check code returns early or does nothing.
		/// </summary>
		public QBooks()
		{
			InitializeComponent();

			AddCustomer.Visibility = Visibility.Collapsed;
			CustomerList.Visibility = Visibility.Visible;
			All = true;
			listCustomers = DefaultData.Instance.listCustomers;
			listQBInvoices = DefaultData.Instance.listQBInvoices;
			listVendors = DefaultData.Instance.listVendors;
			terms = DefaultData.Instance.terms;
			taxs = DefaultData.Instance.taxs;
			items = DefaultData.Instance.QBitems;
			paymentMethods = DefaultData.Instance.paymentMethods;

		}
		/// <summary>
		/// Single-case mode. The case owner's name and vehicle data prefill the form, and _edit
		/// chooses between the Edit and Save buttons. env is dereferenced immediately, so it must
		/// not be null despite the later check.
		/// </summary>
		public QBooks(WFItem _env, bool _edit = false)
		{
			InitializeComponent();
			AddCustomer.Visibility = Visibility.Visible;
			CustomerList.Visibility = Visibility.Collapsed;
			Edit.Visibility = _edit ? Visibility.Visible : Visibility.Collapsed;
			Save.Visibility = !_edit ? Visibility.Visible : Visibility.Collapsed;
			QBConnect.ClearFiles();
			env = _env;
			All = false;
			edit = _edit;
			var ymm = env.GetYMM();
			// Bill-to text starts with the vehicle description cut to 30 characters, then adds the
			// VIN and claim on their own lines when they are non-empty.
			BillTo.Text = ymm.Length > 30 ? ymm.Substring(0, 30) : ymm;
			BillTo.Text += env.Vin != null && env.Vin != "" ? Environment.NewLine + env.Vin : "";
			BillTo.Text += env.claim != null && env.claim != "" ? Environment.NewLine + env.claim : "";
			AddCustomer.Text = ReversName(env.OwnerName);
			InvNo.Text = env.env_no;
			listVendors = DefaultData.Instance.listVendors;
			terms = DefaultData.Instance.terms;
			taxs = DefaultData.Instance.taxs;
			items = DefaultData.Instance.QBitems;
			reps = DefaultData.Instance.QBReps;
			vias = DefaultData.Instance.QBVias;
			paymentMethods = DefaultData.Instance.paymentMethods;
			string s = null;
			// When the case carries "customer_off_serv_list", its decimal total becomes AddServ. A
			// positive value is shown in the label, for example 12.5 as "($12.50)".
			if (env != null && env.GetParam("customer_off_serv_list", out s))
			{
				AddServ = CaseHelper.GetAddServicesTotalDecimal(s, false);
				if (AddServ > 0)
				{
					AddServLabel.Content = "(" + "$" + AddServ.ToString("F2") + ")";
				}
			}
		}
		/// <summary>
		/// Writes every collected connection error to the log before disconnecting and closing.
		/// MClose does the same and is the public entry used by the close button.
		/// </summary>
		private void CloseEvent()
		{
			foreach (var a in qb.ErrorList.ErrorList)
				foreach (var b in a.Values)
					Logger.LightSave(b);
			Dispose();
			Close();
		}
		public void MClose()
		{
			foreach (var a in qb.ErrorList.ErrorList)
				foreach (var b in a.Values)
					Logger.LightSave(b);
			Dispose();
			Close();
		}

		/// <summary>
		/// Title-bar buttons are Grids whose Tag picks the action: 1 closes, 2 toggles maximized, 3
		/// toggles minimized. Any other sender or unparsable tag leaves nm at 0, so nothing
		/// happens.
		/// </summary>
		private void Ellipse_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			try
			{
				int nm = 0;
				if (sender is Grid)
				{
					int.TryParse(((Grid)sender).Tag.ToString(), out nm);
				}
				switch (nm)
				{
					case 1:
						MClose();
						break;
					case 2:
						if (this.WindowState == WindowState.Maximized)
						{
							this.WindowState = WindowState.Normal;
						}
						else
						{
							this.WindowState = WindowState.Maximized;
						}
						break;
					case 3:
						if (this.WindowState == WindowState.Minimized)
						{
							this.WindowState = WindowState.Normal;
						}
						else
						{
							this.WindowState = WindowState.Minimized;
						}
						break;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// A left double-click toggles between maximized and normal. Every left press, including
		/// the double-click, then starts a window drag.
		/// </summary>
		private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
			{
				if (this.WindowState == WindowState.Normal)
				{
					this.WindowState = WindowState.Maximized;
				}
				else
				{
					this.WindowState = WindowState.Normal;
				}
			}

			if (e.ChangedButton == MouseButton.Left)
			{
				DragMove();
			}
		}

		private void Menu_Click(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// Shows the loader in place of the main grid, creates the connection from settings and
		/// strings built from the session login, and gives it empty template objects. Then it
		/// awaits the loader for the current mode. Task.Run unwraps the returned Task&lt;bool&gt;,
		/// so the await lasts until the loader finishes, including its UI update.
		/// </summary>
		private async void Window_Loaded(object sender, RoutedEventArgs e)
		{
			MGR = mData;
			MainG.Children.Clear();
			MainG.Children.Add(new Controls.Loader());
			qb = new QBConnect(WFSettings.Instance.QBFile, "RenvaRa" + SessionInfo.Instance.login + "1265", "RenvaRa" + SessionInfo.Instance.login);
			qb.QBCustomer = new QBCustomers();
			qb.QVendor = new QBVendors();
			qb.QBInvoice = new QBInvoice();
			qb.QBInvRow = new QBInvoiceRow();
			qb.QBSalesRep = new QBSaleReps();
			// The connection may raise this event off the UI thread, so the handler marshals to
			// the Dispatcher.
			qb.sendMessageBox += new QBConnect.SendMessageBox(SendMessageBox);
			if (All)
			{
				await Task.Run(() =>
				{
					return LoadData();
				});
			}
			else
			{
				if (!edit)
				{
					await Task.Run(() =>
					{
						return LoadDataWithoutAll();
					});
				}
				else
				{
					await Task.Run(() =>
					{
						return LoadEditDataWithoutAll();
					});
				}
			}

		}

		/// <summary>
		/// Uses BeginInvoke so the message box opens on the UI thread without blocking the caller.
		/// </summary>
		void SendMessageBox(string msg)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				Controls.WMessageBox.Show(msg, false, false, true);
			}));
		}

		/// <summary>
		/// Sets the date from the invoice's TxnDate, or today if it does not parse. It then selects
		/// the rep whose TxnID matches and the via whose text matches; if several match, the last
		/// one stays selected.
		/// </summary>
		private void SetEditData(QBInvoice inv)
		{
			DateTime dt;
			Date.SelectedDate = DateTime.TryParse(inv.TxnDate, out dt) ? dt : DateTime.Today;
			foreach (var i in REPList.Items)
			{
				if (i is QBSaleReps && ((QBSaleReps)i).TxnID == inv.REP)
				{
					REPList.SelectedItem = i;
				}
			}
			foreach (var i in VIAList.Items)
			{
				if (i.ToString() == inv.VIA)
				{
					VIAList.SelectedItem = i;
				}
			}
		}

		/// <summary>
		/// Edit-mode loader. It fetches the case's invoice by env.invoice_no, keeps its
		/// description-only lines, fills any empty lookup caches and loads the case's labor rates.
		/// The lines are rebuilt from case data through LoadRows, not from the stored invoice.
		/// </summary>
		private async Task<bool> LoadEditDataWithoutAll()
		{
			var r = await qb.loadInvoices(env.invoice_no);
			// The `as` cast turns any element that is not a QBInvoice into a null entry instead of
			// throwing.
			var instList = from o in r
						   select o as QBInvoice;

			var l = instList.Cast<QBInvoice>().ToList<QBInvoice>();
			GetNoItemRows(l);
			// Array caches are refilled only when null here; an empty array is kept.
			// LoadDataWithoutAll also refills empty arrays.
			if (DefaultData.Instance.terms == null)
			{
				terms = await qb.loadTerms(false);
				DefaultData.Instance.terms = terms;
			}
			if (DefaultData.Instance.taxs == null)
			{
				taxs = await qb.loadSalesTaxCodes();
				DefaultData.Instance.taxs = taxs;
			}
			if (DefaultData.Instance.QBitems == null)
			{
				items = await qb.loadItems();
				DefaultData.Instance.QBitems = items;
			}

			if (DefaultData.Instance.QBReps.Count == 0)
			{
				var rep = await qb.loadREP();
				var rls = from o in rep
						  select o as QBSaleReps;
				var ll = rls.Cast<QBSaleReps>().ToList<QBSaleReps>();
				reps = ll;
				DefaultData.Instance.QBReps = reps;
			}
			if (DefaultData.Instance.QBVias == null)
			{
				vias = await qb.loadVIA();
				DefaultData.Instance.QBVias = vias;
			}
			if (DefaultData.Instance.paymentMethods.Count == 0)
			{
				paymentMethods = await qb.loadPaymentMethods();
				DefaultData.Instance.paymentMethods = paymentMethods;
			}
			// Must run after the item cache is filled, because it reads QBitems.Length.
			AddSItems();
			PAYDATA = await DataReader.GetLaborPayment(env.Envelope_id);
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				TermList.ItemsSource = terms;
				VIAList.ItemsSource = vias;
				REPList.ItemsSource = reps;
				TermList.SelectedIndex = 4;
				btAdd.Visibility = Visibility.Visible;
				ldng.Visibility = Visibility.Hidden;
				// The date is set to today before SetEdInvNo, so the stored invoice date from
				// SetEditData overrides it.
				Date.SelectedDate = DateTime.Today;
				LoadRows();
				SetEdInvNo(l);
				MainG.Children.Clear();
				MainG.Children.Add(MGR);
			}));
			return true;
		}

		/// <summary>
		/// Only the first invoice is examined. Lines whose ItemRef is exactly the empty string are
		/// kept; a null ItemRef does not match. An empty list leaves DescRowslist empty.
		/// </summary>
		private void GetNoItemRows(List<QBInvoice> l)
		{
			DescRowslist.Clear();
			if (l.Count > 0)
			{
				List<InvoiceRows> dr = new List<InvoiceRows>();
				foreach (var rr in l[0].Rows)
				{
					if (rr.ItemRef == "")
					{
						dr.Add(rr);
					}
				}
				DescRowslist = dr;
			}
		}

		/// <summary>
		/// Customer-list loader. Besides the lookups shared with the other modes, it caches all
		/// customers, vendors and invoices (null filter) when those caches are empty. It builds no
		/// rows, because there is no case.
		/// </summary>
		private async Task<bool> LoadData()
		{

			if (DefaultData.Instance.listCustomers.Count == 0)
			{
				var r = await qb.loadCustomersList();

				var instList = from o in r
							   select o as QBCustomers;

				var l = instList.Cast<QBCustomers>().ToList<QBCustomers>();
				listCustomers = l;
				DefaultData.Instance.listCustomers = listCustomers;
			}

			if (DefaultData.Instance.listVendors.Count == 0)
			{
				var q = await qb.loadVendorsList();

				var qList = from o in q
							select o as QBVendors;

				var l = qList.Cast<QBVendors>().ToList<QBVendors>();

				listVendors = l;
				DefaultData.Instance.listVendors = listVendors;
			}
			if (DefaultData.Instance.listQBInvoices.Count == 0)
			{
				var n = await qb.loadInvoices(null);

				var nList = from o in n
							select o as QBInvoice;

				var l = nList.Cast<QBInvoice>().ToList<QBInvoice>();
				listQBInvoices = l;
				DefaultData.Instance.listQBInvoices = listQBInvoices;
			}
			if (DefaultData.Instance.terms == null)
			{
				terms = await qb.loadTerms(true);
				DefaultData.Instance.terms = terms;
			}
			if (DefaultData.Instance.taxs == null)
			{
				taxs = await qb.loadSalesTaxCodes();
				DefaultData.Instance.taxs = taxs;
			}
			if (DefaultData.Instance.QBitems == null)
			{
				items = await qb.loadItems();
				DefaultData.Instance.QBitems = items;
			}

			if (DefaultData.Instance.QBReps.Count == 0)
			{
				var rep = await qb.loadREP();
				var rls = from o in rep
						  select o as QBSaleReps;
				var ll = rls.Cast<QBSaleReps>().ToList<QBSaleReps>();
				reps = ll;
				DefaultData.Instance.QBReps = reps;
			}
			if (DefaultData.Instance.QBVias == null)
			{
				vias = await qb.loadVIA();
				DefaultData.Instance.QBVias = vias;
			}
			if (DefaultData.Instance.paymentMethods.Count == 0)
			{
				paymentMethods = await qb.loadPaymentMethods();
				DefaultData.Instance.paymentMethods = paymentMethods;
			}
			AddSItems();
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				TermList.ItemsSource = terms;
				VIAList.ItemsSource = vias;
				REPList.ItemsSource = reps;
				TermList.SelectedIndex = 0;
				// Only this mode binds CustomerList; selecting a customer then fills BillTo.
				CustomerList.ItemsSource = listCustomers;
				btAdd.Visibility = Visibility.Visible;
				ldng.Visibility = Visibility.Hidden;
				Date.SelectedDate = DateTime.Today;
				MainG.Children.Clear();
				MainG.Children.Add(MGR);
			}));
			return true;
		}
		/// <summary>
		/// New-invoice loader for a case. It refills array caches when they are null or empty,
		/// loads the case's labor rates, then builds the generated rows with LoadRows on the UI
		/// thread.
		/// </summary>
		private async Task<bool> LoadDataWithoutAll()
		{
			if (DefaultData.Instance.terms == null || DefaultData.Instance.terms.Length == 0)
			{
				terms = await qb.loadTerms(false);
				DefaultData.Instance.terms = terms;
			}
			if (DefaultData.Instance.taxs == null || DefaultData.Instance.taxs.Length == 0)
			{
				taxs = await qb.loadSalesTaxCodes();
				DefaultData.Instance.taxs = taxs;
			}
			if (DefaultData.Instance.QBitems == null || DefaultData.Instance.QBitems.Length == 0)
			{
				items = await qb.loadItems();
				DefaultData.Instance.QBitems = items;
			}
			if (DefaultData.Instance.QBReps.Count == 0)
			{
				var rep = await qb.loadREP();
				var rls = from o in rep
						  select o as QBSaleReps;
				var ll = rls.Cast<QBSaleReps>().ToList<QBSaleReps>();
				reps = ll;
				DefaultData.Instance.QBReps = reps;
			}
			if (DefaultData.Instance.QBVias == null)
			{
				vias = await qb.loadVIA();
				DefaultData.Instance.QBVias = vias;
			}

			if (DefaultData.Instance.paymentMethods.Count == 0)
			{
				paymentMethods = await qb.loadPaymentMethods();
				DefaultData.Instance.paymentMethods = paymentMethods;
			}
			PAYDATA = await DataReader.GetLaborPayment(env.Envelope_id);
			AddSItems();
			await Dispatcher.BeginInvoke(new Action(() =>
			{
				TermList.ItemsSource = terms;
				VIAList.ItemsSource = vias;
				REPList.ItemsSource = reps;
				TermList.SelectedIndex = 0;
				btAdd.Visibility = Visibility.Visible;
				ldng.Visibility = Visibility.Hidden;
				Date.SelectedDate = DateTime.Today;
				LoadRows();
				MainG.Children.Clear();
				MainG.Children.Add(MGR);
			}));
			return true;
		}

		/// <summary>
		/// Selects the via entry whose text equals the invoice's VIA; the last match wins.
		/// </summary>
		private void SetVia(QBInvoice inv)
		{
			foreach (var i in VIAList.Items)
			{
				if (i.ToString() == inv.VIA)
				{
					VIAList.SelectedItem = i;
				}
			}
		}

		/// <summary>
		/// Selects the rep whose TxnID equals the invoice's REP; the last match wins.
		/// </summary>
		private void SetRep(QBInvoice inv)
		{
			foreach (var i in REPList.Items)
			{
				if (i is QBSaleReps && ((QBSaleReps)i).TxnID == inv.REP)
				{
					REPList.SelectedItem = i;
				}
			}
		}

		/// <summary>
		/// An empty result leaves editInvoice null, which makes Edit_Click create a new invoice
		/// instead.
		/// </summary>
		private void SetEdInvNo(List<QBInvoice> rs)
		{
			if (rs.Count == 0)
			{
				return;
			}

			editInvoice = rs[0];
			SetEditData(editInvoice);
		}

		/// <summary>
		/// Rebuilds the lines from an existing invoice as read-only rows. It then appends computed
		/// rows 1 to 10 for each line number that CheckLine did not already find in the invoice
		/// descriptions.
		/// </summary>
		private void LoadEditRows(List<QBInvoice> rs)
		{
			if (rs.Count == 0)
			{
				return;
			}

			editInvoice = rs[0];
			SetVia(rs[0]);
			SetRep(rs[0]);
			List<string> al = new List<string>();
			decimal tl = 0, // lab
				tlh = 0, // lab
				rl = 0, // lar
				rlh = 0, // lar
				ml = 0, // lam
				mlh = 0, // lam
				fl = 0, // laf
				flh = 0, // laf
				gl = 0, // lag
				glh = 0; // lag
			decimal towAmnt = 0,
				matAmn = 0,
				addAmnt = 0,
				paintAmnt = 0,
				subletAmnt = 0;
			List<DetailItem> details = DefaultData.Instance.GetDetails(env.Envelope_id);
			// Each detail can feed several totals. OP13 lines add their price. Priced labor-only
			// lines add price times quantity. Paint-material and towing lines set their amounts,
			// with the last match winning. Towing is also taken back out of addAmnt.
			foreach (var d in details)
			{
				if (d.operation_type == "OP13")
				{
					addAmnt += d.act_price > 0 ? d.act_price : d.db_price;
				}
				if (d.part_type.Length == 0 && d.labor_type != "" && d.act_price > 0)
				{
					addAmnt += d.act_price * (decimal)d.qty;
				}
				if (d.line_description.ToUpper().Contains("PAINT") && d.line_description.ToUpper().Contains("MATERIALS"))
				{
					paintAmnt = d.act_price > 0 ? d.act_price : d.db_price;
				}
				if (d.line_description.ToUpper().Contains("TOWING"))
				{
					towAmnt = d.act_price > 0 ? d.act_price : d.db_price;
					addAmnt -= towAmnt;
				}
				switch (d.labor_type)
				{
					case "LAB":
						tl += d.labor_amount;
						tlh += d.mod_db_hours;
						break;
					case "LAR":
						rl += d.labor_amount;
						rlh += d.mod_db_hours;
						break;
					case "LAM":
						ml += d.labor_amount;
						mlh += d.mod_db_hours;
						break;
					case "LAF":
						fl += d.labor_amount;
						flh += d.mod_db_hours;
						break;
					case "LAG":
						gl += d.labor_amount;
						glh += d.mod_db_hours;
						break;
					default:
						// Labor types outside the five known codes that contain "LA" and have a
						// positive amount go into the additional total.
						if (d.labor_type.Contains("LA") && d.labor_amount > 0)
						{
							addAmnt += d.labor_amount;
						}
						break;
				}
				switch (d.part_type)
				{
					case "PAN":
					case "PAP":
					case "PAO":
					case "PAA":
					case "PAE":
					case "PAL":
					case "PAM":
						// al is never filled in this method, so every listed part type adds price
						// times quantity to matAmn.
						if (!al.Contains(d.oem_number.Trim()))
						{
							matAmn += d.act_price * (decimal)d.qty;
						}
						break;
					case "PAS":
						subletAmnt += d.act_price;
						break;
					default:
						if (d.part_type.Contains("PA"))
						{
							addAmnt += d.act_price;
						}
						break;
				}
			}

			List<int> lines = new List<int>();
			foreach (var inv in rs[0].Rows)
			{
				QBInvRow q = new QBInvRow(true);
				q.Items.ItemsSource = items;
				q.Tax.ItemsSource = taxs;
				q.Check(inv.ItemRef);
				q.Tax.SelectedIndex = 0;
				q.Desc.Text = inv.Desc;
				q.Price.Text = inv.DPrice.ToString();
				q.Qty.Text = inv.DQuantity.ToString();
				q.setTotalEvent += new QBInvRow.SetTotalEvent(SetTotal);
				IRows.Children.Add(q);
				// Line numbers from 1 to 989 found in the stored descriptions are recorded, so the
				// matching computed rows below are not added twice.
				int ln = QBDataSngl.Instance.CheckLine(inv.Desc);
				if (ln > 0 && ln < 990)
				{
					lines.Add(ln);
				}
			}
			// Only rows 1 to 10 are generated here. Each uses the item mapped to its number and
			// the description for that line.
			if (details.Count != 0)
			{
				for (int a = 1; a <= 10; a++)
				{
					if (lines.Contains(a))
						continue;
					QBInvRow nr = new QBInvRow();
					nr.xTag = a.ToString();
					nr.Items.ItemsSource = items;
					nr.Tax.ItemsSource = taxs;
					nr.Items.SelectedIndex = DefaultData.GetQBItem(a, items);
					nr.Tax.SelectedIndex = 0;
					nr.Desc.Text = QBDataSngl.Instance.GetLine(a).LDesc;
					switch (a)
					{
						case 1:
							nr.Price.Text = PaymentHelper.GetRate("LAB", PAYDATA).ToString();
							nr.Qty.Text = tlh.ToString();
							break;
						case 2:
							nr.Price.Text = PaymentHelper.GetRate("LAR", PAYDATA).ToString();
							nr.Qty.Text = rlh.ToString();
							break;
						case 3:
							nr.Price.Text = PaymentHelper.GetRate("LAM", PAYDATA).ToString();
							nr.Qty.Text = mlh.ToString();
							break;
						case 4:
							nr.Price.Text = PaymentHelper.GetRate("LAF", PAYDATA).ToString();
							nr.Qty.Text = flh.ToString();
							break;
						case 5:
							nr.Price.Text = PaymentHelper.GetRate("LAG", PAYDATA).ToString();
							nr.Qty.Text = glh.ToString();
							break;
						case 6:
							nr.Price.Text = matAmn.ToString();
							nr.Qty.Text = "1";
							break;
						case 7:
							nr.Qty.Text = "1";
							nr.Price.Text = towAmnt.ToString();
							break;
						case 8:
							// continue skips to the next row number, so row 8 is left out entirely
							// when there is no paint amount.
							if (paintAmnt == 0)
								continue;
							nr.Qty.Text = "1";
							nr.Price.Text = paintAmnt.ToString();
							break;
						case 9:
							nr.Qty.Text = "1";
							// Paint is reported on its own row, so it is removed from the
							// additional amount. Example: addAmnt 300 and paintAmnt 120 give 180.
							nr.Price.Text = (paintAmnt > 0 ? addAmnt - paintAmnt : addAmnt).ToString();
							break;
						case 10:
							nr.Qty.Text = "1";
							nr.Price.Text = subletAmnt.ToString();
							break;
					}
					nr.setTotalEvent += new QBInvRow.SetTotalEvent(SetTotal);
					IRows.Children.Add(nr);
				}
			}
			SetTotal(null);
		}

		/// <summary>
		/// Rebuilds every line from the case details. It resets the shared accumulators first;
		/// QBHelper then fills the per-type amounts and hours by ref. With no case it returns after
		/// clearing, leaving the totals unchanged.
		/// </summary>
		private void LoadRows()
		{
			IRows.Children.Clear();
			List<string> al = new List<string>();
			decimal tl = 0, // lab
				rl = 0, // lar
				ml = 0, // lam
				fl = 0, // laf
				gl = 0, // lag
				hz = 0; // hz
			decimal tlh = 0, // lab
				rlh = 0, // lar
				mlh = 0, // lam
				flh = 0, // laf
				glh = 0; // hzh
			decimal matAmn = 0,
					towAmnt = 0,
				exhaust = 0;
			NonTaxPart = 0;
			Add = 0;
			NonTaxPartSTL = 0;
			decimal stotalHw = 0;
			if (env == null)
				return;

			List<DetailItem> details = DefaultData.Instance.GetDetails(env.Envelope_id);
			QBHelper.GetPartsAmounts(env, details, ref matAmn, ref NonTaxPart, ref Add, ref stotalHw);
			QBHelper.GetLaborsAmnt(env, details, ref tl, ref tlh, ref rl, ref rlh, ref ml, ref mlh, ref fl, ref flh, ref gl, ref glh, ref Add);
			QBHelper.GetAddAmounts(env, details, ref Add, ref towAmnt, ref exhaust, ref rlh);
			List<EstCasePayment> listPymnts = DefaultData.Instance.GetPayments(env);
			QBHelper.QBParseFee(env, listPymnts, out double Fee);
			// Non-taxable parts are moved out of the materials row so they appear only in row 11,
			// which is marked non-taxable.
			if (NonTaxPart > 0)
			{
				matAmn -= NonTaxPart;
			}
			// A case without details gets one zero-priced drop-off line instead of the generated
			// rows.
			if (details.Count == 0)
			{
				QBInvRow q = new QBInvRow();
				q.Items.ItemsSource = items;
				q.Tax.ItemsSource = taxs;
				q.Items.SelectedIndex = 0;
				q.Tax.SelectedIndex = 0;
				q.Desc.Text = "(RenvaRa) DropOff " + env.create_date.ToString();
				q.Price.Text = "0";
				q.Qty.Text = "0";
				q.setTotalEvent += new QBInvRow.SetTotalEvent(SetTotal);
				IRows.Children.Add(q);
			}
			else
			{
				// Rows 1 to 5 are labor, priced at the rate for their code with hours as quantity.
				// Rows 6 to 11 hold single amounts. Row 12 is the additional-service row and row
				// 13 the fee row.
				for (int a = 1; a <= 13; a++)
				{
					QBInvRow q = new QBInvRow();
					q.xTag = a.ToString();
					q.Items.ItemsSource = items;
					q.Tax.ItemsSource = taxs;
					q.Items.SelectedIndex = DefaultData.GetQBItem(a, items);
					q.Tax.SelectedIndex = 0;
					q.Desc.Text = QBDataSngl.Instance.GetLine(a).LDesc;

					switch (a)
					{
						case 1:
							q.Price.Text = PaymentHelper.GetRate("LAB", PAYDATA).ToString();
							q.Qty.Text = tlh.ToString();
							break;
						case 2:
							q.Price.Text = PaymentHelper.GetRate("LAR", PAYDATA).ToString();
							q.Qty.Text = rlh.ToString();
							break;
						case 3:
							q.Price.Text = PaymentHelper.GetRate("LAM", PAYDATA).ToString();
							q.Qty.Text = mlh.ToString();
							break;
						case 4:
							q.Price.Text = PaymentHelper.GetRate("LAF", PAYDATA).ToString();
							q.Qty.Text = flh.ToString();
							break;
						case 5:
							q.Price.Text = PaymentHelper.GetRate("LAG", PAYDATA).ToString();
							q.Qty.Text = glh.ToString();
							break;
						case 6:
							q.Price.Text = matAmn.ToString();
							q.Qty.Text = "1";
							break;
						case 7:
							q.Qty.Text = "1";
							q.Price.Text = towAmnt.ToString();
							break;
						// Row 8 (exhaust) and row 13 (fee) are skipped when zero; continue also
						// skips the event wiring and the insert.
						case 8:
							if (exhaust == 0)
								continue;
							else
							{
								q.Qty.Text = "1";
								q.Price.Text = exhaust.ToString();
							}
							break;
						case 9:
							q.Qty.Text = "1";
							q.Price.Text = Add.ToString();
							// Remembered so CheckTax can adjust this price later.
							AddCostRow = q;
							break;
						case 10:
							q.Qty.Text = "1";
							q.Price.Text = stotalHw.ToString();
							break;
						case 11:
							q.Qty.Text = "1";
							q.Price.Text = NonTaxPart.ToString();
							q.SetNonTax();
							break;
						case 12:
							q.Qty.Text = "1";
							q.Price.Text = hz.ToString();
							// hz stays 0 here, so the row starts at zero. AddServCost then fills
							// in AddServ and ticks the checkbox.
							AddServRow = q;
							if (AddServ > 0)
							{
								AddServCost();
							}
							break;
						case 13:
							q.Qty.Text = "1";
							if (Fee == 0)
								continue;
							else
							{
								q.Price.Text = Fee.ToString();
							}
							break;
					}
					q.setTotalEvent += new QBInvRow.SetTotalEvent(SetTotal);
					// Rows 12 and 13 are inserted at index 9, so 13 ends up above 12. With row 8
					// present the order is 1-9, 13, 12, 10, 11. Without row 8 it is 1-7, 9, 10,
					// 13, 12, 11.
					if (a == 12 || a == 13)
					{
						IRows.Children.Insert(9, q);
					}
					else
					{
						IRows.Children.Add(q);
					}
				}
			}
			// Applied after all rows exist, because CheckTax needs AddCostRow and the row amounts.
			if (CheckOneTax.IsChecked.HasValue)
			{
				if (CheckOneTax.IsChecked.Value)
				{
					CheckTax();
				}
			}

			SetTotal(null);
		}
		/// <summary>
		/// Alternative rebuild that uses the case's "invoice_total_info" totals instead of its
		/// detail lines. It produces rows 1 to 11 only, and NonTaxPartSTL carries the non-taxable
		/// share for SetTotal.
		/// </summary>
		private void LoadRowsByTotals()
		{
			IRows.Children.Clear();
			double
				tl = 0, // lab
				tlh = 0, // lab
				rl = 0, // lar
				rlh = 0, // lar
				ml = 0, // lam
				mlh = 0, // lam
				fl = 0, // laf
				flh = 0, // laf
				gl = 0, // lag
				glh = 0, // hzh
				matAmn = 0,
				towAmnt = 0,
				exhaust = 0,
				mm = 0;
			Add = 0;
			NonTaxPartSTL = 0;
			double
				ExhagustTLS = 0,
				stotalMa = 0,
				stotalPa = 0,
				stotalSH = 0,
				stotalHW = 0;
			if (env == null)
				return;
			List<STLlItem> ms = new List<STLlItem>();
			env.GetParam("invoice_total_info", out string data);
			ms = JSONHelper.GetQBSTotals(data);
			// No totals records gives the same single zero-priced drop-off line as LoadRows.
			if (ms.Count == 0)
			{
				QBInvRow q = new QBInvRow();
				q.Items.ItemsSource = items;
				q.Tax.ItemsSource = taxs;
				q.Items.SelectedIndex = 0;
				q.Tax.SelectedIndex = 0;
				q.Desc.Text = "(RenvaRa) DropOff " + env.create_date.ToString();
				q.Price.Text = "0";
				q.Qty.Text = "0";
				q.setTotalEvent += new QBInvRow.SetTotalEvent(SetTotal);
				IRows.Children.Add(q);
			}
			else
			{
				foreach (var a in ms)
				{
					switch (a.TTLTypeRec)
					{
						// The amounts from "PAT" records feed row 6 through towAmnt. The "MAT"
						// total is held back and reconciled below.
						case "PAT":
							towAmnt += a.TAMNT;
							NonTaxPartSTL += a.NTAMNT;
							break;
						case "MAT":
							ExhagustTLS += a.TAMNT;
							break;
						case "MAPA":
							matAmn += a.TAMNT;
							stotalPa += a.TAMNT;
							NonTaxPartSTL += a.NTAMNT;
							break;
						case "MASH":
							Add += Convert.ToDecimal(a.TAMNT);
							stotalSH += a.TAMNT;
							NonTaxPartSTL += a.NTAMNT;
							break;
						case "MAHW":
							Add += Convert.ToDecimal(a.TAMNT);
							stotalHW += a.TAMNT;
							NonTaxPartSTL += a.NTAMNT;
							break;
						case "LAB":
							tl += a.TAMNT;
							tlh += a.THRS;
							NonTaxPartSTL += a.NTAMNT;
							break;
						case "LAR":
							rl += a.TAMNT;
							rlh += a.THRS;
							NonTaxPartSTL += a.NTAMNT;
							break;
						case "LAF":
							fl += a.TAMNT;
							flh += a.THRS;
							NonTaxPartSTL += a.NTAMNT;
							break;
						case "LAM":
							ml += a.TAMNT;
							mlh += a.THRS;
							NonTaxPartSTL += a.NTAMNT;
							break;
						case "LAG":
							gl += a.TAMNT;
							glh += a.THRS;
							NonTaxPartSTL += a.NTAMNT;
							break;
						// Records of other types count toward Add only when TTLType is longer than
						// two characters and starts with "OT" in any case.
						default:
							if ((a.TTLType.Length > 2 && a.TTLType.Substring(0, 2).ToUpper() == "OT"))
							{
								Add += Convert.ToDecimal(a.TAMNT);
								NonTaxPartSTL += a.NTAMNT;
							}
							break;
					}
				}

				// The part of the MAT total not already covered by the MAPA, MASH and MAHW records
				// is added. Example: MAT 1000, MAPA 400, MASH 100 and MAHW 50 give Add = 100 + 50
				// + (1000 − 550) = 600.
				Add += Convert.ToDecimal(ExhagustTLS - stotalPa - stotalSH - stotalHW);
				for (int a = 1; a <= 11; a++)
				{
					QBInvRow q = new QBInvRow();
					q.xTag = a.ToString();
					q.Items.ItemsSource = items;
					q.Tax.ItemsSource = taxs;
					q.Items.SelectedIndex = DefaultData.GetQBItem(a, items);
					q.Tax.SelectedIndex = 0;
					q.Desc.Text = QBDataSngl.Instance.GetLine(a).LDesc;
					switch (a)
					{
						case 1:
							q.Price.Text = PaymentHelper.GetRate("LAB", PAYDATA).ToString();
							q.Qty.Text = tlh.ToString();
							break;
						case 2:
							q.Price.Text = PaymentHelper.GetRate("LAR", PAYDATA).ToString();
							q.Qty.Text = rlh.ToString();
							break;
						case 3:
							q.Price.Text = PaymentHelper.GetRate("LAM", PAYDATA).ToString();
							q.Qty.Text = mlh.ToString();
							break;
						case 4:
							q.Price.Text = PaymentHelper.GetRate("LAF", PAYDATA).ToString();
							q.Qty.Text = flh.ToString();
							break;
						case 5:
							q.Price.Text = PaymentHelper.GetRate("LAG", PAYDATA).ToString();
							q.Qty.Text = glh.ToString();
							break;
						case 6:
							q.Price.Text = towAmnt.ToString();
							q.Qty.Text = "1";
							break;
						case 7:
							q.Qty.Text = "1";
							// exhaust and mm are never assigned in this method, so rows 7 and 10
							// start at zero.
							q.Price.Text = exhaust.ToString();
							break;
						case 8:
							if (matAmn == 0)
								continue;
							else
							{
								q.Qty.Text = "1";
								q.Price.Text = matAmn.ToString();
							}
							break;
						case 9:
							q.Qty.Text = "1";
							q.Price.Text = Add.ToString();
							AddCostRow = q;
							break;
						case 10:
							q.Qty.Text = "1";
							q.Price.Text = mm.ToString();
							break;
						case 11:
							q.Qty.Text = "1";
							q.Price.Text = NonTaxPartSTL.ToString();
							q.SetNonTax();
							break;
					}
					q.setTotalEvent += new QBInvRow.SetTotalEvent(SetTotal);
					IRows.Children.Add(q);
				}
			}
			if (CheckOneTax.IsChecked.HasValue)
			{
				if (CheckOneTax.IsChecked.Value)
				{
					CheckTax();
				}
			}
			SetTotal(null);
		}
		/// <summary>
		/// When the case's tax_info param passes CheckOnceTax, it raises row 9 so the 7%-then-6%
		/// tiered total equals a flat 7% total. Example: a taxable 6000 gives a tiered 6410 and a
		/// flat 6420, so the row grows by 10/1.06 ≈ 9.43. The change applies only when the taxable
		/// amount exceeds 5000 and row 9 exists.
		/// </summary>
		public void CheckTax(bool untax = false)
		{
			string ss;
			if (env.GetParam("tax_info", out ss) && QBHelper.CheckOnceTax(ss, out decimal dm))
			{
				GetTotals(out decimal wl, out decimal nott);
				wl -= nott;
				decimal currTotal = (wl > 5000 ? (wl - 5000) * 1.06m + 5350m : wl * 1.07m) + nott;
				decimal fullTotal = wl * 1.07m + nott;
				if (fullTotal > currTotal && AddCostRow != null)
				{
					decimal ran = fullTotal - currTotal;
					decimal.TryParse(AddCostRow.Price.Text, out decimal aw);
					// Unchecking resets row 9 to the stored Add instead of subtracting the earlier
					// increase.
					if (untax)
					{
						AddCostRow.Price.Text = Add.ToString("F2");
						return;
					}
					AddCostRow.Price.Text = (aw + ran / 1.06m).ToString("F2");
				}
			}
		}

		/// <summary>
		/// Writes AddServ or 0.00 into row 12 and syncs the checkbox. isAddServLoaded is false
		/// while IsChecked changes, so the Checked/Unchecked handlers do not call back in. Without
		/// row 12 it returns with the flag still false, which disables those handlers.
		/// </summary>
		public void AddServCost(bool set = true)
		{
			isAddServLoaded = false;
			if (AddServRow == null)
			{
				return;
			}

			decimal.TryParse(AddServRow.Price.Text, out decimal w);
			if (set)
			{
				AddServRow.Price.Text = AddServ.ToString("F2");
				SetAddServ.IsChecked = true;
			}
			else
			{
				AddServRow.Price.Text = 0.ToString("F2");
				SetAddServ.IsChecked = false;
			}

			isAddServLoaded = true;
		}

		/// <summary>
		/// Sums the Amnt text of every line, counting unparsable text as 0. The non-taxable figure
		/// comes only from NonTaxPartSTL, converted through its string form.
		/// </summary>
		private void GetTotals(out decimal total, out decimal nontaxtotal)
		{
			total = 0;
			nontaxtotal = 0;
			decimal.TryParse(NonTaxPartSTL.ToString(), out nontaxtotal);
			foreach (var rr in IRows.Children)
			{
				if (rr is QBInvRow)
				{
					QBInvRow q = (QBInvRow)rr;
					total += decimal.TryParse(q.Amnt.Text, out decimal a) ? a : 0;
				}
			}
		}

		/// <summary>
		/// Event target for every generated row, and also called directly with null. The
		/// non-taxable amount is taken out before tax and added back afterwards. Example: a taxable
		/// 6000 gives tax 1000×0.06 + 350 = 410 and a total of 6410 plus the non-taxable amount.
		/// </summary>
		public void SetTotal(object sender)
		{
			decimal total = 0;
			decimal nontaxtotal = 0;
			GetTotals(out total, out nontaxtotal);
			if (nontaxtotal > 0)
			{
				total -= Convert.ToDecimal(nontaxtotal);
				SUBTOTAL.Text = (total + nontaxtotal).ToString("n2");
				decimal tax = total > 5000 ? (total - 5000) * 0.06m + 350m : total * 0.07m;
				TAXTOTAL.Text = tax.ToString("n2");
				TOTAL.Text = ((total > 5000 ? (total - 5000) * 1.06m + 5350.0m : total * 1.07m) + nontaxtotal).ToString("n2");
			}
			else
			{
				total -= NonTaxPart;
				SUBTOTAL.Text = (total + NonTaxPart).ToString("n2");
				decimal tax = total > 5000 ? (total - 5000) * 0.06m + 350m : total * 0.07m;
				TAXTOTAL.Text = tax.ToString("n2");
				TOTAL.Text = ((total > 5000 ? (total - 5000) * 1.06m + 5350.0m : total * 1.07m) + NonTaxPart).ToString("n2");
			}
		}

		/// <summary>
		/// Adds a blank line with no item or tax selected. It is wired to SetTotal, so entering
		/// values updates the totals.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			QBInvRow q = new QBInvRow();
			q.Items.ItemsSource = items;
			q.Tax.ItemsSource = taxs;
			q.setTotalEvent += new QBInvRow.SetTotalEvent(SetTotal);
			IRows.Children.Add(q);
		}

		/// <summary>
		/// Fires on selection, and each added item must be a QBCustomerInfo; its billing address
		/// replaces BillTo.
		/// </summary>
		private void CustomerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			BillTo.Text = ((QBCustomerInfo)e.AddedItems[0]).BiilAddr;
		}

		/// <summary>
		/// Creates a new invoice and is ignored in edit mode. The button is hidden while saving and
		/// becomes visible again only when list mode has no customer selected. SetSalesTax runs
		/// first, so the subtotal, tax and split lines it appends to IRows are collected and sent,
		/// and they stay in IRows afterwards.
		/// </summary>
		private async void Save_Click(object sender, RoutedEventArgs e)
		{
			Save.Visibility = Visibility.Hidden;
			if (All && CustomerList.SelectedItem == null)
			{
				Save.Visibility = Visibility.Visible;
				return;
			}
			if (!edit)
			{
				SetSalesTax();
				QBADdInvoice inv = new QBADdInvoice()
				{
					BillTo = BillTo.Text != null ? BillTo.Text.ToString() : "",
					CustomerFullName = All ? CustomerList.SelectedItem.ToString() : GetCustomerName(AddCustomer.Text),
					InvNo = InvNo.Text,
					NonTax = NonTax.IsChecked == true ? true : false,
					VIA = VIAList.SelectedItem != null ? VIAList.SelectedItem.ToString() : "",
					REP = REPList.SelectedItem != null ? ((QBSaleReps)REPList.SelectedItem).TxnID : "",
					Memo = SessionInfo.Instance.Name,
					Other1 = env?.Vin,
					Other2 = env?.claim
				};
				inv.SetDate(Date.SelectedDate.Value);
				inv.Memo = SessionInfo.Instance.Name;
				inv.Other1 = env?.Vin;
				inv.Other2 = env?.claim;
				foreach (var q in IRows.Children)
				{
					if (q is QBInvRow)
					{
						QBInvRow r = (QBInvRow)q;
						// Prices are normalized to two decimals through GetDouble. A blank price
						// is sent as an empty rate, and Amount is always left empty.
						var val = GetDouble(r.Price.Text);
						inv.Rows.Add(new QBInvoiceRow()
						{
							ItemRef = r.Items.SelectedItem != null ? r.Items.SelectedItem.ToString() : "",
							Amount = "",
							Desc = r.Desc.Text,
							Quantity = r.Qty.Text,
							Rate = r.Price.Text.Length > 0 ? val.ToString("F2") : "",
							STax = r.Tax.SelectedItem != null ? r.Tax.SelectedItem.ToString() : ""
						});
					}
				}
				QBRespTmp resintv = new QBRespTmp();
				if (!All)
				{
					QBCustomers c = new QBCustomers()
					{
						BiilAddr = BillTo.Text != null ? BillTo.Text.ToString() : "",
						FirstName = GetCustomerName(AddCustomer.Text.Trim(), true),
						Name = GetCustomerName(AddCustomer.Text),
						LastName = "",
						Phone = ""
					};

					// In case mode the customer is sent first; its result is not checked before
					// the invoice goes out.
					await qb.AddCustomer(c);
				}
				var rs = await qb.AddInvoice(inv);
				if (!All)
				{
					// On a returned TxnID, the invoice id and the reference number are stored both
					// in the local cache and as case params.
					if (rs.TxnID != null && rs.TxnID != "")
					{
						DefaultData.Instance.SetEnvInvNo(env.Envelope_id, rs.TxnID);
						await DataReader.SetCaseParam(env.Envelope_id, "invoice_no", rs.TxnID);
						DefaultData.Instance.SetCaseParam(env.Envelope_id, "qb_ref_inv_no", rs.RefNumber);
						await DataReader.SetCaseParam(env.Envelope_id, "qb_ref_inv_no", rs.RefNumber);
					}
				}
				if (rs.statusCode == 0)
					Controls.WMessageBox.Show("Invoice created " + rs.TxnID, false, false, false);
				else
					Controls.WMessageBox.Show("Invoice creation failed " + rs.statusMessage, false, false, false);
			}
		}

		/// <summary>
		/// With first set, it returns the first space- or tab-separated token. Otherwise it keeps
		/// the first token, adds a space, joins the rest with underscores and drops the trailing
		/// separator. Example: "John Paul Smith" becomes "John Paul_Smith". Empty input returns "".
		/// </summary>
		private string GetCustomerName(string text,bool first = false)
		{
			string name = text != null ? text : "";
			try
			{
				string[] l = name.Split(new char[] {' ', '\t' });
				string ln = "";
				bool o = false;
				foreach (var ll in l)
				{
					if (first)
						return ll;
					if (!o)
					{
						ln += ll + " ";
						o = true;
					}
					else
						ln += ll + "_";
				}
				name = ln.Substring(0, ln.Length - 1);
			}
			catch
			{

			}
			return name;
		}

		/// <summary>
		/// Parses with the current culture. On failure it retries with dots replaced by commas, and
		/// returns 0 if that also fails. Example: "12.5" under a comma-decimal culture becomes
		/// 12.5.
		/// </summary>
		private double GetDouble(string text)
		{
			double v;
			if (!double.TryParse(text, out v))
			{
				var vv = text.Replace(".", ",");
				double va;
				double.TryParse(vv, out va);
				return va;
			}
			else
			{
				return v;
			}
		}

		private async void Edit_Click(object sender, RoutedEventArgs e)
		{
			Edit.Visibility = Visibility.Hidden;
			QBADdInvoice inv = new QBADdInvoice();
			// Without a loaded invoice, the click clears the edit flag and reuses the create path.
			if (editInvoice == null)
			{
				edit = false;
				Save_Click(this, null);
				return;
			}

			if (editInvoice != null)
			{
				// Compares the stored invoice sum with the current taxable total, before
				// SetSalesTax adds any lines. Example: last 1000, new 1080 and a limit of 50 give
				// a difference of 80, so the user is asked. Cancel restores the Edit button.
				var l = editInvoice.SummDouble();
				double t = GetTaxSumm();
				double r = Math.Abs(l - t);
				if (r > WFSettings.Instance.QBMaxDiference)
				{
					var m = Controls.WMessageBox.Show("The amount of the original invoice varies by more than $" + WFSettings.Instance.QBMaxDiference.ToString() + " (" + r.ToString("F2") + " last : " + l.ToString("F2") + "$ new : " + t.ToString("F2") + "). Do you to change Invoice?", true, true, false);
					if (m == IxroVio.Data.DialogResult.Cancel)
					{
						Edit.Visibility = Visibility.Visible;
						return;
					}
				}
			}
			SetSalesTax();
			inv.TxnID = editInvoice.TxnID;
			inv.EditSequence = editInvoice.EditSequence;
			inv.BillTo = BillTo.Text != null ? BillTo.Text.ToString() : "";
			inv.CustomerFullName = All ? CustomerList.SelectedItem.ToString() : GetCustomerName(AddCustomer.Text);
			inv.InvNo = InvNo.Text;
			inv.NonTax = NonTax.IsChecked == true ? true : false;
			inv.REP = REPList.SelectedItem != null ? ((QBSaleReps)REPList.SelectedItem).TxnID : "";
			inv.VIA = VIAList.SelectedItem != null ? VIAList.SelectedItem.ToString() : "";
			inv.SetDate(Date.SelectedDate.Value);
			inv.SetDate(Date.SelectedDate.Value);
			inv.Memo = SessionInfo.Instance.Name;
			inv.Other1 = env?.Vin;
			inv.Other2 = env?.claim;
			foreach (var q in IRows.Children)
			{
				if (q is QBInvRow)
				{
					QBInvRow r = (QBInvRow)q;
					var val = GetDouble(r.Price.Text);
					// Read-only lines keep their stored TxnID; any other line is sent with "-1".
					inv.Rows.Add(new QBInvoiceRow()
					{
						ItemRef = r.Items.SelectedItem != null ? r.Items.SelectedItem.ToString() : "",
						Amount = "",
						Desc = r.Desc.Text,
						Quantity = r.Qty.Text,
						Rate = r.Price.Text.Length > 0 ? val.ToString("F2") : "",
						STax = r.Tax.SelectedItem != null ? r.Tax.SelectedItem.ToString() : "",
						TxnID = r.ReadOnly ? r.TxnID : "-1"
					});
				}
			}
			// Description-only lines of the original invoice are appended after all visible rows.
			foreach (var r in DescRowslist)
			{
				inv.Rows.Add(r);
			}
			QBRespTmp resintv = new QBRespTmp();
			var rs = await qb.ModInvoice(inv);
			if (rs.statusCode == 0)
				Controls.WMessageBox.Show("Invoice updated " + rs.TxnID, false, false, false);
			else
				Controls.WMessageBox.Show("Invoice update failed " + rs.statusMessage, false, false, false);
		}

		/// <summary>
		/// Appends a read-only zero-priced Parts line when no line description contains "PARTS" in
		/// any case. The item and description are set only when GetItemLikeName finds a match. The
		/// line is not wired to SetTotal.
		/// </summary>
		private void CheckPartsRow()
		{
			bool have_parts = false;
			foreach (var q in IRows.Children)
			{
				if (q is QBInvRow && ((QBInvRow)q).Desc.Text.ToUpper().Contains("PARTS"))
				{
					have_parts = true;
					break;
				}
			}
			if (!have_parts)
			{

				QBInvRow nr = new QBInvRow(true);

				nr.Items.ItemsSource = items;
				nr.Tax.ItemsSource = taxs;
				int pn = DefaultData.GetItemLikeName("Parts", items);
				if (pn > -1)
				{
					nr.Items.SelectedIndex = DefaultData.GetQBItem(pn, items);
					nr.Desc.Text = QBDataSngl.Instance.GetLine(pn).LDesc;
					if (nr.Tax.Items.Count > 0)
						nr.Tax.SelectedIndex = 0;
				}
				nr.Price.Text = "0";
				nr.Qty.Text = "1";
				IRows.Children.Add(nr);
			}
		}
		/// <summary>
		/// Collects the lines whose tax code contains "NON" in any case, then removes them in a
		/// second pass so the panel is not changed during enumeration. The caller re-adds them
		/// after the subtotal and tax lines.
		/// </summary>
		private List<QBInvRow> LoadNonTax()
		{
			List<QBInvRow> l = new List<QBInvRow>();
			foreach (var q in IRows.Children)
			{
				if (q is QBInvRow)
				{
					QBInvRow nn = (QBInvRow)q;
					if (nn.Tax.SelectedItem != null)
						if (nn.Tax.SelectedItem.ToString().ToUpper().Contains("NON"))
						{
							l.Add(nn);
						}
				}
			}
			foreach (QBInvRow i in l)
			{
				IRows.Children.Remove(i);
			}
			return l;
		}

		/// <summary>
		/// Does nothing when NonTax is ticked. Below 5001 taxable, it moves the non-taxable lines
		/// to the end behind subtotal and county-tax lines, each added only if its item is found.
		/// From 5001 up, it also ensures a Parts line exists and appends a Parts line priced at the
		/// amount above 5000.
		/// </summary>
		private void SetSalesTax()
		{
			double ix = 0;
			if (NonTax.IsChecked == true)
				return;
			ix = GetTaxSumm();
			if (ix < 5001)
			{
				var ltt = LoadNonTax();
				QBInvRow q = new QBInvRow(true);
				q.Items.ItemsSource = items;
				var obj = q.FindItem(WFSettings.Instance.QBSubtotal);
				if (obj != null)
				{
					q.Items.SelectedItem = obj;
					q.Price.Text = "";
					q.Qty.Text = "";
					IRows.Children.Add(q);
				}
				QBInvRow wr = new QBInvRow(true);
				wr.Items.ItemsSource = items;
				var wbj = wr.FindItem(WFSettings.Instance.QBCountyTax);
				if (wbj != null)
				{
					wr.Items.SelectedItem = wbj;
					wr.Price.Text = "";
					wr.Qty.Text = "";
					IRows.Children.Add(wr);
				}
				foreach (QBInvRow n in ltt)
				{
					IRows.Children.Add(n);
				}
				return;
			}
			else
			{
				CheckPartsRow();
				var ltt = LoadNonTax();
				QBInvRow q = new QBInvRow(true);
				q.Items.ItemsSource = items;
				var obj = q.FindItem(WFSettings.Instance.QBSubtotal);
				if (obj != null)
				{
					q.Items.SelectedItem = obj;
					q.Price.Text = "";
					q.Qty.Text = "";
					IRows.Children.Add(q);
				}
				QBInvRow wr = new QBInvRow(true);
				wr.Items.ItemsSource = items;
				var wbj = wr.FindItem(WFSettings.Instance.QBCountyTax);
				if (wbj != null)
				{
					wr.Items.SelectedItem = wbj;
					wr.Price.Text = "";
					wr.Qty.Text = "";
					IRows.Children.Add(wr);
				}
				QBInvRow nr = new QBInvRow(true);
				nr.Items.ItemsSource = items;
				nr.Tax.ItemsSource = taxs;
				int pn = DefaultData.GetItemLikeName("Parts", items);
				if (pn > -1)
				{
					nr.Items.SelectedIndex = DefaultData.GetQBItem(pn, items);
					nr.Desc.Text = QBDataSngl.Instance.GetLine(pn).LDesc;
					if (nr.Tax.Items.Count > 0)
						nr.Tax.SelectedIndex = 0;
				}
				// Example: taxable 6200 with a Parts price of 3000. Existing Parts lines become
				// 1800, and this new line, added after the tax line, gets 1200.
				nr.Price.Text = SetTaxParts(ix).ToString();
				nr.Qty.Text = "1";
				IRows.Children.Add(nr);
				foreach (QBInvRow n in ltt)
				{
					IRows.Children.Add(n);
				}

			}
		}

		/// <summary>
		/// Sums the amounts of lines whose selected tax code contains "TAX" in any case; unparsable
		/// amounts count as 0.
		/// </summary>
		private double GetTaxSumm()
		{
			double ix = 0;
			foreach (var n in IRows.Children)
			{
				if (n is QBInvRow)
				{
					QBInvRow q = (QBInvRow)n;
					if (q.Tax.SelectedItem != null)
						if (q.Tax.SelectedItem.ToString().ToUpper().Contains("TAX"))
						{
							double.TryParse(q.Amnt.Text, out double dd);
							ix += dd;
						}
				}
			}
			return ix;
		}

		/// <summary>
		/// Returns the price of the last line whose description contains "PARTS", not a sum; 0 if
		/// there is none or it does not parse.
		/// </summary>
		private double GetPartAmnt()
		{
			double am = 0;
			foreach (var q in IRows.Children)
			{
				if (q is QBInvRow)
				{
					QBInvRow nn = (QBInvRow)q;
					if (nn.Desc.Text.ToUpper().Contains("PARTS"))
					{
						double.TryParse(nn.Price.Text, out double dd);
						am = dd;
					}
				}
			}
			return am;
		}

		/// <summary>
		/// Cuts every Parts line by the amount over 5000 and returns that amount. Example: summ
		/// 6200 and a Parts price of 3000 give 1200 over, so Parts lines become 1800 and 1200 is
		/// returned.
		/// </summary>
		private double SetTaxParts(double summ)
		{
			double amPrice = 0;
			summ -= 5000;
			amPrice = GetPartAmnt() - summ;
			foreach (var q in IRows.Children)
			{
				if (q is QBInvRow)
				{
					QBInvRow nn = (QBInvRow)q;
					if (nn.Desc.Text.ToUpper().Contains("PARTS"))
					{
						nn.Price.Text = amPrice.ToString();
						nn.Qty.Text = "1";
					}
				}
			}
			return Math.Abs(summ);
		}

		/// <summary>
		/// Unsubscribes the message handler and disconnects, swallowing any exception from either
		/// step. It does nothing if the connection was never created.
		/// </summary>
		public void Dispose()
		{
			if (qb != null)
			{
				try
				{
					qb.sendMessageBox -= new QBConnect.SendMessageBox(SendMessageBox);
				}
				catch
				{
				}
				try
				{
					qb.disconnectFromQB();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Rebuilds the lines from the case's stored totals.
		/// </summary>
		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			LoadRowsByTotals();
		}

		/// <summary>
		/// Rebuilds the lines from the case details, resetting Add and the non-taxable amounts.
		/// </summary>
		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			LoadRows();
		}

		/// <summary>
		/// Only in case mode. It reapplies the single-tax adjustment when ticked, then refreshes
		/// the totals.
		/// </summary>
		private void CheckOneTax_Checked(object sender, RoutedEventArgs e)
		{
			if (env != null)
			{
				if (CheckOneTax.IsChecked.HasValue)
				{
					if (CheckOneTax.IsChecked.Value)
					{
						CheckTax();
					}
				}
				SetTotal(null);
			}



		}

		/// <summary>
		/// Puts row 9 back to the stored Add and refreshes the totals.
		/// </summary>
		private void CheckOneTax_Unchecked(object sender, RoutedEventArgs e)
		{
			if (env != null)
			{
				CheckTax(true);
				SetTotal(null);
			}
		}

		/// <summary>
		/// The flag blocks this while AddServCost itself is changing the checkbox.
		/// </summary>
		private void SetAddServ_Checked(object sender, RoutedEventArgs e)
		{
			if (isAddServLoaded)
			{
				AddServCost();
			}
		}

		private void SetAddServ_Unchecked(object sender, RoutedEventArgs e)
		{
			if (isAddServLoaded)
			{
				AddServCost(false);
			}
		}
		/// <summary>
		/// False until AddServCost has run once, and false again during each of its updates.
		/// </summary>
		private bool isAddServLoaded = false;
		/// <summary>
		/// Row 9 from the last rebuild; CheckTax changes its price.
		/// </summary>
		private QBInvRow AddCostRow = null;
		/// <summary>
		/// Row 12 from LoadRows, which receives the additional-service amount.
		/// </summary>
		private QBInvRow AddServRow = null;
		private decimal AddServ = 0;
		/// <summary>
		/// Records the selected item name of each generated row under its row number, replacing
		/// earlier entries. It then sorts by number and saves the names joined by commas. Example:
		/// {1:A, 3:C, 2:B} is saved as "A,B,C". A generated row without a selected item throws, and
		/// the catch then skips the save.
		/// </summary>
		private async void SaveQBItems()
		{
			try
			{
				foreach (var q in IRows.Children)
				{
					if (q is QBInvRow)
					{
						QBInvRow nn = (QBInvRow)q;
						if (nn.xTag != null && nn.xTag != "")
						{
							string v = nn.Items.SelectedItem.ToString();
							int.TryParse(nn.xTag.ToString(), out int o);
							if (v != null && v != "")
							{
								if (WFSettings.Instance.QBItemsList.ContainsKey(o))
								{
									WFSettings.Instance.QBItemsList[o] = v;
								}
								else
								{
									WFSettings.Instance.QBItemsList.Add(o, v);
								}
							}
						}
					}
				}

				List<KeyValuePair<int, string>> listKeys = WFSettings.Instance.QBItemsList.ToList();
				listKeys.Sort((x, y) => x.Key.CompareTo(y.Key));
				string[] keys = listKeys.Select(s => s.Value).ToArray();

				string xs = string.Join(",", keys);
				await DataReader.SaveQBItemss(xs);
				await DataReader.SetCompanyParam("qb_items", xs);
			}
			catch
			{

			}
		}
		/// <summary>
		/// Saves the current item choice for each generated row number.
		/// </summary>
		private void Button_Click_3(object sender, RoutedEventArgs e)
		{
			SaveQBItems();
		}
	}
}
