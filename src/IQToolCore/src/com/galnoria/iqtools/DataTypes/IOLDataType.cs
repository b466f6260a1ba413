namespace com.galnoria.iqtools.DataTypes
{
    /// <summary>
    /// How the bytes of an IOLData are shown as text.
    /// </summary>
    public enum IOLDataType
    {
        BYTE_ARRAY,
    }
}
