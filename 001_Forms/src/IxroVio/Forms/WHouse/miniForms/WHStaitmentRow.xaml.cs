using IxroVio.Data;
using IxroVio.Helpers;
using System.Windows;
using DataInfo = IxroVio.Data.DataInfo;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Interaction logic for WHStaitmentRow.xaml
    /// </summary>
    public partial class WHStaitmentRow
    {
        WHStaitment st;
        public WHStaitmentRow(WHStaitment st)
        {
            InitializeComponent();
            this.st = st;
            // The Unix date fields are turned into strings and then parsed back by DateHelper. The
            // same label text is rebuilt after editing, so both places must change together.
            Dates.Content = DateHelper.DateTimeGEtDateFromUnix(st.date_from.ToString()).ToString("MM/dd/yyyy") + " - " + DateHelper.DateTimeGEtDateFromUnix(st.date_to.ToString()).ToString("MM/dd/yyyy") + " " + DataInfo.SubletVendor.Instance.GetVendorName(st.vendor_id);
            User.Content = DefaultData.Instance.GetNameOfUser(st.user_id);
            // Status 0 shows as Locked, and any other value shows as Open.
            Status.Content = st.status == 0 ? "Locked" : "Open";
        }

        private void EditBTN_Click(object sender, RoutedEventArgs e)
        {
            WHStaitmentWindow win = new WHStaitmentWindow(st);
            win.ShowDialog();
            // After the dialog closes, the row takes back whatever statement the window holds and
            // redraws the same three labels.
            st = win.st;
            Dates.Content = DateHelper.DateTimeGEtDateFromUnix(st.date_from.ToString()).ToString("MM/dd/yyyy") + " - " + DateHelper.DateTimeGEtDateFromUnix(st.date_to.ToString()).ToString("MM/dd/yyyy") + " " + DataInfo.SubletVendor.Instance.GetVendorName(st.vendor_id);
            User.Content = DefaultData.Instance.GetNameOfUser(st.user_id);
            Status.Content = st.status == 0 ? "Locked" : "Open";
        }

        private void DelBTN_Click(object sender, RoutedEventArgs e)
        {
            if (Controls.WMessageBox.Show("Are you sure want to delete staitment?", true, true, false) == DialogResult.OK)
            {
                // The true argument marks this save as a delete. The row removes itself from its
                // parent only after the user confirms with OK.
                DataReader.SaveWHStaitment(st, true);
                ControlHelper.RemoveFromParent(this);
            }
        }
    }
}
