/*
 * Shows supplier invoices grouped into one row per vendor, with a vendor picker, a date-range
 * filter and a payer filter, and can copy the rows to a new Excel workbook. LoadByDate reads
 * invoices and statement rows, keeps the invoices in `list`, and rebuilds both the grid and the
 * vendor picker. LoadByWHPay reapplies the filters to `list` without reading again.
 * SetVendorsFilter runs after both to hide rows for other vendors and to total the visible ones.
 * `Loaded` stays false until the constructor ends, so selection events fired while the controls
 * are being set up do not start a load.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Forms.WHouse.miniForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
namespace IxroVio.Forms.WHouse {
	public partial class WHInvoiceFlow {
		EvenManager.WFEventManager _event = EvenManager.WFEventManager.Instance;
		/// <summary>
		/// 99 means no payer filter; any other value keeps only invoices whose "who_pay" equals it.
		/// </summary>
		private int who_pay = 99;
		bool Loaded = false;
		/// <summary>
		/// A separate set of Labels from the ones in Vendors.Items. FltrVendor_TextChanged rebuilds
		/// the picker from this list, so typed filters can narrow it and widen it again.
		/// </summary>
		List<Label> allVendors = new List<Label>();

		public WHInvoiceFlow() {
			InitializeComponent();
			SetChooseVar();
			_event.RiseAction += RiseAction;
			// Setting sdate fires sdate_SelectedDateChanged, which moves edate to that month's
			// end. Setdates then sets edate to today, so today is the end date that remains.
			Setdates();
			Loaded = true;
		}
		private void RiseAction(object sender, Events ev, object data) {

		}

		private void SetChooseVar() {
			Stat.Items.Add(new Label {
				Content = "Invoice Date",
				Foreground = "#FFF".ToBrush(),
				Tag = 1
			});
			Stat.Items.Add(new Label {
				Content = "Shipping Date",
				Foreground = "#FFF".ToBrush(),
				Tag = 2
			});
			// This can fire Stat_SelectionChanged, but LoadByDate returns at once because Loaded
			// is still false here.
			Stat.SelectedIndex = 0;
		}
		List<WHInvoice> list = new List<WHInvoice>();
		public async void Load() {
			SetLoader(1);
			var invoices = await DataReader.ReadAllInvoices();

			var di = Helpers.Helpers.GetInvoiceDictionary(invoices);
			di = Helpers.Helpers.ParseInvVendorsByName(SubletVendor.Instance.all_vendor_list, di);
			foreach (var i in di) {
				var name = SubletVendor.Instance.GetVendorName(i.Key);
				DTable.Children.Add(new WHInvoiceRow(i.Key, name, i.Value, false));
			}

			SetLoader(0);
		}

		/// <summary>
		/// A null SelectedDate makes `.Value` throw, which is caught, so the fallback is returned:
		/// today moved forward by today's day of month. On the 20th of March that is April 9.
		/// </summary>
		public DateTime GetDatePick(DatePicker p) {
			var dt = DateTime.Today;
			var date = dt.AddDays(DateTime.Today.Day);
			try {
				date = p.SelectedDate.Value;
			} catch { }
			return date;
		}

		public async void LoadByDate() {
			if (!Loaded) return;
			SetLoader(1);
			await SetVendors();
			DateTime dts = GetDatePick(sdate);
			DateTime dte = GetDatePick(edate);

			DTable.Children.Clear();

			List<WHInvoice> invs = new List<WHInvoice>();
			// The result is kept in `list` so that LoadByWHPay can filter it again without another
			// read.
			list = await DataReader.ReadAllInvoices(dts, dte);
			// Statement rows span 48 months back to 12 months ahead, whatever range is picked.
			// Each vendor row checks itself against them.
			var rows = await DataReader.GetWHStaitment(0, DateHelper.GetUnixTime(DateTime.Today.AddMonths(-48)), DateHelper.GetUnixTime(DateTime.Today.AddMonths(12)));
			if (Stat.SelectedIndex == 0) { // inv date
				// Status 5 invoices are always kept, whatever their date. Stat index 0 filters on
				// the invoice date and index 1 on the shipping date.
				invs = list.Where(i => i.GetStatus() == 5 || InDates(i.date_invoice, dts, dte)).ToList();
			} else { // dates shipped
				invs = list.Where(i => i.GetStatus() == 5 || InDates(i.date_shipped, dts, dte)).ToList();
			}
			if (who_pay != 99) invs = invs.Where(xi => xi.GetIntPar("who_pay") == who_pay).ToList();
			var di = Helpers.Helpers.GetInvoiceDictionary(invs);
			di = Helpers.Helpers.ParseInvVendorsByName(SubletVendor.Instance.all_vendor_list, di);
			foreach (var i in di) {
				var name = SubletVendor.Instance.GetVendorName(i.Key);
				var inv_r = new WHInvoiceRow(i.Key, name, i.Value, false);
				inv_r.CheckStait(rows);
				DTable.Children.Add(inv_r);
			}
			// Applies the picker's current vendor and refreshes the total. SetVendors reset the
			// picker to "All Vendors" above, so all rows show here.
			SetVendorsFilter();
			SetLoader(0);
		}

		/// <summary>
		/// Unlike LoadByDate, this has no Loaded guard and no loader. It filters only the cached
		/// `list`, so it shows nothing until LoadByDate has run.
		/// </summary>
		public async void LoadByWHPay() {
			DTable.Children.Clear();
			DateTime dts = GetDatePick(sdate);
			DateTime dte = GetDatePick(edate);
			List<WHInvoice> invs = new List<WHInvoice>();
			if (Stat.SelectedIndex == 0) { // inv date
				invs = list.Where(i => i.GetStatus() == 5 || InDates(i.date_invoice, dts, dte)).ToList();
			} else { // dates shipped
				invs = list.Where(i => i.GetStatus() == 5 || InDates(i.date_shipped, dts, dte)).ToList();
			}
			if (who_pay != 99) invs = invs.Where(xi => xi.GetIntPar("who_pay") == who_pay).ToList();
			var rows = await DataReader.GetWHStaitment(0, DateHelper.GetUnixTime(DateTime.Today.AddMonths(-48)), DateHelper.GetUnixTime(DateTime.Today.AddMonths(12)));
			var di = Helpers.Helpers.GetInvoiceDictionary(invs);
			di = Helpers.Helpers.ParseInvVendorsByName(SubletVendor.Instance.all_vendor_list, di);
			foreach (var i in di) {
				var name = SubletVendor.Instance.GetVendorName(i.Key);
				var inv_r = new WHInvoiceRow(i.Key, name, i.Value, false);
				inv_r.CheckStait(rows);
				DTable.Children.Add(inv_r);
			}
			SetVendorsFilter();
		}

		/// <summary>
		/// Drops the time of day before comparing, and both ends count. An invoice at 15:30 on the
		/// end date matches an end date of midnight that day.
		/// </summary>
		private bool InDates(DateTime d, DateTime dts, DateTime dte) {
			try {
				d = d.AddHours(-d.Hour);
				d = d.AddMinutes(-d.Minute);
				d = d.AddSeconds(-d.Second);
				d = d.AddMilliseconds(-d.Millisecond);
				if (d >= dts && d <= dte)
					return true;
				return false;
			} catch {
				return false;
			}
		}


		public void SetVendorsFilter() {
			decimal total = 0;
			// -1 means show every vendor. It is also kept when nothing is selected, for example
			// just after the picker's items are cleared.
			int filter_vendor = -1;
			var cv = Vendors.SelectedItem;
			if (cv is Label) {
				var v = (Label)cv;
				if (v.Tag is SubletVendorItem) {
					filter_vendor = ((SubletVendorItem)v.Tag).vendor_id;
				}
			}
			foreach (var c in DTable.Children)
				if (c is WHInvoiceRow) {
					var e = (WHInvoiceRow)c;
					if (e.vendor == filter_vendor || filter_vendor < 0) {
						e.Visibility = Visibility.Visible;
						double ftotal;
						// Only visible rows add to the total. The second total from GetTotal is
						// discarded.
						total += e.GetTotal(out ftotal);
					} else {
						e.Visibility = Visibility.Collapsed;
					}
				}
			ITotal.Text = total.ToString("F2");
		}


		private void Setdates() {
			// Sets the first day of the previous month. On March 20, AddDays(-19) gives March 1
			// and AddMonths(-1) gives February 1.
			sdate.SelectedDate = DateTime.Today.AddDays(-DateTime.Today.Day + 1).AddMonths(-1);
			edate.SelectedDate = DateTime.Today;
		}
		private async Task<bool> SetVendors() {
			// Each awaited dispatcher operation adds one matching Label to the picker and one to
			// allVendors, keeping the two in the same order.
			await Dispatcher.BeginInvoke(new Action(() => {
				Vendors.Items.Clear();
				allVendors.Clear();
				Vendors.Items.Add(new Label {
					Content = "All Vendors",
					Foreground = "#FFF".ToBrush(),
					Tag = new SubletVendorItem {
						vendor_id = -1
					}
				});
				allVendors.Add(new Label {
					Content = "All Vendors",
					Foreground = "#FFF".ToBrush(),
					Tag = new SubletVendorItem {
						vendor_id = -1
					}
				});
			}));
			await Dispatcher.BeginInvoke(new Action(() => {
				Vendors.Items.Add(new Label {
					Content = "No Vendor",
					Foreground = "#FFF".ToBrush(),
					Tag = new SubletVendorItem { }
				});
				allVendors.Add(new Label {
					Content = "No Vendor",
					Foreground = "#FFF".ToBrush(),
					Tag = new SubletVendorItem { }
				});
			}));
			// Selects "All Vendors", which was added first.
			Vendors.SelectedIndex = 0;

			await DataReader.GetSubletVendors();
			// Vendors are added to the picker sorted by name, after the two fixed entries.
			var srt = SubletVendor.Instance.all_vendor_list.OrderBy(i => i.name).ToList();
			foreach (var s in srt) {
				await Dispatcher.BeginInvoke(new Action(() => {
					Vendors.Items.Add(new Label {
						Content = s.name,
						Foreground = "#FFF".ToBrush(),
						Tag = s
					});
					allVendors.Add(new Label {
						Content = s.name,
						Foreground = "#FFF".ToBrush(),
						Tag = s
					});
				}));
			}
			return true;
		}

		/// <summary>
		/// 1 puts a new Loader control in the Loader panel and any other value empties it. The
		/// worker thread only queues the change and ends, so the UI thread carries it out when it
		/// next processes its dispatcher queue.
		/// </summary>
		public void SetLoader(int x) {
			if (x == 1) {
				var tr = new System.Threading.Thread(new System.Threading.ThreadStart(() => {
					Dispatcher.BeginInvoke(new Action(() => {
						Loader.Children.Clear();
						var l = new IxroVio.Forms.Controls.Loader();
						Loader.Children.Add(l);
					}));
				}));
				tr.Start();
				tr.Join();
			} else {
				var tr = new System.Threading.Thread(new System.Threading.ThreadStart(() => {
					Dispatcher.BeginInvoke(new Action(() => {
						Loader.Children.Clear();
					}));
				}));
				tr.Start();
				tr.Join();
			}
		}

		private async void ExcelBtn_Click(object sender, RoutedEventArgs e) {
			SetLoader(1);
			try {
				var APP = await Task.Run(() => new Microsoft.Office.Interop.Excel.Application());
				var WB = await Task.Run(() => APP.Workbooks.Add(1));
				dynamic a = await Task.Run(() => (Microsoft.Office.Interop.Excel.Worksheet)WB.Worksheets.Add());

				a.Name = "Vendor Invoices";

				a.Columns[1].ColumnWidth = 20;
				// Headers go in row 2, columns 1 to 8. Every column is set to width 30, which
				// replaces the width of 20 given to column 1 above.
				for (int c = 1; c < 9; c++) {
					string head = "";
					switch (c) {
						case 1: head = "Invoice#"; break;
						case 2: head = "Date"; break;
						case 3: head = "RO#"; break;
						case 4: head = "Profit Center"; break;
						case 5: head = "PC AMount"; break;
						case 6: head = "Invoice Amnt"; break;
						case 7: head = "Waiting for return"; break;
						case 8: head = "Who pay"; break;
					}

					// In this method Cells[x][y] is used as column x, row y. The colouring below
					// uses Cells[row, column].
					a.Cells[c][2].EntireRow.Font.Bold = true;
					a.Cells[c][2].Style.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
					a.Columns[c].ColumnWidth = 30;
					a.Cells[c][2] = head;
				}
				int i = 3;

				foreach (var c in DTable.Children) {
					if (c is WHInvoiceRow) {
						var row = (WHInvoiceRow)c;
						// Rows hidden by the vendor filter are skipped before `i` is advanced, so
						// they leave no blank line.
						if (row.Visibility != Visibility.Visible) continue;
						a.Cells[1][i] = "Vendor: " + row.Date.Content?.ToString() + "\r\n";
						a.Cells[1][i].EntireRow.Font.Bold = true;
						i++;
						decimal total = 0;
						decimal tcredit = 0;
						foreach (WHInvoiceRow datarow in row.PartsTable.Children) {
                            decimal this_total = datarow.inv.total;
                            var status = datarow.inv.GetStatus();
                            // Status 6 and 7 invoices are made negative. A total of 120 counts as
                            // -120.
                            if(status == 6 || status == 7) {
                                if(this_total > 0) {
                                    this_total = 0 - this_total;
                                }
                            }
                            // Status 5 amounts go into tcredit instead of the vendor total. They
                            // are written as negatives in column 7, "Waiting for return", and
                            // their columns 1 to 7 are coloured orange-red.
                            if(status != 5) {
                                total += this_total;
                            } else {
                                tcredit += this_total;
                            }
							a.Cells[8][i] = datarow.WHPay.Content.ToString() + "\r\n";
							a.Cells[1][i] = datarow.inv.inv_no + " " + datarow.WHPay.Content.ToString() + "\r\n";
							a.Cells[2][i] = datarow.inv.date_invoice.ToString("MM/dd/yyyy") + "\r\n";
							a.Cells[3][i] = datarow.inv.ro_num + "\r\n";
							a.Cells[4][i] = "\r\n";
                            if (status == 5) {
                                a.Cells[7][i] = 0 - Math.Abs(this_total);
							} else {
								a.Cells[6][i] = this_total;
							}
                            if (status == 5) {
                                for (int f = 1; f < 8; f++) {
                                    a.Cells[i, f].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.OrangeRed);
                                }
                            }
							a.Cells[7][i].NumberFormat = "##.00";
							a.Cells[6][i].NumberFormat = "##.00";
							i++;
						}
						// Vendor summary row: the signed total in column 6 and the credit as a
						// negative in column 7. The `i++` after the block leaves a blank row
						// before the next vendor.
						a.Cells[5][i] = "Vendor Total \r\n";
						a.Cells[6][i] = total;
						a.Cells[6][i].NumberFormat = "##.00";
						a.Cells[7][i] = 0 - Math.Abs(tcredit);
						a.Cells[7][i].NumberFormat = "##.00";
						a.Cells[5][i].EntireRow.Font.Bold = true;
					}
					i++;
				}
				// The workbook is left open for the user rather than saved. Any failure is shown
				// in a message box, and the loader is cleared in both cases.
				APP.Visible = true;
				APP.UserControl = true;
			} catch (Exception ex) {
				WMessageBox.Show("Excel Error \r\n" + ex.Message, true, false, false);

			}

			SetLoader(0);

		}

		private void Stat_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			LoadByDate();
		}

		private void sdate_SelectedDateChanged(object sender, SelectionChangedEventArgs e) {
			if (sdate.SelectedDate.HasValue) {
				// Changing the start date moves the end date to the end of that month. It does not
				// reload the grid.
				edate.SelectedDate = DateHelper.GetEndOfMunth(sdate.SelectedDate.Value);
			}
		}
		private void edate_SelectedDateChanged(object sender, SelectionChangedEventArgs e) {

		}
		private void Vendors_SelectionChanged(object sender, SelectionChangedEventArgs e) {

			SetVendorsFilter();
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
			// The null check makes a second Unloaded event a no-op instead of unsubscribing again.
			if (_event != null) {
				_event.RiseAction -= RiseAction;
				_event = null;
			}
		}
		
		private void FltrVendor_TextChanged(object sender, TextChangedEventArgs e) {
			// Clearing the items removes the selection and fires Vendors_SelectionChanged. With
			// nothing selected, every row becomes visible.
			Vendors.Items.Clear();
			Vendors.IsDropDownOpen = true;
			var ft = allVendors;
			if (!string.IsNullOrEmpty(FltrVendor.Text)) {
				// Case-insensitive substring match after trimming both sides. An empty filter puts
				// back all of allVendors.
				ft = allVendors.Where(i => i.Content.ToString().ToUpper().Trim().Contains(FltrVendor.Text.ToUpper().Trim())).ToList();
			}
			foreach (var c in ft.OrderBy(i => i.Content))
				Vendors.Items.Add(c);
		}

		private void Load_Click(object sender, RoutedEventArgs e) {
			LoadByDate();
		}
		private void addWPay_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// who_pay is updated even before Loaded is set, so the filter is in place for the
			// first load.
			who_pay = GetComboBox(WHPayCombo);
			if (!Loaded) return;
			LoadByWHPay();
		}

		/// <summary>
		/// Returns the selected Label's Tag as an int. It returns 0 when the item is not a Label,
		/// the Tag does not parse, or reading it throws.
		/// </summary>
		private int GetComboBox(ComboBox com) {
			int ret = 0;
			try {
				var it = com.SelectedItem;
				if (it is Label) {
					int.TryParse(((Label)it).Tag.ToString(), out int x);
					ret = x;
				}
			} catch {

			}
			return ret;
		}

		private void AddBtn_Click(object sender, RoutedEventArgs e) {
			List<int> mass_vendors = new List<int>();
			foreach (var c in DTable.Children)
				if (c is WHInvoiceRow) {
					var e1 = (WHInvoiceRow)c;
					// The test is the checkbox's visibility, not the row's, so a checked row
					// hidden by the vendor filter is still collected.
					if (e1.CheckRow.Visibility == Visibility.Visible)
						if (e1.CheckRow.IsChecked.HasValue)
							if (e1.CheckRow.IsChecked.Value)
								mass_vendors.Add(e1.vendor);
				}
			var ms = new WHStaitmentWindow();
			ms.DFrom.SelectedDate = sdate.SelectedDate;
			ms.Dto.SelectedDate = edate.SelectedDate;
			// When any vendor is checked, the statement window gets the list and its single-vendor
			// picker is hidden. Otherwise the window opens with only the date range.
			if (mass_vendors.Count > 0) {
				ms.mass_vendors = mass_vendors;
				ms.Vendor.Visibility = Visibility.Collapsed;
				ms.ShowMassVendors();
			}
			ms.ShowDialog();
		}

		private void CheckBox_Checked(object sender, RoutedEventArgs e) {
			SetCheck(true);
		}

		private void CheckBox_Unchecked(object sender, RoutedEventArgs e) {
			SetCheck(false);
		}
		private void SetCheck(bool v) {
			foreach (var c in DTable.Children)
				if (c is WHInvoiceRow) {
					var e = (WHInvoiceRow)c;
					// Rows hidden by the vendor filter keep their check state.
					if (e.Visibility == Visibility.Visible)
						e.CheckRow.IsChecked = v;
				}
		}
	}
}
