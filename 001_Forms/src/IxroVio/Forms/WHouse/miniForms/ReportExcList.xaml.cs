using IxroVio.Data;
using IxroVio.Data.Reports;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// The shop's report exceptions (how the RO list and reports count a line's cost), read from the server; each
    /// can be deleted
    /// </summary>
    public partial class ReportExcList : Window
    {
        public ReportExcList()
        {
            InitializeComponent();
            Load();
        }

        private async void Load()
        {
            List.Children.Clear();
            foreach (IReportException ex in await DataReader.GetReportExceptions())
            {
                if (!(ex is ReportExceptionItem item))
                    continue;
                var row = new DockPanel { Margin = new Thickness(0, 1, 0, 1) };
                var del = new Button { Content = "Delete", Width = 70, Tag = item };
                del.Click += Del_Click;
                DockPanel.SetDock(del, Dock.Right);
                row.Children.Add(del);
                row.Children.Add(new TextBlock { Text = item.name + " | " + item.description + " | " + item.Type(), VerticalAlignment = VerticalAlignment.Center });
                List.Children.Add(row);
            }
        }

        private async void Del_Click(object sender, RoutedEventArgs e)
        {
            var item = (ReportExceptionItem)((Button)sender).Tag;
            if (Forms.Controls.WMessageBox.Show("Delete the report exception " + item.name + "?", true, true) != IxroVio.Data.DialogResult.OK)
                return;
            await DataReader.SaveReportException(item, true);
            Load();
        }
    }
}
