// Stand-in for the maker's TS.Foundation library (outside code): one file listed on a device.
namespace TS.Foundation.Data.File
{
    public class FileInfo
    {
        /// <summary>The full path on the device, from "/".</summary>
        public string Name { get; set; }
    }
}
