using System;
using DeviceProcessor.Bases;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.iCloud.Analyses;
using DeviceProcessor.Models.Infos.Interlayers;

namespace DeviceProcessor.Factorys
{
    /// <summary>
    /// Makes the analysis for a data source.
    /// </summary>
    public static class AnalysisFactory
    {
        /// <summary>
        /// initInfo is passed on as given, with no checks here.
        /// </summary>
        public static AnalysisBase Create(DeviceType deviceType, AnalysisInitInfo initInfo)
        {
            switch (deviceType)
            {
                case DeviceType.iCloud:
                    return new iCloudAnalysis(initInfo);
                default:
                    // The message is the value's name, or its number when it is no member.
                    throw new NotSupportedException(deviceType.ToString());
            }
        }
    }
}
