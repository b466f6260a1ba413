using System;
using System.Collections.Generic;
using System.Linq;
using com.galnoria.iqtools.IoLink.Model;
using UtilsClass = com.galnoria.iqtools.Utils.Utils;

namespace com.galnoria.iqtools.IoLink.Parser
{
    /// <summary>
    /// Turns raw records (one captured M-sequence each) into trace objects. One parser reads one
    /// run in order: it keeps the ISDU transfer and the event memory image between records.
    /// </summary>
    public class TraceParser
    {
        private const int HeaderLength = 10;
        private const byte FlowControlStart = 0x10;
        private const byte FlowControlAbort = 0x1F;

        private readonly ParseOptions options;
        private List<byte> isduRequest;
        private List<byte> isduResponse;
        private readonly byte[] eventMemory = new byte[32];

        public TraceParser(ParseOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// Gives the record's message, followed by an ISDU or events that it completes.
        /// </summary>
        public List<TraceObject> Parse(List<byte> record)
        {
            List<TraceObject> result = new List<TraceObject>();
            TraceMessage message = ParseMessage(record, out List<byte> od);
            result.Add(message);
            if (options.IsParseOD && message.type == MesType.IL_MT_MSEQ)
            {
                if (message.ch == MessageChannel.ISDU)
                    ParseISDU(message, od, result);
                else if (message.ch == MessageChannel.DIAGNOSIS)
                    ParseEvents(message, od, result);
            }
            return result;
        }

        /// <summary>
        /// The record's first 8 octets: microseconds, big-endian.
        /// </summary>
        public static ulong ReadTimestamp(List<byte> record)
        {
            ulong timestamp = 0;
            for (int i = 0; i < 8 && i < record.Count; i++)
                timestamp = (timestamp << 8) | record[i];
            return timestamp;
        }

        private TraceMessage ParseMessage(List<byte> record, out List<byte> od)
        {
            od = null;
            TraceMessage message = new TraceMessage { Timestamp = ReadTimestamp(record) };

            int seqType = record.Count > HeaderLength ? record[9] >> 6 : 3;
            int odLength = seqType == 0 ? 1 : seqType == 1 ? options.ODLengthPreoper : options.ODLengthOper;
            int pdOutLength = seqType == 2 ? options.PDOutLength : 0;
            int pdInLength = seqType == 2 ? options.PDInLength : 0;
            if (seqType == 3 || record.Count != HeaderLength + pdOutLength + odLength + pdInLength + 1)
            {
                message.RawData = UtilsClass.getByteStringFromByteArray(record);
                return message;
            }

            byte mc = record[8];
            byte cks = record[record.Count - 1];
            message.type = MesType.IL_MT_MSEQ;
            message.dir = (mc & 0x80) != 0 ? MessageDirection.INPUT : MessageDirection.OUTPUT;
            message.ch = (MessageChannel)((mc >> 5) & 0x03);
            message.Address = (byte)(mc & 0x1F);
            message.mseqType = (MSeqType)seqType;
            message.eventFlag = (cks & 0x80) != 0;
            message.pdInvalid = (cks & 0x40) != 0;
            // The master's OD closes its part and the device's OD opens its reply, so both sit
            // between PD out and PD in.
            od = record.GetRange(HeaderLength + pdOutLength, odLength);
            message.OnRequestData = UtilsClass.getByteStringFromByteArray(od);
            if (seqType == 2)
            {
                message.PDOutput = UtilsClass.getByteStringFromByteArray(record.GetRange(HeaderLength, pdOutLength));
                message.PDInput = UtilsClass.getByteStringFromByteArray(record.GetRange(HeaderLength + pdOutLength + odLength, pdInLength));
            }
            return message;
        }

        /// <summary>
        /// The address is the flow control: the master writes the request from START on, then
        /// reads the response from START on.
        /// </summary>
        private void ParseISDU(TraceMessage message, List<byte> od, List<TraceObject> result)
        {
            if (message.Address == FlowControlAbort)
            {
                isduRequest = isduResponse = null;
                return;
            }
            if (message.Address > FlowControlStart)
                return;
            if (message.dir == MessageDirection.OUTPUT)
            {
                if (message.Address == FlowControlStart)
                {
                    isduRequest = new List<byte>();
                    isduResponse = null;
                }
                if (isduRequest != null && isduResponse == null)
                    isduRequest.AddRange(od);
                return;
            }
            if (isduRequest == null || !IsComplete(isduRequest))
                return;
            // A START read led by 0x01 is a busy answer: the response begins at a later START.
            if (message.Address == FlowControlStart)
                isduResponse = od[0] == 0x01 ? null : new List<byte>();
            if (isduResponse == null)
                return;
            isduResponse.AddRange(od);
            if (IsComplete(isduResponse))
            {
                result.Add(MakeISDU(message.Timestamp));
                isduRequest = isduResponse = null;
            }
        }

        /// <summary>
        /// The low nibble of the I-Service is the length of the whole ISDU; 1 means that the next
        /// octet holds it.
        /// </summary>
        private static int? Length(List<byte> isdu)
        {
            if (isdu.Count == 0)
                return null;
            int length = isdu[0] & 0x0F;
            if (length != 1)
                return length;
            return isdu.Count > 1 ? isdu[1] : (int?)null;
        }

        private static bool IsComplete(List<byte> isdu)
        {
            int? length = Length(isdu);
            return length.HasValue && isdu.Count >= length.Value;
        }

        private static int FirstAfterLength(List<byte> isdu)
        {
            return (isdu[0] & 0x0F) == 1 ? 2 : 1;
        }

        private static byte At(List<byte> isdu, int position)
        {
            return position < isdu.Count ? isdu[position] : (byte)0;
        }

        /// <summary>
        /// Data lies between the header and the closing check octet.
        /// </summary>
        private static string DataText(List<byte> isdu, int start)
        {
            return UtilsClass.getByteStringFromByteArray(isdu.Skip(start).Take(Length(isdu).Value - 1 - start));
        }

        private TraceISDU MakeISDU(ulong timestamp)
        {
            // I-Service high nibble: 1, 2, 3 write and 9, A, B read, with an 8-bit index, an 8-bit
            // index and subindex, or a 16-bit index and subindex.
            int service = isduRequest[0] >> 4;
            int variant = service & 0x07;
            int position = FirstAfterLength(isduRequest);
            int index = At(isduRequest, position++);
            if (variant == 3)
                index = (index << 8) | At(isduRequest, position++);
            int subIndex = variant >= 2 ? At(isduRequest, position++) : 0;

            bool isRead = (service & 0x08) != 0;
            int response = isduResponse[0] >> 4;
            TraceISDU isdu = new TraceISDU
            {
                Timestamp = timestamp,
                ReqType = isRead ? ISDUReqType.READ : ISDUReqType.WRITE,
                Index = string.Format("0x{0:x4}", index),
                SubIndex = string.Format("0x{0:x2}", subIndex),
                // 4 and C are the negative write and read responses.
                IsError = response == 0x4 || response == 0xC,
                Data = "",
            };
            if (isdu.IsError)
                isdu.ErrorCode = ((At(isduResponse, 1) << 8) | At(isduResponse, 2)).ToString();
            if (!isRead)
                isdu.Data = DataText(isduRequest, position);
            else if (!isdu.IsError)
                isdu.Data = DataText(isduResponse, FirstAfterLength(isduResponse));
            return isdu;
        }

        /// <summary>
        /// Event memory: address 0 the status code, event n at 3n-2 (qualifier), 3n-1 and 3n (code).
        /// An event is given when its code's low octet is read; a master write to address 0 ends
        /// the events and clears the image.
        /// </summary>
        private void ParseEvents(TraceMessage message, List<byte> od, List<TraceObject> result)
        {
            if (message.dir == MessageDirection.OUTPUT)
            {
                if (message.Address == 0)
                    Array.Clear(eventMemory, 0, eventMemory.Length);
                return;
            }
            for (int i = 0; i < od.Count && message.Address + i < eventMemory.Length; i++)
            {
                int address = message.Address + i;
                eventMemory[address] = od[i];
                if (address > 0 && address % 3 == 0 && eventMemory[address - 2] != 0)
                    result.Add(MakeEvent(message.Timestamp, eventMemory[address - 2], (eventMemory[address - 1] << 8) | eventMemory[address]));
            }
        }

        private static TraceEvent MakeEvent(ulong timestamp, byte qualifier, int code)
        {
            return new TraceEvent
            {
                Timestamp = timestamp,
                Code = string.Format("0x{0:x4}", code),
                Qualifier = string.Format("0x{0:x2}", qualifier),
                Mode = (qualifier >> 6) == 0 ? EventMode.UNKNOWN : (EventMode)((qualifier >> 6) - 1),
                Type = ((qualifier >> 4) & 0x03) == 0 ? EventType.UNKNOWN : (EventType)(((qualifier >> 4) & 0x03) - 1),
                Source = (qualifier & 0x08) == 0 ? EventSource.DEVICE : EventSource.MASTER,
                Instance = (qualifier & 0x07) == 4 ? EventInstance.APPLICATION : EventInstance.UNKNOWN,
            };
        }
    }
}
