/*
 * Checks that reading the system configuration applies per-module log levels and loads monitor
 * values, and that the write methods persist values a later read restores. The test reads and
 * logs, then writes, clears settings in memory, and reads again.
 */
using System;
using System.IO;
using com.galnoria.iqtools.Configuration;
using com.galnoria.iqtools.Core;
using com.galnoria.iqtools.DataTypes.Configurations.Monitor;
using com.galnoria.iqtools.Init.Logger;
using Xunit;

namespace IQTool.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ReadSystemConfigAppliesLevelsAndWriteCallsPersist()
        {
            // A fresh subfolder keeps this test's log apart from other tests' logs.
            string folder = Path.Combine(TestSetup.Folder, Guid.NewGuid().ToString("N"));
            ActiveLogger.InitializeLogger(LoggerType.Text, folder, "SettingsTest");
            Initializator.ReadSystemConfig();
            ActiveLogger.Info(ModuleName.Monitor, "monitor info");
            ActiveLogger.Info(ModuleName.Serial, "serial info");
            string log = LoggerTests.ReadLog(folder);
            Assert.Contains("monitor info", log);
            // The read level lets Monitor messages at Info through but filters Serial ones.
            Assert.DoesNotContain("serial info", log);
            Assert.Equal(new object[] { "", false, 2, 2, 8, 2 }, Values());

            SystemConfig.WriteMonitorSettingsConfiguration(new MonitorSettings { TracePathFolder = "/data/traces", SavePd2File = true });
            SystemConfig.WriteMonitorParserConfiguration(new MonitorParserConfiguration { PDInLength = 4, PDOutLength = 3, ODLengthPreoper = 2, ODLengthOper = 32 });
            // Clearing Settings makes the second read, not the objects still held, supply the
            // asserted path and flag.
            SystemConfig.Settings = new MonitorSettings();
            Initializator.ReadSystemConfig();
            Assert.Equal(new object[] { "/data/traces", true, 4, 3, 2, 32 }, Values());
        }

        /// <summary>
        /// Array order matches the expected arrays in the test.
        /// </summary>
        private static object[] Values()
        {
            MonitorParserConfiguration parser = SystemConfig.MonitorParserConfiguration;
            return new object[] { SystemConfig.Settings.TracePathFolder, SystemConfig.Settings.SavePd2File, parser.PDInLength, parser.PDOutLength, parser.ODLengthPreoper, parser.ODLengthOper };
        }
    }
}
