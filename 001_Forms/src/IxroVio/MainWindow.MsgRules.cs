using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using IxroVio.Forms.EMessages;
using Newtonsoft.Json.Linq;

namespace IxroVio
{
    /// <summary>
    /// The main window's events that no screen handles: the errors shown to the user (ShowError, ShowErrorBaloon),
    /// the calls list (ShowCalls, AsterNewCall) in its place gr_calls, and the new estimate messages: shown at the
    /// start (gr_NewStartMessages), counted and lit in the message place gr_sms, which opens their case's messages
    /// </summary>
    public partial class MainWindow
    {
        private readonly DispatcherTimer baloonTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
        private readonly List<string> errorsShown = new List<string>();
        // the messages shown at the start, whose read/done state the cache follows
        private readonly List<EstMEssage> startShown = new List<EstMEssage>();

        /// <summary>
        /// After sign-in: listens to the events, reads the line rules, and shows the user's new estimate messages
        /// </summary>
        private async Task StartMsgRules()
        {
            if (strategy == null)
                strategy = new Data.MessageHelper.StratWithOutSql();
            baloonTimer.Tick += (s, e) => { baloonTimer.Stop(); br_Baloon.Visibility = Visibility.Hidden; };
            WFEventManager.Instance.RiseAction += MsgRulesAction;
            DataReader.GetEstLineRules();
            await DefaultData.Instance.AddEstMessages(await DataReader.ReadMessages(true));
            ShowNewEstMessages(DefaultData.Instance.NewEstMessages(SessionInfo.Instance.user_id));
        }

        private void MsgRulesAction(object sender, Events ev, object data)
        {
            switch (ev)
            {
                case Events.ShowError:
                    Dispatcher.BeginInvoke(new Action(() => ShowError(Convert.ToString(data))));
                    break;
                case Events.ShowErrorBaloon:
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tb_Baloon.Text = Convert.ToString(data);
                        br_Baloon.Visibility = Visibility.Visible;
                        baloonTimer.Stop();
                        baloonTimer.Start();
                    }));
                    break;
                case Events.ShowCalls:
                    Dispatcher.BeginInvoke(new Action(ShowCalls));
                    break;
                case Events.AsterNewCall:
                    if (data is Ring ring)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var call = DefaultData.Instance.AddCall(ring.CallerID1.ToString());
                            // the caller's case card, which closes itself after 20 s
                            if (call.env_id > 0)
                                gr_AsterCalls.Children.Add(new Forms.FeedForm.AsterCall(call.env_id));
                            var flow = gr_flows.Children.OfType<ChatFlow>().FirstOrDefault(f => f.isCalls);
                            if (flow != null && flow.Visibility == Visibility.Visible)
                            {
                                flow.LoadCalls();
                                return;
                            }
                            call_show_now = true;
                            gr_calls.Visibility = Visibility.Visible;
                            SetColorBoolPlace(gr_calls, call_show_now);
                        }));
                    }
                    break;
                case Events.ReceivedNewEstMessage:
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (data is List<EstMEssage> list)
                            ShowNewEstMessages(list);
                        SetMsgPlace();
                    }));
                    break;
                case Events.UpdateCntNewChatsInFlow:
                case Events.UpdateCntNewTasksInFlow:
                case Events.UpdateMsgStatus:
                    Dispatcher.BeginInvoke(new Action(SetMsgPlace));
                    break;
                // a message deleted by others (the event socket): out of the kept messages and the count
                case Events.EstMessageDeleted:
                    if (data is JToken deleted)
                        strategy.SaveUpdateEstMessage(new EstMEssage(deleted), true);
                    Dispatcher.BeginInvoke(new Action(SetMsgPlace));
                    break;
            }
        }

        // a data layer's or a form's error, once while the same one is shown
        private void ShowError(string text)
        {
            if (errorsShown.Contains(text))
                return;
            errorsShown.Add(text);
            WMessageBox.Show(text, true, false, true);
            errorsShown.Remove(text);
        }

        // the calls list (ChatFlow(true)) shown beside the screen; its place gr_calls goes unlit
        private void ShowCalls()
        {
            var flow = gr_flows.Children.OfType<ChatFlow>().FirstOrDefault(f => f.isCalls);
            if (flow == null)
            {
                gr_flows.Children.Add(new ChatFlow(true));
            }
            else
            {
                flow.LoadCalls();
                flow.Visibility = Visibility.Visible;
            }
            call_show_now = false;
            SetColorBoolPlace(gr_calls, call_show_now);
        }

        private void gr_calls_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowCalls();
        }

        /// <summary>
        /// The open messages to the user not shown yet go into the start panel (EstMessageItem as a new one)
        /// </summary>
        private void ShowNewEstMessages(List<EstMEssage> list)
        {
            foreach (var m in list.Where(m => m.id > 0 && m.user_id == SessionInfo.Instance.user_id && m.sender_id != m.user_id
                && ((m.type == EstMessageType.DIALOG && m.status != 0) || (m.type == EstMessageType.TASK && m.status == 1))))
            {
                if (DicEstMesItem.ContainsKey(m.id))
                    continue;
                var item = new EstMessageItem(m, true);
                DicEstMesItem.Add(m.id, item);
                startShown.Add(m);
                gr_NewStartMessages.Children.Add(item);
            }
            br_NewStartMessages.Visibility = gr_NewStartMessages.Children.Count > 0 ? Visibility.Visible : Visibility.Hidden;
            SetMsgPlace();
        }

        /// <summary>
        /// The count of the user's open messages and tasks in the message place, lit while there are any
        /// </summary>
        private void SetMsgPlace()
        {
            foreach (var m in startShown)
                DefaultData.Instance.UpdateStatusEstMessage(m);
            int n = DefaultData.Instance.NewEstMessages(SessionInfo.Instance.user_id).Count;
            lb_sms.Content = n > 0 ? "SMS " + n : "SMS";
            msg_show_now = n > 0;
            if (msg_show_now)
                gr_sms.Visibility = Visibility.Visible;
            SetColorBoolPlace(gr_sms, msg_show_now);
        }

        /// <summary>
        /// The message place opens the messages of the case of the newest open message (of the newest message with a
        /// case when none is open): there it is read, answered and its case opened
        /// </summary>
        private void gr_sms_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var me = SessionInfo.Instance.user_id;
            List<EstMEssage> all;
            lock (DefaultData.Instance.est_messages)
                all = DefaultData.Instance.est_messages.Where(m => m.envelope_id > 0).OrderByDescending(m => m.id).ToList();
            var msg = DefaultData.Instance.NewEstMessages(me).FirstOrDefault(m => m.envelope_id > 0) ?? all.FirstOrDefault();
            if (msg == null || !DefaultData.Instance.GetItem(msg.envelope_id, out WFItem env, false, false))
            {
                WFEventManager.Event(this, Events.ShowErrorBaloon, "No messages of a case");
                return;
            }
            new MessagesWindow(env).Show();
        }
    }
}
