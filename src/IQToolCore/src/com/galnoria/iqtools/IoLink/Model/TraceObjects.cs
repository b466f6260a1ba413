using UtilsClass = com.galnoria.iqtools.Utils.Utils;

namespace com.galnoria.iqtools.IoLink.Model
{
    /// <summary>
    /// One item of a parsed trace; the timestamp is in microseconds.
    /// </summary>
    public abstract class TraceObject
    {
        public ulong Timestamp { get; set; }

        public bool IsError { get; set; }

        protected string TimeText => UtilsClass.TimeToShowVal(Timestamp);
    }

    /// <summary>
    /// One M-sequence. The byte fields are hex text, null when the sequence does not carry them.
    /// </summary>
    public class TraceMessage : TraceObject
    {
        public MesType type { get; set; } = MesType.IL_MT_UNKNOWN;
        public MessageDirection dir { get; set; } = MessageDirection.BOTH;
        public MessageChannel ch { get; set; } = MessageChannel.BOTH;
        public MSeqType mseqType { get; set; } = MSeqType.UNKNOWN;
        public byte Address { get; set; }
        public bool eventFlag { get; set; }
        public bool pdInvalid { get; set; }
        public string PDOutput { get; set; }
        public string PDInput { get; set; }
        public string OnRequestData { get; set; }

        /// <summary>
        /// The record's bytes when it could not be read as an M-sequence.
        /// </summary>
        public string RawData { get; set; }

        public override string ToString()
        {
            if (type == MesType.IL_MT_UNKNOWN)
                return TimeText + " UNKNOWN " + RawData;
            return TimeText + " " + dir + " " + ch + string.Format(" 0x{0:x2} ", Address) + mseqType
                + (PDOutput != null ? " PD out: " + PDOutput : "")
                + " OD: " + OnRequestData
                + (PDInput != null ? " PD in: " + PDInput : "")
                + (eventFlag ? " EVENT" : "")
                + (pdInvalid ? " PD INVALID" : "");
        }
    }

    /// <summary>
    /// A complete ISDU transfer: the request and the device's response.
    /// </summary>
    public class TraceISDU : TraceObject
    {
        public ISDUReqType ReqType { get; set; }
        public string Index { get; set; }
        public string SubIndex { get; set; }
        public string Data { get; set; }
        public string ErrorCode { get; set; } = "";

        public override string ToString()
        {
            return TimeText + " ISDU " + ReqType + " index " + Index + " subindex " + SubIndex + " data: " + Data
                + (IsError ? " error " + ErrorCode : "");
        }
    }

    /// <summary>
    /// A diagnosis event read from the device's event memory.
    /// </summary>
    public class TraceEvent : TraceObject
    {
        public string Code { get; set; }
        public string Qualifier { get; set; }
        public EventMode Mode { get; set; }
        public EventType Type { get; set; }
        public EventSource Source { get; set; }
        public EventInstance Instance { get; set; }

        public override string ToString()
        {
            return TimeText + " Event " + Code + " qualifier " + Qualifier + ": " + Mode + " " + Type + " " + Source + " " + Instance;
        }
    }

    /// <summary>
    /// A part of a capture, kept in its own file.
    /// </summary>
    public class TraceSegment
    {
        public ulong EnterTimestampMicroSec { get; set; }
        public ulong ExitTimestampMicroSec { get; set; }
        public string FilePath { get; set; }
    }
}
