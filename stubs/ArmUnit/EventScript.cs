// Stand-in for the ARM unit, written for this project: the unit's recorded past, played from a
// small script of actions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ArmUnit
{
    /// <summary>
    /// Plays the action script below against the unit's memory (protocol settings, tally) and
    /// records what the unit would have logged: events for the history, and the same events with
    /// per-stroke and status data for the log. Times are relative to a base date.
    /// </summary>
    public class EventScript
    {
        /// <summary>
        /// One action a line. "day D HH:MM:SS" starts a new moment D days after the base date;
        /// "startup battery|ac [charge%]" powers on; "wait S"; "button NAME"; "run continuous|protocol
        /// N" starts a run of N compressions; "pause" presses pause; "resume N" presses it again and
        /// gives N more; "warning MODULE ERROR" records a severity-1, persistent error; "shutdown".
        /// </summary>
        public static readonly string[] Actions =
        {
            "day 0 09:12:05", "startup battery 96", "wait 14", "button ADJUST_DOWN_BUTTON", "wait 6",
            "run continuous 160", "pause", "wait 14", "resume 120", "pause", "wait 8",
            "button MUTE_BUTTON", "wait 20", "shutdown",

            "day 0 16:41:30", "startup ac", "wait 10", "button ADJUST_DOWN_BUTTON", "wait 5",
            "run protocol 150", "pause", "wait 12", "shutdown",

            "day 1 08:03:40", "startup battery 88", "wait 8", "button ADJUST_DOWN_BUTTON", "wait 4",
            "run protocol 120", "run continuous 180", "pause", "wait 22", "button ADJUST_UP_BUTTON",
            "wait 3", "button ADJUST_DOWN_BUTTON", "wait 3", "resume 90", "pause", "wait 10", "shutdown",

            "day 2 13:20:15", "startup battery 41", "wait 6", "button ADJUST_DOWN_BUTTON", "wait 5",
            "run continuous 200", "pause", "warning 2 1", "wait 11", "run continuous 60",
            "run protocol 90", "pause", "wait 6", "shutdown",

            "day 2 17:05:00", "startup battery 38", "wait 45", "button MUTE_BUTTON", "wait 30", "shutdown",
        };

        /// <summary>
        /// How many of the last events the log still holds; the history holds them all.
        /// </summary>
        public const int LogEvents = 3;

        private readonly UnitMemory unit;
        private readonly TagCodes codes;
        private readonly Random random;
        private readonly List<Record> records = new List<Record>();
        private DateTime baseDate;
        private DateTime now;
        private int eventNumber;
        private int pending;
        private int charge = 100;
        private double runSeconds;
        private int strokeCount;
        private string lastRun = "RUN_CONTINUOUS";

        public EventScript(UnitMemory unit, TagCodes codes, DateTime baseDate)
        {
            this.unit = unit;
            this.codes = codes;
            this.baseDate = baseDate.Date;
            this.random = new Random((int)unit.SerialNumber);
        }

        public int EventCount
        {
            get { return eventNumber; }
        }

        public List<Record> HistoryRecords
        {
            get { return records.Where(r => !r.LogOnly).ToList(); }
        }

        public List<Record> LogRecords
        {
            get { return records.Where(r => r.EventNumber > eventNumber - LogEvents).ToList(); }
        }

        public void Play()
        {
            foreach (string line in Actions)
            {
                string[] part = line.Split(' ');
                switch (part[0])
                {
                    case "day":
                        now = baseDate.AddDays(int.Parse(part[1])) + TimeSpan.Parse(part[2], CultureInfo.InvariantCulture);
                        break;
                    case "startup":
                        Startup(part[1] == "battery", part.Length > 2 ? int.Parse(part[2]) : 100);
                        break;
                    case "wait":
                        now = now.AddSeconds(int.Parse(part[1]));
                        break;
                    case "button":
                        Add(part[1]);
                        break;
                    case "run":
                        Flush();
                        Compress(int.Parse(part[2]), part[1] == "protocol" ? "RUN_PROTOCOL" : "RUN_CONTINUOUS");
                        break;
                    case "pause":
                        Flush();
                        Add("PAUSE_BUTTON");
                        break;
                    case "resume":
                        Add("PAUSE_BUTTON");
                        Compress(int.Parse(part[1]), null);
                        break;
                    case "warning":
                        Warning(int.Parse(part[1]), int.Parse(part[2]));
                        break;
                    case "shutdown":
                        Shutdown();
                        break;
                    default:
                        throw new InvalidOperationException("unknown script action: " + line);
                }
            }
        }

        private void Startup(bool battery, int startCharge)
        {
            eventNumber++;
            charge = battery ? startCharge : 100;
            runSeconds = 0;
            Add("STARTUP");
            Add("POWER_BUTTON");
            Add(battery ? "BATTERY_PLUGGED_IN" : "AC_PLUGGED_IN");
            Add("COMPRESSIONS_TALLY", unit.MotorTally);
            now = now.AddSeconds(1);
            Status(true);
        }

        private void Shutdown()
        {
            Flush();
            Status(true);
            Add("COMPRESSIONS_TALLY", unit.MotorTally);
            Add("POWER_BUTTON");
            Add("UNIT_SHUT_DOWN");
            now = now.AddSeconds(1);
        }

        /// <summary>
        /// Closes the run segment with its compression count.
        /// </summary>
        private void Flush()
        {
            if (pending > 0)
            {
                Add("COMPRESSIONS", pending);
                pending = 0;
            }
        }

        /// <summary>
        /// Raw error value: severity bit 15, persistence bits 13-14, module bits 8-12, error 0-7.
        /// The module/error pair is taken from the definitions' ErrorCodes; when that pair is not
        /// there, the first entry with a non-zero error value is used.
        /// </summary>
        private void Warning(int module, int error)
        {
            ErrorCode entry = codes.Errors.FirstOrDefault(e => e.ModuleCode == module && e.ErrorValue == error)
                ?? codes.Errors.FirstOrDefault(e => e.ErrorValue != 0);
            if (entry == null)
            {
                return;
            }
            Flush();
            long raw = 0x8000 | (1 << 13) | ((entry.ModuleCode & 0x1F) << 8) | (entry.ErrorValue & 0xFF);
            records.Add(new Record { Time = now, Name = "ERROR", Value = raw, Size = 2, EventNumber = eventNumber });
            Add("PERSISTENT");
        }

        /// <summary>
        /// N compressions at the protocol rate and depth. In protocol mode each cycle of
        /// compressions is followed by the breaths. The log gets a TIMESTAMP and the stroke
        /// values for every compression; the run tag goes in the first compression's record.
        /// </summary>
        private void Compress(int count, string runTag)
        {
            double interval = 60.0 / unit.Rate;
            bool protocol = runTag == "RUN_PROTOCOL" || (runTag == null && lastRun == "RUN_PROTOCOL");
            if (runTag != null)
            {
                lastRun = runTag;
            }
            for (int i = 0; i < count; i++)
            {
                Log("TIMESTAMP", 0);
                if (i == 0 && runTag != null)
                {
                    Add(runTag);
                }
                Stroke();
                strokeCount++;
                if (strokeCount % 50 == 0)
                {
                    Status(false);
                }
                pending++;
                unit.MotorTally++;
                now = now.AddSeconds(interval);
                runSeconds += interval;
                if (protocol && (i + 1) % unit.CompressionsPerCycle == 0 && i + 1 < count)
                {
                    double breaths = unit.BreathsPerCycle * unit.BreathMilliseconds / 1000.0 + 1.0;
                    now = now.AddSeconds(breaths);
                }
            }
        }

        /// <summary>
        /// One stroke: positions in 1/240 in. from the piston's rest, durations in 10 us.
        /// </summary>
        private void Stroke()
        {
            int rest = 96 + random.Next(0, 4);
            int depth = unit.DepthThousandths * 240 / 1000 + random.Next(-6, 7);
            Log("STROKE_START", rest);
            Log("STROKE_INITIAL_POS", rest + random.Next(0, 3));
            Log("STROKE_DOWN_PWM", 700 + random.Next(-20, 21));
            Log("STROKE_DEC_DOWN", rest + depth - 70);
            Log("STROKE_DOWN_DURATION", 25000 + random.Next(-800, 801));
            Log("STROKE_DOWN_POSITION", rest + depth);
            Log("STROKE_HOLD_PWM", 350 + random.Next(-10, 11));
            Log("STROKE_HOLD_DURATION", 8000 + random.Next(-400, 401));
            Log("STROKE_HOLD_POS", rest + depth + random.Next(0, 3));
            Log("STROKE_ACC_UP", rest + depth - 40);
            Log("STROKE_DEC_UP", rest + 60);
            Log("STROKE_UP_PWM", 520 + random.Next(-20, 21));
            Log("STROKE_UP_DURATION", 26000 + random.Next(-800, 801));
            Log("STROKE_END_POS", rest + random.Next(0, 4));
            Log("STROKE_DEPTH", depth);
            Log("STROKE_DATA_1", 1800 + random.Next(-100, 101));
            Log("STROKE_DATA_2", 12 + random.Next(0, 5));
        }

        /// <summary>
        /// Supply, temperatures and battery figures; the charge drops a percent a minute of
        /// running. Standalone points get their own TIMESTAMP.
        /// </summary>
        private void Status(bool standalone)
        {
            if (standalone)
            {
                Log("TIMESTAMP", 0);
            }
            int nowCharge = Math.Max(0, charge - (int)(runSeconds / 60));
            Log("PVDD", 12000 + nowCharge * 45);
            Log("TEMPERATURE_1", 300 + (int)(runSeconds / 20));
            Log("TEMPERATURE_2", 285 + (int)(runSeconds / 30));
            Log("TEMPERATURE_3", 270);
            Log("BATTID", unit.BatterySerial % 65536);
            Log("BATTERY_CHARGE", nowCharge);
            Log("BATTERY_TEMPERATURE", 251 + (int)(runSeconds / 40));
            Log("BATTERY_DATA", 4050 + nowCharge);
            Log("BATTERY_DATA", 4045 + nowCharge);
        }

        private void Add(string name, long value = 0)
        {
            records.Add(new Record { Time = now, Name = name, Value = value, EventNumber = eventNumber });
        }

        private void Log(string name, long value)
        {
            records.Add(new Record { Time = now, Name = name, Value = value, LogOnly = true, EventNumber = eventNumber });
        }
    }
}
