/*
 * Event handlers for the case side menu. Most menu items pass one fixed CaseFlow.CaseButons value
 * to MenuClick. A damage-level change writes a repair mark, with the user and the time, to two
 * data stores. Comments typed by the user are added to CommentCollection and shown as rows, the
 * schedule dialogs update lblschd, and one toggle checks or unchecks every detail row. The
 * isDamageEditable flag is shared between two handlers: selection changes are not saved until the
 * mouse has entered DamageLevel.
 */
using System;

namespace IxroVio.Forms.CaseControls {
    
    
    /// <summary>
    /// CaseNewFlow
    /// </summary>
    public partial class CaseNewFlow : System.Windows.Controls.ContentControl, System.IDisposable, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// Saves three case params, and writes each one to both DefaultData.Instance and
        /// DataReader. The mark is the selected index as text, so choosing the third item stores
        /// "2". DateTime.Now is read separately for each write, and ToString uses the current
        /// culture's format.
        /// </summary>
        private void DamageLevel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // Without this guard, selection changes made before any mouse entry (for example,
            // while the form fills the control) would be saved as a user's mark.
            if (!isDamageEditable) {
                return;
            }
            int newVal = DamageLevel.SelectedIndex;
            Data.DefaultData.Instance.SetCaseParam(env.Envelope_id, "repair_mark", newVal.ToString());
            Data.DataReader.SetCaseParam(env.Envelope_id, "repair_mark", newVal.ToString());
            Data.DefaultData.Instance.SetCaseParam(env.Envelope_id, "repair_mark_user", Data.SessionInfo.Instance.user_id.ToString());
            Data.DataReader.SetCaseParam(env.Envelope_id, "repair_mark_user", Data.SessionInfo.Instance.user_id.ToString());
            Data.DefaultData.Instance.SetCaseParam(env.Envelope_id, "repair_mark_date", DateTime.Now.ToString());
            Data.DataReader.SetCaseParam(env.Envelope_id, "repair_mark_date", DateTime.Now.ToString());
            // Copies the chosen item's background onto the control, so the items are expected to
            // be Labels.
            DamageLevel.Background = ((System.Windows.Controls.Label)DamageLevel.SelectedItem).Background;
        }

        /// <summary>
        /// This flag is never set back to false here, so after the first mouse entry every later
        /// selection change is saved.
        /// </summary>
        private void DamageLevel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            isDamageEditable = true;
        }

        /// <summary>
        /// Raises the start-call event with the owner's phone and records the call as a note.
        /// Nothing happens when env is null or the phone is empty.
        /// </summary>
        private void Button_Click_7(object sender, System.Windows.RoutedEventArgs e) {
            if (env != null && !string.IsNullOrEmpty(env.OwnerPhone)) {
                EvenManager.WFEventManager.Event(this, EvenManager.Events.AsterStartCall, env.OwnerPhone);
                SaveMsgAsNote("Calling to " + env.OwnerPhone);
            }
        }

        /// <summary>
        /// Each mMenuClick handler maps one menu item to one CaseButons value, and passes the
        /// clicked item to MenuClick as the sender.
        /// </summary>
        private void mMenuClick2(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.CaseFolder);
        }

        private void mMenuClick1(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.Result);
        }

        private void mMenuClick3(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.Reexport);
        }

        private void mMenuClick4(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.MergeCase);
        }

        private void mMenuClick5(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.CloseCase);
        }

        private void mMenuClick6(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.Delete);
        }

        private void mMenuClick7(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.Refresh);
        }

        private void mMenuClick8(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.AddFille);
        }

        private void mMenuClick9(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.EditCaseData);
        }

        /// <summary>
        /// Opens the clicked button's own context menu on a normal click, so its submenu appears
        /// without a right-click.
        /// </summary>
        private void Button_Click_8(object sender, System.Windows.RoutedEventArgs e) {

            if (sender is System.Windows.Controls.Button) {
                ((System.Windows.Controls.Button)sender).ContextMenu.IsOpen = true;
            }
        }

        private void Button_Click_9(object sender, System.Windows.RoutedEventArgs e) {
            if (sender is System.Windows.Controls.Button) {
                ((System.Windows.Controls.Button)sender).ContextMenu.IsOpen = true;
            }
        }

        private void mMenuClickMitch1(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.Export);
        }

        private void mMenuClickMitch2(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.ExportAndSend);
        }

        private void mMenuClickMitch3(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.MitchellMSG);
        }

        private void mMenuClickMitch4(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.MitchellJOBSTATUS);
        }

        private void mMenuClickCCC1(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.ExportCCC);
        }

        private void mMenuClickCCC2(object sender, System.Windows.RoutedEventArgs e) {
            MenuClick(sender, CaseFlow.CaseButons.SetCCCJobId);
        }

        /// <summary>
        /// An empty box adds nothing, but it is still cleared. Exceptions from these steps are
        /// caught and ignored.
        /// </summary>
        private void AddCommItem(object sender, System.Windows.RoutedEventArgs e) {
            try {
                var text = AddCommentTextBox.Text;
                if (!string.IsNullOrEmpty(text)) {
                    var txt = CommentCollection.AddItemFull(text);
                    // The new row gets the case, 0, the stored item returned by AddItemFull, and
                    // the collection it belongs to.
                    var x = new Forms.CaseControls.MiniForms.CaseComLine(env, 0, txt, CommentCollection);
                    CommentList.Children.Add(x);
                }

                AddCommentTextBox.Text = "";
            } catch { } 

        }


        /// <summary>
        /// The test uses ActualHeight, the height after layout. A height of 0 collapses the block,
        /// and NaN returns it to automatic sizing. The button's Tag becomes "1" when collapsed and
        /// "0" when shown.
        /// </summary>
        private void ShowHideMenu(object sender, System.Windows.RoutedEventArgs e) {
            if (xMenuBlock.ActualHeight > 0) {
                xMenuBlock.Height = 0;
                if (sender is System.Windows.Controls.Button) {
                    ((System.Windows.Controls.Button)sender).Tag = "1";
                }

            } else {
                xMenuBlock.Height = Double.NaN;
                if (sender is System.Windows.Controls.Button) {
                    ((System.Windows.Controls.Button)sender).Tag = "0";
                }
            }
        }

        /// <summary>
        /// The dialog is modal. If sc_date is still DateTime.MinValue afterwards, no date was
        /// chosen and the label is left as it was.
        /// </summary>
        private void EditscheduleBtn_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            var scw = new Forms.Schedule.NewSchedulingWindow(env);
            scw.ShowDialog();
            if (scw.sc_date != DateTime.MinValue) {
                lblschd.Text = scw.sc_date.ToString("MM/dd/yyyy");
            }
        }

        /// <summary>
        /// Clears the schedule in storage, raises UnscheduleCase with a null sender and the
        /// envelope id, then blanks the label.
        /// </summary>
        private void UnscheduleBtn_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            Data.DefaultData.UnscheduleCase(env.Envelope_id);
            EvenManager.WFEventManager.Event(null, EvenManager.Events.UnscheduleCase, env.Envelope_id);
            lblschd.Text = "";
        }

        /// <summary>
        /// Fixes the box at its first laid-out width, so that long text does not widen it. If
        /// layout has not yet given it a width, no limit is set.
        /// </summary>
        private void AddCommentTextBox_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if (AddCommentTextBox.ActualWidth > 0) {
                AddCommentTextBox.MaxWidth = AddCommentTextBox.ActualWidth;
            }
        }

        private void EditInsurance_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Passes this control as the sender rather than the clicked element.
            MenuClick(this, CaseFlow.CaseButons.CHINS);
        }


        private void mMenuClickCCC3(object sender, System.Windows.RoutedEventArgs e) {
           // Unlike the other menu items, this one pushes the case through DataReader directly
           // instead of going through MenuClick.
           Data.DataReader.PushCaseToCCC(env.Envelope_id);
        }

        private void CheckLinesChange(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Only Hidden counts as unshown. If the mark is Collapsed, needshow is false, so the
            // mark becomes Hidden and all rows are unchecked.
            bool needshow = CheckLinesGal.Visibility == System.Windows.Visibility.Hidden; //if the check mark is (un)shown, mark all lines
            if (needshow)
                CheckLinesGal.Visibility = System.Windows.Visibility.Visible;
            else
                CheckLinesGal.Visibility = System.Windows.Visibility.Hidden;

            MarkCheckLines(needshow);
        }

        /// <summary>
        /// Only children of type CaseFlowDetRow are changed; any other children in STackTAble are
        /// skipped.
        /// </summary>
        private void MarkCheckLines(bool need_checked) {

            foreach (var y in STackTAble.Children) {
                if (y is Forms.CaseControls.MiniForms.CaseFlowDetRow) {
                    ((Forms.CaseControls.MiniForms.CaseFlowDetRow)y).SetCheck(need_checked);
                }
            }
        }
    }
}
