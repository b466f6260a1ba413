/*
 * Holds one editable device parameter set as packed bytes (MinCycleTime, MseqCapability, PDIn,
 * PDOut), and the boolean and numeric properties read and write single bit fields of those bytes
 * through masks. Process data lengths are entered in PDInLength and PDOutLength together with a
 * unit bit, and they stay unpacked until Submit checks them and writes them into the low bits of
 * PDIn and PDOut. Submit then works out the operate-mode on-request code from the revision and the
 * sizes and stores it in bits 1 to 3 of MseqCapability. Download copies the packed bytes, the
 * revision and both IDs into a new IQGenericDeviceDPP, so length edits reach it only after Submit
 * has run.
 */
using com.galnoria.iqtools.IoLinkMasters;
using com.galnoria.iqtools.IoLinkMasters.IOLink;
using com.galnoria.iqtools.IoLinkMasters.IQGenericDevice;

using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IQDevice
{
    [Serializable]
    public class DeviceConfigurationViewModel : INotifyPropertyChanged, ICloneable
    {
        [XmlIgnore]
        public readonly double[] ByteTransferTimeMs = new double[] { 2.5, 0.3125, 0.052083333333333336 };

        /// <summary>
        /// The four on-request data sizes, the same ones that ODSizePreoperate and the non-1.0
        /// branch of Submit accept.
        /// </summary>
        public readonly Int32[] ODSizes = new Int32[] { 1, 2, 8, 32 };

        private uint deviceID;
        private double minCycleTimeAdd;
        private byte MstCycleTime;
        private UInt16 vendorID;
        /// <summary>
        /// Milliseconds per step of the MinCycleTimeMult multiplier, used only to build
        /// MinCycleTimeStr.
        /// </summary>
        private double minCycleTimeBase = 0.1;
        private RevisionIdIOL revID = RevisionIdIOL.Rev1_1;

        [XmlElement]
        [XmlIgnore]
        public byte MinCycleTime = 0x0A;
        [XmlIgnore]
        public byte MseqCapability = 0x01;
        [XmlElement]
        public Int32 ODSizeOperate = 1;
        [XmlIgnore]
        public byte PDIn = 0x10;
        [XmlElement]
        public byte PDInLength = 0x10;
        [XmlIgnore]
        public byte PDOut = 0x10;
        [XmlElement]
        public byte PDOutLength = 0x10;

        public DeviceConfigurationViewModel() { }
        [XmlElement]
        public uint DeviceID
        {
            get { return deviceID; }
            set
            {
                // Only 24-bit values are stored: 16777215 (0xFFFFFF) is still accepted and
                // anything larger throws, leaving the old ID in place.
                if (value > 16777215)
                {
                    throw (new IQException("Device ID must be less than 16777215"));
                }
                deviceID = value;
            }
        }
        [XmlElement]
        public UInt16 functionID
        {
            get { return 0; }
            set
            {
                if (value != 0)
                {
                    throw (new IQException("Function ID can be only null"));
                }
            }
        }
        [XmlElement]
        public bool ISDUSupport
        {
            // The setter changes only bit 0, so the size codes held in the other bits of
            // MseqCapability survive.
            get { return (MseqCapability & 1) == 1; }
            set
            {
                if (value)
                {
                    MseqCapability = (byte)(MseqCapability | 1);
                }
                else
                {
                    MseqCapability = (byte)(MseqCapability & 254);
                }
            }
        }
        [XmlElement]
        public bool IsPDInLengthBytes
        {
            // The setter changes only bit 7, so the SIO bit and the length code in PDIn are kept.
            get { return (PDIn & 128) == 128; }
            set
            {
                if (value)
                {
                    PDIn = (byte)(PDIn | 128);
                }
                else
                {
                    PDIn = (byte)((PDIn & 127));
                }
            }
        }
        [XmlElement]
        public bool IsPDOutLengthBytes
        {
            get { return (PDOut & 128) == 128; }
            set
            {
                if (value)
                {
                    PDOut = (byte)(PDOut | 128);
                }
                else
                {
                    PDOut = (byte)((PDOut & 127));
                }
            }
        }
        [XmlElement]
        public byte MinCycleTimeMult
        {
            // The setter rejects values above 63, clears the low six bits with 192 and ORs in the
            // new value; for example, 0x4A set to 5 becomes 0x45. It then raises MinCycleTimeStr
            // because that text depends on the multiplier.
            get { return (byte)((MinCycleTime & 63)); }
            set
            {

                if (value > 63)
                {
                    throw (new IQException("Min cycle time multiplier can not be more than 63"));
                }
                MinCycleTime = (byte)(MinCycleTime & 192);
                MinCycleTime = (byte)(MinCycleTime | value);
                this.OnPropertyChanged("MinCycleTimeStr");

            }
        }
        [XmlIgnore]
        public string MinCycleTimeStr
        {
            get
            {
                // Adds minCycleTimeAdd, which starts at 0, to the multiplier times 0.1; with a
                // multiplier of 10 the result is " + 0 ms = 1 ms".
                return (" + " + minCycleTimeAdd + " ms = " + ((minCycleTimeBase * MinCycleTimeMult) + minCycleTimeAdd) + " ms");
            }
        }
        [XmlIgnore]
        public string MstCycleTimeStr
        {
            get
            {
                double cycleTimeBase = 0.1;
                double cycleTimeAdd = 0.0;
                // Ignores the top two bits of MstCycleTime and scales the low six by 0.1 ms; for
                // example, 0x0A gives "1 ms".
                return ((cycleTimeBase * (MstCycleTime & 63)) + cycleTimeAdd) + " ms";
            }
        }

        [XmlIgnore]
        public Int32 odSizeOperate { get { return ODSizeOperate; } set { ODSizeOperate = value; } }

        [XmlElement]
        public Int32 ODSizePreoperate
        {
            get
            {
                // Mask 48 keeps bits 4 and 5, whose four possible values map to sizes 1, 2, 8 and
                // 32.
                switch ((byte)(MseqCapability & 48))
                {
                    case 0:
                        return 1;
                    case 16:
                        return 2;
                    case 32:
                        return 8;
                    case 48:
                        return 32;
                }
                return 0;
            }
            set
            {
                // Bits 4 and 5 are cleared before the switch, so size 1 needs no OR; an invalid
                // value throws after this clear, which leaves the size reading as 1.
                MseqCapability = (byte)(MseqCapability & 207);
                switch (value)
                {
                    case 1:
                        break;
                    case 2:
                        MseqCapability = (byte)(MseqCapability | 16);
                        break;
                    case 8:
                        MseqCapability = (byte)(MseqCapability | 32);
                        break;
                    case 32:
                        MseqCapability = (byte)(MseqCapability | 48);
                        break;
                    default:
                        throw (new IQException("On-request data size can be only 1, 2, 8, 32"));

                }
            }
        }
        [XmlIgnore]
        public byte pdInLength { get { return PDInLength; } set { PDInLength = value; } }

        [XmlIgnore]
        public byte PDInLengthBytes
        {
            get
            {
                // In bits mode the size is rounded up to whole bytes: 0 bits is 0 bytes, up to 8
                // bits is 1 byte and 9 to 16 bits is 2.
                if (!IsPDInLengthBytes)
                {
                    if (PDInLength == 0)
                    {
                        return 0;
                    }
                    if (PDInLength <= 8)
                    {
                        return 1;
                    }
                    else
                    {
                        return 2;
                    }
                }
                return PDInLength;
            }
        }
        [XmlIgnore]
        public PDLenUnit PDInLengthUnit
        {
            get
            {
                if (!IsPDInLengthBytes)
                {
                    return PDLenUnit.Bits;
                }
                else
                {
                    return PDLenUnit.Bytes;
                }
            }
            set
            {
                IsPDInLengthBytes = (value == PDLenUnit.Bytes);
            }
        }
        [XmlIgnore]
        public byte pdOutLength { get { return PDOutLength; } set { PDOutLength = value; } }

        [XmlIgnore]
        public byte PDOutLengthBytes
        {
            get
            {
                if (!IsPDOutLengthBytes)
                {
                    if (PDOutLength == 0)
                    {
                        return 0;
                    }
                    if (PDOutLength <= 8)
                    {
                        return 1;
                    }
                    else
                    {
                        return 2;
                    }
                }
                return PDOutLength;
            }
        }
        [XmlIgnore]
        public PDLenUnit PDOutLengthUnit
        {
            get
            {
                if (!IsPDOutLengthBytes)
                {
                    return PDLenUnit.Bits;
                }
                else
                {
                    return PDLenUnit.Bytes;
                }
            }
            set
            {
                IsPDOutLengthBytes = value == PDLenUnit.Bytes;
            }
        }
        [XmlElement]
        public RevisionIdIOL RevisionID
        {
            get { return revID; }
            set
            {
                revID = value;
            }
        }
        [XmlElement]
        public bool SIOSupport
        {
            // Bit 6 of PDIn. Submit rewrites only the length bits, so this bit is kept.
            get { return (PDIn & 64) == 64; }
            set
            {
                if (value)
                {
                    PDIn = (byte)(PDIn | 64);
                }
                else
                {
                    PDIn = (byte)(PDIn & 191);
                }
            }
        }
        [XmlElement]
        public UInt16 VendorID
        {
            get { return vendorID; }
            set
            {
                vendorID = value;
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone shares both array instances and starts
        /// with the same PropertyChanged subscribers.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Submit is not called here, so the result shows the packed bytes from the last Submit
        /// plus any bit edits made directly since then; ODSizeOperate reaches it only through bits
        /// 1 to 3 of MseqCapability.
        /// </summary>
        public IQGenericDeviceDPP Download()
        {
            IQGenericDeviceDPP iQGenericDeviceDPP= new IQGenericDeviceDPP();

            iQGenericDeviceDPP.MinCycleTime = MinCycleTime;
            iQGenericDeviceDPP.MSequenceCapability = MseqCapability;
            iQGenericDeviceDPP.RevisionID = revID;
            iQGenericDeviceDPP.PDIn = PDIn;
            iQGenericDeviceDPP.PDOut = PDOut;
            iQGenericDeviceDPP.VendorID = vendorID;
            iQGenericDeviceDPP.DeviceID = deviceID;
            return iQGenericDeviceDPP;
        }
        /// <summary>
        /// The steps run in order and any throw leaves the earlier writes to PDIn, PDOut and the
        /// lengths in place. Lengths are normalized first because the revision 1.0 check relies on
        /// the unit bits they leave.
        /// </summary>
        public void Submit()
        {
            // A length of 1 or 2 entered in bytes is turned into 8 or 16 bits, because bytes mode
            // below accepts only 3 to 32; for example, 2 bytes becomes bits mode with length 16.
            if (IsPDInLengthBytes)
            {
                if ((PDInLength == 2) || (PDInLength == 1))
                {
                    IsPDInLengthBytes = false;
                    PDInLength = (byte)((PDInLength == 2) ? 16 : 8);
                }
            }
            // Checked again because the step above may have just cleared the unit bit.
            if (IsPDInLengthBytes)
            {
                // Zero bytes falls back to bits mode, and the mask with 192 keeps the SIO bit and
                // clears the length code.
                if (PDInLength == 0)
                {
                    IsPDInLengthBytes = false;
                    PDIn = (byte)(PDIn & 192);
                }
                else
                if (PDInLength < 3)
                {
                    throw (new IQException("Process data In length in bytes can not be less than 3 bytes"));
                }
                else
                if (PDInLength > 32)
                {
                    throw (new IQException("Process data In length in bytes can not be more than 32 bytes"));
                }
                else
                {
                    // Bytes mode stores the length minus one, so 32 bytes with SIO clear becomes
                    // 0x80 | 31 = 0x9F.
                    PDIn = (byte)(PDIn & 192);
                    PDIn = (byte)(PDIn | ((byte)(PDInLength - 1)));
                }
            }
            else
            {
                // Bits mode stores the length itself, from 0 to 16; for example, 16 bits gives a
                // low code of 0x10.
                if (PDInLength > 16)
                {
                    throw (new IQException("Process data In length in bits can not be more than 16 bits"));
                }
                PDIn = (byte)(PDIn & 192);
                PDIn = (byte)(PDIn | PDInLength);
            }
            if (IsPDOutLengthBytes)
            {
                if (PDOutLength == 2 || PDOutLength == 1)
                {
                    IsPDOutLengthBytes = false;
                    PDOutLength = (byte)((PDOutLength == 2) ? 16 : 8);
                }
            }
            if (IsPDOutLengthBytes)
            {
                // Unlike the In side, zero bytes out clears the whole byte, including bits 6 and
                // 7.
                if (PDOutLength == 0)
                {
                    IsPDOutLengthBytes = false;
                    PDOut = 0;
                }
                else
                if (PDOutLength < 3)
                {
                    throw (new IQException("Process data Out length in bytes can not be less than 3 bytes"));
                }
                else
                if (PDOutLength > 32)
                {

                    throw (new IQException("Process data Out length in bytes can not be more than 32 bytes"));
                }
                else
                {
                    PDOut = (byte)(PDOut & 192);
                    PDOut = (byte)(PDOut | ((byte)(PDOutLength - 1)));
                }

            }
            else
            {
                if (PDOutLength > 16)
                {
                    throw (new IQException("Process data Out length in bits can not be more than 16 bits"));
                }
                PDOut = (byte)(PDOut & 192);
                PDOut = (byte)(PDOut | PDOutLength);
            }

            byte OD;
            // Revision 1.0 allows only codes 0 and 1. When either side has a length, byte units on
            // either side (now 3 to 32 bytes) require size 2, and otherwise size 1 is required.
            // With both lengths at zero, both 1 and 2 are accepted.
            if (RevisionID.Equals(RevisionIdIOL.Rev1_0))
            {
                OD = 0;
                if ((ODSizeOperate == 1) || (ODSizeOperate == 2))
                {
                    if (ODSizeOperate == 2)
                        OD = 1;
                    if ((PDInLength != 0) || (PDOutLength != 0))
                    {
                        if (((PDInLength != 0) && IsPDInLengthBytes) ||
                            ((PDOutLength != 0) && IsPDOutLengthBytes))
                        {
                            if (ODSizeOperate != 2)
                                throw (new IQException("OD size in operate can be only 2 for revision 1.0, if PD In or Out size more than 2 bytes (interleave mode)"));
                        }
                        else
                        {
                            if (ODSizeOperate != 1)
                                throw (new IQException("OD size in operate can be only 1 for revision 1.0, if PD In and Out size less than 3 bytes"));
                        }
                    }
                }
                else
                {
                    throw (new IQException("OD size in operate can be only 1 or 2 for revision 1.0"));
                }
            }
            else
            {
                // For other revisions, size 1 gives code 4 if either side is over 2 bytes and 0
                // otherwise. Size 2 gives code 1 when there is no process data and 5 otherwise, so
                // PDIn at 16 bits (2 bytes) with no PDOut gives 5.
                switch (ODSizeOperate)
                {
                    case 1:
                        OD = ((PDInLengthBytes > 2) || (PDOutLengthBytes > 2)) ? (byte)0x04 : (byte)0x00;
                        break;
                    case 2:
                        OD = ((PDInLengthBytes == 0) && (PDOutLengthBytes == 0)) ? (byte)0x01 : (byte)0x05;
                        break;
                    case 8:
                        OD = 0x06;
                        break;
                    case 32:
                        OD = 0x07;
                        break;
                    default:
                        throw (new IQException("On-request data size can be only 1, 2, 8, 32"));
                }
            }
            // Mask 241 clears bits 1 to 3 and the code is shifted into them; for example, code 5
            // gives 0x0A, so a MseqCapability of 0x01 becomes 0x0B.
            MseqCapability = (byte)(MseqCapability & 241);
            MseqCapability = (byte)(MseqCapability | ((byte)((OD << 1) & 14)));
        }
        public void Upload()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
