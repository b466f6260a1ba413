using System.Collections.Generic;

namespace com.galnoria.iqtools.IoLinkMasters.IOLink
{
    public enum RevisionIdIOL
    {
        Rev1_0,
        Rev1_1,
    }

    /// <summary>
    /// Unit of a process data length.
    /// </summary>
    public enum PDLenUnit
    {
        Bits,
        Bytes,
    }

    /// <summary>
    /// State of the IO-Link device toward its master, in start-up order.
    /// </summary>
    public enum IOLDeviceState
    {
        INACTIVE,
        STARTUP,
        PREOPERATE,
        OPERATE,
    }

    public static class IOLDeviceStateExtensions
    {
        /// <summary>
        /// True once the master has woken the device up: STARTUP, PREOPERATE and OPERATE.
        /// </summary>
        public static bool IsCommunicatingState(this IOLDeviceState state)
        {
            return state != IOLDeviceState.INACTIVE;
        }
    }

    public enum IOLEventType
    {
        NOTIFICATION,
        WARNING,
        ERROR,
    }

    public enum IOLEventMode
    {
        SINGLE_SHOT,
        DISAPPEARS,
        APPEARS,
    }

    /// <summary>
    /// A diagnosis event that the device reports to its master.
    /// </summary>
    public class IOLEvent
    {
        public IOLEventType Type;
        public IOLEventMode Mode;
        public List<byte> Code;

        public IOLEvent(IOLEventType type, IOLEventMode mode, List<byte> code)
        {
            Type = type;
            Mode = mode;
            Code = code;
        }
    }
}
