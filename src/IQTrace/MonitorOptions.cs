/*
 * Holds the monitor's display and parsing options and stores them as XML in an iqTool folder under
 * the user's application data folder. Together with a parser configuration, it turns them into
 * ParseOptions for the trace parser.
 */
using System.IO;
using System.Xml.Serialization;
using com.galnoria.iqtools.IoLink.Parser;
using com.galnoria.iqtools.DataTypes.Configurations.Monitor;
using com.galnoria.iqtools.Init;

namespace IQTrace
{
    [System.Serializable]
    public class MonitorOptions : System.ICloneable
    {
        /// <summary>
        /// The path is built by string concatenation with a backslash separator.
        /// </summary>
        public static readonly string userPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\iqTool";
        private static readonly string settingsPath = userPath + "\\monitor_settings.xml";

        public bool IsShowOD { get; set; }

        public bool IsShowPD { get; set; }

        /// <summary>
        /// This throws if the settings file is missing or malformed. The reader is closed either way.
        /// </summary>
        public static MonitorOptions LoadFromXmlFile()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MonitorOptions));
            using TextReader reader = new StreamReader(settingsPath);
            // Elements missing from the file keep the property defaults below, because
            // XmlSerializer constructs the object before setting the elements it finds.
            MonitorOptions newSettings = (MonitorOptions)serializer.Deserialize(reader);

            reader.Close();

            return newSettings;
        }

        #region ICloneable implementation
        public object Clone()
        {
            // This is a shallow copy, but every instance property is a value type, so the clone
            // shares no state with the original.
            return this.MemberwiseClone();
        }
        #endregion

        #region Properties

        public int IdleMessagesNumber { get; set; } = 100;

        public bool IsParseOnRequest { get; set; } = true;

        public bool IsShowCycleTime { get; set; } = true;

        public ulong SegmentSize { get; set; } = 10000;

        #endregion Properties

        public ParseOptions GetParseOptions(RawMessageDirectionTypes type,
            MonitorParserConfiguration parserConfiguration)
        {
            // IsParseOnRequest drives OD parsing and SegmentSize sets the trace segment size; the
            // byte lengths come from parserConfiguration.
            return ParseOptions.Create()
                                .RawMessageDirectionType(type)
                                .ParseOD(IsParseOnRequest)
                                .PDInLengthByte(parserConfiguration.PDInLength)
                                .PDOutLengthByte(parserConfiguration.PDOutLength)
                                .ODLengthBytePreoper(parserConfiguration.ODLengthPreoper)
                                .ODLengthByteOper(parserConfiguration.ODLengthOper)
                                .TraceSegmentSize(SegmentSize);
        }

        public void SaveToXmlFile()
        {
            // Creates the folder if it is missing, then overwrites the settings file with all
            // public read/write properties.
            string directoryPath = Path.GetDirectoryName(settingsPath);

            if(!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(MonitorOptions));
            using TextWriter writer = new StreamWriter(settingsPath);
            serializer.Serialize(writer, this);
            writer.Close();
        }
    }
}
