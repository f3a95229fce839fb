/*
 * Sorts and groups message lists into notifications, tasks and chats, fills a message detail view,
 * opens a chat when a user is clicked, and brings the local message database up to date. The
 * grouping methods sort the caller's list in place, and ChatUserClick relies on that order when it
 * reads back the lowest message id of a chat. ReplayCase and ChatUserClick find their host control
 * by walking up from a passed element with ControlHelper.GetParrentObj and the Flow name, then
 * call that host's tab and chat setters. UseDataBase works through an IStrategy: it creates or
 * rebuilds the database file, then saves server messages newer than the newest local one into it.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.EMessages;
using IxroVio.Forms.MessagesHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Helpers
{
    /// <summary>
    /// Callers pass in the controls and paging state to update, and get new state back only through
    /// return values.
    /// </summary>
    public class EstMessageHelper
    {
        #region messages

        /// <summary>
        /// Sorts the caller's list in place by ascending id, then routes each item by type: NOTIFY
        /// into notif, TASK into tasks, DIALOG into chats; items of any other type are dropped.
        /// Each output list therefore stays in ascending id order.
        /// </summary>
        public static void DifMessages(List<EstMEssage> list, out List<EstMEssage> notif, out List<EstMEssage> tasks, out Dictionary<int, List<EstMEssage>> chats)
        {
            list.Sort((x, y) => x.id.CompareTo(y.id));
            notif = new List<EstMEssage>();
            tasks = new List<EstMEssage>();
            chats = new Dictionary<int, List<EstMEssage>>();

            foreach (var item in list)
            {
                if (item.type == EstMessageType.NOTIFY) notif.Add(item);
                if (item.type == EstMessageType.TASK) tasks.Add(item);
                if (item.type == EstMessageType.DIALOG)
                {
                    // Dialogs are keyed by the other party: an inbound message by its sender_id,
                    // an outbound one by its user_id, so a message received from user 7 and a
                    // reply sent to user 7 both land in chats[7].
                    if (item.InBound)
                    {
                        if (!chats.ContainsKey(item.sender_id))
                        {
                            chats.Add(item.sender_id, new List<EstMEssage>());
                        }
                        chats[item.sender_id].Add(item);

                        // continue skips the outbound keying below; without it an inbound message
                        // would also be filed under its user_id.
                        continue;
                    }

                    if (!chats.ContainsKey(item.user_id))
                    {
                        chats.Add(item.user_id, new List<EstMEssage>());
                    }

                    chats[item.user_id].Add(item);
                }
            }
        }

        /// <summary>
        /// Same dialog grouping as DifMessages without collecting notifications or tasks;
        /// ChatUserClick calls it and treats element [0] of a chat as its lowest id.
        /// </summary>
        public static void DifMessagesChats(List<EstMEssage> list,out Dictionary<int, List<EstMEssage>> chats)
        {
            list.Sort((x, y) => x.id.CompareTo(y.id));
            chats = new Dictionary<int, List<EstMEssage>>();

            foreach (var item in list)
            {
                if (item.type == EstMessageType.DIALOG)
                {
                    if (item.InBound)
                    {
                        if (!chats.ContainsKey(item.sender_id))
                        {
                            chats.Add(item.sender_id, new List<EstMEssage>());
                        }
                        chats[item.sender_id].Add(item);

                        continue;
                    }

                    if (!chats.ContainsKey(item.user_id))
                    {
                        chats.Add(item.user_id, new List<EstMEssage>());
                    }

                    chats[item.user_id].Add(item);
                }
            }
        }

        /// <summary>
        /// Keeps only TASK items in ascending id order. Any exception, including one from a null
        /// list, is swallowed and leaves tasks with whatever was added before it, so the caller
        /// still gets a non-null list.
        /// </summary>
        public static void DifMessagesTasks(List<EstMEssage> list,out List<EstMEssage> tasks)
        {
            tasks = new List<EstMEssage>();
            try
            {
                list.Sort((x, y) => x.id.CompareTo(y.id));
                foreach (var item in list)
                {
                    if (item.type == EstMessageType.TASK) tasks.Add(item);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overload that sorts by date rather than id and files each dialog message under both
        /// sender_id and user_id instead of only the other party. An empty param turns off the part
        /// filter.
        /// </summary>
        public static void DifMessages(List<EstMEssage> list,string param, out List<EstMEssage> notif, out List<EstMEssage> tasks, out Dictionary<int, List<EstMEssage>> chats)
        {
            list.Sort((x,y) => x.date.CompareTo(y.date));
            notif = new List<EstMEssage>();
            tasks = new List<EstMEssage>();
            chats = new Dictionary<int, List<EstMEssage>>();

            foreach (var item in list)
            {
                if(item.type==EstMessageType.NOTIFY) notif.Add(item);
                if (item.type == EstMessageType.TASK) tasks.Add(item);
                if(item.type==EstMessageType.DIALOG)
                {
                    if (param != "")
                    {
                        // The "part=" marker counts only when it starts after the first character
                        // of data; a marker at index 0 gives IndexOf 0 and the message is left
                        // out.
                        if (item.data.IndexOf("part=") > 0)
                        {
                            int val = item.data.IndexOf("part=");
                            // Cuts from the marker to one character before the end of data, then
                            // takes the text between the first and second '='. For data
                            // "x;part=12;" the marker is at 2, Substring(2, 7) gives "part=12",
                            // and the value compared with param is "12".
                            if (item.data.Substring(val, item.data.Length - val - 1).Split('=')[1] == param)
                            {
                                if (!chats.ContainsKey(item.sender_id))
                                {
                                    chats.Add(item.sender_id, new List<EstMEssage>());
                                }
                                chats[item.sender_id].Add(item);
                                if (!chats.ContainsKey(item.user_id))
                                {
                                    chats.Add(item.user_id, new List<EstMEssage>());
                                }
                                chats[item.user_id].Add(item);
                            }
                        }
                    }
                    else
                    {
                        // With no param every dialog message is filed under both participants.
                        if (!chats.ContainsKey(item.sender_id))
                        {
                            chats.Add(item.sender_id, new List<EstMEssage>());
                        }
                        chats[item.sender_id].Add(item);
                        if (!chats.ContainsKey(item.user_id))
                        {
                            chats.Add(item.user_id, new List<EstMEssage>());
                        }
                        chats[item.user_id].Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an outbound chat message addressed to to_user from from_user; id and date are not
        /// set here.
        /// </summary>
        public static EstMEssage GetNewChatMessage(string msg, int to_user, int from_user)
        {
            return new EstMEssage() { InBound = false, _type = 1, message = msg, user_id = to_user, sender_id = from_user };
        }

        /// <summary>
        /// Like GetNewChatMessage but with _type 2, the value ReplayCase tests to show the IsTask
        /// label, plus the envelope id and _read_type 1.
        /// </summary>
        public static EstMEssage GetNewTaskMessage(long env_id, string msg, int to_user, int from_user)
        {
            return new EstMEssage() { InBound = false, envelope_id = env_id, _type = 2, _read_type = 1, message = msg, user_id = to_user, sender_id = from_user };
        }

        /// <summary>
        /// Shows the message carried by data in the detail controls and returns it; if data is not
        /// an EstMessageItem nothing changes and the passed messsage comes back. esm and messsage
        /// are plain parameters, so the caller sees the new message only through the return value.
        /// Controls are only ever made Visible here, so hiding parts left from a previous message
        /// is up to the caller.
        /// </summary>
        public static async Task<EstMEssage> ReplayCase(object data, EstMessageItem esm, Border dBorder1, Label IsTask, EstMEssage messsage, Label tDate1, TextBox MSG1, Grid CarInfo1, Label CarName1, Grid FromInfo1, Label FromName1, WrapPanel carWP, Button openCar, string Flow)
        {
            if (data is EstMessageItem tag)
            {
                esm = tag;
                // Messages with _type 2 first switch a MessagesFlow host to tab 0 and to the chat
                // with the sender, and also show the IsTask label; the remaining display steps
                // match the other branch.
                if (esm.mitem._type == 2)
                {
                    // Walks up from MSG1 to the host named by Flow; any other host type skips the
                    // tab switch but the controls are still filled.
                    var ctrl = ControlHelper.GetParrentObj(MSG1, Flow);

                    if (ctrl is MessagesFlow mf)
                    {
                        await mf.SetTabs(0);
                        mf.SetFirstChatTab(esm.mitem.sender_id);
                    }

                    dBorder1.Visibility = Visibility.Visible;
                    IsTask.Visibility = Visibility.Visible;
                    esm.carWP.Visibility = Visibility.Visible;
                    messsage = esm.mitem;
                    dBorder1.Visibility = Visibility.Visible;

                    tDate1.Visibility = Visibility.Visible;

                    var obj = esm.mitem;

                    // Inbound and outbound messages get different border backgrounds.
                    if (obj.InBound)
                    {
                        dBorder1.Background = "#F2EFCA".ToBrush();
                    }
                    else
                    {
                        dBorder1.Background = "#F0F0F0".ToBrush();
                    }


                    MSG1.Text = obj.message;

                    // The format puts two spaces after the month abbreviation and uses a 12-hour
                    // clock with AM/PM.
                    tDate1.Content = obj.date.ToString("MMM  dd, yyyy") + " at " + obj.date.ToString("hh:mm tt");

                    // The vehicle and sender rows are shown only for a positive envelope_id or
                    // sender_id.
                    if (obj.envelope_id > 0)
                    {
                        CarInfo1.Visibility = Visibility.Visible;
                        CarName1.Content = obj.GetStringVal("vehicle");
                    }

                    if (obj.sender_id > 0)
                    {
                        FromInfo1.Visibility = Visibility.Visible;
                        if (obj.sender_id == SessionInfo.Instance.user_id)
                        {
                            var nm = DefaultData.Instance.GetNameOfUser(obj.sender_id);
                            FromName1.Content = nm;
                        }
                        else
                        {
                            FromName1.Content = DefaultData.Instance.GetNameOfUser(obj.sender_id);
                        }
                    }

                    // The open-car button needs both env_id and env_no in the message's Data; its
                    // text is the number and its Tag the id.
                    if (obj.Data.ContainsKey("env_id") & obj.Data.ContainsKey("env_no"))
                    {
                        carWP.Visibility = Visibility.Visible;
                        openCar.Visibility = Visibility.Visible;
                        openCar.Content = obj.Data["env_no"];
                        openCar.Tag = obj.Data["env_id"];
                    }
                }
                else
                {
                    dBorder1.Visibility = Visibility.Visible;
                    esm.carWP.Visibility = Visibility.Visible;
                    messsage = esm.mitem;
                    dBorder1.Visibility = Visibility.Visible;

                    tDate1.Visibility = Visibility.Visible;

                    var obj = esm.mitem;

                    if (obj.InBound)
                    {
                        dBorder1.Background = "#F2EFCA".ToBrush();
                    }
                    else
                    {
                        dBorder1.Background = "#F0F0F0".ToBrush();
                    }


                    MSG1.Text = obj.message;

                    tDate1.Content = obj.date.ToString("MMM  dd, yyyy") + " at " + obj.date.ToString("hh:mm tt");

                    if (obj.envelope_id > 0)
                    {
                        CarInfo1.Visibility = Visibility.Visible;
                        CarName1.Content = obj.GetStringVal("vehicle");
                    }

                    if (obj.sender_id > 0)
                    {
                        FromInfo1.Visibility = Visibility.Visible;
                        if (obj.sender_id == SessionInfo.Instance.user_id)
                        {
                            var nm = DefaultData.Instance.GetNameOfUser(obj.sender_id);
                            FromName1.Content = nm;
                        }
                        else
                        {
                            FromName1.Content = DefaultData.Instance.GetNameOfUser(obj.sender_id);
                        }
                    }

                    if (obj.Data.ContainsKey("env_id") & obj.Data.ContainsKey("env_no"))
                    {
                        carWP.Visibility = Visibility.Visible;
                        openCar.Visibility = Visibility.Visible;
                        openCar.Content = obj.Data["env_no"];
                        openCar.Tag = obj.Data["env_id"];
                    }
                }
            }

            return messsage;
        }

        /// <summary>
        /// Opens the chat with the UserInfo passed as data and returns the updated paging and
        /// selection state in a ChatClick. If data is not a UserInfo, the incoming values come back
        /// unchanged. Paging restarts on every click: lastId goes back to -1 and firstClick to true
        /// before the first page is read.
        /// </summary>
        public static async Task<ChatClick> ChatUserClick(object data, IStrategy strategy, Label lb_user, string Flow, Label lb_scroll, int _step, long lastId, bool firstClick, int usId, int lastcnt, int ActiveChatUser, bool isDel=false, int myAnswerId = -1)
        {
            ChatClick chatClick = new ChatClick();
            chatClick.lastcnt = lastcnt;
            chatClick.lastId = lastId;
            chatClick.usId = usId;
            chatClick.firstClick = firstClick;
            chatClick.ActiveChatUser = ActiveChatUser;
            if (data is UserInfo us)
            {
                lastId = -1;
                firstClick = true;
                usId = us.Id;

                // Reads the first page of messages between the session user and the clicked user,
                // with lastId still at -1.
                var list = await strategy.ReadChatMessages(false, SessionInfo.Instance.user_id, usId,Convert.ToInt32(lastId));
                lastcnt = list.Count;

                // A page holding at least _step messages shows lb_scroll; a shorter page collapses
                // it.
                if (lastcnt >= _step)
                {
                    lb_scroll.Visibility = Visibility.Visible;
                }
                else
                {
                    lb_scroll.Visibility = Visibility.Collapsed;
                }
                DifMessagesChats(list, out Dictionary<int, List<EstMEssage>> chats);

                lb_user.Content = us.Name;
                // DifMessagesChats sorted by ascending id, so element [0] is the lowest id loaded
                // and becomes lastId; the chat keyed by the clicked user is preferred over the one
                // keyed by the session user. With no messages lastId stays -1.
                if (chats.Count > 0)
                {
                    if (chats.ContainsKey(us.Id))
                    {
                        lastId = chats[us.Id][0].id;
                    }
                    else
                    {
                        lastId = chats[SessionInfo.Instance.user_id][0].id;
                    }
                }
                
                var ctrl = ControlHelper.GetParrentObj(lb_user, Flow);
                switch (Flow)
                {
                    case "MessagesFlow":
                        if (ctrl is MessagesFlow mf)
                        {
                            // A myAnswerId other than -1 retargets the opened chat: it overwrites
                            // Id and Name on the passed UserInfo, while the chats dictionary and
                            // the returned usId still belong to the clicked user.
                            if (myAnswerId == -1)
                            {
                                await mf.SetChats1(chats, us.Id);
                                mf.SetChatTab(us, MainWindow.strategy, true);
                                ActiveChatUser = us.Id;
                                mf.SetSendBtn();
                            }
                            else
                            {
                                us.Id = myAnswerId;
                                us.Name = DefaultData.Instance.GetNameOfUser(myAnswerId);
                                await mf.SetChats1(chats, myAnswerId);
                                mf.SetChatTab(us, MainWindow.strategy, true);
                                ActiveChatUser = myAnswerId;
                                mf.SetSendBtn();
                            }
                        }
                        break;
                    // The MessageFromCNF host has no answer override and its SetChatTab takes only
                    // the user.
                    case "MessageFromCNF":
                        if (ctrl is Forms.MessageFromCNF mfcnf)
                        {
                            await mfcnf.SetChats1(chats, us.Id);
                            mfcnf.SetChatTab(us);
                            ActiveChatUser = us.Id;
                            mfcnf.SetSendBtn();
                        }
                        break;
                }

                chatClick.lastcnt = lastcnt;
                chatClick.usId = usId;
                chatClick.lastId = lastId;
                chatClick.firstClick = firstClick;
                chatClick.ActiveChatUser = ActiveChatUser;
                return chatClick;
            }
            return chatClick;
        }
        #endregion

        #region Database

        private bool checkConnectToDb()
        {
            try
            {
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Makes sure the DataBase folder and the file at DbFullPath exist, then saves server
        /// messages not yet stored locally through strategy. Any exception is shown in a
        /// WMessageBox and the sync stops where it failed. allM is a value parameter, so values
        /// assigned to it here do not reach the caller.
        /// </summary>
        public static async Task UseDataBase(IStrategy strategy, string DbFullPath, long allM)
        {
            try
            {
                if (!Directory.Exists(DefaultData._instance.cFolder + "\\DataBase"))
                {
                    Directory.CreateDirectory(DefaultData._instance.cFolder + "\\DataBase");
                }
                
                // A missing file is created with InitDB and CreatedDBforMessages; the server sync
                // below runs only when the file already existed.
                if (!File.Exists(DbFullPath))
                {
                    strategy.InitDB(DbFullPath);
                    allM = await strategy.CreatedDBforMessages(allM);
                }
                else
                {
                    // The copy path inserts "_copy" before the last eight characters, so
                    // "x\chat.sqlite3" becomes "x\chat_copy.sqlite3"; a path shorter than eight
                    // characters makes Insert throw. File.Copy does not overwrite, so a leftover
                    // copy file raises an exception that ends the method.
                    var path = DbFullPath.Insert(DbFullPath.Length - 8, "_copy");
                    File.Copy(DbFullPath, path);
                    var file = File.ReadAllBytes(path);
                    File.Delete(path);
                    // A zero-byte file is deleted and rebuilt before the query runs.
                    if (file.Count() == 0)
                    {
                        File.Delete(DbFullPath);
                        strategy.InitDB(DbFullPath);
                        allM = await strategy.CreatedDBforMessages(allM);
                    }

                    // Only the newest local row is needed, since its id marks where the server
                    // messages still to save begin.
                    var sql = "SELECT * FROM est_messages ORDER BY id DESC LIMIT 1;";
                    var localMessages = strategy.ReadMessages(sql);
                    GC.Collect();

                    // A null result leads to deleting, rebuilding and querying the database again.
                    if (localMessages == null)
                    {
                        GC.Collect();
                        GC.SuppressFinalize(strategy);
                        File.Delete(DbFullPath);
                        strategy.InitDB(DbFullPath);
                        allM = await strategy.CreatedDBforMessages(allM);
                        localMessages = new List<EstMEssage>();
                        localMessages = strategy.ReadMessages(sql);
                    }
                    var msgList = await DataReader.ReadMessages(true, false, -1, -1, 0, -1);
                    // With no local rows, every server message with a positive id is saved.
                    if (localMessages.Count < 1)
                    {
                        if (msgList.Count != 0)
                        {
                            var list = msgList.Where(x => x.id > 0).ToList();
                            foreach (var item in list)
                            {
                                await strategy.SaveEstMessage(item, false);
                            }
                        }
                    }
                    else if (msgList.Count != 0 && msgList[0].id > localMessages[0].id)
                    {
                        // Otherwise only messages with an id above the newest local id are saved.
                        // The test before this branch looks only at msgList[0], so this path runs
                        // only when the first returned message is newer than the local newest.
                        var list = msgList.Where(x => x.id > localMessages[0].id).ToList();
                        foreach (var item in list)
                        {
                            await strategy.SaveEstMessage(item, false);
                        }
                    }
                };
            }
            catch (Exception e)
            {
                Forms.Controls.WMessageBox.Show(e.Message + "__" + e.Source, true, false, false);
            }
        }
        #endregion
    }
}
