/*
 * Builds phone book CSV files and hands files to the operating system shell, either to open them
 * in their associated application or to print them. The export reads each entry of
 * DefaultData.Phones and turns stored vendor and insurance ids into names. It joins the fields
 * with the current culture's list separator and writes the text under the configured folder before
 * opening the file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using IxroVio.Data;
using IxroVio.Data.DataInfo;

namespace IxroVio.Helpers
{
	public partial class PrintClass
	{
		public static async void SendToPrint(string pdfFilePath)
		{
			// Send it to print

			ProcessStartInfo info = new ProcessStartInfo(pdfFilePath);
			// Shell execution lets the "print" verb send the file to whatever application is
			// registered for its type.
			info.UseShellExecute = true;
			info.WindowStyle = ProcessWindowStyle.Hidden;
			info.Verb = "print";
			Process.Start(info);
		}

		public static async void PrintReturn(List<WHInvoiceItem> det_list, SubletVendorItem vendor, WHInvoice inv, string car, bool autoPrint = false, string tmpPath = "")
		{
		}

		public static string path = DefaultData._instance.cFolder + "/PhoneBookTempate.csv";
		public static string pathExp = DefaultData._instance.cFolder + "/PhoneBookExport.csv";
		/// <summary>
		/// Using the culture's list separator lets a spreadsheet opened under the same culture
		/// split the columns.
		/// </summary>
		public static string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
		public static string templateHeader = "Phone" + separator + "Name" + separator + "VendorName" + separator + "Insuarance" + separator + "Comments" + separator + "Email" + separator;

		private static async Task PhoneBook_BtnExportTemplate_Click(string path)
		{
			try
			{
				// Any existing file at this path is replaced with only the header line.
				File.WriteAllText(path, templateHeader);
				Process.Start(new System.Diagnostics.ProcessStartInfo(path)
				{
					UseShellExecute = true
				});
			}
			catch (Exception ex)
			{
			}
		}

		private static async Task PhoneBook_BtnExport_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				File.WriteAllText(pathExp, "");
				StringBuilder sb = new StringBuilder();
				sb.Append(templateHeader + "\r\n");
				foreach (PhoneBook ii in DefaultData.Phones)
				{
					string vend = "";
					if (ii.Data.ContainsKey("Vend"))
					{
						int ins;
						// A missing or non-numeric value leaves the id at 0, which is still passed
						// to the name lookup.
						int.TryParse(ii.Data["Vend"], out ins);
						vend = SubletVendor.Instance.GetVendorName(ins);
					}

					string ins2 = "";
					if (ii.Data.ContainsKey("Ins"))
					{
						int ins;
						int.TryParse(ii.Data["Ins"], out ins);
						ins2 = DefaultData.Instance.GetInsName(ins);
					}

					string comment = "";
					if (ii.Data.ContainsKey("Comment"))
					{
						comment = ii.Data["Comment"];
					}

					string email = "";
					if (ii.Data.ContainsKey("email"))
					{
						email = ii.Data["email"];
					}

					// A key missing from Data leaves its column empty, so every row keeps the same
					// field positions.
					sb.AppendLine(ii.id + separator + ii.phone + separator + ii.name + separator + ii.Type + separator + vend + separator + ins2 + separator + comment + separator + email + separator);
				}

				File.WriteAllText(pathExp, sb.ToString());
				Process.Start(new System.Diagnostics.ProcessStartInfo(pathExp)
				{
					UseShellExecute = true
				});
			}
			catch (Exception ex)
			{
			}
		}
	}
}
