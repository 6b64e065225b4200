/*
 * Stores HistoryRecord rows in the shared "Common" SQLite database through SqliteHelperBase, with
 * read, insert, update and delete operations. Inserts are deduplicated by FolderPath. Each
 * operation logs its exception and turns failure into an empty list, 0 or false, so callers must
 * check the result instead of catching.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using UltData.Base;
using UltData.Model;

namespace UltData.Helper
{
    public class HistoryRecordSqliteHelper : SqliteHelperBase<HistoryRecordSqliteHelper>
    {
        ILog logger = LogManager.GetLogger("HistoryRecordSqliteHelper");
        protected override void Create(string dbFile, bool isAutoClose = true)
        {
            // The dbFile argument is ignored; this always opens "Common". If table creation fails,
            // the error is swallowed.
            base.Create("Common", true);
            try
            {
                this.Db.CodeFirst.InitTables(typeof(HistoryRecord));

            }
            catch
            {

            }
        }

        public List<HistoryRecord> ReadAll()
        {
            try
            {
                return this.Db.Queryable<HistoryRecord>().ToList();
                
            } catch(Exception exp) {
                logger.Error("ReadAll", exp);
                return new List<HistoryRecord>();
            }
        }
        public int Insert(HistoryRecord item)
        {
            try
            {
                // If a row with the same FolderPath already exists, its Id is returned and the
                // item is not written, so the row's other fields stay as they were. A result of 0
                // means an exception occurred.
                var info = this.Db.Queryable<HistoryRecord>().First(x => x.FolderPath == item.FolderPath);
                if(info== null)
                {
                    return this.Db.Insertable(item).ExecuteReturnIdentity();

                }
                return info.Id;

            }
            catch(Exception exp)
            {
                logger.Error("Insert", exp);
                return 0;
            }
        }
        public int Update(HistoryRecord item)
        {
            try
            {
                return this.Db.Updateable(item).ExecuteCommand();

            }
            catch(Exception exp)
            {
                logger.Error("Insert", exp);
                return 0;
            }
        }

        public bool Delete(HistoryRecord item)
        {
            int i = 0;
            // Tries up to three times. A run that deletes no rows, for example because no matching
            // row exists, also counts as a failed attempt, so that case ends in false after three
            // tries.
            while (i < 3)
            {
                try
                {
                    if (this.Db.Deleteable(item).ExecuteCommand() > 0)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error($"Delete", ex);
                }

                i++;
            }
            return false;
        }
    }
}
