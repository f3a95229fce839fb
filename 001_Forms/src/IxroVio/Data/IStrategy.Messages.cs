/*
 * Declares how EstMEssage records are stored and read: by raw SQL, by user, by chat partner or by
 * case. It also covers saving with an optional delete flag, bulk status updates, and creating or
 * initialising the database and its messages table. The raw-SQL read, SaveUpdateEstMessage,
 * UpdateStatusEstMessage and the database setup methods return directly. The other reads and
 * SaveEstMessage return Tasks.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using Microsoft.Win32;

namespace IxroVio.Data
{
    public interface IStrategy
    {
        List<EstMEssage> ReadMessages(string sql);
        Task<List<EstMEssage>> ReadMessages(int user_id, bool all = false, bool statuses = false, long from_id = -1, long less_id = -1, int type = 0, int limit = 200);
        Task<List<EstMEssage>> ReadChatMessages(bool all, int user_id, int sender_id, int less =-1, int xlimit = 0);
        Task<long> SaveEstMessage(EstMEssage msg, bool del = false);
        long SaveUpdateEstMessage(EstMEssage msg, bool del = false);
        Task<long> CreatedDBforMessages(long allM);
        bool CreateDB(string _DbFullPath);
        void CreateEstMessagesTable();
        bool InitDB(string _DbFullPath, bool ifReset = false);
        int UpdateStatusEstMessage(int from, int to, int type = 1);
        Task<List<EstMEssage>> ReadCaseMessages(long id);
    }
}
