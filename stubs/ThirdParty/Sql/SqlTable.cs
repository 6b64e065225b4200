// Stand-in core shared by the OrmLite and SqlSugar stand-ins (outside code): maps a class to one
// SQLite table through System.Data.SQLite, turns simple predicates into SQL and passes every value
// as a parameter.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ThirdParty.Sql
{
    /// <summary>How a column is declared: its property, whether it is the key, and whether the key counts up.</summary>
    internal sealed class SqlColumn
    {
        public PropertyInfo Property;
        public bool IsKey, IsIdentity, Unique, Indexed;
        public string Name => Property.Name;
    }

    /// <summary>Turns property values into stored values and back; the OrmLite dialect adds its converters.</summary>
    internal interface ISqlValues
    {
        object ToDb(Type type, object value);
        object FromDb(Type type, object value);
    }

    internal sealed class PlainValues : ISqlValues
    {
        public static readonly PlainValues Instance = new PlainValues();

        public object ToDb(Type type, object value)
        {
            if (value == null) return DBNull.Value;
            if (value is Enum) return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is bool b) return b ? 1L : 0L;
            return value;
        }

        public object FromDb(Type type, object value)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull) return null;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (type == typeof(bool)) return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            if (type == typeof(DateTime)) return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (type == typeof(Guid)) return Guid.Parse(value.ToString());
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    internal sealed class SqlTable
    {
        private static readonly ConcurrentDictionary<Type, SqlTable> Tables = new ConcurrentDictionary<Type, SqlTable>();

        public readonly string Name;
        public readonly SqlColumn[] Columns;
        public readonly SqlColumn Key;

        private SqlTable(string name, SqlColumn[] columns)
        {
            Name = name;
            Columns = columns;
            Key = columns.FirstOrDefault(c => c.IsKey);
        }

        /// <summary>
        /// The table of <paramref name="type"/>, named after it: its public read-write properties of
        /// simple types; <paramref name="describe"/> reads the library's attributes and returns null
        /// for a property that is not stored.
        /// </summary>
        public static SqlTable Of(Type type, Func<PropertyInfo, SqlColumn> describe)
        {
            return Tables.GetOrAdd(type, t => new SqlTable(t.Name, t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType))
                .Select(describe).Where(c => c != null).ToArray()));
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(byte[]);
        }

        private static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(Guid)) return "TEXT";
            if (type == typeof(DateTime)) return "DATETIME";
            if (type == typeof(byte[])) return "BLOB";
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal)) return "REAL";
            return "INTEGER";
        }

        private static string Definition(SqlColumn c)
        {
            if (c.IsIdentity) return "[" + c.Name + "] INTEGER PRIMARY KEY AUTOINCREMENT";
            return "[" + c.Name + "] " + SqlType(c.Property.PropertyType) + (c.IsKey ? " PRIMARY KEY" : "");
        }

        /// <summary>Creates the table and its indexes when missing, and adds the columns an older table lacks.</summary>
        public void Create(IDbConnection db)
        {
            Execute(db, "CREATE TABLE IF NOT EXISTS [" + Name + "] (" + string.Join(", ", Columns.Select(Definition)) + ")");
            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = Command(db, "PRAGMA table_info([" + Name + "])", null))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read()) existing.Add(reader.GetString(1));
            }
            foreach (var c in Columns.Where(c => !existing.Contains(c.Name)))
            {
                Execute(db, "ALTER TABLE [" + Name + "] ADD COLUMN " + Definition(c));
            }
            foreach (var c in Columns.Where(c => c.Indexed))
            {
                Execute(db, "CREATE " + (c.Unique ? "UNIQUE " : "") + "INDEX IF NOT EXISTS [idx_" + Name + "_" + c.Name + "] ON [" + Name + "] ([" + c.Name + "])");
            }
        }

        /// <summary>Inserts one row and returns the key SQLite gave it.</summary>
        public long Insert(IDbConnection db, object item, ISqlValues values, IDbTransaction tx = null)
        {
            var columns = Columns.Where(c => !c.IsIdentity).ToArray();
            var args = columns.Select(c => values.ToDb(c.Property.PropertyType, c.Property.GetValue(item))).ToList();
            var sql = "INSERT INTO [" + Name + "] (" + string.Join(", ", columns.Select(c => "[" + c.Name + "]"))
                + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
            using (var cmd = Command(db, sql, args, tx))
            {
                cmd.ExecuteNonQuery();
            }
            using (var cmd = Command(db, "SELECT last_insert_rowid()", null, tx))
            {
                return Convert.ToInt64(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Writes every column of the row with the item's key; returns the rows changed.</summary>
        public int Update(IDbConnection db, object item, ISqlValues values, IDbTransaction tx = null)
        {
            var columns = Columns.Where(c => !c.IsKey).ToArray();
            var args = columns.Select(c => values.ToDb(c.Property.PropertyType, c.Property.GetValue(item))).ToList();
            args.Add(values.ToDb(KeyColumn.Property.PropertyType, KeyColumn.Property.GetValue(item)));
            var sql = "UPDATE [" + Name + "] SET " + string.Join(", ", columns.Select((c, i) => "[" + c.Name + "] = @p" + i))
                + " WHERE [" + KeyColumn.Name + "] = @p" + columns.Length;
            using (var cmd = Command(db, sql, args, tx))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Deletes the row with the item's key; returns the rows removed.</summary>
        public int Delete(IDbConnection db, object item, ISqlValues values, IDbTransaction tx = null)
        {
            var args = new List<object> { values.ToDb(KeyColumn.Property.PropertyType, KeyColumn.Property.GetValue(item)) };
            using (var cmd = Command(db, "DELETE FROM [" + Name + "] WHERE [" + KeyColumn.Name + "] = @p0", args, tx))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        private SqlColumn KeyColumn => Key ?? throw new InvalidOperationException(Name + " has no primary key");

        /// <summary>Reads the rows that <paramref name="where"/> keeps, in key order, as items.</summary>
        public List<T> Select<T>(IDbConnection db, SqlWhere where, ISqlValues values, int? skip = null, int? take = null)
        {
            var list = new List<T>();
            using (var cmd = Command(db, "SELECT * FROM [" + Name + "]" + where.Clause + Page(skip, take), where.Args))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var item = (T)Activator.CreateInstance(typeof(T));
                    foreach (var c in Columns)
                    {
                        c.Property.SetValue(item, values.FromDb(c.Property.PropertyType, reader[c.Name]));
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>Reads one column of the rows that <paramref name="where"/> keeps.</summary>
        public List<TValue> SelectColumn<TValue>(IDbConnection db, string column, SqlWhere where, ISqlValues values, int? skip = null, int? take = null)
        {
            var list = new List<TValue>();
            using (var cmd = Command(db, "SELECT [" + column + "] FROM [" + Name + "]" + where.Clause + Page(skip, take), where.Args))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read()) list.Add((TValue)values.FromDb(typeof(TValue), reader[0]));
            }
            return list;
        }

        public long Count(IDbConnection db, SqlWhere where)
        {
            using (var cmd = Command(db, "SELECT COUNT(*) FROM [" + Name + "]" + where.Clause, where.Args))
            {
                return Convert.ToInt64(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        private string Page(int? skip, int? take)
        {
            var order = Key == null ? "" : " ORDER BY [" + Key.Name + "]";
            if (skip == null && take == null) return order;
            return order + " LIMIT " + (take ?? -1).ToString(CultureInfo.InvariantCulture) + " OFFSET " + (skip ?? 0).ToString(CultureInfo.InvariantCulture);
        }

        public static int Execute(IDbConnection db, string sql, IDbTransaction tx = null)
        {
            using (var cmd = Command(db, sql, null, tx))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        private static IDbCommand Command(IDbConnection db, string sql, IList<object> args, IDbTransaction tx = null)
        {
            if (db.State != ConnectionState.Open) db.Open();
            var cmd = db.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = tx;
            for (int i = 0; args != null && i < args.Count; i++)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = args[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }
    }

    /// <summary>
    /// A WHERE clause built from predicates over the table's properties: comparisons, AND, OR, NOT,
    /// Equals and string.IsNullOrEmpty; any other part is evaluated and passed as a parameter.
    /// </summary>
    internal sealed class SqlWhere
    {
        public readonly List<object> Args = new List<object>();
        private readonly List<string> _parts = new List<string>();
        private readonly ISqlValues _values;

        public SqlWhere(ISqlValues values)
        {
            _values = values;
        }

        public string Clause => _parts.Count == 0 ? "" : " WHERE " + string.Join(" AND ", _parts);

        public void Add(LambdaExpression predicate)
        {
            _parts.Add(Visit(predicate.Body));
        }

        /// <summary>The column a selector such as x => x.Id names.</summary>
        public static string ColumnOf(LambdaExpression selector)
        {
            var body = selector.Body is UnaryExpression u ? u.Operand : selector.Body;
            return ((MemberExpression)body).Member.Name;
        }

        private static readonly Dictionary<ExpressionType, string> Operators = new Dictionary<ExpressionType, string>
        {
            { ExpressionType.Equal, " = " }, { ExpressionType.NotEqual, " <> " },
            { ExpressionType.LessThan, " < " }, { ExpressionType.LessThanOrEqual, " <= " },
            { ExpressionType.GreaterThan, " > " }, { ExpressionType.GreaterThanOrEqual, " >= " },
        };

        private string Visit(Expression e)
        {
            switch (e)
            {
                case BinaryExpression b when b.NodeType == ExpressionType.AndAlso:
                    return "(" + Visit(b.Left) + " AND " + Visit(b.Right) + ")";
                case BinaryExpression b when b.NodeType == ExpressionType.OrElse:
                    return "(" + Visit(b.Left) + " OR " + Visit(b.Right) + ")";
                case BinaryExpression b when Operators.ContainsKey(b.NodeType):
                    if (IsColumn(b.Left) && IsNull(b.Right))
                        return Visit(b.Left) + (b.NodeType == ExpressionType.Equal ? " IS NULL" : " IS NOT NULL");
                    return Visit(b.Left) + Operators[b.NodeType] + Visit(b.Right);
                case UnaryExpression u when u.NodeType == ExpressionType.Not:
                    return "NOT (" + Visit(u.Operand) + ")";
                case UnaryExpression u when u.NodeType == ExpressionType.Convert && IsColumn(u.Operand):
                    return Visit(u.Operand);
                case MemberExpression m when m.Expression is ParameterExpression:
                    return "[" + m.Member.Name + "]";
                case MethodCallExpression c when c.Method.Name == "Equals" && c.Object != null && c.Arguments.Count == 1 && IsColumn(c.Object):
                    return Visit(c.Object) + " = " + Visit(c.Arguments[0]);
                case MethodCallExpression c when c.Method.DeclaringType == typeof(string) && c.Method.Name == "IsNullOrEmpty" && IsColumn(c.Arguments[0]):
                    var column = Visit(c.Arguments[0]);
                    return "(" + column + " IS NULL OR " + column + " = '')";
                default:
                    var value = Expression.Lambda(e).Compile().DynamicInvoke();
                    Args.Add(_values.ToDb(e.Type, value));
                    return "@p" + (Args.Count - 1);
            }
        }

        private static bool IsColumn(Expression e)
        {
            while (e is UnaryExpression u && u.NodeType == ExpressionType.Convert) e = u.Operand;
            return e is MemberExpression m && m.Expression is ParameterExpression;
        }

        private static bool IsNull(Expression e)
        {
            return e is ConstantExpression c && c.Value == null;
        }
    }
}
