using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.EMessages;
using IxroVio.Helpers;
using IxroVio.Properties;

namespace IxroVio.Forms
{
    /// <summary>
    /// Логика взаимодействия для MessageFromCNF.xaml
    /// </summary>
    public partial class MessageFromCNF : Window
    {
        public int ActiveChatUser;
        public WFItem env;
        private int id;
        public int lastcnt;
        public int usId = 0;
        public long lastId = 0;
        public bool needScrollTask;
        public bool needScrol;
        public IStrategy strategy { get; set; }
        public EvenManager.WFEventManager _event = EvenManager.WFEventManager.Instance;
        public Dictionary<int, List<EstMEssage>> all_chats = new Dictionary<int, List<EstMEssage>>();
        public Dictionary<int, StackPanel> all_chats_panels = new Dictionary<int, StackPanel>();
        private string DbFullPath = DefaultData._instance.cFolder + "\\DataBase\\DBMessage_" +
                                    SessionInfo._instance.user_id.ToString() + ".sqlite";
        public long allM = 1L;
        public int _step = 10;
        public bool firstClick = true;
        private EstMessageItem esm = new EstMessageItem();
        private EstMEssage messsage = new EstMEssage();
        private EstMessageItem vert = new EstMessageItem();

        public MessageFromCNF(WFItem _env, int userId = 0)
        {
            InitializeComponent();
            env = _env;
            id = userId;
            Load();
            lb_part.Content = GetTabs(Forms.CaseControls.CaseDetailWindow.lowerLine);
            openCar.Visibility = Visibility.Visible;

            var r = $" RO {env.env_no.ToString()} ";
            openCar.Content = r;
            _event.RiseAction += RiseAction;
            Closed += (s, a) => _event.RiseAction -= RiseAction;
            foreach (var z in UserList.Children)
            {
                if (z is EstChatUser)
                {
                    var bp = (EstChatUser)z;
                    if (bp.user_id == userId)
                    {
                        lb_user.Content = bp.FName.Content;
                    }
                }
            }

            if (id > 0)
            {
                mScrollU.Visibility = Visibility.Collapsed;
            }
        }

        private string GetTabs(int ind)
        {
            string ret = "";
            switch (CaseControls.CaseDetailWindow.lowerLine)
            {
                case 1:
                    ret = "ESTIMATE";
                    break;
                case 2:
                    ret = "RECEIVED";
                    break;
                case 3:
                    ret = "INVOICES";
                    break;
                case 4:
                    ret = "PAYROLL";
                    break;
                case 5:
                    ret = "PARTS";
                    break;
                case 6:
                    ret = "ORDERED";
                    break;
                case 7:
                    ret = "REPORT";
                    break;
                case 8:
                    ret = "PAYMENTS";
                    break;
            }

            return ret;
        }


        public MessageFromCNF(WFItem _env, List<Forms.CaseControls.MiniForms.CaseFlowPartRow> part, int userId = 0)
        {
            _event = EvenManager.WFEventManager.Instance;
            all_chats = new Dictionary<int, List<EstMEssage>>();
            all_chats_panels = new Dictionary<int, StackPanel>();
            DbFullPath = DefaultData._instance.cFolder + "\\DataBase\\DBMessage_" +
                         SessionInfo._instance.user_id.ToString() + ".sqlite";
            allM = 1L;
            _step = 10;
            firstClick = true;
            esm = new EstMessageItem();
            messsage =new EstMEssage();
            vert = new EstMessageItem();

            InitializeComponent();
            dInput.Text = "";
            env = _env;
            id = userId;
            Load();
            openCar.Visibility = Visibility.Visible;

            var r = $" RO {env.env_no.ToString()} ";
            openCar.Content = r;
            _event.RiseAction += RiseAction;
            Closed += (s, a) => _event.RiseAction -= RiseAction;
            lb_part.Content = GetTabs(Forms.CaseControls.CaseDetailWindow.lowerLine);
            foreach (var child in UserList.Children)
            {
                if (child is EstChatUser)
                {
                    var bp = (EstChatUser)child;
                    if (bp.user_id == userId)
                    {
                        lb_user.Content = bp.FName.Content;
                    }
                }
            }

            if (id > 0)
            {
                mScrollU.Visibility = Visibility.Collapsed;
            }

            foreach (var r0 in part)
            {
                var inv_n = "";
                var oem = "";
                var alt = "";
                var desc = "";
                foreach (var des in r0.InvList.Children)
                {
                    if (des is Forms.CaseControls.MiniForms.PartInvToolItem)
                    {
                        var dd = (Forms.CaseControls.MiniForms.PartInvToolItem)des;
                        if (dd.CheckRow.IsChecked != null)
                        {
                            if (dd.CheckRow.IsChecked.Value)
                            {
                                inv_n += $"{dd.inv.inv_no}, ";
                            }
                        }
                    }
                }

                if (r0.detail != null)
                {
                    if (r0.detail.oem_number != "")
                    {
                        oem = r0.detail.oem_number;
                    }

                    if (r0.detail.alt_num != "")
                    {
                        alt = $" ({r0.detail.alt_num})";
                    }

                    desc = r0.detail.line_description ?? "";
                    dInput.Text +=
                        $"{desc} {oem} {alt}{(string.IsNullOrEmpty(inv_n) ? "" : $" invoices:{inv_n}")}{Environment.NewLine}";
                }
                else
                {
                    oem = r0.OEM.Text;
                    alt = $" ({r0.Alt.Text})";
                    desc = r0.Desc.Text;
                    dInput.Text +=
                        $"{desc} {oem} {alt}{(string.IsNullOrEmpty(inv_n) ? "" : $" invoices:{inv_n}")}{Environment.NewLine}";
                }
            }
        }

        public async void RiseAction(object sender, EvenManager.Events ev, object data)
        {
            switch (ev)
            {
                case EvenManager.Events.ChatUserClick:
                    var Bcd = await EstMessageHelper.ChatUserClick(data, strategy, lb_user, "MessageFromCNF", lb_scroll,
                        _step, lastId, firstClick, usId, lastcnt, ActiveChatUser, false, -1);
                    lastId = Bcd.lastId;
                    usId = Bcd.usId;
                    firstClick = Bcd.firstClick;
                    lastcnt = Bcd.lastcnt;

                    ActiveChatUser = Bcd.ActiveChatUser;
                    break;
    
                case EvenManager.Events.ReplayMsgCNF:
                    var cup = new Label();

                    messsage = await EstMessageHelper.ReplayCase(data, esm, dBorder1, cup, messsage, tDate1, MSG1,
                        CarInfo1, CarName1, FromInfo1, FromName1, carWP, openCar, "MessageFromCNF");
                    break;

                case EvenManager.Events.SearshReplyCase:
                    searchReplyCase(data);
                    break;
            }
        }

        public async Task SetChats1(Dictionary<int, List<EstMEssage>> chats, long sender_id)
        {
            await Dispatcher.BeginInvoke(new Action(delegate()
            {
                all_chats_panels.Clear();
            }));
            foreach (var chat in chats)
            {
                await Dispatcher.BeginInvoke(new Action(delegate()
                {
                    if (!all_chats_panels.ContainsKey(chat.Key))
                        all_chats_panels.Add(chat.Key, new StackPanel());
                }));
                foreach (var mesg in chat.Value)
                {
                    await Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        all_chats_panels[chat.Key].Children.Add(new EstMessageItem(mesg));
                    }));
                }
            }
        }
        public async Task SetChats1(Dictionary<int, List<EstMEssage>> chats, int id)
        {
            if (all_chats_panels.ContainsKey(id))
            {
                all_chats_panels[id].Children.Clear();
                foreach (var chat in chats)
                {
                    await Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        if (!all_chats_panels.ContainsKey(id))
                            all_chats_panels.Add(id, new StackPanel());
                    }));
                    foreach (var mesg in chat.Value)
                    {
                        await Dispatcher.BeginInvoke(new Action(delegate()
                        {
                            all_chats_panels[id].Children.Add(new EstMessageItem(mesg));
                        }));
                    }
                }
            }
            else
            {
                all_chats_panels.Add(id, new StackPanel());
                foreach (var chat in chats)
                {
                    await Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        if (!all_chats_panels.ContainsKey(id))
                            all_chats_panels.Add(id, new StackPanel());
                    }));
                    foreach (var mesg in chat.Value)
                    {
                        await Dispatcher.BeginInvoke(new Action(delegate()
                        {
                            all_chats_panels[id].Children.Add(new EstMessageItem(mesg));
                        }));
                    }
                }
            }
        }

        public void SetChats(Dictionary<int, List<EstMEssage>> chats)
        {
            all_chats_panels.Clear();
            UserList.Children.Clear();
            var newmsg = 0;
            all_chats = chats;
            foreach (var us in DefaultData.Instance.GetUsers(true))
            {
                if (us.user_id != SessionInfo.Instance.user_id)
                {
                    var cvuser = new EstChatUser(us);
                    if (all_chats.ContainsKey(us.user_id))
                    {
                        var g = all_chats[us.user_id].Where(i => i.status != 0 && i.InBound).Count();
                        cvuser.FNameBgr.Background = "#007FFB".ToBrush();
                        cvuser.Abbr.Content = g;
                        if (g > 0)
                        {
                            UserList.Children.Insert(0, cvuser);
                            newmsg += g;
                        }
                        else
                        {
                            UserList.Children.Add(cvuser);
                        }
                    }
                    else
                    {
                        UserList.Children.Add(cvuser);
                    }
                }
            }

            foreach (var chat in chats)
            {
                if (!all_chats_panels.ContainsKey(chat.Key))
                    all_chats_panels.Add(chat.Key, new StackPanel());
                foreach (var mesg in chat.Value)
                {
                    all_chats_panels[chat.Key].Children.Add(new EstMessageItem(mesg));
                }
            }

            if (id > 0)
            {
                SetFirstChatTabId();
            }
            else
            {
                SetFirstChatTab();
            }
        }

        private void SetFirstChatTab()
        {
            try
            {
                var eel = UserList.Children.Count > 0 ? (UIElement) UserList.Children[0] : null;
                if (eel != null && eel is EstChatUser)
                {
                    var us = (EstChatUser) eel;
                    if (us.user_id > 0)
                    {
                        SetChatTab(us.user_id);
                        ActiveChatUser = us.user_id;
                        lb_user.Content = us.FName.Content;
                    }
                }
            }
            catch
            {
            }
        }

        private void SetFirstChatTabId()
        {
            try
            {
                var eel = new EstChatUser(null);
                foreach (EstChatUser child in UserList.Children)
                {
                    if (child.user_id == id)
                    {
                        eel = child;
                        break;
                    }
                }

                if (eel != null)
                    if (eel is EstChatUser)
                    {
                        var us = (EstChatUser) eel;
                        if (us.user_id > 0)
                        {
                            SetChatTab(us.user_id);
                            ActiveChatUser = us.user_id;
                            lb_user.Content = us.FName.Content;
                        }
                    }
            }
            catch
            {
            }
        }

        public async void SetChatTab(int u)
        {
            if (all_chats_panels.ContainsKey(u))
            {
                mScroll1.Content = all_chats_panels[u];
                mScroll1.UpdateLayout();
                mScroll1.ScrollToVerticalOffset(mScroll1.ScrollableHeight);
                if (all_chats.ContainsKey(u))
                    if (all_chats[u].FirstOrDefault(i => i.status != 0 && i.InBound) != null)
                    {
                        await DataReader.SetReadedEstMessage(u, SessionInfo.Instance.user_id, 1);
                        var nef = DefaultData.Instance.UpdateStatusEstMessage(u, SessionInfo.Instance.user_id);
                    }
            }
            else
            {
                all_chats_panels.Add(u, new StackPanel());
                mScroll1.Content = all_chats_panels[u];
                mScroll1.UpdateLayout();
                mScroll1.ScrollToVerticalOffset(mScroll1.ScrollableHeight);
            }

            foreach (var child in UserList.Children)
            {
                if (child is EstChatUser)
                {
                    var cl = (EstChatUser) child;
                    if (cl.user_id == u)
                    {
                        cl.SelectedGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cl.SelectedGrid.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        public async void SetChatTab(UserInfo u)
        {
            if (all_chats_panels.ContainsKey(u.Id))
            {
                mScroll1.Content = all_chats_panels[u.Id];
                mScroll1.UpdateLayout();
                mScroll1.ScrollToVerticalOffset(mScroll1.ScrollableHeight);
                if (all_chats.ContainsKey(u.Id))
                    if (all_chats[u.Id].FirstOrDefault(i => i.status != 0 && i.InBound) != null)
                    {
                        await DataReader.SetReadedEstMessage(u.Id, SessionInfo.Instance.user_id, 1);
                        var i = DefaultData.Instance.UpdateStatusEstMessage(u.Id, SessionInfo.Instance.user_id);
                        strategy.UpdateStatusEstMessage(u.Id, SessionInfo.Instance.user_id, 1);
                        EvenManager.WFEventManager.Event(this, EvenManager.Events.UpdateMsgStatus, i);
                    }
            }
            else
            {
                all_chats_panels.Add(u.Id, new StackPanel());
                mScroll1.Content = all_chats_panels[u.Id];
                mScroll1.UpdateLayout();
                mScroll1.ScrollToVerticalOffset(mScroll1.ScrollableHeight);
            }

            foreach (var child in UserList.Children)
            {
                if (child is EstChatUser)
                {
                    var cl = (EstChatUser) child;
                    if (cl.user_id == u.Id)
                    {
                        cl.SelectedGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cl.SelectedGrid.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        private void CloseEvent()
        {
            Close();
        }

        public void MClose()
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var i = 0;
                if (sender is Grid)
                {
                    int.TryParse(((Grid) sender).Tag.ToString(), out i);
                }

                switch (i)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                            WindowState = WindowState.Normal;
                        else
                            WindowState = WindowState.Maximized;
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                            WindowState = WindowState.Normal;
                        else
                            WindowState = WindowState.Minimized;
                        break;
                }
            }
            catch
            {
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2)
                {
                    if (WindowState == WindowState.Normal)
                        WindowState = WindowState.Maximized;
                    else
                        WindowState = WindowState.Normal;
                }

            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private async void Load()
        {
            if (Properties.Settings.Default.UseDB)
            {
                strategy = new Data.MessageHelper.StratWithSql();
            }
            else
            {
                strategy = new Data.MessageHelper.StratWithOutSql();
            }

            if (Properties.Settings.Default.UseDB)
            {
                DbFullPath = DefaultData._instance.cFolder + "\\DataBase\\DBMessage_" +
                             SessionInfo._instance.user_id.ToString() + ".sqlite";
                await EstMessageHelper.UseDataBase(strategy, DbFullPath, allM);
            }
            EstMessageHelper.DifMessagesChats(
                await strategy.ReadMessages(SessionInfo.Instance.user_id, false, false, -1, -1, 1, 200), out var chats);
            SetChats(chats);
            mScroll1.ScrollToEnd();
        }

        private void searchReplyCase(object sendId)
        {
            try
            {
                StackPanel focusStack = new StackPanel();
                var elId = 0;
                Helpers.DispatcherHelper.WaitForPriority();
                if (sendId is EstMessageItem.SendIds)
                {
                    var sendId2 = (EstMessageItem.SendIds) sendId;
                    foreach (var sp in all_chats_panels.Values)
                    {
                        if (sp != null)
                        {
                            foreach (var ks in sp.Children)
                            {
                                if (ks is EstMessageItem)
                                {
                                    var ems = (EstMessageItem) ks;
                                    if (ems.reId == sendId2.msgId)
                                    {
                                        for (var c = 0; c < sp.Children.Count - 1; c++)
                                            if (sp.Children[c] is EstMessageItem)
                                            {
                                                var si = (EstMessageItem) sp.Children[c];

                                                if (si.mitem.id == ems.reId)
                                                {
                                                    si.gr_back.Background = "#FF37861B".ToBrush();
                                                    vert = si;
                                                    focusStack = sp;
                                                    elId = c;
                                                    break;
                                                }
                                            }
                                    }
                                }
                            }
                        }
                    }
                }

                var bm = (focusStack.Children[elId] as EstMessageItem).TransformToAncestor(focusStack)
                    .Transform(new Point(0, 0));
                mScroll1.ScrollToVerticalOffset(bm.Y);
            }
            catch (Exception)
            {
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SendSlackEvent(string txt, string toname)
        {
            if (!WFSettings.Instance.SlackLog)
                return;
            try
            {
                var ret = DefaultData.Instance.GetUserParam(SessionInfo.Instance.user_id, "slack_login",
                    out var mention);
                var dic = new Dictionary<string, string>();
                dic.Add("USER", SessionInfo.Instance.Name);
                dic.Add("USERTO", toname);
                dic.Add("MSGTEXT", txt);
                Data.SLACK.SlackHandler.SendWFMessage(mention, 6, dic);
            }
            catch
            {
            }
        }

        private async void SendBtn_Click(object sender, RoutedEventArgs e)
        {
            var mess = dInput.Text;
            try
            {
                if (string.IsNullOrEmpty(dInput.Text))
                    return;
                if (ActiveChatUser <= 0)
                    return;
                var sendMessage = EstMessageHelper.GetNewChatMessage(dInput.Text, ActiveChatUser,
                    SessionInfo.Instance.user_id);
                dInput.Text = "";
                sendMessage.SetValue("env_no", env.env_no);
                sendMessage.SetValue("env_id", env.Envelope_id.ToString());
                sendMessage.envelope_id = env.Envelope_id;
                if (gr_colse.Visibility == Visibility.Visible)
                {
                    sendMessage.SetValue("part", lb_part.Content.ToString());
                }

                if (messsage != null && messsage.id > 0)
                {
                    sendMessage.SetValue("message", messsage.message.Replace("=", "eq").Replace(";", ","));
                    sendMessage.SetValue("date", messsage.date.ToString());
                    sendMessage.SetValue("sender_id", messsage.sender_id.ToString());
                    sendMessage.SetValue("InBound", messsage.InBound.ToString());
                    if (messsage.Data.ContainsKey("env_id"))
                        sendMessage.SetValue("data_env_id", messsage.Data["env_id"]);
                    if (messsage.Data.ContainsKey("env_no"))
                        sendMessage.SetValue("data_env_no", messsage.Data["env_no"]);
                }

                dInput.Text = "";
                sendMessage = await DataReader.SaveEstMessage(sendMessage);
                strategy.SaveEstMessage(sendMessage);
                if (sendMessage.id > 0)
                {
                    if (!all_chats_panels.ContainsKey(ActiveChatUser))
                        all_chats_panels.Add(ActiveChatUser, new StackPanel());
                    all_chats_panels[ActiveChatUser].Children.Add(new EstMessageItem(sendMessage));
                    all_chats_panels[ActiveChatUser].UpdateLayout();
                }

                dBorder1.Visibility = Visibility.Collapsed;
                tDate1.Visibility = Visibility.Collapsed;

                var toname = DefaultData.Instance.GetNameOfUser(ActiveChatUser);
                SendSlackEvent(sendMessage.message, toname);
                if (messsage != null && messsage.id > 0)
                {
                    messsage.SetValue("answ", "true");
                    var mess2 = await DataReader.SaveEstMessage(messsage);
                    messsage = mess2;
                    strategy.SaveUpdateEstMessage(messsage);
                }

                ClearRep();
                messsage = null;
                esm.answered_lbl.Visibility = Visibility.Visible;
                mScroll1.ScrollToEnd();
            }
            catch (Exception ex)
            {
                Controls.WMessageBox.Show(ex.Message);
                dInput.Text = mess;
            }
        }

        private void openCar_Click(object sender, RoutedEventArgs e)
        {
            var ww = new Forms.CaseControls.CaseDetailWindow(env.Envelope_id);
            ww.Show();
        }

        private void DInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
                if (e.Key == Key.Return)
                    SendBtn_Click(SendBtn, null);
        }

        private void dInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (dInput.Text.Length > 0)
            {
                PLCHolder.Visibility = Visibility.Hidden;
                SendBtn.Background = "#007FFB".ToBrush();
            }
            else
            {
                PLCHolder.Visibility = Visibility.Visible;
                SendBtn.Background = "#FF5D5D5D".ToBrush();
            }
        }

        private void PLCHolder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PLCHolder.Visibility = Visibility.Hidden;
            dInput.Focus();
        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srchText.Text == "")
                hdLabel.Content = "Search message...";
            else
                hdLabel.Content = "";
            crst.Visibility = srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            foreach (var b in all_chats_panels)
            {
                foreach (var child in b.Value.Children)
                {
                    if (child is EstMessageItem)
                    {
                        var cl = (EstMessageItem) child;
                        if (cl.MSG.Text.ToUpper().Contains(srchText.Text.ToUpper()) |
                            cl.MSG1.Text.ToUpper().Contains(srchText.Text.ToUpper()))
                        {
                            cl.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            cl.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText.Text = "";
        }

        private void srchTextUser_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srchTextUser.Text == "")
                hdLabelUser.Content = "Search user...";
            else
                hdLabelUser.Content = "";
            crstUser.Visibility = srchTextUser.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            foreach (var child in UserList.Children)
            {
                if (child is EstChatUser)
                {
                    var cl = (EstChatUser) child;
                    if (cl.FName.Content.ToString().ToUpper().Contains(srchTextUser.Text.ToUpper()))
                    {
                        cl.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cl.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private async void mScroll1_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (firstClick)
            {
                await Dispatcher.BeginInvoke(new Action(delegate()
                {
                    if (mScroll1.VerticalOffset == 0)
                    {
                        mScroll1.ScrollToVerticalOffset(100000);
                    }
                }));
            }

            if (mScroll1.VerticalOffset == 0 && !needScrol && lastcnt == _step | lastcnt != 0)
            {
                needScrol = true;
                var ch = await strategy.ReadChatMessages(false, SessionInfo.Instance.user_id, usId,
                    Convert.ToInt32(lastId), 10);
                lastcnt = ch.Count();
                Dictionary<int, List<EstMEssage>> cur;
                EstMessageHelper.DifMessagesChats(ch, out cur);
                try
                {
                    if (cur.Count > 0)
                    {
                        lastId = cur[usId][0].id;
                        await SetChats2(cur, usId);
                        SetSendBtn();
                        mScroll1.ScrollToVerticalOffset(10);
                        needScrol = false;
                    }

                    if (lastcnt == 0)
                    {
                        lb_scroll.Visibility = Visibility.Collapsed;
                        needScrol = false;
                    }
                    else
                    {
                        lb_scroll.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception exception)
                {
                }
            }

            firstClick = false;
        }

        public void SetSendBtn()
        {
            SendBtns.Visibility = ActiveChatUser > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public async Task SetChats2(Dictionary<int, List<EstMEssage>> chats, int id)
        {
            foreach (var chat in chats)
            {
                foreach (var mesg in chat.Value.AsEnumerable().Reverse())
                {
                    await Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        all_chats_panels[chat.Key].Children.Insert(0, new EstMessageItem(mesg));
                    }));
                }
            }

            needScrol = false;
        }

        private void crstUser_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchTextUser.Text = "";
        }

        private void delMes_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClearRep();
        }

        private void ClearRep()
        {
            dBorder1.Visibility = Visibility.Collapsed;
            tDate1.Visibility = Visibility.Collapsed;
            messsage = null;
            MSG1.Text = "";
            tDate1.Content = "";
            CarName1.Content = "";
            FromName1.Content = "";
        }

        private void gh_Click(object sender, RoutedEventArgs e)
        {
            gr_colse.Visibility = Visibility.Collapsed;
        }
    }
}
