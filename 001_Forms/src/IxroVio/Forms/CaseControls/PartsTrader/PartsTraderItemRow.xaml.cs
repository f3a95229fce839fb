/*
 * Shows one procurement record as a header (date, vendor, document type, status) above a list of
 * its parts. Clicking the header shows or hides that list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data.PartsTrader;

namespace IxroVio.Forms.CaseControls.PartsTrader
{
    /// <summary>
    /// Interaction logic for PartsTraderItemRow.xaml
    /// </summary>
    public partial class PartsTraderItemRow : UserControl
    {
        public PartsTraderItemRow()
        {
            InitializeComponent();
        }

        public PartsTraderItemRow(ProcurementInfo item)
        {
            InitializeComponent();
            this.Date.Text = item.ResponseDateTime.ToString();
            this.Vendor.Text = item.Suplier.CompanyName;
            this.DType.Text = item.ProcurementDocType;
            this.Status.Text = item.ProcurementStatusCode;
            // One PTItemPartRow is added per part, in the order the parts are listed.
            foreach (ProcurementPart part in item.Parts)
            {
                PTItemPartRow itemRow = new PTItemPartRow(part);
                this.PartsList.Children.Add(itemRow);
            }
        }

        private void StackPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A height of 0 means the list is collapsed. Setting NaN gives WPF's automatic height,
            // so the grid sizes to its rows again. Each press flips between the two states.
            if (PartsGrid.Height == 0)
            {
                this.PartsGrid.Height = Double.NaN;
            }
            else
            {
                this.PartsGrid.Height = 0;
            }
            
        }
    }
}
