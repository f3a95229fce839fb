using IxroVio.Data;
using System.Windows.Controls;

namespace IxroVio.Forms.Controls.ZeroLaborException
{
    /// <summary>
    /// A row of ZeroLaborExceptionListWindow: the line description that carries no labor, its operation
    /// and the insurance it holds for (all when ins_id is -1)
    /// </summary>
    public partial class ZeroExceptionRow : UserControl
    {
        public global::IxroVio.Data.ZeroLaborException line;

        public ZeroExceptionRow(global::IxroVio.Data.ZeroLaborException _line)
        {
            InitializeComponent();
            line = _line;
            ExName.Content = line.name;
            ExOperation.Content = line.operation;
            ExInsurance.Content = line.ins_id == -1 ? "ALL" : DefaultData.Instance.GetInsName(line.ins_id);
        }
    }
}
