using System;
using SqlSugar;

namespace UltData.Model
{
    /// <summary>
    /// A device backup (or an imported backup folder) listed in the backup history.
    /// </summary>
    public class HistoryRecord
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        public string Uuid { get; set; }

        public string DeviceName { get; set; }

        public string DeviceModel { get; set; }

        public string FolderPath { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Folder size in bytes; -1 while an imported folder is not measured yet.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// JSON list of the data types that were backed up; empty for an imported folder.
        /// </summary>
        public string ScanTypes { get; set; }

        public bool IsImport { get; set; }
    }
}
