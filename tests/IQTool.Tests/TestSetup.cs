using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace IQTool.Tests
{
    internal static class TestSetup
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "iqtool-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Settings go to a copy of the program's App.config, and the application data folder to
        /// a temporary one, before anything reads them.
        /// </summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "appdata"));
            string config = Path.Combine(Folder, "IQTool.dll.config");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "IQTool.config"), config);
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", config);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "appdata"));
        }
    }
}
