/*
 * Builds record streams and configuration files with RecordFiles, decodes them with the
 * definitions in RecordFiles.Def, and checks the resulting events, errors and fields. DecodeOne
 * passes each stream through a temporary .rmh file, since Decoder takes a file path, and requires
 * exactly one event. The last test reaches the main form's private file-name check by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using NorleNor.CalnoTor.Helpers;
using NorleNor.CalnoTor.Helpers.DataProcessors;
using NorleNor.CalnoTor.Models;
using Xunit;

namespace NorleNor.Tests
{
    /// <summary>
    /// The rules the Report tab rests on: record lengths, configuration slots, error lookup and
    /// the Event ID check.
    /// </summary>
    public class DecoderTests
    {
        static readonly DateTime Start = new DateTime(2026, 11, 3, 9, 15, 0);

        static DataEvent DecodeOne(RecordFiles records)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rmh");
            File.WriteAllBytes(file, records.Bytes);
            var decoder = new Decoder(file, RecordFiles.Def.velralorDataTypeDef);
            decoder.ProcessRawData(RecordFiles.Def);
            File.Delete(file);
            // Single throws unless exactly one event is decoded, so a stream that splits or yields
            // nothing fails here.
            return decoder.armData.dataCollection.Single();
        }

        [Fact]
        public void RecordsCarryOneTwoOrFourBytesAndARevisionKeepsKnownTags()
        {
            // The third Value argument sets the byte width, 1 or 4 here, and PVDD omits it. The
            // HISTORY_REVISION record sits mid-stream, and the tags after it must still decode.
            var dataEvent = DecodeOne(new RecordFiles().Time("TIMESTAMP", Start.AddSeconds(-2)).Time("STARTUP", Start)
                .Value("BATTERY_CHARGE", 0xFE, 1).Value("PVDD", 0x5E24).Value("HISTORY_REVISION", 3, 1)
                .Value("COMPRESSIONS_TALLY", 0x01020304, 4).Time("UNIT_SHUT_DOWN", Start.AddSeconds(40)));

            Assert.Equal(0xFE, dataEvent.FindAllDataTagsByName("BATTERY_CHARGE").Single().GetDataValue());
            Assert.Equal(0x5E24, dataEvent.FindAllDataTagsByName("PVDD").Single().GetDataValue());
            Assert.Equal(0x01020304, dataEvent.FindAllDataTagsByName("COMPRESSIONS_TALLY").Single().GetDataValue());
            Assert.Equal(Start.AddSeconds(40), dataEvent.FindAllDataTagsByName("UNIT_SHUT_DOWN").Single().GetDateTimeValue());
            // The event's end date is the UNIT_SHUT_DOWN time.
            Assert.Equal(Start.AddSeconds(40), dataEvent.endEventDate);
        }

        [Fact]
        public void AnEventKeepsItsRunCountWithoutATallyItsLastPointAndItsBatteryInsertion()
        {
            var dataEvent = DecodeOne(new RecordFiles().Time("TIMESTAMP", Start.AddSeconds(-2)).Time("STARTUP", Start)
                .Time("RUN_CONTINUOUS", Start.AddSeconds(1)).Time("TIMESTAMP", Start.AddSeconds(2)).Value("STROKE_DEPTH", 500)
                .Time("TIMESTAMP", Start.AddSeconds(3)).Value("STROKE_DEPTH", 510).Time("BATTERY_PLUGGED_IN", Start.AddSeconds(5))
                .Value("COMPRESSIONS", 2).Time("UNIT_SHUT_DOWN", Start.AddSeconds(10)));

            // With no tally record, the count of 2 comes from the COMPRESSIONS value.
            Assert.Equal(2L, dataEvent.compressionsCt);
            // Only the two timestamped stroke depths, at two and three seconds, become graph
            // points; the TIMESTAMP before STARTUP does not.
            Assert.Equal(new[] { Start.AddSeconds(2), Start.AddSeconds(3) }, dataEvent.FormatGraphData().Select(p => p.timestamp));
            Assert.Contains(dataEvent.historyDataPoints, p => p.Item2 == "BATTERY_PLUGGED_IN");
        }

        [Fact]
        public void ErrorsAreLookedUpByModuleAndCodeWithTheModuleAsFallback()
        {
            var dataEvent = DecodeOne(new RecordFiles().Time("TIMESTAMP", Start.AddSeconds(-2)).Time("STARTUP", Start)
                .Value("ERROR", 0xA201).Value("ERROR", 0x0209).Value("ERROR", 0x1F05).Time("UNIT_SHUT_DOWN", Start.AddSeconds(40)));

            var errors = RecordFiles.Def.GetDataSetErrors(dataEvent);
            // Only the first code finds an entry, with severity and persistence 1. The second
            // finds its module but not its code, so its text falls back to the module and raw
            // code. The third finds no module and shows its number.
            Assert.Equal(new long[] { 1, 0, 0 }, errors.Select(e => e.severity));
            Assert.Equal(new long[] { 1, 0, 0 }, errors.Select(e => e.persistent));
            Assert.Equal("BATTERY", errors[0].moduleName);
            Assert.Equal("Low battery", errors[0].error);
            Assert.Equal("BATTERY", errors[1].moduleName);
            Assert.Equal("MODULE (BATTERY)  RAW CODE (209) ", errors[1].error);
            Assert.Equal("MODULE NOT FOUND (31)", errors[2].moduleName);
            Assert.True(dataEvent.errors.Exists(e => e.severity == 1));
            // Module 1 with code 23 and module 12 with code 3 would both read 123 if their digits
            // were simply joined, so the keys must differ.
            Assert.NotEqual(RecordFiles.Def.GetErrorKey(1, 23), RecordFiles.Def.GetErrorKey(12, 3));
        }

        [Fact]
        public void ConfigurationSlotsDecodeIntoTheProtocolFields()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string rmc = RecordFiles.Write(folder, "35001234", "20261105_150000", new byte[0], new byte[0]);
            var decoder = new Decoder(rmc, RecordFiles.Def.velralorConfigDataTypeDef);
            decoder.ProcessRawData(RecordFiles.Def);
            var processor = new RmcDataReportProcessor(decoder.RMC);
            // The folder is deleted before the asserts, so the fields read below cannot depend on
            // the file still being on disk.
            Directory.Delete(folder, true);

            Assert.Equal(102, processor.CompressionRate);
            Assert.Equal("30:2", processor.ProtocolMode);
            Assert.Equal(1.5, processor.ProtocolBreaths);
            Assert.Equal("ARM-7", processor.DeviceName);
            Assert.Equal("2019-05-17", processor.DeviceManufactureDate);
            Assert.Equal("00:00:07", processor.TimeDifference);
        }

        [Theory]
        [InlineData("Case 7", true)]
        [InlineData("Case/7", false)]
        [InlineData("", false)]
        public void AnEventIdMustBeAValidFileName(string eventId, bool valid)
        {
            var form = FormatterServices.GetUninitializedObject(typeof(FormMain));
            var check = typeof(FormMain).GetMethod("IsValidFileName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Invoke's result is compared with the expected bool; a slash and an empty string are
            // both rejected.
            Assert.Equal(valid, check.Invoke(form, new object[] { eventId }));
        }
    }
}
