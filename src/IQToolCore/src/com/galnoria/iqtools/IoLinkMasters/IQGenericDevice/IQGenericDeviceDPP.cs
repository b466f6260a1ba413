using com.galnoria.iqtools.IoLinkMasters.IOLink;

namespace com.galnoria.iqtools.IoLinkMasters.IQGenericDevice
{
    /// <summary>
    /// Direct parameter page 1 of the device, as the interface device plays it toward a master.
    /// </summary>
    public class IQGenericDeviceDPP
    {
        public byte MinCycleTime;
        public byte MSequenceCapability;
        public RevisionIdIOL RevisionID;
        public byte PDIn;
        public byte PDOut;
        public ushort VendorID;
        public uint DeviceID;
    }
}
