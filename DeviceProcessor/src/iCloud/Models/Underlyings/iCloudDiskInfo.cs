using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Utils;

namespace DeviceProcessor.iCloud.Models.Underlyings
{
    /// <summary>
    /// A file on iCloud Drive, as listed before it is downloaded.
    /// </summary>
    public class iCloudDiskInfo
    {
        public string Id { get; set; }
        /// <summary>
        /// What the file is downloaded by.
        /// </summary>
        public string DownloadId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The extension, such as "pdf".
        /// </summary>
        public string Ext { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// The media kind the extension stands for.
        /// </summary>
        public MediaType MediaType => FileUtil.GteFileTypeByExtension("." + Ext?.TrimStart('.'));
    }
}
