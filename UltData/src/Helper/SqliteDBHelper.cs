/*
 * Stores chat messages for seven messaging-app model types in one SQLite file through ServiceStack
 * OrmLite, behind a single shared instance. InitDb must run before anything else: it drops any
 * earlier connection, resolves the file path, creates the file and tables, and opens the one
 * connection every other method uses. Reads choose a table by the Name of the Type passed in,
 * either by switching over the seven model types or by formatting that name into raw SQL, and they
 * filter rows by MsgKey as the chat id. List reads turn each row's DataStruct JSON into a
 * StructWechatMessage. Every public method is synchronized on the instance, so calls through
 * Instance run one at a time over that connection; DeleteDatabase closes it and removes the file
 * in the background.
 */
using log4net;
using Newtonsoft.Json;
using ServiceStack.OrmLite;
using ServiceStack.OrmLite.Converters;
using ServiceStack.OrmLite.Sqlite;
using ServiceStack.OrmLite.Sqlite.Converters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using TS.Common.Helper;
using UltData.Base;
using UltData.Enum;
using UltData.Model;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels.RecoverFromDevice;
using UltDataLibs.DataAnalysis;

namespace UltData.Helper
{
    public class SqliteDBHelper
    {
        /// <summary>
        /// Guards only the first creation of _instance; query methods lock on the instance itself
        /// through their Synchronized attribute.
        /// </summary>
        private static readonly object objLock = new object();

        /// <summary>
        /// Created lazily by Instance and never replaced afterwards.
        /// </summary>
        private static SqliteDBHelper _instance;

        /// <summary>
        /// Rebuilt on every InitDb call from the resolved file path.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// The one connection every query and update uses. It is null before InitDb, after Close,
        /// and after DeleteDatabase, and methods without a try block throw until InitDb runs again.
        /// </summary>
        private IDbConnection _conn;

        /// <summary>
        /// Double-checked creation: the unlocked null test skips the lock once the instance exists,
        /// and the second test inside the lock stops two threads that both saw null from each
        /// building an instance.
        /// </summary>
        public static SqliteDBHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new SqliteDBHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns 0 on success and 1 if any step throws; the exception message is logged. A rooted
        /// dbFile is used as given. A relative name such as "a.db" becomes
        /// &lt;base&gt;\DataBases\a.db, where base is FinalBackupPath when it is set and the save
        /// path otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int InitDb(string dbFile = null)
        {
            try
            {
                // Closing first means a second InitDb for another file swaps databases instead of
                // leaving the old connection open.
                this.Close();
                var dataBaseFile = string.Empty;
                if (dbFile != null)
                {
                    bool isAbsolutePath = Path.IsPathRooted(dbFile);
                    if (isAbsolutePath)
                    {
                        dataBaseFile= dbFile;
                    }
                    else
                    {
                        dataBaseFile = Path.Combine((string.IsNullOrEmpty(DataSelectVM.Instance.FinalBackupPath) ? DiskSpaceHelper.GetUltdataSavePath() : DataSelectVM.Instance.FinalBackupPath),"DataBases\\"+ dbFile);
                    }
                    
                }

                // Pooling is off, so closing the connection releases the file instead of leaving
                // it held in a pool.
                _connectionString = @"Data Source=" + dataBaseFile + ";Version = 3; Pooling = False; Max Pool Size = 100";
                string dir = Path.GetDirectoryName(dataBaseFile);
                // The file and its DataBases folder may not exist yet, and
                // SQLiteConnection.CreateFile needs the folder to be there.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // The schema is built only when there is no open connection or the file is
                // missing; the file is created only when it does not exist yet, so an existing
                // database keeps its stored messages and only missing tables are added.
                if (_conn == null || !File.Exists(dataBaseFile))
                {
                    // Because Close has just set _conn to null, this branch runs on every call
                    // that reaches it.
                    if (!File.Exists(dataBaseFile))
                    {
                        SQLiteConnection.CreateFile(dataBaseFile);
                    }
                    // The connection has to be open before the tables can be created, since
                    // CreateTable runs through _conn.
                    this.InitConFactory();
                    CreateTable<WeChatMessageModel>();
                    CreateTable<LineMessageModel>();
                    CreateTable<WhatsAppMessageModel>();
                    CreateTable<ViberMessageModel>();
                    CreateTable<InstagramMessageModel>();
                    CreateTable<KakaoTalkMessageModel>();
                    CreateTable<KikMessageModel>();

                }
            }
            catch (Exception ex)
            {
                // The caller sees only the return code; _conn may be null or half set up at this
                // point.
                LogHelper.WriteLog("InitDb exception：" + ex.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Close and Dispose each sit in their own empty catch, so a failing Close still lets
        /// Dispose run, and _conn ends up null in every case.
        /// </summary>
        private void Close()
        {
            try
            {
                _conn?.Close();
            }
            catch
            {
            }
            try
            {

                _conn?.Dispose();
            }
            catch
            {
            }
            _conn = null;
        }

        /// <summary>
        /// OrmLiteConfig.DialectProvider is process-wide static state, so each InitDb replaces the
        /// provider and its converters for all OrmLite use in the process, not only for this
        /// connection. The bool, DateTime and string converters are registered on the provider
        /// before the connection is created, so reads and writes through _conn use them.
        /// </summary>
        private void InitConFactory()
        {
            var dbFactory = new SqliteOrmLiteDialectProvider();
            OrmLiteConfig.DialectProvider = dbFactory;
            dbFactory.RegisterConverter<bool>(new SqliteBoolConverter() { DialectProvider = dbFactory });
            dbFactory.RegisterConverter<DateTime>(new DateTimeConverter() { DialectProvider = dbFactory });
            dbFactory.RegisterConverter<string>(new SqliteStringConverterEx() { DialectProvider = dbFactory });
            _conn = dbFactory.CreateConnection(_connectionString);

            _conn.Open();
        }

        /// <summary>
        /// Creates the table.
        /// </summary>
        private void CreateTable<T>() where T : class
        {
            // Errors are swallowed so that one table failing does not stop the later tables in
            // InitDb from being created; a missing table only shows up later as a failing query.
            try
            {
                _conn.CreateTableIfNotExists<T>();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 获取聊天会话的数量
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int GetMessageCountByChatId(string chatId, Type t)
        {
            // The table name is the type's Name, pasted into the SQL text, so t must be a type
            // whose table has exactly that name. Only the chat id is passed as a parameter. Any
            // failure, including a null _conn or an unknown table, gives 0. Notify rows are
            // counted, unlike GetMessageCountIgnorNotify.
            string tableName = t.Name;
            try
            {
                var cmd = _conn.CreateCommand();
                cmd.CommandText = string.Format("Select count(*) from {0} where MsgKey=@MsgKey", tableName);
                var para = cmd.CreateParameter();
                para.DbType = DbType.String;
                para.ParameterName = "@MsgKey";
                para.Value = chatId;
                cmd.Parameters.Add(para);
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取聊天会话的数量,并且忽略通知消息
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int GetMessageCountIgnorNotify(string chatId, Type t)
        {
            // Counts a chat's rows whose MessageType is not Notify. Only the seven model types are
            // matched; any other type gives 0. The OrmLite Count result is cast to int. There is
            // no try block, so a database error or a null _conn reaches the caller.
            string tableName = t.Name;
            switch (tableName)
            {
                case "WeChatMessageModel":
                    {
                        var count_sql = _conn.From<WeChatMessageModel>()
                             .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify);
                        return (int)_conn.Count<WeChatMessageModel>(count_sql);
                    }
                case "WhatsAppMessageModel":
                    {
                        var count_sql = _conn.From<WhatsAppMessageModel>()
                            .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify);
                        return (int)_conn.Count<WhatsAppMessageModel>(count_sql);
                    }
                case "KakaoTalkMessageModel":
                    {
                        var count_sql = _conn.From<KakaoTalkMessageModel>()
                            .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify);
                        return (int)_conn.Count<KakaoTalkMessageModel>(count_sql);
                    }
                case "LineMessageModel":
                    {
                        var count_sql = _conn.From<LineMessageModel>()
                            .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify);
                        return (int)_conn.Count<LineMessageModel>(count_sql);

                    }
                case "KikMessageModel":
                    {
                        var count_sql = _conn.From<KikMessageModel>()
                            .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify);
                        return (int)_conn.Count<KikMessageModel>(count_sql);
                    }
                case "ViberMessageModel":
                    {
                        var count_sql = _conn.From<ViberMessageModel>()
                            .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify);
                        return (int)_conn.Count<ViberMessageModel>(count_sql);

                    }
                case "InstagramMessageModel":
                    {
                        var count_sql = _conn.From<InstagramMessageModel>()
                            .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify);
                        return (int)_conn.Count<InstagramMessageModel>(count_sql);

                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 获取被选中的数量
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int GetSelectedMessageCount(string para, Type t)
        {
            // Same filter as GetMessageCountIgnorNotify, plus IsSelected true, so the result is at
            // most that method's count for the same chat. For example, a chat with 10 rows, 2 of
            // them Notify and 3 of the rest selected, gives 3. Unknown types give 0; errors
            // propagate.
            string tableName = t.Name;
            switch (tableName)
            {
                case "WeChatMessageModel":
                    {
                        var count_sql = _conn.From<WeChatMessageModel>()
                            .Where(p => p.MsgKey.Equals(para) && p.MessageType != MsgType.Notify && p.IsSelected == true);
                        return (int)_conn.Count<WeChatMessageModel>(count_sql);
                    }
                case "WhatsAppMessageModel":
                    {
                        var count_sql = _conn.From<WhatsAppMessageModel>()
                            .Where(p => p.MsgKey.Equals(para) && p.MessageType != MsgType.Notify && p.IsSelected == true);
                        return (int)_conn.Count<WhatsAppMessageModel>(count_sql);
                    }
                case "KakaoTalkMessageModel":
                    {
                        var count_sql = _conn.From<KakaoTalkMessageModel>()
                            .Where(p => p.MsgKey.Equals(para) && p.MessageType != MsgType.Notify && p.IsSelected == true);
                        return (int)_conn.Count<KakaoTalkMessageModel>(count_sql);
                    }
                case "LineMessageModel":
                    {
                        var count_sql = _conn.From<LineMessageModel>()
                            .Where(p => p.MsgKey.Equals(para) && p.MessageType != MsgType.Notify && p.IsSelected == true);
                        return (int)_conn.Count<LineMessageModel>(count_sql);
                    }
                case "KikMessageModel":
                    {
                        var count_sql = _conn.From<KikMessageModel>()
                            .Where(p => p.MsgKey.Equals(para) && p.MessageType != MsgType.Notify && p.IsSelected == true);
                        return (int)_conn.Count<KikMessageModel>(count_sql);
                    }
                case "ViberMessageModel":
                    {
                        var count_sql = _conn.From<ViberMessageModel>()
                            .Where(p => p.MsgKey.Equals(para) && p.MessageType != MsgType.Notify && p.IsSelected == true);
                        return (int)_conn.Count<ViberMessageModel>(count_sql);
                    }
                case "InstagramMessageModel":
                    {
                        var count_sql = _conn.From<InstagramMessageModel>()
                            .Where(p => p.MsgKey.Equals(para) && p.MessageType != MsgType.Notify && p.IsSelected == true);
                        return (int)_conn.Count<InstagramMessageModel>(count_sql);
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 获取所有ID，忽略通知
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<int> GetMsgIdsIgnorNotifyByChatId(string chatId, Type t)
        {
            // Returns the UniqId column of a chat's non-Notify rows, so its length matches
            // GetMessageCountIgnorNotify for the same chat. Each branch selects only that one
            // column and reads it as a list of int. An unknown type or any exception gives an
            // empty list, and the exception is logged with its full text.
            try
            {
                string tableName = t.Name;
                switch (tableName)
                {
                    case "WeChatMessageModel":
                        {
                            var sql = _conn.From<WeChatMessageModel>()
                                .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify).Select(x => x.UniqId);
                            return _conn.SqlList<int>(sql);
                        }
                    case "WhatsAppMessageModel":
                        {
                            var sql = _conn.From<WhatsAppMessageModel>()
                                .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify).Select(x => x.UniqId);
                            return _conn.SqlList<int>(sql);
                        }
                    case "KakaoTalkMessageModel":
                        {
                            var sql = _conn.From<KakaoTalkMessageModel>()
                                .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify).Select(x => x.UniqId);
                            return _conn.SqlList<int>(sql);
                        }
                    case "LineMessageModel":
                        {
                            var sql = _conn.From<LineMessageModel>()
                                .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify).Select(x => x.UniqId);
                            return _conn.SqlList<int>(sql);
                        }
                    case "KikMessageModel":
                        {
                            var sql = _conn.From<KikMessageModel>()
                                .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify).Select(x => x.UniqId);
                            return _conn.SqlList<int>(sql);
                        }
                    case "ViberMessageModel":
                        {
                            var sql = _conn.From<ViberMessageModel>()
                                .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify).Select(x => x.UniqId);
                            return _conn.SqlList<int>(sql);
                        }
                    case "InstagramMessageModel":
                        {
                            var sql = _conn.From<InstagramMessageModel>()
                                .Where(p => p.MsgKey.Equals(chatId) && p.MessageType != MsgType.Notify).Select(x => x.UniqId);
                            return _conn.SqlList<int>(sql);
                        }
                    default:
                        return new List<int>();
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GetMsgIdsIgnorNotifyByChatId ex：" + ex.ToString());
                return new List<int>();
            }
        }
        /// <summary>
        /// 获取消息列表
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<MsgModel> GetMessageListByChatId(string para, Type t)
        {
            // Loads every row of the chat, Notify rows included, and returns null for a type
            // outside the seven. The rows are cast to MsgModel, so each model type must be
            // convertible to it, or Cast throws. DataStruct is parsed as StructWechatMessage for
            // all seven apps, not only WeChat. Exceptions are not caught.
            string tableName = t.Name;
            List<MsgModel> ret = null;
            switch (tableName)
            {
                case "WeChatMessageModel":
                    {
                        var sql = _conn.From<WeChatMessageModel>()
                          .Where((p) => p.MsgKey.Equals(para));
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        // The JSON is parsed on several threads at once; each iteration writes
                        // only to its own item, so the items do not interfere. An exception from
                        // any item is thrown back as an AggregateException.
                        Parallel.ForEach(ret, item =>
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        });
                        break;
                    }
                case "WhatsAppMessageModel":
                    {
                        var sql = _conn.From<WhatsAppMessageModel>()
                        .Where((p) => p.MsgKey.Equals(para));
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        Parallel.ForEach(ret, item =>
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        });
                        break;
                    }
                case "KakaoTalkMessageModel":
                    {
                        var sql = _conn.From<KakaoTalkMessageModel>()
                           .Where((p) => p.MsgKey.Equals(para));
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        Parallel.ForEach(ret, item =>
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        });
                        break;
                    }
                case "LineMessageModel":
                    {
                        var sql = _conn.From<LineMessageModel>()
                             .Where((p) => p.MsgKey.Equals(para));
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        Parallel.ForEach(ret, item =>
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        });
                        break;
                    }
                case "KikMessageModel":
                    {
                        var sql = _conn.From<KikMessageModel>()
                            .Where((p) => p.MsgKey.Equals(para));
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        Parallel.ForEach(ret, item =>
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        });
                        break;
                    }
                case "ViberMessageModel":
                    {
                        var sql = _conn.From<ViberMessageModel>()
                           .Where((p) => p.MsgKey.Equals(para));
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        Parallel.ForEach(ret, item =>
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        });
                        break;
                    }
                case "InstagramMessageModel":
                    {
                        var sql = _conn.From<InstagramMessageModel>()
                          .Where((p) => p.MsgKey.Equals(para));
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        Parallel.ForEach(ret, item =>
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        });
                        break;
                    }
            }

            return ret;
        }
        /// <summary>
        /// 分页获取消息
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<MsgModel> GeExatList(string para, int offset, int pagesize, Type t)
        {
            // The same query as GetMessageListByChatId, limited by Skip and Take to rows offset to
            // offset+pagesize-1 of the chat's result set. Here the JSON is parsed in a plain loop.
            // Null for an unknown type; errors propagate.
            string tableName = t.Name;
            List<MsgModel> ret = null;
            switch (tableName)
            {
                case "WeChatMessageModel":
                    {
                        var sql = _conn.From<WeChatMessageModel>()
                          .Where((p) => p.MsgKey.Equals(para)).Skip(offset).Take(pagesize);
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        foreach (var item in ret)
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        }
                        break;
                    }
                case "WhatsAppMessageModel":
                    {
                        var sql = _conn.From<WhatsAppMessageModel>()
                        .Where((p) => p.MsgKey.Equals(para)).Skip(offset).Take(pagesize);
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        foreach (var item in ret)
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        }
                        break;
                    }
                case "KakaoTalkMessageModel":
                    {
                        var sql = _conn.From<KakaoTalkMessageModel>()
                           .Where((p) => p.MsgKey.Equals(para)).Skip(offset).Take(pagesize);
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        foreach (var item in ret)
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        }
                        break;
                    }
                case "LineMessageModel":
                    {
                        var sql = _conn.From<LineMessageModel>()
                             .Where((p) => p.MsgKey.Equals(para)).Skip(offset).Take(pagesize);
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        foreach (var item in ret)
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        }
                        break;
                    }
                case "KikMessageModel":
                    {
                        var sql = _conn.From<KikMessageModel>()
                           .Where((p) => p.MsgKey.Equals(para)).Skip(offset).Take(pagesize);
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        foreach (var item in ret)
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        }
                        break;
                    }
                case "ViberMessageModel":
                    {
                        var sql = _conn.From<ViberMessageModel>()
                           .Where((p) => p.MsgKey.Equals(para)).Skip(offset).Take(pagesize);
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        foreach (var item in ret)
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        }
                        break;
                    }
                case "InstagramMessageModel":
                    {
                        var sql = _conn.From<InstagramMessageModel>()
                          .Where((p) => p.MsgKey.Equals(para)).Skip(offset).Take(pagesize);
                        ret = _conn.Select(sql).Cast<MsgModel>().ToList();
                        foreach (var item in ret)
                        {
                            item.Data = JsonConvert.DeserializeObject<StructWechatMessage>(item.DataStruct);
                        }
                        break;
                    }
            }

            return ret;
        }

        /// <summary>
        /// One page of 20 messages of a chat, counted back from the newest: offset 0 gives the
        /// newest 20, offset 20 the 20 before them; each page in stored (time) order. Null for an
        /// unknown type, like GeExatList.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<MsgModel> GetListByCommandTextByPage(string chatId, Type t, int offset)
        {
            // Worked example for a chat of 45 rows. Offset 0 gives end 45, so it skips 25 and
            // takes 20, rows 25 to 44. Offset 40 gives end 5, so it skips 0 and takes 5, rows 0 to
            // 4. An offset past the count makes end negative, and both clamp to 0. The nested
            // synchronized calls are allowed because a thread may re-enter the monitor it already
            // holds.
            int end = GetChatMessageCountByChatId(chatId, t) - offset;
            return GeExatList(chatId, Math.Max(0, end - 20), Math.Max(0, Math.Min(20, end)), t);
        }

        /// <summary>
        /// 获取聊天会话的消息数量
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int GetChatMessageCountByChatId(string para, Type t)
        {
            // Counts all rows of the chat, Notify rows included, which is the total that
            // GetListByCommandTextByPage pages back from. Unknown types give 0; database errors
            // and a null _conn propagate.
            string tableName = t.Name;
            switch (tableName)
            {
                case "WeChatMessageModel":
                    {
                        var count_sql = _conn.From<WeChatMessageModel>()
                            .Where((p) => p.MsgKey.Equals(para));
                        return (int)_conn.Count<WeChatMessageModel>(count_sql);
                    }
                case "WhatsAppMessageModel":
                    {
                        var count_sql = _conn.From<WhatsAppMessageModel>()
                          .Where((p) => p.MsgKey.Equals(para));
                        return (int)_conn.Count<WhatsAppMessageModel>(count_sql);
                    }
                case "KakaoTalkMessageModel":
                    {
                        var count_sql = _conn.From<KakaoTalkMessageModel>()
                           .Where((p) => p.MsgKey.Equals(para));
                        return (int)_conn.Count<KakaoTalkMessageModel>(count_sql);
                    }
                case "LineMessageModel":
                    {
                        var count_sql = _conn.From<LineMessageModel>()
                            .Where((p) => p.MsgKey.Equals(para));
                        return (int)_conn.Count<LineMessageModel>(count_sql);
                    }
                case "KikMessageModel":
                    {
                        var count_sql = _conn.From<KikMessageModel>()
                           .Where((p) => p.MsgKey.Equals(para));
                        return (int)_conn.Count<KikMessageModel>(count_sql);
                    }
                case "ViberMessageModel":
                    {
                        var count_sql = _conn.From<ViberMessageModel>()
                           .Where((p) => p.MsgKey.Equals(para));
                        return (int)_conn.Count<ViberMessageModel>(count_sql);
                    }
                case "InstagramMessageModel":
                    {
                        var count_sql = _conn.From<InstagramMessageModel>()
                           .Where((p) => p.MsgKey.Equals(para));
                        return (int)_conn.Count<InstagramMessageModel>(count_sql);
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 获取消息内容包含关键字的会话ID
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<string> GetChatIdsBySearchKey(string searchKey, Type t)
        {
            // The table name is the CLR type name, as in GetMessageCountByChatId; a failed query
            // gives an empty list.
            var chatIds = new List<string>();
            // The search key is wrapped in % on both sides and passed as a parameter. Any % or _
            // inside the key itself still acts as a LIKE wildcard. SQLite's LIKE ignores case for
            // ASCII letters by default. DISTINCT makes each chat id appear once. If reading fails
            // partway, the ids read so far are returned along with the logged error.
            try
            {
                var cmd = _conn.CreateCommand();
                cmd.CommandText = string.Format("Select distinct MsgKey from {0} where Content like @Key", t.Name);
                var para = cmd.CreateParameter();
                para.DbType = DbType.String;
                para.ParameterName = "@Key";
                para.Value = "%" + searchKey + "%";
                cmd.Parameters.Add(para);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        chatIds.Add(reader.GetString(0));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GetChatIdsBySearchKey ex：" + ex.ToString());
            }
            return chatIds;
        }

        /// <summary>
        /// 批量插入
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void InsertAll<T>(IEnumerable<T> objs) where T : class
        {
            // Failures are logged and swallowed, so the caller cannot tell whether any rows were
            // written. The log text says the same thing for InsertMsg, so the two are told apart
            // only by context.
            try
            {
                _conn.InsertAll<T>(objs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("锁住异常消息：" + ex.Message);
            }
        }

        /// <summary>
        /// Inserts one row into the table of T; an error is logged and swallowed, as in InsertAll.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void InsertMsg<T>(T msg) where T : class
        {
            try
            {
                _conn.Insert(msg);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("锁住异常消息：" + ex.Message);
            }
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ClearAllData<T>() where T : class
        {
            // No try block: errors reach the caller. VACUUM rebuilds the file so the space freed
            // by the delete is given back. SQLite refuses VACUUM inside an open transaction, so
            // this must not be called while one is active on _conn.
            _conn.DeleteAll<T>();
            _conn.ExecuteSql("VACUUM;");
        }

        /// <summary>
        /// The connection is dropped only when it is not already Closed; a Closed but non-null
        /// _conn is kept. Either way, InitDb must run before the next query. The file path is
        /// resolved under the save path only, without the FinalBackupPath choice that InitDb makes.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void DeleteDatabase(string dbFile)
        {
            try
            {
                if (_conn != null && _conn.State != System.Data.ConnectionState.Closed)
                {
                    LogHelper.WriteLog("DeleteDatabase Close");
                    _conn?.Close();
                    _conn?.Dispose();
                    _conn = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("DeleteDatabase exception：" + ex.Message);
            }

            // Deletion runs on a pool thread outside the instance lock, so the method returns
            // before the file is gone, and callers must not assume it has been removed.
            Task.Run(() =>
            {
                var dataBaseFile = Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "DataBases\\" + dbFile);
                if (File.Exists(dataBaseFile))
                {
                    try
                    {
                        // The file is first renamed with a "--" suffix and then the renamed copy
                        // is deleted. If the rename throws, for example because the file is still
                        // open, nothing is deleted and the error is only logged.
                        var path = dataBaseFile + "--";
                        File.Move(dataBaseFile, path);
                        DiskHelper.DeleteFile(path);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("DeleteDatabase exception：" + ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// 更新全部数据
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int UpdateAll<T>(IEnumerable<T> objs) where T : class
        {
            // Returns the number of rows OrmLite reports as updated, or 0 after a logged failure,
            // so 0 does not tell an error apart from no matching rows.
            try
            {
                return _conn.UpdateAll(objs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("更新消息失败：" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// A null argument is ignored. Unlike UpdateAll, errors are not caught and reach the
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Update<T>(T info) where T : class
        {
            if (info == null)
            {
                return;
            }
            _conn.Update(info);
        }

        /// <summary>
        /// Sets IsSelected to value on the single row whose Id equals msgId, in table t.Name,
        /// inside its own transaction. Any error rolls the transaction back and is swallowed, so a
        /// failed update leaves the row unchanged and the caller sees nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void UpdateMessage(int msgId, Type t, int value)
        {
            string tableName = t.Name;
            using (var dbTrans = _conn.BeginTransaction())
            {
                try
                {
                    var cmd = _conn.CreateCommand();
                    cmd.CommandText = string.Format("Update {0} set IsSelected=@IsSelected where Id =@Id", tableName);
                    cmd.Prepare();
                    // The command must be joined to dbTrans before executing, because the
                    // connection already has a transaction open.
                    cmd.Transaction = dbTrans;
                    var param = cmd.CreateParameter();
                    param.DbType = DbType.Int32;
                    param.ParameterName = "@IsSelected";
                    param.Value = value;
                    cmd.Parameters.Add(param);
                    var param1 = cmd.CreateParameter();
                    param1.DbType = DbType.Int32;
                    param1.ParameterName = "@Id";
                    param1.Value = msgId;
                    cmd.Parameters.Add(param1);
                    cmd.ExecNonQuery();
                    dbTrans.Commit();
                }
                catch (Exception ex)
                {
                    dbTrans.Rollback();
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void UpdateChats(List<string> chatIds, Type t, int value)
        {
            string tableName = t.Name;
            using (var dbTrans = _conn.BeginTransaction())
            {
                try
                {
                    var cmd = _conn.CreateCommand();
                    var parameters = new List<IDbDataParameter>();
                    int i = 0;
                    
                    foreach(var item in chatIds)
                    {
                        // Parameters are created from the same command they are later added to, so
                        // they are valid for it. The counter i keeps every name unique even when
                        // chatIds holds duplicates.
                        var table = cmd.CreateParameter();
                        table.DbType = DbType.String;
                        table.ParameterName = "@MsgKey" + i;
                        table.Value = item;
                        i++;
                        parameters.Add(table);
                    }
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append(string.Format("Update {0} set IsSelected=@IsSelected where MsgKey in (", tableName));
                    foreach (var item in parameters)
                    {
                        strSql.Append(item.ParameterName + ",");
                    }
                    // Drops the trailing comma left after the last placeholder before the closing
                    // parenthesis is added.
                    strSql = strSql.Remove(strSql.Length-1, 1);
                    strSql.Append(")");
                    cmd.CommandText = strSql.ToString();


                    cmd.Prepare();
                    cmd.Transaction = dbTrans;
                    var param = cmd.CreateParameter();
                    param.DbType = DbType.Int32;
                    param.ParameterName = "@IsSelected";
                    param.Value = value;
                    cmd.Parameters.Add(param);
                    // @IsSelected is added before the chat-id parameters, but the parameters are
                    // matched by name, so their order in the collection does not have to follow
                    // the SQL text.
                    foreach (var item in parameters)
                    {
                        cmd.Parameters.Add(item);
                    }
                    
                    cmd.ExecNonQuery();
                    dbTrans.Commit();
                }
                catch (Exception ex)
                {
                    dbTrans.Rollback();
                }
            }
        }

        /// <summary>
        /// Sets IsSelected on every row of one chat, Notify rows included, inside its own
        /// transaction. It matches UpdateChats called with a single id, and errors roll back
        /// silently in the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void UpdateChat(string chatId, Type t, int value)
        {
            string tableName = t.Name;
            using (var dbTrans = _conn.BeginTransaction())
            {
                try
                {
                    var cmd = _conn.CreateCommand();
                    cmd.CommandText = string.Format("Update {0} set IsSelected=@IsSelected where MsgKey =@MsgKey", tableName);
                    cmd.Prepare();
                    cmd.Transaction = dbTrans;
                    var param = cmd.CreateParameter();
                    param.DbType = DbType.Int32;
                    param.ParameterName = "@IsSelected";
                    param.Value = value;
                    cmd.Parameters.Add(param);
                    var param1 = cmd.CreateParameter();
                    param1.DbType = DbType.String;
                    param1.ParameterName = "@MsgKey";
                    param1.Value = chatId;
                    cmd.Parameters.Add(param1);
                    cmd.ExecNonQuery();
                    dbTrans.Commit();
                }
                catch (Exception ex)
                {
                    dbTrans.Rollback();
                }
            }
        }
    }
}
