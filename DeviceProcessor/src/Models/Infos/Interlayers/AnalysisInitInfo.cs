namespace DeviceProcessor.Models.Infos.Interlayers
{
    /// <summary>
    /// What an analysis starts from.
    /// </summary>
    public class AnalysisInitInfo
    {
        /// <summary>
        /// The folder the analysis downloads into and the program keeps its caches in.
        /// </summary>
        public string AnalysisPath { get; set; }
    }
}
