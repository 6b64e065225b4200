// Stand-in for SqlSugar (outside code, not served): the calls the program makes, storing each class in
// a SQLite table through System.Data.SQLite with every value passed as a parameter.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using ThirdParty.Sql;

namespace SqlSugar
{
    public enum DbType
    {
        /// <summary>
        /// Only Sqlite is defined here. SqlSugar's DbType also lists MySql, SqlServer, PostgreSQL,
        /// Oracle and others.
        /// </summary>
        Sqlite
    }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        /// <summary>Closes the connection after each call; otherwise it stays open until the client is disposed.</summary>
        public bool IsAutoCloseConnection { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        /// <summary>
        /// Only these two settings exist here. SqlSugar's SugarColumn also has ColumnName,
        /// IsIgnore, IsNullable and more, which entity classes cannot use with this stub.
        /// </summary>
        public bool IsPrimaryKey { get; set; }
        public bool IsIdentity { get; set; }
    }

    /// <summary>
    /// One SQLite database. Calls are made one at a time on its connection, also those that run in
    /// the background through the Async methods.
    /// </summary>
    public class SqlSugarClient : IDisposable
    {
        private readonly ConnectionConfig _config;
        private readonly SQLiteConnection _connection;

        public SqlSugarClient(ConnectionConfig config)
        {
            _config = config;
            // ConnectionConfig.DbType is never read, so this client always opens SQLite. SqlSugar
            // picks its database provider from DbType.
            _connection = new SQLiteConnection(config.ConnectionString);
            CodeFirst = new CodeFirstProvider(this);
        }

        public CodeFirstProvider CodeFirst { get; }

        public SugarQueryable<T> Queryable<T>() => new SugarQueryable<T>(this);

        public InsertableProvider<T> Insertable<T>(T item) => new InsertableProvider<T>(this, new List<T> { item });

        public InsertableProvider<T> Insertable<T>(List<T> items) => new InsertableProvider<T>(this, items);

        public UpdateableProvider<T> Updateable<T>(T item) => new UpdateableProvider<T>(this, new List<T> { item });

        public UpdateableProvider<T> Updateable<T>(List<T> items) => new UpdateableProvider<T>(this, items);

        public DeleteableProvider<T> Deleteable<T>(T item) => new DeleteableProvider<T>(this, new List<T> { item });

        public DeleteableProvider<T> Deleteable<T>(List<T> items) => new DeleteableProvider<T>(this, items);

        internal static SqlTable TableOf(Type type)
        {
            return SqlTable.Of(type, p =>
            {
                var column = p.GetCustomAttribute<SugarColumn>();
                return new SqlColumn { Property = p, IsKey = column?.IsPrimaryKey == true, IsIdentity = column?.IsIdentity == true };
            });
        }

        internal TResult Run<TResult>(Func<IDbConnection, TResult> work)
        {
            lock (_connection)
            {
                try
                {
                    return work(_connection);
                }
                finally
                {
                    if (_config.IsAutoCloseConnection) _connection.Close();
                }
            }
        }

        /// <summary>Runs <paramref name="work"/> on each item in one transaction and adds up the rows changed.</summary>
        internal int RunAll<T>(List<T> items, Func<IDbConnection, SqlTable, T, IDbTransaction, int> work)
        {
            var table = TableOf(typeof(T));
            return Run(db =>
            {
                if (db.State != ConnectionState.Open) db.Open();
                using (var tx = db.BeginTransaction())
                {
                    var count = items.Sum(item => work(db, table, item, tx));
                    tx.Commit();
                    return count;
                }
            });
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }

    public class CodeFirstProvider
    {
        private readonly SqlSugarClient _client;

        internal CodeFirstProvider(SqlSugarClient client)
        {
            _client = client;
        }

        /// <summary>Creates each class's table, or adds the columns an existing table lacks.</summary>
        public void InitTables(params Type[] entityTypes)
        {
            foreach (var type in entityTypes)
            {
                _client.Run(db =>
                {
                    SqlSugarClient.TableOf(type).Create(db);
                    return 0;
                });
            }
        }
    }

    public class SugarQueryable<T>
    {
        private readonly SqlSugarClient _client;
        private readonly List<LambdaExpression> _conditions = new List<LambdaExpression>();

        internal SugarQueryable(SqlSugarClient client)
        {
            _client = client;
        }

        public SugarQueryable<T> Where(Expression<Func<T, bool>> predicate)
        {
            _conditions.Add(predicate);
            return this;
        }

        public List<T> ToList()
        {
            return Read(null);
        }

        /// <summary>The first row that <paramref name="predicate"/> keeps, or null when there is none.</summary>
        public T First(Expression<Func<T, bool>> predicate)
        {
            _conditions.Add(predicate);
            return Read(1).FirstOrDefault();
        }

        private List<T> Read(int? take)
        {
            var where = new SqlWhere(PlainValues.Instance);
            _conditions.ForEach(where.Add);
            return _client.Run(db => SqlSugarClient.TableOf(typeof(T)).Select<T>(db, where, PlainValues.Instance, null, take));
        }
    }

    public class InsertableProvider<T>
    {
        private readonly SqlSugarClient _client;
        private readonly List<T> _items;

        internal InsertableProvider(SqlSugarClient client, List<T> items)
        {
            _client = client;
            _items = items;
        }

        public int ExecuteCommand() => _client.RunAll(_items, (db, table, item, tx) => table.Insert(db, item, PlainValues.Instance, tx) > 0 ? 1 : 0);

        public Task<int> ExecuteCommandAsync() => Task.Run(() => ExecuteCommand());

        /// <summary>Inserts the item and returns the key SQLite gave it.</summary>
        public int ExecuteReturnIdentity() => _client.RunAll(_items, (db, table, item, tx) => (int)table.Insert(db, item, PlainValues.Instance, tx));
    }

    public class UpdateableProvider<T>
    {
        private readonly SqlSugarClient _client;
        private readonly List<T> _items;

        internal UpdateableProvider(SqlSugarClient client, List<T> items)
        {
            _client = client;
            _items = items;
        }

        public int ExecuteCommand() => _client.RunAll(_items, (db, table, item, tx) => table.Update(db, item, PlainValues.Instance, tx));

        public Task<int> ExecuteCommandAsync() => Task.Run(() => ExecuteCommand());
    }

    public class DeleteableProvider<T>
    {
        private readonly SqlSugarClient _client;
        private readonly List<T> _items;

        internal DeleteableProvider(SqlSugarClient client, List<T> items)
        {
            _client = client;
            _items = items;
        }

        public int ExecuteCommand() => _client.RunAll(_items, (db, table, item, tx) => table.Delete(db, item, PlainValues.Instance, tx));

        public Task<int> ExecuteCommandAsync() => Task.Run(() => ExecuteCommand());
    }
}
