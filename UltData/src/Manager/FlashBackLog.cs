/*
 * Adapts the IFlashBackLog interface to LogHelper.WriteLog: every level from Info to Fatal ends in
 * the same call, which passes the exception along when one is given.
 */
using System;
using TS.Common.FlashBack;
using UltData.Helper;

namespace UltData.Manager
{
    public class FlashBackLog : IFlashBackLog
    {
        public void Error(string message, Exception ex)
        {
            LogHelper.WriteLog(message, ex);
        }

        public void Fatal(string message, Exception ex)
        {
            LogHelper.WriteLog(message, ex);
        }

        public void Fatal(string message)
        {
            LogHelper.WriteLog(message);
        }

        public void Info(string message)
        {
            LogHelper.WriteLog(message);
        }

        public void Warn(string message, Exception ex)
        {
            LogHelper.WriteLog(message, ex);
        }
    }
}
