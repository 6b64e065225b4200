/*
 * Wraps one SQLite file that holds AttachmentCache rows. The base class opens the file, and the
 * Create override also builds the table from the model type. ReadAll returns every row, and Insert
 * writes a list in batches, retrying each batch. Every query goes through the Db object inherited
 * from SqliteHelperBase.
 */
using UltData.Model;
using log4net;

namespace UltData.Helper
{
    public class AttachmentCacheSqliteHelper: UltData.Base.SqliteHelperBase
    {
        private ILog logger = LogManager.GetLogger("AttachmentCacheSqliteHelper");
        /// <summary>
        /// 实例化SQLite数据库操作对象
        /// </summary>
        /// <param name="dbFile">数据库文件路径</param>
        public AttachmentCacheSqliteHelper(string dbFile) : base(dbFile)
        {
        }

        /// <summary>
        /// 重写 创建一个新的数据库文件
        /// </summary>
        /// <param name="dbFile">数据库文件路径</param>
        protected override void Create(string dbFile, bool isAutoClose = true)
        {
            base.Create(dbFile, true);
            try
            {
                // Builds the AttachmentCache table from the model type; any exception here is
                // swallowed and Create returns normally.
                Db.CodeFirst.InitTables(typeof(AttachmentCache));
            }
            catch
            {

            }
        }

        public System.Collections.Generic.List<AttachmentCache> ReadAll()
        {
            return Db.Queryable<AttachmentCache>().ToList();
        }

        public void Insert(System.Collections.Generic.List<AttachmentCache> items)
        {
            var batchSize = 50;
            // This is ceiling division: 120 items give 120 / 50 = 2, plus one for the remainder of
            // 20, so the batches are 50, 50 and 20; an empty list gives zero batches and nothing
            // runs.
            var count = items.Count / batchSize;
            if (items.Count % batchSize > 0) count++;
            for (int i = 0; i < count; i++)
            {
                System.Collections.Generic.List<AttachmentCache> tmp = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(items, i * batchSize), batchSize));
                // Each batch gets up to five attempts, one second apart; after the fifth failure
                // that batch is given up and the next batch still runs.
                for (int j = 0; j < 5; j++)
                {
                    try
                    {
                        if (Db.Insertable(tmp).ExecuteCommand() > 0)
                            break;
                        System.Threading.Thread.Sleep(1000);
                    }
                    catch (System.Exception e)
                    {
                        logger.Error("Delete", e);
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
        }
    }
}
