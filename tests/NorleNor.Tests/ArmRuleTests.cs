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
            context.ProcessData(new[] { 0x3F, 0x00, 0x00, 0x00, 0x62, 0xB9 });
            Assert.IsType<CommandFailed>(context.armCommand);
            Assert.False(context.connected);

            context.armCommand = new Ping(context);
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
            while (!arm.Timeout && watch.ElapsedMilliseconds < 60000)
                Thread.Sleep(20);
            Assert.True(arm.Timeout);
            Assert.True(watch.ElapsedMilliseconds >= 5000);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ADownloadEndsAtTheEmptyBlockAndIsKeptOnlyWhenTheUnitConfirmsTheEnd(bool confirmed)
        {
            string folder = Path.Combine(Path.GetTempPath(), "norlenor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var comm = new Comm(new SerialPort("/dev/norlenor-no-unit"));
            var extract = new ArmExtract();
            extract.InitializeArmExtract(comm, "40555", "", "");
            extract.RmcFileName = Path.Combine(folder, "40555_1.rmc");
            int[] log = Enumerable.Range(0, 30).Select(i => (i * 7) & 0xFF).ToArray();

            extract.DownloadFile(FileType.rml);
            comm.DataReceived(Frame(0x21, 0x28, 0x07, 0x00, 0x01, 0x1E, 0x04, 0x00, 0x00));
            comm.DataReceived(Frame(0x21, 0x28, 0x07, 0x00, 0x02, 0x00, 0x04, 0x00, 0x00));
            comm.DataReceived(Frame(0x21, 0x0C, 0x00, 0x00));
            comm.DataReceived(Frame(new[] { 0x21, 0x0D, log.Length, 0x00 }.Concat(log).ToArray()));
            comm.DataReceived(Frame(0x21, 0x0D, 0x00, 0x00));
            comm.DataReceived(confirmed ? Frame(0x21, 0x0C, 0x00, 0x00) : Frame(0x21, 0x0B, 0x00, 0x00));

            string rml = Path.Combine(folder, "40555_1.rml");
            Assert.Equal(confirmed, extract.ExtractSuccess);
            Assert.Equal(confirmed, File.Exists(rml));
            if (confirmed)
                Assert.Equal(log, File.ReadAllBytes(rml).Select(b => (int)b));
            Directory.Delete(folder, true);
        }
    }
}
