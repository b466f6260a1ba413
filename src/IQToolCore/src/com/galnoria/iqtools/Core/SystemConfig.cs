/*
 * Holds the current monitor and parser settings as static properties and writes changes back to
 * the executable's App.config. Each Write method opens the configuration, lets a lambda copy the
 * new values onto the section, saves the file, and only then replaces the in-memory property. If
 * the save throws, the property keeps its old value. The properties hold default objects until
 * Initializator.ReadSystemConfig replaces them.
 */
using System;
using System.Configuration;
using com.galnoria.iqtools.Configuration;
using com.galnoria.iqtools.DataTypes.Configurations.Monitor;

namespace com.galnoria.iqtools.Core
{
    /// <summary>
    /// The settings read from the program's App.config; the Write calls change the file too.
    /// </summary>
    public static class SystemConfig
    {
        public static MonitorSettings Settings { get; set; } = new MonitorSettings();

        public static MonitorParserConfiguration MonitorParserConfiguration { get; set; } = new MonitorParserConfiguration();

        public static void WriteMonitorSettingsConfiguration(MonitorSettings settings)
        {
            ChangeSection(section =>
            {
                section.TracePathFolder = settings.TracePathFolder;
                section.SavePd2File = settings.SavePd2File;
            });
            Settings = settings;
        }

        public static void WriteMonitorParserConfiguration(MonitorParserConfiguration parserConfiguration)
        {
            ChangeSection(section =>
            {
                section.PDInLength = parserConfiguration.PDInLength;
                section.PDOutLength = parserConfiguration.PDOutLength;
                section.ODLengthPreoper = parserConfiguration.ODLengthPreoper;
                section.ODLengthOper = parserConfiguration.ODLengthOper;
            });
            MonitorParserConfiguration = parserConfiguration;
        }

        internal static IQToolConfigurationSection ReadSection()
        {
            // Each call opens the configuration afresh, so the values returned are whatever the
            // file holds at that moment.
            return ReadSection(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));
        }

        private static IQToolConfigurationSection ReadSection(System.Configuration.Configuration configuration)
        {
            return (IQToolConfigurationSection)configuration.GetSection(IQToolConfigurationSection.SectionName);
        }

        private static void ChangeSection(Action<IQToolConfigurationSection> change)
        {
            // The section must come from this same Configuration instance, because Save writes
            // only what was changed on that instance.
            System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            change(ReadSection(configuration));
            // In Modified mode, Save writes only the properties whose values changed.
            configuration.Save(ConfigurationSaveMode.Modified);
        }
    }
}
