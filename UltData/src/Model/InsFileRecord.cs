using DeviceProcessor.Enums.Interlayers;
using SqlSugar;
using UltData.Enum;

namespace UltData.Model
{
    /// <summary>
    /// Row of the InsFileRecord table: one finished download per Url.
    /// </summary>
    public class InsFileRecord
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string Url { get; set; }

        public string Path { get; set; }

        public string FileName { get; set; }

        public string VideoImage { get; set; }

        public DownloadFileStatus Status { get; set; }

        public MediaType Type { get; set; }
    }
}
