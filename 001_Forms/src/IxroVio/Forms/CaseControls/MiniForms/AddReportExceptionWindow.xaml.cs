using IxroVio.Data;
using IxroVio.Data.Reports;
using IxroVio.Helpers;
using System.Globalization;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Adds a report exception for an estimate line's description (the case window's part row menu): how the
    /// reports count the line's cost (custom net, list, profit percent, paid, labor list or percent)
    /// </summary>
    public partial class AddReportExceptionWindow : Window
    {
        private readonly DetailItem detail;

        public AddReportExceptionWindow(DetailItem _detail)
        {
            InitializeComponent();
            detail = _detail;
            LineDesc.Text = detail.line_description;
            ExcName.Text = detail.line_description;
        }

        // a report line's description (the statistics' case report rows)
        public AddReportExceptionWindow(string line_description) : this(new DetailItem { line_description = line_description })
        {
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            int type = ExcType.SelectedItem.GetIntTag();
            bool percent = type == (int)ReportExceptionType.PROFIT_PERCENT || type == (int)ReportExceptionType.LABOR_PERCENT;
            bool needs_val = type == (int)ReportExceptionType.CUSTOM_NET || percent;
            double.TryParse(Val.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double v);
            if (needs_val && string.IsNullOrWhiteSpace(Val.Text) || string.IsNullOrWhiteSpace(ExcName.Text))
            {
                Error.Text = "Name and value needed";
                return;
            }
            var item = new ReportExceptionItem
            {
                company_id = SessionInfo.Instance.company_id,
                type = type,
                db_ref = detail.db_reference,
                description = detail.line_description,
                name = ExcName.Text.Trim(),
                data = needs_val ? (percent ? "percent=" : "net=") + v.ToString(CultureInfo.InvariantCulture) : "",
            };
            item.ParseData();
            item = await DataReader.SaveReportException(item);
            if (item.id == 0)
            {
                Error.Text = "Not saved";
                return;
            }
            DefaultData.Instance.ReportExceptions.Add(item);
            DialogResult = true;
        }
    }
}
