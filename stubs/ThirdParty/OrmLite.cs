// Stand-in for ServiceStack.OrmLite with its SQLite dialect (outside code, not served): the calls the
// program makes, storing each class in a SQLite table through System.Data.SQLite with every value
// passed as a parameter.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite.Sqlite;
using ThirdParty.Sql;

namespace ServiceStack.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute
    {
    }

    /// <summary>A property that is not stored.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IndexAttribute : Attribute
    {
        public bool Unique { get; set; }
    }

    /// <summary>SQLite keeps no length or NOT NULL for these columns' values, so this only marks the model.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredAttribute : Attribute
    {
    }

    /// <summary>SQLite keeps text of any length, so the length only marks the model.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StringLengthAttribute : Attribute
    {
        public StringLengthAttribute(int maximumLength)
        {
        }
    }
}

namespace ServiceStack.OrmLite
{
    public static class OrmLiteConfig
    {
        /// <summary>The dialect every connection's reads and writes go through.</summary>
        public static SqliteOrmLiteDialectProvider DialectProvider { get; set; }

        internal static ISqlValues Values => (ISqlValues)DialectProvider ?? PlainValues.Instance;

        internal static SqlTable TableOf(Type type)
        {
            return SqlTable.Of(type, p =>
            {
                if (p.IsDefined(typeof(IgnoreAttribute), true)) return null;
                var index = p.GetCustomAttribute<IndexAttribute>(true);
                return new SqlColumn
                {
                    Property = p,
                    IsKey = p.IsDefined(typeof(PrimaryKeyAttribute), true),
                    IsIdentity = p.IsDefined(typeof(AutoIncrementAttribute), true),
                    Indexed = index != null,
                    Unique = index?.Unique == true,
                };
            });
        }
    }

    /// <summary>Turns one property type's values into stored values and back.</summary>
    public abstract class OrmLiteConverter
    {
        public SqliteOrmLiteDialectProvider DialectProvider { get; set; }

        public virtual object ToDbValue(Type fieldType, object value) => PlainValues.Instance.ToDb(fieldType, value);

        public virtual object FromDbValue(Type fieldType, object value) => PlainValues.Instance.FromDb(fieldType, value);
    }

    /// <summary>A query over the table of one class: its conditions, one selected column and a page.</summary>
    public abstract class SqlExpression
    {
        internal readonly List<LambdaExpression> Conditions = new List<LambdaExpression>();
        internal string Column;
        internal int? Offset, Rows;

        internal abstract Type ModelType { get; }

        internal SqlWhere BuildWhere()
        {
            var where = new SqlWhere(OrmLiteConfig.Values);
            Conditions.ForEach(where.Add);
            return where;
        }
    }

    public class SqlExpression<T> : SqlExpression
    {
        internal override Type ModelType => typeof(T);

        public SqlExpression<T> Where(Expression<Func<T, bool>> predicate)
        {
            Conditions.Add(predicate);
            return this;
        }

        public SqlExpression<T> Select<TKey>(Expression<Func<T, TKey>> fields)
        {
            Column = SqlWhere.ColumnOf(fields);
            return this;
        }

        public SqlExpression<T> Skip(int? skip)
        {
            Offset = skip;
            return this;
        }

        public SqlExpression<T> Take(int? take)
        {
            Rows = take;
            return this;
        }
    }

    public static class OrmLiteApi
    {
        public static void CreateTableIfNotExists<T>(this IDbConnection db)
        {
            OrmLiteConfig.TableOf(typeof(T)).Create(db);
        }

        public static SqlExpression<T> From<T>(this IDbConnection db)
        {
            return new SqlExpression<T>();
        }

        public static List<T> Select<T>(this IDbConnection db, SqlExpression<T> expression)
        {
            return OrmLiteConfig.TableOf(typeof(T)).Select<T>(db, expression.BuildWhere(), OrmLiteConfig.Values, expression.Offset, expression.Rows);
        }

        /// <summary>The values of the column the expression selects.</summary>
        public static List<T> SqlList<T>(this IDbConnection db, SqlExpression expression)
        {
            return OrmLiteConfig.TableOf(expression.ModelType).SelectColumn<T>(db, expression.Column, expression.BuildWhere(), OrmLiteConfig.Values, expression.Offset, expression.Rows);
        }

        public static long Count<T>(this IDbConnection db, SqlExpression<T> expression)
        {
            return OrmLiteConfig.TableOf(typeof(T)).Count(db, expression.BuildWhere());
        }

        public static long Insert<T>(this IDbConnection db, T obj)
        {
            return OrmLiteConfig.TableOf(typeof(T)).Insert(db, obj, OrmLiteConfig.Values);
        }

        /// <summary>Inserts the rows in one transaction, so either all of them are stored or none.</summary>
        public static void InsertAll<T>(this IDbConnection db, IEnumerable<T> objs)
        {
            InTransaction(db, tx => objs.Count(o => OrmLiteConfig.TableOf(typeof(T)).Insert(db, o, OrmLiteConfig.Values, tx) > 0));
        }

        public static int Update<T>(this IDbConnection db, T obj)
        {
            return OrmLiteConfig.TableOf(typeof(T)).Update(db, obj, OrmLiteConfig.Values);
        }

        public static int UpdateAll<T>(this IDbConnection db, IEnumerable<T> objs)
        {
            return InTransaction(db, tx => objs.Sum(o => OrmLiteConfig.TableOf(typeof(T)).Update(db, o, OrmLiteConfig.Values, tx)));
        }

        public static int DeleteAll<T>(this IDbConnection db)
        {
            return SqlTable.Execute(db, "DELETE FROM [" + OrmLiteConfig.TableOf(typeof(T)).Name + "]");
        }

        public static int ExecuteSql(this IDbConnection db, string sql)
        {
            return SqlTable.Execute(db, sql);
        }

        public static int ExecNonQuery(this IDbCommand cmd)
        {
            return cmd.ExecuteNonQuery();
        }

        private static int InTransaction(IDbConnection db, Func<IDbTransaction, int> work)
        {
            if (db.State != ConnectionState.Open) db.Open();
            using (var tx = db.BeginTransaction())
            {
                var count = work(tx);
                tx.Commit();
                return count;
            }
        }
    }
}

namespace ServiceStack.OrmLite.Converters
{
    public class DateTimeConverter : OrmLiteConverter
    {
    }
}

namespace ServiceStack.OrmLite.Sqlite
{
    /// <summary>Opens SQLite connections and holds the converters registered for property types.</summary>
    public class SqliteOrmLiteDialectProvider : ISqlValues
    {
        private readonly Dictionary<Type, OrmLiteConverter> _converters = new Dictionary<Type, OrmLiteConverter>();

        /// <summary>
        /// OrmLite sets the registered converter's DialectProvider to this provider; this stub
        /// leaves that property unset, so it stays null.
        /// </summary>
        public void RegisterConverter<T>(OrmLiteConverter converter)
        {
            _converters[typeof(T)] = converter;
        }

        /// <summary>
        /// OrmLite also takes a bare file path and builds the Data Source from it, but here the
        /// string goes to SQLiteConnection unchanged, so it must be a full connection string.
        /// </summary>
        public IDbConnection CreateConnection(string connectionString)
        {
            return new SQLiteConnection(connectionString);
        }

        object ISqlValues.ToDb(Type type, object value)
        {
            return _converters.TryGetValue(type, out var c) ? c.ToDbValue(type, value) : PlainValues.Instance.ToDb(type, value);
        }

        object ISqlValues.FromDb(Type type, object value)
        {
            return _converters.TryGetValue(type, out var c) ? c.FromDbValue(type, value) : PlainValues.Instance.FromDb(type, value);
        }
    }
}

namespace ServiceStack.OrmLite.Sqlite.Converters
{
    public class SqliteBoolConverter : OrmLiteConverter
    {
    }

    public class SqliteStringConverter : OrmLiteConverter
    {
    }
}
