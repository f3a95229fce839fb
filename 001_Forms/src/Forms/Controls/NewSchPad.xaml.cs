/*
 * A toolbar control over the schedule board. It holds the search box, the calendar arrows, the
 * message and call icons, the filter and staff-group toggle buttons, and the car-image toggle.
 * Most clicks go out through public delegate fields that the host assigns, and a few are sent as
 * global events through the WFEventManager singleton. The constructor subscribes the control to
 * that manager's RiseAction, and Dispose must be called to unsubscribe it. Each group button
 * records its on/off state as the string "1" or "0" in its Tag. CheckBtns resets these tags, so at
 * most one group button stays active at a time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// Interaction logic for NewSchPad.xaml
    /// </summary>
    public partial class NewSchPad : ContentControl, IDisposable
    {
        /// <summary>
        /// Shared singleton event manager. The constructor subscribes to it and Dispose
        /// unsubscribes, so the singleton holds a reference to this control until Dispose runs.
        /// </summary>
        public EvenManager.WFEventManager _event = EvenManager.WFEventManager.Instance;
        public delegate void ArrowClick(object data, bool rigth);
        public delegate void MessageClick(object data);

        public delegate void SearchQuery(object data, bool search, bool global); //Show global search
        public delegate void ClickBTButton(int type);

        public delegate void ToggleSet(object data, bool search);
        public delegate void ClearFiltersAct(object sender);

        /// <summary>
        /// The callback fields below hold at most one delegate each unless the host combines them
        /// with +=. Each is checked for null before it is invoked, so leaving one unassigned just
        /// drops that action.
        /// </summary>
        public SearchQuery srhcQuery;
        public ToggleSet toggleSet;
        public ArrowClick arrowClick; //Arrows for switch calendar
        public MessageClick messageClick;
        public ClickBTButton clickBTButton;
        public ClearFiltersAct clearFiltersAct;

        public NewSchPad()
        {
            // InitializeComponent must run first, because the next lines touch named XAML
            // elements.
            InitializeComponent();
            // The image toggle starts from the persisted ShowImageOnCard setting rather than from
            // its XAML default.
            CarToggle.Checked = Data.WFSettings.Instance.ShowImageOnCard;
            CarToggle.SetElipse();
            _event.RiseAction += _event_RiseAction;
        }

        /// <summary>
        /// Handles global events from the manager. Only the unread-message count and the copy-mode
        /// cancel button react, and every other event is ignored.
        /// </summary>
        private void _event_RiseAction(object sender, EvenManager.Events ev, object data)
        {
            switch (ev)
            {
                case EvenManager.Events.SetUnreadMSG:
                    // The count label is updated through the Dispatcher so that it is written on
                    // the UI thread.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        int unread;
                        // If the data is not numeric, TryParse leaves unread at 0 and the label is
                        // blanked. For example, "3" shows 3, while "0" or "x" shows an empty
                        // label.
                        int.TryParse(data.ToString(), out unread);
                        CountMsg.Content = unread > 0 ? unread.ToString() : "";
                    }));

                    break;
                case EvenManager.Events.StartCopyColItem:
                    // cnslCopy is shown while a column-item copy is in progress, and the
                    // StopCopyColItem event collapses it again.
                    cnslCopy.Visibility = Visibility.Visible;
                    break;
                case EvenManager.Events.StopCopyColItem:
                    cnslCopy.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Walks the PersonItem rows inside each NewBTEstList in NewBTESTMenu and pushes each
        /// person's assigned hours from DefaultData.AssignedHours, keyed by user_id. A person with
        /// no entry gets 0, and rows with a null person are skipped.
        /// </summary>
        public void SetAssignetHours()
        {
            foreach (var child in NewBTESTMenu.Children)
            {
                if (child is mForms.NewBTEstList)
                {
                    foreach (var child2 in ((mForms.NewBTEstList)child).wList.Children)
                    {
                        if (child2 is PersonItem)
                        {
                            PersonItem p = (PersonItem)child2;

                            if (p.person != null)
                            {
                                if (Data.DefaultData.Instance.AssignedHours.ContainsKey(p.person.user_id))
                                {                                    
                                    p.SetHrs(Data.DefaultData.Instance.AssignedHours[p.person.user_id]);
                                } else
                                {
                                    p.SetHrs(0);
                                }
                            }
                        }
                    }
                }
            }
        }
        private void SrchText_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Styles the group buttons by role. For roles 2, 23 or 8, the labels turn blue and no
        /// buttons are greyed. Every other user gets both buttons and labels in grey.
        /// </summary>
        public void CheckButtons()
        {
            if (Data.SessionInfo.Instance.roles.Contains(2)
       || Data.SessionInfo.Instance.roles.Contains(23)
       || Data.SessionInfo.Instance.roles.Contains(8))
            {
                nbtFLTRS.Foreground = Extensions.ToBrush("#007FFB");
                nbtBTL.Foreground = Extensions.ToBrush("#007FFB");
                nbtESTL.Foreground = Extensions.ToBrush("#007FFB");
                nbtPNTL.Foreground = Extensions.ToBrush("#007FFB");
                nbtOTHL.Foreground = Extensions.ToBrush("#007FFB");
                nbtSTML.Foreground = Extensions.ToBrush("#007FFB");
                nbtAUTL.Foreground = Extensions.ToBrush("#007FFB");
            }
            else
            {
                // For role 12, the labels get full names, and each Tag is set to the same text.
                // Border_SizeChanged restores the full label text from Tag.
                if (Data.SessionInfo.Instance.roles.Contains(12))
                {
                    nbtESTL.Content = "Estimators";
                    nbtESTL.Tag = "Estimators";
                    nbtBTL.Content = "Bodytechs";
                    nbtBTL.Tag = "Bodytechs";
                    nbtPNTL.Content = "Painters";
                    nbtPNTL.Tag = "Painters";
                }

                nbtBT.Foreground = Extensions.ToBrush("#FF808487");
                nbtBTL.Foreground = Extensions.ToBrush("#FF808487");

                nbtEST.Foreground = Extensions.ToBrush("#FF808487");
                nbtESTL.Foreground = Extensions.ToBrush("#FF808487");

                nbtPNT.Foreground = Extensions.ToBrush("#FF808487");
                nbtPNTL.Foreground = Extensions.ToBrush("#FF808487");

                nbtOTH.Foreground = Extensions.ToBrush("#FF808487");
                nbtOTHL.Foreground = Extensions.ToBrush("#FF808487");

                nbtAUT.Foreground = Extensions.ToBrush("#FF808487");
                nbtAUTL.Foreground = Extensions.ToBrush("#FF808487");

                nbtSTM.Foreground = Extensions.ToBrush("#FF808487");
                nbtSTML.Foreground = Extensions.ToBrush("#FF808487");
            }
        }
        /// <summary>
        /// The hint label shows only while the box is empty, and the clear cross and global-search
        /// button show only while it has text. Every change, including clearing the box, reports a
        /// local search (search=true, global=false).
        /// </summary>
        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (srchText.Text.Length > 0)
            {
                hdLabel.Visibility = Visibility.Hidden;
                crst.Visibility = Visibility.Visible;
                GlobalSearch.Visibility = Visibility.Visible;
            }
            else
            {
                hdLabel.Visibility = Visibility.Visible;
                crst.Visibility = Visibility.Hidden;
                GlobalSearch.Visibility = Visibility.Hidden;
            }

            if (srhcQuery != null)
                srhcQuery(srchText.Text, true, false);
        }

        private void WToggle_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The right arrow sends rigth=true and the left arrow sends false, so the host can move
        /// the calendar forward or back.
        /// </summary>
        private void RightArr_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (arrowClick != null)
                arrowClick(this, true);
        }

        private void LefttArr_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (arrowClick != null)
                arrowClick(this, false);
        }

        /// <summary>
        /// Notifies the host, marks messages as read in DefaultData and clears the badge at once,
        /// without waiting for a SetUnreadMSG event.
        /// </summary>
        private void Dm_msges_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (messageClick != null)
                messageClick(this);
            Data.DefaultData.Instance.SetReadedMsg();
            CountMsg.Content = "";
        }

        /// <summary>
        /// The clear cross empties the box. If the box had text, that also runs
        /// SrchText_TextChanged, which sends ("", true, false). The explicit call then sends
        /// search=false to end the search.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText.Text = "";
            if (srhcQuery != null)
                srhcQuery(srchText.Text, false, false);
        }

        /// <summary>
        /// Resets the button state before a toggle: the filter tag always goes to "0", and the
        /// group tags reset only for roles 2, 23 or 8. It then re-applies the role styling.
        /// </summary>
        private void CheckBtns()
        {
            nbtFLTR.Tag = "0";
            if (Data.SessionInfo.Instance.roles.Contains(2)
        || Data.SessionInfo.Instance.roles.Contains(23)
        || Data.SessionInfo.Instance.roles.Contains(8))
            {
                nbtBT.Tag = "0";
                nbtEST.Tag = "0";
                nbtPNT.Tag = "0";
                nbtOTH.Tag = "0";
                nbtSTM.Tag = "0";
                nbtAUT.Tag = "0";
            }
            CheckButtons();
        }

        /// <summary>
        /// All group-button handlers follow one pattern, gated to roles 2, 23 or 8. The old state
        /// is read before CheckBtns clears every tag. A click on the active button sends code 5 and
        /// leaves all buttons off. Otherwise this button's tag becomes "1" and its own code is
        /// sent; here that code is 9.
        /// </summary>
        private void nbtAUT_Click(object sender, RoutedEventArgs e)
        {
            if (Data.SessionInfo.Instance.roles.Contains(2)
        || Data.SessionInfo.Instance.roles.Contains(23)
        || Data.SessionInfo.Instance.roles.Contains(8))
            {
                bool isActive = nbtAUT.Tag != null ? nbtAUT.Tag.ToString() == "1" : false;
                CheckBtns();
                if (isActive)
                {
                    if (clickBTButton != null)
                        clickBTButton(5);
                }
                else
                {
                    nbtAUT.Tag = "1";
                    if (clickBTButton != null)
                        clickBTButton(9);
                }
            }
        }
        private void NbtBT_Click(object sender, RoutedEventArgs e)
        {
            if (Data.SessionInfo.Instance.roles.Contains(2)
        || Data.SessionInfo.Instance.roles.Contains(23)
        || Data.SessionInfo.Instance.roles.Contains(8))
            {
                // isActive must be read before CheckBtns, because CheckBtns overwrites this tag
                // with "0".
                bool isActive = nbtBT.Tag != null ? nbtBT.Tag.ToString() == "1" : false;
                CheckBtns();
                if (isActive)
                {

                    if (clickBTButton != null)
                        clickBTButton(5);
                }
                else
                {
                    nbtBT.Tag = "1";
                    // Code 1 for this button. The estimator button sends 2, the painter button 3,
                    // the filter button 4 and the other-staff button 6.
                    if (clickBTButton != null)
                        clickBTButton(1);
                }
            }
        }
        private void NbtEST_Click(object sender, RoutedEventArgs e)
        {
            if (Data.SessionInfo.Instance.roles.Contains(2)
        || Data.SessionInfo.Instance.roles.Contains(23)
        || Data.SessionInfo.Instance.roles.Contains(8))
            {
                bool isActive = nbtEST.Tag != null ? nbtEST.Tag.ToString() == "1" : false;
                CheckBtns();
                if (isActive)
                {
                    if (clickBTButton != null)
                        clickBTButton(5);
                }
                else
                {
                    nbtEST.Tag = "1";
                    if (clickBTButton != null)
                        clickBTButton(2);
                }
            }
        }
        private void NbtPNT_Click(object sender, RoutedEventArgs e)
        {
            if (Data.SessionInfo.Instance.roles.Contains(2)
        || Data.SessionInfo.Instance.roles.Contains(23)
        || Data.SessionInfo.Instance.roles.Contains(8))
            {
                bool isActive = nbtPNT.Tag != null ? nbtPNT.Tag.ToString() == "1" : false;
                CheckBtns();
                if (isActive)
                {
                    if (clickBTButton != null)
                        clickBTButton(5);
                }
                else
                {
                    nbtPNT.Tag = "1";
                    if (clickBTButton != null)
                        clickBTButton(3);
                }
            }
        }
        /// <summary>
        /// Below 1120 px of width, the three group labels shrink to their first three characters
        /// plus "...", for example "Bodytechs" becomes "Bod...". Applying this again gives the same
        /// text, and a wider size restores the full text from Tag.
        /// </summary>
        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            if (this.ActualWidth < 1120)
            {
                nbtBTL.Content = nbtBTL.Content.ToString().Substring(0, 3) + "...";
                nbtESTL.Content = nbtESTL.Content.ToString().Substring(0, 3) + "...";
                nbtPNTL.Content = nbtPNTL.Content.ToString().Substring(0, 3) + "...";
            }
            else
            {
                nbtBTL.Content = nbtBTL.Tag.ToString();
                nbtESTL.Content = nbtESTL.Tag.ToString();
                nbtPNTL.Content = nbtPNTL.Tag.ToString();
            }
        }

        /// <summary>
        /// The filter button is not role-gated, unlike the group buttons. It sends 4 when turned
        /// on, or 5 when it was already active, and marks its tag after the callback runs.
        /// </summary>
        private void NbtFLTR_Click(object sender, RoutedEventArgs e)
        {
            bool isActive = nbtFLTR.Tag != null ? nbtFLTR.Tag.ToString() == "1" : false;
            CheckBtns();
            if (isActive)
            {
                if (clickBTButton != null)
                    clickBTButton(5);
            }
            else
            {
                if (clickBTButton != null)
                    clickBTButton(4);
                nbtFLTR.Tag = "1";
            }
        }

        /// <summary>
        /// On a pool thread, this asks the parent WFlow to show its loader (SetLoader(1)) and then
        /// waits 100 ms. After the await, execution returns to the UI context, where the host's
        /// clearFiltersAct runs and the clear button is hidden.
        /// </summary>
        private async void ClsFilterBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            await Task.Run(new Action(() =>
            {
                var wf = Helpers.ControlHelper.GetParrentObj(this, "WFlow");
                if ((WFlow)wf != null)
                {
                    ((WFlow)wf).SetLoader(1);
                }
                System.Threading.Thread.Sleep(100);
            }));

            if (clearFiltersAct != null)
                clearFiltersAct(sender);
            clsFilterBtn.Visibility = Visibility.Collapsed;
        }

        private void NbtOTH_Click(object sender, RoutedEventArgs e)
        {
            if (Data.SessionInfo.Instance.roles.Contains(2)
        || Data.SessionInfo.Instance.roles.Contains(23)
        || Data.SessionInfo.Instance.roles.Contains(8))
            {
                bool isActive = nbtOTH.Tag != null ? nbtOTH.Tag.ToString() == "1" : false;
                CheckBtns();
                if (isActive)
                {
                    if (clickBTButton != null)
                        clickBTButton(5);
                }
                else
                {
                    nbtOTH.Tag = "1";
                    if (clickBTButton != null)
                        clickBTButton(6);
                }
            }
        }


        private void Dm_msges2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Raises ShowCalls globally instead of using a host callback.
            EvenManager.WFEventManager.Event(this, EvenManager.Events.ShowCalls, true);
        }

        /// <summary>
        /// Unlike the other group buttons, this one sends 7 to turn off and 8 to turn on, not 5 and
        /// its own code.
        /// </summary>
        private void NbtSTM_Click(object sender, RoutedEventArgs e)
        {
            if (Data.SessionInfo.Instance.roles.Contains(2)
       || Data.SessionInfo.Instance.roles.Contains(23)
       || Data.SessionInfo.Instance.roles.Contains(8))
            {
                bool isActive = nbtSTM.Tag != null ? nbtSTM.Tag.ToString() == "1" : false;
                CheckBtns();
                if (isActive)
                {
                    if (clickBTButton != null)
                        clickBTButton(7);
                }
                else
                {
                    nbtSTM.Tag = "1";
                    if (clickBTButton != null)
                        clickBTButton(8);
                }
            }
        }

        /// <summary>
        /// Saves the toggle state to WFSettings, which the constructor reads back on the next load,
        /// and broadcasts ShowHideImage with the same boolean.
        /// </summary>
        private void CarToggle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CarToggle.Checked)
            {
                Data.WFSettings.Instance.ShowImageOnCard = true;
                EvenManager.WFEventManager.Event(this, EvenManager.Events.ShowHideImage, true);
            }
            else
            {
                Data.WFSettings.Instance.ShowImageOnCard = false;
                EvenManager.WFEventManager.Event(this, EvenManager.Events.ShowHideImage, false);
            }
        }

        /// <summary>
        /// Forwards the W toggle's checked state to the host through toggleSet.
        /// </summary>
        private void WToggle_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if (WToggle.Checked)
            {

                if (toggleSet != null)
                    toggleSet(this, true);
            }
            else
            {

                if (toggleSet != null)
                    toggleSet(this, false);
            }
        }

        /// <summary>
        /// The global-search button sends the current text with global=true.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            if (srhcQuery != null)
                srhcQuery(srchText.Text, true, true);
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Broadcasts ReloadFlow with no sender or data.
            EvenManager.WFEventManager.Event(null, EvenManager.Events.ReloadFlow, null);
        }

        public void Dispose()
        {
            // Detaches from the singleton manager. Without this, the manager keeps the control
            // alive and keeps calling its handler after it is removed.
            _event.RiseAction -= _event_RiseAction;
        }

        private void cnslCopy_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Broadcasts StopCopyColItem. When this control receives that event in
            // _event_RiseAction, it collapses cnslCopy.
            EvenManager.WFEventManager.Event(null, EvenManager.Events.StopCopyColItem, null);
        }
    }
}
