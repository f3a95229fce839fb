using IxroVio.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// The invoice search's part of the invoice row (SrchInvoiceWindow): attaching the invoice picture
    /// being processed (or a return slip) to the invoice found
    /// </summary>
    public partial class WHInvoiceRow
    {
        /// <summary>
        /// The case whose picture is attached (from the case's pictures): it is first copied to the invoice pictures
        /// </summary>
        public long attach_from_envelope;
        private InvoicePic procPic;
        private Button attachPic;

        /// <summary>
        /// The button that attaches the picture to this invoice (hidden until the search window shows it)
        /// </summary>
        public Button AttachPic
        {
            get
            {
                if (attachPic == null)
                {
                    attachPic = new Button { Content = "Attach", Margin = new Thickness(3, 0, 3, 0), Visibility = Visibility.Collapsed };
                    attachPic.Click += AttachPic_Click;
                    Grid.SetColumn(attachPic, 0);
                    Head.Children.Add(attachPic);
                }
                return attachPic;
            }
        }

        /// <summary>
        /// The picture being processed (an invoice picture or, status 3, a return slip), for this row and the invoice rows under it
        /// </summary>
        public void SetReturnProcess(InvoicePic pic)
        {
            procPic = pic;
            foreach (var r in PartsTable.Children.OfType<WHInvoiceRow>())
                r.SetReturnProcess(pic);
        }

        /// <summary>
        /// The picture becomes one of the invoice's pictures (image_N param); a return slip also marks an
        /// invoice waiting for return (5) as returned (6) and is done (4), an invoice picture is processed (2)
        /// </summary>
        private async void AttachPic_Click(object sender, RoutedEventArgs e)
        {
            if (procPic == null || inv == null)
                return;
            AttachPic.IsEnabled = false;
            if (attach_from_envelope > 0)
                await DataReader.CopyInvPicFromCase(attach_from_envelope, procPic.image);
            int n = inv.Params.Count(p => p.param.StartsWith(InvoiceParamsName.IMAGE + "_"));
            var image = new WHInvoiceParam { invoice_id = inv.id, param = InvoiceParamsName.IMAGE + "_" + n, value = procPic.image };
            await DataReader.SetInvoiceParam(image, inv.envelope_id);
            if (!inv.Params.Any(p => p.param == image.param))
                inv.Params.Add(image);
            bool slip = procPic.status == 3;
            if (slip && inv.GetStatus() == 5)
            {
                await DataReader.SetInvoiceParam(new WHInvoiceParam { invoice_id = inv.id, param = InvoiceParamsName.STATUS, value = "6" }, inv.envelope_id);
                inv.SetStatus(6);
                Stait.Content = GetStatusName(6);
            }
            procPic.status = slip ? 4 : 2;
            if (procPic.id > 0)
            {
                var pic = procPic;
                await Task.Run(() => DataReader.SaveInvoicePic(pic));
            }
            AttachPic.Content = "Attached";
        }
    }
}
