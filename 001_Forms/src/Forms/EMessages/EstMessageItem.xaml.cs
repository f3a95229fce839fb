/*
 * Shows one estimate message as a WPF control and lets the user dismiss it, complete it, reply to
 * it or open its case. The constructor fills two areas. The quoted original goes in dBorder1, read
 * from named entries in the message's data dictionary, and the message itself goes in dBorder.
 * When built with newmes, the control sits in MainWindow's gr_NewStartMessages panel. The handlers
 * that dismiss it remove its message id from the static MainWindow.DicEstMesItem, take it out of
 * that panel and set a status. They then save through DataReader.SaveEstMessage and
 * MainWindow.strategy in that order, and raise WFEventManager events so counters refresh. A reply
 * copies the original's fields into the new message's data under the same keys the constructor
 * reads, so the reply can later show the original as a quote.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.EMessages
{
    /// <summary>
    /// Interaction logic for EstMessageItem.xaml
    /// </summary>
    public partial class EstMessageItem : UserControl
    {
        /// <summary>
        /// Payload of the SearshReplyCase event raised by dBorder1_MouseDown: the quoted original's
        /// id and the displayed message's sender.
        /// </summary>
        public class SendIds
        {
            public int senderId { get; set; }
            public int msgId { get; set; }
        }

        /// <summary>
        /// The displayed message; handlers change its status and save it.
        /// </summary>
        public EstMEssage mitem;
        /// <summary>
        /// Sender id as text, compared by GetDelMesId to find every control showing a message from
        /// the same sender.
        /// </summary>
        public string sIdDel = "";
        public string mess = "";
        /// <summary>
        /// Filled through the out parameters of the constructor's Get*Data lookups; env_id is later
        /// used by openCar_Click and reId by dBorder1_MouseDown.
        /// </summary>
        public int env_id;
        public string send_id = "";
        public bool InB;
        public int env_no;
        public string data_env_no = "";
        public string data_env_id = "";
        public string part = "";
        public bool answered;
        public int reId;
        public int type;
        /// <summary>
        /// True when built as a new message; right-click and body click act only then, and Done
        /// removes the control from the new-message panel only then.
        /// </summary>
        public bool nm = false;

        /// <summary>
        /// Recipient of replies sent from this control; SendBtn_Click does nothing when it is zero
        /// or less.
        /// </summary>
        public int answerId;
        /// <summary>
        /// Id of the displayed message; SendBtn_Click looks it up in MainWindow.DicEstMesItem to
        /// decide whether the original still counts as new.
        /// </summary>
        public long answerMesId;

        public List<EstMEssage> estMes = new List<EstMEssage>();

        /// <summary>
        /// Set from the right-click sender when the message is not new and that sender is an
        /// EstMessageItem; ReplayBtn_Click raises a reply event only when it is set.
        /// </summary>
        public EstMessageItem estmsg;
        /// <summary>
        /// Shared by all instances; set to true after a new message is dismissed by right-click.
        /// </summary>
        public static bool NeedUpload = false;

        public EstMessageItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With newmes, cm is hidden, the UsercontrolWithGlow style is applied, the message is
        /// added to estMes, and the answer panel is shown unless _type is 2.
        /// </summary>
        public EstMessageItem(EstMEssage m, bool newmes = false)
        {
            InitializeComponent();
            nm = newmes;


            mitem = m;
            answerId = m.sender_id;
            answerMesId = m.id;

            // em gathers the quoted original from data entries; each field is set only when its
            // lookup succeeds, otherwise it keeps the EstMEssage default.
            DateTime dt = new DateTime();
            EstMEssage em =new EstMEssage();

            if (m.GetDateData("date", out dt)) {em.date = dt; }
            if (m.GetStringData("message", out mess)) { em.message = mess; }
            if (m.GetIntData("type", out type)) { em._type = type; }
            // Convert.ToInt32 returns 0 for null text and throws FormatException for non-numeric
            // text.
            if (m.GetStringData("sender_id", out send_id)) { em.sender_id = Convert.ToInt32(send_id); }
            if (m.GetIntData("env_id", out env_id)) { em.envelope_id = Convert.ToInt32(env_id); }
            if (m.GetIntData("ReId", out reId)) { em.id = reId; }
            if (m.GetBoolData("InBound", out InB))
            {
                if(InB == false)
                {
                    em.InBound = false;
                }
                else 
                {
                    em.InBound = true;
                }
            }
            // A part entry reveals gr_colse and shows the part text in lb_part.
            if (m.GetStringData("part", out part))
            {
                gr_colse.Visibility = Visibility.Visible;
                lb_part.Content = part;
            }



            sIdDel = m.sender_id.ToString();
            // The quote block appears only when the data held message text; its border Tag carries
            // the original's id.
            if (em.message != "")
            {
                dBorder1.Tag = em.id;
                dBorder1.Visibility = Visibility.Visible;
                if (em._type == 2)
                {
                    IsTask.Visibility = Visibility.Visible;
                }
                tDate1.Visibility = Visibility.Visible;
                // Same colour rule as the main block: #F2EFCA for inbound, #F0F0F0 for outbound.
                if (em.InBound)
                {
                    dBorder1.Background = "#F2EFCA".ToBrush();
                }
                else
                {
                    dBorder1.Background = "#F0F0F0".ToBrush();
                }
                MSG1.Text = em.message;


                // Abbreviated month, two spaces, two-digit day and year, then 12-hour time with
                // AM/PM designator.
                tDate1.Content = em.date.ToString("MMM  dd, yyyy") + " at " + em.date.ToString("hh:mm tt");

                if (em.envelope_id > 0)
                {


                    CarInfo1.Visibility = Visibility.Visible;
                    CarName1.Content = em.GetStringVal("vehicle");


                }

                if (em.sender_id > 0)
                {

                    FromInfo1.Visibility = Visibility.Visible;
                    if (em.sender_id == SessionInfo.Instance.user_id)
                    {
                        string sendName = DefaultData.Instance.GetNameOfUser(em.sender_id);
                        FromName1.Content = sendName;
                    }
                    else
                    {
                        FromName1.Content = DefaultData.Instance.GetNameOfUser(em.sender_id);
                    }
                }


                if (m.GetBoolData("answ", out answered) && answered)
                {
                    answered_lbl.Visibility = Visibility.Visible;
                }

                // data_env_no and data_env_id come from entries a reply copies from its original
                // (see SendBtn_Click) and become the openCar label and Tag.
                if (m.GetStringData("data_env_no", out data_env_no))
                {
                    carWP.Visibility = Visibility.Visible;
                    openCar.Visibility = Visibility.Visible;
                    openCar.Visibility = Visibility.Visible;
                    openCar.Content = " RO: " + data_env_no.ToString() + " ";


                }
                if (m.GetStringData("data_env_id", out data_env_id))
                {

                    openCar.Tag = data_env_id;

                }

            }

            // The delete button is shown only when SessionInfo reports a manager or estimator.
            if (SessionInfo.Instance.IsManagerOrEstim())
            {

                DelBtn.Visibility = Visibility.Visible;

            }

            // Inbound messages align left with #F2EFCA, outbound ones align right with #F0F0F0.
            if (m.InBound)
            {
                dBorder.Background = "#F2EFCA".ToBrush();

                MainFlow.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                dBorder.Background = "#F0F0F0".ToBrush();
                MainFlow.HorizontalAlignment = HorizontalAlignment.Right;
            }




            MSG.Text = m.message;
            tDate.Content = m.date.ToString("MMM  dd, yyyy") + " at " + m.date.ToString("hh:mm tt");
            // Done is offered only for tasks not yet finished; 2 is the status DoneBtn_MouseDown
            // stores.
            if (m.type == EstMessageType.TASK && m.status != 2)
            {


                DoneBtn.Visibility = Visibility.Visible;
            }

            if (m.envelope_id > 0)
            {

                CarInfo.Visibility = Visibility.Visible;
                CarName.Content = mitem.GetStringVal("vehicle");
            }

            if (m.sender_id > 0)
            {

                FromInfo.Visibility = Visibility.Visible;

                if (m.sender_id == SessionInfo.Instance.user_id)
                {
                    string sendname = DefaultData.Instance.GetNameOfUser(m.sender_id);
                    FromName.Content = sendname;
                }
                else
                {
                    FromName.Content = DefaultData.Instance.GetNameOfUser(m.sender_id);
                }
            }

            // Runs after the data_env_no block, so an env_no above zero replaces the openCar label
            // with the displayed message's RO number.
            if (m.GetIntData("env_no", out env_no) && env_no > 0)
            {


                openCar.Visibility = Visibility.Visible;
                openCar.Content = " RO: " + env_no.ToString() + " ";
            }

            if (m.GetBoolData("answ", out answered) && answered)
            {
                answered_lbl.Visibility = Visibility.Visible;
            }

            if (newmes)
            {

                cm.Visibility = Visibility.Hidden;
                this.Style = (Style)FindResource("UsercontrolWithGlow");
                estMes.Add(m);
                if (m._type != 2)
                {
                    stp_answ.Visibility = Visibility.Visible;

                }
            }
        }

        private void openCarMdown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Double-click copies the text and shows a balloon confirming it.
        /// </summary>
        private void MSG_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Clipboard.SetText(MSG.Text);
            WFEventManager.Event(this, Events.ShowErrorBaloon, "Message text copied to clipboard");
        }

        /// <summary>
        /// Opens the case only when the message is tied to an envelope.
        /// </summary>
        private void CarName_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (mitem.envelope_id > 0)
            {
                CaseDetailWindow detailWin = new CaseDetailWindow(mitem.envelope_id, false, -1);

                detailWin.Show();
            }
        }

        private async void DoneBtn_Click(object sender, RoutedEventArgs e)
        {



        }

        /// <summary>
        /// Removing and re-adding the control puts it last in its StackPanel; other parent types
        /// are left alone and any exception is swallowed.
        /// </summary>
        private void MoveMsgDown()
        {

            try
            {
                if (this.Parent is StackPanel)
                {
                    StackPanel stplist = (StackPanel)this.Parent;
                    stplist.Children.Remove(this);
                    stplist.Children.Add(this);

                }
            }
            catch
            {

            }

        }



        /// <summary>
        /// After confirmation the message goes to DataReader and then the strategy with the second
        /// argument true, and only then is the control removed from its parent.
        /// </summary>
        private async void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (WMessageBox.Show("Are you sure want to delete message?", true, true, false) == DialogResult.OK)
            {



                await DataReader.SaveEstMessage(mitem, true);
                MainWindow.strategy.SaveUpdateEstMessage(mitem, true);
                ControlHelper.RemoveFromParent(this);
            }
        }

        /// <summary>
        /// Inside a MessageFromCNF parent the reply event is ReplayMsgCNF, elsewhere ReplayMsg;
        /// either is raised only when estmsg was set by a right-click.
        /// </summary>
        private void ReplayBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ControlHelper.GetParrentObj(this, "MessageFromCNF") != null)
            {
                if (estmsg != null)
                {
                    WFEventManager.Event(this, Events.ReplayMsgCNF, estmsg);
                }
            }
            else
            {

                if (estmsg != null)
                {
                    WFEventManager.Event(this, Events.ReplayMsg, estmsg);
                }
            }

        }

        /// <summary>
        /// For a new message, right-click dismisses it: status 0, out of the panel and dictionary,
        /// saved to both stores, and the status counter is refreshed.
        /// </summary>
        private async void MainFlow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (nm)
            {


                FrameworkElement fe = ControlHelper.GetParrentObj(this, "MainWindow");
                if (fe is MainWindow)
                {
                    // Status is set before saving so both stores receive the cleared value.
                    mitem.status = 0;
                    MainWindow mw = (MainWindow)fe;
                    mw.gr_NewStartMessages.Children.Remove(this);
                    await DataReader.SaveEstMessage(mitem, false);
                    MainWindow.DicEstMesItem.Remove(mitem.id);
                    MainWindow.strategy.SaveUpdateEstMessage(mitem, false);

                    WFEventManager.Event(null, Events.UpdateMsgStatus, 1);
                    // When msg_show_now is set an emptied panel keeps br_NewStartMessages visible;
                    // otherwise it is hidden.
                    if (MainWindow.msg_show_now)
                    {
                        if (mw.gr_NewStartMessages.Children.Count == 0)
                        {
                            mw.br_NewStartMessages.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (mw.gr_NewStartMessages.Children.Count == 0)
                        {
                            mw.br_NewStartMessages.Visibility = Visibility.Hidden;
                        }
                    }

                    NeedUpload = true;
                }
            }
            else
            {
                if (sender is EstMessageItem)
                {
                    estmsg = (EstMessageItem)sender;
                }
            }
        }

        private void openCar_Click(object sender, RoutedEventArgs e)
        {
            CaseDetailWindow detailWin = new CaseDetailWindow((long)env_id, false, -1);

            detailWin.Show();
        }

        /// <summary>
        /// Asks listeners to locate the case of the quoted original, using reId and the displayed
        /// message's sender.
        /// </summary>
        private void dBorder1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WFEventManager.Event(this, Events.SearshReplyCase, new SendIds()
            {
                msgId = reId,
                senderId = mitem.sender_id,
            });
           
        }

        private void gr_back_MouseMove(object sender, MouseEventArgs e)
        {
            gr_back.Background = Brushes.Transparent;

        }

        /// <summary>
        /// Compares as text, so a control matches when its sIdDel equals senderId's decimal form;
        /// dictionary values that are not EstMessageItem are skipped, and the list is empty when
        /// nothing matches.
        /// </summary>
        private List<EstMessageItem> GetDelMesId(long senderId)
        {
            List<EstMessageItem> res = new List<EstMessageItem>();

            foreach (var item in MainWindow.DicEstMesItem)
            {
                if(item.Value is EstMessageItem)
                {
                    EstMessageItem control = (EstMessageItem)item.Value;

                    if(control.sIdDel == senderId.ToString())
                    {
                        res.Add(control);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Clicking a new message clears every new message from the same sender, including this
        /// one. Each is removed from the dictionary and panel, then set to status 0 and saved, and
        /// the whole list is then announced with ReceivedNewEstMessage.
        /// </summary>
        private async void dBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (nm)
            {
                // Matches are gathered into a list first, so the dictionary is not modified while
                // GetDelMesId enumerates it.
                List<EstMessageItem> estMessageItems = GetDelMesId(mitem.sender_id);

                foreach (var item in estMessageItems)
                {
                    MainWindow.DicEstMesItem.Remove(item.mitem.id);
                    FrameworkElement fe = ControlHelper.GetParrentObj(item, "MainWindow");
                    if (fe is MainWindow)
                    {
                        MainWindow mw = (MainWindow)fe;
                        mw.gr_NewStartMessages.Children.Remove(item);
                        if (mw.gr_NewStartMessages.Children.Count == 0)
                        {
                            mw.br_NewStartMessages.Visibility = Visibility.Hidden;
                        }
                    }
                    fe = ControlHelper.GetParrentObj(item, "MainWindow");
                    if (fe != null)
                    {
                        if (fe is MainWindow)
                        {
                            MainWindow mw = (MainWindow)fe;
                            mw.gr_NewStartMessages.Children.Remove(item);
                        }
                    }
                }


                List<EstMEssage> estMEssages = new List<EstMEssage>();
                foreach (var item in estMessageItems)
                {
                    item.mitem.status = 0;
                    estMEssages.Add(item.mitem);
                    await DataReader.SaveEstMessage(item.mitem, false);
                    MainWindow.strategy.SaveUpdateEstMessage(item.mitem, false);
                    // UpdateMsgStatus fires once per saved message, so the counter is refreshed
                    // once for each message cleared.
                    WFEventManager.Event(null, Events.UpdateMsgStatus, 1);
                }

                WFEventManager.Event(null, Events.ReceivedNewEstMessage, estMEssages);
            }
        }

        /// <summary>
        /// Marks the message done with status 2, saves it to both stores, updates the cached copy
        /// in DefaultData and refreshes the message and task counters.
        /// </summary>
        private async void DoneBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mitem.status = 2;

            await DataReader.SaveEstMessage(mitem, false);
            MainWindow.strategy.SaveUpdateEstMessage(mitem, false);
            DefaultData.Instance.UpdateStatusEstMessage(mitem);

            WFEventManager.Event(null, Events.UpdateMsgStatus, 1);
            WFEventManager.Event(null, Events.UpdateCntNewTasksInFlow, 1);
            // Removed from the dictionary even when the control is not a new message.
            MainWindow.DicEstMesItem.Remove(mitem.id);

            if (nm)
            {

                FrameworkElement fe = ControlHelper.GetParrentObj(this, "MainWindow");
                if (fe is MainWindow)
                {
                    MainWindow mw = (MainWindow)fe;
                    mw.gr_NewStartMessages.Children.Remove(this);
                    if (mw.gr_NewStartMessages.Children.Count == 0)
                    {
                        mw.br_NewStartMessages.Visibility = Visibility.Hidden;
                    }
                }

            }

        }

        private async void SendBtn_Click(object sender, RoutedEventArgs e)
        {
            // Captured before the try so the catch can restore the typed text after a failed send.
            string mess = tbx_msg.Text;
            try
            {
                if (string.IsNullOrEmpty(tbx_msg.Text))
                    return;

                if (answerId <= 0)
                    return;


                EstMEssage message = EstMessageHelper.GetNewChatMessage(tbx_msg.Text, answerId, SessionInfo.Instance.user_id);
                // The box is cleared before saving; the catch puts the text back if saving throws.
                tbx_msg.Text = "";

                // Only an original with a positive id is quoted: its fields are copied under the
                // keys the constructor reads for the quote block.
                if (mitem.id > 0)
                {
                    // Each "=" becomes "eq" and each ";" becomes ",", so the stored quote contains
                    // neither character.
                    message.SetValue("message", mitem.message.Replace("=", "eq").Replace(";", ","));
                    message.SetValue("env_id", mitem.envelope_id.ToString());
                    message.SetValue("date", mitem.date.ToString());
                    message.SetValue("sender_id", mitem.sender_id.ToString());
                    message.SetValue("InBound", mitem.InBound.ToString());
                    message.SetValue("ReId", mitem.id.ToString());
                    message.SetValue("type", mitem._type.ToString());

                    // The original's own env_id and env_no entries become data_env_id and
                    // data_env_no, which the constructor turns into the openCar button.
                    if (mitem.Data.ContainsKey("env_id"))
                    {
                        message.SetValue("data_env_id", mitem.Data["env_id"]);
                    }
                    if (mitem.Data.ContainsKey("env_no"))
                    {
                        message.SetValue("data_env_no", mitem.Data["env_no"]);
                    }

                }

                // If the original is still listed as new, replying also dismisses it: status 0,
                // saved, and removed from the dictionary and the new-message panel.
                if (MainWindow.DicEstMesItem.ContainsKey(answerMesId))
                {
                    mitem.status = 0;
                    await DataReader.SaveEstMessage(mitem, false);
                    MainWindow.strategy.SaveUpdateEstMessage(mitem, false);
                    WFEventManager.Event(null, Events.UpdateMsgStatus, 1);
                    MainWindow.DicEstMesItem.Remove(mitem.id);
                    FrameworkElement fe = ControlHelper.GetParrentObj(this, "MainWindow");
                    if (fe is MainWindow)
                    {
                        MainWindow mw = (MainWindow)fe;
                        mw.gr_NewStartMessages.Children.Remove(this);
                        if (mw.gr_NewStartMessages.Children.Count == 0)
                        {
                            mw.br_NewStartMessages.Visibility = Visibility.Hidden;
                        }
                    }
                }

                // The message returned by DataReader replaces the local one before it is passed to
                // the strategy and to the chat.
                message = await DataReader.SaveEstMessage(message, false);
                await MainWindow.strategy.SaveEstMessage(message, false);

                WFEventManager.Event(null, Events.AddSendMessageInChat, message);
            }
            catch (Exception ex)
            {
                WMessageBox.Show(ex.Message, false, false, true);
                tbx_msg.Text = mess;
            }
        }

        /// <summary>
        /// Either Ctrl key plus Return sends; SendBtn_Click is called directly with null event
        /// args, which it does not read.
        /// </summary>
        private void tbx_msg_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl)))
            {
                if (e.Key == Key.Return)
                {
                    SendBtn_Click(SendBtn, null);
                }
            }
        }
    }
}
