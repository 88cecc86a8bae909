/*
 * Collects the decoded tags of one device event in TagList and derives from them counts, a time
 * span, a timeline of compression runs and graph points. Tags arrive through AddToTagList or
 * insert, and list order matters, because first and last timestamps, the tally difference and both
 * timeline walks read the list front to back. EventCompleteAnalysis fills the count fields,
 * replaces errors through Definitions and then runs CompressionTime, which needs those errors to
 * label ERROR tags. FormatGraphData groups tags into DataPoint objects once per instance.
 * TagList2StringList turns tags into name and text rows and removes AC_PLUGGED_IN tags from the
 * list it reads.
 */
using NorleNor.CalnoTor.Helpers;
using OxyPlot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleNor.CalnoTor.Models
{
    /// <summary>
    /// Holds the readable data packets converted for representation into an object
    /// </summary>
    public class DataEvent
    {

        /// <summary>
        /// Plain wrapper over sourcetype, which starts as "rml"; nothing else in this class reads
        /// it.
        /// </summary>
        public String SourceType { get { return sourcetype; } set { sourcetype = value; } }
        /// <summary>
        /// Tags in arrival order. The field is public, so callers can also change it directly
        /// without going through AddToTagList.
        /// </summary>
        public List<DataTag> TagList = new List<DataTag>();
        private String sourcetype = "rml";

        //PUBLIC
        public List<Error> errors = new List<Error>();
        /// <summary>
        /// These counts stay 0 until EventCompleteAnalysis fills them from TagList, and they are
        /// not refreshed when tags are added later.
        /// </summary>
        public Int32 batteryInsertionsCt;
        public Int32 wallAdapterCt;
        public Int64 compressionsCt;
        public Int64 totalCompressionsCt;
        public Int32 errorCt;
        public Int32 eventCt;
        /// <summary>
        /// Filled only on the first FormatGraphData call. It keeps points that lack numerical data,
        /// even though FormatGraphData leaves those out of what it returns.
        /// </summary>
        public List<DataPoint> dataPoints = new List<DataPoint>();
        /// <summary>
        /// Each entry is (time, label, compression count) as built by the one-argument
        /// CalculateCompressionTime, and each run of it replaces the whole list.
        /// </summary>
        public List<Tuple<DateTime, String, Double>> historyDataPoints = new List<Tuple<DateTime, String, Double>>();
        /// <summary>
        /// Both dates keep these defaults until defineEventTimeSpan overwrites them.
        /// </summary>
        public DateTime startEventDate = DateTime.MaxValue;
        public DateTime endEventDate = new DateTime(2000, 1, 1);
        /// <summary>
        /// Set by FormatGraphData on its first call; once true, later calls reuse dataPoints
        /// instead of rebuilding it.
        /// </summary>
        public bool graphDataFormatted
        {
            get;
            private set;
        }

        /// <summary>
        /// These two are set only by the two-argument CalculateCompressionTime; eventTimeSpan is
        /// set only by defineEventTimeSpan.
        /// </summary>
        public TimeSpan timeCompressing;
        public TimeSpan timePaused;
        public TimeSpan eventTimeSpan;
        
        /// <summary>
        /// Creates an event whose graph data is not yet formatted
        /// </summary>
        public DataEvent() { graphDataFormatted = false; }


        /// <summary>
        /// Returns the tags whose dataName equals the name a DataTag built from "ERROR" carries.
        /// Only dataName is compared, so the dataType set on the probe tag plays no part in the
        /// match.
        /// </summary>
        public List<DataTag> getEventErrors()
        {
            var error_list = new List<DataTag>();
            var entry = new DataTag("ERROR");
            entry.dataType = "decimal";
            error_list = TagList.FindAll(dP => dP.dataName == entry.dataName);
            return error_list;
        }

        public void eventGraphData()
        {

        }

        /// <summary>
        /// Sets the start, end and time span of the event from its first and last timestamps
        /// </summary>
        public void defineEventTimeSpan()
        {
            // First and last mean by list position among tags whose dataType is "timestamp", not
            // earliest and latest by value, so an out-of-order list can give a negative
            // eventTimeSpan.
            var tempDp = FindFirstTimeStamp();
            startEventDate = tempDp.GetDateTimeValue();
            tempDp = FindLastTimeStamp();
            endEventDate = tempDp.GetDateTimeValue();
            eventTimeSpan = endEventDate.Subtract(startEventDate);
        }

        /// <summary>
        /// Hands back the event's own list, so changes a caller makes show up in this event.
        /// </summary>
        public List<DataTag> GetTagList()
        {
            return TagList;
        }

        public void SetEventList(List<DataTag> _eventList)
        {
        }

        public void AddToTagList(DataTag _dataPacket)
        {
            this.TagList.Add(_dataPacket);
        }

        /// <summary>
        /// Appends the other event's tags after the current ones, keeping their order.
        /// </summary>
        public void AddToTagList(DataEvent _dataEvent)
        {
            this.TagList.AddRange(_dataEvent.TagList);
        }

        /// <summary>
        /// List.Insert throws ArgumentOutOfRangeException when location is below 0 or above the
        /// current count; a location equal to the count appends.
        /// </summary>
        public void insert(DataTag _dataPacket, Int32 location)
        {
            this.TagList.Insert(location, _dataPacket);
        }

        /// <summary>
        /// Returns the number of tags in the event
        /// </summary>
        /// <returns></returns>
        private Int32 TagCount()
        {
            return TagList.Count;
        }

        /// <summary>
        /// Returns the number of battery insertions in the event
        /// </summary>
        /// <returns></returns>
        private Int32 BatteryInsertCount()
        {
            var tempListDpEvents = new List<DataTag>();
            var entry = new DataTag("BATTERY_PLUGGED_IN");
            entry.dataType = "timestamp";
            tempListDpEvents = this.TagList.FindAll(dP => dP.dataName == entry.dataName);
            return tempListDpEvents.Count;
        }

        /// <summary>
        /// Counts AC_PLUGGED_IN tags. TagList2StringList called without an argument removes those
        /// tags from TagList, so running it before EventCompleteAnalysis makes this count 0.
        /// </summary>
        private Int32 WallAdapterCount()
        {
            var tempListDpEvents = new List<DataTag>();
            var entry = new DataTag("AC_PLUGGED_IN");
            entry.dataType = "timestamp";
            tempListDpEvents = this.TagList.FindAll(dP => dP.dataName == entry.dataName);
            return tempListDpEvents.Count;
        }

        /// <summary>
        /// Chooses between two ways of counting compressions: the sum of all COMPRESSIONS values
        /// and, when COMPRESSIONS_TALLY tags exist, the last tally minus the first.
        /// </summary>
        private Int64 CompressionsCount()
        {
            //ARTS
            var tempListDpEvents = new List<DataTag>();
            var entry = new DataTag("COMPRESSIONS");
            entry.dataType = "decimal";
            Int64 sum_count = 0;
            // Exists guards the sum, so an event without COMPRESSIONS tags starts from 0.
            if (TagList.Exists(dP => dP.dataName == entry.dataName))
                sum_count = TagList.FindAll(dP => dP.dataName == entry.dataName).Sum(dPs => dPs.GetDataValue());

            //RML
            entry = new DataTag("COMPRESSIONS_TALLY");
            entry.dataType = "decimal";
            Int64 tally_count = sum_count;
            // RML data carries a running COMPRESSIONS_TALLY, so this event's count is the last
            // tally minus the first. For example, 1350 - 1200 = 150. Without a tally tag the sum
            // stands.
            if (TagList.Exists(dP => dP.dataName == entry.dataName))
                tally_count = TagList.FindLast(dP => dP.dataName == entry.dataName).GetDataValue() - TagList.Find(dP => dP.dataName == entry.dataName).GetDataValue();
            // Whenever a tally exists its difference wins, since equal values give the same number
            // either way. With COMPRESSIONS values 40 and 35 the sum is 75; tallies 1200 and 1350
            // give 150, which is returned. With a single tally tag the difference is 0, so 0 is
            // returned even though the sum is 75.
            if (sum_count != tally_count)
                return tally_count;
            else
                return sum_count;
        }

        /// <summary>
        /// Returns the value of the last COMPRESSIONS_TALLY tag by list position, or 0 when the
        /// event has none.
        /// </summary>
        private Int64 TotalCompressionsCount()
        {
            var entry = new DataTag("COMPRESSIONS_TALLY");
            entry.dataType = "decimal";
            Int64 count = 0;
            if(TagList.Exists(tD => tD.dataName == entry.dataName))
                count = TagList.FindLast(dP => dP.dataName == entry.dataName).GetDataValue();

            return count;
        }

        /// <summary>
        /// Counts ERROR tags in TagList, not the entries of the errors list, so it does not depend
        /// on Definitions.
        /// </summary>
        private Int32 ErrorCount()
        {
            return this.getEventErrors().Count;
        }

        /// <summary>
        /// Matches dataType exactly, unlike TagList2StringList, which accepts any dataType
        /// containing "timestamp". List.Find returns the type's default when nothing matches.
        /// </summary>
        public DataTag FindFirstTimeStamp()
        {
            return TagList.Find(tempDP => tempDP.dataType == "timestamp");
        }
        public DataTag FindLastTimeStamp()
        {
            return TagList.FindLast(tempDP => tempDP.dataType == "timestamp");
        }
        /// <summary>
        /// Turns tags into TagHeaders rows for display. ERROR tags become WARN rows, timestamp tags
        /// show their time, decimal tags show their value and anything else shows the word EVENT.
        /// </summary>
        public List<TagHeaders> TagList2StringList(Object _dataTag = null)
        {
            List<TagHeaders> stringList = new List<TagHeaders>();
            TagHeaders tempPacket = new TagHeaders();
            List<DataTag> tempTagList = new List<DataTag>();
            // With no argument the event's own TagList is used, not a copy, so the removal below
            // changes the event itself.
            if (_dataTag == null)
            {
                tempTagList = this.TagList;
            }
            else
                tempTagList = (List<DataTag>)_dataTag;

            // AC_PLUGGED_IN tags are removed from the list itself before the loop and never reach
            // the output.
            tempTagList.RemoveAll(tag => tag.dataName == "AC_PLUGGED_IN");
            foreach (DataTag tag in tempTagList)
            {
                // Tested by substring on the name, before the type checks, so every tag whose name
                // contains ERROR lands here. A row is added only when errors holds an entry with
                // the same timestamp and raw value and severity 1; other ERROR tags are dropped
                // from the output.
                if (tag.dataName.Contains("ERROR"))
                {
                    var tempError = this.errors.Find(err => err.timestamp.Equals(tag.GetDateTimeValue()) && err.rawErrorValue == tag.GetDataValue());
                    if (tempError != null && tempError.severity == 1)
                    {
                        tempPacket = new TagHeaders();
                        tempPacket.dataType = String.Format("WARN - {0}", tempError.error);
                        // The escaped slashes force a literal slash instead of the culture's date
                        // separator, and HH gives a 24-hour clock.
                        tempPacket.data = tempError.timestamp.ToString("yyyy\\/MM\\/dd HH:mm:ss");
                        stringList.Add(tempPacket);
                    }
                }
                else if (tag.dataType.Contains("timestamp"))
                {
                    tempPacket = new TagHeaders();
                    tempPacket.dataType = tag.dataName;
                    tempPacket.data = tag.GetDateTimeValue().ToString("yyyy\\/MM\\/dd HH:mm:ss");
                    stringList.Add(tempPacket);
                }
                else if (tag.dataType.Contains("decimal"))
                {
                    tempPacket = new TagHeaders();

                    tempPacket.dataType = tag.dataName;
                    tempPacket.data = tag.GetDataValue().ToString();
                    stringList.Add(tempPacket);
                }
                else
                {
                    //unknown tag
                    tempPacket = new TagHeaders();

                    tempPacket.dataType = tag.dataName;
                    // Tags of any other type show no value, only their name and the word EVENT.
                    tempPacket.data = "EVENT";
                    stringList.Add(tempPacket);
                }
            }
            return stringList;
        }


        /// <summary>
        /// Fills the summary fields in a set order. The counts read TagList only. errors is then
        /// replaced by what def returns for this event, and CompressionTime comes last because it
        /// looks up ERROR tags in that new errors list.
        /// </summary>
        public void EventCompleteAnalysis(Definitions def)
        {
            this.eventCt = TagCount();
            this.batteryInsertionsCt = BatteryInsertCount();
            this.wallAdapterCt = WallAdapterCount();
            this.compressionsCt = CompressionsCount();
            this.totalCompressionsCt = TotalCompressionsCount();
            this.errorCt = ErrorCount();
            this.errors = def.GetDataSetErrors(this);
            this.CompressionTime();
        }

        /// <summary>
        /// Picks, in list order, every tag whose name is one of the run-state names below and
        /// passes them to the one-argument CalculateCompressionTime. STARTUP and RESTART are
        /// collected, but that overload has no case for them.
        /// </summary>
        public void CompressionTime()
        {
            List<DataTag> runStateTags = new List<DataTag>();
            foreach (DataTag tag in this.TagList)
            {
                switch (tag.dataName)
                {
                    case "STARTUP":
                        runStateTags.Add(tag);
                        break;
                    case "RUN_CONTINUOUS":
                        runStateTags.Add(tag);
                        break;
                    case "RUN_PROTOCOL":
                        runStateTags.Add(tag);
                        break;
                    case "ERROR":
                        runStateTags.Add(tag);
                        break;
                    case "PAUSE_BUTTON":
                        runStateTags.Add(tag);
                        break;
                    case "UNIT_SHUT_DOWN":
                        runStateTags.Add(tag);
                        break;
                    case "HIBERNATION":
                        runStateTags.Add(tag);
                        break;
                    case "RESTART":
                        runStateTags.Add(tag);
                        break;
                    case "COMPRESSIONS":
                        runStateTags.Add(tag);
                        break;
                    case "BATTERY_UNPLUGGED":
                        runStateTags.Add(tag);
                        break;
                    case "BATTERY_PLUGGED_IN":
                        runStateTags.Add(tag);
                        break;
                }

            }
            // With fewer than two such tags the timeline is not rebuilt, and historyDataPoints
            // keeps its earlier value.
            if (runStateTags.Count > 1)
                CalculateCompressionTime(runStateTags);
        }
        //colorado arts
        private void CalculateCompressionTime(List<DataTag> tDT, bool stuff)
        {
                bool actively_compressing = false;
                bool expect_pause_run = false;

                TimeSpan timeCompressing = new TimeSpan();
                TimeSpan timePaused = new TimeSpan();
                DateTime beginTime = new DateTime();
                DateTime lastTime = new DateTime();

                for (int x = 0; x < tDT.Count; x++)
                {
                    beginTime = tDT[x].GetDateTimeValue();
                    // lastTime starts at DateTime.MinValue, so the first gap spans from that value
                    // to the first tag; the reset at x == 0 below discards it.
                    TimeSpan tt = beginTime - lastTime;
                    // Tags with no case here, such as COMPRESSIONS or the battery tags, still move
                    // lastTime below, so the gap ending at them is added to neither total.
                    switch (tDT[x].dataName)
                    {
                        // STARTUP, HIBERNATION and UNIT_SHUT_DOWN all end compressing, while
                        // RUN_CONTINUOUS, RUN_PROTOCOL and RESTART all start it, whatever the
                        // state before.
                        case ("STARTUP"):
                            {
                                if (actively_compressing)
                                {
                                    timeCompressing += tt;
                                }
                                else
                                {
                                    timePaused += tt;
                                }
                                actively_compressing = false;
                            }
                            break;
                        case ("RUN_CONTINUOUS"):
                            {
                                if (!actively_compressing)
                                {
                                    timePaused += tt;
                                }
                                else
                                {
                                    timeCompressing += tt;
                                }
                                actively_compressing = true;
                            }
                            break;
                        case ("RUN_PROTOCOL"):
                            {
                                if (!actively_compressing)
                                {
                                    timePaused += tt;
                                }
                                else
                                {
                                    timeCompressing += tt;
                                }
                                actively_compressing = true;
                            }
                            break;
                        case ("ERROR"):
                            Error err = this.errors.Find(error => error.timestamp.Equals(tDT[x].GetDateTimeValue()) && error.rawErrorValue == tDT[x].GetDataValue());
                            if (actively_compressing)
                            {
                                timeCompressing += tt;
                            }
                            else
                            {
                                timePaused += tt;
                            }

                            // Only a severity-1 error stops compressing; other severities leave
                            // the state as it was. The Error is found by timestamp and raw value,
                            // so errors must already hold it.
                            if (err.severity == 1)
                            {
                                actively_compressing = false;
                            }
                            break;
                        // A press while compressing stops compressing and marks that a second
                        // press is expected, and that second press resumes compressing. A press
                        // while idle, with no earlier pause from compressing, keeps the unit idle.
                        case ("PAUSE_BUTTON"):
                            {
                                if (actively_compressing)
                                {
                                    timeCompressing += tt;
                                    actively_compressing = false;
                                    expect_pause_run = true;
                                }
                                else
                                {
                                    timePaused += tt;
                                    if (expect_pause_run)
                                    {
                                        actively_compressing = true;
                                    }
                                    expect_pause_run = false;
                                }
                            }
                            break;
                        case ("RESTART"):
                            {
                                if (actively_compressing)
                                {
                                    timeCompressing += tt;
                                }
                                else
                                {
                                    timePaused += tt;
                                }
                                actively_compressing = true;
                            }
                            break;
                        case ("HIBERNATION"):
                            {
                                if (actively_compressing)
                                {
                                    timeCompressing += tt;
                                }
                                else
                                {
                                    timePaused += tt;
                                }
                                actively_compressing = false;
                            }
                            break;
                        case ("UNIT_SHUT_DOWN"):
                            {
                                if (actively_compressing)
                                {
                                    timeCompressing += tt;
                                }
                                else
                                {
                                    timePaused += tt;
                                }
                                actively_compressing = false;
                            }
                            break;
                    }

                    // Clears both totals after the first tag, dropping the interval measured from
                    // DateTime.MinValue.
                    if (x == 0)
                    {
                        timeCompressing = TimeSpan.Zero;
                        timePaused = TimeSpan.Zero;
                    }
                    lastTime = beginTime;
                }

                // The locals shadow the fields of the same names, so the fields change only here,
                // after the whole walk.
                this.timeCompressing = timeCompressing;
                this.timePaused = timePaused;
        }

        /// <summary>
        /// Builds historyDataPoints as a timeline of (time, label, count) entries. COMPRESSIONS
        /// tags give run entries dated from the last RUN_CONTINUOUS, RUN_PROTOCOL or PAUSE_BUTTON,
        /// while pauses, severity-1 errors, hibernation, shutdown and battery changes give marker
        /// entries. For RUN_PROTOCOL at t1, COMPRESSIONS 30 at t2, PAUSE_BUTTON at t3 and
        /// COMPRESSIONS 12 at t4, the list is (t1, RUN_PROTOCOL, 30), (t3, PAUSED, 0), (t3,
        /// RUN_PROTOCOL, 12).
        /// </summary>
        private void CalculateCompressionTime(List<DataTag> tDT)
        {
            var history_points = new List<Tuple<DateTime, String, Double>>();
            var baseDateTime = DateTime.MinValue;
            var runStartDateTime = DateTime.MinValue;
            String dataLabel = "";
            Double compressions = 0;
            Boolean actively_compressing = false;
            for (int x = 0; x < tDT.Count; x++)
            {
                
                // Each tag's own time. Marker entries use it, while COMPRESSIONS entries use
                // runStartDateTime instead.
                baseDateTime = tDT[x].GetDateTimeValue();
                switch (tDT[x].dataName)
                {
                    case ("RUN_CONTINUOUS"):
                        {
                            dataLabel = tDT[x].dataName;
                            runStartDateTime = baseDateTime;
                            actively_compressing = true;
                        }
                        break;
                    case ("RUN_PROTOCOL"):
                        {
                            dataLabel = tDT[x].dataName;
                            runStartDateTime = baseDateTime;
                            actively_compressing = true;
                        }
                        break;
                    case ("COMPRESSIONS"):
                        {
                            // compressions is nonzero only inside this case and is cleared right
                            // after, so every other entry in the timeline carries 0.
                            compressions = tDT[x].GetDataValue();
                            history_points.Add(Tuple.Create(runStartDateTime, dataLabel, compressions));
                            baseDateTime = DateTime.MinValue;
                            compressions = 0;
                        }
                        break;
                    case ("PAUSE_BUTTON"):
                        {
                            // Moving runStartDateTime to the pause time dates the next
                            // COMPRESSIONS entry at the pause, still under the last run label.
                            history_points.Add(Tuple.Create(baseDateTime, "PAUSED", compressions));
                            compressions = 0;
                            actively_compressing = !actively_compressing;
                            runStartDateTime = baseDateTime;
                        }
                        break;
                    case ("ERROR"):
                        {
                            // dataLabel changes for every ERROR tag. After an error of another
                            // severity it stays "ERROR - ..." and labels the next COMPRESSIONS
                            // entry, while a severity-1 error adds a marker and clears the label.
                            Error err = this.errors.Find(error => error.timestamp.Equals(tDT[x].GetDateTimeValue()) && error.rawErrorValue == tDT[x].GetDataValue());
                            dataLabel = "ERROR - " + err.error;
                            if (err.severity == 1)
                            {
                                history_points.Add(Tuple.Create(baseDateTime, dataLabel, compressions));
                                baseDateTime = DateTime.MinValue;
                                dataLabel = "";
                                compressions = 0;
                                actively_compressing = false;
                            }
                        }
                        break;
                    case ("HIBERNATION"):
                        {
                            history_points.Add(Tuple.Create(baseDateTime, "HIBERNATE", compressions));
                            baseDateTime = DateTime.MinValue;
                            dataLabel = "";
                            compressions = 0;                            
                        }
                        break;
                    case ("UNIT_SHUT_DOWN"):
                        {
                            history_points.Add(Tuple.Create(baseDateTime, "UNIT_SHUT_DOWN", compressions));
                            baseDateTime = DateTime.MinValue;
                            dataLabel = "";
                            compressions = 0;
                        }
                        break;
                    case ("BATTERY_UNPLUGGED"):
                        {
                            history_points.Add(Tuple.Create(baseDateTime, "BATTERY_UNPLUGGED", compressions));
                            baseDateTime = DateTime.MinValue;
                            dataLabel = "";
                            compressions = 0;
                        }
                        break;
                    case ("BATTERY_PLUGGED_IN"):
                        {
                            history_points.Add(Tuple.Create(baseDateTime, "BATTERY_PLUGGED_IN", compressions));
                            baseDateTime = DateTime.MinValue;
                            dataLabel = "";
                            compressions = 0;
                        }
                        break;
                }

            }
            this.historyDataPoints = history_points;
        }

        /// <summary>
        /// Merges run entries that follow a pause. For each entry whose label contains RUN, it
        /// compares that entry's time with the last PAUSED entry already kept. Equal times mark a
        /// run resumed after that pause, which the one-argument CalculateCompressionTime produces
        /// by dating such runs at the pause. Other entries are kept as they come.
        /// </summary>
        private List<Tuple<DateTime, String, Double>> filterHistoryCompressions(List<Tuple<DateTime, String, Double>> compression)
        {
            var temp = new List<Tuple<DateTime, String, Double>>();

            var val_run = 0;
            var val_pause = 0;
            for (var i = 0; i < compression.Count; i++)
            {
                val_run = 0;
                val_pause = 0;
                // Substring match, so both RUN_CONTINUOUS and RUN_PROTOCOL labels take this
                // branch.
                if (compression[i].Item2.Contains("RUN"))//RUN event
                {
                    val_pause = temp.FindLastIndex(ap => ap.Item2.Contains("PAUSED"));
                    val_run = temp.FindLastIndex(ap => ap.Item2.Contains("RUN"));
                    // With (t1, RUN_PROTOCOL, 30) and (t3, PAUSED, 0) already kept, an incoming
                    // (t3, RUN_PROTOCOL, 1) turns the first entry into (t1, RUN_PROTOCOL, 31) and
                    // is dropped, while an incoming (t3, RUN_PROTOCOL, 12) takes the place of the
                    // PAUSED entry.
                    if (temp[val_pause].Item1 == compression[i].Item1)//before a PAUSE event
                    {
                        if (compression[i].Item3 == 1)//and 1 compression event
                        {
                            //increment that old event by 1
                            var runLabel = temp[val_run].Item2;
                            var runCompressions = temp[val_run].Item3;
                            var runTime = temp[val_run].Item1;
                            temp[val_run] = Tuple.Create(runTime, runLabel, (runCompressions + compression[i].Item3));
                            //replace old event's time and don't place this event in the list
                        }
                        else
                        {
                            //Add RUN event with the time it started before the PAUSED event
                            temp[val_pause] = Tuple.Create(compression[i].Item1, compression[i].Item2, compression[i].Item3);
                        }
                    }
                    else
                    {
                        temp.Add(compression[i]);
                    }
                }
                else
                {
                    // Non-run entries, PAUSED ones included, are kept in order, so a later run
                    // entry can find them.
                    temp.Add(compression[i]);
                }
            }

            return temp;

        }

        /// <summary>
        /// Without contentMatch, any tag with the same dataName counts. With it, the timestamps
        /// must also be equal. Returns at the first match, and false for an empty list.
        /// </summary>
        public Boolean DataPacketExists(DataTag _dataPacket, Boolean contentMatch = false)
        {
            if (contentMatch)
            {
                foreach (DataTag dataPoint in this.TagList)
                {
                    if (dataPoint.dataName == _dataPacket.dataName && dataPoint.GetDateTimeValue() == _dataPacket.GetDateTimeValue())
                        return true;
                }
            }
            else
            {
                foreach (DataTag dataPoint in this.TagList)
                {
                    if (dataPoint.dataName == _dataPacket.dataName)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// dataName.Equals(Name) is an ordinal, case-sensitive comparison. The result is a new
        /// list, so adding or removing entries in it leaves TagList as it is.
        /// </summary>
        public List<DataTag> FindAllDataTagsByName(String Name)
        {
            var tag_list = new List<DataTag>();            
            tag_list.AddRange(this.TagList.FindAll(dt => dt.dataName.Equals(Name)));
            return tag_list;
        }
        /// <summary>
        /// Groups tags into DataPoint objects. A tag whose name contains TIMESTAMP starts a new
        /// point with that time, and the tags after it fill that point until the next one. Stroke,
        /// temperature, PVDD and battery values go into fields, run tags set compressionType and
        /// everything else goes to the point's own event list.
        /// </summary>
        public List<DataPoint> FormatGraphData()
        {
            // The flag is set at the start, so the build runs once per instance; tags added later
            // are not reflected in dataPoints.
            if (!graphDataFormatted)
            {
                graphDataFormatted = true;
                var tempDP = new DataPoint();

                for (Int32 i = 0; i < TagList.Count; i++)
                {
                    // Substring match on the name. The TIMESTAMP tag also falls through to the
                    // switch below, where no case matches it, so it lands in the new point's
                    // dataPointEvents.
                    if (TagList[i].dataName.Contains("TIMESTAMP"))
                    {
                        // A point still carrying DateTime.MinValue is not stored, and neither is
                        // anything gathered into it.
                        if (tempDP.timestamp != DateTime.MinValue)
                            dataPoints.Add(tempDP);
                        tempDP = new DataPoint(TagList[i].GetDateTimeValue());
                    }
                    switch (TagList[i].dataName)
                    {
                        // A repeated tag name within one point overwrites the earlier value,
                        // except BATTERY_DATA, which goes through addBatteryData. Only the stroke
                        // tags set ContainsCompressionData.
                        case ("STROKE_START"):
                            {
                                tempDP.Stroke_start = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_DEPTH"):
                            {
                                tempDP.Stroke_depth = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_INITIAL_POS"):
                            {
                                tempDP.Stroke_initial_pos = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_DOWN_PWM"):
                            {
                                tempDP.Stroke_down_pwm = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_DEC_DOWN"):
                            {
                                tempDP.Stroke_dec_down = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_DOWN_DURATION"):
                            {
                                tempDP.Stroke_down_duration = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_DOWN_POSITION"):
                            {
                                tempDP.Stroke_down_position = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_HOLD_PWM"):
                            {
                                tempDP.Stroke_hold_pwm = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_HOLD_DURATION"):
                            {
                                tempDP.Stroke_hold_duration = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_HOLD_POS"):
                            {
                                tempDP.Stroke_hold_pos = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_ACC_UP"):
                            {
                                tempDP.Stroke_acc_up = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_DEC_UP"):
                            {
                                tempDP.Stroke_dec_up = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_UP_PWM"):
                            {
                                tempDP.Stroke_up_pwm = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_UP_DURATION"):
                            {
                                tempDP.Stroke_up_duration = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        case ("STROKE_END_POS"):
                            {
                                tempDP.Stroke_end_pos = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                                tempDP.ContainsCompressionData = true;
                            }
                            break;
                        // These tags set only ContainsNumericalData, which is still enough for the
                        // point to be returned by this method.
                        case ("PVDD"):
                            {
                                tempDP.Pvdd = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("TEMPERATURE_1"):
                            {
                                tempDP.Temperature_1 = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("TEMPERATURE_2"):
                            {
                                tempDP.Temperature_2 = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("TEMPERATURE_3"):
                            {
                                tempDP.Temperature_3 = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("STROKE_DATA_1"):
                            {
                                tempDP.Stroke_data_1 = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("STROKE_DATA_2"):
                            {
                                tempDP.Stroke_data_2 = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("STROKE_DATA_3"):
                            {
                                tempDP.Stroke_data_3 = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("STROKE_DATA_4"):
                            {
                                tempDP.Stroke_data_4 = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("BATTID"):
                            {
                                tempDP.Battid = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("BATTERY_CHARGE"):
                            {
                                tempDP.Battery_charge = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("BATTERY_TEMPERATURE"):
                            {
                                tempDP.Battery_temperature = TagList[i].GetDataValue();
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("BATTERY_DATA"):
                            {
                                tempDP.addBatteryData(TagList[i].GetDataValue());
                                tempDP.ContainsNumericalData = true;
                            }
                            break;
                        case ("RUN_CONTINUOUS"):
                            {
                                tempDP.compressionType = "RUN_CONTINUOUS";
                            }
                            break;
                        case ("RUN_PROTOCOL"):
                            {
                                tempDP.compressionType = "RUN_PROTOCOL";
                            }
                            break;
                        // Event tags and any unlisted name are kept on the point rather than
                        // dropped.
                        default:
                            {
                                tempDP.dataPointEvents.AddToTagList(TagList[i]);
                            }
                            break;
                    }
                }
                // The point after the last TIMESTAMP tag is stored too.
                if (tempDP.timestamp != DateTime.MinValue)
                    dataPoints.Add(tempDP);
            }
            // Returns a new filtered list on each call. Points with only events or a compression
            // type stay in dataPoints but are left out here.
            return dataPoints.Where(z => z.ContainsNumericalData).ToList();
        }
    }
}
