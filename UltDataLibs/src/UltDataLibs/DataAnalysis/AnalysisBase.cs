namespace UltDataLibs.DataAnalysis
{
    /// <summary>
    /// The engine calls that set a scan up and feed it: paths, callbacks, exported folders and the
    /// backup files or folder to analyse. Results come back through DataAnalysisWrapper's events.
    /// </summary>
    public class AnalysisBase
    {
        /// <summary>
        /// Starts a new package: the engine forgets the scan types and input of the last one.
        /// </summary>
        public void Init(string logPath, string configPath, string tempPath)
        {
            Module1.InitPackage(logPath, configPath, tempPath);
        }

        public void StartCallback()
        {
            Module1.StartCallback();
        }

        public void AddExportPhotoDir(string dir)
        {
            Module1.AddExportDir(dir);
        }

        public void AddExportVoiceMemoDir(string dir)
        {
            Module1.AddExportDir(dir);
        }

        /// <summary>
        /// json lists the files in the add-file format of JsonAnalysisWrapper; len is its length.
        /// </summary>
        public void AddFile(string json, int len)
        {
            Module1.AddPackageFile(json, len);
        }

        /// <summary>
        /// Analyses a backup folder in one go; no AddFinish follows.
        /// </summary>
        public void StartAnalysis(string folder)
        {
            Module1.StartPackage(folder);
        }
    }
}
