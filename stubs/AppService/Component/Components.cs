// Stand-in for AppService's component registry: the language service, the log and the program's configuration.
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using log4net;

namespace AppService.Component
{
    public static class Components
    {
        /// <summary>The language service; its files are in the Language folder beside the program.</summary>
        public static ILanguageService LanSer { get; } =
            new LanguageService(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language"));

        public static ILog Logger { get; } = LogManager.GetLogger("AppService");

        /// <summary>The program's settings, read from the appSettings of its configuration file.</summary>
        public static class AppConfig
        {
            /// <summary>The configured name, else the program's assembly name.</summary>
            public static string Name => Setting("Name") ?? Assembly.GetEntryAssembly()?.GetName().Name;

            public static string Site => Setting("Site") ?? "";

            public static string GA_Id => Setting("GA_Id") ?? "";

            public static int Pid => int.TryParse(Setting("Pid"), out var pid) ? pid : 0;

            public static Version Version => Assembly.GetEntryAssembly()?.GetName().Version;

            internal static string Setting(string key) => ConfigurationManager.AppSettings[key];
        }

        public static class ServiceUrl
        {
            /// <summary>The configured address of the shop, empty when none is set.</summary>
            public static string GetBuyCbsUrl() => AppConfig.Setting("BuyCbsUrl") ?? "";
        }
    }
}
