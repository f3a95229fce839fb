/*
 * Represents one time slot of a schedule column: a time label plus a WFData panel whose child
 * count stands for the cards booked into the slot. Dropping an SItem moves the card onto the
 * Canvas that holds the slots, at this slot's row. A transparent copy is left in WFData to reserve
 * horizontal space, the new date is saved through DefaultData, and the change is announced with
 * ScheduleNewItem. The enclosing SColumn is found by walking up the visual tree and asked to lay
 * out again or hide. WorkCSR caps how many cards a slot accepts, both for drops and for new-case
 * clicks.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Schedule.miniforms;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.Schedule
{
    /// <summary>
    /// Логика взаимодействия для TimeItem.xaml
    /// </summary>
    public partial class TimeItem : UserControl
    {
        /// <summary>
        /// time identifies the slot: SetItem matches rows by it, and the drop handler saves it as
        /// the schedule date.
        /// </summary>
        public DateTime time = new DateTime();
        public bool wide = new bool();
        public bool isNoTime = false;
        public TimeItem(DateTime _time)
        {
            InitializeComponent();
            time = _time;

            TimeLabel.Content = time.ToString("HH:mm");
        }

        public TimeItem(DateTime _time, bool _isNoTime)
        {
            isNoTime = _isNoTime;
            InitializeComponent();
            time = _time;
            TimeLabel.Content = time.ToString("HH:mm");
        }

        #region leftClick
        private void TimeLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A full slot, where WFData holds WorkCSR or more children, ignores the click;
            // otherwise a modal NewCaseCreateWindow opens for this slot's time.
            if (WFData.Children.Count >= WFSettings.Instance.WorkCSR)
                return;

            NewCaseCreateWindow window = new NewCaseCreateWindow(time);
            window.ShowDialog();
            return;
        }
        #endregion


        #region dragdrop
        /// <summary>
        /// An async void handler: exceptions inside the try are swallowed, and in every case the
        /// border brush ends up reset to the same colour.
        /// </summary>
        public async void UserControl_Drop(object sender, DragEventArgs e)
        {
            try
            {
                if (WFData.Children.Count >= WFSettings.Instance.WorkCSR)
                {
                    mBorder.BorderBrush = IxroVio.Forms.Controls.Extensions.ToBrush("#26292f");
                    return;
                }

                // The data connection is checked before anything moves; if Ping fails, an error
                // balloon is raised and the card stays where it was.
                if (!await DataReader.Ping())
                {
                    WFEventManager.Event(this, Events.ShowErrorBaloon, "DC not responding!");
                    mBorder.BorderBrush = IxroVio.Forms.Controls.Extensions.ToBrush("#26292f");
                    return;
                }

                // The UI work is queued on this control's Dispatcher and awaited, so the border
                // reset below runs after it has finished.
                await Dispatcher.BeginInvoke(new Action(() => {
                    if (e.Data.GetData(DataFormats.Locale) is SItem)
                    {
                        SItem el = (SItem)e.Data.GetData(DataFormats.Locale);

                        // The card is detached from its current parent first, because a WPF
                        // element can have only one parent before SetItem adds it to the Canvas.
                        if (el.Parent is System.Windows.Controls.StackPanel)
                            (el.Parent as System.Windows.Controls.StackPanel).Children.Remove(el);

                        if (el.Parent is Canvas)
                        {
                            (el.Parent as Canvas).Children.Remove(el);

                            // A card coming from another slot's Canvas also has its old
                            // transparent copy removed through the previous owner.
                            if (el.TItem != null)
                                el.TItem.RemoveHiden(el);
                        }

                        el.seted = true;
                        el.SetLabel();

                        // Recording this slot as the owner lets a later move find and remove the
                        // copy left here.
                        el.TItem = this;

                        SetItem(el);

                        //clone Item if anybody movet not my way
                        SItem it = new SItem(el.env, false);
                        // The copy is a new SItem for the same env with Opacity 0. It only fills
                        // WFData, so the count drives the next card's Left position and the slot's
                        // Height.
                        it.Opacity = 0;
                        WFData.Children.Add(it);

                        // The new date is saved with the card's type before the event is raised.
                        DefaultData.SetScheduleDate(el.env_id, time, el.type);

                        WFItem it1;
                        DefaultData.Instance.GetItem(el.env_id, out it1);

                        // The event carries a new item of type 0 with duration 15, built from the
                        // looked-up WFItem's insurance id and short vehicle text.
                        var schel = new ScheduleItem()
                        {
                            envelope_id = el.env_id,
                            date = time,
                            duration = 15,
                            ins_id = it1.insurance_id,
                            type = 0,
                            vehicle = it1.GetYMMShort()
                        };
                        WFEventManager.Event(null, Events.ScheduleNewItem, schel);
                        // Height grows with the card count; for example, two children give 60 + 2
                        // × 150 = 360. The column is then laid out again.
                        Height = 60 + (WFData.Children.Count * 150);
                        GetColumnt();
                    }
                }));
            }
            catch { }
            mBorder.BorderBrush = IxroVio.Forms.Controls.Extensions.ToBrush("#26292f");
        }

        /// <summary>
        /// Walks up the visual tree to the enclosing SColumn and calls CVAS_LayoutUpdated with
        /// Prev; any exception is swallowed.
        /// </summary>
        public void GetColumnt(bool Prev = false)
        {
            try
            {
                DependencyObject parent = this;
                while (!(parent is SColumn))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                (parent as SColumn).CVAS_LayoutUpdated(Prev);
            }
            catch { }
        }

        /// <summary>
        /// The same upward walk, but it asks the SColumn to Hide; clicking the slot's border calls
        /// this.
        /// </summary>
        public void SetHide()
        {
            try
            {
                DependencyObject parent = this;
                while (!(parent is SColumn))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                (parent as SColumn).Hide();
            }
            catch { }
        }

        /// <summary>
        /// Finds the last child in ob.TItem.WFData with the same env_id and removes it, then calls
        /// GetColumnt(true) on ob.TItem and GetColumnt() on this slot. If nothing matches, no
        /// layout runs. Every child is cast to SItem.
        /// </summary>
        public void RemoveHiden(SItem ob)
        {
            SItem obj = null;
            foreach (SItem ss in ob.TItem.WFData.Children)
            {
                if (ss.env_id == ob.env_id)
                {
                    obj = ss;
                }
            }
            if (obj != null)
            {
                ob.TItem.WFData.Children.Remove(obj);
                ob.TItem.GetColumnt(true);
                GetColumnt();
            }
        }

        /// <summary>
        /// Places the card on the Canvas that holds this slot's StackPanel, whose children must all
        /// be TimeItem. Rows are 100 apart starting at 10, and Left is 60 plus 150 for each child
        /// already in the slot. For example, the third row with one child gives Top 210 and Left
        /// 210.
        /// </summary>
        private void SetItem(UIElement ob)
        {
            StackPanel stk = (StackPanel)Parent;
            Canvas cvas = (Canvas)stk.Parent;
            int s = 10;
            foreach (TimeItem tt in stk.Children)
            {
                if (tt.time == time)
                {
                    ob.AllowDrop = false;
                    Canvas.SetTop(ob, s);
                    // SetItem runs before the transparent copy is added, so the count here does
                    // not yet include the new card.
                    Canvas.SetLeft(ob, 60 + (tt.WFData.Children.Count * 150));

                    cvas.Children.Add(ob);

                    return;
                }

                s += 100;
            }
        }

        private void UserControl_PreviewDragOver(object sender, DragEventArgs e)
        {
        }

        private void UserControl_PreviewDragLeave(object sender, DragEventArgs e)
        {
        }
        #endregion

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetHide();
        }

        /// <summary>
        /// Hovering swaps the label to an empty Style when the slot is full and back to the
        /// LabelTime resource otherwise; failures are ignored.
        /// </summary>
        private void TimeLabel_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (WFData.Children.Count >= WFSettings.Instance.WorkCSR)
                    (sender as Label).Style = new Style();
                else
                    (sender as Label).Style = (Style)FindResource("LabelTime");
            }
            catch { }
        }
    }
}
