/*
 * Stores string values keyed by ConfigKey in a Config table held by the base class's Db
 * connection. UpdateConfig inserts a row when the key is absent and updates it otherwise.
 * ReadConfig returns null for a missing key.
 */
using System.Linq;
using System.Threading.Tasks;
using UltData.Base;
using UltData.Enum;
using UltData.Model;

namespace UltData.Helper
{
    public class ConfigSqliteHelper : SqliteHelperBase<ConfigSqliteHelper>
    {
        protected override void Create(string dbFile, bool isAutoClose = true)
        {
            // The dbFile and isAutoClose arguments are ignored: the base always opens "Common"
            // with auto-close on. Errors from table creation are swallowed.
            base.Create("Common", true);

            try
            {
                Db.CodeFirst.InitTables(typeof(Config));
            }
            catch
            {

            }
        }

        public Task<int> UpdateConfig(ConfigKey key, string value)
        {
            // This is a read-then-write upsert. The lookup runs synchronously, and only the insert
            // or update is awaited by the caller.
            var config = Db.Queryable<Config>().First(x => x.Key == key);
            if (config == null)
            {
                config = new Config()
                {
                    Key = key,
                    Value = value
                };
                return Db.Insertable(config).ExecuteCommandAsync();
            }

            config.Value = value;
            return Db.Updateable(config).ExecuteCommandAsync();
        }

        public string ReadConfig(ConfigKey key)
        {
            // A missing row yields null through the null-conditional rather than throwing.
            return Db.Queryable<Config>().First(x => x.Key == key)?.Value;
        }
    }
}
