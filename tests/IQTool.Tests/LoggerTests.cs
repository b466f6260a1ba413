/*
 * Drives the static ActiveLogger through a text log in a fresh temporary folder, and checks
 * FileUtils.GetDriveLetterFromPath on good and bad paths. The log test depends on call order: a
 * record logged before SetLogLevels is filtered by the level in force just after InitializeLogger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using com.galnoria.iqtools.Init;
using com.galnoria.iqtools.Init.Logger;
using Xunit;

namespace IQTool.Tests
{
    public class LoggerTests
    {
        internal static string ReadLog(string folder)
        {
            string path = Assert.Single(Directory.GetFiles(Path.Combine(folder, "Log")));
            // FileShare.ReadWrite lets the file be read while another handle still has it open for
            // writing; a stricter share mode could make this open fail.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
        }

        [Fact]
        public void TextLogKeepsLinesByModuleLevelAndWritesInnerExceptions()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            DateTime before = DateTime.Now;
            ActiveLogger.InitializeLogger(LoggerType.Text, folder, "LogTest");
            DateTime after = DateTime.Now;

            string name = Path.GetFileName(Assert.Single(Directory.GetFiles(Path.Combine(folder, "Log"))));
            // The name carries the time to the minute, so both the minute before and the minute
            // after InitializeLogger are accepted, as the call may cross a minute boundary.
            Assert.Contains(name, new[] { "LogTest_" + before.ToString("dd_MM_yyyy_HH_mm") + ".log", "LogTest_" + after.ToString("dd_MM_yyyy_HH_mm") + ".log" });
            Assert.Contains("LogTest was initialized", ReadLog(folder));

            ActiveLogger.Info(ModuleName.Macros, "dropped info");
            ActiveLogger.SetLogLevels(new Dictionary<ModuleName, MsgLevel> { { ModuleName.Macros, MsgLevel.Info } });
            ActiveLogger.Info(ModuleName.Macros, "kept info");
            ActiveLogger.Error(ModuleName.Common, "failed", new InvalidOperationException("outer", new ArgumentException("inner")));

            string log = ReadLog(folder);
            Assert.DoesNotContain("dropped info", log);
            // Level and module names are upper case and padded inside their brackets to eight
            // characters.
            Assert.Matches(new Regex(@"\[INFO    \]\s+\[MACROS  \] kept info"), log);
            // Each inner exception follows its outer one after " ----> ", written as type name,
            // then " : " and the message.
            Assert.Contains("System.InvalidOperationException : outer ----> System.ArgumentException : inner", log);
        }

        [Fact]
        public void DriveLetterIsRefusedForEmptyAndNonLetterPaths()
        {
            Assert.Equal('C', FileUtils.GetDriveLetterFromPath(@"C:\logs"));
            Assert.Throws<ArgumentNullException>(() => FileUtils.GetDriveLetterFromPath(""));
            Assert.Throws<ArgumentOutOfRangeException>(() => FileUtils.GetDriveLetterFromPath(@"\\server\share"));
        }
    }
}
