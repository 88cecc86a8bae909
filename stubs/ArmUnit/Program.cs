// Stand-in for the ARM unit, written for this project. It is not the unit's firmware: it is a
// plain program that lets the project's code run against a serial port, answering from its own
// memory. It talks on stdin/stdout; ../arm-unit joins it to a pseudo-terminal with socat.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ArmUnit
{
    public static class Program
    {
        private const string Usage =
            "usage: ArmUnit.exe [--serial N] [--name NAME] [--charge PERCENT] [--definitions XML] [--log FILE]\n" +
            "                   [--pid-file FILE] [--args-file FILE]\n" +
            "Speaks the unit's protocol on stdin/stdout.";

        public static int Main(string[] args)
        {
            Dictionary<string, string> options;
            try
            {
                options = ParseOptions(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }

            UnitLog.Open(Option(options, "log", "/tmp/arm-unit/arm-unit.log"));
            uint serial = uint.Parse(Option(options, "serial", "40123"));
            int charge = int.Parse(Option(options, "charge", "85"));
            UnitMemory unit = new UnitMemory(serial, Option(options, "name", "Medic 7"), charge, -95);

            DateTime baseDate = unit.Clock.Date.AddDays(-3);
            uint startTally = 148230 + serial % 1000;
            unit.MotorTally = startTally;
            Record(unit, Option(options, "definitions", "RecordedDataDefinition.xml"), baseDate);

            UnitLog.Write("START serial {0}, name '{1}', clock {2:yyyy-MM-dd HH:mm:ss}, battery {3} %, mode {4}, streaming {5}, " +
                "tally {6}, log {7} bytes (pointers {8}..{9}), history {10} bytes",
                unit.SerialNumber, unit.DeviceName, unit.Clock, unit.BatteryCharge, unit.MaintenanceMode ? "maintenance" : "normal",
                unit.Streaming ? "on" : "off", unit.MotorTally, unit.LogStream.Length, unit.LogReadPointer, unit.LogWritePointer,
                unit.HistoryStream.Length);

            if (options.ContainsKey("pid-file"))
            {
                File.WriteAllText(options["pid-file"], Process.GetCurrentProcess().Id + "\n");
            }

            Serve(new Requests(unit, 256));
            UnitLog.Write("STOP  mode {0}, streaming {1}, name '{2}', clock {3:yyyy-MM-dd HH:mm:ss}",
                unit.MaintenanceMode ? "maintenance" : "normal", unit.Streaming ? "on" : "off", unit.DeviceName, unit.Clock);
            return 0;
        }

        /// <summary>
        /// Reads whatever arrives, answers every complete frame, until the input closes.
        /// </summary>
        private static void Serve(Requests requests)
        {
            Stream input = Console.OpenStandardInput();
            Stream output = Console.OpenStandardOutput();
            byte[] buffer = new byte[4096];
            while (true)
            {
                int count = input.Read(buffer, 0, buffer.Length);
                if (count <= 0)
                {
                    UnitLog.Write("input closed");
                    return;
                }
                foreach (byte[] reply in requests.Receive(buffer, count))
                {
                    output.Write(reply, 0, reply.Length);
                    output.Flush();
                }
            }
        }

        /// <summary>
        /// Plays the event script and stores the encoded streams in the unit's memory. Without the
        /// definitions file the unit still answers, with empty streams.
        /// </summary>
        private static void Record(UnitMemory unit, string definitions, DateTime baseDate)
        {
            if (!File.Exists(definitions))
            {
                UnitLog.Write("WARNING definitions {0} not found: the log and history are empty", definitions);
                Console.Error.WriteLine("warning: {0} not found: the log and history are empty", definitions);
                return;
            }
            TagCodes codes = new TagCodes(definitions);
            EventScript script = new EventScript(unit, codes, baseDate);
            script.Play();
            RecordStream encoder = new RecordStream(codes);
            unit.HistoryStream = encoder.Encode(script.HistoryRecords);
            unit.LogStream = encoder.Encode(script.LogRecords);
            UnitLog.Write("RECORDED {0} events from {1:yyyy-MM-dd} ({2} tags read from {3}); the log holds the last {4}",
                script.EventCount, baseDate, codes.Count, definitions, EventScript.LogEvents);
            if (encoder.Missing.Count > 0)
            {
                UnitLog.Write("WARNING the definitions lack {0}: those records are left out", string.Join(", ", encoder.Missing));
            }
        }

        private static Dictionary<string, string> ParseOptions(string[] args)
        {
            List<string> list = args.ToList();
            int fileIndex = list.IndexOf("--args-file");
            if (fileIndex >= 0 && fileIndex + 1 < list.Count)
            {
                List<string> lines = File.ReadAllLines(list[fileIndex + 1]).Where(l => l != "").ToList();
                list.RemoveRange(fileIndex, 2);
                list.InsertRange(0, lines);
            }
            var options = new Dictionary<string, string>();
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].StartsWith("--") || i + 1 >= list.Count)
                {
                    throw new ArgumentException("bad option: " + list[i]);
                }
                options[list[i].Substring(2)] = list[++i];
            }
            return options;
        }

        private static string Option(Dictionary<string, string> options, string name, string fallback)
        {
            return options.ContainsKey(name) ? options[name] : fallback;
        }
    }
}
