/*
 * xUnit tests for the IQDevice models: the ISDU list and its entries, the configuration view
 * model's packed bytes, and an XML round trip of a whole device. The asserts fix the rules these
 * models keep: sort order, contiguous subindices, length limits, and the bit layout of PDIn, PDOut
 * and MseqCapability. Each test builds its own objects, so the tests share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using com.galnoria.iqtools.IoLinkMasters.IOLink;
using IQDevice;
using Xunit;

namespace IQTool.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// MaxLength is set to the data length in decimal, so the data always fits its limit; for
        /// example, the bytes 0x12, 0x34 give MaxLength "2".
        /// </summary>
        private static ISDUSubIndex Entry(ushort index, byte subIndex, params byte[] data)
        {
            return new ISDUSubIndex { Index = index, SubIndex = subIndex, Data = data.ToList(), MaxLength = data.Length.ToString() };
        }

        /// <summary>
        /// Renders the list as IndexStr:subindices, with indices joined by ';' in the list's own
        /// order, so one string checks both content and sorting; subindices 1 and 2 under 0x20 give
        /// "0x0020:1,2".
        /// </summary>
        private static string Shape(ISDUList list)
        {
            return string.Join(";", list.ISDUIndices.Select(i => i.IndexStr + ":" + string.Join(",", i.ISDUSubIndices.Select(s => s.SubIndex))));
        }

        [Fact]
        public void IsduListAddsEditsAndRemovesEntries()
        {
            ISDUList list = new ISDUList();
            list.AddISDU(Entry(0x30, 0, 0x01));
            list.AddISDU(Entry(0x20, 1, 0x12, 0x34));
            list.AddISDU(Entry(0x20, 2, 0x56));
            // The entries were added as 0x30 and then 0x20, yet they come out sorted by index and
            // then by subindex.
            Assert.Equal("0x0020:1,2;0x0030:0", Shape(list));

            // Edit as ISDUWindow does: submit the changed clone, remove the old entry, add the clone.
            ISDUSubIndex edited = (ISDUSubIndex)list.ISDUIndices[0].ISDUSubIndices[0].Clone();
            edited.DataStr = "AB CD";
            edited.Submit();
            // With true, removing subindex 1 would leave 2 standing alone, the kind of gap the
            // next test shows being refused; false lets the edit pass through that state until the
            // clone is added back.
            list.RemoveISDU(edited.Index, edited.SubIndex, false);
            list.AddISDU(edited);
            Assert.Equal("AB CD", list.ISDUIndices[0].ISDUSubIndices[0].DataStr);

            // Removing the only subindex under 0x30 drops that index as well.
            list.RemoveISDU(0x20, 2, true);
            list.RemoveISDU(0x30, 0, true);
            Assert.Equal("0x0020:1", Shape(list));
            list.RemoveAll();
            Assert.Empty(list.ISDUIndices);
        }

        [Fact]
        public void IsduListRefusesBadEntriesAndRollsBack()
        {
            ISDUList list = new ISDUList();
            list.AddISDU(Entry(0x20, 1, 0x01));
            list.AddISDU(Entry(0x20, 2, 0x02));
            list.AddISDU(Entry(0x20, 3, 0x03));

            // Indices 3 and 0x0C are refused, here with subindex 1.
            Assert.Throws<IQException>(() => list.AddISDU(Entry(3, 1, 0x01)));
            Assert.Throws<IQException>(() => list.AddISDU(Entry(0x0C, 1, 0x01)));
            // Also refused: a duplicate subindex; a gap, where 6 follows 1 to 3 and the message
            // names the first missing one, 0x04; subindex 0 under an index that already has
            // subindices; and a new index whose first subindex is 2.
            Assert.Throws<IQException>(() => list.AddISDU(Entry(0x20, 2, 0x09)));
            Assert.Contains("0x04 is skipped", Assert.Throws<IQException>(() => list.AddISDU(Entry(0x20, 6, 0x06))).Message);
            Assert.Throws<IQException>(() => list.AddISDU(Entry(0x20, 0, 0x00)));
            Assert.Throws<IQException>(() => list.AddISDU(Entry(0x40, 2, 0x02)));
            // Every refused add leaves the list exactly as it was.
            Assert.Equal("0x0020:1,2,3", Shape(list));

            // Removing a middle subindex leaves a gap: the check fails and the entry comes back.
            Assert.Throws<IQException>(() => list.RemoveISDU(0x20, 2, true));
            Assert.Equal("0x0020:1,2,3", Shape(list));
            // Subindex 0 removes the whole index with all its subindices, even though no entry 0
            // was ever added.
            list.RemoveISDU(0x20, 0, true);
            Assert.Empty(list.ISDUIndices);
        }

        [Fact]
        public void SubIndexParsesTextChecksLengthAndPacks()
        {
            ISDUSubIndex entry = new ISDUSubIndex { IndexStr = "0x1a", SubIndexStr = "3", MinLength = "0x01" };
            // Index text is hex with a lowercase 0x prefix, so "0x1a" parses to 26, while the
            // uppercase "0X15" raises a FormatException.
            Assert.Equal(26, entry.Index);
            Assert.Equal(3, entry.SubIndex);
            // Length text is stored in decimal, so "0x01" comes back as "1".
            Assert.Equal("1", entry.MinLength);
            Assert.Throws<FormatException>(() => entry.IndexStr = "0X15");
            // 0x100 is 256, one past the byte maximum of 255.
            Assert.Throws<OverflowException>(() => entry.SubIndexStr = "0x100");

            // Submit succeeds with no data, but three data bytes with the lengths left as set are
            // refused.
            entry.Submit();
            entry.DataStr = "01 02 03";
            Assert.Throws<IQException>(() => entry.Submit());
            entry.Data = new List<byte>(new byte[233]);
            entry.MaxLength = "233";
            // 233 bytes fail even with MaxLength set to 233, and the message names 232 as the
            // limit.
            Assert.Contains("232", Assert.Throws<IQException>(() => entry.Submit()).Message);

            ISDUSubIndex plain = new ISDUSubIndex { Index = 0x15, SubIndex = 1 };
            // The index goes high byte first (0x0015 becomes 0x00, 0x15), followed by the
            // subindex; the remaining bytes are checked only as a whole.
            Assert.Equal(new byte[] { 0x00, 0x15, 0x01, 0x00, 0x56, 0x02, 0x12, 0x34 }, plain.PackToBytes());

            ISDUSubIndex limited = new ISDUSubIndex { Index = 0x0102, SubIndex = 4, IsLimited = true, IsWrite = false, MinLength = "1", MaxLength = "3", DataStr = "AA BB" };
            List<byte> packed = limited.PackToBytes();
            // For 0x0102 the index bytes are 0x01, 0x02, followed by subindex 4; the tail 0x01,
            // 0x03, 0x02, 0xAA, 0xBB matches MinLength 1, MaxLength 3, a count of 2 and the data.
            Assert.Equal(new byte[] { 0x01, 0x02, 0x04, 0x00, 0x5A, 0x01, 0x03, 0x02, 0xAA, 0xBB }, packed);
            ISDUSubIndex unpacked = new ISDUSubIndex();
            unpacked.UnpackFromBytes(packed);
            // Unpacking restores every field, and IsRead reads true although only IsWrite was set.
            Assert.Equal(new object[] { (ushort)0x0102, (byte)4, true, false, true, "1", "3", "AA BB" },
                         new object[] { unpacked.Index, unpacked.SubIndex, unpacked.IsLimited, unpacked.IsWrite, unpacked.IsRead, unpacked.MinLength, unpacked.MaxLength, unpacked.DataStr });
        }

        [Fact]
        public void ConfigurationSubmitPacksLengthsAndOnRequestDataCodes()
        {
            // 32 input bytes pack as 0x9F, which is 0x80 + 31, and 12 output bits pack as 0x0C; OD
            // size 8 with this data gives operate code 6, so (6 << 1) | 1 = 0x0D.
            DeviceConfigurationViewModel config = new DeviceConfigurationViewModel { IsPDInLengthBytes = true, PDInLength = 32, PDOutLength = 12, ODSizeOperate = 8 };
            config.Submit();
            Assert.Equal(0x9F, config.PDIn);
            Assert.Equal(0x0C, config.PDOut);
            Assert.Equal(0x0D, config.MseqCapability);
            var dpp = config.Download();
            // Download carries the same three bytes into the parameter object.
            Assert.Equal(new object[] { (byte)0x9F, (byte)0x0C, (byte)0x0D }, new object[] { dpp.PDIn, dpp.PDOut, dpp.MSequenceCapability });

            // Two bytes become 16 bits, one byte 8 bits; 3 input bytes with OD size 1 give code 4.
            config = new DeviceConfigurationViewModel { IsPDInLengthBytes = true, PDInLength = 3, IsPDOutLengthBytes = true, PDOutLength = 2 };
            config.Submit();
            // 3 input bytes give 0x82 = 0x80 + 2; the 2 output bytes become 16 bits, 0x10, with
            // the bytes flag cleared; code 4 gives (4 << 1) | 1 = 0x09.
            Assert.Equal(new object[] { (byte)0x82, (byte)0x10, false, (byte)16, (byte)0x09 },
                         new object[] { config.PDIn, config.PDOut, config.IsPDOutLengthBytes, config.PDOutLength, config.MseqCapability });
            config.IsPDOutLengthBytes = true;
            config.PDOutLength = 1;
            config.ODSizeOperate = 32;
            config.Submit();
            // One output byte becomes 8 bits; OD size 32 gives code 7 (0x0F), and OD size 2 just
            // below gives code 5 (0x0B).
            Assert.Equal(new object[] { (byte)8, (byte)0x0F }, new object[] { config.PDOut, config.MseqCapability });
            config.ODSizeOperate = 2;
            config.Submit();
            Assert.Equal(0x0B, config.MseqCapability);

            config.IsPDInLengthBytes = true;
            config.PDInLength = 0;
            config.Submit();
            // A zero length in bytes becomes 0, with the bytes flag cleared.
            Assert.Equal(new object[] { (byte)0, false }, new object[] { config.PDIn, config.IsPDInLengthBytes });

            config.PDInLength = 17;
            // Bits stop at 16 and bytes at 32, so 17 bits and 33 bytes throw; OD size 3, a
            // DeviceID of 2^24 and a MinCycleTimeMult of 64 throw as well.
            Assert.Throws<IQException>(() => config.Submit());
            config.IsPDInLengthBytes = true;
            config.PDInLength = 33;
            Assert.Throws<IQException>(() => config.Submit());
            config.PDInLength = 4;
            config.ODSizeOperate = 3;
            Assert.Throws<IQException>(() => config.Submit());
            Assert.Throws<IQException>(() => config.DeviceID = 16777216);
            Assert.Throws<IQException>(() => config.MinCycleTimeMult = 64);

            // Without process data, OD size 2 is code 1 (0x02 in the capability byte).
            config = new DeviceConfigurationViewModel { PDInLength = 0, PDOutLength = 0, ODSizeOperate = 2 };
            config.Submit();
            Assert.Equal(0x03, config.MseqCapability);

            // Revision 1.0: more than 2 bytes of process data need OD size 2 (interleave, code 1), up
            // to 2 bytes need size 1 (code 0), and sizes 8 and 32 do not exist.
            config = new DeviceConfigurationViewModel { RevisionID = RevisionIdIOL.Rev1_0, IsPDInLengthBytes = true, PDInLength = 4, ODSizeOperate = 2 };
            config.Submit();
            Assert.Equal(0x03, config.MseqCapability);
            config.ODSizeOperate = 1;
            Assert.Throws<IQException>(() => config.Submit());
            config = new DeviceConfigurationViewModel { RevisionID = RevisionIdIOL.Rev1_0, ODSizeOperate = 2 };
            Assert.Throws<IQException>(() => config.Submit());
            config.ODSizeOperate = 8;
            Assert.Throws<IQException>(() => config.Submit());
            config.ODSizeOperate = 1;
            config.Submit();
            // OD size 1 without process data is code 0, which leaves only bit 0 set.
            Assert.Equal(0x01, config.MseqCapability);
        }

        [Fact]
        public void PreoperateSizeIsCodedInBitsFourAndFive()
        {
            DeviceConfigurationViewModel config = new DeviceConfigurationViewModel();
            config.ODSizePreoperate = 32;
            // The preoperate size sits in bits 4 and 5: 32 is coded as 3 (0x30) and 8 as 2 (0x20),
            // while bit 0 stays 1.
            Assert.Equal(0x31, config.MseqCapability);
            config.ODSizePreoperate = 8;
            Assert.Equal(new object[] { (byte)0x21, 8 }, new object[] { config.MseqCapability, config.ODSizePreoperate });
            // The unsupported size 4 throws and leaves the size at 1, not at the 8 set just
            // before.
            Assert.Throws<IQException>(() => config.ODSizePreoperate = 4);
            Assert.Equal(1, config.ODSizePreoperate);
        }

        [Fact]
        public void DeviceModelWrittenToXmlAndReadBackKeepsConfigurationIsduAndEvent()
        {
            IQDeviceViewModel model = new IQDeviceViewModel();
            DeviceConfigurationViewModel config = model.DeviceConfigurationViewModel;
            config.DeviceID = 0x123456;
            config.VendorID = 0x0310;
            config.RevisionID = RevisionIdIOL.Rev1_0;
            config.ISDUSupport = false;
            config.SIOSupport = true;
            config.MinCycleTimeMult = 20;
            config.IsPDInLengthBytes = true;
            config.PDInLength = 4;
            config.PDOutLength = 12;
            config.ODSizePreoperate = 8;
            config.ODSizeOperate = 2;
            model.ISDUList.AddISDU(Entry(0x40, 1, 0xAB));
            model.ISDUList.AddISDU(Entry(0x15, 0, 0x12, 0x34));
            model.EventType = IOLEventType.WARNING;
            model.EventMode = IOLEventMode.APPEARS;
            model.EventCode.StringData = "18 00";
            model.Submit();

            // The round trip runs through XmlSerializer in memory, and Submit is called on the
            // loaded model, just as it was on the original.
            XmlSerializer serializer = new XmlSerializer(typeof(IQDeviceViewModel));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, model);
            IQDeviceViewModel loaded = (IQDeviceViewModel)serializer.Deserialize(new StringReader(writer.ToString()));
            loaded.Submit();

            DeviceConfigurationViewModel back = loaded.DeviceConfigurationViewModel;
            Assert.Equal(new object[] { (uint)0x123456, (ushort)0x0310, RevisionIdIOL.Rev1_0, false, true, (byte)20, 8, 2 },
                         new object[] { back.DeviceID, back.VendorID, back.RevisionID, back.ISDUSupport, back.SIOSupport, back.MinCycleTimeMult, back.ODSizePreoperate, back.ODSizeOperate });
            // The packed values are compared with the original's rather than with literals, so any
            // change to their coding must still survive the round trip.
            Assert.Equal(new object[] { config.PDIn, config.PDOut, config.MseqCapability, config.MinCycleTime },
                         new object[] { back.PDIn, back.PDOut, back.MseqCapability, back.MinCycleTime });
            // 0x15 was added second yet comes first, so the loaded list is still sorted.
            Assert.Equal("0x0015:0;0x0040:1", Shape(loaded.ISDUList));
            ISDUSubIndex entry = loaded.ISDUList.ISDUIndices[1].ISDUSubIndices[0];
            Assert.Equal(new object[] { (ushort)0x40, "AB" }, new object[] { entry.Index, entry.DataStr });
            Assert.Equal(new object[] { IOLEventType.WARNING, IOLEventMode.APPEARS, "18 00" },
                         new object[] { loaded.EventType, loaded.EventMode, loaded.EventCode.StringData });
        }
    }
}
