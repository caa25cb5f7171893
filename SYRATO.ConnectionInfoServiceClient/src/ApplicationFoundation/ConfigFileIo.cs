using System.Configuration;

namespace SYRATO.ApplicationFoundation.Components.ConfigFileIo
{
    /// <summary>
    /// Liest und schreibt appSettings in der Konfigurationsdatei des Programms.
    /// </summary>
    public class ConfigFileIo
    {
        public ConfigFileIo() : this(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None))
        {
        }

        public ConfigFileIo(Configuration configuration)
        {
            Configuration = configuration;
        }

        public Configuration Configuration { get; }

        public string ReadSetting(string key)
        {
            return Configuration.AppSettings.Settings[key]?.Value;
        }

        public void WriteSetting(string key, string value)
        {
            Configuration.AppSettings.Settings.Remove(key);
            Configuration.AppSettings.Settings.Add(key, value);
            Configuration.Save(ConfigurationSaveMode.Modified);
        }

        public void RemoveSetting(string key)
        {
            Configuration.AppSettings.Settings.Remove(key);
            // forceSaveAll: Mono does not write the removal of the last key with Modified alone.
            Configuration.Save(ConfigurationSaveMode.Modified, true);
        }
    }
}
