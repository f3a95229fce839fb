/*
 * Builds one display row for a work-order detail item, showing its description, hours and
 * operation type on a background taken from the given color string. Hours come from mod_db_hours
 * when it is positive and from db_hours otherwise, and a "custom_hours" parameter, when
 * GetDoubleParam reports it, replaces either.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;

namespace IxroVio.Forms.CaseControls.MiniForms {
	/// <summary>
	/// Interaction logic for CaseFlowWorkOrderRow.xaml
	/// </summary>
	public partial class CaseFlowWorkOrderRow : ContentControl
	{
		public CaseFlowWorkOrderRow()
		{
			this.InitializeComponent();
		}
		public CaseFlowWorkOrderRow(DetailItem d, string color)
		{
			this.InitializeComponent();
			double customHours;
			bool cust = d.GetDoubleParam("custom_hours", out customHours);
			this.mRow.Background= color.ToBrushColor();
			this.Desc.Content = d.line_description;
			this.Hours.Content = d.mod_db_hours > 0m ? d.mod_db_hours.ToString("F2") : d.db_hours.ToString("F2");
			if (cust)
			{
				this.Hours.Content = customHours.ToString("F2");
			}
			// The label stays empty when no operation type in DefaultData has a code equal to the
			// item's operation_type.
			OperationTypes operType = DefaultData.Instance.OperationTypes.FirstOrDefault((OperationTypes i) => i.code == d.operation_type);
			if (operType != null)
			{
				this.Oper.Content = operType.description;
			}
		}
	}
}
