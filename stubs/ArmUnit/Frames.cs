// Stand-in for the ARM unit, written for this project: the reply frames it sends.
using System.Linq;

namespace ArmUnit
{
    /// <summary>
    /// Byte 0 is 0x21 for success, 0x3F for failure; byte 1 the command; bytes 2-3 a length, low
    /// byte first; then the data and the CRC16 of everything before it, low byte first.
    /// </summary>
    public static class Frames
    {
        public const byte Set = 0x21;
        public const byte Get = 0x3F;

        /// <summary>
        /// 21 cmd len data CRC, len = data bytes (status, clock, battery and data block replies).
        /// </summary>
        public static byte[] Reply(byte command, byte[] data)
        {
            return Build(Set, command, data.Length, data);
        }

        /// <summary>
        /// 21 cmd len selector data CRC, len = selector + data + the 2 CRC bytes (config slot and
        /// 0x28 value replies: the program's parsers take len - 3 data bytes after the selector).
        /// </summary>
        public static byte[] DataReply(byte command, byte selector, byte[] data)
        {
            return Build(Set, command, 1 + data.Length + 2, new[] { selector }.Concat(data).ToArray());
        }

        /// <summary>
        /// 3F cmd len data CRC: the failure prefix.
        /// </summary>
        public static byte[] Failure(byte command, byte[] data)
        {
            return Build(Get, command, data.Length, data);
        }

        private static byte[] Build(byte kind, byte command, int length, byte[] body)
        {
            byte[] head = { kind, command, (byte)(length & 0xFF), (byte)(length >> 8) };
            return Crc16.Append(head.Concat(body).ToArray());
        }
    }
}
