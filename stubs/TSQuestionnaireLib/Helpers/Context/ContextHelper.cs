// Stand-in for the survey library's context helpers: the logger contract and the registry root.
using System;
using Microsoft.Win32;

namespace TSQuestionnaireLib.Helpers.Context
{
    /// <summary>
    /// Logger the host hands the survey library through QuestionnaireResourceHelper.InitLogger.
    /// </summary>
    public interface ILog
    {
        void WriteExceptionLog(string exceptionTitle, Exception ex);

        void WriteLog(string format, params object[] args);
    }

    public static class ContextHelper
    {
        public enum KeyType
        {
            CurrentUser = RegistryHive.CurrentUser,
        }

        /// <summary>
        /// Opens the registry root of the given hive in the default view.
        /// </summary>
        public static object GetRegistryKey(KeyType keyType)
        {
            return RegistryKey.OpenBaseKey((RegistryHive)keyType, RegistryView.Default);
        }
    }
}
