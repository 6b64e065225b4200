using System;
using log4net;

namespace UltData.Helper
{
    /// <summary>
    /// The program's general log, written through log4net.
    /// </summary>
    public static class LogHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger("UltData");

        public static void WriteLog(object message)
        {
            _logger.Info(message);
        }

        public static void WriteLog(string message, Exception ex)
        {
            _logger.Error(message, ex);
        }

        public static void WriteLog(Exception ex)
        {
            _logger.Error(ex.Message, ex);
        }
    }
}
