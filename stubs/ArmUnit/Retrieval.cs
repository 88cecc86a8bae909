// Stand-in for the ARM unit, written for this project: serving the log and history in blocks.
using System;
using System.Linq;

namespace ArmUnit
{
    /// <summary>
    /// 3F 0C/0B 01 00 01 starts serving the log/history from its start, each 3F 0D 00 00 gets the
    /// next block (21 0D len data CRC), then 21 0D 00 00 CRC as a reply of its own; 3F 0C/0B 01 00
    /// 00 ends it with 21 0C/0B 00 00 CRC.
    /// </summary>
    public class Retrieval
    {
        private readonly UnitMemory unit;
        private readonly int blockSize;
        private byte[] stream;
        private string name;
        private int offset;
        private int blocks;

        public Retrieval(UnitMemory unit, int blockSize)
        {
            this.unit = unit;
            this.blockSize = blockSize;
        }

        public byte[] Request(byte command, byte selector, byte[] data, string streamName)
        {
            if (selector == 1)
            {
                stream = data;
                name = streamName;
                offset = 0;
                blocks = 0;
                UnitLog.Write("     {0} retrieval started: {1} bytes in blocks of {2}{3}", name, data.Length, blockSize,
                    unit.MaintenanceMode ? "" : " (note: unit is in normal mode)");
                return Frames.Reply(command, new byte[] { 1 });
            }
            UnitLog.Write("     {0} retrieval ended after {1} of {2} bytes", streamName, stream == data ? offset : 0, data.Length);
            stream = null;
            return Frames.Reply(command, new byte[0]);
        }

        public byte[] NextBlock()
        {
            if (stream == null)
            {
                UnitLog.Write("REQ  3F 0D 00 00  next block with no retrieval running: failure reply");
                return Frames.Failure(0x0D, new byte[0]);
            }
            int size = Math.Min(blockSize, stream.Length - offset);
            byte[] data = stream.Skip(offset).Take(size).ToArray();
            offset += size;
            if (size > 0)
            {
                blocks++;
                UnitLog.Write("REQ  3F 0D 00 00  {0} block {1}: {2} bytes, {3} of {4} sent", name, blocks, size, offset, stream.Length);
            }
            else
            {
                UnitLog.Write("REQ  3F 0D 00 00  {0}: end of data", name);
            }
            return Frames.Reply(0x0D, data);
        }
    }
}
