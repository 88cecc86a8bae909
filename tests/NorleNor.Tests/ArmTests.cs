/*
 * Runs ARM against a separate unit process on a pseudo-terminal. ArmUnit is shared by the class's
 * tests as a class fixture and stops and starts that process through the stubs/arm-unit script,
 * passing the tty number, serial number and charge the assertions expect. Each test's ArmTests
 * instance opens the port and sets maintenance mode with streaming off, and its Dispose turns both
 * back and closes the port. Wait paces each command by polling currentState until it reaches Idle
 * or CommandFailed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Communication;
using NorleNor.ArmCore;
using Xunit;

namespace NorleNor.Tests
{
    /// <summary>
    /// Starts the ARM unit stand-in (stubs/arm-unit) on its own pseudo-terminal for the tests of
    /// this class, and stops it after them.
    /// </summary>
    public class ArmUnit : IDisposable
    {
        /// <summary>
        /// The 47 here and the --acm 47 passed at start name the same device, so one cannot change
        /// without the other.
        /// </summary>
        public const string Tty = "/dev/ttyACM47";
        static readonly string Root = FindRoot();
        static readonly string StateDir = Path.Combine(Path.GetTempPath(), "norlenor-test-unit");

        public ArmUnit()
        {
            Run("stop");
            Run("start", "--acm", "47", "--serial", "40555", "--charge", "85");
        }

        public void Dispose()
        {
            Run("stop");
        }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends in a separator, and trimming it makes each step go up a level:
            // /repo/bin/ becomes /repo/bin, then /repo. If no ancestor holds stubs/arm-unit,
            // GetDirectoryName reaches null at the root and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "stubs", "arm-unit")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        static void Run(params string[] args)
        {
            var start = new ProcessStartInfo(Path.Combine(Root, "stubs", "arm-unit"), string.Join(" ", args)) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["ARM_UNIT_DIR"] = StateDir;
            using (var process = Process.Start(start))
            {
                // Reading the output to its end before WaitForExit keeps the script from blocking
                // on a full pipe while this side waits for it to exit.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
        }
    }

    /// <summary>
    /// The Extract tab's jobs through ARM and its states, in the order FormMain drives them,
    /// against the unit stand-in.
    /// </summary>
    public class ArmTests : IClassFixture<ArmUnit>, IDisposable
    {
        readonly ARM arm = new ARM(ArmUnit.Tty);
        readonly string folder = Path.Combine(Path.GetTempPath(), "norlenor-" + Guid.NewGuid().ToString("N"));

        public ArmTests()
        {
            Assert.True(arm.InitializePort());
            Wait();
            arm.SetMode(MODE.MAINTENANCE);
            Wait();
            arm.SetStream(STREAMING.DISABLE);
            Wait();
            arm.RequestSerialNumber();
            Wait();
        }

        public void Dispose()
        {
            arm.SetMode(MODE.NORMAL);
            Wait();
            arm.SetStream(STREAMING.ENABLE);
            Wait();
            arm.ClosePort();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Returns the state name even when the limit runs out, so asserting Idle catches a command
        /// that never settled.
        /// </summary>
        string Wait(int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (arm.currentState != typeof(Idle) && arm.currentState != typeof(CommandFailed) && watch.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(20);
            return arm.currentState.Name;
        }

        [Fact]
        public void ConnectingReadsTheUnitsValues()
        {
            arm.RequestSerialNumber(); Wait();
            arm.RequestMotorTally(); Wait();
            arm.RequestMotorConfig(); Wait();
            arm.RequestArmProtocol(); Wait();
            arm.RequestBatteryInformation(); Wait();
            arm.RequestArmSoftwareVersion(); Wait();
            arm.RequestArmBootloaderVersion(); Wait();
            // This request is not waited on here; the Wait inside the first assertion settles it
            // and checks that it ended in Idle.
            arm.RequestDeviceName();

            Assert.Equal("Idle", Wait());
            Assert.Equal("40555", arm.ArmSerialNumber);
            Assert.Equal(85, arm.BatteryCharge);
            Assert.Equal("2.14", arm.UnitSoftwareVersion);
            Assert.Equal("1.03", arm.UnitBootloaderVersion);
            Assert.Equal("Medic 7", arm.DeviceName);
        }

        [Fact]
        public void OnlyTheTtyThatTheMakersByIdLinkNamesIsListed()
        {
            // FormMain is made without running its constructor, so only the port listing runs and
            // no window is set up.
            var form = (FormMain)FormatterServices.GetUninitializedObject(typeof(FormMain));
            List<string> ports = form.GetFriendlyPortNames();
            Assert.Contains(ArmUnit.Tty, ports);
            // As many ports as the maker's links: ttyS* and the like stay out.
            Assert.Equal(Directory.GetFiles("/dev/serial/by-id", "*Velralor*").Length, ports.Count);
        }

        [Fact]
        public void SettingTheNameRenamesTheUnit()
        {
            arm.SetDeviceName("Ladder 3");
            Wait();
            arm.RequestDeviceName();
            Assert.Equal("Idle", Wait());
            Assert.Equal("Ladder 3", arm.DeviceName);
        }

        [Fact]
        public void SettingTheClockSetsTheUnitToUtcNow()
        {
            arm.SetArmDateTime();
            Wait();
            arm.RequestArmDateTime();
            Assert.Equal("Idle", Wait());
            // UnitTime must parse to a time within three seconds either side of the current UTC
            // time.
            Assert.InRange((DateTime.UtcNow - DateTime.Parse(arm.UnitTime)).TotalSeconds, -3, 3);
        }

        string ExtractRmc()
        {
            arm.ResetExtractData();
            arm.WorkingDirectory = folder;
            arm.RequestArmDateTime();
            Wait();
            arm.SendDataExtract(FileType.rmc);
            // The pause gives the state time to become CreateRmcFile before the loop tests it.
            Thread.Sleep(100);
            int packet = 0, last = 0;
            // A packet is requested only when RmcConfigurationSize has not grown since the
            // previous poll, numbering them 0, 1, 2 in turn. While data keeps arriving the loop
            // only waits, and it ends once the state leaves CreateRmcFile.
            while (arm.currentState == typeof(CreateRmcFile))
            {
                if (arm.RmcConfigurationSize == last)
                    arm.SendDataExtract(packet++);
                Thread.Sleep(60);
                last = arm.RmcConfigurationSize;
            }
            return arm.RmcFilePath;
        }

        [Fact]
        public void ExtractingWritesTheConfigurationLogAndHistory()
        {
            string rmc = ExtractRmc();
            foreach (FileType fileType in new[] { FileType.rml, FileType.rmh })
            {
                arm.SendDataExtract(fileType);
                Thread.Sleep(100);
                var watch = Stopwatch.StartNew();
                // FormMain's progress worker reads DownloadProgress, which moves the download on.
                while (arm.currentState == typeof(ExtractData) && arm.DownloadProgress >= 0 && !arm.Timeout && watch.ElapsedMilliseconds < 60000)
                    Thread.Sleep(100);
            }
            arm.ExitPostExtractState();

            Assert.True(arm.rmlExtractComplete && arm.rmhExtractComplete);
            string[] lines = File.ReadAllLines(rmc);
            // The headers must appear in exactly this order, and the keys run from Config_00 to
            // Config_32 with no gaps, with {0:00} padding single digits.
            Assert.Equal(new[] { "[Device]", "[Basic]", "[Config]", "[Log]", "[History]" }, lines.Where(l => l.StartsWith("[")));
            Assert.Equal(Enumerable.Range(0, 33).Select(i => string.Format("Config_{0:00}", i)), lines.Where(l => l.StartsWith("Config_")).Select(l => l.Split('=')[0]));
            // Config_09 is kept with an empty value, while Config_01 shows its bytes as
            // space-separated hex pairs.
            Assert.Contains("Config_09=", lines);
            Assert.Contains("Config_01=6B 9E 00 00", lines);
            foreach (string companion in new[] { ".rml", ".rmh" })
                Assert.True(new FileInfo(Path.ChangeExtension(rmc, companion)).Length > 100);
        }

        [Fact]
        public void ACancelledDownloadLeavesItsNotesInTheRmc()
        {
            string rmc = ExtractRmc();
            arm.SendDataExtract(FileType.rml);
            Thread.Sleep(300);
            // Stopping while the rml download runs, then handling the error with all three flags
            // set, must write the abort and log-error notes under their headers and leave no .rml
            // file.
            arm.StopArmExtract();
            arm.ExtractFileErrorHandling(true, true, true);

            string text = File.ReadAllText(rmc);
            Assert.Contains("[History]" + Environment.NewLine + "USER ABORTED OPERATIONS!", text);
            Assert.Contains("[Log]" + Environment.NewLine + "ERROR DOWNLOADING LOG FILE!", text);
            Assert.False(File.Exists(Path.ChangeExtension(rmc, ".rml")));
        }
    }
}
