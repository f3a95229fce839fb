using IxroVio.Data;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Copies the owner, vehicle and/or claim of a case dropped on the case window onto the window's case (a case edit)
    /// </summary>
    public partial class CopyCaseData : Window
    {
        private readonly WFItem from;
        private readonly long to_env;

        public CopyCaseData(long from_env, long _to_env)
        {
            InitializeComponent();
            to_env = _to_env;
            DefaultData.Instance.GetItem(from_env, out from, false, false);
            Info.Text = from == null ? "Case not found" : "From " + from.env_no + " " + from.OwnerName + ", " + from.Year + " " + from.Make + " " + from.Model;
        }

        private async void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (from == null || from.Envelope_id == to_env)
            {
                Error.Text = "Nothing to copy";
                return;
            }
            var edit = new EditData();
            if (CopyOwner.IsChecked == true)
            {
                var name = (from.OwnerName ?? "").Split(new[] { ' ' }, 2);
                edit.SetField("fname", name[0]);
                edit.SetField("lname", name.Length > 1 ? name[1] : "");
                edit.SetField("phone", from.OwnerPhone);
                edit.SetField("address", from.OwnerAddress);
            }
            if (CopyVehicle.IsChecked == true)
            {
                edit.SetField("year", from.Year.ToString());
                edit.SetField("make", from.Make);
                edit.SetField("model", from.Model);
                edit.SetField("vin", from.Vin);
            }
            if (CopyClaim.IsChecked == true)
                edit.SetField("claim", from.claim);
            if (edit.Count == 0 || !await DataReader.SaveEditData(to_env, edit))
            {
                Error.Text = "Not copied";
                return;
            }
            DefaultData.Instance.SaveEditData(to_env, edit);
            DialogResult = true;
        }
    }
}
