/*
 * Builds the byte streams of a unit's recorded-data files and writes them to disk together with
 * the text .rmc file that names them. Each record is one header byte, holding a tag code and a
 * size, followed by its value in big-endian order. Time, Value and Event append to one shared byte
 * list and return the same instance, so calls chain in the order the records should appear. Bytes
 * takes a snapshot of that list, and Write stores the log and history snapshots beside a generated
 * .rmc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNor.CalnoTor.Helpers;

namespace NorleNor.Tests
{
    /// <summary>
    /// Writes a unit's .rmc, .rml and .rmh files the way the program stores them, with records
    /// coded by the tag names of the program's own RecordedDataDefinition.xml.
    /// </summary>
    class RecordFiles
    {
        public static readonly Definitions Def = new Definitions();
        static readonly DateTime Epoch = new DateTime(2000, 1, 1);
        readonly List<byte> bytes = new List<byte>();

        public RecordFiles Time(string tag, DateTime time)
        {
            // Stores a time as whole seconds after Epoch in four bytes; for example, a time 90.7 s
            // after Epoch is written as 90.
            return Value(tag, (long)(time - Epoch).TotalSeconds, 4);
        }

        public RecordFiles Value(string tag, long value, int size = 2)
        {
            // Finds the code whose history tag name, after its first underscore, equals the tag;
            // Single throws when no entry or several entries match, and a name without an
            // underscore is compared whole.
            int code = Def.velralorDataTypeDef[0].Single(d => d.Value.historyTagName.Substring(d.Value.historyTagName.IndexOf('_') + 1) == tag).Key;
            // The code sits above the two low bits, which hold the size, with 4 written as 3
            // because 4 does not fit in two bits; code 5 with size 2 gives 22.
            bytes.Add((byte)((code << 2) | (size == 4 ? 3 : size)));
            // The most significant byte comes first, and the cast keeps only the low 8 bits of
            // each shift, so 500 in two bytes gives 0x01 then 0xF4.
            for (int i = size - 1; i >= 0; i--)
                bytes.Add((byte)(value >> (8 * i)));
            return this;
        }

        /// <summary>An event: STARTUP, a run with its strokes, a pause, the tally and a shut down.</summary>
        public RecordFiles Event(DateTime start, string run, int strokes, bool strokeData, long tally, bool warning = false)
        {
            Time("STARTUP", start).Value("COMPRESSIONS_TALLY", tally, 4);
            // The run starts 10 s after STARTUP.
            DateTime t = start.AddSeconds(10);
            Time(run, t);
            // The clock advances 600 ms per stroke even when no stroke records are written, so the
            // pause and shut down times depend on the stroke count either way.
            for (int i = 0; i < strokes; i++, t = t.AddMilliseconds(600))
            {
                if (!strokeData) continue;
                Time("TIMESTAMP", t).Time(run, t).Value("STROKE_START", 0).Value("STROKE_DEPTH", 500).Value("STROKE_DOWN_DURATION", 15000)
                    .Value("STROKE_DOWN_POSITION", 500).Value("STROKE_HOLD_DURATION", 5000).Value("STROKE_HOLD_POS", 500)
                    .Value("STROKE_UP_DURATION", 14000).Value("STROKE_END_POS", 0).Value("PVDD", 24100).Value("TEMPERATURE_1", 253);
            }
            // t is now 10 s plus 0.6 s per stroke after start.
            Time("PAUSE_BUTTON", t);
            if (warning)
                Value("ERROR", 0xA201);
            // The shut down comes 30 s after t, so an event lasts 10 + 0.6 × strokes + 30 seconds:
            // for 50 strokes that is 70 s. The closing tally is the opening one plus strokes.
            return Time(run, t.AddSeconds(15)).Time("PAUSE_BUTTON", t.AddSeconds(20))
                .Value("COMPRESSIONS_TALLY", tally + strokes, 4).Value("COMPRESSIONS", strokes).Time("UNIT_SHUT_DOWN", t.AddSeconds(30));
        }

        /// <summary>
        /// ToArray copies the list, so later chained calls don't change an array that was already
        /// taken.
        /// </summary>
        public byte[] Bytes { get { return bytes.ToArray(); } }

        /// <summary>
        /// Writes &lt;folder&gt;\&lt;serial&gt;\&lt;serial&gt;_&lt;stamp&gt;.rmc with its .rml and .rmh and
        /// returns the .rmc's path.
        /// </summary>
        public static string Write(string folder, string serial, string stamp, byte[] log, byte[] history)
        {
            string dir = Path.Combine(folder, serial);
            Directory.CreateDirectory(dir);
            // The shared base path, without extension, of all three files.
            string name = Path.Combine(dir, serial + "_" + stamp);
            File.WriteAllBytes(name + ".rml", log);
            File.WriteAllBytes(name + ".rmh", history);
            var lines = new List<string> { "[Device]", "DeviceType=RALVIBEX", "", "[Basic]", "PC=2026/11/05 15:00:00", "App_Version=1.0.0.0",
                "App_Build_Date=2026/11/01", "Unit=2026/11/05 15:00:07", "Battery_SN=4242", "Battery_Charge=87", "Current_compressions=1500",
                "Next_maintenance=98", "Boot_Version=1.2", "Code_version=2.5", "", "[Config]" };
            // Config_00 to Config_32 inclusive makes 33 lines; only a few carry a value, and the
            // rest are empty.
            for (int i = 0; i <= 32; i++)
                lines.Add(string.Format("Config_{0:00}={1}", i, i == 1 ? "92 13 16 02" : i == 2 ? "00 B6 70 24" : i == 3 ? "66 1E 34 08 00 02 0A 00 DC 05" : i == 30 ? "41 52 4D 2D 37" : ""));
            // The log and history entries hold full paths, not bare file names.
            lines.AddRange(new[] { "", "[Log]", "File_name=" + name + ".rml", "", "[History]", "File_name=" + name + ".rmh" });
            File.WriteAllLines(name + ".rmc", lines);
            return name + ".rmc";
        }
    }
}
