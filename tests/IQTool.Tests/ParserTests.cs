/*
 * Feeds hex records to TraceParser and checks the TraceMessage fields split out of each record,
 * the ISDU and event objects assembled across several records, the unknown type for records that
 * do not fit, and the text round trip of segment files. Objects are assembled only when ParseOD is
 * set. A parser keeps state between Parse calls, so multi-record cases feed one parser in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.galnoria.iqtools.IoLink.Model;
using com.galnoria.iqtools.IoLink.Parser;
using Xunit;
using UtilsClass = com.galnoria.iqtools.Utils.Utils;

namespace IQTool.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Eight-byte timestamp prefix put before the test records; it reads back as Timestamp 100.
        /// </summary>
        private const string Time = "00 00 00 00 00 00 00 64 ";

        private static TraceParser Parser(bool parseOD = true)
        {
            // Helper lengths for the tests below: 2 bytes of input process data, 3 bytes of output
            // process data, and on-request data of 8 bytes before operate and 2 in operate.
            return new TraceParser(ParseOptions.Create().ParseOD(parseOD).PDInLengthByte(2).PDOutLengthByte(3)
                .ODLengthBytePreoper(8).ODLengthByteOper(2));
        }

        /// <summary>
        /// Parses the records in order and gives what they make beside their messages.
        /// </summary>
        private static List<TraceObject> Assembled(TraceParser parser, params string[] records)
        {
            // Skip(1) drops the message that each record gives, leaving only the ISDU or event
            // objects that record completes; the same parser keeps its state across all the
            // records.
            return records.SelectMany(r => parser.Parse(UtilsClass.parseByteStringToByteArray(Time + r)).Skip(1)).ToList();
        }

        private static TraceMessage Message(string record)
        {
            // Assert.Single fails if the parser gives anything besides the one message.
            return (TraceMessage)Assert.Single(Parser().Parse(UtilsClass.parseByteStringToByteArray(record)));
        }

        [Fact]
        public void SampleSegmentFileParsesIntoMessagesIsduAndEvents()
        {
            // Output process data is 2 bytes here, not the helper's 3; the sample file is read
            // from the application base directory.
            TraceParser parser = new TraceParser(ParseOptions.Create().ParseOD(true).PDInLengthByte(2).PDOutLengthByte(2)
                .ODLengthBytePreoper(8).ODLengthByteOper(2));
            List<TraceObject> trace = TracePersistance.LoadRawFromHexTxt(Path.Combine(AppContext.BaseDirectory, "sample_trace.txt"))
                .SelectMany(parser.Parse).ToList();

            // Every record in the sample must be recognised, and exactly one ISDU read, one ISDU
            // write and one event are expected.
            Assert.DoesNotContain(trace.OfType<TraceMessage>(), m => m.type == MesType.IL_MT_UNKNOWN);
            Assert.Equal(new[] { "00:00:01.007000 ISDU READ index 0x0010 subindex 0x00 data: 49 51",
                                 "00:00:01.022000 ISDU WRITE index 0x0040 subindex 0x00 data: AB CD" },
                         trace.OfType<TraceISDU>().Select(i => i.ToString()));
            Assert.Equal("00:00:01.016000 Event 0x1800 qualifier 0xf4: APPEARS ERROR DEVICE APPLICATION", Assert.Single(trace.OfType<TraceEvent>()).ToString());
        }

        [Fact]
        public void EachSequenceTypeIsSplitIntoItsFields()
        {
            TraceMessage read0 = Message(Time + "A2 00 0A 00");
            // A four-byte record after the timestamp gives a TYPE_0 message with one on-request
            // byte, null process data and both flags false.
            Assert.Equal(new object[] { 100UL, MesType.IL_MT_MSEQ, MessageDirection.INPUT, MessageChannel.PAGE, (byte)2, MSeqType.TYPE_0, "0A", null, null, false, false },
                         new object[] { read0.Timestamp, read0.type, read0.dir, read0.ch, read0.Address, read0.mseqType, read0.OnRequestData, read0.PDOutput, read0.PDInput, read0.eventFlag, read0.pdInvalid });
            TraceMessage write0 = Message(Time + "20 3F 9A 80");
            Assert.Equal(new object[] { MessageDirection.OUTPUT, MessageChannel.PAGE, MSeqType.TYPE_0, "9A", true },
                         new object[] { write0.dir, write0.ch, write0.mseqType, write0.OnRequestData, write0.eventFlag });

            // This record carries eight on-request bytes, matching the preoperate length, and no
            // process data.
            TraceMessage write1 = Message(Time + "70 40 93 10 83 00 00 00 00 00 00");
            Assert.Equal(new object[] { MessageDirection.OUTPUT, MessageChannel.ISDU, (byte)0x10, MSeqType.TYPE_1, "93 10 83 00 00 00 00 00", null },
                         new object[] { write1.dir, write1.ch, write1.Address, write1.mseqType, write1.OnRequestData, write1.PDOutput });
            TraceMessage read1 = Message(Time + "C1 40 00 00 00 00 00 00 00 00 00");
            Assert.Equal(new object[] { MessageDirection.INPUT, MessageChannel.DIAGNOSIS, (byte)1, MSeqType.TYPE_1 },
                         new object[] { read1.dir, read1.ch, read1.Address, read1.mseqType });

            // With the helper's lengths, the eight bytes after the first two split into 3 output
            // process data bytes, 2 on-request bytes and 2 input process data bytes, plus one
            // final byte.
            TraceMessage write2 = Message(Time + "00 80 01 02 03 AA BB 04 05 40");
            Assert.Equal(new object[] { MessageDirection.OUTPUT, MessageChannel.PROCESS, MSeqType.TYPE_2, "01 02 03", "AA BB", "04 05", false, true },
                         new object[] { write2.dir, write2.ch, write2.mseqType, write2.PDOutput, write2.OnRequestData, write2.PDInput, write2.eventFlag, write2.pdInvalid });
            // The same layout read from the device sets both flags.
            TraceMessage read2 = Message(Time + "80 80 01 02 03 CC DD 04 05 C0");
            Assert.Equal(new object[] { MessageDirection.INPUT, "01 02 03", "CC DD", "04 05", true, true },
                         new object[] { read2.dir, read2.PDOutput, read2.OnRequestData, read2.PDInput, read2.eventFlag, read2.pdInvalid });
        }

        [Fact]
        public void RecordThatDoesNotFitIsUnknownAndKeepsItsBytes()
        {
            // None of these fit: a TYPE_2 record one input byte short, a record that differs from
            // a TYPE_0 one in its second byte, and three bytes, fewer than the timestamp.
            foreach (string record in new[] { Time + "80 80 01 02 03 CC DD 04 C0", Time + "A2 C0 0A 00", "01 02 03" })
            {
                TraceMessage message = Message(record);
                Assert.Equal(MesType.IL_MT_UNKNOWN, message.type);
                // RawData keeps the record's text exactly, timestamp included.
                Assert.Equal(record, message.RawData);
            }
        }

        [Fact]
        public void IsduReadWithExtendedLengthAfterBusyGivesIndexSubindexAndData()
        {
            // Four records in order give one READ ISDU, whose data joins bytes 01 to 06 from the
            // third record with 07 from the fourth.
            List<TraceObject> made = Assembled(Parser(),
                "70 40 B5 01 23 04 77 00 00 00 00",
                "F0 40 01 00 00 00 00 00 00 00 00",
                "F0 40 D1 0A 01 02 03 04 05 06 00",
                "E1 40 07 C3 00 00 00 00 00 00 00");
            TraceISDU isdu = Assert.IsType<TraceISDU>(Assert.Single(made));
            Assert.Equal(new object[] { ISDUReqType.READ, "0x0123", "0x04", "01 02 03 04 05 06 07", false, "" },
                         new object[] { isdu.ReqType, isdu.Index, isdu.SubIndex, isdu.Data, isdu.IsError, isdu.ErrorCode });
        }

        [Fact]
        public void IsduWriteWithErrorResponseGivesErrorCode()
        {
            List<TraceObject> made = Assembled(Parser(),
                "61 80 00 00 00 99 99 00 00 00",
                "70 80 00 00 00 14 58 00 00 00",
                "61 80 00 00 00 AB 3C 00 00 00",
                "F0 80 00 00 00 44 80 00 00 00",
                "E1 80 00 00 00 11 C5 00 00 00");
            TraceISDU isdu = Assert.IsType<TraceISDU>(Assert.Single(made));
            // The five records together give a single WRITE ISDU with IsError set and the error
            // code as decimal text.
            Assert.Equal(new object[] { ISDUReqType.WRITE, "0x0058", "0x00", "AB", true, "32785" },
                         new object[] { isdu.ReqType, isdu.Index, isdu.SubIndex, isdu.Data, isdu.IsError, isdu.ErrorCode });
        }

        [Fact]
        public void EventsAreReadFromTheEventMemoryAndClearedByTheMaster()
        {
            TraceParser parser = Parser();
            // The record "C3 00 10 00" appears twice, yet the five records on one parser give only
            // one event.
            List<TraceObject> oneOctet = Assembled(parser, "C1 00 9C 00", "C2 00 18 00", "C3 00 10 00", "40 00 FF 00", "C3 00 10 00");
            TraceEvent single = Assert.IsType<TraceEvent>(Assert.Single(oneOctet));
            Assert.Equal(new object[] { "0x1810", "0x9c", EventMode.DISAPPEARS, EventType.NOTIFICATION, EventSource.MASTER, EventInstance.APPLICATION },
                         new object[] { single.Code, single.Qualifier, single.Mode, single.Type, single.Source, single.Instance });

            // One record can give more than one event; here two come out in order, and Cast fails
            // if anything else is made.
            List<TraceObject> eightOctets = Assembled(Parser(), "C0 40 81 F4 18 00 54 8C 01 00 00");
            Assert.Equal(new[] { "0x1800 0xf4 APPEARS ERROR DEVICE APPLICATION", "0x8c01 0x54 SINGLE_SHOT NOTIFICATION DEVICE APPLICATION" },
                         eightOctets.Cast<TraceEvent>().Select(e => string.Join(" ", e.Code, e.Qualifier, e.Mode, e.Type, e.Source, e.Instance)));
        }

        [Fact]
        public void WithoutParseOdNoIsduOrEventIsAssembled()
        {
            // With ParseOD off, the parser assembles nothing from records like those above.
            List<TraceObject> made = Assembled(Parser(false),
                "70 80 00 00 00 12 58 00 00 00",
                "F0 80 00 00 00 52 00 00 00 00",
                "C0 40 81 F4 18 00 54 8C 01 00 00");
            Assert.Empty(made);
        }

        [Fact]
        public void SegmentFileWrittenAndReadBackGivesTheSameRecords()
        {
            List<List<byte>> records = new List<List<byte>> { new List<byte> { 0x00, 0x0F, 0xA2 }, new List<byte> { 0xFF } };
            string path = Path.Combine(TestSetup.Folder, "segment_0001.txt");
            // Each record is written as one line of upper-case hex pairs separated by spaces.
            TracePersistance.SaveRawToHexTxt(records, path, null);
            Assert.Equal(new[] { "00 0F A2", "FF" }, File.ReadAllLines(path));
            // Loading the file gives back the same byte lists in the same order.
            Assert.Equal(records, TracePersistance.LoadRawFromHexTxt(path));
        }
    }
}
