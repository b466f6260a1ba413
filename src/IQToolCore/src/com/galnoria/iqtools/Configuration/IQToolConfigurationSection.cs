/*
 * Maps the App.config section named by SectionName to typed properties: a collection of per-module
 * logger levels and six monitor and parser settings. Each property reads and writes the
 * ConfigurationSection indexer under the same name its ConfigurationProperty attribute uses. A
 * missing attribute yields the attribute's DefaultValue, so a section that sets nothing still
 * gives usable values. Initializator copies these values into SystemConfig at startup, and
 * SystemConfig's Write methods set them before the file is saved.
 */
using System.Configuration;
using com.galnoria.iqtools.Init.Logger;

namespace com.galnoria.iqtools.Configuration
{
    /// <summary>
    /// The program's section of App.config: the logger's module levels, the monitor settings and
    /// the parser configuration.
    /// </summary>
    public class IQToolConfigurationSection : ConfigurationSection
    {
        public const string SectionName = "iqTool";

        /// <summary>
        /// This has no setter, so callers change the collection through the object it returns
        /// rather than by replacing it.
        /// </summary>
        [ConfigurationProperty(LoggerElementCollection.LoggerElementCollectionString)]
        public LoggerElementCollection LoggerConfiguration
        {
            get => (LoggerElementCollection)this[LoggerElementCollection.LoggerElementCollectionString];
        }

        [ConfigurationProperty("TracePathFolder", DefaultValue = "")]
        public string TracePathFolder
        {
            get => (string)this["TracePathFolder"];
            set => this["TracePathFolder"] = value;
        }

        [ConfigurationProperty("SavePd2File", DefaultValue = false)]
        public bool SavePd2File
        {
            get => (bool)this["SavePd2File"];
            set => this["SavePd2File"] = value;
        }

        [ConfigurationProperty("PDInLength", DefaultValue = 2)]
        public int PDInLength
        {
            get => (int)this["PDInLength"];
            set => this["PDInLength"] = value;
        }

        [ConfigurationProperty("PDOutLength", DefaultValue = 2)]
        public int PDOutLength
        {
            get => (int)this["PDOutLength"];
            set => this["PDOutLength"] = value;
        }

        [ConfigurationProperty("ODLengthPreoper", DefaultValue = 8)]
        public int ODLengthPreoper
        {
            get => (int)this["ODLengthPreoper"];
            set => this["ODLengthPreoper"] = value;
        }

        [ConfigurationProperty("ODLengthOper", DefaultValue = 2)]
        public int ODLengthOper
        {
            get => (int)this["ODLengthOper"];
            set => this["ODLengthOper"] = value;
        }
    }
}
