/*
 * Copies the App.config section into the running program. Each logger element becomes an entry in
 * a module-to-level map that ActiveLogger receives in one call. The monitor and parser values go
 * into new objects that replace SystemConfig's static properties, which until then hold default
 * instances.
 */
using System.Collections.Generic;
using com.galnoria.iqtools.Configuration;
using com.galnoria.iqtools.DataTypes.Configurations.Monitor;
using com.galnoria.iqtools.Init.Logger;

namespace com.galnoria.iqtools.Core
{
    public static class Initializator
    {
        /// <summary>
        /// Reads the program's section of App.config. Runs after ActiveLogger.InitializeLogger,
        /// which resets the module levels that this sets.
        /// </summary>
        public static void ReadSystemConfig()
        {
            IQToolConfigurationSection section = SystemConfig.ReadSection();
            Dictionary<ModuleName, MsgLevel> moduleLevelMap = new Dictionary<ModuleName, MsgLevel>();
            foreach (LoggerModuleElement element in section.LoggerConfiguration)
            {
                // Assigning through the indexer means a module listed twice takes the later
                // element's level instead of throwing, as Add would.
                moduleLevelMap[element.ModuleName] = element.Level;
            }
            ActiveLogger.SetLogLevels(moduleLevelMap);
            SystemConfig.Settings = new MonitorSettings
            {
                TracePathFolder = section.TracePathFolder,
                SavePd2File = section.SavePd2File,
            };
            SystemConfig.MonitorParserConfiguration = new MonitorParserConfiguration
            {
                PDInLength = section.PDInLength,
                PDOutLength = section.PDOutLength,
                ODLengthPreoper = section.ODLengthPreoper,
                ODLengthOper = section.ODLengthOper,
            };
        }
    }
}
