/*
 * Searches warehouse invoices by the trimmed text in Srch, groups the results by vendor id and
 * shows one WHInvoiceRow per vendor in DTable. A loader control is placed in the Loader panel
 * before the search and removed afterwards; pressing Enter in the box starts the same search as
 * the button.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse {
	/// <summary>
	/// Логика взаимодействия для SrchInvFlow.xaml
	/// </summary>
	public partial class SrchInvFlow : UserControl {
		public SrchInvFlow() {
			InitializeComponent();
		}
		/// <summary>
		/// 1 shows the loader and any other value clears it; each branch's worker thread only
		/// queues the change on the UI dispatcher, so the panel updates once that queue runs.
		/// </summary>
		public void SetLoader(int x) {
			if (x == 1) {
				System.Threading.Thread newThread = new System.Threading.Thread(() => {
					App.Current.Dispatcher.BeginInvoke((Action)(() => {
						Loader.Children.Clear();
						Forms.Controls.Loader ldr = new Forms.Controls.Loader();
						Loader.Children.Add(ldr);
					}));
				});
				newThread.Start();
				newThread.Join();
			} else {
				System.Threading.Thread newThread = new System.Threading.Thread(() => {
					App.Current.Dispatcher.BeginInvoke((Action)(() => {
						Loader.Children.Clear();
					}));
				});
				newThread.Start();
				newThread.Join();
			}
		}
		private async void SearchBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
			SetLoader(1);
			try {
				DTable.Children.Clear();
				string srch = Srch.Text.Trim();
				// The trimmed text is reused below to filter the nested rows.
				List<WHInvoice> invs = await DataReader.SearchInvoices(srch);
				// Invoices with vendor ids 3, 5, 3 give two groups: 3 with two invoices and 5 with
				// one.
				var grouped = new Dictionary<int, List<WHInvoice>>();
				foreach(WHInvoice inv in invs) {
					if (!grouped.ContainsKey(inv.vendor_id)) grouped.Add(inv.vendor_id, new List<WHInvoice>());
					grouped[inv.vendor_id].Add(inv);
				}
				foreach(var kvp in grouped) {
					string vendor = SubletVendor.Instance.GetVendorName(kvp.Key);
					var wir = new WHInvoiceRow(kvp.Key, vendor, kvp.Value, true);
					// Only children that are WHInvoiceRow get the search text applied; any other
					// children are skipped.
					foreach(var z in wir.PartsTable.Children) {
						if(z is WHInvoiceRow) {
							((WHInvoiceRow)z).SetListInvSrch(((WHInvoiceRow)z).inv.Items, true, srch);
							((WHInvoiceRow)z).SearchInv(srch, false);
						}
					}
					DTable.Children.Add(wir);
				}
			} catch { }
			SetLoader(0);
		}

		private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {

		}

		private void Srch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			// Both arguments are passed as null, which is acceptable because the handler never
			// reads them.
			if(e.Key == System.Windows.Input.Key.Return) SearchBtn_Click(null, null);
		}
	}
}
