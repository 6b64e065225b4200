using System.Collections.Generic;
using System.Configuration;

namespace UltData.Helper
{
    /// <summary>
    /// Keeps settings in the appSettings of a .config file of the program's own; the user-level files are optional
    /// (null for none).
    /// </summary>
    public class AppConfigHelper
    {
        private readonly ExeConfigurationFileMap _map;
        private readonly ConfigurationUserLevel _level;

        public AppConfigHelper(string exeConfigFile, string localUserConfigFile, string roamingUserConfigFile)
        {
            _map = new ExeConfigurationFileMap
            {
                ExeConfigFilename = exeConfigFile,
                LocalUserConfigFilename = localUserConfigFile,
                RoamingUserConfigFilename = roamingUserConfigFile
            };
            _level = localUserConfigFile != null ? ConfigurationUserLevel.PerUserRoamingAndLocal
                : roamingUserConfigFile != null ? ConfigurationUserLevel.PerUserRoaming : ConfigurationUserLevel.None;
        }

        /// <summary>
        /// Sets the key to the value, adding it when missing, and saves the file (created when absent).
        /// </summary>
        public void WriteConfig(KeyValuePair<string, string> setting)
        {
            var config = ConfigurationManager.OpenMappedExeConfiguration(_map, _level);
            var settings = config.AppSettings.Settings;
            settings.Remove(setting.Key);
            settings.Add(setting.Key, setting.Value);
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
