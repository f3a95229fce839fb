using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.Data.MessageHelper
{
    /// <summary>
    /// The message windows' strategy without a local copy (Settings.UseDB off): messages are read from the
    /// server each time, saving is the server's (DataReader.SaveEstMessage, which the windows call first),
    /// and the read state is kept in DefaultData's cached messages
    /// </summary>
    public class StratWithOutSql : IStrategy
    {
        /// <summary>
        /// No local store to query: no messages
        /// </summary>
        public List<EstMEssage> ReadMessages(string sql)
        {
            return new List<EstMEssage>();
        }

        public Task<List<EstMEssage>> ReadMessages(int user_id, bool all = false, bool statuses = false, long from_id = -1, long less_id = -1, int type = 0, int limit = 200)
        {
            return DataReader.ReadMessages(all, statuses, from_id, less_id, type, limit);
        }

        /// <summary>
        /// The newest chat messages between the user and sender_id (all: the user's chats with anyone), older
        /// than the id less (when > 0), at most xlimit (0: no limit)
        /// </summary>
        public async Task<List<EstMEssage>> ReadChatMessages(bool all, int user_id, int sender_id, int less = -1, int xlimit = 0)
        {
            var list = await DataReader.ReadMessages(false, true, -1, less > 0 ? less : -1, 1, -1);
            var chat = list.Where(m => all ? (m.user_id == user_id || m.sender_id == user_id)
                : (m.user_id == user_id && m.sender_id == sender_id) || (m.user_id == sender_id && m.sender_id == user_id));
            return (xlimit > 0 ? chat.Take(xlimit) : chat).ToList();
        }

        public Task<long> SaveEstMessage(EstMEssage msg, bool del = false)
        {
            return Task.FromResult(SaveUpdateEstMessage(msg, del));
        }

        /// <summary>
        /// The server keeps the message; the cached messages follow it. Returns its id
        /// </summary>
        public long SaveUpdateEstMessage(EstMEssage msg, bool del = false)
        {
            lock (DefaultData.Instance.est_messages)
            {
                DefaultData.Instance.est_messages.RemoveAll(m => m.id == msg.id);
                if (!del && msg.id > 0)
                {
                    DefaultData.Instance.est_messages.Add(msg);
                }
            }
            return msg.id;
        }

        public Task<long> CreatedDBforMessages(long allM)
        {
            return Task.FromResult(allM);
        }

        /// <summary>
        /// No local store is made without SQL
        /// </summary>
        public bool CreateDB(string _DbFullPath)
        {
            return false;
        }

        public void CreateEstMessagesTable()
        {
            CreateDB("");
        }

        public bool InitDB(string _DbFullPath, bool ifReset = false)
        {
            return CreateDB(_DbFullPath);
        }

        public int UpdateStatusEstMessage(int from, int to, int type = 1)
        {
            return DefaultData.Instance.UpdateStatusEstMessage(from, to, type);
        }

        public Task<List<EstMEssage>> ReadCaseMessages(long id)
        {
            return DataReader.ReadCaseMessages(id);
        }
    }
}
