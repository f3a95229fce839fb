using IxroVio.Data;
using IxroVio.Forms.CaseControls;
using IxroVio.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms
{
    /// <summary>
    /// The board's DFR bar (WFSettings.DFRView): this week's DFR hours (DataReader.GetDFRReportForUsers) in a
    /// DFRPanel under the columns; a click on it (DFRPanel.Border_MouseDown) shows it whole or only its first line
    /// </summary>
    public partial class WFlow
    {
        private DFRPanel dfr;

        partial void AddDFR(Grid root)
        {
            if (!WFSettings.Instance.DFRView)
                return;
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            dfr = new DFRPanel();
            Grid.SetRow(dfr, root.RowDefinitions.Count - 1);
            root.Children.Add(dfr);
            FillDFR();
        }

        /// <summary>
        /// Goal: all hours of the week's DFR; green: its done part (1), orange (2), rest (3); the time line: how much
        /// of the DFR week has gone; WIP: the cases of the orange and rest parts
        /// </summary>
        private async void FillDFR()
        {
            var parts = await DataReader.GetDFRReportForUsers();
            double hours(int part) => parts.TryGetValue(part, out var l) ? l.Sum(i => i.hours) : 0;
            double green = hours(1), orange = hours(2), rest = hours(3);
            DateHelper.GetDFRCycleDates(1, 6, out DateTime start, out DateTime end, out int days);
            double time = Math.Min(100, Math.Max(0, (DateTime.Now - start).TotalSeconds / (end - start).TotalSeconds * 100));
            int wip = parts.Where(p => p.Key != 1).SelectMany(p => p.Value).Select(i => i.env_id).Distinct().Count();
            dfr.Update(green + orange + rest, green, orange, rest, time, wip, 0, 0);
        }

        /// <summary>
        /// Shows the DFR panel whole or only its first line (the done hours against the goal)
        /// </summary>
        public void ShowHideDFR()
        {
            if (dfr == null)
                return;
            dfr.MaxHeight = double.IsInfinity(dfr.MaxHeight) ? 70 : double.PositiveInfinity;
        }
    }
}
