/*
 * Draws one case card for the schedule, built either from a case item or from a schedule item.
 * Each source fills the same labels with shortened vehicle and owner text, colours the header by
 * kind, and stretches the height to match the duration. Holding the left button while moving
 * starts a move drag of the card itself. Its menu handlers either unschedule the card, removing it
 * along with any hidden row copy, or open the scheduling or case window for its case id.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Schedule
{    
    public partial class SItem : ContentControl
    {
        public int Index { get; set; }
        public WFItem env;
        /// <summary>
        /// Unique for each instance, so a visible card and its hidden copy can be told apart.
        /// </summary>
        public Guid guid = Guid.NewGuid();
        /// <summary>
        /// True for cards drawn on the canvas; SetLabel uses it to choose between schedule wording
        /// and status wording.
        /// </summary>
        public bool seted;
        public TimeItem TItem; // Do not init
        public int type;//0 - dropoff, 1 - pickup
        public long env_id;
        public int ins_id;
        public ScheduleItem schItem;

        public SItem()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Builds the card from a case item; when given null, the labels stay empty and no id is
        /// set.
        /// </summary>
        public SItem(WFItem _env, bool _seted = false)
        {
            InitializeComponent();
            if (_env == null)
                return;

            env = _env;
            env_id = env.Envelope_id;
            ins_id = env.insurance_id;
            seted = _seted;            

            //LABELS
            labelYearMakeModel.Content = env.GetYMMShort().Length > 18 ? env.GetYMMShort().Substring(0, 17) + "..." : env.GetYMMShort();
            labelVin.Content = (env.ins_name);
            // Owner names longer than 15 characters keep 15 and gain "...". The vehicle text above
            // keeps 17 characters when it is longer than 18, so a 20-character vehicle shows 17
            // characters plus the dots.
            mOwnerName.Content = env.OwnerName.Length > 15 ? env.OwnerName.Substring(0, 15) + "..." : env.OwnerName;            

            // Hours appear only when positive, with two decimals, so 7.5 shows as 7.50hrs.
            if (env.mod_lb_hours > 0)
                HRS.Content = env.mod_lb_hours.ToString("F2") + "hrs";

            SetLabel();
        }
        /// <summary>
        /// Builds the card from a schedule item; env stays null, so the label kind comes from
        /// schItem.type rather than from case status.
        /// </summary>
        public SItem(ScheduleItem _schItem, bool _seted = false)
        {
            InitializeComponent();
            env = null;
            schItem = _schItem;
            ins_id = schItem.ins_id;
            env_id = schItem.envelope_id;
            seted = _seted;
            

            //LABELS
            labelYearMakeModel.Content = schItem.vehicle.Length > 18 ? schItem.vehicle.Substring(0, 17) + "..." : schItem.vehicle;
            labelVin.Content = DefaultData.Instance.GetInsName(schItem.ins_id);
            RO.Content = schItem.env_no;
            // The IsPic flag shows cst_ph, and the parts counts show only when positive.
            cst_ph.Visibility = _schItem.IsPic ? Visibility.Visible : Visibility.Collapsed;
            SchParts.Visibility = schItem.scheduled > 0 ? Visibility.Visible : Visibility.Collapsed;
            SchParts.Content = schItem.scheduled;
            RecParts.Visibility = schItem.received > 0 ? Visibility.Visible : Visibility.Collapsed;
            RecParts.Content = schItem.received;
            if (schItem.labor_hours > 0)
                HRS.Content = schItem.labor_hours.ToString("F2") + "hrs";

            mOwnerName.Content = "";

            SetLabel(schItem.type);

            if (schItem != null)
            {
                // Marks 1 to 3 set the level colour and name; any other value hides the level.
                switch (schItem.repair_mark)
                {
                    case 1:
                        DamageLevel.Background = "#FF0B6801".ToBrush();
                        DamageLevelName.Content = "Small";
                        break;
                    case 2:
                        DamageLevel.Background = "#FF959505".ToBrush();
                        DamageLevelName.Content = "Medium";
                        break;
                    case 3:
                        DamageLevel.Background = "#FFCF2409".ToBrush();
                        DamageLevelName.Content = "Heavy";
                        break;
                    default:
                        {
                            DamageLevel.Visibility = Visibility.Collapsed;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Type 0 shows drop-off and 1 shows pick-up; other values leave the header as it was.
        /// </summary>
        public void SetLabel(int t)
        {
            if (t == 0)
            {
                LBL.Content = ("DROP OFF");
                HeadBrdr.Background = "#FA527A".ToBrush();
            }
            if (t == 1)
            {
                LBL.Content = ("PICK UP");
                HeadBrdr.Background = "#78B77F".ToBrush();
            }

            if (schItem != null)
            {
                // A duration longer than one slot stretches the card to 90 units per slot, so 90
                // minutes with 30-minute slots gives 270; shorter durations keep the default
                // height.
                if (schItem.duration > Data.WFSettings.Instance.WorkMinute)
                {
                    this.Height = (schItem.duration / Data.WFSettings.Instance.WorkMinute) * 90d;
                }
            }
            this.UpdateLayout();
        }
        /// <summary>
        /// Sets labels from case status. A registered case shows drop-off when placed and
        /// Opportunities otherwise; a completed case shows pick-up or COMPLETED. Other statuses
        /// leave the header unchanged.
        /// </summary>
        public void SetLabel()
        {
            if (env == null)
                return;

            RO.Content = (env.env_no);

            if (env.Status == (int)WFStates.Status.Registered)
            {
                LBL.Content = (seted ? "DROP OFF" : "Opportunities");
                HeadBrdr.Background = "#FA527A".ToBrush();
            }

            if (env.Status == (int)WFStates.Status.Completed)
            {
                LBL.Content = (seted ? "PICK UP" : "COMPLETED");
                HeadBrdr.Background = "#78B77F".ToBrush();
            }

            // The duration comes from the case's sc_duration parameter and scales the height the
            // same way SetLabel(int) does.
            if (DefaultData.Instance.GetIntParam(env.Envelope_id, "sc_duration", out int minutes))
            {
                if (minutes > Data.WFSettings.Instance.WorkMinute)
                {
                    this.Height = (minutes / Data.WFSettings.Instance.WorkMinute) * 90d;
                }
            }
            this.UpdateLayout();
        }
        private void LabelYearMakeModel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void LabelVin_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void MOwnerName_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// While the left button is held, each move starts a Move drag that carries this card under
        /// both the Locale format and a UIElement key; drag errors are swallowed.
        /// </summary>
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);

            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    try
                    {
                        DataObject dataObject = new DataObject();
                        dataObject.SetData(DataFormats.Locale, this);
                        dataObject.SetData("UIElement", this);
                        DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Unschedules the case in the data first, then raises UnscheduleCase with the id and
        /// removes the card from whichever panel holds it.
        /// </summary>
        private void Unchedule_Click(object sender, RoutedEventArgs e)
        {
            DefaultData.UnscheduleCase(env_id);
            WFEventManager.Event(this, Events.UnscheduleCase, env_id);
            try
            {
                if (this.Parent is StackPanel)
                {
                    ((StackPanel)this.Parent).Children.Remove(this);
                }
                if (this.Parent is Canvas)
                { 
                    ((Canvas)this.Parent).Children.Remove(this);
                    // A canvas card also has an invisible copy in its row; TItem removes that copy
                    // so the row count drops.
                    if (TItem != null)
                    {
                        TItem.RemoveHiden(this);
                    }
                }
                
            }
            catch { }
        }

        private void Schedule_Click(object sender, RoutedEventArgs e)
        {
            var nscw = new NewSchedulingWindow(env);
            nscw.ShowDialog();
        }

        private void ContentControl_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only cards with a positive case id open the details window, and it opens
            // non-modally.
            if (env_id > 0)
            {
                var cdwf = new CaseDetailWindow(env_id, false, -1);
                cdwf.Show();
            }
        }
    }
}
