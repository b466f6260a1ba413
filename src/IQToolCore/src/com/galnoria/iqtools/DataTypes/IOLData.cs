using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace com.galnoria.iqtools.DataTypes
{
    /// <summary>
    /// A byte buffer with its text form. Only the text form is written to XML.
    /// </summary>
    [Serializable]
    public class IOLData : INotifyPropertyChanged
    {
        [XmlIgnore]
        public List<byte> HexArrData = new List<byte>();
        [XmlAttribute("Type")]
        public IOLDataType Type = IOLDataType.BYTE_ARRAY;
        [XmlAttribute("IsReadonly")]
        public bool IsReadonly { get; set; }

        [XmlAttribute("Data")]
        public string StringData
        {
            get => ByteListToString(HexArrData, Type);
            set
            {
                HexArrData = StringToByteList(value, Type);
                OnChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Tells bound views that HexArrData was changed in place.
        /// </summary>
        public void OnChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StringData)));
        }

        /// <summary>
        /// Bytes as two hex digits each, separated by single spaces: {0x12, 0x34} gives "12 34".
        /// </summary>
        public static string ByteListToString(IList<byte> data, IOLDataType type)
        {
            return Utils.Utils.getByteStringFromByteArray(data);
        }

        /// <summary>
        /// The reverse of ByteListToString; text that is not hex bytes throws.
        /// </summary>
        public static List<byte> StringToByteList(string text, IOLDataType type)
        {
            return Utils.Utils.parseByteStringToByteArray(text);
        }
    }
}
