using System;
using System.Text;
using ServiceStack.OrmLite.Sqlite.Converters;

namespace UltData.Helper
{
    /// <summary>
    /// SQLite keeps the type of each value, not of its column: text taken from chat databases
    /// may come back as a BLOB, which is read here as UTF-8 text.
    /// </summary>
    public class SqliteStringConverterEx : SqliteStringConverter
    {
        public override object FromDbValue(Type fieldType, object value) =>
            value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : base.FromDbValue(fieldType, value);
    }
}
