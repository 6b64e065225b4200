using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UltData.Model
{
    /// <summary>
    /// index_file.json of an iCloud download, which lists the JSON page files of each kind of data.
    /// Only the local iCloud Drive pages are set here; every other entry is kept as read, so
    /// writing the file back loses nothing.
    /// </summary>
    public class IndexFileModel
    {
        public List<string> iCloudLocal { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Others { get; set; }
    }
}
