/*
 * Shows one warehouse material item as a row, with buttons to edit it, delete it, mark it for
 * printing and print QR labels. The constructor fills the labels from the item. For items flagged
 * as parts it also builds an extra info line. Marking and printing share the static
 * MaterialFlow.PrintDic, keyed by item id, so one PDF holds labels for every row marked anywhere.
 * Printing clears the PDF folder, writes each queued entry as a description cell beside a QR code
 * in a two-column A4 table, and opens the file. A converter subtracts a fixed 130 from a width.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;

using iTextSharp.text;
using iTextSharp.text.pdf;

using Newtonsoft.Json;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for WHMaterialRow.xaml
    /// </summary>
    public partial class WHMaterialRow : UserControl
    {
        /// <summary>
        /// When true, the print checkbox and QR button are hidden, and the flag is passed on to the
        /// edit dialog and to the delete save call.
        /// </summary>
        public bool store = false;

        public WHMaterialItem item = new WHMaterialItem();

        public bool isPrint = false;
        string savePath = "";

        /// <summary>
        /// Files in this folder are treated as disposable: each print deletes everything in it
        /// first.
        /// </summary>
        string path = DefaultData.Instance.cFolder + "\\PDFs";

        public WHMaterialRow()
        {
            InitializeComponent();
        }
        public WHMaterialRow(WHMaterialItem _it, bool _store= false)
        {
            InitializeComponent();
            store = _store;
            item = _it;
            Name.Content = item.description;
            Id.Content = item.id;
            Qty.Content = item.qty.ToString("F3");
            Measure.Content = item.measure_type.ToString();
            // Only items whose IS_PART flag is set get the OEM/invoice/user info line; other rows
            // leave AddInfo as defined in XAML.
            item.GetBoolData(WHMaterialItemVars.IS_PART, out bool is_part);
            if (is_part)
            {
                string uname = "";
                item.GetStringData(WHMaterialItemVars.OEM_NUM, out string oem_num);
                item.GetStringData(WHMaterialItemVars.INVOICE_NUM, out string invoice_num);
                item.GetStringData(WHMaterialItemVars.STORE_IN_TXT, out string storeintxt);
                // A user id of 0 or less leaves the user part out, e.g. OEM "A1", invoice "77"
                // gives "OEM:A1 Inv:77".
                item.GetIntData(WHMaterialItemVars.USER_ADD,out int usradd);
                if (usradd>0)
                {
                    uname = DefaultData.Instance.GetNameOfUser(usradd);
                }
                if (usradd > 0)
                {
                    AddInfo.Content = "OEM:" + oem_num + " Inv:" + invoice_num + " User:" + uname;
                }
                else
                {
                    AddInfo.Content = "OEM:" + oem_num + " Inv:" + invoice_num;
                }
                if (!string.IsNullOrEmpty(storeintxt))
                {
                    // The store-in text is appended in brackets, e.g. "OEM:A1 Inv:77 [Shelf 3]".
                    AddInfo.Content = AddInfo.Content?.ToString() + " [" + storeintxt + "]";
                }
            }
            if (store)
            {
                CheckBox.Visibility = Visibility.Collapsed;
                QrBtn.Visibility = Visibility.Collapsed;
            }

            EditBtn.Visibility = Visibility.Visible;
        }
        private void EditBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AddWHMaterialItem cl = new AddWHMaterialItem(item, store);
            cl.ShowDialog();
        }

        private void QR_MouseDown(object sender, MouseButtonEventArgs e)
        {
            #region Print      
            try
            {
                if (!Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                string[] files = System.IO.Directory.GetFiles(path);
                foreach (string file in files)
                {
                    try
                    {
                        // PDFs still locked by a viewer throw IOException and are skipped, so one
                        // open file does not stop the print.
                        File.Delete(file);
                    }
                    catch (IOException)
                    {
                        // file still open elsewhere; it is removed on a later print
                    }
                }
                // Clicking QR also queues this item below, so the checkbox visual is shown to
                // match PrintDic.
                if (EstGal.Visibility == Visibility.Hidden)
                {
                    EstGal.Visibility = Visibility.Visible;
                }

                List<Bitmap> printlist = new List<Bitmap>();

                // Keyed by id, so repeated clicks never add the same item twice.
                if (!MaterialFlow.PrintDic.ContainsKey(item.id))
                {
                    MaterialFlow.PrintDic.Add(item.id, item.description);
                }

                foreach (var pr in MaterialFlow.PrintDic)
                {
                    // The QR payload is the JSON of id and description, e.g.
                    // {"id":5,"desc":"Bolt"}.
                    var dt = new { id = pr.Key, desc = pr.Value };
                    Bitmap bit = QRHelper.GetQRCode(JsonConvert.SerializeObject(dt));
                    // Tag carries the description to the table loop, which prints it beside the
                    // code.
                    bit.Tag = dt.desc;
                    printlist.Add(bit);
                }

                Document doc = new Document(PageSize.A4);
                // A fresh GUID name avoids clashing with older PDFs that could not be deleted.
                savePath = path + "\\" + Guid.NewGuid().ToString() + ".pdf";

                PdfWriter.GetInstance(doc, new FileStream(savePath, FileMode.Create));

                doc.Open();

                // Two columns, so each queued item fills one table row: description, then QR
                // image.
                PdfPTable pdfPTable = new PdfPTable(2);
                PdfPCell cell;
                iTextSharp.text.Font wfont = FontFactory.GetFont("Arial", 16, iTextSharp.text.Font.BOLD, BaseColor.Black);
                foreach (var prit in printlist)
                {
                    // iTextSharp takes raw image bytes, so the Bitmap is converted through
                    // ImageConverter first.
                    iTextSharp.text.Image qrImg = iTextSharp.text.Image.GetInstance((byte[])new ImageConverter().ConvertTo(prit, typeof(byte[])));
                    pdfPTable.HorizontalAlignment = 1;
                    cell = new PdfPCell();
                    PdfPCell pdfCell = new PdfPCell();
                    pdfCell.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                    pdfCell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                    pdfCell.Phrase = new Phrase(prit.Tag.ToString(), wfont);
                    pdfPTable.AddCell(pdfCell);
                    pdfPTable.AddCell(qrImg);

                }
                doc.Add(pdfPTable);
                doc.Close();

                // UseShellExecute opens the PDF in whatever program the system associates with
                // .pdf.
                using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                {
                    process.StartInfo.FileName = savePath;
                    process.StartInfo.UseShellExecute = true;
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                // savePath is still empty if the failure happened before the file name was chosen.
                WMessageBox.Show(savePath+" "+ex.Message, false, false, false);
            }
            #endregion
        }

        private async void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var result = WMessageBox.Show("are you sure want to delete " + item.description + "?", true, true, "YES", "NO", false);
            if (result == DialogResult.OK)
            {

                // The save is awaited before the item is dropped from DefaultData and the row is
                // removed from its parent.
                var rr = await DataReader.SaveWHMaterials(item, store, true);
                DefaultData.Instance.DelWhParts(item);
                ControlHelper.RemoveFromParent(this);
            }

        }

        private void EstssCheckChange(object sender, MouseButtonEventArgs e)
        {
            SetChGal(1);
        }
        /// <summary>
        /// Toggles a selection grid; only x = 1 maps to EstGal, and other values do nothing. Hiding
        /// clears isPrint and removes the item from PrintDic, showing sets it and adds it.
        /// </summary>
        private void SetChGal(int x)
        {
            Grid uc = null;
            switch (x)
            {
                case 1:
                    uc = EstGal;
                    break;
            }
            if (uc != null&&uc.Visibility == Visibility.Visible)
            {
                uc.Visibility = Visibility.Hidden;
                isPrint = false;
                if (MaterialFlow.PrintDic.ContainsKey(item.id))
                {
                    MaterialFlow.PrintDic.Remove(item.id);
                }
            }
            else if (uc != null)
            {
                uc.Visibility = Visibility.Visible;
                isPrint = true;
                if (!MaterialFlow.PrintDic.ContainsKey(item.id))
                {
                    MaterialFlow.PrintDic.Add(item.id, item.description);
                }
            }
        }

    }
    /// <summary>
    /// Returns the bound value minus 130, e.g. 500 becomes 370; the value must be a boxed double or
    /// the cast throws. It is one-way only, since ConvertBack throws.
    /// </summary>
    public class WHMHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var w = (double)value;
            return w - 130;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
