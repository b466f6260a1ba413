/*
 * Builds IQMacro objects with the + and += operators, saves one to XML in the temporary folder,
 * loads it back, and checks the null results of loading and of the name indexers. The round trip
 * is checked through the name indexers, so names and values must survive as well as the order of
 * actions.
 */
using System;
using System.IO;
using com.galnoria.iqtools.DataTypes;
using IQToolCore.IQToolClasses;
using Xunit;

namespace IQTool.Tests
{
    public class MacroTests
    {
        [Fact]
        public void MacroSavedAndLoadedKeepsActionsAndArgs()
        {
            IQMacro macro = new IQMacro("startup");
            macro += new IQAction("write", new IQActionArg("index", IOLDataType.BYTE_ARRAY, new byte[] { 0x00, 0x15 }),
                                            new IQActionArg("value", IOLDataType.BYTE_ARRAY, new byte[] { 0xAB }));
            // An empty byte array must survive the round trip as an empty value, which the last
            // assertion checks.
            macro += new IQAction("read", new IQActionArg("index", IOLDataType.BYTE_ARRAY, new byte[0]));
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

            Assert.True(macro.saveToXML(path));
            IQMacro loaded = IQMacro.loadFromXML(path);

            Assert.Equal("startup", loaded.Name);
            // Actions come back in the order they were added.
            Assert.Equal(new[] { "write", "read" }, loaded.Actions.ConvertAll(a => a.Name));
            Assert.Equal(new byte[] { 0x00, 0x15 }, loaded["write"]["index"].Value);
            Assert.Equal(new byte[] { 0xAB }, loaded["write"]["value"].Value);
            Assert.Equal(IOLDataType.BYTE_ARRAY, loaded["write"]["value"].Type);
            Assert.Empty(loaded["read"]["index"].Value);
        }

        [Fact]
        public void LoadingMissingOrMalformedFileGivesNull()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            // A missing file and a truncated XML file both give null rather than an exception.
            Assert.Null(IQMacro.loadFromXML(path));
            File.WriteAllText(path, "<IQMacro Name=");
            Assert.Null(IQMacro.loadFromXML(path));
        }

        [Fact]
        public void NameIndexersGiveFirstMatchOrNull()
        {
            IQAction first = new IQAction("a", new IQActionArg("x", IOLDataType.BYTE_ARRAY, new byte[] { 1 }),
                                               new IQActionArg("x", IOLDataType.BYTE_ARRAY, new byte[] { 2 }));
            // Two actions share the name "a", and the first one holds two args named "x", so each
            // indexer must return the first match.
            IQMacro macro = new IQMacro("m") + first + new IQAction("a");

            Assert.Same(first, macro["a"]);
            Assert.Null(macro["b"]);
            Assert.Equal(new byte[] { 1 }, first["x"].Value);
            Assert.Null(first["y"]);
        }
    }
}
