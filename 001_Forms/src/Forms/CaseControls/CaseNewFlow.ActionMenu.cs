/*
 * Handles the context menus, buttons and mouse clicks on one case card. Each handler reads the
 * shared env case item and then opens a window for that case, writes a change through DataReader
 * or DefaultData, or reshapes part of the card's layout. A status change moves the card inside its
 * WFlow ancestor and queues a delay event on a background task, while archiving raises a
 * WFEventManager event that other views can react to. Some state is shared across calls:
 * CheckPMCoast fills env_pm for AddToCCCPM_Click, DialogMaximized picks the next branch of
 * MaximizeMinimizeDialog, and the export submenu is rebuilt on each opening and unhooked on
 * closing. Many handlers use env without a null check, so the case must be assigned before the
 * menus are used.
 */
using AutoUpdaterDotNET;
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.Data.SLACK;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.EstLineRuleForms;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Forms.Controls.mForms.Notes;
using IxroVio.Forms.FeedForm;
using IxroVio.Forms.QBooks;
using IxroVio.Forms.QBooks.QBOnline;
using IxroVio.Forms.Schedule;
using IxroVio.Forms.WHouse.miniForms;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using DocumentFormat.OpenXml.Bibliography;
using DocumentFormat.OpenXml.Office2013.Word;
using Newtonsoft.Json;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for CaseNewFlow.xaml
    /// </summary>
    public partial class CaseNewFlow : ContentControl, IDisposable
    {

        /// <summary>
        /// ShowDialog blocks until the payment window closes, so the card cannot be used while a
        /// payment is being added.
        /// </summary>
        private void MenuItem_Click_9(object sender, RoutedEventArgs e)
        {
            var addPay = new AddCustomPayment(env);
            addPay.ShowDialog();
        }

        /// <summary>
        /// The menu item's Tag must hold a boxed int status, because the comparison unboxes it with
        /// a direct (int) cast. The card is moved only when the status differs, but the delay event
        /// is queued on every click.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var sd = (MenuItem)sender;
            var tag = sd.Tag;
            // Captured before MoveStatusItem runs, so the event reports the status the case had
            // when the click began.
            var prevStat = env.Status;
            if ((int)tag != env.Status)
            {
                // Looks for an ancestor identified by the string "WFlow"; when none is found, or
                // it is not a WFlow, the card stays where it is.
                var par = ControlHelper.GetParrentObj(this, "WFlow");
                if (par != null && par is WFlow)
                    ((WFlow)par).MoveStatusItem(this, tag);
            }
            // The work runs on a thread-pool task, so the click handler returns without waiting on
            // DelayManager. For example, moving a case from status 3 to 5 queues Status 5 with
            // FStatus 3.
            Task.Run(() =>
            {
                DelayManager.Instance.AddEvent(new Data.EventData.DelayChangeInfo()
                {
                    env_id = env.Envelope_id,
                    Status = Convert.ToInt32(tag),
                    FStatus = prevStat
                });
            });
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // Passes only the case id; whatever subscribes to OpenResult decides what opens.
            WFEventManager.Event(this, Events.OpenResult, env.Envelope_id);
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            // Each click creates a new, non-modal detail window, so several can be open for the
            // same case.
            CaseDetailWindow detail = new CaseDetailWindow(env.Envelope_id);
            detail.Show();
        }

        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            // Only Cancel aborts; any other dialog result goes on to the delete.
            if (WMessageBox.Show("Are your sure want to delete this case " + env.GetYMMShort() + " ?", true, true, false) == DialogResult.Cancel)
                return;
            // The steps run in order: the data delete, then removal of this card from its
            // VirtualizingStackPanel parent, then the notification. If the Parent cast fails, the
            // delete has already run, and the empty catch skips the notification.
            try
            {
                DefaultData.Instance.DeleteCase(env.Envelope_id);
                ((VirtualizingStackPanel)this.Parent).Children.Remove(this);

                SendSlackEvent(env);
            }
            catch { }
        }

        /// <summary>
        /// Does nothing unless SlackLog is on. Otherwise it sends message number 8 under the
        /// current user's stored "slack_login" value, with USER set to the session name and RO set
        /// to the case's env_no. Any exception is swallowed, so a failed send never reaches the
        /// caller.
        /// </summary>
        private void SendSlackEvent(WFItem env)
        {

            if (WFSettings.Instance.SlackLog == false)
            {
                return;
            }
            try
            {
                string login;
                DefaultData.Instance.GetUserParam(SessionInfo.Instance.user_id, "slack_login", out login);
                var dictParam = new Dictionary<string, string>();
                dictParam.Add("USER", SessionInfo.Instance.Name);
                dictParam.Add("RO", env.env_no);
                SlackHandler.SendWFMessage(login, 8, dictParam);
            }
            catch { }
        }

        /// <summary>
        /// Tag is parsed with TryParse, so a non-numeric tag stores priority 0 instead of throwing.
        /// A null Tag throws on ToString and skips SetPriority.
        /// </summary>
        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            try
            {
                int k;
                int.TryParse(((MenuItem)sender).Tag.ToString(), out k);

                DefaultData.Instance.SetPriority(env.Envelope_id, k);
            }
            catch
            {
            }

            // Runs after the try block even when the save failed, so the status column is
            // re-sorted in either case.
            WFEventManager.Event(this, Events.SortColumn, env.Status);
        }

        private void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            try
            {

                // An exception while building or showing the task window is swallowed.
                TaskWindow dd = new TaskWindow(env);
                dd.Show();
            }
            catch { }
        }

        private void Notif_customer(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu Tag carries the message id; an unparsable tag becomes 0.
                int mesid;
                int.TryParse(((MenuItem)sender).Tag.ToString(), out mesid);
                // Id 20 goes to SendInviteMsg and returns early; every other id, including 0, is
                // sent through SendCustomerDfltMsg.
                if (mesid == 20)
                {
                    DataReader.SendInviteMsg(env.Envelope_id);
                    return;
                }
               
                DataReader.SendCustomerDfltMsg(env.Envelope_id, mesid);
            }
            catch { }
        }

        private void MenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            // A new edit window is opened for each click, without blocking the card.
            CaseEditWindow detail = new CaseEditWindow(env);
            detail.Show();
        }
        private void MenuItem_Click_8(object sender, RoutedEventArgs e)
        {
           // Show runs before Load, so the window appears first and fills in its data afterwards.
           if (env != null)
            {
                CheckEmsWindow cew = new CheckEmsWindow(env.Envelope_id);
                cew.Show();
                cew.Load();
            }     
        }
        private void MenuItem_Click_7(object sender, RoutedEventArgs e)
        {
            // Receives the whole case item rather than only its id.
            EstimatesListWindow elw = new EstimatesListWindow(env);
            elw.Show();
        }

        private void ExportColorApp_Click(object sender, RoutedEventArgs e)
        {

            // Runs the export with the case id and gives the user no confirmation afterwards.
            DataReader.ExportColorApp(env.Envelope_id);

        }

        

        private void AddInvPayment_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item's tag is passed as a string together with the case, and the window
            // is modal.
            QBReceivePaymentWindow rec = new QBReceivePaymentWindow(ControlHelper.GetStringTag(sender), env);
            rec.ShowDialog();
        }

        private void SendMitchellEMS_Click(object sender, RoutedEventArgs e)
        {

            string ems;
            // The parameter is parsed only when GetParam reports that it exists; otherwise the
            // user gets a message box instead of the send window.
            if (env.GetParam("mitchell_estimates", out ems))
            {
                var ems_list = MitchellEstimate.ParseEstimatesFromString(ems);
                SendMitchellEMS ee = new SendMitchellEMS(ems_list, env);
                ee.ShowDialog();
            }
            else
            {
             WMessageBox.Show("There are now estimates loaded", true, false);
            }
        }

        private void NotesAttention_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the same notes window as ContextNote_Click, here from a mouse press on the
            // attention marker.
            var nt = new NotesWindow(env);
            nt.Show();

        }


        /// <summary>
        /// Syncs the menus with the settings and the per-case flag. The whole group shows only when
        /// MitchellEnable is true, and exactly one of EnableStatusMSG and DisableStatusMSG is
        /// visible: when the case flag reads true, the enable item is shown.
        /// </summary>
        private void SetMitchellBtns()
        {
            MitchellMenuBtns.Visibility = (Data.WFSettings.Instance.MitchellEnable == true) ? Visibility.Visible : Visibility.Collapsed;

            bool disabled;
            DefaultData.Instance.GetBoolCaseParam(env.Envelope_id, "mitchell_statmsg_disable", out disabled);

            EnableStatusMSG.Visibility = disabled
                                        ? Visibility.Visible : Visibility.Collapsed;

            DisableStatusMSG.Visibility = disabled
                                        ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Tag 51 writes "true" and any other tag writes "false". The value goes through DataReader
        /// and then DefaultData. SetMitchellBtns reads it back from DefaultData, so that write must
        /// come before the refresh for the two menu items to swap.
        /// </summary>
        private void DisableStatusMSG_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                try
                {
                    int tag;
                    int.TryParse(((MenuItem)sender).Tag.ToString(), out tag);
                    if (tag == 51)
                    {
                        DataReader.SetCaseParam(env.Envelope_id, "mitchell_statmsg_disable", "true");
                        DefaultData.Instance.SetCaseParam(env.Envelope_id, "mitchell_statmsg_disable", "true");
                    }
                    else
                    {
                        DataReader.SetCaseParam(env.Envelope_id, "mitchell_statmsg_disable", "false");
                        DefaultData.Instance.SetCaseParam(env.Envelope_id, "mitchell_statmsg_disable", "false");
                    }
                    SetMitchellBtns();
                }
                catch { }
            }
        }

        private void ContextNote_Click(object sender, RoutedEventArgs e)
        {
            var nt = new NotesWindow(env);
            nt.Show();
        }

        private void ECDCustom_Click(object sender, RoutedEventArgs e)
        {
            // After the modal ECD window closes, the case's collection data is refreshed, whether
            // or not anything was changed.
            var nt = new ManualECD(env);
            nt.ShowDialog();
            DefaultData.Instance.UpdateItemsCollData(env.Envelope_id);
        }
        private async void CSIRequest(object sender, RoutedEventArgs e)
        {
            // Awaits the request for this case and shows nothing about its outcome.
            await DataReader.CSIRequest(env.Envelope_id);
        }

        private void Schedule_Click(object sender, RoutedEventArgs e)
        {
            var schedule = new NewSchedulingWindow(env);
            // Modal, so the card waits until scheduling is finished.
            schedule.ShowDialog();
        }

        private void CutIn_Click(object sender, RoutedEventArgs e)
        {
            // Opened from the menu with false as the second argument; the image click passes true.
            var cutIn = new CutInWindow(env, false);
            cutIn.Show();
        }

        private void CutInImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same window as CutIn_Click, but reached from the image, with true as the second
            // argument.
            var cutIn = new CutInWindow(env, true);
            cutIn.Show();
        }

        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }

        /// <summary>
        /// Tags 14 and 15 open the invoice window with a second argument of false and true
        /// respectively, and QBOnlineEnabled picks the online or desktop class. Tag 16 opens the
        /// check window. Any other tag, including 0 from an unparsable one, does nothing.
        /// </summary>
        private void AddInvoiceBtn_Click(object sender, RoutedEventArgs e)
        {
            int tag;
            int.TryParse(((MenuItem)sender).Tag.ToString(), out tag);
            switch (tag)
            {
                case 14:
                    if (WFSettings.Instance.QBOnlineEnabled)
                    {
                        var qb = new QBooksOnlineAdd(env, false);
                        qb.Show();
                    }
                    else
                    {
                        QBooks.QBooks qb = new QBooks.QBooks(env, false);
                        qb.Show();
                    }
                    break;
                case 15:
                    if (WFSettings.Instance.QBOnlineEnabled)
                    {
                        var qb = new QBooksOnlineAdd(env, true);
                        qb.Show();
                    }
                    else
                    {
                        QBooks.QBooks qb = new QBooks.QBooks(env, true);
                        qb.Show();
                    }
                    break;
                case 16:
                    QBChek chk = new QBChek(env);
                    chk.Show();
                    break;
            }
        }

        private void CaseComment_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returns at once when the language setting is "EN". Otherwise it makes two passes over
        /// the detail rows: the first collects every trimmed label, and after one awaited
        /// translation request the second replaces each label that has a non-empty entry. Rows with
        /// no entry, or an empty translation, keep their text. Duplicate labels get the same
        /// translation, because each row looks up its own trimmed text. Any failure, including from
        /// the request, is swallowed and leaves the labels unchanged.
        /// </summary>
        public async void GetEstimateLang()
        {
            if (WFSettings.Instance.language == "EN")
                return;
            try
            {
                var terms = new List<string>();
                foreach (var child in STackTAble.Children)
                {
                    if (child is CaseFlowDetRow)
                    {
                        var detrow = (CaseFlowDetRow)child;

                        terms.Add(detrow.LabelDesc.Text.Trim());
                    }
                }
                var dict = await DataReader.GetTranslation(terms, Data.WFSettings.Instance.language);
                foreach (var child in STackTAble.Children)
                {
                    if (child is CaseFlowDetRow)
                    {
                        var detrow = (CaseFlowDetRow)child;
                        if (dict.ContainsKey(detrow.LabelDesc.Text.Trim()) && !string.IsNullOrEmpty(dict[detrow.LabelDesc.Text.Trim()]))
                        {
                            // RowLoaded is cleared for the label assignment and restored right
                            // after it.
                            detrow.RowLoaded = false;
                            detrow.LabelDesc.Text = dict[detrow.LabelDesc.Text.Trim()];
                            detrow.RowLoaded = true;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        internal void AddPersons_Click(object sender, RoutedEventArgs e)
        {
            // Passes the case together with the col field.
            AddStaffForCase na = new AddStaffForCase(env, col);
            na.Show();
        }

        private async void EF_Click(object sender, RoutedEventArgs e)
        {
            TestWindow tw = new TestWindow();
            tw.Show();

        }

        /// <summary>
        /// Joins every checked comment line, trimmed and followed by CRLF, into one note; two
        /// checked lines "A " and " B" give "A\r\nB\r\n". With nothing checked, no window opens.
        /// After the modal window closes, IsSent is read, and only when it is true are the checked
        /// lines marked as sent.
        /// </summary>
        private void SendCommToMitchellBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (env == null)
                return;

            string noteText = "";
            foreach (var child in CommentList.Children)
            {
                if (child is CaseComLine)
                {
                    var line = (CaseComLine)child;
                    if (line.Check.IsChecked.HasValue && line.Check.IsChecked.Value)
                        noteText += line.Text.Text.Trim() + "\r\n";
                }
            }
            if (!string.IsNullOrEmpty(noteText))
            {
                var msg = new MitchellMSG(env);
                msg.NoteText.Text = noteText;
                msg.ShowDialog();
                var r = msg.IsSent;
                if (r)
                {
                    // The lines are scanned again instead of being kept from the first pass.
                    // Because the dialog was modal, the same lines are still checked.
                    foreach (var child in CommentList.Children)
                    {
                        if (child is CaseComLine)
                        {
                            var line = (CaseComLine)child;
                            if (line.Check.IsChecked.HasValue && line.Check.IsChecked.Value)
                                line.SentIsMitchel(r);;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the payment-link window from the case amounts. The services total comes from
        /// the "customer_off_serv_list" parameter, and the previous payment comes from "prev_pay".
        /// Each amount stays 0 when its parameter is missing or does not parse.
        /// </summary>
        private void MenuItem_Click_11(object sender, RoutedEventArgs e)
        {


            double luvDated = env.deductable + env.bett_amnt;

            double servAmnt = 0;
            double prevSum = 0;
            string addcust;
            if (env.GetParam("customer_off_serv_list", out addcust))
            { servAmnt = CaseHelper.GetAddServicesTotal(addcust, true);
            }
            string prev_pay;
            if (env.GetParam("prev_pay", out prev_pay)) {
                double.TryParse (prev_pay, out prevSum); }
            // The title is the short vehicle text, a line break, then "Claim: " and the claim
            // value.
            var payTitle = env.GetYMMShort() + "\r\n Claim: "+env.claim;
            string payMsg = ParseSmsPayPalMsg(env);
            var pay = new SendPayPalPaymentLink(env.Envelope_id, env.deductable, env.bett_amnt, servAmnt, payTitle, payMsg);
            pay.prev_pay = prevSum;

            // Each checkbox is ticked only when its amount is positive, and CheckUncheck runs once
            // after all of them are set. For example, deductible 500, bett 0, services 120 and
            // previous 0 tick only DedCheck and ServCheck.
            pay.cor = env.GetDCor(false);
            if(env.deductable > 0)
                pay.DedCheck.IsChecked = true; 
            if (env.bett_amnt > 0)
                pay.BettCheck.IsChecked = true;
            if (servAmnt > 0)
            pay.ServCheck.IsChecked = true;
            if (prevSum > 0)
            pay.PrevPayCheck.IsChecked = true;

            pay.CheckUncheck();
            pay.Show();
        }

        /// <summary>
        /// Returns an empty string for a null case; otherwise it returns a greeting built from
        /// OwnerName.
        /// </summary>
        private string ParseSmsPayPalMsg(WFItem env)
        {
            string rez = "";
            if (env != null)
            {
                rez = "Dear " + env.OwnerName + ", please follow the link to pay for your :";
            }
            return rez;
        }

        private void pmntShowPaypallBtn_Click(object sender, RoutedEventArgs e)
        {
            var pay = new PayPallShowWindow();
           pay.Show();
        }

        private void FreezeAssign_Click(object sender, RoutedEventArgs e)
        {
            // Returns without opening anything when no case is assigned.
            if (env == null)
                return;
            var freeze = new FrozenLaborAssign(env.Envelope_id);
            freeze.Show();
        }

        private void SetCaseClosed_Click(object sender, RoutedEventArgs e)
        {
            // The menu swaps to SetCaseOpen once the date dialog closes, without checking what the
            // dialog returned.
            var closeDate = new CloseRODateWindow(env.Envelope_id);
            closeDate.ShowDialog();
            SetCaseClosed.Visibility = Visibility.Collapsed;
            SetCaseOpen.Visibility = Visibility.Visible;

        }
        private void SetCaseOpen_Click(object sender, RoutedEventArgs e)
        {
            // Sends the current local time as Unix time with "false", then swaps the menu back so
            // the close action is offered again.
            DataReader.SetCaseClosed(env.Envelope_id, DateHelper.GetUnixTime(DateTime.Now).ToString(), "false");
            SetCaseClosed.Visibility = Visibility.Visible;
            SetCaseOpen.Visibility = Visibility.Collapsed;
        }
        private void MenuItem_Click_12(object sender, RoutedEventArgs e)
        {
            // Passes an empty string as the freeze value for this case.
            DataReader.SetCaseDifferenceFreeze(env.Envelope_id, "");
        }

        private void MenuItem_Click_13(object sender, RoutedEventArgs e)
        {
            var add = new AddCCCNewLine(env);
            add.Show();
        }

        private void SuplDiff_Click(object sender, RoutedEventArgs e)
        {
            // The return value of GetParam is not checked, so CaseDiffWindow receives whatever the
            // out parameter holds when "freeze_difference" is missing.
            string s;
            env.GetParam("freeze_difference", out s);
            var diff = new CaseDiffWindow(s);
            diff.Show();
        }

        /// <summary>
        /// Only a Grid sender is handled. The car image is collapsed when the grid is narrower than
        /// 1200 units and shown at 1200 or more.
        /// </summary>
        private void CaseInfo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is Grid)
            {
                if (((Grid)sender).ActualWidth < 1200)
                {
                    CarImg.Visibility = Visibility.Collapsed;
                }
                else
                {
                    CarImg.Visibility = Visibility.Visible;
                }
            }
        }

        private void MaximizeDialog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MaximizeMinimizeDialog();
        }

        /// <summary>
        /// DialogMaximized selects the branch and is flipped inside it, so each call toggles
        /// between the centered and docked layouts.
        /// </summary>
        private void MaximizeMinimizeDialog()
        {
            if (!DialogMaximized)
            {
                DialogMaximized = true;
                DialogGrid.Width = 600;
                // DialogGrid is detached from the border before it is added to the center grid,
                // because a WPF element can have only one logical parent and adding it while still
                // attached throws.
                DialogLeftBorder.Child = null;
                DialogCenterGrid.Children.Add(DialogGrid);
                DialogCenterGrid.Visibility = Visibility.Visible;
                dInput.Height = 200;
                dInput.Width = 550;
                // The scroll area takes the main grid's height minus 340; a 900-unit grid leaves
                // 560.
                mScroll.Height = mGrid.ActualHeight - 340;
                dInput.FontSize = 16;
                grid_srch.Margin = new Thickness(0, 0, 0, 200);
                MinimizeDialog.Visibility = Visibility.Visible;
                MaximizeDialog.Visibility = Visibility.Collapsed;

            }
            else
            {
                DialogMaximized = false;
                // The width is taken from the border before the grid is re-parented, so it matches
                // the docked column.
                DialogGrid.Width = DialogLeftBorder.ActualWidth;
                // Removed from the center grid before it becomes the border's child again, for the
                // same single-parent rule.
                DialogCenterGrid.Children.Remove(DialogGrid);
                DialogLeftBorder.Child = DialogGrid;
                DialogCenterGrid.Visibility = Visibility.Collapsed;
                dInput.Height = 80;
                dInput.Width = 240;

                mScroll.Height = 500;
                dInput.FontSize = 12;
                // NaN returns the templates panel to automatic height. The size handler is then
                // re-run with null arguments, so that handler must tolerate nulls.
                Templates.Height = Double.NaN;
                ContentControl_SizeChanged(null, null);
                grid_srch.Margin = new Thickness(0, 0, 0, 80);
                MinimizeDialog.Visibility = Visibility.Collapsed;
                MaximizeDialog.Visibility = Visibility.Visible;

            }
        }

        private async void MenuItem_Click_14(object sender, RoutedEventArgs e)
        {
            // The confirmation appears only after the awaited export completes.
            await DataReader.ExportEntegral(env.Envelope_id);
            WMessageBox.Show("EMS Exported", false, false);
        }
        
        /// <summary>
        /// Rebuilds the export submenu from the company's EmsExportFolders each time the menu
        /// opens. Clearing first keeps items from piling up across openings. Each folder key is
        /// both the padded header and the Tag that EmsExportClick reads back, and FindResource
        /// throws if the style resource is not found.
        /// </summary>
        private void TAction_ContextMenuOpening(object sender, RoutedEventArgs e) {
            ExportMenuItem.Items.Clear();
            foreach (var kv in SessionInfo.Instance.CompanyInfo.EmsExportFolders)
            {
                var emitem = new MenuItem()
                {
                    FontSize = 16,
                    Header = " " + kv.Key + " ",
                    Foreground = ("#FFFFFF").ToBrush(),
                    Style = (Style)FindResource("EstMenuItemStyle"),
                    Tag = kv.Key
                };
                emitem.Click += EmsExportClick;
                emitem.Background = ("#333333").ToBrush();
                emitem.Padding = new Thickness(5);
                emitem.BorderThickness = new Thickness(0);
                ExportMenuItem.Items.Add(emitem);
            }
            // With no export folders, the submenu item is collapsed.
            if (ExportMenuItem.Items.Count == 0)
            {
                ExportMenuItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Needs a non-empty tag and an assigned case. The message box is shown once ExportEMSToApp
        /// returns.
        /// </summary>
        private void EmsExportClick(object sender, RoutedEventArgs e) {
            var key = ControlHelper.GetStringTag(sender);
            if (!string.IsNullOrEmpty(key) && env != null)
            {
                DataReader.ExportEMSToApp(env.Envelope_id, key);
                WMessageBox.Show("Exporting EMS to "+key, false, false, true);
            }
        }

        /// <summary>
        /// Detaches EmsExportClick from the generated items when the menu closes; the items
        /// themselves stay until the next opening clears them.
        /// </summary>
        private void TAction_ContextMenuClosing(object sender, RoutedEventArgs e) {
            try
            {
                foreach (var item in ExportMenuItem.Items)
                {
                    if (item is MenuItem)
                        ((MenuItem)item).Click -= EmsExportClick;
                }
            }
            catch
            { }
        }

        private void RefreshPTLines_Click(object sender, RoutedEventArgs e)
        {
            SetPTLines();
        }

        private void OpenPTBtn_Click(object sender, RoutedEventArgs e){
            try
            {
                string path;
                // Runs only when "pt_folder_url" exists and is non-empty. Process.Start hands the
                // value to the shell, and any error is shown to the user as its message.
                if (env.GetParam("pt_folder_url", out path) && !string.IsNullOrEmpty(path))
                {
                    Process.Start(path);
                }
            }
            catch(Exception ex)
            {
                WMessageBox.Show(ex.Message, false, false);
            }
        }
        /// <summary>
        /// Builds one AddLineByRule for each detail row that has an est_rule and skips the others.
        /// The window opens only when at least one line was collected.
        /// </summary>
        private void AddToCCC_Click(object sender, RoutedEventArgs e) {
            try {
                List<AddLineByRule> lines = new List<AddLineByRule> ();
                foreach (var child in STackTAble.Children) {
                if (child is CaseFlowDetRow)
                    {
                        var detrow = (CaseFlowDetRow)child;
                        if (detrow.est_rule != null)
                        {
                            var item = new AddLineByRule(detrow.est_rule);
                            lines.Add(item);
                        }
                    }
                }
                if (lines.Count > 0) {
                    var addlines = new AddLinesToSystemWindow(lines, env);
                    addlines.ShowDialog();
                }
            }
            catch { }
        }

        /// <summary>
        /// Sums act_price over the detail rows whose description contains both "PAINT" and
        /// "MATERIALS", in any case, into env_pm, rounded to two places. The button is updated only
        /// when EstSystem is "M"; for other systems its visibility is left as it was. For example,
        /// rows of 40.10 and 25.00 give 65.10, and a color_coast of 80 shows the button.
        /// </summary>
        private void CheckPMCoast() {
            env_pm = 0;
            foreach (var child in STackTAble.Children)
            {
                if (child is CaseFlowDetRow)
                {
                    var detrow = (CaseFlowDetRow)child;
                    if (detrow.detail != null && detrow.detail.line_description.ToUpper().Contains("PAINT") && detrow.detail.line_description.ToUpper().Contains("MATERIALS"))
                    {
                         env_pm+= Convert.ToDouble(detrow.detail.act_price);
                    }
                }
            }
            env_pm = Math.Round(env_pm, 2);
          var j_pm=  Math.Round(env.color_coast, 2);
            if (this.env.EstSystem == "M")
            {
                if (j_pm > env_pm)
                {
                    AddToCCCPM.Visibility = Visibility.Visible;
                }
                else
                    AddToCCCPM.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Relies on env_pm from the latest CheckPMCoast run. It adds a single paint-materials line
        /// for the shortfall, so 80 minus 65.10 adds 14.90. Nothing opens when the estimate already
        /// covers the cost.
        /// </summary>
        private void AddToCCCPM_Click(object sender, RoutedEventArgs e)
        {
           var  j_pm = Math.Round(env.color_coast, 2);
            List<AddLineByRule> lines = new List<AddLineByRule>();
            if (j_pm > env_pm)
            {
                lines.Add(new AddLineByRule("Spcl PAINT MATERIALS", 0, 1, j_pm - env_pm,0,0));
            }
            if (lines.Count > 0)
            {
                var addlines = new AddLinesToSystemWindow(lines, env);
                addlines.ShowDialog();
            }
        }

        /// <summary>
        /// Sets the transmit date to now in three places: through DataReader, on the case item, and
        /// on the label. The label format has two spaces after the month.
        /// </summary>
        private void lblUpdt_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DataReader.Updatetransmitt(env.Envelope_id);
            env.transmit_date = DateTime.Now;
            LBL_UPDATED.Text = DateTime.Now.ToString("MMM  dd, yyyy");
        }

        private void lblArch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (WMessageBox.Show("Are you sure want to archive this case?", true, true, false) == DialogResult.OK)
                {
                    // The transmit date is pushed back DaysRead plus 15 days from today, so a
                    // DaysRead of 30 gives a date 45 days ago.
                    var d = DateTime.Today.AddDays( 0- (WFSettings.Instance.DaysRead + 15));
                    DataReader.Updatetransmitt(env.Envelope_id, d);
                    env.transmit_date = d;
                    LBL_UPDATED.Text = d.ToString("MMM  dd, yyyy");
                    
                    //{"Item":"141287"}

                    WFEventManager.Event(null, Events.CaseDeleted, Newtonsoft.Json.Linq.JObject.Parse(JsonConvert.SerializeObject(new { Item = env.Envelope_id })));

                    // After the CaseDeleted event is raised with the case id, an enclosing
                    // CaseDetailWindow, if there is one, is closed.
                    var par = ControlHelper.GetParrentObj(this, "CaseDetailWindow");
                    if (par != null)
                        ((CaseDetailWindow)par).MClose();
                }
            }
            catch { }
        }
        /// <summary>
        /// Toggles by measured height: a visible block gets Height 0, and a collapsed one returns
        /// to automatic height (NaN). A Button sender's Tag records the state, "1" for collapsed
        /// and "0" for expanded. Hide_Custinfo and Hide_Staffinfo follow the same pattern.
        /// </summary>
        private void Hide_Geninfo(object sender, RoutedEventArgs e)
        {
            if (xGeneralInfoBlock.ActualHeight > 0)
            {
                xGeneralInfoBlock.Height = 0;
                if (sender is Button)
                    ((Button)sender).Tag = "1";
            }
            else
            {
                xGeneralInfoBlock.Height = Double.NaN;
                if (sender is Button)
                    ((Button)sender).Tag = "0";
            }
        }
        private void Hide_Custinfo(object sender, RoutedEventArgs e)
        {
            if (xGeneralCustomerInfo.ActualHeight > 0)
            {
                xGeneralCustomerInfo.Height = 0;
                if (sender is Button)
                    ((Button)sender).Tag = "1";
            }
            else
            {
                xGeneralCustomerInfo.Height = Double.NaN;
                if (sender is Button)
                    ((Button)sender).Tag = "0";
            }
        }
        private void Hide_Staffinfo(object sender, RoutedEventArgs e)
        {
            if (xGeneralStaffInfo.ActualHeight > 0)
            {
                xGeneralStaffInfo.Height = 0;
                if (sender is Button)
                    ((Button)sender).Tag = "1";
            }
            else
            {
                xGeneralStaffInfo.Height = Double.NaN;
                if (sender is Button)
                    ((Button)sender).Tag = "0";
            }
        }
        /// <summary>
        /// The button must have a ContextMenu assigned; the menu is opened in code instead of by
        /// right-click.
        /// </summary>
        private void ActionEstButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                var bt = (Button)sender;
                bt.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Collapses all three info blocks at once and marks the sender with Tag "1". There is no
        /// restore here; each block reopens through its own toggle, which sees a measured height of
        /// 0 once layout has run.
        /// </summary>
        private void MaximizeEstView(object sender, RoutedEventArgs e)
        {
            xGeneralInfoBlock.Height = 0;
            if (sender is Button)
                ((Button)sender).Tag = "1";

            xGeneralCustomerInfo.Height = 0;
            if (sender is Button)
                ((Button)sender).Tag = "1";

            xGeneralStaffInfo.Height = 0;
            if (sender is Button)
                ((Button)sender).Tag = "1";

        }
    }
}
