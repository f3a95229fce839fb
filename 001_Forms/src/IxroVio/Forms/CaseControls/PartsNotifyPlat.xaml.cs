/*
 * Builds a panel of PartsNotifyItem rows, one per detail line of the given WFItem whose OEM number
 * is not empty. When the button is pressed, each row's checkbox states are packed into one integer
 * bit mask. That mask is sent in the background together with the envelope id and the detail's
 * database reference.
 */
using IxroVio.Data;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for PartsNotifyPlat.xaml
    /// </summary>
    public partial class PartsNotifyPlat : UserControl
    {
        /// <summary>
        /// Set to true once at least one row is added; the parameterless constructor leaves it
        /// false.
        /// </summary>
        public bool isExist = false;
        private WFItem env;

        public PartsNotifyPlat()
        {
            InitializeComponent();
        }

        public PartsNotifyPlat(WFItem _env)
        {
            this.env = _env;
            InitializeComponent();

            foreach (DetailItem det in this.env.det_list)
            {
                if (det.oem_number != "")
                {
                    PartsNotifyItem pni = new PartsNotifyItem(det);
                    PartsList.Children.Add(pni);
                    isExist = true;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled before sending and is not re-enabled here, so one press sends
            // every row.
            sBtn.IsEnabled = false;
            foreach (var pniItem in PartsList.Children)
            {
                if (pniItem is PartsNotifyItem pni)
                {
                    string val = "";
                    foreach (var checkItem in pni.checks.Children)
                    {
                        if (checkItem is Forms.Auth.EstCheckBox check)
                        {
                            // Each checkbox adds a "1" or "0" digit in child order, so checked,
                            // unchecked, checked gives "101", which parses as binary 5; the first
                            // checkbox becomes the most significant bit.
                            val += Convert.ToInt32(check.IsChecked);
                        }
                    }
                    int dbref = pni.det.db_reference;
                    SendNotif(env.Envelope_id, dbref, Convert.ToInt32(val, 2));
                }
            }
        }

        private void SendNotif(long env_id, int dbref, int val)
        {
            // The task is not awaited, so the click handler returns without waiting for the write.
            Task.Run(() =>
            {
               DataReader.SetAddInfoParam(env_id, dbref, val);
            });
        }
    }
}
