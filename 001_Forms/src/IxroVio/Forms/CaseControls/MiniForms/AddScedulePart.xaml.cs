using IxroVio.Data;
using IxroVio.Data.DataInfo;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Schedules the part of an estimate line (the case window's part row menu): a case part (WHPart, type 1:
    /// scheduled) from a vendor, expected on a date, and the line marked part_sceduled
    /// </summary>
    public partial class AddScedulePart : Window
    {
        private readonly DetailItem detail;

        public AddScedulePart(DetailItem _detail)
        {
            InitializeComponent();
            detail = _detail;
            PartDesc.Text = detail.line_description + (string.IsNullOrEmpty(detail.oem_number) ? "" : "  " + detail.oem_number);
            Vendor.ItemsSource = SubletVendor.Instance.all_vendor_list.OrderBy(i => i.name).ToList();
            DateUse.SelectedDate = DateTime.Today.AddDays(1);
            Price.Text = (detail.act_price > 0 ? detail.act_price : detail.db_price).ToString("F2", CultureInfo.InvariantCulture);
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            if (!(Vendor.SelectedItem is SubletVendorItem vendor) || DateUse.SelectedDate == null
                || !double.TryParse(Price.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double price))
            {
                Error.Text = "Vendor, date and price needed";
                return;
            }
            var part = new WHPart(detail)
            {
                type = 1,
                vendor_id = vendor.vendor_id,
                date_use = DateUse.SelectedDate.Value,
                price = price,
                net = price,
                comment = Comment.Text,
            };
            part.id = await DataReader.SavePart(part);
            if (part.id == 0)
            {
                Error.Text = "Not saved";
                return;
            }
            DefaultData.Instance.parts_list.Add(part);
            DefaultData.Instance.SetDetParam(detail.envelope_id, detail.db_reference, "part_sceduled", "true");
            DataReader.SetDetParam(detail.envelope_id, detail.db_reference, "part_sceduled", "true");
            DialogResult = true;
        }
    }
}
