// Stand-in for the ARM unit, written for this project: encodes recorded events into the byte
// streams the unit serves as its log (.rml) and history (.rmh).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArmUnit
{
    /// <summary>
    /// One recorded item: a tag name with its time (timestamp tags) or value (decimal tags).
    /// </summary>
    public class Record
    {
        public DateTime Time;
        public string Name;
        public long Value;
        public int Size;          // payload bytes for a decimal; 0 picks the smallest that fits
        public bool LogOnly;      // per-stroke and status data: the log keeps it, the history not
        public int EventNumber;
    }

    /// <summary>
    /// Record = tag byte (code &lt;&lt; 2 | length code) + payload, big-endian. Length code 0, 1, 2
    /// means that many bytes, 3 means 4. A timestamp is 4 bytes of seconds since 2000-01-01.
    /// </summary>
    public class RecordStream
    {
        private readonly TagCodes codes;
        public readonly List<string> Missing = new List<string>();

        public RecordStream(TagCodes codes)
        {
            this.codes = codes;
        }

        /// <summary>
        /// Encodes the records in order. The stream opens with a TIMESTAMP record at the time of
        /// its first record, so the decoder's first event starts at that record's STARTUP.
        /// </summary>
        public byte[] Encode(IEnumerable<Record> records)
        {
            List<Record> list = records.ToList();
            List<byte> bytes = new List<byte>();
            if (list.Count == 0)
            {
                return new byte[0];
            }
            Put(bytes, new Record { Name = "TIMESTAMP", Time = list[0].Time });
            foreach (Record record in list)
            {
                Put(bytes, record);
            }
            return bytes.ToArray();
        }

        private void Put(List<byte> bytes, Record record)
        {
            TagCode tag = codes.Find(record.Name);
            if (tag == null)
            {
                if (!Missing.Contains(record.Name))
                {
                    Missing.Add(record.Name);
                }
                return;
            }

            byte[] payload;
            if (tag.Type == "timestamp")
            {
                payload = BigEndian(UnitMemory.ToSeconds(record.Time), 4);
            }
            else if (tag.Type == "decimal")
            {
                int size = record.Size;
                if (size == 0)
                {
                    size = record.Value <= 0xFF ? 1 : record.Value <= 0xFFFF ? 2 : 4;
                }
                payload = BigEndian(record.Value, size);
            }
            else
            {
                payload = new byte[0];
            }

            int lengthCode = payload.Length == 4 ? 3 : payload.Length;
            bytes.Add((byte)((tag.Code << 2) | lengthCode));
            bytes.AddRange(payload);
        }

        private static byte[] BigEndian(long value, int size)
        {
            byte[] result = new byte[size];
            for (int i = 0; i < size; i++)
            {
                result[size - 1 - i] = (byte)(value >> (8 * i));
            }
            return result;
        }
    }
}
