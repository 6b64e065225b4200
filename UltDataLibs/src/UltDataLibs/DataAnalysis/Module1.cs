// Stand-in for the native analysis engine, which is not rebuilt: it keeps the scan types it is
// given and reports through the registered wrapper's Send* methods; it reads no file and finds no
// record.
using System.Collections.Generic;

namespace UltDataLibs.DataAnalysis
{
    /// <summary>
    /// The engine's numbering of scan types, which EnumScanType shares.
    /// </summary>
    internal enum ScanType
    {
    }

    internal static class Module1
    {
        private static readonly List<ScanType> types = new List<ScanType>();
        /// <summary>
        /// True from InitPackage until the package's finish has been reported.
        /// </summary>
        private static bool open;

        internal static void InitPackage(string logPath, string configPath, string tempPath)
        {
            lock (types)
            {
                types.Clear();
                open = true;
            }
        }

        internal static void StartCallback()
        {
        }

        internal static void AddExportDir(string dir)
        {
        }

        internal static void AddPackageFile(string json, int len)
        {
        }

        internal static int AddTypeNeedScan(ScanType type)
        {
            lock (types)
            {
                types.Add(type);
            }
            return 0;
        }

        internal static void AddPackageFileFinish()
        {
            Report();
        }

        internal static void StartPackage(string folder)
        {
            Report();
        }

        /// <summary>
        /// A package still open is finished at once; the stop flag set before keeps its types from
        /// being reported.
        /// </summary>
        internal static int StopPackage()
        {
            Report();
            return 0;
        }

        internal static void UninitPackageData()
        {
            lock (types)
            {
                types.Clear();
                open = false;
            }
            DataAnalysisWrapper.g_instance?.SendAnalysisUninit();
        }

        /// <summary>
        /// Reports each scan type of the open package, progress first, until the wrapper's stop
        /// flag is set, and then the package's finish.
        /// </summary>
        private static void Report()
        {
            DataAnalysisWrapper wrapper = DataAnalysisWrapper.g_instance;
            ScanType[] done;
            lock (types)
            {
                if (!open || wrapper == null)
                {
                    return;
                }
                open = false;
                done = types.ToArray();
                types.Clear();
            }
            for (int i = 0; i < done.Length && !wrapper.m_bStop; i++)
            {
                wrapper.SendAnalysisProgress(100.0 * (i + 1) / done.Length);
                wrapper.SendAnalysisOneTypeFinish((EnumScanType)done[i]);
            }
            wrapper.SendAnalysisFinish();
        }
    }
}
