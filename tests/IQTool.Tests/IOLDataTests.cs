/*
 * Checks the conversion between byte lists and spaced hex text. Also checks that bad text raises
 * FormatException and leaves the value held in IOLData.StringData unchanged.
 */
using System;
using System.Collections.Generic;
using com.galnoria.iqtools.DataTypes;
using Xunit;

namespace IQTool.Tests
{
    public class IOLDataTests
    {
        [Fact]
        public void BytesAndTextConvertBothWays()
        {
            Assert.Equal("00 12 AB", IOLData.ByteListToString(new List<byte> { 0x00, 0x12, 0xAB }, IOLDataType.BYTE_ARRAY));
            // A single-digit token is padded, so "a" gives 0x0A; extra spaces are skipped and case
            // is ignored.
            Assert.Equal(new byte[] { 0x0A, 0x12, 0xAB }, IOLData.StringToByteList(" a  12 ab ", IOLDataType.BYTE_ARRAY));
            Assert.Empty(IOLData.StringToByteList("", IOLDataType.BYTE_ARRAY));
        }

        [Fact]
        public void BadTextThrowsAndKeepsTheData()
        {
            Assert.Throws<FormatException>(() => IOLData.StringToByteList("12 G1", IOLDataType.BYTE_ARRAY));
            // A three-digit token is refused rather than split into bytes.
            Assert.Throws<FormatException>(() => IOLData.StringToByteList("123", IOLDataType.BYTE_ARRAY));
            IOLData data = new IOLData { StringData = "01 02" };
            Assert.Throws<FormatException>(() => data.StringData = "zz");
            Assert.Equal("01 02", data.StringData);
        }
    }
}
