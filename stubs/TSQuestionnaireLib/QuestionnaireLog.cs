// Stand-in for the survey program's logger: writes through log4net to TSQuestionnaire.log in the temp folder.
using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace TSQuestionnaire
{
    public class QuestionnaireLog : TSQuestionnaireLib.Helpers.Context.ILog
    {
        public static readonly ILog log = CreateLog();

        private static ILog CreateLog()
        {
            var file = new FileAppender
            {
                File = Path.Combine(Path.GetTempPath(), "TSQuestionnaire.log"),
                Layout = new PatternLayout("%date %-5level %message%newline%exception"),
            };
            file.ActivateOptions();
            BasicConfigurator.Configure(file);
            return LogManager.GetLogger(typeof(QuestionnaireLog));
        }

        public void WriteExceptionLog(string exceptionTitle, Exception ex)
        {
            log.Error(exceptionTitle, ex);
        }

        public void WriteLog(string format, params object[] args)
        {
            log.InfoFormat(format, args);
        }
    }
}
