/*
 * Checks the search bundles used to match trace objects: a bundle built from a found object is
 * compared with a filter bundle whose unset fields match anything, while some flags are compared
 * in every case. Also checks how the filter setters normalise or refuse hex text, and that
 * MakeCopy gives an independent copy. Finally checks that MonitorOptions round-trips through its
 * XML file and maps onto ParseOptions.
 */
using System;
using com.galnoria.iqtools.DataTypes.Configurations.Monitor;
using com.galnoria.iqtools.IoLink.Model;
using com.galnoria.iqtools.IoLink.Parser;
using IQTrace;
using IQTrace.Search;
using Xunit;

namespace IQTool.Tests
{
    public class MonitorPanelTests
    {
        [Fact]
        public void EventBundleMatchesUnsetFieldsAndParsesHexText()
        {
            EventsSearchParameters found = new EventsSearchParameters(new TraceEvent { Code = "0x1800", Qualifier = "0xf4", Mode = EventMode.APPEARS, Type = EventType.ERROR, Source = EventSource.DEVICE, Instance = EventInstance.APPLICATION });
            // A filter with nothing set matches any event, while a bundle of another kind does not
            // match, as the last line here checks.
            Assert.True(found.Equals(new EventsSearchParameters()));
            Assert.True(found.Equals(new EventsSearchParameters { EventCode = "0x1800", EventMode = EventMode.APPEARS }));
            Assert.False(found.Equals(new EventsSearchParameters { EventCode = "0x1801" }));
            Assert.False(found.Equals(new EventsSearchParameters { EventSource = EventSource.MASTER }));
            Assert.False(found.Equals(new ISDUSearchParameters()));

            EventsSearchParameters filter = new EventsSearchParameters { EventCode = "0x001A", EventQualifier = "" };
            // The code is lower-cased, and an empty qualifier becomes "0x00".
            Assert.Equal(new[] { "0x001a", "0x00" }, new[] { filter.EventCode, filter.EventQualifier });
            // Text without the 0x prefix throws and leaves the previous code in place, while empty
            // text clears the code.
            Assert.Throws<IndexOutOfRangeException>(() => filter.EventCode = "001B");
            Assert.Equal("0x001a", filter.EventCode);
            filter.EventCode = "";
            Assert.Equal("", filter.EventCode);
        }

        [Fact]
        public void IsduBundleAlwaysComparesErrorAndComparesDataInOrder()
        {
            ISDUSearchParameters found = new ISDUSearchParameters(new TraceISDU { ReqType = ISDUReqType.WRITE, Index = "0x0040", SubIndex = "0x00", Data = "AB CD", ErrorCode = "" });
            // The index is compared by value, so "0x40" matches "0x0040", and data text ignores
            // case.
            Assert.True(found.Equals(new ISDUSearchParameters { SearchIndex = "0x40", SearchData = "ab cd" }));
            // Data bytes must match in order; the same bytes swapped do not match.
            Assert.False(found.Equals(new ISDUSearchParameters { SearchData = "CD AB" }));
            // A filter that asks for an error rejects an ISDU without one, even when nothing else
            // in the filter is set.
            Assert.False(found.Equals(new ISDUSearchParameters { WithError = true }));
            Assert.False(found.Equals(new ISDUSearchParameters { SearchReqType = ISDUReqType.READ }));

            ISDUSearchParameters failed = new ISDUSearchParameters(new TraceISDU { IsError = true, ReqType = ISDUReqType.READ, Index = "0x0010", SubIndex = "0x00", Data = "", ErrorCode = "32785" });
            Assert.True(failed.Equals(new ISDUSearchParameters { WithError = true, ErrorCode = "32785" }));
            Assert.False(failed.Equals(new ISDUSearchParameters { WithError = true, ErrorCode = "32786" }));
            Assert.False(failed.Equals(new ISDUSearchParameters { SearchData = "00" }));

            ISDUSearchParameters filter = new ISDUSearchParameters { ErrorCode = "abc", SearchData = "ab 01" };
            // A non-numeric error code is stored as empty, and data text is upper-cased.
            Assert.Equal(new[] { "", "AB 01" }, new[] { filter.ErrorCode, filter.SearchData });
        }

        [Fact]
        public void MessageBundleAlwaysComparesFlagsAndCopiesItsData()
        {
            MSEQSearchParameters found = new MSEQSearchParameters(new TraceMessage { type = MesType.IL_MT_MSEQ, dir = MessageDirection.INPUT, ch = MessageChannel.PROCESS, mseqType = MSeqType.TYPE_2, PDOutput = "00 10", PDInput = "01 F4", OnRequestData = "00 00", eventFlag = true });
            // The event and validity flags are compared even when left false, so an empty filter
            // rejects this message because its event flag is set.
            Assert.False(found.Equals(new MSEQSearchParameters()));
            Assert.True(found.Equals(new MSEQSearchParameters { EventFlag = true }));
            Assert.False(found.Equals(new MSEQSearchParameters { EventFlag = true, PDValidityFlag = true }));
            Assert.True(found.Equals(new MSEQSearchParameters { EventFlag = true, ProcessData = "00 10", MseqType = MSeqType.TYPE_2, ServiceType = MesType.IL_MT_MSEQ }));
            // Data is matched whole: "00" does not match the longer "00 00".
            Assert.False(found.Equals(new MSEQSearchParameters { EventFlag = true, OnRequestData = "00" }));
            Assert.False(found.Equals(new MSEQSearchParameters { EventFlag = true, MessageChannel = MessageChannel.ISDU }));

            MSEQSearchParameters source = new MSEQSearchParameters { ProcessData = "01 02", OnRequestData = "03" };
            ISearchParametersBundle copy = source.MakeCopy();
            // Changing the source after MakeCopy must not reach the copy.
            source.ProcessData = "";
            source.OnRequestData = "04";
            MSEQSearchParameters copied = Assert.IsType<MSEQSearchParameters>(copy);
            Assert.Equal(new[] { "01 02", "03" }, new[] { copied.ProcessData, copied.OnRequestData });
        }

        [Fact]
        public void MonitorOptionsAreSavedAndGiveTheirParseOptions()
        {
            // IsShowOD is left unset here and reads back as false.
            new MonitorOptions { IsParseOnRequest = false, SegmentSize = 500, IdleMessagesNumber = 7, IsShowPD = true }.SaveToXmlFile();
            MonitorOptions options = MonitorOptions.LoadFromXmlFile();
            Assert.Equal(new object[] { false, 500UL, 7, true, false }, new object[] { options.IsParseOnRequest, options.SegmentSize, options.IdleMessagesNumber, options.IsShowPD, options.IsShowOD });

            ParseOptions parse = options.GetParseOptions(RawMessageDirectionTypes.MasterThenDevice,
                new MonitorParserConfiguration { PDInLength = 4, PDOutLength = 3, ODLengthPreoper = 8, ODLengthOper = 32 });
            // IsParseOD follows IsParseOnRequest, the four lengths come from the parser
            // configuration, and SegmentSize comes from the options.
            Assert.Equal(new object[] { false, 4, 3, 8, 32, 500UL }, new object[] { parse.IsParseOD, parse.PDInLength, parse.PDOutLength, parse.ODLengthPreoper, parse.ODLengthOper, parse.SegmentSize });
        }
    }
}
