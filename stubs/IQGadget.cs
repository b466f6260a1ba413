// Stand-in for the IQGadget interface device, which plays an IO-Link device toward a master.
// No hardware is reached: it keeps what it is given and reports the start-up a master would run.
using System;
using System.Collections.Generic;
using com.galnoria.iqtools.IoLinkMasters.IOLink;
using com.galnoria.iqtools.IoLinkMasters.IQGenericDevice;

namespace com.galnoria.iqtools.IoLinkMasters.Gadget
{
    public class IQGadget
    {
#pragma warning disable CS0067 // the events a real device raises on its own are never raised here
        public event Action<ushort, string> ErrorResponse;
        public event Action ComLost;
        public event Action<IOLDeviceState, IOLDeviceState> IOLStateChanged;
        public event Action IOLEventSent;
        public event Action PDInChanged;
        public event Action PDInValidChanged;
        public event Action PDOutChanged;
        public event Action PDOutValidChanged;
        public event Action DisposeMode;
#pragma warning restore CS0067

        public IQGenericDeviceDPP DPP { get; private set; }

        /// <summary>
        /// ISDU entries as packed by ISDUSubIndex.PackToBytes, in the order they came.
        /// </summary>
        public List<List<byte>> ISDUEntries { get; } = new List<List<byte>>();

        public void Download(IQGenericDeviceDPP dpp)
        {
            DPP = dpp;
            ISDUEntries.Clear();
            IOLStateChanged?.Invoke(IOLDeviceState.INACTIVE, IOLDeviceState.STARTUP);
            IOLStateChanged?.Invoke(IOLDeviceState.STARTUP, IOLDeviceState.PREOPERATE);
            IOLStateChanged?.Invoke(IOLDeviceState.PREOPERATE, IOLDeviceState.OPERATE);
        }

        public void DownloadISDU(List<byte> entry)
        {
            ISDUEntries.Add(entry);
        }

        public void SendEvent(IOLEvent iolEvent)
        {
            IOLEventSent?.Invoke();
        }
    }
}
