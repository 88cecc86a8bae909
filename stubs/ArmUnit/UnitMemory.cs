// Stand-in for the ARM unit, written for this project: what the unit remembers.
using System;
using System.Collections.Generic;
using System.Text;

namespace ArmUnit
{
    /// <summary>
    /// The unit's own memory: identity, clock, modes, battery, motor figures, the config slots and
    /// the recorded log and history streams. Requests read and change it; nothing here is a fixed
    /// reply.
    /// </summary>
    public class UnitMemory
    {
        public static readonly DateTime Origin = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public uint SerialNumber;
        public bool MaintenanceMode;
        public bool Streaming = true;
        public bool SessionOpen;
        public int BaudRate = 19200;

        public int BatteryCharge;
        public uint BatterySerial;
        public DateTime BatteryExpiry;

        public uint MotorTally;
        public uint StrokeLimit = 1200000;
        public byte[] SoftwareVersion = { 14, 2 << 2 };   // 2.14: major = YY >> 2, minor = ((YY & 3) << 8) + XX
        public string BootloaderVersion = "1.03";

        public byte[] LogStream = new byte[0];
        public byte[] HistoryStream = new byte[0];
        public uint LogReadPointer = 0x00012000;

        /// <summary>
        /// Slot number to stored bytes. A slot not in here is one the unit lacks.
        /// </summary>
        public Dictionary<int, byte[]> ConfigSlots = new Dictionary<int, byte[]>();

        public const int SlotSerial = 1;
        public const int SlotManufactureDate = 2;
        public const int SlotProtocol = 3;
        public const int SlotDeviceName = 30;

        /// <summary>
        /// The clock runs on from the real time by this offset; setting it changes the offset.
        /// </summary>
        private TimeSpan clockOffset;

        public DateTime Clock
        {
            get { return DateTime.UtcNow + clockOffset; }
            set { clockOffset = value - DateTime.UtcNow; }
        }

        public uint ClockSeconds
        {
            get { return ToSeconds(Clock); }
        }

        public string DeviceName
        {
            get { return Encoding.ASCII.GetString(ConfigSlots[SlotDeviceName]); }
        }

        public uint LogWritePointer
        {
            get { return LogReadPointer + (uint)LogStream.Length; }
        }

        public UnitMemory(uint serial, string name, int charge, int clockOffsetSeconds)
        {
            SerialNumber = serial;
            BatteryCharge = charge;
            clockOffset = TimeSpan.FromSeconds(clockOffsetSeconds);
            BatterySerial = 700000 + serial % 100000;
            BatteryExpiry = new DateTime(Clock.Year + 2, Clock.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            FillConfigSlots(name);
        }

        public static uint ToSeconds(DateTime time)
        {
            return (uint)Math.Max(0, (time - Origin).TotalSeconds);
        }

        public static DateTime FromSeconds(uint seconds)
        {
            return Origin.AddSeconds(seconds);
        }

        /// <summary>
        /// Slot 1 serial, 2 manufacture date, 3 protocol settings, 30 device name, and a few unit
        /// settings; the slots left out are ones this unit lacks.
        /// </summary>
        private void FillConfigSlots(string name)
        {
            DateTime made = Clock.Date.AddDays(-420);
            ConfigSlots[0] = new byte[] { 0x02, 0x00 };                       // config layout revision
            ConfigSlots[SlotSerial] = BitConverter.GetBytes(SerialNumber);
            ConfigSlots[SlotManufactureDate] = BitConverter.GetBytes(ToSeconds(made));
            ConfigSlots[SlotProtocol] = ProtocolSettings(100, 30, 2100, 2, 10, 1000);
            ConfigSlots[4] = new byte[] { 0x03 };                             // alarm volume
            ConfigSlots[5] = new byte[] { 0x01 };                             // language
            ConfigSlots[6] = new byte[] { 0x00, 0x00 };                       // time zone offset, minutes
            ConfigSlots[7] = new byte[] { 0x01 };                             // pause reminder on
            ConfigSlots[8] = new byte[] { 0x0A, 0x00 };                       // pause reminder, seconds
            ConfigSlots[10] = new byte[] { 0x00 };                            // ventilation prompt
            ConfigSlots[12] = new byte[] { 0x3C, 0x00 };                      // auto power-off, minutes
            ConfigSlots[16] = new byte[] { 0x01, 0x02, 0x00, 0x00 };          // hardware revision
            ConfigSlots[20] = new byte[] { 0x64 };                            // display brightness
            ConfigSlots[SlotDeviceName] = Encoding.ASCII.GetBytes(name);
            ConfigSlots[31] = new byte[] { 0x00, 0x00, 0x00, 0x00 };          // reserved
        }

        /// <summary>
        /// Slot 3: rate [0], compressions per cycle [1], depth in 1/1000 in. [2..3] LE, reserved [4],
        /// breaths per cycle [5], continuous breathing per minute [6..7] LE, breath time ms [8..9] LE.
        /// </summary>
        public static byte[] ProtocolSettings(int rate, int perCycle, int depth, int breaths, int continuous, int breathMs)
        {
            return new byte[]
            {
                (byte)rate, (byte)perCycle, (byte)(depth & 0xFF), (byte)(depth >> 8), 0,
                (byte)breaths, (byte)(continuous & 0xFF), (byte)(continuous >> 8),
                (byte)(breathMs & 0xFF), (byte)(breathMs >> 8)
            };
        }

        public int Rate
        {
            get { return ConfigSlots[SlotProtocol][0]; }
        }

        public int CompressionsPerCycle
        {
            get { return ConfigSlots[SlotProtocol][1]; }
        }

        public int BreathsPerCycle
        {
            get { return ConfigSlots[SlotProtocol][5]; }
        }

        public int BreathMilliseconds
        {
            get { return ConfigSlots[SlotProtocol][8] + (ConfigSlots[SlotProtocol][9] << 8); }
        }

        public int DepthThousandths
        {
            get { return ConfigSlots[SlotProtocol][2] + (ConfigSlots[SlotProtocol][3] << 8); }
        }

        /// <summary>
        /// The 32 bytes of the battery reply: voltage mV [0..1], current mA [2..3], temperature
        /// 0.1 C [4..5], charge % [6..7], capacity mAh [8..9], cycle count [10..11], battery serial
        /// [24..27], expiry in seconds since 2000 [28..31], all little-endian.
        /// </summary>
        public byte[] BatteryBlock()
        {
            byte[] block = new byte[32];
            int millivolts = 12000 + BatteryCharge * 45;
            PutLe(block, 0, millivolts, 2);
            PutLe(block, 2, 180, 2);
            PutLe(block, 4, 251, 2);
            PutLe(block, 6, BatteryCharge, 2);
            PutLe(block, 8, 3300, 2);
            PutLe(block, 10, 41, 2);
            PutLe(block, 24, (int)BatterySerial, 4);
            PutLe(block, 28, (int)ToSeconds(BatteryExpiry), 4);
            return block;
        }

        public static void PutLe(byte[] target, int offset, int value, int size)
        {
            for (int i = 0; i < size; i++)
            {
                target[offset + i] = (byte)(value >> (8 * i));
            }
        }
    }
}
