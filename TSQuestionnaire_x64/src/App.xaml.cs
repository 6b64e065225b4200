using System;
using System.Windows;
using Microsoft.Win32;
using TSQuestionnaire;
using TSQuestionnaireLib.Helpers.Context;
using TSQuestionnaireLibBack;
using TSQuestionnaireLib.Helpers;

namespace TSQuestionnaire_x64
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                QuestionnaireBack.BackInit();
                QuestionnaireResourceHelper.InitLogger(new QuestionnaireLog(), false);
                // An unknown culture name makes the CultureInfo constructor throw, so the catch
                // below closes the app instead of showing the survey.
                QuestionnaireResourceHelper.InitLanguageResource(new System.Globalization.CultureInfo(LanguageToUpper(Getlangua())));
                QuestionnaireBaseHelper.ShowUninstallDialog();
            }
            catch (Exception ex)
            {
                QuestionnaireLog.log.Error("Application_Startup Uninstall Exception:" + ex.Message, ex);
                // Shutdown still raises Exit, so the uninstaller receives the same exit code after
                // a failure.
                Application.Current.Shutdown();
                return;
            }

        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            e.ApplicationExitCode = QuestionnaireCustomizeHelper.UnloadExit;
        }

        internal static string Getlangua()
        {
            // Kept when the config, subkey or value is missing, or when any read throws.
            string lanuage = "en";
            try
            {
                TSQuestionnaireLib.Model.TSconfigs tSconfigs = QuestionnaireResourceHelper.ReadJson<TSQuestionnaireLib.Model.TSconfigs>("TSConfig.json");
                var RegistryUri = tSconfigs?.TSQuestionnaires.RegistryUri;
                RegistryKey masterpath =
                (RegistryKey)ContextHelper.GetRegistryKey(ContextHelper.KeyType.CurrentUser);
                // A null RegistryUri makes OpenSubKey throw, which the catch turns into the
                // default.
                RegistryKey sp = masterpath.OpenSubKey(RegistryUri);
                if (sp != null)
                {
                    object a = sp.GetValue("Inno Setup: Language");
                    if (a != null)
                    {
                        lanuage = a.ToString();
                    }
                }
                QuestionnaireLog.log.Error(String.Format("Getlangua Exception:{0}:{1}", lanuage, sp));
            }
            catch (Exception ex)
            {
                QuestionnaireLog.log.Error("Getlangua Exception:" + ex.Message, ex);
            }

            return lanuage;
        }

        /// <summary>
        /// Maps installer codes to .NET culture names, e.g. "zhcn" becomes "zh-Hans". Matching is
        /// case-sensitive, and other codes pass through unchanged.
        /// </summary>
        internal string LanguageToUpper(string lans)
        {
            string language;
            switch (lans)
            {
                case "zhcn":
                    language = "zh-Hans";
                    break;
                case "zhtw":
                    language = "zh-TW";
                    break;
                case "cz":
                    language = "cs";
                    break;
                case "my":
                    language = "ms";
                    break;
                default:
                    language = lans;
                    break;
            }
            return language;
        }
    }
}
