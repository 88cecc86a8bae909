/*
 * Pushes the unit's reply frames straight into the parsing code, with no unit attached, and checks
 * which state each command lands in. Frame gives every reply its CRC16 so the parser accepts it.
 * The ping and date-time tests drive an ArmCommandContext, and the timeout test waits on an ARM
 * whose port leads nowhere. The download theory hands ArmExtract its replies in the order
 * DownloadFile asks for them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Communication;
using NorleNor.ArmCore;
using NorleNor.ArmCore.Arm;
using Xunit;

namespace NorleNor.Tests
{
    /// <summary>
    /// The rules the unit's commands and downloads rest on, fed the unit's replies directly.
    /// </summary>
    public class ArmRuleTests
    {
        /// <summary>
        /// Narrows each int to a byte, appends the CRC16 seeded with 0xFFFF, and widens the result
        /// back to ints for ProcessData and DataReceived.
        /// </summary>
        static List<int> Frame(params int[] bytes)
        {
            byte[] frame = bytes.Select(b => (byte)b).ToArray();
            return new CRC().AppendBytes(frame, new CRC().CRC16(frame, 0xFFFF)).Select(b => (int)b).ToList();
        }

        [Fact]
        public void AWrongPingReplyFailsTheCommandAndTheEchoConnects()
        {
            var context = new ArmCommandContext();
            context.armCommand = new Ping(context);
            // A reply that is not the ping response moves the context to CommandFailed and leaves
            // connected false.
            context.ProcessData(new[] { 0x3F, 0x00, 0x00, 0x00, 0x62, 0xB9 });
            Assert.IsType<CommandFailed>(context.armCommand);
            Assert.False(context.connected);

            context.armCommand = new Ping(context);
            // CMD_PING_RESPONSE is CMD_PING with its CRC, and Frame adds the reply's own CRC.
            // Accepting it sets connected and returns the context to Idle.
            context.ProcessData(Frame(CONSTANTS.CMD_PING_RESPONSE.Select(b => (int)b).ToArray()).ToArray());
            Assert.IsType<NorleNor.ArmCore.Idle>(context.armCommand);
            Assert.True(context.connected);
        }

        [Fact]
        public void ACommandLeftUnansweredTimesOutAfterFiveSeconds()
        {
            var arm = new ARM("/dev/norlenor-no-unit");
            var watch = Stopwatch.StartNew();
            arm.RequestSerialNumber();
            // Polls every 20 ms for up to 60 s, so a timeout that never fires fails the assertion
            // instead of hanging the run. The next check rejects a timeout that fires before five
            // seconds.
            while (!arm.Timeout && watch.ElapsedMilliseconds < 60000)
                Thread.Sleep(20);
            Assert.True(arm.Timeout);
            Assert.True(watch.ElapsedMilliseconds >= 5000);
        }

        [Theory]
        [InlineData(FileType.rml, true, true)]
        [InlineData(FileType.rml, false, true)]
        [InlineData(FileType.rml, true, false)]
        [InlineData(FileType.rmh, true, true)]
        public void ADownloadIsKeptOnlyWhenTheUnitConfirmsTheEndAndTheFileIsWritten(FileType fileType, bool confirmed, bool writable)
        {
            string folder = Path.Combine(Path.GetTempPath(), "norlenor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // An open port with no unit on it; the unit's replies are handed in below.
            var comm = new Comm(new SerialPort("/dev/ptmx"));
            var extract = new ArmExtract();
            extract.InitializeArmExtract(comm, "40555", "", "");
            // The gone folder is never created, so the unwritable cases have nowhere to write the
            // file.
            string rmc = Path.Combine(folder, writable ? "" : "gone", "40555_1.rmc");
            extract.RmcFileName = rmc;
            int[] log = Enumerable.Range(0, 30).Select(i => (i * 7) & 0xFF).ToArray();
            int end = fileType == FileType.rml ? 0x0C : 0x0B;
            var pointers = fileType == FileType.rml
                ? new[] { Frame(0x21, 0x28, 0x07, 0x00, 0x01, 0x1E, 0x04, 0x00, 0x00), Frame(0x21, 0x28, 0x07, 0x00, 0x02, 0x00, 0x04, 0x00, 0x00) }
                : new[] { Frame(0x21, 0x28, 0x07, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00) };

            extract.DownloadFile(fileType);
            // Pointer replies come first, then the end reply, one data reply carrying the log's
            // length and bytes, an empty data reply and the final end reply.
            foreach (var pointer in pointers)
                comm.DataReceived(pointer);
            comm.DataReceived(Frame(0x21, end, 0x00, 0x00));
            comm.DataReceived(Frame(new[] { 0x21, 0x0D, log.Length, 0x00 }.Concat(log).ToArray()));
            comm.DataReceived(Frame(0x21, 0x0D, 0x00, 0x00));
            // Unconfirmed: the history's end reply to the log's end request.
            comm.DataReceived(Frame(0x21, confirmed ? end : 0x0B, 0x00, 0x00));

            string file = Path.ChangeExtension(rmc, fileType.ToString());
            // Only the two confirmed, writable cases expect a file whose bytes equal the 30-byte
            // log. The others expect no file, ExtractSuccess false and ExtractTimeout within ten
            // seconds.
            bool kept = confirmed && writable;
            Assert.Equal(kept, extract.ExtractSuccess);
            Assert.Equal(kept, File.Exists(file));
            if (kept)
                Assert.Equal(log, File.ReadAllBytes(file).Select(b => (int)b));
            else
            {
                var watch = Stopwatch.StartNew();
                while (!extract.ExtractTimeout && watch.ElapsedMilliseconds < 10000)
                    Thread.Sleep(50);
                Assert.True(watch.ElapsedMilliseconds < 10000);
            }
            comm.ClosePort();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ADateTimeReplyWithoutTheSuccessPrefixSetsNoTime()
        {
            var context = new ArmCommandContext();
            context.armCommand = new ArmDateTime(context);
            context.ProcessData(Frame(0x3F, 0x05, 0x04, 0x00, 0x10, 0x20, 0x30, 0x40).ToArray());
            Assert.IsType<ArmDateTime>(context.armCommand);
            Assert.Equal("", context.unitTime);
        }
    }
}
