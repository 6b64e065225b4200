// Stand-in for the survey library's helpers: logger, language, JSON config, and the uninstall survey as a
// plain window that sends nothing.
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using Newtonsoft.Json;
using TSQuestionnaireLib.Helpers.Context;

namespace TSQuestionnaireLib.Helpers
{
    public static class QuestionnaireResourceHelper
    {
        internal static ILog Logger;
        internal static bool Verbose;
        internal static CultureInfo Culture = CultureInfo.CurrentUICulture;

        /// <summary>
        /// Sets the logger; with verbose false only failures are written.
        /// </summary>
        public static void InitLogger(ILog logger, bool verbose)
        {
            Logger = logger;
            Verbose = verbose;
        }

        /// <summary>
        /// Sets the language the survey window is shown in.
        /// </summary>
        public static void InitLanguageResource(CultureInfo culture)
        {
            Culture = culture;
        }

        /// <summary>
        /// Reads a JSON file, a relative path being taken from the program's folder. A missing or
        /// unreadable file gives default(T); a read failure is logged.
        /// </summary>
        public static T ReadJson<T>(string path)
        {
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            if (!File.Exists(path))
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                Logger?.WriteExceptionLog("ReadJson " + path, ex);
                return default(T);
            }
        }
    }

    public static class QuestionnaireBaseHelper
    {
        /// <summary>
        /// Shows the survey modally in the language set by InitLanguageResource and returns when it is closed.
        /// </summary>
        public static void ShowUninstallDialog()
        {
            CultureInfo culture = QuestionnaireResourceHelper.Culture;
            if (QuestionnaireResourceHelper.Verbose)
            {
                QuestionnaireResourceHelper.Logger?.WriteLog("ShowUninstallDialog {0}", culture.Name);
            }
            new Window
            {
                Language = XmlLanguage.GetLanguage(culture.IetfLanguageTag),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            }.ShowDialog();
        }
    }

    public static class QuestionnaireCustomizeHelper
    {
        /// <summary>
        /// Exit code the survey leaves for the uninstaller. The stand-in survey takes no answer, so it stays 0.
        /// </summary>
        public static int UnloadExit { get; }
    }
}
