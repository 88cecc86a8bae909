// Stand-in for the ARM unit, written for this project: the serial protocol, from the unit's side.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ArmUnit
{
    /// <summary>
    /// Splits the incoming bytes into frames (0x21/0x3F, command, length LE, payload, CRC16 low
    /// byte first) and answers each from the unit's memory, as src/ArmCore and src/Communication
    /// send and read them.
    /// </summary>
    public class Requests
    {
        private readonly UnitMemory unit;
        private readonly List<byte> input = new List<byte>();
        private DateTime lastInput = DateTime.UtcNow;

        private readonly Retrieval retrieval;

        public Requests(UnitMemory unit, int blockSize)
        {
            this.unit = unit;
            this.retrieval = new Retrieval(unit, blockSize);
        }

        /// <summary>
        /// Takes the bytes read from the port and returns the replies to write, one array each.
        /// </summary>
        public List<byte[]> Receive(byte[] data, int count)
        {
            List<byte[]> replies = new List<byte[]>();
            // A partial frame left over for a second is noise: drop it.
            if (input.Count > 0 && (DateTime.UtcNow - lastInput).TotalMilliseconds > 1000)
            {
                UnitLog.Write("DROP stale bytes {0}", UnitLog.Hex(input.ToArray()));
                input.Clear();
            }
            lastInput = DateTime.UtcNow;
            input.AddRange(data.Take(count));

            while (input.Count >= 4)
            {
                if (input[0] != Frames.Set && input[0] != Frames.Get)
                {
                    UnitLog.Write("SKIP byte {0:X2}", input[0]);
                    input.RemoveAt(0);
                    continue;
                }
                int length = input[2] + (input[3] << 8);
                if (length > 1024)
                {
                    UnitLog.Write("SKIP byte {0:X2} (length {1} too long)", input[0], length);
                    input.RemoveAt(0);
                    continue;
                }
                if (input.Count < 4 + length + 2)
                {
                    break;
                }
                byte[] frame = input.Take(4 + length).ToArray();
                ushort crc = (ushort)(input[4 + length] + (input[5 + length] << 8));
                if (Crc16.Compute(frame) != crc)
                {
                    UnitLog.Write("SKIP byte {0:X2} (bad CRC for {1})", input[0], UnitLog.Hex(input.ToArray()));
                    input.RemoveAt(0);
                    continue;
                }
                input.RemoveRange(0, 4 + length + 2);

                // The ping already holds its own CRC, and the PC adds another: drop that one too.
                if (length == 0 && frame[0] == Frames.Set && frame[1] == 0x00 && input.Count >= 2)
                {
                    ushort outer = Crc16.Compute(new byte[] { 0x21, 0x00, 0x00, 0x00, 0x3A, 0xC5 });
                    if (input[0] + (input[1] << 8) == outer)
                    {
                        input.RemoveRange(0, 2);
                    }
                }

                string before = State();
                byte[] reply = Answer(frame);
                if (reply != null)
                {
                    replies.Add(reply);
                }
                if (State() != before)
                {
                    UnitLog.Write("STATE {0}", State());
                }
            }
            return replies;
        }

        /// <summary>
        /// The settings a person checks in the log: logged again whenever one of them changes.
        /// </summary>
        public string State()
        {
            return string.Format("mode {0}, streaming {1}, session {2}, name '{3}'", ModeName(unit.MaintenanceMode),
                unit.Streaming ? "on" : "off", unit.SessionOpen ? "open" : "closed", unit.DeviceName);
        }

        private byte[] Answer(byte[] frame)
        {
            byte kind = frame[0];
            byte command = frame[1];
            byte[] payload = frame.Skip(4).ToArray();
            byte selector = payload.Length > 0 ? payload[0] : (byte)0;
            bool set = kind == Frames.Set;

            if (command != 0x0D)
            {
                UnitLog.Write("REQ  {0}", UnitLog.Hex(frame));
            }

            switch (command)
            {
                case 0x00:
                    UnitLog.Write("     ping");
                    return new byte[] { 0x21, 0x00, 0x00, 0x00, 0x3A, 0xC5 };
                case 0x30:
                    return SessionRequest(set, selector);
                case 0x2D:
                    return BaudRequest(set, payload);
                case 0x10:
                    return ModeRequest(set, selector);
                case 0x13:
                    return StreamRequest(selector);
                case 0x02:
                    return set ? SetConfig(payload) : GetConfig(selector);
                case 0x28:
                    return Values(selector);
                case 0x18:
                    UnitLog.Write("     battery: charge {0} %, serial {1}, expires {2:yyyy-MM}", unit.BatteryCharge, unit.BatterySerial, unit.BatteryExpiry);
                    return Frames.Reply(0x18, unit.BatteryBlock());
                case 0x05:
                    return ClockRequest(set, payload);
                case 0x0C:
                    return retrieval.Request(0x0C, selector, unit.LogStream, "log");
                case 0x0B:
                    return retrieval.Request(0x0B, selector, unit.HistoryStream, "history");
                case 0x0D:
                    return retrieval.NextBlock();
            }
            UnitLog.Write("     unknown command {0:X2}: failure reply", command);
            return Frames.Failure(command, new byte[0]);
        }

        private byte[] SessionRequest(bool set, byte value)
        {
            if (set)
            {
                bool open = value == 1;
                if (open != unit.SessionOpen)
                {
                    UnitLog.Write("SESSION {0}", open ? "opened" : "closed");
                }
                unit.SessionOpen = open;
            }
            UnitLog.Write("     session {0}", unit.SessionOpen ? "connected" : "available");
            return Frames.Reply(0x30, new byte[] { (byte)(unit.SessionOpen ? 1 : 0) });
        }

        private byte[] BaudRequest(bool set, byte[] payload)
        {
            if (set && payload.Length >= 4)
            {
                int rate = BitConverter.ToInt32(payload, 0);
                UnitLog.Write("BAUD {0} -> {1} (a pseudo-terminal carries any rate)", unit.BaudRate, rate);
                unit.BaudRate = rate;
            }
            return Frames.Reply(0x2D, BitConverter.GetBytes(unit.BaudRate));
        }

        private byte[] ModeRequest(bool set, byte value)
        {
            if (set)
            {
                bool maintenance = value == 1;
                UnitLog.Write("MODE {0} -> {1}", ModeName(unit.MaintenanceMode), ModeName(maintenance));
                unit.MaintenanceMode = maintenance;
            }
            return Frames.Reply(0x10, new byte[] { (byte)(unit.MaintenanceMode ? 1 : 0) });
        }

        private static string ModeName(bool maintenance)
        {
            return maintenance ? "maintenance" : "normal";
        }

        private byte[] StreamRequest(byte value)
        {
            bool on = value == 1;
            UnitLog.Write("STREAMING {0} -> {1}", unit.Streaming ? "on" : "off", on ? "on" : "off");
            unit.Streaming = on;
            return Frames.Reply(0x13, new byte[0]);
        }

        private byte[] GetConfig(byte slot)
        {
            byte[] data;
            if (!unit.ConfigSlots.TryGetValue(slot, out data))
            {
                UnitLog.Write("     config slot {0}: not held, failure reply", slot);
                return Frames.Failure(0x02, new byte[] { slot });
            }
            UnitLog.Write("     config slot {0}: {1}", slot, slot == UnitMemory.SlotDeviceName ? "'" + unit.DeviceName + "'" : UnitLog.Hex(data));
            return Frames.DataReply(0x02, slot, data);
        }

        /// <summary>
        /// Payload: slot, data, CRC16 (seed 0) of slot and data, low byte first. Only the device
        /// name (30) may be written.
        /// </summary>
        private byte[] SetConfig(byte[] payload)
        {
            if (payload.Length < 3)
            {
                return Frames.Failure(0x02, new byte[0]);
            }
            byte slot = payload[0];
            byte[] body = payload.Take(payload.Length - 2).ToArray();
            ushort crc = (ushort)(payload[payload.Length - 2] + (payload[payload.Length - 1] << 8));
            byte[] data = body.Skip(1).ToArray();
            if (Crc16.Compute(body, 0) != crc)
            {
                UnitLog.Write("     config slot {0}: inner CRC wrong, failure reply", slot);
                return Frames.Failure(0x02, new byte[] { slot });
            }
            if (slot == UnitMemory.SlotDeviceName && data.Length <= 60)
            {
                string old = unit.DeviceName;
                unit.ConfigSlots[slot] = data;
                UnitLog.Write("NAME '{0}' -> '{1}'", old, unit.DeviceName);
            }
            else
            {
                UnitLog.Write("     config slot {0}: not writable, failure reply", slot);
                return Frames.Failure(0x02, new byte[] { slot });
            }
            return Frames.DataReply(0x02, slot, unit.ConfigSlots[slot]);
        }

        /// <summary>
        /// Command 0x28: 00 history size, 01 log write pointer, 02 log read pointer, 05 stroke
        /// limit, 06 motor tally, 07 software version, 0D bootloader version.
        /// </summary>
        private byte[] Values(byte selector)
        {
            byte[] data;
            string text;
            switch (selector)
            {
                case 0x00: data = BitConverter.GetBytes((uint)unit.HistoryStream.Length); text = "history size"; break;
                case 0x01: data = BitConverter.GetBytes(unit.LogWritePointer); text = "log write pointer"; break;
                case 0x02: data = BitConverter.GetBytes(unit.LogReadPointer); text = "log read pointer"; break;
                case 0x05: data = BitConverter.GetBytes(unit.StrokeLimit); text = "stroke limit"; break;
                case 0x06: data = BitConverter.GetBytes(unit.MotorTally); text = "motor tally"; break;
                case 0x07: data = unit.SoftwareVersion; text = "software version"; break;
                case 0x0D: data = Encoding.ASCII.GetBytes(unit.BootloaderVersion); text = "bootloader version"; break;
                default:
                    UnitLog.Write("     value {0:X2}: unknown, failure reply", selector);
                    return Frames.Failure(0x28, new byte[] { selector });
            }
            string shown = selector == 0x0D ? "'" + unit.BootloaderVersion + "'"
                : data.Length == 4 ? BitConverter.ToUInt32(data, 0).ToString() : UnitLog.Hex(data);
            UnitLog.Write("     {0}: {1}", text, shown);
            return Frames.DataReply(0x28, selector, data);
        }

        private byte[] ClockRequest(bool set, byte[] payload)
        {
            if (set && payload.Length >= 4)
            {
                DateTime old = unit.Clock;
                unit.Clock = UnitMemory.FromSeconds(BitConverter.ToUInt32(payload, 0));
                UnitLog.Write("CLOCK {0:yyyy-MM-dd HH:mm:ss} -> {1:yyyy-MM-dd HH:mm:ss}", old, unit.Clock);
            }
            else
            {
                UnitLog.Write("     clock {0:yyyy-MM-dd HH:mm:ss}", unit.Clock);
            }
            return Frames.Reply(0x05, BitConverter.GetBytes(unit.ClockSeconds));
        }
    }
}
