using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.EMessages
{
    /// <summary>
    /// The estimate messages screen: pads of chats, tasks and notifications. EstMessageHelper shows a chat
    /// in it when a chat user is clicked or a task is answered
    /// </summary>
    public partial class MessagesFlow : UserControl
    {
        public int ActiveChatUser;
        public Dictionary<int, List<EstMEssage>> all_chats = new Dictionary<int, List<EstMEssage>>();
        public Dictionary<int, StackPanel> all_chats_panels = new Dictionary<int, StackPanel>();

        public MessagesFlow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows a pad: 0 the chats, 1 the tasks, 2 the notifications
        /// </summary>
        public async Task SetTabs(int t)
        {
            await Dispatcher.InvokeAsync(() => Tabs.SelectedIndex = t);
        }

        /// <summary>
        /// Shows the chat with a user and marks it read
        /// </summary>
        public void SetFirstChatTab(int user_id)
        {
            SetChatTab(new UserInfo { Id = user_id, Name = DefaultData.Instance.GetNameOfUser(user_id) }, MainWindow.strategy, true);
        }

        /// <summary>
        /// The messages of the chat with user id (chats: as EstMessageHelper.DifMessagesChats sorts them) as its rows
        /// </summary>
        public async Task SetChats1(Dictionary<int, List<EstMEssage>> chats, int id)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                if (!all_chats_panels.ContainsKey(id))
                {
                    all_chats_panels.Add(id, new StackPanel());
                }
                all_chats_panels[id].Children.Clear();
                all_chats[id] = chats.SelectMany(c => c.Value).ToList();
                foreach (var m in all_chats[id])
                {
                    all_chats_panels[id].Children.Add(new EstMessageItem(m));
                }
            });
        }

        /// <summary>
        /// Shows the chat with the user; with read, its unread messages to the signed-in user become read on the
        /// server, in the cache and in the local store
        /// </summary>
        public async void SetChatTab(UserInfo u, IStrategy strategy, bool read)
        {
            if (!all_chats_panels.ContainsKey(u.Id))
            {
                all_chats_panels.Add(u.Id, new StackPanel());
            }
            ChatScroll.Content = all_chats_panels[u.Id];
            ChatScroll.ScrollToEnd();
            lb_user.Content = u.Name;
            ActiveChatUser = u.Id;
            if (read && all_chats.ContainsKey(u.Id) && all_chats[u.Id].Any(i => i.status != 0 && i.InBound))
            {
                await DataReader.SetReadedEstMessage(u.Id, SessionInfo.Instance.user_id, 1);
                var n = DefaultData.Instance.UpdateStatusEstMessage(u.Id, SessionInfo.Instance.user_id);
                strategy?.UpdateStatusEstMessage(u.Id, SessionInfo.Instance.user_id, 1);
                WFEventManager.Event(this, Events.UpdateMsgStatus, n);
            }
        }

        public void SetSendBtn()
        {
            SendBtns.Visibility = ActiveChatUser > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
