using IxroVio.Data.PAYROLL;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.WHouse.Items;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Forms.CaseControls
{
    public partial class CaseNewFlow
    {
        /// <summary>
        /// Compare (a payroll row's CompareBtn): the row's item beside the case's other payroll lines of the same
        /// user and labor type, taken together (ComparePayRoll: first item on the right, the rest summed on the left)
        /// </summary>
        private void ComparePayRollRow(PayRollRow row)
        {
            if (!PayRollList.Children.Contains(row))
                return;
            var list = new List<PayRollItem> { row.item };
            list.AddRange(PayRollList.Children.OfType<PayRollRow>()
                .Where(r => r != row && r.item != null && r.item.user_id == row.item.user_id && r.item.labor_type == row.item.labor_type)
                .Select(r => r.item));
            if (list.Count > 1)
                new ComparePayRoll(list).Show();
        }
    }
}
