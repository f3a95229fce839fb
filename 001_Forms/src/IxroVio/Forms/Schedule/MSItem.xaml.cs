/*
 * A card control for one scheduled vehicle job, built either from a ScheduleItem or left empty and
 * filled later through env and SetLabel(). The ScheduleItem constructor copies ids, vehicle text,
 * insurer name, part counts, address, labor hours and repair level into the labels. Then
 * SetLabel(type) picks the header and stretches the card's height in proportion to the job's
 * duration. Context-menu items open the case detail or a scheduling dialog, and clicking the image
 * raises a LatLonClick event that carries schItem.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

using System.Speech.Synthesis ;
using DRAW = System.Drawing;

namespace IxroVio.Forms.Schedule {
    /// <summary>
    /// Interaction logic for MSItem.xaml
    /// </summary>
    public partial class MSItem : ContentControl {

        /// <summary>
        /// Only SetLabel() reads this field. While it is null, that overload returns without doing
        /// anything.
        /// </summary>
        public Data.WFItem env = null;
        /// <summary>
        /// Picks the header text in SetLabel(). A set card shows DROP OFF or PICK UP; an unset one
        /// shows Opportunities or COMPLETED.
        /// </summary>
        public bool seted = false;
        public TimeItem TItem = null;
        public int type = 0;
        public long env_id = 0;
        public int ins_id = 0;
        public IxroVio.Data.ScheduleItem schItem = null;
        public int Index { get; set; }

        /// <summary>
        /// Each instance gets a new value, even cards built from the same ScheduleItem.
        /// </summary>
        public System.Guid guid = System.Guid.NewGuid();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MSItem" /> class.
        /// </summary>
        public MSItem() {
            InitializeComponent();
        }

        public MSItem(Data.ScheduleItem _schItem) {
            InitializeComponent();

            schItem = _schItem;

            ins_id = schItem.ins_id;
            env_id = schItem.envelope_id;

            // A vehicle name over 18 characters is cut to 17 characters plus "...". So a
            // 20-character name shows as 17 characters and an ellipsis, while an 18-character name
            // is shown whole.
            labelYearMakeModel.Content = schItem.vehicle.Length > 18 ? schItem.vehicle.Substring(0,17) + "..." : schItem.vehicle;

            labelVin.Content = Data.DefaultData.Instance.GetInsName(schItem.ins_id);

            RO.Content = schItem.env_no;

            cst_ph.Visibility = (_schItem.IsPic) ? Visibility.Visible : Visibility.Collapsed;
            // A part counter of zero or less is hidden instead of showing 0.
            SchParts.Visibility = schItem.scheduled > 0 ? Visibility.Visible : Visibility.Collapsed; 
            SchParts.Content = schItem.scheduled;

            RecParts.Visibility = schItem.received > 0 ? Visibility.Visible : Visibility.Collapsed;
            RecParts.Content = schItem.received;

            Address.Text = schItem.address;

            // Hours show with two decimals, so 2.5 becomes "2.50hrs". At zero, HRS keeps its XAML
            // content.
            if (schItem.labor_hours > 0) {
                HRS.Content = schItem.labor_hours.ToString("F2") + "hrs";
            }

            mOwnerName.Content = "";


            // A type other than 0 or 1 keeps the header's XAML text and colour.
            SetLabel(schItem.type);

            if (schItem != null) {
                // repair_mark values 1 to 3 map to Small, Medium and Heavy, each with its own
                // background colour. Any other value hides the level badge.
                switch (schItem.repair_mark) {
                    case 1:
                        DamageLevel.Background =
                            Forms.Controls.Extensions.ToBrush("#FF0B6801");
                        DamageLevelName.Content = "Small";
                        break;
                    case 2:
                        DamageLevel.Background = Forms.Controls.Extensions.ToBrush("#FF959505");
                        DamageLevelName.Content = "Medium";
                        break;
                    case 3:
                        DamageLevel.Background = Forms.Controls.Extensions.ToBrush("#FFCF2409");
                        DamageLevelName.Content = "Heavy";
                        break;
                    default:
                        DamageLevel.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }

        public void SetLabel(int t) {
            if (t == 0) {
                LBL.Content = "DROP OFF";
                HeadBrdr.Background = Forms.Controls.Extensions.ToBrush("#FA527A");
            }

            if (t == 1) {
                LBL.Content = "PICK UP";
                HeadBrdr.Background = Forms.Controls.Extensions.ToBrush("#78B77F");
            }

            // Card height is 90 for each WorkMinute of duration, so a duration of 60 with a
            // WorkMinute of 30 gives 180. A duration at or below one WorkMinute keeps the XAML
            // height.
            if (schItem != null && schItem.duration > Data.WFSettings.Instance.WorkMinute) {
                Height = (double)(schItem.duration / Data.WFSettings.Instance.WorkMinute *90);
            }

            UpdateLayout();
        }

        public void SetLabel() {
            if (env == null)
                return;

            RO.Content = env.env_no;

            // Only statuses 0 and 15 change the header. Any other status leaves whatever it showed
            // before.
            if (env.Status == 0) {
                LBL.Content = seted ? "DROP OFF" : "Opportunities";
                HeadBrdr.Background = Forms.Controls.Extensions.ToBrush("#FA527A");
            }

            if (env.Status == 15) {
                LBL.Content = seted ? "PICK UP" : "COMPLETED";
                HeadBrdr.Background = Forms.Controls.Extensions.ToBrush("#78B77F");
            }

            int dur;
            // The height changes only when GetIntParam reports an sc_duration value for the
            // envelope. It uses the same 90-per-WorkMinute rule as the other overload.
            if (Data.DefaultData.Instance.GetIntParam(this.env.Envelope_id, "sc_duration", out dur))
            {
                if (dur > Data.WFSettings.Instance.WorkMinute)
                {
                    Height = (double)(dur / Data.WFSettings.Instance.WorkMinute * 90);
                }
            }

            UpdateLayout();
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e) {
            // The window opens non-modally, so several case windows can stay open beside the
            // schedule.
            CaseControls.CaseDetailWindow cdw = new CaseControls.CaseDetailWindow(env_id, false, -1);
            cdw.Show();
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e) {
            // Opens modally. This constructor does not call Load, so the dialog's flow area stays
            // empty until a scheme border is clicked.
            NewSchedulingWindow nsw = new NewSchedulingWindow(schItem);
            nsw.ShowDialog();
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e) {
        }

        private void MenuItem_Click_3(object sender, RoutedEventArgs e) {
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e) {
            EvenManager.WFEventManager.Event(schItem, EvenManager.Events.LatLonClick, null);
        }
    }
}
