/*
 * Tests the Report tab's steps against files built by RecordFiles in a fresh temporary folder: a
 * .rmc and its log and history are written, decoded with the data or config definitions, and
 * passed to the report processors, view models and report writer. FormMain's private members are
 * reached by reflection on an instance created without running its constructor, with only the
 * fields each test needs set by hand. xUnit creates a new instance for each test, so every test
 * gets its own folder, and Dispose removes that folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using NorleNor.CalnoTor.Helpers;
using NorleNor.CalnoTor.Helpers.DataProcessors;
using NorleNor.CalnoTor.Models;
using NorleNor.CalnoTor.ViewModels;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using OxyPlot;
using OxyPlot.Annotations;
using Xunit;

namespace NorleNor.Tests
{
    /// <summary>
    /// The Report tab's jobs through the classes in the order FormMain joins them: the .rmc is
    /// decoded, its companions found and decoded, the views built and a report rendered.
    /// </summary>
    public class ReportTests : IDisposable
    {
        static readonly DateTime Day1 = new DateTime(2026, 11, 3, 9, 15, 0);
        static readonly DateTime Day2 = new DateTime(2026, 11, 5, 14, 40, 0);
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// A new GUID for each instance keeps tests that run in parallel from sharing files.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "norlenor-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Recursive delete; Directory.Delete throws if the folder is missing, so each test
            // creates it, either through RecordFiles.Write or directly.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A TIMESTAMP 5 s before Day1 opens the stream, followed by two events. The second tally,
        /// 1040, is the first tally, 1000, plus its 40 strokes. LoadRmc passes true for the log and
        /// false for the history, so only the log carries stroke records.
        /// </summary>
        static byte[] Stream(bool strokeData)
        {
            return new RecordFiles().Time("TIMESTAMP", Day1.AddSeconds(-5))
                .Event(Day1, "RUN_PROTOCOL", 40, strokeData, 1000, warning: true)
                .Event(Day2, "RUN_CONTINUOUS", 50, strokeData, 1040).Bytes;
        }

        static DataCollection Decode(string file)
        {
            // Data files are decoded with the data definitions, while the .rmc in LoadRmc uses the
            // config definitions.
            var decoder = new Decoder(file, RecordedDataDefinition.velralorDataTypeDef);
            decoder.ProcessRawData(RecordedDataDefinition);
            return decoder.armData;
        }

        static Definitions RecordedDataDefinition { get { return RecordFiles.Def; } }

        /// <summary>
        /// Copies every decoded event into a new collection and processes it, the same path the
        /// tests build by hand when they pick a single event.
        /// </summary>
        static DataCollection Select(string file)
        {
            var selected = new DataCollection();
            selected.AddRangeToCollection(Decode(file).ReturnArmDataList());
            selected.ProcessCollection();
            return selected;
        }

        static IEnumerable<Row> Rows(ViewModelReport report)
        {
            // Reads the report's private document field so the rendered tables can be checked
            // without parsing the PDF.
            var document = (Document)typeof(ViewModelReport).GetField("document", Private).GetValue(report);
            return document.Sections.Cast<Section>().SelectMany(s => s.Elements.OfType<Table>()).SelectMany(t => t.Rows.Cast<Row>());
        }

        static string Text(Cell cell)
        {
            // Only Text elements inside the cell's paragraphs are joined; any other content is
            // ignored.
            return string.Concat(cell.Elements.OfType<Paragraph>().SelectMany(p => p.Elements.OfType<Text>()).Select(t => t.Content));
        }

        /// <summary>The unit's folder holds the companions the .rmc names, as FormMain looks them up.</summary>
        string UnitFile(string name)
        {
            // The serial matches the one LoadRmc writes, so the returned paths are the companions
            // the .rmc names.
            return Path.Combine(folder, "35001234", name);
        }

        RmcDataReportProcessor LoadRmc(out string rmc)
        {
            rmc = RecordFiles.Write(folder, "35001234", "20261105_150000", Stream(true), Stream(false));
            var decoder = new Decoder(rmc, RecordedDataDefinition.velralorConfigDataTypeDef);
            decoder.ProcessRawData(RecordedDataDefinition);
            return new RmcDataReportProcessor(decoder.RMC);
        }

        [Fact]
        public void AUnitsFilesDecodeIntoMarkedEventDays()
        {
            string rmc;
            var processor = LoadRmc(out rmc);
            Assert.Equal("35001234", processor.DeviceSerialNumber);
            // RmhFileName is a bare file name, which is why UnitFile joins it to the unit's
            // folder.
            Assert.Equal(Path.GetFileName(Path.ChangeExtension(rmc, ".rmh")), processor.RmhFileName);

            var history = new ViewModelRmx(Decode(UnitFile(processor.RmhFileName)));
            history.SetSourceType("rmh");
            var headers = history.GetEventHeaders();
            // The first event begins at the leading TIMESTAMP, 5 s before its STARTUP.
            Assert.Equal(new[] { Day1.AddSeconds(-5), Day2 }, headers.Select(h => h.Item1));
            Assert.Equal(new[] { true, true }, headers.Select(h => h.Item2));
            // Item3 follows the warning flag each event was written with.
            Assert.Equal(new[] { true, false }, headers.Select(h => h.Item3));

            // Any time on Day2's date selects that day's event; its length, 10 + 50 × 0.6 + 30 =
            // 70 s, gives 00:01:10.
            var day2 = history.GetEvents2Header(new List<DateTime> { Day2.Date.AddHours(23) }).Single();
            Assert.Equal("rmh", day2.Item3);
            Assert.Equal("00:01:10", day2.Item4);
        }

        [Fact]
        public void AUnitsFolderPutsItsSerialNumberInTheUnitList()
        {
            string rmc;
            LoadRmc(out rmc);
            // A Reports folder sits beside the unit folder, and the assertion below requires that
            // only the serial folder is listed.
            Directory.CreateDirectory(Path.Combine(folder, "Reports"));
            // The constructor doesn't run, so DirSearch sees only the fields set here.
            var form = FormatterServices.GetUninitializedObject(typeof(FormMain));
            var units = new System.ComponentModel.BindingList<string>();
            typeof(FormMain).GetField("reportArmSnList", Private).SetValue(form, units);

            typeof(FormMain).GetMethod("DirSearch", Private).Invoke(form, new object[] { folder });

            Assert.Equal(new[] { "35001234" }, units);
        }

        [Fact]
        public void HistoryEventsJoinTheLogOnesOnceEach()
        {
            string rmc;
            var processor = LoadRmc(out rmc);
            DateTime day0 = Day1.AddDays(-1);
            // The history now holds an earlier day's event and ends with a STARTUP at the same
            // time as the log's first event. The expected result keeps the earlier history event
            // and lists the shared start only once, from the log.
            File.WriteAllBytes(UnitFile(processor.RmhFileName), new RecordFiles().Time("TIMESTAMP", day0.AddSeconds(-5))
                .Event(day0, "RUN_CONTINUOUS", 20, false, 980).Time("STARTUP", Day1.AddSeconds(-5)).Bytes);
            var form = FormatterServices.GetUninitializedObject(typeof(FormMain));
            foreach (var view in new[] { "rml", "rmh" })
            {
                var viewModel = new ViewModelRmx(Decode(UnitFile(view == "rml" ? processor.RmlFileName : processor.RmhFileName)));
                viewModel.SetSourceType(view);
                typeof(FormMain).GetProperty(view == "rml" ? "ViewRml" : "ViewRmh", Private).SetValue(form, viewModel);
            }

            // Reads ViewRml and ViewRmh, both set above, and fills ViewRmx.
            typeof(FormMain).GetMethod("CombineRmhAndRml", Private).Invoke(form, null);

            var combined = (ViewModelRmx)typeof(FormMain).GetProperty("ViewRmx", Private).GetValue(form);
            Assert.Equal(new[] { "rmh", "rml", "rml" }, combined.rmx.dataCollection.Select(e => e.SourceType));
            Assert.Equal(new[] { day0.AddSeconds(-5), Day1.AddSeconds(-5), Day2 }, combined.GetEventHeaders().Select(h => h.Item1));
        }

        [Theory]
        [InlineData(30, 1)]
        [InlineData(31, 2)]
        public void AStartupOpensANewEventOnlyAfterAGapOfOver30Seconds(int gap, int events)
        {
            var records = new RecordFiles().Time("TIMESTAMP", Day1.AddSeconds(-5)).Event(Day1, "RUN_PROTOCOL", 3, false, 10);
            // The first event ends at its shut down: 10 + 3 × 0.6 + 30 = 41.8 s after Day1.
            DateTime lastTime = Day1.AddSeconds(10 + 3 * 0.6 + 30);
            // A gap of 30 s keeps the second STARTUP inside the first event, while 31 s opens a
            // second event.
            records.Event(lastTime.AddSeconds(gap), "RUN_PROTOCOL", 3, false, 13);
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "gap.rmh");
            File.WriteAllBytes(file, records.Bytes);
            Assert.Equal(events, Decode(file).dataCollection.Count);
        }

        [Theory]
        [InlineData("rml", false, "")]
        [InlineData("rmh", true, "Case 7")]
        public void APdfReportIsWrittenForAnEvent(string fileType, bool localTime, string eventId)
        {
            string rmc;
            var rmcProcessor = LoadRmc(out rmc);
            DataCollection decoded = Decode(UnitFile(fileType == "rml" ? rmcProcessor.RmlFileName : rmcProcessor.RmhFileName));
            var selected = new DataCollection();
            // Picks the first event by its start, the TIMESTAMP 5 s before Day1.
            selected.AddRangeToCollection(new List<DataEvent> { decoded.FindDataEventDateTime(Day1.AddSeconds(-5)) });
            selected.ProcessCollection();
            // The .rmc's time difference is passed to the processor as the correction.
            TimeSpan correctTime = TimeSpan.Parse(rmcProcessor.TimeDifference);
            ArmDataReportProcessor processor = fileType == "rml"
                ? (ArmDataReportProcessor)new RmlDataReportProcessor(selected, localTime, correctTime)
                : new RmhDataReportProcessor(selected, localTime, correctTime);

            string reports = Path.Combine(folder, "Reports");
            var report = new ViewModelReport(rmcProcessor, processor, eventId, reports);

            Assert.StartsWith(Path.Combine(reports, "35001234"), Path.GetFullPath(report.ReportFileName));
            DateTime start = fileType == "rml" ? ((RmlDataReportProcessor)processor).EventStartDate : ((RmhDataReportProcessor)processor).EventStartDate;
            // The file name begins with the event start as yyyy-MM-ddTHHmmss, then the event id,
            // or the start date when the id is empty.
            Assert.StartsWith(string.Format("{0:yyyy-MM-ddTHHmmss}_{1}_", start, eventId == "" ? start.ToString("yyyy-MM-dd") : eventId), Path.GetFileName(report.ReportFileName));
            // A lower bound on size shows the PDF was rendered, not just created.
            Assert.True(new FileInfo(report.ReportFileName).Length > 10000);
        }

        [Fact]
        public void ABatteryChangeListsBothBatteriesWithOneFormOfSerialNumber()
        {
            string rmc;
            var rmcProcessor = LoadRmc(out rmc);
            string file = UnitFile("battery.rml");
            // BATTERY_CHARGE is a one-byte value; the battery is unplugged at 5 s and a second
            // BATTID follows the plug-in at 9 s.
            File.WriteAllBytes(file, new RecordFiles().Time("TIMESTAMP", Day1.AddSeconds(-5)).Time("STARTUP", Day1)
                .Value("BATTID", 123).Value("BATTERY_CHARGE", 80, 1).Time("BATTERY_UNPLUGGED", Day1.AddSeconds(5))
                .Time("BATTERY_PLUGGED_IN", Day1.AddSeconds(9)).Value("BATTID", 456).Time("UNIT_SHUT_DOWN", Day1.AddSeconds(20)).Bytes);

            var report = new ViewModelReport(rmcProcessor, new RmlDataReportProcessor(Select(file), false, TimeSpan.Zero), "", Path.Combine(folder, "Reports"));

            var serials = Rows(report).Where(r => Text(r.Cells[1]) == "BATTERY SERIAL NUMBER").Select(r => Text(r.Cells[2]));
            // Each BATTID, 123 and then 456, appears twice and in the same nine-character form.
            Assert.Equal(new[] { "550000123", "550000123", "550000456", "550000456" }, serials);
        }

        [Fact]
        public void TheLegendColoursMatchThePlotsAndAHistoryEndingInARunCountsIt()
        {
            var legend = new RmhDataReportProcessor().GenerateTimeChartLegend().Annotations.OfType<LineAnnotation>().ToList();
            Assert.Equal(OxyColors.Green, legend.Single(a => a.Text == "ON").Color);
            Assert.Equal(OxyColors.Red, legend.Single(a => a.Text == "OFF").Color);

            // The unit stopped while compressing: no pause or shut down follows the run.
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "run.rmh");
            File.WriteAllBytes(file, new RecordFiles().Time("TIMESTAMP", Day1.AddSeconds(-5)).Time("STARTUP", Day1)
                .Value("COMPRESSIONS_TALLY", 1000, 4).Time("RUN_CONTINUOUS", Day1.AddSeconds(10))
                .Value("COMPRESSIONS_TALLY", 1050, 4).Value("COMPRESSIONS", 50).Bytes);
            // Here 50 equals both the tally rise from 1000 to 1050 and the COMPRESSIONS value.
            Assert.Equal(50, new RmhDataReportProcessor(Select(file), false, TimeSpan.Zero).totalCompressionCount);
        }
    }
}
