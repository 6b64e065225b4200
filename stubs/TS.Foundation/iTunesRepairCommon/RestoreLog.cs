// Stand-in for the maker's RestoreLog library (outside code): reading the error code of a device's
// restore from the restore tool's logs. The tool and its log format are not here: no code is read (0).
namespace RestoreLog
{
    public static class RestoreLogHelper
    {
        /// <summary>The error code the restore logs in <paramref name="logDir"/> hold for the device; 0 for none.</summary>
        public static int ReadRestoreLogCode(string logDir, string deviceId) => 0;
    }
}
