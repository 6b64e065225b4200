using System.Threading;
using System.Windows;
using AppService.Component;
using AppService.Core;
using TS.Service;

namespace UltData
{
    /// <summary>
    /// The program's start: readies the framework, takes the single-instance lock, sets up the
    /// register and account services, shows the splash and then the main window, which ends the
    /// program when it closes.
    /// </summary>
    public partial class App : Application
    {
        private Mutex _instanceLock;

        /// <summary>The language the texts are shown in.</summary>
        public static LanguageInfo CurrentLang => Components.LanSer.CurrentInfo;

        public static string GetLang(string key)
        {
            return Components.LanSer.GetString(key);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Components.LanSer.ChangeLanguage("en");
            IoC.Register(Components.LanSer);
            IoC.Register(new ApplicationContext());

            // The lock is named after the program, so a second copy finds it taken and ends at once.
            _instanceLock = new Mutex(true, Components.AppConfig.Name + "_Instance", out bool onlyCopy);
            if (!onlyCopy)
            {
                ReleaseProgramInstanceLock();
                Shutdown();
                return;
            }
            Helper.ComRegisterHelper.Init();

            // The splash closes itself once its progress bar is full.
            new StartWindow().ShowDialog();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        /// <summary>
        /// Lets another copy start. Called when the main window has closed and with the closing
        /// report, from any thread; only the first call does anything.
        /// </summary>
        public void ReleaseProgramInstanceLock()
        {
            Interlocked.Exchange(ref _instanceLock, null)?.Dispose();
        }
    }
}
