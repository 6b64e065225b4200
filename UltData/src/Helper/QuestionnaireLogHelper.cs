/*
 * Adapts the questionnaire library's ILog interface onto LogHelper, so that library's messages and
 * exceptions go to the application log.
 */
using System;
using TSQuestionnaireLib.Helpers.Context;

namespace UltData.Helper
{
    public class QuestionnaireLogHelper : ILog
    {
        public void WriteExceptionLog(string exceptionTitle, Exception ex)
        {
            LogHelper.WriteLog(exceptionTitle, ex);
        }

        /// <summary>
        /// A format string that does not match its arguments throws inside string.Format; that
        /// error is logged in place of the message instead of reaching the library.
        /// </summary>
        public void WriteLog(string format, params object[] args)
        {
            try
            {
                LogHelper.WriteLog(string.Format(format, args));
            }catch(Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
        }

        public void WriteLog(object obj)
        {
            try
            {
                // A null object throws here and is logged the same way.
                LogHelper.WriteLog(obj.ToString());
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
        }
    }
}
