using System;
using System.IO;
using SqlSugar;

namespace UltData.Base
{
    /// <summary>
    /// Opens one SQLite database through SqlSugar. A bare name such as "Common" is a file
    /// "Common.db" in the DataBases folder beside the program; a rooted path is used as it is.
    /// </summary>
    public class SqliteHelperBase
    {
        protected SqliteHelperBase()
        {
        }

        public SqliteHelperBase(string dbFile)
        {
            Create(dbFile);
        }

        public SqlSugarClient Db { get; private set; }

        protected virtual void Create(string dbFile, bool isAutoClose = true)
        {
            string path = dbFile;
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataBases", dbFile + ".db");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Db = new SqlSugarClient(new ConnectionConfig
            {
                ConnectionString = "Data Source=" + path,
                DbType = DbType.Sqlite,
                IsAutoCloseConnection = isAutoClose
            });
        }

        /// <summary>
        /// Releases the database; the helper is not used after this.
        /// </summary>
        public void Close()
        {
            Db?.Dispose();
        }
    }

    /// <summary>
    /// One shared instance per helper type; it opens its database on first use.
    /// </summary>
    public class SqliteHelperBase<T> : SqliteHelperBase where T : SqliteHelperBase<T>, new()
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() =>
        {
            var helper = new T();
            helper.Create(typeof(T).Name);
            return helper;
        });

        public static T Instance => _instance.Value;
    }
}
