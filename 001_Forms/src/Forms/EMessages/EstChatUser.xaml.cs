/*
 * Shows one chat contact, or a pair of contacts, as a clickable row and turns clicks into events
 * for the rest of the application. A null Tag marks a single-contact row: its click opens the chat
 * and reports a new-message count read from the badge. A pair row carries Tag "1" and asks for the
 * dialog view of both users instead.
 */
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace IxroVio.Forms.EMessages
{
    /// <summary>
    /// Interaction logic for EstChatUser.xaml
    /// </summary>
    public partial class EstChatUser : UserControl
    {
        public int user_id;
        public UserInfo userInfo = new UserInfo();
        public UserInfo userInfoSender = new UserInfo();
        public EstChatUser()
        {
        }
        public EstChatUser(Data.Persons p)
        {
            InitializeComponent();
            if (p != null)
            {
                // Names longer than 15 characters are cut to their first 15, and userInfo.Name
                // keeps that shortened text.
                FName.Content = p.name.Length > 15 ? p.name.Substring(0, 15) : p.name;
                Abbr.Content = p.abbr;
                AbbrBackgrnd.Background = p.color;
                user_id = p.user_id;
                userInfo.Id = p.user_id;
                userInfo.Name = FName.Content.ToString();
            }

        }
        public EstChatUser(Data.Persons p, Data.Persons p1)
        {
            InitializeComponent();
            if (p != null)
            {
                // Tag "1" sends clicks in mBorder_MouseDown to the dialog branch instead of the
                // chat-open branch.
                this.Tag = "1";
                FName.Content = p.name + " - " + p1.name;
                Abbr.Content = p.abbr;
                AbbrBackgrnd.Background = p.color;
                user_id = p.user_id;
                userInfo.Id = p.user_id;
                userInfoSender.Id = p1.user_id;
                userInfo.Name = FName.Content.ToString();
            }
        }
        /// <summary>
        /// Builds two upper-case initials from the first letter and the letter after the first
        /// space, so "john smith" gives "JS". With no space, IndexOf gives -1, so "anna" gives
        /// "AA". An empty name throws inside the try and yields an empty string.
        /// </summary>
        private string GetAbr(string name)
        {
            string abbr = "";
            try
            {
                string abr = name.Trim();
                abbr = abr.Substring(0, 1).ToUpper();
                var space_index = abr.IndexOf(" ");
                abbr += abr.Substring(space_index + 1, 1).ToUpper();
            }
            catch
            {

            }
            return abbr;
        }

        private void mBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Tag == null)
            {
                WFEventManager.Event(sender, Events.ChatUserClick, this.userInfo);

                int cntOfNewChats = 0;
                // The badge may hold a count instead of initials; text that does not parse leaves
                // the count at 0.
                int.TryParse(Abbr.Content.ToString(), out cntOfNewChats);
                WFEventManager.Event(sender, Events.UpdateCntNewChatsInFlow, cntOfNewChats);
                Abbr.Content = GetAbr(userInfo.Name);
            }
            else
            {
                Dialogs dialogs = new Dialogs();
                dialogs.userr_id = user_id;
                dialogs.sender_id = userInfoSender.Id;
                WFEventManager.Event(null, Events.ShowDialogsForManager, dialogs);
            }
        }
    }
}
