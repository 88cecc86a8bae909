/*
 * Holds the DataEvent list read from one source file and derives file-wide values from it. Events
 * are added, replaced or reordered through the list methods. ProcessCollection then sums each
 * event's counters, errors and times into the public fields, and sets eventTimeSpan from the
 * earliest start to the latest end. FormatGraphData and FormatGraphHistoryData gather per-event
 * points into reused lists that they clear and return. TagList2StringList turns tags into name and
 * text pairs, using the errors gathered by ProcessCollection to label warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNor.CalnoTor.Models;
using NorleNor.CalnoTor.Helpers;
using System.Diagnostics;

namespace NorleNor.CalnoTor.Models
{
    public class DataCollection
    {
        // Variables
        public List<DataEvent> dataCollection = new List<DataEvent>(); // Main Collection Element
        /// <summary>
        /// Sentinels: a MaxValue start and a MinValue end let the first real event win the
        /// comparisons in GetStartDateTime and GetEndDateTime. They stay the cached values until
        /// those methods run with DoQuery true.
        /// </summary>
        private DateTime startDateTime = DateTime.MaxValue;
        private DateTime endDateTime = DateTime.MinValue;
        public int batteryInsertionsCt;
        public int wallAdapterCt;
        /// <summary>
        /// Filled only by ProcessCollection and searched by TagList2StringList, so error tags find
        /// no match here until ProcessCollection has run.
        /// </summary>
        public List<Error> errors = new List<Error>();
        public long compressionsCt;
        public long totalCompressionsCt;
        public int errorCt;
        public int eventCt;

        // Used for Reports
        public DateTime startEventDate = DateTime.MaxValue;
        public DateTime endEventDate = new DateTime(2000, 1, 1);
        public TimeSpan timeCompressing;
        public TimeSpan timePaused;
        public TimeSpan eventTimeSpan;
        public String fileType = "";
        public List<DataPoint> dataPoints = new List<DataPoint>();
        List<Tuple<DateTime, String, Double>> historyDataPoints = new List<Tuple<DateTime, String, Double>>(); // FORMAT: DATE - TYPEWITHVALUE - VALUE
        // used for graphing history with Data/Value key pairs.
        public DataCollection()
        {
        }

        public void AddToCollection(DataEvent dataEvent)
        {
            dataCollection.Add(dataEvent);
        }

        public void RemoveFromCollection(DataEvent dataEvent)
        {
            dataCollection.Remove(dataEvent);
        }

        public bool ReplaceFromCollection(DataEvent removeEvent, DataEvent replaceEvent)
        {
            // IndexOf uses the event's equality, so only the first matching entry is replaced;
            // false means the list is unchanged.
            int index = dataCollection.IndexOf(removeEvent);
            if (index >= 0)
            {
                dataCollection[index] = replaceEvent;
                return true;
            }
            return false;
        }

        public void AddRangeToCollection(List<DataEvent> dataEventList)
        {
            dataCollection.AddRange(dataEventList);
        }

        public void UpdateCollection(List<DataEvent> dataEventList)
        {
            // Keeps the caller's list itself, so later changes made by either side are shared.
            dataCollection = dataEventList;
        }

        public void OrderCollectionByDate()
        {
            // Order by star event date.
            dataCollection = dataCollection.OrderBy(ap => ap.startEventDate).ToList();
        }

        public DataEvent FindDataEventDateTime(DataEvent dE)
        {
            // Compares the first tag of each stored event with the first timestamp tag of dE.
            // Every stored event therefore needs at least one tag, and the first exact match wins.
            DataTag stamp = dE.FindFirstTimeStamp();
            foreach (DataEvent _dataEvent in dataCollection)
            {
                if (_dataEvent.TagList[0].GetDateTimeValue() == stamp.GetDateTimeValue())
                {
                    return _dataEvent;
                }
            }
            return null;
        }

        public DataEvent FindDataEventDateTime(DateTime date)
        {
            foreach (DataEvent _dataEvent in dataCollection)
            {
                if (_dataEvent.TagList[0].GetDateTimeValue() == date)
                {
                    return _dataEvent;
                }
            }
            return null;
        }

        public List<DataEvent> ReturnArmDataList()
        {
            return dataCollection;
        }

        /// <summary>
        /// Each event is compared with the last date added, by its calendar date. Order the
        /// collection by date first to get one entry per day. Events that start at
        /// DateTime.MaxValue are skipped.
        /// </summary>
        public List<DateTime> UniqueEventDates()
        {
            List<DateTime> uniqueDates = new List<DateTime>();
            DateTime date = DateTime.MinValue;
            foreach (DataEvent de in dataCollection)
            {
                if (de.startEventDate.Date != date.Date)
                {
                    // An event starting at DateTime.MaxValue is neither added nor used as the new
                    // comparison date.
                    if (de.startEventDate != DateTime.MaxValue)
                    {
                        date = de.startEventDate;
                        uniqueDates.Add(de.startEventDate);
                    }
                }
            }
            return uniqueDates;
        }

        public List<DataEvent> GetEventsOnDate(DateTime datetime)
        {
            // Compares calendar dates only, so the time of day in datetime is ignored.
            return dataCollection.FindAll(e => e.startEventDate.Date == datetime.Date);
        }

        public DateTime GetStartDateTime(bool DoQuery = true)
        {
            if (DoQuery == true)
            {
                // With no events the result is DateTime.MaxValue, and it is cached; GetEndDateTime
                // likewise gives DateTime.MinValue.
                DateTime start = DateTime.MaxValue;
                foreach (DataEvent _dataEvent in this.dataCollection)
                {
                    if (_dataEvent.startEventDate < start)
                    {
                        start = _dataEvent.startEventDate;
                    }
                }
                startDateTime = start;
                return startDateTime;
            }
            else
            {
                return startDateTime;
            }
        }

        public DateTime GetEndDateTime(bool DoQuery = true)
        {
            if (DoQuery == true)
            {
                DateTime end = DateTime.MinValue;
                foreach (DataEvent _dataEvent in this.dataCollection)
                {
                    if (_dataEvent.endEventDate > end)
                    {
                        end = _dataEvent.endEventDate;
                    }
                }
                endDateTime = end;
                return endDateTime;
            }
            else
            {
                return endDateTime;
            }
        }

        /// <summary>
        /// Gathers the tags of every event in the collection into a single list.
        /// </summary>
        /// <returns>List of all data tags</returns>
        public List<DataTag> GetTagList()
        {
            List<DataTag> tagList = new List<DataTag>();
            foreach (var _dataEvent in dataCollection)
            {
                tagList.AddRange(_dataEvent.GetTagList());
            }
            return tagList;
        }

        /// <summary>
        /// Process all events within the a single file.
        /// </summary>
        public void ProcessCollection()
        {
            // Generic Values
            foreach (DataEvent _dataEvent in dataCollection)
            {
                // These fields are added to and never reset, so a second call counts every event
                // twice.
                batteryInsertionsCt += _dataEvent.batteryInsertionsCt;
                wallAdapterCt += _dataEvent.wallAdapterCt;
                compressionsCt += _dataEvent.compressionsCt;
                totalCompressionsCt += _dataEvent.totalCompressionsCt;
                errorCt += _dataEvent.errorCt;
                eventCt += _dataEvent.eventCt;
                errors.AddRange(_dataEvent.errors);
                timeCompressing += _dataEvent.timeCompressing;
                timePaused += _dataEvent.timePaused;
                // Overwritten on each pass, so the last event's source type is the one kept.
                fileType = _dataEvent.SourceType;
            }
            // Both getters query afresh here, which also refreshes the cached start and end.
            eventTimeSpan = GetEndDateTime().Subtract(GetStartDateTime());
        }

        public List<DataPoint> FormatGraphData()
        {
            // The same list is cleared and returned on each call, so a result returned earlier is
            // emptied and refilled too.
            dataPoints.Clear();
            foreach (DataEvent _dataEvent in dataCollection)
            {
                // Events not yet formatted are formatted first; in both branches their points are
                // appended in collection order.
                if (_dataEvent.graphDataFormatted == false)
                {
                    _dataEvent.FormatGraphData();
                    dataPoints.AddRange(_dataEvent.dataPoints);
                }
                else
                {
                    dataPoints.AddRange(_dataEvent.dataPoints);
                }
            }
            return dataPoints;
        }

        public List<Tuple<DateTime, String, Double>> FormatGraphHistoryData()
        {
            historyDataPoints.Clear();
            foreach (DataEvent _dataEvent in dataCollection)
            {
                // The returned list is this field itself. A caller that edits it in place, as the
                // RMH processor's history filter does, changes it until the next call clears it.
                historyDataPoints.AddRange(_dataEvent.historyDataPoints);
            }
            return historyDataPoints;
        }

        public List<DataTag> FindAllDataTagsByName(String Name)
        {
            List<DataTag> names = new List<DataTag>();
            foreach (DataEvent _dataEvent in dataCollection)
            {
                // Exact, case-sensitive name match; results keep event order and tag order.
                names.AddRange(_dataEvent.TagList.FindAll(dt => dt.dataName.Equals(Name)));
            }
            return names;
        }

        public List<TagHeaders> TagList2StringList(object _dataTag = null)
        {
            List<TagHeaders> headerList = new List<TagHeaders>();
            TagHeaders headerPair = new TagHeaders();
            List<DataTag> _dataTags = new List<DataTag>();
            if (_dataTag == null)
            {
                _dataTags = GetTagList(); // Get all data for a single tag.
            }
            else
            {
                // A non-null argument must be a List<DataTag>. The AC tag removal below then edits
                // the caller's own list, while the null path works on a freshly built list.
                _dataTags = (List<DataTag>)_dataTag;
            }
            _dataTags.RemoveAll(tag => tag.dataName == ("AC_PLUGGED_IN")); // Remove AC tag.
            foreach (DataTag tag in _dataTags) //list of datatags
            {
                // Decipher Errors
                if (tag.dataName.Contains("ERROR"))
                {
                    // An error tag is matched to the gathered error with the same timestamp and
                    // raw value. Only a persistent severity-1 error yields a WARN row; an
                    // unmatched or other error tag yields no row.
                    var correspondingError = errors.Find(err => (err.timestamp.Equals(tag.GetDateTimeValue()) && err.rawErrorValue == tag.GetDataValue()));
                    if (correspondingError != null)
                    {
                        if (correspondingError.severity == 1 && correspondingError.persistent != 0)
                        {
                            headerPair = new TagHeaders();
                            headerPair.dataType = "WARN - " + correspondingError.error;
                            // The escaped slashes stay literal, so the separator is a slash
                            // whatever the culture's date separator is.
                            headerPair.data = correspondingError.timestamp.ToString("yyyy\\/MM\\/dd HH:mm:ss");
                            headerList.Add(headerPair);
                        }
                    }
                }
                else if (tag.dataType.Contains("timestamp")) //if tag is timestamp
                {
                    headerPair = new TagHeaders();
                    headerPair.dataType = tag.dataName;
                    headerPair.data = tag.GetDateTimeValue().ToString("yyyy\\/MM\\/dd HH:mm:ss");
                    headerList.Add(headerPair);
                }
                else if (tag.dataType.Contains("decimal")) //if tag is an integer
                {
                    headerPair = new TagHeaders();
                    headerPair.dataType = tag.dataName;
                    headerPair.data = tag.GetDataValue().ToString();
                    headerList.Add(headerPair);
                }
                else
                {
                    headerPair = new TagHeaders();
                    headerPair.dataType = tag.dataName;
                    headerPair.data = "EVENT";
                    headerList.Add(headerPair);
                }

            }
            return headerList;
        }

    }
}
