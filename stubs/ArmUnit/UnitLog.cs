// Stand-in for the ARM unit, written for this project: its activity log.
using System;
using System.IO;
using System.Linq;

namespace ArmUnit
{
    /// <summary>
    /// One line per request and per change of mode, streaming, session, name or clock, so a person
    /// can follow what the PC asked of the unit. Lines are flushed as they are written.
    /// </summary>
    public static class UnitLog
    {
        private static StreamWriter writer;

        public static void Open(string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            writer = new StreamWriter(path, true);
            writer.AutoFlush = true;
        }

        public static void Write(string format, params object[] args)
        {
            string text = args.Length > 0 ? string.Format(format, args) : format;
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, text);
            lock (typeof(UnitLog))
            {
                if (writer != null)
                {
                    writer.WriteLine(line);
                }
                else
                {
                    Console.Error.WriteLine(line);
                }
            }
        }

        public static string Hex(byte[] data, int max = 24)
        {
            string text = BitConverter.ToString(data.Take(max).ToArray()).Replace("-", " ");
            return data.Length > max ? text + string.Format(" ... ({0} bytes)", data.Length) : text;
        }
    }
}
