/*
 * Checks CRC16 with seed 0xFFFF against fixed frames and their check bytes, low byte first. It
 * also checks that AppendBytes places the CRC after the frame, so CMD_PING plus its CRC equals
 * CMD_PING_RESPONSE.
 */
using Communication;
using Xunit;

namespace NorleNor.Tests
{
    public class CommunicationTests
    {
        [Theory]
        [InlineData(new byte[] { 0x21, 0x00, 0x00, 0x00 }, 0x3A, 0xC5)]
        [InlineData(new byte[] { 0x21, 0x30, 0x01, 0x00, 0x00 }, 0x30, 0xA8)]
        [InlineData(new byte[] { 0x21, 0x30, 0x01, 0x00, 0x01 }, 0x11, 0xB8)]
        [InlineData(new byte[] { 0x21, 0x13, 0x00, 0x00 }, 0x09, 0xDF)]
        [InlineData(new byte[] { 0x21, 0x0C, 0x00, 0x00 }, 0x5B, 0xB0)]
        [InlineData(new byte[] { 0x21, 0x0B, 0x00, 0x00 }, 0xCB, 0x35)]
        [InlineData(new byte[] { 0x3F, 0x30, 0x00, 0x00 }, 0x62, 0xB9)]
        public void Crc16MatchesTheUnitsCheckVectorsLowByteFirst(byte[] frame, byte low, byte high)
        {
            Assert.Equal(new[] { low, high }, new CRC().CRC16(frame, 0xFFFF));
        }

        [Fact]
        public void Crc16StartsFromTheSeedAndAppendBytesKeepsOrder()
        {
            var crc = new CRC();
            // A different seed gives a different CRC for the same frame, so the 0xFFFF seed passed
            // everywhere is required.
            Assert.NotEqual(crc.CRC16(CONSTANTS.CMD_PING, 0), crc.CRC16(CONSTANTS.CMD_PING, 0xFFFF));
            Assert.Equal(CONSTANTS.CMD_PING_RESPONSE, crc.AppendBytes(CONSTANTS.CMD_PING, crc.CRC16(CONSTANTS.CMD_PING, 0xFFFF)));
        }
    }
}
