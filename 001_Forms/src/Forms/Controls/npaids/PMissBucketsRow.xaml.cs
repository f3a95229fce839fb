/*
 * Builds a list row that pairs a status id with a displayed name and a check box, read and set
 * through IsChecked.
 */
using System.Windows.Controls;

namespace IxroVio.Forms.Controls.mForms
{
    public partial class PMissBucketsRow : UserControl
    {
        public int status_id { get; set; }
        public PMissBucketsRow(int stat, string name)
        {
            InitializeComponent();
            Desc.Content = name; status_id = stat;
        }
        public bool IsChecked
        {
            get {
                if (CheckRow == null)
                    return false;
                // A check box in the indeterminate (null) state counts as unchecked.
                return CheckRow.IsChecked.HasValue && CheckRow.IsChecked.Value;
            }
            set
            {
                if (CheckRow != null)
                    CheckRow.IsChecked = value;
            }
        }
    }
}
