using System;
using System.Configuration;

namespace RSSI_Subscriber
{
    /// <summary>
    /// Reads and writes the appSettings of the program's configuration file on disk, so a saved
    /// value lasts after a restart and is read back at once.
    /// </summary>
    public static class CommonTools
    {
        public static string GetConfigValue(string key)
        {
            return OpenConfiguration().AppSettings.Settings[key]?.Value;
        }

        public static void SetConfigValue(string key, string value)
        {
            Configuration configuration = OpenConfiguration();
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
            configuration.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        /// Opens the file that this AppDomain was started with, the one ConfigurationManager reads.
        /// </summary>
        private static Configuration OpenConfiguration()
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }
    }
}
