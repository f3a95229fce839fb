/*
 * Runs a case window with four views: text messages, notes, per-user chat conversations, and
 * tasks, all scoped to the case item passed to the constructor. Menu_Click switches the grids.
 * Messages and notes are filled from DataReader.ReadMessges, split on the to_num marker "999".
 * Chats come from strategy.ReadCaseMessages via SetChats, which keeps one StackPanel per key in
 * all_chats_panels. Template buttons and @-placeholder popups draw on the static DefData and
 * DefTemp dictionaries, which LoadTempl or LoadTempl1 refill from the case before use. The
 * constructor subscribes RiseAction to the shared WFEventManager, so other windows can open chats,
 * replies and reply searches here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms.Notes;
using IxroVio.Forms.EMessages;
using IxroVio.Helpers;
using IxroVio.Properties;
using IxroVio.ViewModels;
using static IxroVio.Helpers.EstMessageHelper;

namespace IxroVio.Forms
{
    /// <summary>
    /// Логика взаимодействия для MessagesWindow.xaml
    /// </summary>
    public partial class MessagesWindow : System.Windows.Window
    {
        /// <summary>
        /// Singleton event hub; the constructor hooks RiseAction to its RiseAction event, and the
        /// send handlers publish update events through the static WFEventManager.Event.
        /// </summary>
        public WFEventManager _event = WFEventManager.Instance;
        /// <summary>
        /// Case shown by this window; its Envelope_id keys every read and send, and its fields
        /// supply the placeholder values built in LoadTempl and LoadTempl1.
        /// </summary>
        private WFItem env;
        /// <summary>
        /// Caret offset of dInput, captured each time that box loses keyboard focus.
        /// </summary>
        public int cursorPosition = 0;
        int cursorPosition1 = 0;
        /// <summary>
        /// Category name chosen by the last pad button (see PatBtnsClick); static, so every open
        /// MessagesWindow shares it, and ShowDialogsForManager passes it to SetChats.
        /// </summary>
        public static string TagFor = "";
        public static Dictionary<string, string> DefTemp = new Dictionary<string, string>();
        /// <summary>
        /// Maps {brace} placeholders to case values; AddMdown and AddMdown1 substitute them into
        /// template text before inserting it.
        /// </summary>
        public static Dictionary<string, string> DefData = new Dictionary<string, string>();
        /// <summary>
        /// Chat item most recently highlighted by searchReplyCase.
        /// </summary>
        private EstMessageItem vert = new EstMessageItem();

        /// <summary>
        /// Title-bar drag area: a left double-click toggles between maximized and normal, and any
        /// left press then starts DragMove so the window can be dragged.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2)
                    if (WindowState == WindowState.Normal)
                    {
                        WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        WindowState = WindowState.Normal;
                    }

            if (e.ChangedButton == MouseButton.Left)
                DragMove();

        }

        private void CloseEvent()
        {
            Close();
        }

        /// <summary>
        /// Closes the window; Ellipse_MouseDown calls it for the button tagged 1.
        /// </summary>
        public void MClose()
        {
            this.Close();
        }

        /// <summary>
        /// The strategy is picked from the UseDB setting once here. SetPads picks it again on every
        /// call, so a change to the setting takes effect the next time a chat category opens.
        /// </summary>
        public MessagesWindow(WFItem _env)
        {
            InitializeComponent();
            // Bindings in the window resolve against the shared LanguageVM instance rather than
            // against this class.
            DataContext = LanguageVM.INS;
            env = _env;
            _event.RiseAction += RiseAction;

            if (Properties.Settings.Default.UseDB)
            {
                strategy = new Data.MessageHelper.StratWithSql();
            }
            else
            {
                strategy = new Data.MessageHelper.StratWithOutSql();
            }
        }

        /// <summary>
        /// Source of case messages for the chat view; every ReadCaseMessages call in this class
        /// goes through it.
        /// </summary>
        public IStrategy strategy { get; set; }
        /// <summary>
        /// Window control buttons: the sender Grid's Tag selects 1 close, 2 maximize or restore, 3
        /// minimize or restore. A non-Grid sender or a non-numeric Tag leaves i at 0, so nothing
        /// happens, and a null Tag throws inside the try and is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var i = 0;
                if (sender is Grid)
                    int.TryParse(((Grid)sender).Tag.ToString(), out i);
                switch (i)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Minimized;
                        }
                        break;

                }
            }
            catch
            {
               
            }
        }
        //Слушатель ивэнтов
        

        private async void RiseAction(object sender, Events ev, object data)
        {
            // Handles events published through WFEventManager; async void because
            // ShowDialogsForManager awaits a read before rebuilding the chats.
            switch (ev)
            {
                // A chat user was picked: show that user's panel and make them the active
                // recipient. SendBtn_est_Click refuses to send while ActiveChatUser_est is not
                // above 0, and SetSendBtn_est shows the send buttons to match.
                case Events.ChatUserClick:

                    if (data is UserInfo)
                    {
                        UserInfo d = (UserInfo)data;
                        SetChatTab(d);
                        ActiveChatUser_est = d.Id;
                        lb_user.Content = d.Name;
                        SetSendBtn_est();
                    }
                    break;
                case Events.ReplayMsg:


                    // Fills the reply preview (dBorder1, MSG1, tDate1 and the car and sender rows)
                    // from the clicked item. It also stores the item in esm and its message in
                    // messsage_est, so the next chat send quotes it and marks it answered.
                    if (data is EstMessageItem)
                    {
                        dBorder1.Visibility = Visibility.Visible;
                        this.esm = (EstMessageItem)data;
                        esm.carWP.Visibility = Visibility.Visible;
                        messsage_est = esm.mitem;
                        dBorder1.Visibility = Visibility.Visible;
                        tDate1.Visibility = Visibility.Visible;
                        var m = esm.mitem;
                        // Inbound messages get the yellowish preview background and outbound ones
                        // the grey one.
                        if (m.InBound)
                        {
                            dBorder1.Background = "#F2EFCA".ToBrush();
                        }
                        else
                        {
                            dBorder1.Background = "#F0F0F0".ToBrush();
                        }


                        MSG1.Text = m.message;

                        // Month, two spaces, day and year, then a 12-hour time with AM/PM, both
                        // formatted with the current culture.
                        tDate1.Content = m.date.ToString("MMM  dd, yyyy") + " at " + m.date.ToString("hh:mm tt");
                        // The vehicle row appears only for messages tied to a case (envelope_id
                        // above 0).
                        if (m.envelope_id > 0)
                        {
                            CarInfo1.Visibility = Visibility.Visible;

                            CarName1.Content = m.GetStringVal("vehicle");
                        }

                        // The sender row needs a positive sender_id; either branch takes the
                        // display name from DefaultData for that id.
                        if (m.sender_id > 0)
                        {
                            FromInfo1.Visibility = Visibility.Visible;
                            if (m.sender_id == SessionInfo.Instance.user_id)
                            {
                                string estimator =
                                    DefaultData.Instance.GetNameOfUser(m.sender_id);
                                FromName1.Content = estimator;
                            }
                            else
                            {
                                FromName1.Content = DefaultData.Instance.GetNameOfUser(m.sender_id);
                            }
                        }

                        // The open-case button needs both keys: env_no is its caption, and env_id
                        // goes into Tag for openCar_Click to convert to a long.
                        if (m.Data.ContainsKey("env_id") &&
                            m.Data.ContainsKey("env_no"))
                        {
                   
                            carWP.Visibility = Visibility.Visible;
                            openCar.Visibility = Visibility.Visible;
                            openCar.Content = m.Data["env_no"];
                            openCar.Tag = m.Data["env_id"];
                        }
                    }
                    break;
                case Events.SearshReplyCase:
                    searchReplyCase(data);
                    break;
                // a reply sent from a message of the message place: it joins the chat with its user, as one sent here
                case Events.AddSendMessageInChat:
                    if (data is EstMEssage sent && all_chats_panels.ContainsKey(sent.user_id))
                        all_chats_panels[sent.user_id].Children.Add(new EstMessageItem(sent, false));
                    break;

                // Reloads every message of the case and rebuilds the chat list under the current
                // TagFor category. When the event carries a Dialogs, SetChats shows only the
                // conversation between that pair.
                case Events.ShowDialogsForManager:
                    List<EstMEssage> messageList = await strategy.ReadCaseMessages(env.Envelope_id);
                    Dialogs dial = new Dialogs();
                    if (data is Dialogs)
                    {
                        dial = (Dialogs)data;
                    }

                    await SetChats(messageList, TagFor, dial);
                    break;
            }
        }
        /// <summary>
        /// Passed to EstMessageHelper.UseDataBase on every SetPads call that uses the database.
        /// </summary>
        public long allM = 1;
        /// <summary>
        /// Per-user SQLite path under DefaultData's cFolder; the field initializer reads both
        /// singletons when the window is constructed, so they must already exist. SetPads computes
        /// the path again before each database use.
        /// </summary>
        private string DbFullPath = DefaultData._instance.cFolder + "\\DataBase\\DBMessage_" + SessionInfo._instance.user_id + ".sqlite";
        /// <summary>
        /// Finds the message a reply points at and scrolls to it. For each chat panel, an item
        /// whose reId equals the requested msgId marks the panel. The item in that panel whose own
        /// id equals the reId is painted green, kept in vert, and its index recorded. If nothing
        /// matches, panel stays a new empty StackPanel, Children[0] throws, and the catch leaves
        /// the scroll position unchanged.
        /// </summary>
        private void searchReplyCase(object sendId)
        {
            try
            {
                var panel = new StackPanel();
                var ind = 0;
                DispatcherHelper.WaitForPriority();
                if (sendId is EstMessageItem.SendIds)
                {
                    EstMessageItem.SendIds id = (EstMessageItem.SendIds)sendId;


                    foreach (var chat in all_chats_panels.Values)
                    {
                        if (chat != null)
                            foreach (object item in chat.Children)
                            {
                                if (item is EstMessageItem)
                                {
                                    EstMessageItem mes = (EstMessageItem)item;
                                    if (mes.reId == id.msgId)
                                    {
                                        // break leaves only this inner loop, so the outer loops
                                        // keep scanning and the last match found wins panel and
                                        // ind.
                                        for (int i = 0; i < chat.Children.Count - 1; i++)
                                        {
                                            if (chat.Children[i] is EstMessageItem)
                                            {
                                                EstMessageItem mi = (EstMessageItem)chat.Children[i];
                                                if (mi.mitem.id == mes.reId)
                                                {
                                                    mi.gr_back.Background = "#FF37861B".ToBrush();
                                                    vert = mi;
                                                    panel = chat;
                                                    ind = i;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                    }
                }

                // TransformToAncestor maps the item's top-left corner into the panel's
                // coordinates; that Y becomes the vertical offset of mScroll1.
                Point p = ((EstMessageItem)panel.Children[ind])
                    .TransformToAncestor(panel)
                    .Transform(new Point(0, 0));
                mScroll1.ScrollToVerticalOffset(p.Y);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Builds the chat view from a flat message list. DifMessages groups the messages into
        /// chats keyed by int, one EstChatUser row is made per distinct user pair, and one
        /// StackPanel of EstMessageItem per key goes into all_chats_panels. With dial null every
        /// message is shown; with dial set, only messages between dial's two users are. An empty
        /// list only clears the scroll content and leaves the previous user rows and panels in
        /// place.
        /// </summary>
        public async Task SetChats(List<EstMEssage> l, string param = "", Dialogs dial = null)
        {

            try
            {
                // Detach the old panel first so a stale conversation is not shown while the
                // rebuild runs.
                mScroll1_est.Content = null;
                if (l.Count > 0)
                {
                    var chats = new System.Collections.Generic.Dictionary<int, List<EstMEssage>>();

                    // Awaiting BeginInvoke waits until the clear has run on the UI thread, so
                    // panels added later never mix with old ones.
                    await this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        all_chats_panels.Clear();
                        UserList.Children.Clear();
                    }));

                    // Either branch hands param (the category name, or "" for all) to DifMessages;
                    // only the chats output is used here, and s and s1 are ignored.
                    if (param != "")
                    {
                        DifMessages(l, param, out var s, out var s1, out chats);
                    }
                    else
                    {
                        DifMessages(l, param, out var s, out var s1, out chats);
                    }

                    // One Dialogs entry per distinct (user_id, sender_id) pair, in the order the
                    // pairs first appear in chats.
                    List<Dialogs> UniqChats = new List<Dialogs>();
                    foreach (var uChat in chats.Values)
                    {
                        foreach (var uMessage in uChat)
                        {
                            Dialogs dl = new Dialogs();
                            dl.userr_id = uMessage.user_id;
                            dl.sender_id = uMessage.sender_id;
                            if (UniqChats.FirstOrDefault(x => x.userr_id == dl.userr_id & x.sender_id == dl.sender_id) == null)
                            {
                                UniqChats.Add(dl);
                            }
                        }
                    }

                    // Drops reversed duplicates so each conversation is listed once. For example,
                    // (userr 5, sender 7) is kept; a later (userr 7, sender 5) finds an entry with
                    // userr 5 and sender 7 in dubl and is skipped.
                    var dubl = new List<Dialogs>();
                    foreach (var unique in UniqChats)
                    {
                        if (dubl.FirstOrDefault(x => x.userr_id == unique.sender_id & x.sender_id == unique.userr_id) == null)
                        {
                            dubl.Add(unique);
                        }
                    }

                    UniqChats = dubl;

                    await this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        foreach (Dialogs i in UniqChats)
                        {
                            // Both users of the pair are looked up in DefaultData, and the
                            // EstChatUser row is built from them.
                            DialogPersons dp = new DialogPersons();
                            dp.user = DefaultData.Instance.GetUsers(i.userr_id);

                            dp.sender = DefaultData.Instance.GetUsers(i.sender_id);

                            EstChatUser chatuser = new EstChatUser(dp.user, dp.sender);
                            UserList.Children.Add(chatuser);
                        }
                    }));


                    // Kept so SetChatTab can check a user's messages for unread inbound ones.
                    all_chats = chats;
                    if (dial == null)
                    {
                        // The header takes the first row's displayed name; if the first child is
                        // not an EstChatUser, the header is left as it was.
                        if (UserList.Children.Count > 0)
                        {
                            if (UserList.Children[0] is EstChatUser)
                            {
                                EstChatUser user = (EstChatUser)UserList.Children[0];
                                lb_user.Content = user.FName.Content.ToString();
                            }
                        }

                        foreach (var item in chats)
                        {
                            // Each key gets a panel once; the ContainsKey guard keeps a key
                            // already added in this run from throwing in Dictionary.Add.
                            await this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                if (!all_chats_panels.ContainsKey(item.Key))
                                    all_chats_panels.Add(item.Key, new StackPanel());
                            }));
                            foreach (var message in item.Value)
                            {
                                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                                {
                                    // Each message is added in its own awaited dispatcher call, so
                                    // items appear in list order.
                                    all_chats_panels[item.Key].Children.Add(new EstMessageItem(message, false));
                                }));

                            }
                        }



                        // Opens the panel keyed by the first pair's sender_id. When UniqChats is
                        // empty or no panel has that key, the exception is caught and the scroll
                        // area stays empty.
                        try
                        {
                            var user = UniqChats[0];
                            int uss = user.sender_id;
                            mScroll1_est.Content = all_chats_panels[uss];
                            mScroll1_est.UpdateLayout();
                            mScroll1_est.ScrollToVerticalOffset(mScroll1_est.ScrollableHeight);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                    else
                    {
                        // Header reads "sender name - user name" for the requested pair.
                        lb_user.Content = DefaultData.Instance.GetUsers(dial.sender_id).name + " - " +
                                          DefaultData.Instance.GetUsers(dial.userr_id).name;
                        foreach (var item in chats)
                        {
                            await this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                if (!all_chats_panels.ContainsKey(item.Key))
                                    all_chats_panels.Add(item.Key, new StackPanel());
                            }));
                            foreach (var message in item.Value)
                            {
                                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                                {
                                    // Messages from dial's sender to dial's user are shown as they
                                    // are. Messages in the opposite direction get InBound set to
                                    // false first, so they render as outgoing. Messages of any
                                    // other pair are left out of every panel.
                                    if (message.sender_id == dial.sender_id & message.user_id == dial.userr_id)
                                    {
                                        all_chats_panels[item.Key].Children.Add(new EstMessageItem(message, false));
                                    }

                                    if (message.user_id == dial.sender_id & message.sender_id == dial.userr_id)
                                    {
                                        message.InBound = false;
                                        all_chats_panels[item.Key].Children.Add(new EstMessageItem(message, false));
                                    }
                                }));

                            }
                        }

                        try
                        {

                            // The panel shown is the one keyed by dial.userr_id; if no such key
                            // exists, the catch leaves the view empty.
                            int userr_id = dial.userr_id;

                            mScroll1_est.Content = all_chats_panels[userr_id];
                            mScroll1_est.UpdateLayout();
                            mScroll1_est.ScrollToVerticalOffset(mScroll1_est.ScrollableHeight);
                        }
                        catch (Exception e)
                        {
                        }
                    }



                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Loads one chat category t (1 to 9) for this case. It reselects the strategy, prepares
        /// the database when UseDB is set, reads every case message, and calls SetChats with that
        /// category's name. 9 means "" (no category) and any other value falls to ESTIMATE. The
        /// names must stay in step with those set in PatBtnsClick. Any failure is shown in a
        /// WMessageBox.
        /// </summary>
        private async void SetPads(int t)
        {
            try
            {
                if (Properties.Settings.Default.UseDB)
                {
                    strategy = new Data.MessageHelper.StratWithSql();
                }
                else
                {
                    strategy = new Data.MessageHelper.StratWithOutSql();
                }





                // The database is prepared with the freshly computed path before any read, so
                // ReadCaseMessages in the switch sees it ready.
                if (Properties.Settings.Default.UseDB)
                {
                    DbFullPath =
                        DefaultData._instance.cFolder + "\\DataBase\\DBMessage_" + SessionInfo._instance.user_id + ".sqlite";
                    await EstMessageHelper.UseDataBase(strategy, DbFullPath, allM);

                }



                // Hidden before the switch; every case shows it again, so it stays hidden only if
                // an exception is thrown first.
                gr_est.Visibility = Visibility.Hidden;
                switch (t)
                {
                    case 1:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_est = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_est, "ESTIMATE");


                        break;
                    case 2:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_pa = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_pa, "PARTS");
                        break;
                    case 3:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_o = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_o, "ORDERED");
                        break;
                    case 4:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_r = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_r, "RECEIVED");
                        break;
                    case 5:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_i = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_i, "INVOICES");
                        break;
                    case 6:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_p = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_p, "PAYROLL");
                        break;
                    case 7:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_pay = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_pay, "PAYMENTS");
                        break;
                    case 8:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_rep = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_rep, "REPORT");
                        break;
                    case 9:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_all = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_all, "");
                        break;

                    default:
                        gr_est.Visibility = Visibility.Visible;
                        lb_user.Content = "";
                        mScroll1_est.Content = null;
                        List<EstMEssage> l_em_est_def = await strategy.ReadCaseMessages(env.Envelope_id);

                        await SetChats(l_em_est_def, "ESTIMATE");
                        break;
                }
            }
            catch (Exception ex)
            {
                WMessageBox.Show("Error: " + ex.Message, true, true, true);
            }
        }
        /// <summary>
        /// Marks the current pad: every Button in stp is enabled except the one whose integer tag
        /// equals t, which is disabled. Other children are not touched. With t 0 and no button
        /// tagged 0, all buttons end up enabled.
        /// </summary>
        public void SetPadBtnsEnble(int t, StackPanel stp)
        {
            foreach (var c in stp.Children)
            {
                if (c is Button)
                {
                    Button b = (Button)c;
                    b.IsEnabled = true;
                    if (b.GetIntTag() == t)
                    {
                        b.IsEnabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// Category pad click. The button Tag picks both TagFor and the SetPads case. A non-numeric
        /// Tag makes TryParse set t to 0: TagFor keeps its old value, no button is disabled, and
        /// SetPads(0) falls to its ESTIMATE default.
        /// </summary>
        private void PatBtnsClick(object sender, RoutedEventArgs e)
        {
            int t = 1;
            int.TryParse(((Button)sender).Tag.ToString(), out t);
            switch (t)
            {
                case 1:
                    TagFor = "ESTIMATE";
                    break;
                case 2:
                    TagFor = "PARTS";
                    break;
                case 3:
                    TagFor = "ORDERED";
                    break;
                case 4:
                    TagFor = "RECEIVED";
                    break;
                case 5:
                    TagFor = "INVOICES";
                    break;
                case 6:
                    TagFor = "PAYROLL";
                    break;
                case 7:
                    TagFor = "PAYMENTS";
                    break;
                case 8:
                    TagFor = "REPORT";
                    break;
                case 9:
                    TagFor = "";
                    break;
            }

            SetPadBtnsEnble(t, mButtonsList1);
            SetPads(t);
        }

        /// <summary>
        /// Main menu: tag 1 shows the messages pad, 2 the notes pad, 3 the chat view starting at
        /// category 1, and 4 the tasks of this case. Any other or unparsable tag shows the messages
        /// pad without updating the menu buttons. LoadTempl and LoadMessages are async void, so
        /// both run at once.
        /// </summary>
        private async void Menu_Click(object sender, RoutedEventArgs e)
        {
            var i = 0;
            int.TryParse(((Button)sender).Tag.ToString(), out i);
            switch (i)
            {
                case 1:
                    gr_notes.Visibility = Visibility.Visible;
                    gr_notes1.Visibility = Visibility.Hidden;
                    gr_messages.Visibility = Visibility.Hidden;
                    gr_tasks.Visibility = Visibility.Hidden;
                    SetPadBtnsEnble(i, mButtonsList);
                    LoadTempl();
                    LoadMessages();
                    break;
                case 2:
                    gr_notes.Visibility = Visibility.Hidden;
                    gr_notes1.Visibility = Visibility.Visible;
                    gr_messages.Visibility = Visibility.Hidden;
                    gr_tasks.Visibility = Visibility.Hidden;
                    SetPadBtnsEnble(i, mButtonsList);
                    LoadTempl1();
                    LoadMessages1();
                    break;
                case 3:
                    gr_notes.Visibility = Visibility.Hidden;
                    gr_notes1.Visibility = Visibility.Hidden;
                    gr_messages.Visibility = Visibility.Visible;
                    gr_tasks.Visibility = Visibility.Hidden;
                    SetPadBtnsEnble(i, mButtonsList);
                    SetPadBtnsEnble(1, mButtonsList1);
                    SetPads(1);
                    break;
                case 4:
                    gr_notes.Visibility = Visibility.Hidden;
                    gr_notes1.Visibility = Visibility.Hidden;
                    gr_messages.Visibility = Visibility.Hidden;
                    gr_tasks.Visibility = Visibility.Visible;
                    SetPadBtnsEnble(i, mButtonsList);
                    // Splits the global est_messages with DifMessages; the second output is kept
                    // as tasks and narrowed to this case's envelope before rendering.
                    DifMessages(DefaultData.Instance.est_messages, out var s, out var t1,
                        out var s1);
                    t1 = t1.Where(x => x.envelope_id == env.Envelope_id).ToList();
                    await SetTasks(t1);
                    break;

                default:
                    gr_notes.Visibility = Visibility.Visible;
                    gr_notes1.Visibility = Visibility.Hidden;
                    gr_messages.Visibility = Visibility.Hidden;
                    gr_tasks.Visibility = Visibility.Hidden;
                    LoadTempl();
                    LoadMessages();
                    break;
            }
        }

        private void MScroll_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void MScroll_MouseMove_1(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Returns the first scheduled date the case has, checking pick-up, then drop-off, then
        /// customer drop-off. The result is a label plus MM/dd/yyyy, where "/" follows the current
        /// culture's date separator. Without any of the three it returns "".
        /// </summary>
        public string GetSchedDate(WFItem env)
        {
            string resd = "";
            DateTime sdate;
            if (env.GetDateTimeParam("sc_pick_up_date", out sdate))
            {
                resd = "PICK UP: " + sdate.ToString("MM/dd/yyyy");
            }else if (env.GetDateTimeParam("sc_drop_off_date", out sdate))
            {
                resd = "DROP OFF: " + sdate.ToString("MM/dd/yyyy");
            }else if (env.GetDateTimeParam("customer_dropoff_date", out sdate))
            {
                resd = "CUSTOMER: " + sdate.ToString("MM/dd/yyyy");
            }

            return resd;
        }
        /// <summary>
        /// Template label click on the messages pad. The label's Uid holds the template text and
        /// its Content the template name, both set in LoadTempl. Each {placeholder} found in the
        /// text is replaced from DefData, but only when the name is a known template. The result is
        /// appended to dInput after trimming trailing whitespace and adding one space. An empty box
        /// therefore gets a leading space, for example " Hello {Owner Name}" becomes " Hello " plus
        /// the owner's name.
        /// </summary>
        public void AddMdown(object sender, MouseButtonEventArgs e)
        {

            try
            {
                string str = "";
                var lb = (Label)sender;
                if (lb.Uid != null)
                {
                    str = lb.Uid.ToString();
                }

                foreach (var item in DefData)
                {
                    if (str.Contains(item.Key) && DefaultData.CustomTemplate.ContainsKey(lb.Content.ToString()))
                    {
                        str = str.Replace(item.Key, DefData[item.Key]);
                    }
                }
                var fBox = dInput.Text;
                fBox = fBox.TrimEnd();
                fBox += " " + str;
                dInput.Text = fBox;

            }
            catch (Exception s)
            {

            }
        }

        /// <summary>
        /// Same insertion as AddMdown, but into the notes box dInput1.
        /// </summary>
        public void AddMdown1(object sender, MouseButtonEventArgs e)
        {

            try
            {
                string str = "";
                var lb = (Label)sender;
                if (lb.Uid != null)
                {
                    str = lb.Uid.ToString();
                }

                foreach (var item in DefData)
                {
                    if (str.Contains(item.Key) && DefaultData.CustomTemplate.ContainsKey(lb.Content.ToString()))
                    {
                        str = str.Replace(item.Key, DefData[item.Key]);
                    }
                }
                var fBox = dInput1.Text;
                fBox = fBox.TrimEnd();
                fBox += " " + str;
                dInput1.Text = fBox;

            }
            catch (Exception s)
            {

            }
        }

        /// <summary>
        /// Rebuilds the placeholder dictionaries and the template buttons of the messages pad.
        /// Everything before the first await runs synchronously, so DefData and DefTemp are
        /// complete when a caller such as Templates_Loaded gets control back. The template buttons
        /// arrive later, after GetTemplates completes.
        /// </summary>
        public async void LoadTempl()
        {
            temp_dock.Children.Clear();
            DefaultData.CustomTemplate.Clear();
            DefTemp.Clear();
            DefData.Clear();
            // Each pair is added only when the case value is not "", so the popup lists only
            // placeholders that have data; keys are unique because the dictionaries were just
            // cleared.
            if (env.OwnerName != "")
            {
                DefData.Add("{Owner Name}", env.OwnerName);
                DefTemp.Add("@owname", env.OwnerName);
            }

            if (env.Vin != "")
            {
                DefData.Add("{VIN}", env.Vin);
                DefTemp.Add("@vin", env.Vin);
            }

            if (env.OwnerPhone != "")
            {
                DefData.Add("{Phone}", env.OwnerPhone);
                DefTemp.Add("@phone", env.OwnerPhone);
            }

            if (env.env_no != "")
            {
                DefData.Add("{RO}", env.env_no);
                DefTemp.Add("@ro", env.env_no);
            }

            if (env.claim != "")
            {
                DefData.Add("{Claim #}", env.claim);
                DefTemp.Add("@claim", env.claim);
            }

            if (env.plate != "")
            {
                DefData.Add("{Plate #}", env.plate);
                DefTemp.Add("@plate", env.plate);
            }

            if (env.EstSystem != "")
            {
                DefData.Add("{Est system}", env.EstSystem);
                DefTemp.Add("@est", env.EstSystem);
            }

            // The insurance name is looked up up to three times; empty names are skipped like the
            // other fields.
            if (DefaultData.Instance.GetInsName(env.insurance_id) != "")
            {

                DefData.Add("{Insurance}", DefaultData.Instance.GetInsName(env.insurance_id));
                DefTemp.Add("@ins", DefaultData.Instance.GetInsName(env.insurance_id));
            }

            // Created and updated dates are always added, formatted like the message dates.
            if (true)
            {
                DefData.Add("{Created date}", env.create_date.ToString("MMM  dd, yyyy"));
                DefTemp.Add("@credate", env.create_date.ToString("MMM  dd, yyyy"));
            }

            if (true)
            {
                DefData.Add("{Updated date}", env.transmit_date.ToString("MMM  dd, yyyy"));
                DefTemp.Add("@update", env.transmit_date.ToString("MMM  dd, yyyy"));
            }

            if (env.EstimateFileId != "")
            {
                DefData.Add("{Estimate ID}", env.EstimateFileId);
                DefTemp.Add("@estid", env.EstimateFileId);
            }

            // GetSchedDate is evaluated once for the test and again for each dictionary.
            if (GetSchedDate(env) != "")
            {
                DefData.Add("{Schedule date}", GetSchedDate(env));
                DefTemp.Add("@shcdate", GetSchedDate(env));
            }
            if (env.Email != "")
            {
                DefData.Add("{Email}", env.Email);
                DefTemp.Add("@email", env.Email);
            }
            {
                List<SmsSendTempalte> l = new List<SmsSendTempalte>();
                // A null template list leaves the dock empty; only the placeholders are filled.
                l = await DataReader.GetTemplates();

                if (l != null)
                {
                    foreach (SmsSendTempalte i in l)
                    {
                        // Template names are unique: a later template with an already seen name
                        // gets no button, and its text is ignored.
                        if (!DefaultData.CustomTemplate.ContainsKey(i.name))
                        {
                            DefaultData.CustomTemplate.Add(i.name, i.text);
                            // Name as Content, id as Tag, full text as Uid; AddMdown reads Uid and
                            // checks Content against CustomTemplate.
                            Label template_name = new Label()
                            {
                                Foreground = Brushes.White,
                                Content = i.name,
                                FontSize = 12,
                                FontFamily = new FontFamily("Roboto"),
                                Tag = i.id,
                                Uid = i.text
                            };
                            Button templ = new Button() { Content = template_name, Height = 27, Margin = new Thickness(5) };
                            // FindResource throws when the style cannot be resolved, which ends
                            // this async void method before the remaining buttons are added.
                            templ.Style = (Style)FindResource("CenterGreenButton");
                            // The handler sits on the inner label, so a click must land on the
                            // label text to insert the template.
                            template_name.MouseLeftButtonDown += AddMdown;
                            await this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                temp_dock.Children.Add(templ);
                            }));
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same build as LoadTempl for the notes pad: buttons go into temp_dock1 and insert through
        /// AddMdown1. It clears the same static dictionaries, so whichever pad loaded last defines
        /// DefData, DefTemp and CustomTemplate.
        /// </summary>
        public async void LoadTempl1()
        {
            temp_dock1.Children.Clear();
            DefTemp.Clear();
            DefData.Clear();
            DefaultData.CustomTemplate.Clear();

            if (env.OwnerName != "")
            {
                DefData.Add("{Owner Name}", env.OwnerName);
                DefTemp.Add("@owname", env.OwnerName);
            }

            if (env.Vin != "")
            {
                DefData.Add("{VIN}", env.Vin);
                DefTemp.Add("@vin", env.Vin);
            }

            if (env.OwnerPhone != "")
            {
                DefData.Add("{Phone}", env.OwnerPhone);
                DefTemp.Add("@phone", env.OwnerPhone);
            }

            if (env.env_no != "")
            {
                DefData.Add("{RO}", env.env_no);
                DefTemp.Add("@ro", env.env_no);
            }

            if (env.claim != "")
            {
                DefData.Add("{Claim #}", env.claim);
                DefTemp.Add("@claim", env.claim);
            }

            if (env.plate != "")
            {
                DefData.Add("{Plate #}", env.plate);
                DefTemp.Add("@plate", env.plate);
            }

            if (env.EstSystem != "")
            {
                DefData.Add("{Est system}", env.EstSystem);
                DefTemp.Add("@est", env.EstSystem);
            }

            if (DefaultData.Instance.GetInsName(env.insurance_id) != "")
            {

                DefData.Add("{Insurance}", DefaultData.Instance.GetInsName(env.insurance_id));
                DefTemp.Add("@ins", DefaultData.Instance.GetInsName(env.insurance_id));
            }

            if (true)
            {
                DefData.Add("{Created date}", env.create_date.ToString("MMM  dd, yyyy"));
                DefTemp.Add("@credate", env.create_date.ToString("MMM  dd, yyyy"));
            }

            if (true)
            {
                DefData.Add("{Updated date}", env.transmit_date.ToString("MMM  dd, yyyy"));
                DefTemp.Add("@update", env.transmit_date.ToString("MMM  dd, yyyy"));
            }

            if (env.EstimateFileId != "")
            {
                DefData.Add("{Estimate ID}", env.EstimateFileId);
                DefTemp.Add("@estid", env.EstimateFileId);
            }

            if (GetSchedDate(env) != "")
            {
                DefData.Add("{Schedule date}", GetSchedDate(env));
                DefTemp.Add("@shcdate", GetSchedDate(env));
            }

            if (env.Email != "")
            {
                DefData.Add("{Email}", env.Email);
                DefTemp.Add("@email", env.Email);
            }
            {
                List<SmsSendTempalte> l = new List<SmsSendTempalte>();
                l = await DataReader.GetTemplates();

                if (l != null)
                {
                    foreach (SmsSendTempalte i in l)
                    {
                        if (!DefaultData.CustomTemplate.ContainsKey(i.name))
                        {
                            DefaultData.CustomTemplate.Add(i.name, i.text);
                            Label template_name = new Label()
                            {
                                Foreground = Brushes.White,
                                Content = i.name,
                                FontSize = 12,
                                FontFamily = new FontFamily("Roboto"),
                                Tag = i.id,
                                Uid = i.text
                            };
                            Button templ = new Button() { Content = template_name, Height = 27, Margin = new Thickness(5) };
                            templ.Style = (Style)FindResource("CenterGreenButton");
                            template_name.MouseLeftButtonDown += AddMdown1;
                            await Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                temp_dock1.Children.Add(templ);
                            }));
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Keyboard control of the @ popup cmtext, with k2 as the selected item index. Down and Tab
        /// move forward and Up moves back, both wrapping. With 5 entries, Down at 4 gives 0, and Up
        /// at -1 gives 4. count comes from DefTemp, so it matches the popup's items only while
        /// DefTemp holds the entries the items were built from.
        /// </summary>
        private void AddIntext(object sender, KeyEventArgs e)
        {

            try
            {
                int count = DefTemp.Count();
                if (e.Key == Key.Down)
                {
                    if (k2 < (count - 1))
                    { k2++; }
                    else
                    {
                        k2 = 0;
                    }

                }
                if (e.Key == Key.Tab)
                {
                    if (k2 < (count - 1))
                    { k2++; }
                    else
                    {
                        k2 = 0;
                    }

                }
                if (e.Key == Key.Up)
                {
                    if (k2 > 0)
                    { k2--; }
                    else
                    {
                        k2 = count - 1;
                    }

                }
                // Enter drops the last character of dInput (the "@" that opened the popup), then
                // appends a space and the selected key's value, closes the popup and moves the
                // caret to the end. With nothing selected (k2 -1), Items[-1] throws and the catch
                // leaves the text unchanged.
                if (e.Key == Key.Enter)
                {

                    string text = dInput.Text.Substring(0, dInput.Text.Count() - 1);
                    dInput.Text = text + " " + DefTemp[((Label)cmtext.Items[k2]).Content.ToString()];
                    cmtext.IsOpen = false;
                    k2 = -1;
                    dInput.SelectionStart = dInput.Text.Count();
                }
            }
            catch (Exception s)
            {

            }
        }

        
        /// <summary>
        /// Keyboard control of the notes popup cmtext1, working like AddIntext with k21 and
        /// dInput1.
        /// </summary>
        private void AddIntext1(object sender, KeyEventArgs e)
        {

            try
            {
                int count = DefTemp.Count();
                if (e.Key == Key.Down)
                {
                    if (k21 < (count - 1))
                    { k21++; }
                    else
                    {
                        k21 = 0;
                    }

                }
                if (e.Key == Key.Tab)
                {
                    if (k21 < (count - 1))
                    { k21++; }
                    else
                    {
                        k21 = 0;
                    }

                }
                if (e.Key == Key.Up)
                {
                    if (k21 > 0)
                    { k21--; }
                    else
                    {
                        k21 = count - 1;
                    }

                }
                if (e.Key == Key.Enter)
                {

                    string text = dInput1.Text.Substring(0, dInput1.Text.Count() - 1);
                    dInput1.Text = text + " " + DefTemp[((Label)cmtext1.Items[k21]).Content.ToString()];
                    cmtext1.IsOpen = false;
                    k21 = -1;
                    dInput1.SelectionStart = dInput1.Text.Count();
                }
            }
            catch (Exception s)
            {

            }
        }
        /// <summary>
        /// Selected popup indexes for the two pads; -1 means nothing is selected and is restored
        /// after every insertion.
        /// </summary>
        int k2 = -1;
        int k21 = -1;


        /// <summary>
        /// Mouse pick in the @ popup. With text present, the trailing "@" is dropped, a space and
        /// the value are appended, one pass of double-space collapsing runs, and leading spaces are
        /// trimmed. For example "Call @" becomes "Call " plus " " plus the value, collapsed to
        /// "Call " followed by the value. An empty box receives the value followed by a space.
        /// </summary>
        public void AddMdownCM(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                Label lb = (Label)sender;

                if (dInput.Text != "")
                {
                    string text = dInput.Text.Substring(0, dInput.Text.Count() - 1);
                    text = text + " " + DefTemp[lb.Content.ToString()];
                    text = text.Replace("  ", " ").TrimStart(' ');
                    dInput.Text = text;

                    cmtext.IsOpen = false;
                    k2 = -1;
                    dInput.SelectionStart = dInput.Text.Count();
                }
                else
                {
                    dInput.Text = DefTemp[lb.Content.ToString()] + " ";

                    cmtext.IsOpen = false;
                    k2 = -1;
                    dInput.SelectionStart = dInput.Text.Count();
                }
            }
        }

        /// <summary>
        /// Mouse pick in the notes popup, working like AddMdownCM on dInput1 and cmtext1.
        /// </summary>
        public void AddMdownCM1(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                Label lb = (Label)sender;

                if (dInput1.Text != "")
                {
                    string text = dInput1.Text.Substring(0, dInput1.Text.Count() - 1);
                    text = text + " " + DefTemp[lb.Content.ToString()];
                    text = text.Replace("  ", " ").TrimStart(' ');
                    dInput1.Text = text;

                    cmtext1.IsOpen = false;
                    k21 = -1;
                    dInput1.SelectionStart = dInput1.Text.Count();
                }
                else
                {
                    dInput1.Text = DefTemp[lb.Content.ToString()] + " ";

                    cmtext1.IsOpen = false;
                    k21 = -1;
                    dInput1.SelectionStart = dInput1.Text.Count();
                }
            }
        }

        /// <summary>
        /// LoadTempl fills DefTemp synchronously before returning, so the popup labels built here
        /// list every placeholder of the case; each label inserts its value through AddMdownCM.
        /// </summary>
        private void Templates_Loaded(object sender, RoutedEventArgs e)
        {

            

            LoadTempl();

            cmtext.IsOpen = false;
            foreach (KeyValuePair<string, string> item in DefTemp)
            {
                Label lb = new Label() { Content = item.Key, Foreground = Brushes.White };
                lb.MouseLeftButtonDown += AddMdownCM;
                cmtext.Items.Add(lb);
            }

            cmtext.PreviewKeyDown += AddIntext;
        }




        /// <summary>
        /// Filters the template buttons of the messages pad by a case-insensitive substring of the
        /// name; an empty search matches every button, because Contains("") is true. The hint text
        /// shows only while the box is empty.
        /// </summary>
        private void srchText1_TextChanged_1(object sender, TextChangedEventArgs e)
        {

            search = srchTextTempl.Text;
            if (search == "")
            {
                hdLabelTemp.Content = "Search template...";
            }
            else
            {
                hdLabelTemp.Content = "";
            }
            crstTemp.Visibility = ((srchTextTempl.Text.Length > 0) ? Visibility.Visible : Visibility.Hidden);
            foreach (var i in temp_dock.Children)
            {
                if (i is Button)
                {
                    Button bt = (Button)i;
                    if (bt.Content is Label)
                    {

                        if (((Label)bt.Content).Content.ToString().ToUpper().Contains(search.ToUpper()))
                        {
                            bt.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            bt.Visibility = Visibility.Collapsed;
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Current template filter text of the messages pad.
        /// </summary>
        private string search = "";

        /// <summary>
        /// Clearing the box raises TextChanged, which makes every template visible again.
        /// </summary>
        private void crstTemp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchTextTempl.Text = "";
        }

        /// <summary>
        /// Opens the template editor for this case; the template list here is rebuilt only by the
        /// next LoadTempl.
        /// </summary>
        private void AddTemplate_Click(object sender, RoutedEventArgs e)
        {
            TemplateNotes tn = new TemplateNotes(env);
            tn.Show();
        }

        /// <summary>
        /// Highlights the send button while there is text. A "@" typed as the last character opens
        /// the placeholder popup; a "@" elsewhere in the text does not.
        /// </summary>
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

            if (dInput.Text != "")
                if (dInput.Text[dInput.Text.Count() - 1] == '@')
                {
                    cmtext.IsOpen = true;
                }
        }

        /// <summary>
        /// Captures the caret before focus leaves dInput.
        /// </summary>
        private void dInput_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            cursorPosition = dInput.SelectionStart;
        }




        /// <summary>
        /// Posts a case-message or case-note notice to Slack when SlackLog is on, using the current
        /// user's slack_login parameter and the case's env_no. Failures are swallowed so logging
        /// never blocks a send.
        /// </summary>
        private void SendSlackEvent(WFItem env, string txt, bool note = false)
        {
            if (!WFSettings.Instance.SlackLog)
                return;
            try
            {
                string res = "";
                DefaultData.Instance.GetUserParam(SessionInfo.Instance.user_id, "slack_login", out res);
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("USER", SessionInfo.Instance.Name);
                data.Add("RO", env.env_no);
                data.Add("MSGTEXT", txt);

                if (note)
                    Data.SLACK.SlackHandler.SendWFMessage(res, Data.SLACK.WFEventType.AddedCaseNoteMessage, data);
                else
                    Data.SLACK.SlackHandler.SendWFMessage(res, Data.SLACK.WFEventType.AddedCaseMessage, data);
            }
            catch
            {
     
            }
        }

        //Send btn click

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            
            // Sends a text message for the case. The bubble is shown at once at 0.7 opacity and
            // the box is cleared. SendDialogMsg then runs with note false; success stores the
            // returned id, restores full opacity and logs to Slack. Failure prefixes "Sending
            // Error!" and shows the returned error. UpdateCaseNewFlowMessages is raised either
            // way.
            if (dInput.Text == "")
                return;
            DMessage dinp = new DMessage();
            {
                dinp.id = 0;
                dinp.date = DateTime.Now;
                dinp.envelope_id = 0;
                dinp.InBound = false;
                dinp.text = dInput.Text;
                dinp.from = "0";
            }
            DialogMsg dm = new DialogMsg(dinp);

            await this.Dispatcher.BeginInvoke(new System.Action(() =>
            {

                // The bubble is added only if the box still has text when this dispatcher call
                // runs; the text to send was already copied into dinp.
                if (dInput.Text == "")
                    return;
                dm.dBorder.Opacity = 0.7;


                Dialog.Children.Add(dm);
                dInput.Text = "";
                mScroll.ScrollToEnd();
                noMSG.Visibility = Visibility.Hidden;
                noMSG.Tag = "1";
            }));

            SmsSendResp sms_res = await DataReader.SendDialogMsg(env.Envelope_id, dinp.text, false);

            if (sms_res.res)
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    dm.mitem.id = Convert.ToInt32(sms_res.mid);
                    dm.dBorder.Opacity = 1;
                }));


                // For messages, Slack is told only after a successful send; notes post to Slack
                // before the send result is known.
                this.SendSlackEvent(env, dinp.text);


            }
            else
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    dm.mitem.id = Convert.ToInt32(sms_res.mid);
                    dm.MSG.Text = "Sending Error! \n" + dm.MSG.Text;
                    dm.Error.Text = sms_res.err;
                }));
            }


            {
                WFEventManager.Event(this, Events.UpdateCaseNewFlowMessages, null);

            }
        }

        /// <summary>
        /// Ctrl+Enter sends; Button_Click does not read its event arguments, so null is passed.
        /// </summary>
        private void DInput_KeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (e.Key == Key.Enter)
                    Button_Click(SendBtn, null);
            }
        }

        /// <summary>
        /// Right-click on send swaps the dialog for the template panel and its search, scrolled to
        /// the top.
        /// </summary>
        private void SendBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TopHeaderLine1.Visibility = Visibility.Visible;
            noMSG.Visibility = Visibility.Hidden;
            Dialog.Visibility = Visibility.Hidden;
            Templates.Visibility = Visibility.Visible;
            grid_srch.Visibility = Visibility.Visible;
            mScroll.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// Closes the template panel. noMSG comes back only while its Tag is not "1", and Tag
        /// becomes "1" once any message is added to Dialog, so the empty hint stays hidden after
        /// that.
        /// </summary>
        private void Ellipse_MouseDown1(object sender, MouseButtonEventArgs e)
        {
            Templates.Visibility = Visibility.Hidden;

            if (noMSG.Tag != null)
            {
                if (noMSG.Tag.ToString() != "1")
                {
                    noMSG.Visibility = Visibility.Visible;
                }
            }
            else
            {
                noMSG.Visibility = Visibility.Visible;
            }

            Dialog.Visibility = Visibility.Visible;
            mScroll.ScrollToVerticalOffset(mScroll.ScrollableHeight);
            TopHeaderLine1.Visibility = Visibility.Hidden;
            grid_srch.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sends a note for the case, working like Button_Click but with to_num "999" and the note
        /// flag set. LoadMessages1 uses that marker to list it under notes and LoadMessages to skip
        /// it.
        /// </summary>
        private async void SendBtnAsNote_Click(object sender, RoutedEventArgs e)
        {
            
            if (dInput1.Text == "")
                return;
            DMessage dinp = new DMessage();
            {
                dinp.id = 0;
                dinp.date = DateTime.Now;
                dinp.envelope_id = 0;
                dinp.InBound = false;
                dinp.text = dInput1.Text;
                dinp.from = "0";
                dinp.to_num = "999";
            }

            DialogMsg dm = new DialogMsg(dinp);
            await this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (dInput1.Text == "")
                    return;
                dm.dBorder.Opacity = 0.7;


                Dialog1.Children.Add(dm);
                dInput1.Text = "";
                mScroll1.ScrollToEnd();
                noMSG1.Visibility = Visibility.Hidden;
                noMSG1.Tag = "1";
            }));

            this.SendSlackEvent(env, dinp.text, true);
            SmsSendResp sms_res = await DataReader.SendDialogMsg(env.Envelope_id, dinp.text, true);
            
            if (sms_res.res)
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    dm.mitem.id = Convert.ToInt32(sms_res.mid);
                    dm.dBorder.Opacity = 1;
                    
                }));



            }
            else
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    dm.mitem.id = Convert.ToInt32(sms_res.mid);
                    dm.MSG.Text = "Sending Error! \n" + dm.MSG.Text;
                    dm.Error.Text = sms_res.err;
                }));
            }
    

            {
                WFEventManager.Event(this, Events.UpdateCaseNewFlowMessages, null);

            }
        }

        private void PLCHolder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PLCHolder.Visibility = Visibility.Hidden;
            dInput.Focus();
        }

        private void Grid_MouseDown1(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Shows tasks with unfinished ones first. Tasks with status 2 are appended in input order;
        /// the rest are collected and each inserted at index 0, which reverses them. For example,
        /// unfinished A and B plus finished C end up as B, A, C. The view is then scrolled to the
        /// bottom.
        /// </summary>
        private async Task SetTasks(List<EstMEssage> tasks)
        {
            await this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                TaskList.Children.Clear();
            }));
            List<EstMEssage> not_complete = new List<EstMEssage>();
            foreach (var t in tasks)
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (t.status != 2)
                    {
                        not_complete.Add(t);
                    }
                    else
                    {
                        TaskList.Children.Add(new EstMessageItem(t, false));
                    }
                }));

            }

            foreach (var nc in not_complete)
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    TaskList.Children.Insert(0, new EstMessageItem(nc, false));
                }));

            }
            await this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                mScroll_task.ScrollToVerticalOffset(mScroll_task.ScrollableHeight);
            }));
            
        }

        /// <summary>
        /// Loads the text messages of the case into Dialog. A Loader placeholder is shown until the
        /// read returns; then Dialog is cleared, removing the placeholder and any earlier bubbles.
        /// Notes (to_num "999") and messages of other envelopes are skipped. On failure only the
        /// loader overlay is hidden.
        /// </summary>
        public async void LoadMessages()
        {
            
            await this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                loader.Visibility = Visibility.Visible;
            }));

            try
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Loader l = new Loader();
                    Dialog.Children.Add(l);
                }));


                List<DMessage> list = await DataReader.ReadMessges(env.Envelope_id);
                list = list.Where(x => x.to_num != "999").ToList();
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Dialog.Children.Clear();
                    loader.Visibility = Visibility.Hidden;
                }));

                foreach (var i in list)
                {
                    if (i.envelope_id == env.Envelope_id)
                    {

                        await this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            DialogMsg dm = new DialogMsg(i);


                            Dialog.Children.Add(dm);
                            mScroll.ScrollToEnd();

                            noMSG.Visibility = Visibility.Hidden;
                            noMSG.Tag = "1";
                        }));

                    }
                }
            }
            catch (Exception s)
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    loader.Visibility = Visibility.Hidden;
                }));
            }
        }
        /// <summary>
        /// Loads notes into Dialog1: messages marked to_num "999" plus the case's CaseNotes turned
        /// into DMessage. The case notes are appended after the loaded messages with no sorting, so
        /// they always follow them.
        /// </summary>
        public async void LoadMessages1()
        {

            await this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                loader1.Visibility = Visibility.Visible;
            }));

            try
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Loader l = new Loader();
                    Dialog1.Children.Add(l);
                }));

                var list = await DataReader.ReadMessges(env.Envelope_id);
                list = list.Where(x => x.to_num == "999").ToList();
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Dialog1.Children.Clear();
                    loader1.Visibility = Visibility.Hidden;
                }));
                foreach (var note in env.CaseNotes)
                {
                    DMessage m = new DMessage();
                    m.text = note.text;
                    m.date = note.date;
                    m.envelope_id = note.envelope_id;
                    m.user_id = note.user_id;
                    m.from = "";
                    list.Add(m);
                }
                foreach (var i in list)
                {
                    if (i.envelope_id == env.Envelope_id)
                    {
                        await this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            DialogMsg dm = new DialogMsg(i);


                            Dialog1.Children.Add(dm);
                            mScroll1.ScrollToEnd();

                            noMSG1.Visibility = Visibility.Hidden;
                            noMSG1.Tag = "1";
                        }));

                    }
                }
            }
            catch (Exception s)
            {
                await this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    loader1.Visibility = Visibility.Hidden;
                }));
            }
        }

        /// <summary>
        /// Closes the notes template panel, with the same noMSG1 Tag rule as Ellipse_MouseDown1.
        /// </summary>
        private void Ellipse_MouseDown11(object sender, MouseButtonEventArgs e)
        {
            Templates1.Visibility = Visibility.Hidden;

            if (noMSG1.Tag != null)
            {
                if (noMSG1.Tag.ToString() != "1")
                {
                    noMSG1.Visibility = Visibility.Visible;
                }
            }
            else
            {
                noMSG1.Visibility = Visibility.Visible;
            }

            Dialog1.Visibility = Visibility.Visible;
            mScroll1.ScrollToVerticalOffset(mScroll1.ScrollableHeight);
            TopHeaderLine11.Visibility = Visibility.Hidden;
            grid_srch1.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Builds the notes popup from DefTemp right after LoadTempl1 has filled it synchronously;
        /// the labels insert through AddMdownCM1.
        /// </summary>
        private void Templates1_Loaded(object sender, RoutedEventArgs e)
        {



            LoadTempl1();
            cmtext1.IsOpen = false;
            foreach (KeyValuePair<string, string> item in DefTemp)
            {
                Label lb = new Label() { Content = item.Key, Foreground = Brushes.White };
                lb.MouseLeftButtonDown += AddMdownCM1;
                cmtext1.Items.Add(lb);
            }

            cmtext1.PreviewKeyDown += AddIntext1;
        }

        /// <summary>
        /// Case-insensitive name filter for the notes template buttons, working like
        /// srchText1_TextChanged_1.
        /// </summary>
        private void srchText1_TextChanged_11(object sender, TextChangedEventArgs e)
        {

            search1 = srchTextTempl1.Text;
            if (search1 == "")
            {
                hdLabelTemp1.Content = "Search template...";
            }
            else
            {
                hdLabelTemp1.Content = "";
            }
            crstTemp1.Visibility = ((srchTextTempl1.Text.Length > 0) ? Visibility.Visible : Visibility.Hidden);
            foreach (var i in temp_dock1.Children)
            {
                if (i is Button)
                {
                    Button bt = (Button)i;
                    if (bt.Content is Label)
                    {

                        if (((Label)bt.Content).Content.ToString().ToUpper().Contains(search1.ToUpper()))
                        {
                            bt.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            bt.Visibility = Visibility.Collapsed;
                        }


                    }
                }
            }
        }

        private string search1 = "";

        private void crstTemp1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchTextTempl1.Text = "";
        }
        /// <summary>
        /// Send-button highlight and @ popup trigger for the notes box, as dInput_TextChanged does
        /// for messages.
        /// </summary>
        private void dInput1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (dInput1.Text.Length > 0)
            {
                PLCHolder1.Visibility = Visibility.Hidden;
                SendBtn1.Background = "#007FFB".ToBrush();
            }
            else
            {
                PLCHolder1.Visibility = Visibility.Visible;
                SendBtn1.Background = "#FF5D5D5D".ToBrush();
            }

            if (dInput1.Text != "")
                if (dInput1.Text[dInput1.Text.Count() - 1] == '@')
                {
                    cmtext1.IsOpen = true;
                }
        }

        /// <summary>
        /// Captures the caret before focus leaves dInput1.
        /// </summary>
        private void dInput1_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            cursorPosition1 = dInput1.SelectionStart;
        }

        /// <summary>
        /// Ctrl+Enter in the notes box sends a note.
        /// </summary>
        private void DInput1_KeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (e.Key == Key.Enter)
                    SendBtnAsNote_Click(SendBtn1, null);
            }
        }

        /// <summary>
        /// Right-click on the note send button shows the notes template panel, scrolled to the top.
        /// </summary>
        private void SendBtnAsNote1_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TopHeaderLine11.Visibility = Visibility.Visible;
            noMSG1.Visibility = Visibility.Hidden;
            Dialog1.Visibility = Visibility.Hidden;
            Templates1.Visibility = Visibility.Visible;
            grid_srch1.Visibility = Visibility.Visible;
            mScroll1.ScrollToVerticalOffset(0);
        }

        private void PLCHolder1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PLCHolder1.Visibility = Visibility.Hidden;
            dInput1.Focus();
        }

        /// <summary>
        /// Chat item that is being replied to, set by ReplayMsg. It starts as a new item so
        /// SendBtn_est_Click can set its answered label before any reply was chosen.
        /// </summary>
        EstMessageItem esm = new EstMessageItem();

        /// <summary>
        /// Message being quoted by the next chat send; null or an empty message text means a plain
        /// send.
        /// </summary>
        EstMEssage messsage_est = new EstMEssage();

        /// <summary>
        /// The messages pad is the initial view, so its templates and messages load with the
        /// window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadTempl();
            LoadMessages();
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }





        /// <summary>
        /// Sends a chat message from dInput to ActiveChatUser_est. Nothing happens without text or
        /// an active user. When a reply is pending, the quoted message's fields are copied into the
        /// new message. After saving, a positive id adds the message to that user's panel, and the
        /// quoted original is saved again with "answ" set to "true". On any exception the error is
        /// shown and the typed text is put back from mess.
        /// </summary>
        private async void SendBtn_est_Click(object sender, RoutedEventArgs e)
        {

           

            string mess = dInput.Text;
            try
            {
                
                if (String.IsNullOrEmpty(dInput.Text))
                    return;
                if (ActiveChatUser_est <= 0)
                    return;

                EstMEssage msg = EstMessageHelper.GetNewChatMessage(dInput.Text,
                    ActiveChatUser_est, SessionInfo.Instance.user_id);
                dInput.Text = "";
                if (messsage_est != null && !String.IsNullOrEmpty(messsage_est.message))
                {
                    // The quoted text is stored with "=" replaced by "eq" and ";" by ",", so it
                    // contains neither character.
                    msg.SetValue("message", messsage_est.message.Replace("=", "eq").Replace(";", ","));
                    msg.SetValue("env_id", messsage_est.envelope_id.ToString());
                    msg.SetValue("date", messsage_est.date.ToString());
                    msg.SetValue("sender_id", messsage_est.sender_id.ToString());
                    msg.SetValue("InBound", messsage_est.InBound.ToString());
                    msg.SetValue("ReId", messsage_est.id.ToString());
                    if (messsage_est.Data.ContainsKey("env_id"))
                    {
                        msg.SetValue("data_env_id", messsage_est.Data["env_id"]);
                    }

                    if (messsage_est.Data.ContainsKey("env_no"))
                    {
                        msg.SetValue("data_env_no", messsage_est.Data["env_no"]);
                    }
                }

                dInput.Text = "";
                msg = await DataReader.SaveEstMessage(msg, false);

                if (msg.id > 0)
                {
                    // A user without a panel yet gets one here, so the saved message always has a
                    // place to show.
                    if (!all_chats_panels.ContainsKey(ActiveChatUser_est))
                    {
                        all_chats_panels.Add(ActiveChatUser_est, new StackPanel());
                    }

                    all_chats_panels[ActiveChatUser_est].Children.Add(new EstMessageItem(msg, false));
                    all_chats_panels[ActiveChatUser_est].UpdateLayout();
                }

                dBorder1.Visibility = Visibility.Collapsed;
                tDate1.Visibility = Visibility.Collapsed;
                string namet = DefaultData.Instance.GetNameOfUser(ActiveChatUser_est);
                SendSlackEvent(msg.message, namet);
                if (messsage_est != null && !String.IsNullOrEmpty(messsage_est.message))
                {
                    messsage_est.SetValue("answ", "true");
                    EstMEssage m = await DataReader.SaveEstMessage(messsage_est, false);
                    messsage_est = m;
                }

                // Clears the reply preview; every send ends with no pending quote.
                ClearRep_est();
                messsage_est = null;


                mScroll1.ScrollToEnd();

                esm.answered_lbl.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {

                WMessageBox.Show(ex.Message, false, false, true);
                dInput.Text = mess;
            }

        }

        /// <summary>
        /// Posts a chat-message notice to Slack with the sender's and recipient's names; it is
        /// skipped when SlackLog is off, and errors are swallowed.
        /// </summary>
        private void SendSlackEvent(string txt, string toname)
        {
            if (!WFSettings.Instance.SlackLog)
                return;
            try
            {
                string res = "";
                DefaultData.Instance.GetUserParam(SessionInfo.Instance.user_id, "slack_login", out res);
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("USER", SessionInfo.Instance.Name);
                data.Add("USERTO", toname);
                data.Add("MSGTEXT", txt);
                Data.SLACK.SlackHandler.SendWFMessage(res, Data.SLACK.WFEventType.AddedChatMessage, data);
            }
            catch
            {
             
            }
        }

        /// <summary>
        /// One StackPanel per chat key, displayed in mScroll1_est. SetChats, SetChatTab and
        /// SendBtn_est_Click create them, and the search boxes filter their items.
        /// </summary>
        Dictionary<int, StackPanel> all_chats_panels = new Dictionary<int, StackPanel>();
        /// <summary>
        /// Grouped messages from the last SetChats, used only to decide whether a chat has unread
        /// inbound messages.
        /// </summary>
        Dictionary<int, List<EstMEssage>> all_chats = new Dictionary<int, List<EstMEssage>>();
        /// <summary>
        /// Shows the panel for u.Id, creating an empty one if none exists, and scrolls it to the
        /// bottom. If the stored chat holds any inbound message with status other than 0, the
        /// server and local state are marked read and the count from UpdateStatusEstMessage goes
        /// out with UpdateMsgStatus. Finally only the matching EstChatUser row shows its selection.
        /// </summary>
        private async void SetChatTab(UserInfo u)
        {

            if (all_chats_panels.ContainsKey(u.Id))
            {
                mScroll1_est.Content = all_chats_panels[u.Id];

                mScroll1_est.UpdateLayout();
                mScroll1_est.ScrollToVerticalOffset(mScroll1_est.ScrollableHeight);
                if (all_chats.ContainsKey(u.Id))
                {
                    if (all_chats[u.Id].FirstOrDefault(i => (i.status != 0 & i.InBound == true)) != null)
                    {
                        await DataReader.SetReadedEstMessage(u.Id, SessionInfo.Instance.user_id, 1);
                        Int32 i = DefaultData.Instance.UpdateStatusEstMessage(u.Id, SessionInfo.Instance.user_id);
                        WFEventManager.Event(this, Events.UpdateMsgStatus, i);

                    }
                }
            }
            else
            {

                all_chats_panels.Add(u.Id, new StackPanel());
                mScroll1_est.Content = all_chats_panels[u.Id];
                mScroll1_est.UpdateLayout();
                mScroll1_est.ScrollToVerticalOffset(mScroll1_est.ScrollableHeight);
            }


            foreach (var um in UserList.Children)
            {
                if (um is EstChatUser)
                {
                    EstChatUser ecu = (EstChatUser)um;
                    if (ecu.user_id == u.Id)
                    {
                        ecu.SelectedGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ecu.SelectedGrid.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        private void dInput_est_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        public int ActiveChatUser_est;

        /// <summary>
        /// Works like SetChatTab(UserInfo), but by id and through dispatcher calls, and it raises
        /// UpdateMsgStatus with cnt, which is 0. The lambdas are async, so each awaited BeginInvoke
        /// finishes at the lambda's first await, before SetReadedEstMessage completes.
        /// </summary>
        private async void SetChatTab(int u)
        {
            int cnt = 0;
            await this.Dispatcher.BeginInvoke(new System.Action(async () =>
            {

                if (all_chats_panels.ContainsKey(u))
                {
                    mScroll1_est.Content = all_chats_panels[u];

                    mScroll1_est.UpdateLayout();
                    mScroll1_est.ScrollToVerticalOffset(mScroll1_est.ScrollableHeight);
                    if (all_chats.ContainsKey(u))
                    {
                        if (all_chats[u].FirstOrDefault(i => (i.status != 0 & i.InBound == true)) != null)
                        {
                            await DataReader.SetReadedEstMessage(u, SessionInfo.Instance.user_id, 1);
                            DefaultData.Instance.UpdateStatusEstMessage(u, SessionInfo.Instance.user_id);
                            WFEventManager.Event(this, Events.UpdateMsgStatus, cnt);
                        }
                    }
                }
                else
                {

                    all_chats_panels.Add(u, new StackPanel());
                    mScroll1_est.Content = all_chats_panels[u];
                    mScroll1_est.UpdateLayout();
                    mScroll1_est.ScrollToVerticalOffset(mScroll1_est.ScrollableHeight);
                }
            }));


            foreach (var um in UserList.Children)
            {
                await this.Dispatcher.BeginInvoke(new System.Action(async () =>
                {
                    if (um is EstChatUser)
                    {
                        EstChatUser ecu = (EstChatUser)um;
                        if (ecu.user_id == u)
                        {
                            ecu.SelectedGrid.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ecu.SelectedGrid.Visibility = Visibility.Hidden;
                        }
                    }
                }));

            }
        }

        /// <summary>
        /// Send buttons are visible only while a chat recipient is active.
        /// </summary>
        private void SetSendBtn_est()
        {
            SendBtns.Visibility = ActiveChatUser_est > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the first user row's chat and makes that user the active recipient; an empty list,
        /// a non-EstChatUser first row or a non-positive user_id changes nothing.
        /// </summary>
        private async void SetFirstChatTab()
        {
            try
            {
                await this.Dispatcher.BeginInvoke(new System.Action(async () =>
                {
                    UIElement el = (UserList.Children.Count > 0) ? UserList.Children[0] : null;
                    if (el != null && el is EstChatUser)
                    {
                        EstChatUser ecu = (EstChatUser)el;
                        if (ecu.user_id > 0)
                        {
                            SetChatTab(ecu.user_id);
                            ActiveChatUser_est = ecu.user_id;
                            lb_user.Content = ecu.FName.Content;
                            SetSendBtn_est();
                        }
                    }
                }));

            }
            catch
            {
            }
        }

        /// <summary>
        /// Ctrl+Enter sends a chat message. SendBtn_est_Click copies the pending quote before its
        /// first await, so clearing the preview right after it returns does not drop the quote from
        /// the message being sent.
        /// </summary>
        private void dInput_est_KeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (e.Key == Key.Enter)
                {
                    SendBtn_est_Click(SendBtn, null);
                    ClearRep_est();
                }
            }
        }

        /// <summary>
        /// Hides the reply preview, blanks its fields and drops the pending quote.
        /// </summary>
        private void ClearRep_est()
        {
            dBorder1.Visibility = Visibility.Collapsed;
            tDate1.Visibility = Visibility.Collapsed;
            messsage_est = null;
            MSG1.Text = "";
            tDate1.Content = "";
            CarName1.Content = "";
            FromName1.Content = "";
        }

        private void openCar_est_Click(object sender, RoutedEventArgs e)
        {
        }

        private void delMes_est_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClearRep_est();
        }

        private void crstUser_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchTextUser.Text = "";
        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText.Text = "";
        }

        private void delMes_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClearRep_est();
        }

        /// <summary>
        /// Opens the case whose env_id ReplayMsg stored in openCar.Tag; conversion or window errors
        /// are swallowed.
        /// </summary>
        private void openCar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CaseDetailWindow c =
                    new CaseDetailWindow(Convert.ToInt64(openCar.Tag), false, -1);
                c.Show();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Filters chat user rows by a case-insensitive substring of the displayed name; an empty
        /// search shows every row.
        /// </summary>
        private void srchTextUser_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srchTextUser.Text == "")
            {
                hdLabelUser.Content = "Search user...";
            }
            else
            {
                hdLabelUser.Content = "";
            }

            crstUser.Visibility = ((srchTextUser.Text.Length > 0) ? Visibility.Visible : Visibility.Hidden);
            foreach (var i in UserList.Children)
            {
                if (i is EstChatUser)
                {
                    EstChatUser bt = (EstChatUser)i;


                    if (bt.FName.Content.ToString().ToUpper().Contains(srchTextUser.Text.ToUpper()))
                    {
                        bt.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        bt.Visibility = Visibility.Collapsed;
                    }

                }
            }
        }


        /// <summary>
        /// Filters the items in every chat panel, including panels not on screen, by a
        /// case-insensitive substring of either the MSG or the MSG1 text.
        /// </summary>
        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srchText.Text == "")
            {
                hdLabel.Content = "Search message...";
            }
            else
            {
                hdLabel.Content = "";
            }
            crst.Visibility = ((srchText.Text.Length > 0) ? Visibility.Visible : Visibility.Hidden);
            foreach (KeyValuePair<int, StackPanel> item in all_chats_panels)
            {
                foreach (var ii in item.Value.Children)
                {
                    if (ii is EstMessageItem)
                    {
                        EstMessageItem bt = (EstMessageItem)ii;


                        if (bt.MSG.Text.ToUpper().Contains(srchText.Text.ToUpper()) | bt.MSG1.Text.ToUpper().Contains(srchText.Text.ToUpper()))
                        {
                            bt.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            bt.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filters the messages pad bubbles in Dialog by a case-insensitive substring of their
        /// text.
        /// </summary>
        private void srchText_notes_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srchText_notes.Text == "")
            {
                hdLabel_notes.Content = "Search message...";
            }
            else
            {
                hdLabel_notes.Content = "";
            }
            crst_notes.Visibility = ((srchText_notes.Text.Length > 0) ? Visibility.Visible : Visibility.Hidden);
            foreach (object ii in Dialog.Children)
            {
                if (ii is DialogMsg)
                {
                    DialogMsg bt = (DialogMsg)ii;


                    if (bt.MSG.Text.ToUpper().Contains(srchText_notes.Text.ToUpper()))
                    {
                        bt.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        bt.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void crst_notes_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText_notes.Text = "";
        }

        private void crst_notes1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText_notes1.Text = "";
        }

        /// <summary>
        /// Filters the note bubbles in Dialog1 by a case-insensitive substring of their text.
        /// </summary>
        private void srchText_notes1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srchText_notes1.Text == "")
            {
                hdLabel_notes1.Content = "Search notes...";
            }
            else
            {
                hdLabel_notes1.Content = "";
            }
            crst_notes1.Visibility = ((srchText_notes1.Text.Length > 0) ? Visibility.Visible : Visibility.Hidden);
            foreach (object ii in Dialog1.Children)
            {
                if (ii is DialogMsg)
                {
                    DialogMsg bt = (DialogMsg)ii;


                    if (bt.MSG.Text.ToUpper().Contains(srchText_notes1.Text.ToUpper()))
                    {
                        bt.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        bt.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Filters task items by a case-insensitive substring of either the message text or the car
        /// name.
        /// </summary>
        private void srchText_tasks_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srchText_tasks.Text == "")
            {
                hdLabel_tasks.Content = "Search task...";
            }
            else
            {
                hdLabel_tasks.Content = "";
            }
            crst_tasks.Visibility = ((srchText_tasks.Text.Length > 0) ? Visibility.Visible : Visibility.Hidden);
            foreach (object ii in TaskList.Children)
            {
                if (ii is EstMessageItem)
                {
                    EstMessageItem bt = (EstMessageItem)ii;


                    if (bt.MSG.Text.ToUpper().Contains(srchText_tasks.Text.ToUpper()) | bt.CarName.Content.ToString().ToUpper().Contains(srchText_tasks.Text.ToUpper()))
                    {
                        bt.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        bt.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void crst_tasks_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText_tasks.Text = "";
        }



    }
}
