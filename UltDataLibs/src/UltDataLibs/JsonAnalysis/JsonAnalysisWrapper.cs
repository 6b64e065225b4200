using System.Collections.Generic;
using Newtonsoft.Json;

namespace UltDataLibs.JsonAnalysis
{
    /// <summary>
    /// One backup file handed to the engine: where it lies on this PC and its path on the device.
    /// </summary>
    public class FileInfoItem
    {
        public string src_fullpath;
        public string relative_fullpath;
    }

    /// <summary>
    /// Builds the JSON that DataAnalysisWrapper.AddFile passes to the engine.
    /// </summary>
    public class JsonAnalysisWrapper
    {
        public string serialization_add_file_info(List<FileInfoItem> files)
        {
            return JsonConvert.SerializeObject(files);
        }
    }
}
