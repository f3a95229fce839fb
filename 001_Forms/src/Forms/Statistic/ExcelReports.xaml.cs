/*
 * WPF control that exports statistics to Excel. The constructor presets a date range. The button
 * handler reads the range and the report type, loads the rows asynchronously through DataReader,
 * and passes them to a builder chosen by that type.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Логика взаимодействия для ExcelReports.xaml
    /// </summary>
    public partial class ExcelReports : UserControl
    {
        public ExcelReports()
        {
            InitializeComponent();
            // The default range runs from one month back to one day ahead, so the current day
            // falls inside it.
            sdate.SelectedDate = DateTime.Now.AddMonths(-1);
            edate.SelectedDate = DateTime.Now.AddDays(1);
        }

        private async void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            // A cleared picker falls back to today at midnight.
            var sd = sdate.SelectedDate.HasValue ? sdate.SelectedDate.Value : DateTime.Today;
            var ed = edate.SelectedDate.HasValue ? edate.SelectedDate.Value : DateTime.Today;
            // The report type is an integer read from the selected item's tag.
            int type = ControlHelper.GetIntTag(Types.SelectedItem);
            var list = await DataReader.GetExclRep(type, sd, ed);
            ProcessExcelReport(type, list);
            SetLoader(0);
        }

        private void ProcessExcelReport(int type, List<object> list)
        {
            try
            {
                // A type outside 2 to 5 matches no case, so no report is built and nothing is
                // shown.
                switch (type)
                {
                    case 2:
                        GetNoteReport(list);
                        break;
                    case 3:
                        GetPostInvReport(list);
                        break;
                    case 4:
                        GetTaxInvReport(list);
                        break;
                    case 5:
                        GetDMEssagesReport(list);
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception from a builder shows its message in a box and is not rethrown.
                WMessageBox.Show(ex.Message, false, false, false);
            }
        }
    }
}
