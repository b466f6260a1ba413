namespace com.galnoria.iqtools.IoLink.Model
{
    /// <summary>
    /// OUTPUT is a master write, INPUT a master read; BOTH is the search's "any".
    /// </summary>
    public enum MessageDirection
    {
        OUTPUT,
        INPUT,
        BOTH,
    }

    /// <summary>
    /// Communication channel, in the order of its code in the MC octet; BOTH is the search's "any".
    /// </summary>
    public enum MessageChannel
    {
        PROCESS,
        PAGE,
        DIAGNOSIS,
        ISDU,
        BOTH,
    }

    public enum MSeqType
    {
        TYPE_0,
        TYPE_1,
        TYPE_2,
        UNKNOWN,
    }

    /// <summary>
    /// IL_MT_UNKNOWN marks a record that could not be read, and is the search's "any".
    /// </summary>
    public enum MesType
    {
        IL_MT_MSEQ,
        IL_MT_UNKNOWN,
    }

    public enum ISDUReqType
    {
        READ,
        WRITE,
        BOTH,
    }

    public enum EventMode
    {
        SINGLE_SHOT,
        DISAPPEARS,
        APPEARS,
        UNKNOWN,
    }

    public enum EventType
    {
        NOTIFICATION,
        WARNING,
        ERROR,
        UNKNOWN,
    }

    public enum EventSource
    {
        DEVICE,
        MASTER,
        UNKNOWN,
    }

    public enum EventInstance
    {
        APPLICATION,
        UNKNOWN,
    }
}
