namespace com.galnoria.iqtools.DataTypes.Configurations.Monitor
{
    /// <summary>
    /// Lengths in bytes that the parser needs to split a raw M-sequence.
    /// </summary>
    public class MonitorParserConfiguration
    {
        public int PDInLength { get; set; }
        public int PDOutLength { get; set; }
        public int ODLengthPreoper { get; set; }
        public int ODLengthOper { get; set; }
    }
}
