using System;
using log4net;

namespace DeviceProcessor.Utils
{
    /// <summary>
    /// The analysis log, written through log4net under the "DeviceProcessor" logger.
    /// </summary>
    public static class LogUtil
    {
        private static readonly ILog Logger = LogManager.GetLogger("DeviceProcessor");

        public static void Info(string message)
        {
            Logger.Info(message);
        }

        public static void Error(string message, Exception exception = null)
        {
            Logger.Error(message, exception);
        }
    }
}
