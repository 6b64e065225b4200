using SqlSugar;

namespace UltData.Model
{
    /// <summary>
    /// A finished network download: its local path and an optional video still frame.
    /// </summary>
    public class NetworkFileInfo
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string DownloadID { get; set; }

        public string Path { get; set; }

        public string VideoImage { get; set; }
    }
}
