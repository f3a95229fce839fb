using System.Windows;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The local copy of the user's estimate messages (Settings.UseDB): an SQLite file with the table
    /// est_messages, filled from the server when it is made and kept as messages are sent, read or deleted
    /// </summary>
    public class MessageStrategy : IStrategy
    {
        /// <summary>
        /// Order must match the VALUES list in SaveUpdateEstMessage.
        /// </summary>
        private const string Columns = "id, envelope_id, InBound, sender_id, user_id, status, date, _type, _read_type, message, data";
        private string DbFullPath = "";

        /// <summary>
        /// Every call opens a new connection, which the caller disposes.
        /// </summary>
        private SQLiteConnection Open()
        {
            var con = new SQLiteConnection("Data Source=" + DbFullPath);
            con.Open();
            return con;
        }

        /// <summary>
        /// Sets the path every later Open uses. Opening makes the file, so its existence afterwards
        /// means success.
        /// </summary>
        public bool CreateDB(string _DbFullPath)
        {
            try
            {
                DbFullPath = _DbFullPath;
                string dir = Path.GetDirectoryName(Path.GetFullPath(_DbFullPath));
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(dir);
                using (var con = Open())
                {
                }
                return File.Exists(_DbFullPath);
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
        }

        /// <summary>
        /// IF NOT EXISTS lets this run on every start without error or lost rows. id is the rowid,
        /// which INSERT OR REPLACE keys on.
        /// </summary>
        public void CreateEstMessagesTable()
        {
            using (var con = Open())
            using (var cmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS est_messages (id INTEGER PRIMARY KEY, envelope_id INTEGER, InBound INTEGER, sender_id INTEGER, user_id INTEGER, status INTEGER, date TEXT, _type INTEGER, _read_type INTEGER, message TEXT, data TEXT);", con))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens the store in the file (made with its table when missing); ifReset starts it empty
        /// </summary>
        public bool InitDB(string _DbFullPath, bool ifReset = false)
        {
            try
            {
                if (ifReset && File.Exists(_DbFullPath))
                {
                    // Pooled connections can keep the file open, which would make the delete fail.
                    SQLiteConnection.ClearAllPools();
                    File.Delete(_DbFullPath);
                }
                if (!CreateDB(_DbFullPath))
                {
                    return false;
                }
                CreateEstMessagesTable();
                return true;
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return false;
            }
        }

        /// <summary>
        /// Fills a new store with all the user's messages on the server; the number of messages it then holds
        /// </summary>
        public async Task<long> CreatedDBforMessages(long allM)
        {
            // If a save throws part way, the messages saved before it stay and the exception
            // reaches the caller.
            var list = await DataReader.ReadMessages(true, false, -1, -1, 0, -1);
            foreach (var m in list)
            {
                SaveUpdateEstMessage(m);
            }
            var count = ReadMessages("SELECT * FROM est_messages;");
            // allM is returned only when the count query fails and gives null.
            return count == null ? allM : count.Count;
        }

        /// <summary>
        /// The messages an SQL query of est_messages selects; null when the store can't be read
        /// </summary>
        public List<EstMEssage> ReadMessages(string sql)
        {
            try
            {
                return Query(sql, new Dictionary<string, object>());
            }
            catch (Exception e)
            {
                Logger.LightSave(e);
                return null;
            }
        }

        /// <summary>
        /// The user's messages (sent to or by them), newest first, as the server's get_est_messages gives
        /// them: all => every type and status, else those of the type that are open (any status with statuses);
        /// from_id / less_id (when >= 0) bound the ids; limit <= 0 => no limit
        /// </summary>
        public Task<List<EstMEssage>> ReadMessages(int user_id, bool all = false, bool statuses = false, long from_id = -1, long less_id = -1, int type = 0, int limit = 200)
        {
            string sql = "SELECT * FROM est_messages WHERE (user_id = @user OR sender_id = @user)";
            // Query binds only the names that appear in the final text, so every parameter can be
            // listed here.
            var pars = new Dictionary<string, object> { ["@user"] = user_id, ["@type"] = type, ["@from"] = from_id, ["@less"] = less_id, ["@limit"] = limit };
            if (!all)
            {
                sql += " AND _type = @type" + (statuses ? "" : " AND status > 0");
            }
            if (from_id >= 0) sql += " AND id > @from";
            if (less_id >= 0) sql += " AND id < @less";
            // LIMIT comes after ORDER BY id DESC, so it keeps the newest rows.
            sql += " ORDER BY id DESC" + (limit > 0 ? " LIMIT @limit" : "") + ";";
            return Task.Run(() => Query(sql, pars));
        }

        /// <summary>
        /// The newest chat messages between the user and sender_id (all: the user's chats with anyone),
        /// older than the id less (when > 0), at most xlimit (0: no limit)
        /// </summary>
        public Task<List<EstMEssage>> ReadChatMessages(bool all, int user_id, int sender_id, int less = -1, int xlimit = 0)
        {
            string sql = "SELECT * FROM est_messages WHERE _type = 1 AND "
                + (all ? "(user_id = @user OR sender_id = @user)"
                       : "((user_id = @user AND sender_id = @sender) OR (user_id = @sender AND sender_id = @user))");
            // A less of 0 or below sets no upper bound.
            if (less > 0) sql += " AND id < @less";
            sql += " ORDER BY id DESC" + (xlimit > 0 ? " LIMIT @limit" : "") + ";";
            var pars = new Dictionary<string, object> { ["@user"] = user_id, ["@sender"] = sender_id, ["@less"] = less, ["@limit"] = xlimit };
            return Task.Run(() => Query(sql, pars));
        }

        /// <summary>
        /// The messages of a case, oldest first
        /// </summary>
        public Task<List<EstMEssage>> ReadCaseMessages(long id)
        {
            return Task.Run(() => Query("SELECT * FROM est_messages WHERE envelope_id = @env ORDER BY id;", new Dictionary<string, object> { ["@env"] = id }));
        }

        /// <summary>
        /// Runs on a thread-pool thread. The task faults if the write throws.
        /// </summary>
        public Task<long> SaveEstMessage(EstMEssage msg, bool del = false)
        {
            return Task.Run(() => SaveUpdateEstMessage(msg, del));
        }

        /// <summary>
        /// Keeps a message (by its id: a new one is added, a known one replaced), or deletes it; its id
        /// </summary>
        public long SaveUpdateEstMessage(EstMEssage msg, bool del = false)
        {
            using (var con = Open())
            using (var cmd = new SQLiteCommand(con))
            {
                // A delete needs only the id. Deleting an unknown id changes nothing and still
                // returns it.
                cmd.Parameters.AddWithValue("@id", msg.id);
                if (del)
                {
                    cmd.CommandText = "DELETE FROM est_messages WHERE id = @id;";
                    cmd.ExecuteNonQuery();
                    return msg.id;
                }
                // A message already stored with this id is overwritten whole.
                cmd.CommandText = "INSERT OR REPLACE INTO est_messages (" + Columns + ") VALUES (@id, @envelope_id, @InBound, @sender_id, @user_id, @status, @date, @_type, @_read_type, @message, @data);";
                cmd.Parameters.AddWithValue("@envelope_id", msg.envelope_id);
                cmd.Parameters.AddWithValue("@InBound", msg.InBound ? 1 : 0);
                cmd.Parameters.AddWithValue("@sender_id", msg.sender_id);
                cmd.Parameters.AddWithValue("@user_id", msg.user_id);
                cmd.Parameters.AddWithValue("@status", msg.status);
                // Round-trip "o" text, which Query parses back with RoundtripKind so the UTC/local
                // kind is kept.
                cmd.Parameters.AddWithValue("@date", msg.date.ToString("o", CultureInfo.InvariantCulture));
                cmd.Parameters.AddWithValue("@_type", msg._type);
                cmd.Parameters.AddWithValue("@_read_type", msg._read_type);
                // A null text is stored as "", so it reads back as "" rather than null.
                cmd.Parameters.AddWithValue("@message", msg.message ?? "");
                cmd.Parameters.AddWithValue("@data", msg.data ?? "");
                cmd.ExecuteNonQuery();
                return msg.id;
            }
        }

        /// <summary>
        /// Marks as read (status 0) the open messages of a type that the user from sent to the user to; how many
        /// </summary>
        public int UpdateStatusEstMessage(int from, int to, int type = 1)
        {
            using (var con = Open())
            using (var cmd = new SQLiteCommand("UPDATE est_messages SET status = 0 WHERE sender_id = @from AND user_id = @to AND _type = @type AND status <> 0;", con))
            {
                cmd.Parameters.AddWithValue("@from", from);
                cmd.Parameters.AddWithValue("@to", to);
                cmd.Parameters.AddWithValue("@type", type);
                // The rows changed, 0 when none were open.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Every selected row must carry all the columns in Columns, so queries use SELECT *.
        /// </summary>
        private List<EstMEssage> Query(string sql, Dictionary<string, object> pars)
        {
            var list = new List<EstMEssage>();
            using (var con = Open())
            using (var cmd = new SQLiteCommand(sql, con))
            {
                foreach (var p in pars)
                {
                    // Lets callers pass one shared set of parameters for every variant of the SQL.
                    if (sql.Contains(p.Key)) cmd.Parameters.AddWithValue(p.Key, p.Value);
                }
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var m = new EstMEssage
                        {
                            id = Convert.ToInt64(r["id"]),
                            envelope_id = Convert.ToInt64(r["envelope_id"]),
                            InBound = Convert.ToInt64(r["InBound"]) != 0,
                            sender_id = Convert.ToInt32(r["sender_id"]),
                            user_id = Convert.ToInt32(r["user_id"]),
                            status = Convert.ToInt32(r["status"]),
                            date = DateTime.Parse(Convert.ToString(r["date"]), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                            _type = Convert.ToInt32(r["_type"]),
                            _read_type = Convert.ToInt32(r["_read_type"]),
                            message = Convert.ToString(r["message"]),
                            data = Convert.ToString(r["data"]),
                        };
                        m.ParseData();
                        list.Add(m);
                    }
                }
            }
            return list;
        }
    }
}
