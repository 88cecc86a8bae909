/*
 * Turns one recorded event's data points into compression timeline charts, a ratio pie chart of
 * compression versus pause time, and a pie chart of the segment overview. It also produces summary
 * figures such as counts, average depth, active duration and pause statistics. The constructor
 * must run PlotAndAnalyzeCompressions first. That method walks the points in order, draws up to
 * four timed positions per compression into the plot whose time axis covers it, and builds
 * CompressionOverViewData, a chronological list of (tag, milliseconds) segments in which
 * neighbouring runs with the same tag are merged. The two pie-chart methods then read that list
 * together with totalTimePaused and activeDuration.
 */
using NorleNor.CalnoTor.Models;
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot.Axes;
using DataPoint = NorleNor.CalnoTor.Models.DataPoint;

namespace NorleNor.CalnoTor.Helpers.DataProcessors
{
    public class RmlDataReportProcessor : ArmDataReportProcessor
    {
        /// <summary>
        /// Raw event bounds as returned by the selected event. The public properties below convert
        /// them with TimeDefinition on every read, and both stay at their defaults until
        /// PlotAndAnalyzeCompressions runs.
        /// </summary>
        private DateTime eventStartDate;
        private DateTime eventEndDate;
        public DateTime EventStartDate { get { return TimeDefinition(eventStartDate); } }
        public DateTime EventEndDate { get { return TimeDefinition(eventEndDate); } }
        private double avgCompressionDepth;
        private int totalCompressionCount;
        /// <summary>
        /// Reports the larger of the compressions counted here and the event's own compressionsCt,
        /// truncated to int. For example, 118 counted against a stored 120 gives 120. Only
        /// compressions with a positive mean depth inside a plot range are counted here.
        /// </summary>
        public int TotalCompressionCount
        {
            get
            {
                int baseCompressions = (int)selectedEvent.compressionsCt;
                if (totalCompressionCount < baseCompressions)
                {
                    return baseCompressions;
                }
                return totalCompressionCount;
            }
        }
        public double AvgCompressionDepth { get { return avgCompressionDepth; } }


        /// <summary>
        /// Public results are written near the end of PlotAndAnalyzeCompressions. When there is no
        /// compression data, or the analysis throws before a value is assigned, that value keeps
        /// its default.
        /// </summary>
        public double compressionTime;
        public TimeSpan totalTimePaused = new TimeSpan();
        /// <summary>
        /// Bounds for activeDuration. The final one is the last compression plus one second.
        /// </summary>
        private DateTime FirstValidCompressionTimestamp = new DateTime();
        private DateTime FinalValidCompressionTimestamp = new DateTime();
        public TimeSpan activeDuration = new TimeSpan();
        public int protocolCompressionCount;
        public int tenSecondPauseCount;
        public int twentySecondPauseCount;
        public TimeSpan longestPause = new TimeSpan();
        /// <summary>
        /// Set by GenerateCompressionRatioPiChart rather than by the analysis, so it is only
        /// meaningful after that chart has been built.
        /// </summary>
        public double compressionFraction;

        /// <summary>
        /// One entry per plot, or empty when there is no compression data or the analysis throws.
        /// </summary>
        public List<string> compressionTimeLineGraphs = new List<string>();
        public string compressionFractionPieChart = "";
        public string compressionOverViewPieChart = "";

        /// <summary>
        /// Segment list read by both pie charts. It is only replaced at the end of a successful
        /// analysis, because PlotAndAnalyzeCompressions fills a local list of the same name until
        /// then.
        /// </summary>
        List<Tuple<string, double>> CompressionOverViewData = new List<Tuple<string, double>>();
        /*____________________________________________*/
        public RmlDataReportProcessor()
        {
        }

        /// <summary>
        /// Runs the whole pipeline eagerly. The order matters: both pie charts read
        /// CompressionOverViewData, totalTimePaused and activeDuration, and only
        /// PlotAndAnalyzeCompressions fills those.
        /// </summary>
        public RmlDataReportProcessor(DataCollection _selectedEvent, bool _localTime, TimeSpan _customerDiff) : base(_selectedEvent, _localTime, _customerDiff)
        {
            localTime = _localTime;
            customerDiff = _customerDiff;
            selectedEvent = _selectedEvent;

            compressionTimeLineGraphs = PlotAndAnalyzeCompressions();
            compressionFractionPieChart = GenerateCompressionRatioPiChart(325, 125);
            compressionOverViewPieChart = GenerateCompressionOverviewPieChart(null, 325, 125);
        }

        /// <summary>
        /// Returns one rendered chart string per plot, or an empty list when there is no
        /// compression data, no plots, or any step throws. As side effects it sets the counts,
        /// average depth, pause figures and CompressionOverViewData.
        /// </summary>
        public override List<string> PlotAndAnalyzeCompressions()
        {
            List<DataPoint> graphableData = selectedEvent.FormatGraphData();
            // Shadows the field of the same name. The field is only pointed at this list after
            // filtering, so an exception before then leaves the field unchanged.
            List<Tuple<string, double>> CompressionOverViewData = new List<Tuple<string, double>>();

            eventStartDate = selectedEvent.GetStartDateTime(true);
            eventEndDate = selectedEvent.GetEndDateTime(true);

            DateTime localEventStartDate = TimeDefinition(eventStartDate);
            DateTime localEventEndDate = TimeDefinition(eventEndDate);

            // Without any compression data point nothing is computed and an empty list is
            // returned. This check also keeps the Find and FindLast results below non-null and the
            // averaging divisor non-zero.
            if (graphableData.Find(d => d.ContainsCompressionData) != null)
            {
                // Stroke positions are scaled by 1/1000; for example, a raw 45000 becomes 45.0.
                double PostionScalarAdjustment = 1 / 1000.0;

                #region Complete Data Stream Linegraph
                // The first and last compression points bound the window in which gaps count as
                // pauses, and reaching the last one ends the loop below.
                DataPoint compressionEndDataPoint = graphableData.FindLast(d => d.ContainsCompressionData);
                DataPoint compressionStartDataPoint = graphableData.Find(d => d.ContainsCompressionData);

                DateTime lastCompressionDate = TimeDefinition(compressionEndDataPoint.timestamp);
                DateTime firstCompressionDate = TimeDefinition(compressionStartDataPoint.timestamp);

                List<PlotModel> compressionPlots = new List<PlotModel>();

                // Plots span the event padded by 15 seconds on each side; the remaining arguments
                // go straight to the inherited helper.
                compressionPlots = InitializeCompressionPlots(localEventStartDate.AddSeconds(-15), localEventEndDate.AddSeconds(15), 10, selectedEvent);

                if (compressionPlots.Count > 0)
                {
                    OxyColor currentColor = OxyColors.LightGray;
                    LineSeries compressionDataLogSerie = new LineSeries();
                    compressionDataLogSerie.Color = currentColor;

                    // PauseType and currentColor carry the tag of the most recent identifier point
                    // forward to every following point until the next identifier.
                    string PauseType = "";
                    DateTime previousComprTimestamp = new DateTime();

                    double compressionDepth = 0;
                    double cumulativeCompressionDepth = 0;
                    // Stays -1 until the first point lands in a plot; after that it names the plot
                    // the open series belongs to.
                    int seriesPlotIndex = -1;
                    // Time credited for the previous compression; it stays 0 until a compression
                    // with positive depth has been seen.
                    double timeLastPointInMilliseconds = 0;
                    double totalCompressionTimeInMilliseconds = 0;
                    int numProtocolCompressions = 0;
                    int numTotalCompressions = 0;
                    TimeSpan manualPauses = new TimeSpan();

                    try
                    {
                        // Gaps are measured between consecutive processed points, so the list
                        // order decides which points a pause lies between.
                        foreach (DataPoint compressionSet in graphableData)
                        {
                            // An identifier point switches the colour and tag for every following
                            // point. It is still plotted below if it also carries numerical data.
                            if (compressionSet.CompressionIdentifier)
                            {
                                // Any compressionType containing PROTOCOL is drawn and counted as
                                // protocol; every other type is drawn and counted as continuous.
                                if (compressionSet.compressionType.Contains("PROTOCOL"))
                                {
                                    currentColor = colorProtocol;
                                }else{
                                    currentColor = colorContinuous;
                              }
                                PauseType = compressionSet.compressionType;
                            }

                            int currentGraphRange = -1;
                            if (compressionSet.ContainsNumericalData)
                            {
                                // When plot ranges overlap, the last matching plot wins, because
                                // the loop does not stop at the first hit. Points without
                                // numerical data keep -1 and are skipped for plotting and timing.
                                for (int j = 0; j < compressionPlots.Count; j++)
                                {
                                    // Axis bounds and timestamp are compared as DateTimeAxis
                                    // doubles, so the timestamp goes through TimeDefinition, just
                                    // as the plot ranges did.
                                    double xAxisHi = compressionPlots[j].Axes.First(ax => ax.IsXyAxis().Equals(true)).Maximum;
                                    double xAxisLo = compressionPlots[j].Axes.First(ax => ax.IsXyAxis().Equals(true)).Minimum;
                                    double currentTime = DateTimeAxis.ToDouble(TimeDefinition(compressionSet.timestamp));
                                    if ((currentTime <= xAxisHi) && (currentTime >= xAxisLo))
                                    {
                                        currentGraphRange = j;
                                    }
                                }
                            }
                            // The open series is flushed to the previous plot before seriesPlotIndex
                            // moves on. Swapping these two steps would put the series in the wrong
                            // plot.
                            if (currentGraphRange != seriesPlotIndex && currentGraphRange >= 0 && (compressionDataLogSerie.Points.Count > 0))
                            {
                                compressionDataLogSerie.Color = currentColor;
                                compressionPlots[seriesPlotIndex].Series.Add(compressionDataLogSerie);
                                compressionDataLogSerie = new LineSeries();

                            }
                            // seriesPlotIndex only follows points that land in a plot. A point
                            // outside every plot leaves it on the last plot used.
                            if (currentGraphRange >= 0)
                            {
                                seriesPlotIndex = currentGraphRange;
                            }

                            if (currentGraphRange > -1)
                            {
                                // This converted time is shifted through the stroke phases below
                                // to place the compression's points.
                                DateTime currentComprTimestamp = TimeDefinition(compressionSet.timestamp);
                                //Downtime Analysis
                                try
                                {
                                    // Credits the previous compression's duration to the current
                                    // PauseType segment, and only when that compression's averaged
                                    // depth was above 1. On an empty list the index is -1
                                    // and throws, so the catch starts the list.
                                    if (timeLastPointInMilliseconds > 0 && compressionDepth > 1)
                                    {
                                        if (CompressionOverViewData[CompressionOverViewData.Count - 1].Item1 == PauseType)
                                        {
                                            double overviewDuration = CompressionOverViewData[CompressionOverViewData.Count - 1].Item2;
                                            CompressionOverViewData[CompressionOverViewData.Count - 1] = Tuple.Create(PauseType, overviewDuration + timeLastPointInMilliseconds);
                                        }
                                        else
                                        {
                                            CompressionOverViewData.Add(Tuple.Create(PauseType, timeLastPointInMilliseconds));
                                        }
                                    }
                                }
                                catch
                                {
                                    CompressionOverViewData.Add(Tuple.Create(PauseType, timeLastPointInMilliseconds));
                                }

                                // Two consecutive points with equal timestamps are spread apart by
                                // one compression period. The shifted time becomes
                                // previousComprTimestamp, so no pause is recorded for that pair.
                                if (previousComprTimestamp.Equals(currentComprTimestamp))
                                {
                                    currentComprTimestamp = currentComprTimestamp.AddMilliseconds(msFor1Compression);
                                }
                                else
                                {
                                    // Example: points msFor1Compression + 2500 ms apart give an
                                    // adjustedPauseTime of 2500 ms.
                                    double pauseTime = currentComprTimestamp.Subtract(previousComprTimestamp).TotalMilliseconds;
                                    double adjustedPauseTime = pauseTime - msFor1Compression;
                                    // A gap counts as a pause only when it is at least 1000 ms
                                    // beyond one compression period and the point falls between
                                    // the first compression plus 1 s and the last compression. The
                                    // first point always falls outside this window, so the default
                                    // starting previousComprTimestamp never yields a pause.
                                    if ((currentComprTimestamp >= firstCompressionDate.AddSeconds(1) && currentComprTimestamp <= lastCompressionDate) && (adjustedPauseTime >= 1000))
                                    {
                                        // Every qualifying gap adds to manualPauses. In a protocol
                                        // segment, however, only gaps of 3500 ms or more also
                                        // become PAUSE entries in the overview. For example, a
                                        // 2000 ms gap during PROTOCOL raises totalTimePaused but
                                        // leaves the overview unchanged.
                                        manualPauses += TimeSpan.FromMilliseconds(adjustedPauseTime);

                                        if (PauseType.Contains("PROTOCOL") == false || adjustedPauseTime >= 3500)
                                        {
                                            try
                                            {
                                                // A new gap merges into a trailing PAUSE entry, so
                                                // gaps with no credited compression between them
                                                // form one PAUSE. The catch starts the list when it
                                                // is empty.
                                                Tuple<string, double> previousCompDataPoint = CompressionOverViewData[CompressionOverViewData.Count - 1];
                                                if (previousCompDataPoint.Item1 == "PAUSE")
                                                {
                                                    double overviewDuration = previousCompDataPoint.Item2;
                                                    CompressionOverViewData[CompressionOverViewData.Count - 1] = Tuple.Create("PAUSE", overviewDuration + adjustedPauseTime);
                                                }
                                                else
                                                {
                                                    CompressionOverViewData.Add(Tuple.Create("PAUSE", adjustedPauseTime));
                                                }
                                            }
                                            catch
                                            {
                                                CompressionOverViewData.Add(Tuple.Create("PAUSE", adjustedPauseTime));
                                            }
                                        }
                                    }
                                }

                                // Keeps the start time of this compression, taken before the
                                // stroke durations move currentComprTimestamp forward.
                                previousComprTimestamp = currentComprTimestamp;
                                compressionDepth = 0;


                                List<double> listOfPositions = new List<double>();
                                List<double> listOfTimeStamps = new List<double>();
                                // Positions are measured relative to Stroke_start and passed
                                // through FilterCompressionTimeData. The first plotted point is
                                // therefore the initial position offset from the stroke start.
                                double initialCompressionDepth = compressionSet.Stroke_start * PostionScalarAdjustment;
                                double currentPosition = FilterCompressionTimeData((compressionSet.Stroke_initial_pos * PostionScalarAdjustment) - initialCompressionDepth);

                                listOfTimeStamps.Add(DateTimeAxis.ToDouble(currentComprTimestamp));  // Set X 
                                listOfPositions.Add(currentPosition); //Set Y

                                // Compression Top to Bottom duration (ms)
                                currentComprTimestamp = currentComprTimestamp.AddMilliseconds(compressionSet.Stroke_down_duration / 100.0);
                                // The duration added just above is divided by 100 before being
                                // used as milliseconds, so a raw 25000 moves the point 250 ms
                                // later. The hold and up phases are scaled the same way.
                                currentPosition = FilterCompressionTimeData((compressionSet.Stroke_down_position * PostionScalarAdjustment) - initialCompressionDepth);
                                // Only the down and hold positions feed the depth. The start and
                                // end positions are plotted but not averaged.
                                compressionDepth += currentPosition;
                                listOfTimeStamps.Add(DateTimeAxis.ToDouble(currentComprTimestamp));  // Set X 
                                listOfPositions.Add(currentPosition); //Set Y

                                //  Time at Compression bottom 
                                currentComprTimestamp = currentComprTimestamp.AddMilliseconds(compressionSet.Stroke_hold_duration / 100.0);
                                currentPosition = FilterCompressionTimeData((compressionSet.Stroke_hold_pos * PostionScalarAdjustment) - initialCompressionDepth);
                                compressionDepth += currentPosition;

                                listOfTimeStamps.Add(DateTimeAxis.ToDouble(currentComprTimestamp));  // Set X 
                                listOfPositions.Add(currentPosition); //Set Y

                                // Compression Bottom to Top duration (ms)
                                currentComprTimestamp = currentComprTimestamp.AddMilliseconds(compressionSet.Stroke_up_duration / 100.0);
                                currentPosition = FilterCompressionTimeData((compressionSet.Stroke_end_pos * PostionScalarAdjustment) - initialCompressionDepth);
                                listOfTimeStamps.Add(DateTimeAxis.ToDouble(currentComprTimestamp));  // Set X 
                                listOfPositions.Add(currentPosition); //Set Y

                                // compressionDepth becomes the mean of the down and hold
                                // positions. It also gates plotting and counting below.
                                compressionDepth /= 2.0;
                                // Every processed point adds its mean depth here, even a zero or
                                // negative one, while the divisor later counts all compression
                                // data points.
                                cumulativeCompressionDepth += compressionDepth;


                                // Compressions with a mean depth of 0 or less are not drawn,
                                // counted or timed. Because the credit at the next point needs a
                                // depth above 1, they also add nothing to the overview.
                                if (compressionDepth > 0)
                                {
                                    try
                                    {
                                        for (int j = 0; j < listOfTimeStamps.Count; j++)
                                        {
                                            compressionDataLogSerie.Points.Add(new OxyPlot.DataPoint(listOfTimeStamps[j], listOfPositions[j]));
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    // compressionbuffer plus pauseBuffer always equals
                                    // msFor1Compression, so each counted compression adds exactly
                                    // one period, whatever its stroke durations.
                                    double compressionbuffer = (compressionSet.Stroke_down_duration / 100.0) + (compressionSet.Stroke_hold_duration / 100.0) + (compressionSet.Stroke_up_duration / 100.0);
                                    double pauseBuffer = msFor1Compression - compressionbuffer;

                                    
                                    timeLastPointInMilliseconds = compressionbuffer + pauseBuffer;
                                    totalCompressionTimeInMilliseconds += timeLastPointInMilliseconds;
                                    numTotalCompressions += 1;
                                    // Tests currentColor, the type of this compression. The series
                                    // being filled takes its colour only when it is created after a
                                    // colour change or flushed at a plot change.
                                    if (currentColor == colorProtocol)
                                    {
                                        numProtocolCompressions += 1;
                                    }
                                } 

                                // A tag change splits the series. The finished part keeps the old
                                // colour and already holds this compression's points, and it goes
                                // to the current plot. The new series starts in the new colour.
                                if(currentColor != compressionDataLogSerie.Color)
                                {
                                    compressionPlots[currentGraphRange].Series.Add(compressionDataLogSerie);
                                    compressionDataLogSerie = new LineSeries();
                                    compressionDataLogSerie.Color = currentColor ;
                                }


                                // At the last compression point the open series is flushed, its
                                // time is credited and the loop ends, so any later points are
                                // ignored. If that point lies outside every plot, this block is
                                // never reached.
                                if (compressionSet.Equals(compressionEndDataPoint))
                                {
                                    try
                                    {
                                        if (compressionDataLogSerie.Points.Count > 0)
                                        {
                                            compressionPlots[currentGraphRange].Series.Add(compressionDataLogSerie);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    try
                                    {
                                        // Same merge rule as at the top of the loop, but without
                                        // the depth check, so the last compression is credited
                                        // even when it is shallow.
                                        Tuple<string, double> previousCompDataPoint = CompressionOverViewData[CompressionOverViewData.Count - 1];
                                        if (previousCompDataPoint.Item1 == PauseType)
                                        {
                                            double overviewDuration = previousCompDataPoint.Item2;
                                            CompressionOverViewData[CompressionOverViewData.Count - 1] = Tuple.Create(PauseType, overviewDuration + timeLastPointInMilliseconds);
                                        }
                                        else
                                        {
                                            CompressionOverViewData.Add(Tuple.Create(PauseType, timeLastPointInMilliseconds));
                                        }
                                        break;
                                    }
                                    catch (Exception)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // Convert compression graph models into html strings
                        List<string> compressionTimeLineGraphAddresses = new List<string>();
                        foreach (PlotModel chart in compressionPlots)
                        {  
                            compressionTimeLineGraphAddresses.Add(GenerateGraphAddress(chart, 725, 150));
                        }

                        compressionTime = totalCompressionTimeInMilliseconds;
                        // Example: a cumulative 220.0 over 5 compression points gives 44.0.
                        avgCompressionDepth = cumulativeCompressionDepth / graphableData.Count(data => data.ContainsCompressionData);
                        protocolCompressionCount = numProtocolCompressions;
                        totalCompressionCount = numTotalCompressions;

                        FirstValidCompressionTimestamp = firstCompressionDate;
                        // The extra second counts the last compression's own time in
                        // activeDuration.
                        FinalValidCompressionTimestamp = lastCompressionDate.Add(TimeSpan.FromMilliseconds(1000));

                        TimeSpan timeToFirstCompression = DetermineStartCompressionEvent(FirstValidCompressionTimestamp);
                        // Equals (last + 1 s − first) + timeToFirstCompression. For example, first
                        // at 5 s, last at 125 s and a 5 s lead-in give 126 s.
                        activeDuration = FinalValidCompressionTimestamp.Subtract(FirstValidCompressionTimestamp.Subtract(timeToFirstCompression));
                        // Uses integer division: 95 protocol compressions give 95 / 30 = 3, and 3
                        // × 297 = 891 ms. Fewer than 30 give 0.
                        TimeSpan pauseDuration = TimeSpan.FromMilliseconds((protocolCompressionCount / 30) * 297);
                        totalTimePaused = manualPauses +pauseDuration+ timeToFirstCompression;

                        // Caps compression time at the active window.
                        if (compressionTime > activeDuration.TotalMilliseconds)
                        {
                            compressionTime = activeDuration.TotalMilliseconds;
                        }

                        // The filter edits the list in place and returns that same list. From here
                        // on the field and the local list are one object, and the statistics below
                        // see the filtered entries.
                        this.CompressionOverViewData = RmlCompressionOverViewFilter(CompressionOverViewData);

                        //Longest Compression Pause  
                        try
                        { longestPause = TimeSpan.FromMilliseconds(CompressionOverViewData.FindAll(xx => (xx.Item1 == "PAUSE")).Max(x=>x.Item2)); }
                        catch {
                            // Max throws when there are no PAUSE entries, and then the lead-in
                            // before the first compression is reported as the longest pause.
                            longestPause = timeToFirstCompression;
                        }


                        // Each merged PAUSE entry counts once, so two adjacent 6 s gaps merged
                        // into 12 s count as a single ten-second pause.
                        try
                        { tenSecondPauseCount = CompressionOverViewData.FindAll(ex => ex.Item1 == "PAUSE" && ex.Item2 >= 10000).Count(); }
                        catch
                        {
                            if (timeToFirstCompression.TotalMilliseconds > 10*1000)
                            {
                                tenSecondPauseCount=1;
                            
                            }else
                            {
                                tenSecondPauseCount = 0;
                            }
                        }

                        // Same count with a 20000 ms threshold, so a 25 s pause counts both here
                        // and in the ten-second count.
                        try
                        { twentySecondPauseCount = CompressionOverViewData.FindAll(sx => sx.Item1 == "PAUSE" && sx.Item2 >= 20000).Count(); }
                        catch
                        {
                            if (timeToFirstCompression.TotalMilliseconds > 10*1000)
                            {
                                twentySecondPauseCount = 1;
                            }
                            else
                            {
                                twentySecondPauseCount = 0;
                            }
                        }

                        return compressionTimeLineGraphAddresses;
                    }
                    catch (Exception)
                    {
                        // Any exception returns no charts. Results assigned before the failure
                        // keep their values.
                        return new List<string>();
                    }
                }
                #endregion
            }
            return new List<string>();
        }
        /// <summary>
        /// Replaces untagged entries in the compression overview with the tag of the next non-pause entry.
        /// </summary>
        List<Tuple<string, double>> RmlCompressionOverViewFilter(List<Tuple<string, double>> piCompressionOverViewData)
        {
            // Each null-tagged entry with a positive duration takes the tag of the first later
            // entry whose tag lacks PAUSE. The searched range stops one short of the final entry.
            // If no entry qualifies, a later tag is null, or the null entry is last, the lookup
            // throws and the catch returns the list as changed so far. Example: [null 800, PAUSE
            // 2000, RUN_PROTOCOL 1200, PAUSE 500] turns the first entry into RUN_PROTOCOL 800.
            try
            {
                // Remove UNDs if they still exist
                if (piCompressionOverViewData.Exists(pi => (pi.Item1 == null)))
                {
                    for (int j = piCompressionOverViewData.FindIndex(pi => (pi.Item1 == null)); j < piCompressionOverViewData.Count; j++)
                    {
                        if (piCompressionOverViewData[j].Item1 == null && piCompressionOverViewData[j].Item2 > 0)
                        {
                            string nextDataPointTag = piCompressionOverViewData.GetRange(j + 1, ((piCompressionOverViewData.Count - (j + 1)) - 1)).Find(dt => dt.Item1.Contains("PAUSE") == false).Item1;
                            Double elapsedMilliseconds = piCompressionOverViewData[j].Item2;
                            piCompressionOverViewData[j] = Tuple.Create(nextDataPointTag, elapsedMilliseconds);
                        }
                    }
                    return piCompressionOverViewData;
                }
                return piCompressionOverViewData;
            }
            catch (Exception)
            {
                return piCompressionOverViewData;
            }
        }

        /// <summary>
        /// Returns the href for summary page of compression time percentages 
        /// </summary>
        string GenerateCompressionRatioPiChart(int width = 325, int height = 125)
        {

            // The unpaused share of activeDuration; for example, 20 s paused in 100 s gives 80.
            var activePercent = Math.Round(boundPercent((1 - (totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds)) * 100));
            double protocolRuntimeCounter = 0;
            double continuousRunTimeCounter = 0;
            // Tags containing PROTOCOL add to protocol time, while null tags and tags containing
            // CONTINUOUS add to continuous time. PAUSE and any other tag are left out.
            foreach (Tuple<string,double> data in CompressionOverViewData)
            {
                if (data.Item1 != null)
                {
                    if (data.Item1.Contains("PROTOCOL"))
                    {
                        protocolRuntimeCounter += data.Item2;
                    }
                    else if (data.Item1.Contains("CONTINUOUS"))
                    {
                        continuousRunTimeCounter += data.Item2;
                    }
                }
                else
                {
                    continuousRunTimeCounter += data.Item2;
                }
            }

            // Converting to seconds does not change the ratio taken below.
            protocolRuntimeCounter /= 1000;
            continuousRunTimeCounter /= 1000;
            // The active share is split by run time: 60 s protocol and 20 s continuous with
            // activePercent 80 give 60 and 20. Each part is rounded on its own, so the parts need
            // not add up exactly to activePercent.
            double calcedProtPercent = Math.Round(boundPercent((protocolRuntimeCounter / (protocolRuntimeCounter + continuousRunTimeCounter)) * activePercent));
            double calcedContPercent = Math.Round(boundPercent((continuousRunTimeCounter / (protocolRuntimeCounter + continuousRunTimeCounter)) * activePercent));

            double calcedPauseRatio = Math.Round(boundPercent(((totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds) * 100)));
            compressionFraction = 100 - calcedPauseRatio;

            List<Tuple<string, double>> newFilteredList = new List<Tuple<string, double>>();

            // A zero part gets no slice, so the pie only shows categories that occurred.
            if (calcedProtPercent > 0)
            {
                newFilteredList.Add(Tuple.Create("PROTOCOL", calcedProtPercent));
            }

            if (calcedContPercent > 0)
            {
                newFilteredList.Add(Tuple.Create("CONTINUOUS", calcedContPercent));
            }

            if (calcedPauseRatio > 0)
            {
                newFilteredList.Add(Tuple.Create("PAUSED", calcedPauseRatio));
            }

            var myModel = new PlotModel();
            var pieBase1 = new PieSeries { InnerDiameter = 0.1, StrokeThickness = 0,StartAngle=360.0 };
            pieBase1.InsideLabelFormat = "";
            // {0} is the slice value, which is already a percentage, so a label reads as 80%.
            pieBase1.OutsideLabelFormat = "{0}%";
            pieBase1.TickHorizontalLength = 1.0;
            pieBase1.TickRadialLength = 1.0;
            
            foreach (Tuple<string, double> data in newFilteredList)
            {
                string dataPointExId = data.Item1;
                double dataPointExVal = data.Item2;
                // Falls back to colorAllPauses for any id the switch does not name.
                OxyColor dataPointFillExColor = colorAllPauses;

                switch (dataPointExId)
                {
                    case "CONTINUOUS":
                        dataPointFillExColor = colorContinuous;
                        break;
                    case "PROTOCOL":
                        dataPointFillExColor = colorProtocol;
                        break;
                    case "PAUSED":
                        dataPointFillExColor =  colorAllPauses;
                        break;
                }
                pieBase1.Slices.Add(new PieSlice(dataPointExId, dataPointExVal) { Fill = dataPointFillExColor });
            }

            myModel.Series.Add(pieBase1);

            return GenerateGraphAddress(myModel, width, height);
        }
        /// <summary>
        /// Generates a pichart with the LUCAS data info including partial/continuous slots and pauses
        /// </summary>
        string GenerateCompressionOverviewPieChart(List<Tuple<string, double>> piData = null, int width = 325, int height = 125)
        {
            // Draws the overview list itself, one slice per matching entry in list order, so a tag
            // that recurs appears as separate slices.
            var myModel = new PlotModel();
            var pie = new PieSeries { InnerDiameter = 0, StartAngle = 277.5, StrokeThickness = 0, ExplodedDistance = 0.1 };
            pie.InsideLabelFormat = "";
            pie.OutsideLabelFormat = "";
            pie.TickHorizontalLength = 0;
            pie.TickRadialLength = 0;

            List<Tuple<string, double>> data = CompressionOverViewData;
            double dataPointSum = 0;
            for (int i = 0; i < data.Count; i++)
            {
                string dataPointKey = data[i].Item1;
                double dataPointVal = data[i].Item2;
                // The sum includes every entry, including ones skipped below and ones with other
                // tags.
                dataPointSum += dataPointVal;

                // An entry equal to exactly one compression period, such as a segment of a single
                // credited compression, gets no slice. Slice values are truncated to int.
                if (dataPointVal != msFor1Compression) //No Exploded Options
                {
                    // Keys must match exactly, so a tag that only contains PROTOCOL counts in the
                    // ratio chart but gets no slice here.
                    switch (dataPointKey)
                    {
                        case "RUN_PROTOCOL":
                            pie.Slices.Add(new PieSlice(dataPointKey, (int)dataPointVal) { Fill = colorProtocol });
                            break;
                        case "RUN_CONTINUOUS":
                            pie.Slices.Add(new PieSlice(dataPointKey, (int)dataPointVal) { Fill = colorContinuous });
                            break;
                        case "PAUSE":
                            pie.Slices.Add(new PieSlice(dataPointKey, (int)dataPointVal) { Fill = colorNonProtocolPauses });
                            break;
                    }
                }
            }
            // The two marker slices are each 2% of the sum, with the cast applied before the
            // multiply: a sum of 120000.7 gives 120000 × 0.02 = 2400. They are added after the
            // data slices and drawn exploded.
            pie.Slices.Add(new PieSlice("End Compr", (int)dataPointSum * 0.02) { Fill = colorEndCompression, IsExploded = true });
            pie.Slices.Add(new PieSlice("Start Compr", (int)dataPointSum * 0.02) { Fill = colorStartCompression, IsExploded = true });
            myModel.Series.Add(pie);
            return GenerateGraphAddress(myModel, width, height);
        }
    }
}
