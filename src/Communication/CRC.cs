using System;

namespace Communication
{
    /// <summary>
    /// CRC-16/CCITT-FALSE over a frame: polynomial 0x1021, no reflection, no final XOR, with the
    /// seed as the initial value. The two CRC bytes come back low byte first, as they go on the wire.
    /// </summary>
    public class CRC
    {
        public byte[] CRC16(byte[] data, int seed)
        {
            int crc = seed & 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b << 8;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
                }
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        public byte[] AppendBytes(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            return result;
        }
    }

    /// <summary>
    /// The three files downloaded from a unit: configuration, history and event log.
    /// </summary>
    public enum FileType { rmc, rmh, rml }

    public enum MODE { NORMAL, MAINTENANCE }

    public enum STREAMING { ENABLE, DISABLE }
}
