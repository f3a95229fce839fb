/*
 * Shows one saved estimate as a row: its timestamp to the second, its year, make and model, and
 * its total to two decimals. Any mouse press inside the grid raises the CompareEstimate event with
 * this row's estimate, for the list window to handle, and highlights the row. The highlight colour
 * is also stored in CurrentColor so the window can later reset it.
 */
using IxroVio.Data.EMS;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Логика взаимодействия для EstimateListRow.xaml
    /// </summary>
    public partial class EstimateListRow : UserControl
    {
        public CompareEstimate ems;
        private List<CompareEstimate> est;
        public string CurrentColor = "";
        public EstimateListRow(CompareEstimate _ems, List<CompareEstimate> _est)
        {
            InitializeComponent();
            est = _est;
            ems = _ems;
            Date.Content = ems.Date.ToString("MM/dd/yyyy HH:mm:ss");
            Desc.Content = ems.Year.ToString() + " " + ems.Make + " " + ems.Model;
            Total.Content = ems.Total.ToString("F2");
        }

        /// <summary>
        /// PreviewMouseDown tunnels, so this runs before child elements of the grid see the press,
        /// wherever in the row it lands.
        /// </summary>
        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            WFEventManager.Event(null, Events.CompareEstimate, ems);
            br_main.Background = Extensions.ToBrush("#7B8652");
            CurrentColor = "#7B8652";
        }

        private void grsel_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
