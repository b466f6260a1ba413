namespace com.galnoria.iqtools.IoLink.Parser
{
    /// <summary>
    /// Layout of a raw record: the master's part, then the device's reply.
    /// </summary>
    public enum RawMessageDirectionTypes
    {
        MasterThenDevice,
    }

    /// <summary>
    /// What the parser needs to know about the traced line; set with the fluent calls.
    /// </summary>
    public class ParseOptions
    {
        public RawMessageDirectionTypes DirectionType { get; private set; }
        public bool IsParseOD { get; private set; }
        public int PDInLength { get; private set; }
        public int PDOutLength { get; private set; }
        public int ODLengthPreoper { get; private set; }
        public int ODLengthOper { get; private set; }

        /// <summary>
        /// Records a trace segment holds.
        /// </summary>
        public ulong SegmentSize { get; private set; }

        public static ParseOptions Create()
        {
            return new ParseOptions();
        }

        public ParseOptions RawMessageDirectionType(RawMessageDirectionTypes type)
        {
            DirectionType = type;
            return this;
        }

        public ParseOptions ParseOD(bool isParseOD)
        {
            IsParseOD = isParseOD;
            return this;
        }

        public ParseOptions PDInLengthByte(int length)
        {
            PDInLength = length;
            return this;
        }

        public ParseOptions PDOutLengthByte(int length)
        {
            PDOutLength = length;
            return this;
        }

        public ParseOptions ODLengthBytePreoper(int length)
        {
            ODLengthPreoper = length;
            return this;
        }

        public ParseOptions ODLengthByteOper(int length)
        {
            ODLengthOper = length;
            return this;
        }

        public ParseOptions TraceSegmentSize(ulong size)
        {
            SegmentSize = size;
            return this;
        }
    }
}
