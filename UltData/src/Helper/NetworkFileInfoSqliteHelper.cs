/*
 * Keeps a SQLite table of NetworkFileInfo rows, each mapping a download id to a local file path
 * and an optional video image, through the base class's Db client. Lookups and full reads drop
 * rows whose file no longer exists on disk and delete them from the table as they find them.
 * Writes are issued with ExecuteCommandAsync and not awaited, so these methods return before the
 * database change completes.
 */
using System.Collections.Generic;
using System.IO;
using UltData.Base;
using UltData.Model;

namespace UltData.Helper
{
    public class NetworkFileInfoSqliteHelper : SqliteHelperBase<NetworkFileInfoSqliteHelper>
    {
        /// <summary>
        /// Both arguments are overridden: the database is always "NetworkFileInfo" with auto-close
        /// off. A failure to create the table is ignored.
        /// </summary>
        protected override void Create(string dbFile = "NetworkFileInfo", bool isAutoClose = true)
        {
            dbFile = "NetworkFileInfo";
            base.Create(dbFile, false);
            try
            {
                Db.CodeFirst.InitTables(typeof(NetworkFileInfo));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Inserts a row when none has this id and updates one only when Path or VideoImage differ.
        /// Does nothing for a null or empty id.
        /// </summary>
        public void AddOrReplace(string downloadID, string path, string videoImage = null)
        {
            if (string.IsNullOrEmpty(downloadID))
                return;
            var networkInfo = Db.Queryable<NetworkFileInfo>().First(x => x.DownloadID == downloadID);
            if (networkInfo == null)
            {
                networkInfo = new NetworkFileInfo();
                networkInfo.DownloadID = downloadID;
                networkInfo.Path = path;
                networkInfo.VideoImage = videoImage;
                Db.Insertable(networkInfo).ExecuteCommandAsync();
            }
            else if (networkInfo.Path != path || networkInfo.VideoImage != videoImage)
            {
                networkInfo.Path = path;
                networkInfo.VideoImage = videoImage;
                Db.Updateable(networkInfo).ExecuteCommandAsync();
            }
        }

        public NetworkFileInfo GetItemByUrl(string downloadID)
        {
            if (string.IsNullOrEmpty(downloadID))
                return null;
            var networkInfo = Db.Queryable<NetworkFileInfo>().First(x => x.DownloadID == downloadID);
            if (networkInfo == null)
                return networkInfo;
            // A row whose file has been removed is deleted and treated as not found.
            if (File.Exists(networkInfo.Path))
                return networkInfo;
            else
            {
                Db.Deleteable(networkInfo).ExecuteCommandAsync();
                return null;
            }
           
        }

        public List<NetworkFileInfo> ReadAll()
        {
            var list = Db.Queryable<NetworkFileInfo>().ToList();

            var invalidList = new List<NetworkFileInfo>();
            foreach (var t in list)
            {
                if (!File.Exists(t.Path))
                    invalidList.Add(t);
            }

            // Every row with a missing file is deleted in one call and removed from the returned
            // list, so callers get only files that exist.
            Db.Deleteable(invalidList).ExecuteCommandAsync();
            foreach (var t in invalidList)
            {
                list.Remove(t);
            }

            return list;
        }
    }
}
