/*
 * Models one ISDU sub-index entry: its index and sub-index, read, write and limited flags,
 * optional min and max data lengths, and the data bytes. The string properties are what
 * XmlSerializer reads and writes. Each setter parses either 0x-prefixed hex text or decimal text
 * into the underlying number field. DataStr converts to and from Data through the Utils
 * byte-string helpers. PackToBytes lays the fields out in a byte list, UnpackFromBytes reads that
 * layout back, Submit checks the data length against maxLength, and Clone gives a shallow copy for
 * editing.
 */
namespace IQDevice
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using com.galnoria.iqtools.Utils;

    using IQTool.Command;

    [Serializable]
    public class ISDUSubIndex : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Index is never written to XML by this class, because both this field and IndexStr are
        /// XmlIgnore.
        /// </summary>
        [XmlIgnore]
        public ushort Index = 21;
        [XmlIgnore]
        public byte SubIndex;
        /// <summary>
        /// These defaults match the two-byte default Data, so a fresh instance passes the equality
        /// check in Submit.
        /// </summary>
        private byte maxLength = 2;
        private byte minLength = 0;
        [XmlAttribute]
        public bool IsRead = true;
        [XmlAttribute]
        public bool IsWrite = true;
        [XmlAttribute]
        public bool IsLimited = false;
        /// <summary>
        /// Set by ISDUWindow for each dialog and not serialized.
        /// </summary>
        [XmlIgnore]
        public ISDUAction Action = ISDUAction.AddNew;

        [XmlIgnore]
        public string IndexStr
        {
            get 
            {
                // Gives four lowercase hex digits, e.g. Index 21 gives "0x0015".
                return string.Format("0x{0:x4}", this.Index);
            }

            set
            {
                // Only a lowercase "0x" prefix selects hex, and any other text is parsed as
                // decimal. So "0X15" throws FormatException, and a value above 65535 throws
                // OverflowException.
                if (value.StartsWith("0x"))
                {
                    value = value.Remove(0, 2);
                    this.Index = UInt16.Parse(value, System.Globalization.NumberStyles.HexNumber);  
                }
                else
                {
                    this.Index = UInt16.Parse(value);
                }

            }
        }

        [XmlAttribute("SubIndex")]
        public string SubIndexStr
        {
            get
            {
                // Gives two lowercase hex digits, e.g. SubIndex 10 gives "0x0a".
                return string.Format("0x{0:x2}", this.SubIndex);
            }

            set
            {
                if (value.StartsWith("0x"))
                {
                    value = value.Remove(0, 2);
                    this.SubIndex = Byte.Parse(value, System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    this.SubIndex = Byte.Parse(value);
                }
            }
        }

        [XmlAttribute]
        public string MinLength
        { 
            get
            {
                // Always written back in decimal, even when it was read as hex, e.g. "0x10" is
                // saved again as "16".
                return string.Format("{0}", this.minLength);
            }

            set
            {
                if (value.StartsWith("0x"))
                {
                    value = value.Remove(0, 2);
                    this.minLength = Byte.Parse(value, System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    this.minLength = Byte.Parse(value);
                }
            }
        }

        [XmlAttribute]
        public string MaxLength
        {
            get
            {
                return string.Format("{0}", this.maxLength);
            }
            set
            {
                if (value.StartsWith("0x"))
                {
                    value = value.Remove(0, 2);
                    this.maxLength = Byte.Parse(value, System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    this.maxLength = Byte.Parse(value);
                }
            }
        }

        /// <summary>
        /// Property wrappers over the public IsRead and IsWrite fields; WPF data binding works on
        /// properties, not on fields.
        /// </summary>
        [XmlIgnore]
        public bool isRead
        {
            get
            {
                return this.IsRead;
            }

            set
            {
                this.IsRead = value;
            }
        }

        [XmlIgnore]
        public bool isWrite
        {
            get 
            {
                return this.IsWrite;
            }

            set
            {
                this.IsWrite = value;
            }
        }

        /// <summary>
        /// The default payload is 0x12 0x34, and only DataStr carries it to and from XML.
        /// </summary>
        [XmlIgnore]
        public List<byte> Data = new List<byte>() { 0x12, 0x34 };

        [XmlElement("DataStr")]
        public string DataStr
        {

            get
            {
               return Utils.getByteStringFromByteArray(Data);
            }

            set
            {
                // Assigns a new reference to Data instead of changing the items of the existing
                // list.
                Data = Utils.parseByteStringToByteArray(value);
            }
        }


        [XmlIgnore]
        public bool IsViewModeAddNew
        {
            get
            {
                return this.Action == ISDUAction.AddNew;
            }
        }

        public override string ToString()
        {
            return SubIndexStr + " - " + DataStr;
        }

         public event PropertyChangedEventHandler PropertyChanged;  
         protected void OnPropertyChanged(string name)  
         {  
             // The delegate is copied first, so an unsubscribe between the null check and the call
             // cannot leave it null.
             PropertyChangedEventHandler handler = PropertyChanged;  
             if (handler != null)  
             {  
                 handler(this, new PropertyChangedEventArgs(name));  
             }  
         }
         
        public void SetValue(List<byte> val)
        {
            this.Data = val;
        }

        public List<byte> GetValue()
        {
            return this.Data;
        }

        public List<byte> PackToBytes()
        {
            List<byte> res = new List<byte>();
            // The index goes high byte first. Example: Index 21, SubIndex 0, read and write set,
            // not limited, data 12 34 packs as 00 15 00 00 56 02 12 34.
            res.Add((byte)((Index >> 8) & 0xFF));
            res.Add((byte)((Index) & 0xFF));
            res.Add(SubIndex);
            res.Add(0x00);
            // 0x50 is always present; bit 3 holds IsLimited, bit 2 IsWrite and bit 1 IsRead, the
            // same shifts UnpackFromBytes reads.
            res.Add((byte)(0x50 | (IsLimited ? 0x08 : 0x00) | (IsWrite ? 0x04 : 0x00) | (IsRead ? 0x02 : 0x00)));
            if (IsLimited)
            {
                res.Add(minLength);
                res.Add(maxLength);
            }
            // The length takes one byte, and Submit's 232-byte cap keeps a checked entry within
            // it.
            res.Add((byte)Data.Count);

            res.AddRange(Data);

            return res;
        }


        /// <summary>
        /// The reverse of PackToBytes: the data length is at offset 5, or at 7 after the min and
        /// max length when IsLimited. Byte 3 is not read back. Example: 00 15 gives Index 21.
        /// </summary>
        public void UnpackFromBytes(List<byte> bytes)
        {
            this.Index = (UInt16)(bytes[0] * 0x100 + bytes[1]);
            this.SubIndex = bytes[2];
            this.IsLimited = ((bytes[4] >> 3) & 0x01) == 0x01;
            this.IsWrite = ((bytes[4] >> 2) & 0x01) == 0x01;
            this.IsRead = ((bytes[4] >> 1) & 0x01) == 0x01;
            int lengthAt = 5;
            if (this.IsLimited)
            {
                this.minLength = bytes[5];
                this.maxLength = bytes[6];
                lengthAt = 7;
            }
            this.Data = new List<byte>(bytes.GetRange(lengthAt + 1, bytes[lengthAt]));
        }

        public void Submit()
        {
            // Data must be 232 bytes or fewer and must equal maxLength exactly. With maxLength 2,
            // both one byte and three bytes throw.
            if (Data.Count > 232)
            {
                throw new IQException("Subindex data length can not be longer than 232 bytes");
            }

            if (Data.Count != maxLength)
            {
                throw new IQException("Subindex data length can not be longer than " + maxLength + " bytes");
            }
        }

        public object Clone()
        {
            // Shallow copy: the clone shares the original's Data list object until one of them
            // assigns Data.
            return this.MemberwiseClone();
        }

    }
}
