namespace com.galnoria.iqtools.Configuration
{
    public class MonitorSettings
    {
        /// <summary>
        /// Folder of the captured traces; empty means a Traces folder under the user's
        /// application data folder.
        /// </summary>
        public string TracePathFolder { get; set; } = "";

        /// <summary>
        /// Whether the process data of a capture is also written to pd.txt.
        /// </summary>
        public bool SavePd2File { get; set; }
    }
}
