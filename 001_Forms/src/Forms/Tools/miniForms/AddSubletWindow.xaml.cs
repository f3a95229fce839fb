/*
 * Collects a sublet's name, operation, sublet flag, auto-send choice and vendors in a dialog. It
 * then either hands the filled SubletItem back to the caller through DialogResult or, in auto-save
 * mode, writes it through DataReader itself. The second constructor prefills the name and
 * operation from a DetailItem and stores its db_reference and the environment id used when
 * sending. Vendors are picked one at a time through AddVendorWindow and appended both to the
 * on-screen list and to sublet.vendors, which the auto-save step later walks.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Tools.miniForms
{
    /// <summary>
    /// Логика взаимодействия для AddSubletWindow.xaml
    /// </summary>
    public partial class AddSubletWindow : Window
    {
        /// <summary>
        /// Filled in by BtOk_Click and read by the caller after ShowDialog returns true; its
        /// vendors list grows as vendors are picked.
        /// </summary>
        public SubletItem sublet = new SubletItem();
        private long env_id = 0;
        private bool AutoSave;
        /// <summary>
        /// Mirrors the toggle button's Tag, where 1 means sublet and 0 means not; it starts at 1 to
        /// match the Tag set in both constructors.
        /// </summary>
        private int isSublet = 1;
        private int db_ref;

        public AddSubletWindow()
        {
            InitializeComponent();
            IsSublet.Tag = "1";
        }
        public AddSubletWindow(DetailItem d, bool auto, long _env = 0)
        {
            InitializeComponent();
            IsSublet.Tag = "1";
            db_ref = d.db_reference;
            Sublet.Text = d.line_description;
            Operation.Text = d.operation_type;
            env_id = _env;
            AutoSave = auto;
        }

        #region Click Region
        private void MBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            int _is_sublet = 0;
            int bt;
            // A Tag that doesn't parse leaves bt at 0, so the button flips to "1".
            int.TryParse(btn.Tag.ToString(), out bt);
            if (bt == 1)
            {
                btn.Tag = "0";
                _is_sublet = 0;
            }
            else
            {
                btn.Tag = "1";
                _is_sublet = 1;
            }
            isSublet = _is_sublet;
        }
        private void BtOk_Click(object sender, RoutedEventArgs e)
        {
            // A duplicate name stops here with the window still open, so nothing is written or
            // returned.
            if (SubletVendor.Instance.CheckSubletExist(Sublet.Text.Trim()))
            {
                WMessageBox.Show(Sublet.Text.Trim()+" already exist", false, false, false);
                return;
            }
            sublet.sublet = Sublet.Text.Trim();
            sublet.is_sublet = isSublet == 1;
            sublet.operation = Operation.Text;
            sublet.db_reference = db_ref;
            sublet.send_type = AutoSend.IsChecked.Value ? 1 : 0;
            if (AutoSave)
            {
                SaveAuto(sublet);
                return;
            }
            DialogResult = true;
            Close();
        }
        private async void SaveAuto(SubletItem sublet)
        {
            // Hidden rather than closed, so the window stays alive while the save is awaited.
            Visibility = Visibility.Hidden;
            int sid = await DataReader.SaveNewSublet(sublet);
            // Only a positive id counts as saved; otherwise nothing is registered or linked, but
            // the window still closes with DialogResult true.
            if (sid > 0)
            {
                sublet.sublet_id = sid;
                SubletVendor.Instance.AddSublet(sublet);
                if (sublet.vendors.Count > 0)
                {
                    foreach (var vens in sublet.vendors)
                    {
                        SetVendor(vens, sid, env_id);
                    }
                }
            }
            DialogResult = true;
            Close();
        }
        /// <summary>
        /// Links one vendor to the new sublet and sends the sublet for env only when that link call
        /// returns a positive result.
        /// </summary>
        private async void SetVendor(SubletVendorItem v, int sid, long env = 0)
        {
            int a = await DataReader.SetVendorToSublet(v.vendor_id, sid);
            if (a > 0)
            {
                await DataReader.SendSublet(env, sid);
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SubletVendorItem v = null;
            AddVendorWindow av = new AddVendorWindow(false);
            int bt;
            int.TryParse(((Button)sender).Tag.ToString(), out bt);
            var d = av.ShowDialog();
            v = av.vendor;
            if (d.Value && v != null)
            {
                Label label = new Label
                {
                    Foreground = "#FFF".ToBrush(),
                    Tag = v,
                    Content = v.name
                };
                VenList.Children.Add(label);
                sublet.vendors.Add(v);
            }
        }
        #endregion
    }
}
