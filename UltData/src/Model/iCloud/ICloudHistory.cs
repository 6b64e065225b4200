using System.Collections.Generic;
using SqlSugar;

namespace UltData.Model.iCloud
{
    /// <summary>
    /// Row of the saved iCloud scans: Key is the MD5 of the account name, Value an
    /// ICloudHistoryInfo as JSON.
    /// </summary>
    public class ICloudHistory
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class ICloudHistoryInfo
    {
        /// <summary>
        /// The .rsf archive of the scanned data.
        /// </summary>
        public string SaveFilePath { get; set; }

        /// <summary>
        /// The scanned groups and their item counts.
        /// </summary>
        public Dictionary<ICloudTypeNumber, int> ScanTypes { get; set; }
    }
}
