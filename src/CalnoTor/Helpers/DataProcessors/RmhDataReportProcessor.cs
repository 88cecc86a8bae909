using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;

using NorleNor.CalnoTor.Models;
using NorleNor.CalnoTor.Helpers;

namespace NorleNor.CalnoTor.Helpers.DataProcessors{
    /// <summary>
    /// This class processes data from a RMH sourced file.
    /// Variables holding plots and high level data are generated and stored.
    /// </summary>
    public class RmhDataReportProcessor : ArmDataReportProcessor{

        private DateTime eventStartDate;
        private DateTime eventEndDate;
        private double fullDepthCompressions;
        private double avgCompressionDepth;
        public int totalCompressionCount;
        public int protocolCompressionCount;
        public int tenSecondPauseCount;
        public int twentySecondPauseCount;
        public double compressionFraction;
        
        // Start and End time of the events in the report.
        public DateTime EventStartDate{
            get { return TimeDefinition(eventStartDate); }
        }

        public DateTime EventEndDate{
            get { return TimeDefinition(eventEndDate); }
        }

        // Active compression time.
        public double CompressionTime{
            // 594 ms is the length of one simulated compression below, 159 + 276 + 159 ms. For
            // example, 100 compressions give 59,400 ms.
            get{
                // Total compressions multiplied by average compression time.
                return totalCompressionCount * 594;
            }
        }

        // Number of compressions reaching full depth.
        public double FullDepthCompressions{ 
            get{ return fullDepthCompressions; } 
        }

        // Average depth of compressions.
        public double AvgCompressionDepth{ 
            get{ return avgCompressionDepth; } 
        }

        // Number of continuous compressions executed.
        public int continuousCompressionCount{
            get{
                return totalCompressionCount - protocolCompressionCount;
            }
        }

        // Total pause time throughout the event.
        public TimeSpan totalTimePaused = new TimeSpan();
        
        // Time of activity, from one end of compressions to another.
        public TimeSpan activeDuration = new TimeSpan();
        
        // Longest pause in activity.
        public TimeSpan longestPause = new TimeSpan();

        // Compression Overview Data stored within plot object.
        List<Tuple<String, Double>> CompressionOverViewData = new List<Tuple<String, Double>>();

        // List of pressure graphs.
        public List<String> compressionTimeLineGraphs = new List<String>();
        
        // Compression Ratio Piechart
        public String compressionFractionPieChart = "";

        // Compression Overview pie chart.
        public String compressionOverViewPieChart = "";

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RmhDataReportProcessor(): base(){

        }

        /// <summary>
        /// Constructor for initializing all plots and high level data.
        /// </summary>
        /// <param name="_selectedEvent"></param>
        /// <param name="_localTime"></param>
        /// <param name="_customerDiff"></param>
        public RmhDataReportProcessor(DataCollection _selectedEvent, Boolean _localTime, TimeSpan _customerDiff)
            : base (_selectedEvent, _localTime, _customerDiff){
            localTime = _localTime;
            customerDiff = _customerDiff;
            // The three calls below must run in this order, because the pie charts read
            // totalTimePaused, activeDuration and CompressionOverViewData, which the compression
            // pass fills.
            selectedEvent = _selectedEvent;
            // Plot transcompression data and, simultaneously, determine high level data.
            compressionTimeLineGraphs = PlotAndAnalyzeCompressions();
            // Compression Ratio plot i.e. ACTIVE_COMP / TOTAL_COMP = Compression Fraction.
            compressionFractionPieChart = GenerateCompressionRatioPiChart(325, 125);
            // All data pulled from pressure plots.
            compressionOverViewPieChart = GenerateCompressionOverviewPieChart(null, 325, 125);
        }
    
    #region Pressure Analysis & High Level Data
        /// <summary>
        /// Function for running through all pressure plots and obtaining relevant data.
        /// </summary>
        /// <returns>Pressure plots</returns>
        public override List<String> PlotAndAnalyzeCompressions(){
            // Series used for plotting.
            LineSeries pressureSeries;
            // This local shadows the field. The field is only set once the pass completes, so with
            // no compressions or no plots it stays empty.
            List<Tuple<String, Double>> CompressionOverViewData = new List<Tuple<String, Double>>();

            // Passing true recomputes the bounds from the events instead of returning cached
            // values.
            eventStartDate = selectedEvent.GetStartDateTime(true);
            eventEndDate = selectedEvent.GetEndDateTime(true);
            // If the event contains any compressions.
            if (selectedEvent.compressionsCt > 0){
                // compressionsCt comes from DataCollection.ProcessCollection. When it is zero,
                // nothing is simulated and an empty list is returned.
                pressureSeries = new LineSeries();
                // Default settings for the plot and series
                OxyPlot.OxyColor seriesCol = OxyPlot.OxyColors.Gray;
                Double pauseMilliseconds = 0.0;
                DateTime startDateTime = TimeDefinition(eventStartDate);
                // The plot window is widened by 15 s on each side of the event.
                DateTime endDateTime = TimeDefinition(eventEndDate);
                // Initialize compression pressure plots.
                List<PlotModel> plots = InitializeCompressionPlots
                    (startDateTime.AddSeconds(-15), endDateTime.AddSeconds(15), 10, selectedEvent);

                // Make sure plots are not empty. 
                if (plots.Count > 0){
                    // Index of plot we are currently plotting.
                    Int32 plotIndex = 0;

                    // Filter compression history events.
                    List<Tuple<DateTime, String, Double>> history = filterHistoryCompressions(selectedEvent.FormatGraphHistoryData());

                    // Compare timestamp of current point, to previous timestamp.
                    DateTime previousTimeStamp = DateTime.MinValue;

                    // Basic compression plot: Single instance of (1 compression)
                    /**
                     * Rise when compression starts.
                     * Peaks after 0.159 seconds
                     * Stays high for 0.276 seconds.
                     * Starts decending back to baseline.
                     * Baseline value at 0.594 seconds from start.
                     */

                    DateTime timestamp; // Timestamp of data collection event.

                    // default(DateTime) is DateTime.MinValue, so the first record never counts as
                    // a pause.
                    DateTime currentLineDate = default(DateTime);

                    // Go through all history data for history compressions and simulate unobtainable data.
                    foreach (Tuple<DateTime, String, Double> compression in history){
                        if (compression.Item2.Contains("PROTOCOL") || compression.Item2.Contains("CONTINUOUS")){
                            timestamp = TimeDefinition(compression.Item1);
                            previousTimeStamp = timestamp;
                            // TimeSpan value, i.e. pause durations.
                            TimeSpan pauseSpan = previousTimeStamp.Subtract(currentLineDate);
                            // A pause is the gap from the end of the previous simulated run to the
                            // start of this record. Gaps under 1 s are ignored.
                            pauseMilliseconds = pauseSpan.TotalMilliseconds;
                            if (pauseMilliseconds >= 1000 && currentLineDate != DateTime.MinValue){
                                totalTimePaused += TimeSpan.FromMilliseconds(pauseMilliseconds);
                                try{
                                    // Consecutive gaps merge into one PAUSE entry, so 4,000 and
                                    // 2,500 ms become 6,500 ms. The catch covers an empty list,
                                    // where index -1 throws.
                                    Tuple<String, Double> last = CompressionOverViewData[CompressionOverViewData.Count - 1];
                                    if (last.Item1 == "PAUSE"){
                                        CompressionOverViewData[CompressionOverViewData.Count - 1] = Tuple.Create("PAUSE", last.Item2 + pauseMilliseconds);
                                    }
                                    else{
                                        CompressionOverViewData.Add(Tuple.Create("PAUSE", pauseMilliseconds));
                                    }
                                }
                                catch{
                                    CompressionOverViewData.Add(Tuple.Create("PAUSE", pauseMilliseconds));
                                }
                            }

                            // Go through all Compressions.
                            for (Int32 j = 0; j < compression.Item3; j++){
                                // Add a 3 second pause before every 30 protocol compressions.
                                if (compression.Item2.Contains("PROTOCOL") && (j % 30) == 0){
                                    // j % 30 is also 0 when j is 0. A protocol record of 60
                                    // compressions therefore gets 3 s before the 1st and before
                                    // the 31st, 6 s in all.
                                    timestamp = timestamp.AddSeconds(3);
                                }

                                // Add start point for sample.
                                pressureSeries.Points.Add(new OxyPlot.DataPoint(DateTimeAxis.ToDouble(timestamp), 0));
                                // BEGIN COMPRESSION / HITS TARGE DEPTH
                                timestamp = timestamp.AddMilliseconds(159);
                                // Each compression is four points at 0, 159, 435 and 594 ms,
                                // rising to 2.2 and back to 0. Each one is drawn as its own
                                // series.
                                pressureSeries.Points.Add(new OxyPlot.DataPoint(DateTimeAxis.ToDouble(timestamp), 2.2));
                                // END COMPRESSION / BEGINS TO COME BACK DOWN
                                timestamp = timestamp.AddMilliseconds(276);
                                pressureSeries.Points.Add(new OxyPlot.DataPoint(DateTimeAxis.ToDouble(timestamp), 2.2));
                                // REACHES BASELINE AGAIN
                                timestamp = timestamp.AddMilliseconds(159);
                                // Add end point and series
                                pressureSeries.Points.Add(new OxyPlot.DataPoint(DateTimeAxis.ToDouble(timestamp), 0));

                                // Find appropriate pressure section for plotting.
                                plotIndex = -1;
                                // Placement uses the compression's end time with strict bounds. If
                                // windows overlap, the last matching plot wins, and with no match
                                // the series is not placed.
                                for (Int32 i = 0; i < plots.Count; i++){
                                    Double pMax = plots[i].Axes.First(ax => ax.IsXyAxis().Equals(true)).Maximum;
                                    Double pMin = plots[i].Axes.First(ax => ax.IsXyAxis().Equals(true)).Minimum;
                                    Double compressionEnd = DateTimeAxis.ToDouble(timestamp);
                                    if (compressionEnd < pMax && compressionEnd > pMin){
                                        plotIndex = i;
                                    }
                                }
                                // Add DataPointSeries to appropriate plot if series seems like it belongs.
                                if (plotIndex > -1){
                                    // New Series Color
                                    if (compression.Item2.Contains("PROTOCOL")){
                                        seriesCol = colorProtocol;
                                    }
                                    else if (compression.Item2.Contains("CONTINUOUS")){
                                        seriesCol = colorContinuous;
                                    }
                                    // Set plot properties.
                                    pressureSeries.Color = seriesCol;
                                    // Add series to asscoiated plot.
                                    plots[plotIndex].Series.Add(pressureSeries);
                                    // Generic series.
                                    pressureSeries = new LineSeries();
                                }
                                // Determine if the scalar value is a protocol compression.
                                if (compression.Item2.Contains("PROTOCOL")){
                                    protocolCompressionCount++;
                                }
                                // All compressions used for ratio.
                                totalCompressionCount++;
                            }
                            // The next record's pause is measured from here.
                            currentLineDate = timestamp;
                            // Run length includes the protocol pauses. For example, 30 protocol
                            // compressions give 3,000 + 30 × 594 = 20,820 ms.
                            Double compSpan = (currentLineDate - previousTimeStamp).TotalMilliseconds;
                            if (compSpan > 0){
                                if (compression.Item2.Contains("PROTOCOL")){
                                    CompressionOverViewData.Add(Tuple.Create("PROTOCOL", compSpan));
                                }
                                else if (compression.Item2.Contains("CONTINUOUS")){
                                    CompressionOverViewData.Add(Tuple.Create("CONTINUOUS", compSpan));
                                }
                            }
                        }
                    }

                    // Determine what time the compressions started within the earlier event.
                    DateTime startCompressions = TimeDefinition(history.Find(dt => dt.Item2.Contains("RUN")).Item1);
                    // startCompressions is the first RUN entry in the filtered history. If there
                    // is none, the Find above returns null and reading Item1 throws.
                    TimeSpan timeToFirstCompression = DetermineStartCompressionEvent(startCompressions);
                    // Spans from that start, moved back by timeToFirstCompression, to the end of
                    // the last simulated compression.
                    activeDuration = currentLineDate - startCompressions.Subtract(timeToFirstCompression);

                    // Determine pause time as active duration minus compression time, plus the natural protocol pauses.
                    Int32 protocolPauseMilliseconds = protocolCompressionCount / 30 * 3000; // 30 compressions, 3 seconds.
                    // Integer division drops partial blocks, so 59 protocol compressions count one
                    // 3,000 ms pause. For example, 60,000 ms active with 60 protocol compressions
                    // gives 60,000 − 60 × 594 + 6,000 = 30,360 ms.
                    totalTimePaused = TimeSpan.FromMilliseconds(activeDuration.TotalMilliseconds - (totalCompressionCount * 594) + protocolPauseMilliseconds);
                    if (totalTimePaused.TotalMilliseconds < 0){
                        // A negative estimate is clamped to zero, then timeToFirstCompression is added.
                        totalTimePaused = TimeSpan.Zero;
                        totalTimePaused = totalTimePaused.Add(timeToFirstCompression);
                    }

                    // This is the point where the field receives the data the pie charts use.
                    this.CompressionOverViewData = CompressionOverViewData;

                    //  Get the longest pause if there is ANY pause.
                    try{
                        // Max throws on an empty sequence, so with no PAUSE entries longestPause
                        // falls back to totalTimePaused.
                        longestPause = TimeSpan.FromMilliseconds(
                            CompressionOverViewData.FindAll(xx => xx.Item1 == "PAUSE").Max(x => x.Item2));
                    }catch{
                        longestPause = totalTimePaused;
                    }

                    // Any pauses that are 10 seconds or greater.
                    try{
                        // This counts merged pause entries, not single gaps. Pauses of 20 s or
                        // more appear in both counts.
                        tenSecondPauseCount = CompressionOverViewData.FindAll(ex => ex.Item1 == "PAUSE" && ex.Item2 >= 10000).Count();
                    }catch{
                        tenSecondPauseCount = 0;
                    }

                    // Any pauses that are total of 20 seconds or greater.
                    try{
                        twentySecondPauseCount = CompressionOverViewData.FindAll(sx => sx.Item1 == "PAUSE" && sx.Item2 >= 20000).Count();
                    }catch{
                        twentySecondPauseCount = 0;
                    }
                    // Final list.
                    List<String> pressurePlotAddresses = new List<String>();
                    foreach(PlotModel pm in plots){
                        // Each plot is rendered at 725 × 150 and returned in plot order.
                        pressurePlotAddresses.Add(GenerateGraphAddress(pm, 725, 150));
                    }
                    return pressurePlotAddresses;
                }
            }
            return new List<String>();
        }

        /// <summary>
        /// Filter history data to account for monotone RUN code and data collection errors.
        /// </summary>
        /// <param name="history"></param>
        /// <returns></returns>
        private List<Tuple<DateTime, String, Double>> filterHistoryCompressions(List<Tuple<DateTime, String, Double>> history){
            // This aliases the argument, which here is the DataCollection's own history list, so
            // the edits below change that list too.
            List<Tuple<DateTime, String, Double>> _histCompression = history;
            Int32 i;
            // The bounds keep i − 1 and i + 1 in range. Lists with fewer than three rows skip this
            // step.
            for (i = 1; i < _histCompression.Count - 1; i++){
                // A lone compression logged at a pause's timestamp is folded back into the
                // matching run before the pause. For example, (t0, RUN, 20), (t1, PAUSED), (t1,
                // RUN, 1) becomes (t0, RUN, 21), (t1, PAUSED), and the zeroed row is removed
                // below.
                if (_histCompression[i].Item2.Contains("PAUSED")
                    && _histCompression[i + 1].Item3 == 1
                    && _histCompression[i].Item1 == _histCompression[i + 1].Item1
                    && _histCompression[i + 1].Item2 == _histCompression[i - 1].Item2
                    && _histCompression[i + 1].Item2.Contains("RUN")){

                    Double val = _histCompression[i + 1].Item3 + _histCompression[i - 1].Item3;
                    DateTime stmp = _histCompression[i - 1].Item1;
                    String action = history[i + 1].Item2;
                    _histCompression[i - 1] = new Tuple<DateTime, String, Double>(stmp, action, val);
                    _histCompression[i + 1] = new Tuple<DateTime, String, Double>(_histCompression[i].Item1, action, 0);

                }
            }

            // This also drops any run whose count was zero from the start.
            _histCompression.RemoveAll(a => a.Item2.Contains("RUN") && a.Item3 == 0); // Remove all run values with 0 values.

            #region Consolidation of Runs
            // Remove all same run sequences.  
            List<Tuple<DateTime, String, Double>> consolidated = new List<Tuple<DateTime, String, Double>>();
            List<Int32> errorRunIndexes = new List<Int32>();
            DateTime runTime = DateTime.MinValue;
            String runAction = "";
            Double runAmount = 0;
            // Rows with the same timestamp and RUN label are summed into one pending run. A
            // non-RUN row first writes out the pending run, then itself, and the end of the rows
            // writes out the last one.
            foreach (Tuple<DateTime, String, Double> row in _histCompression){
                if (!row.Item2.Contains("RUN")){
                    if (runTime == DateTime.MinValue){
                        consolidated.Add(row);
                    }
                    else{
                        consolidated.Add(new Tuple<DateTime, String, Double>(runTime, runAction, runAmount));
                        consolidated.Add(row);
                        runTime = DateTime.MinValue;
                        runAction = "";
                        runAmount = 0;
                    }
                    //  If at any point we recorded an error in a run, that means there are a few seconds delay at the point in where we need to fix things.
                    if (row.Item2.Contains("ERROR")){
                        // Records the latest run already written. Each error adds an entry, so two
                        // errors after the same run take 2 from its count.
                        Int32 backResult = consolidated.FindLastIndex(dt => dt.Item2.Contains("RUN"));
                        if (backResult >= 0){
                            errorRunIndexes.Add(backResult);
                        }
                    }
                }
                else if (row.Item1 == runTime && row.Item2 == runAction){
                    runTime = row.Item1;
                    runAction = row.Item2;
                    runAmount = runAmount + row.Item3;
                }
                else if (runAmount == 0){
                    runTime = row.Item1;
                    runAction = row.Item2;
                    runAmount = row.Item3;
                }
                else{
                    // A different run writes out the pending one and takes its place.
                    consolidated.Add(new Tuple<DateTime, String, Double>(runTime, runAction, runAmount));
                    runTime = row.Item1;
                    runAction = row.Item2;
                    runAmount = row.Item3;
                }
            }
            if (runTime != DateTime.MinValue){
                consolidated.Add(new Tuple<DateTime, String, Double>(runTime, runAction, runAmount));
            }

            foreach (Int32 errIndex in errorRunIndexes){
                if (errIndex >= 0){
                    Double amount = consolidated[errIndex].Item3 - 1; // Subtract out the 1 second inbetween here.
                    consolidated[errIndex] = new Tuple<DateTime, String, Double>(consolidated[errIndex].Item1, consolidated[errIndex].Item2, amount);
                }
            }
            #endregion
            return consolidated;
        }

        /// <summary>
        /// Generate the compression ratio chart that displays the fraction of compressions per minute.
        /// </summary>
        /// <param name="width">Width of chart.</param>
        /// <param name="height">Height of chart.</param>
        /// <returns>Generated plot file address on disk.</returns>
        private String GenerateCompressionRatioPiChart(Int32 width = 325, Int32 height = 125){
            // The active share is 1 − paused/active. For example, 30,240 ms paused out of 60,000
            // ms gives 49.6, rounded to 50. Math.Round rounds halves to even. A zero
            // activeDuration gives NaN or infinity rather than an exception.
            Double percentActiveCompressions = Math.Round(boundPercent((1 - (totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds)) * 100));
            // compressionFraction is public and is set here as a side effect.
            compressionFraction = percentActiveCompressions;
            Double totalTimeProtocol = 0.0;
            Double totalTimeContinuous = 0.0;
            // Total up all sums because now we want a percentage of ACTIVE Time Compressed.
            foreach (Tuple<String, Double> data in CompressionOverViewData){
                if (data.Item1.Contains("PROTOCOL")){
                    totalTimeProtocol += data.Item2;
                }
                else if (data.Item1.Contains("CONTINUOUS")){
                    totalTimeContinuous += data.Item2;
                }
            }
            // Convert MS to seconds
            totalTimeProtocol = totalTimeProtocol / 1000;
            totalTimeContinuous = totalTimeContinuous / 1000;

            // The active percentage is split between protocol and continuous by their run times.
            // For example, 40 s and 10 s at 50% give 40 and 10. With no run time both come out as
            // NaN.
            Double compPct = Math.Round(boundPercent(((totalTimeProtocol / (totalTimeProtocol + totalTimeContinuous)) * percentActiveCompressions)));
            Double contPct = Math.Round(boundPercent(((totalTimeContinuous / (totalTimeProtocol + totalTimeContinuous)) * percentActiveCompressions)));
            Double pausePct = Math.Round(boundPercent(((totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds) * 100)));
            List<Tuple<String, Double>> piData = new List<Tuple<String, Double>>();
            // Each share is rounded on its own, so the slices may not total 100. Zero slices are
            // left out.
            if (compPct > 0){
                piData.Add(Tuple.Create("PROTOCOL", compPct));
            }
            if (contPct > 0){
                piData.Add(Tuple.Create("CONTINUOUS", contPct));
            }
            if (pausePct > 0){
                piData.Add(Tuple.Create("PAUSED", pausePct));
            }
            PlotModel plotModel1 = new PlotModel();
            /* Initalize a pie series */
            PieSeries easySeries = new PieSeries(){ InnerDiameter = 0.1, StrokeThickness = 0, StartAngle = 360 };
            easySeries.InsideLabelFormat = "";
            easySeries.OutsideLabelFormat = "{0}%";
            easySeries.TickHorizontalLength = 1;
            easySeries.TickRadialLength = 1;

            OxyPlot.OxyColor seriesCol;
            foreach (Tuple<String, Double> d in piData){
                String name = d.Item1;
                Double value = d.Item2;
                // colorPaused only applies to names outside the three cases.
                seriesCol = colorPaused;
                switch (name){
                    case "CONTINUOUS":
                        seriesCol = colorContinuous;
                        break;
                    case "PROTOCOL":
                        seriesCol = colorProtocol;
                        break;
                    case "PAUSED":
                        seriesCol = colorAllPauses;
                        break;
                }
                easySeries.Slices.Add(new OxyPlot.Series.PieSlice(name, value) { Fill = seriesCol });
            }

            plotModel1.Series.Add(easySeries);
            return GenerateGraphAddress(plotModel1, width, height);
        }
            
        /// <summary>
        /// Generate the compression overview chart which summarizes the compression ratio within an event.
        /// </summary>
        /// <param name="piData">Color and duration data from all compressions.</param>
        /// <param name="width">Width of chart.</param>
        /// <param name="height">Height of chart.</param>
        /// <returns>Generated plot file address on disk.</returns>
        private String GenerateCompressionOverviewPieChart(List<Tuple<String, Double>> piData = null, Int32 width = 325, Int32 height = 125){
            PlotModel plotModel1 = new PlotModel();
            /* Initalize a pie series */
            PieSeries easySeries = new PieSeries(){ InnerDiameter = 0, StartAngle = 277.5, StrokeThickness = 0, ExplodedDistance = 0.1 };
            easySeries.InsideLabelFormat = "";
            easySeries.OutsideLabelFormat = "";
            easySeries.TickHorizontalLength = 0;
            easySeries.TickRadialLength = 0;
            // Slices follow the timeline order of CompressionOverViewData, each sized by its
            // length in whole milliseconds.
            List<Tuple<String, Double>> myList = CompressionOverViewData;
            Double totalSum = 0.0;
            for (Int32 i = 0; i < myList.Count; i++){
                String name = myList[i].Item1;
                Double val = myList[i].Item2;
                totalSum += val;
                // Entries exactly msFor1Compression long get no slice but still count toward
                // totalSum.
                if (val != msFor1Compression){
                    switch (name){
                        case "PROTOCOL":
                            easySeries.Slices.Add(new OxyPlot.Series.PieSlice(name, (int)val) { Fill = colorProtocol });
                            break;
                        case "CONTINUOUS":
                            easySeries.Slices.Add(new OxyPlot.Series.PieSlice(name, (int)val) { Fill = colorContinuous });
                            break;
                        case "PAUSE":
                            easySeries.Slices.Add(new OxyPlot.Series.PieSlice(name, (int)val) { Fill = colorNonProtocolPauses });
                            break;
                    }
                }
            }
            // The cast binds to totalSum before the multiply, so 60,000.7 becomes 60,000 × 0.02 =
            // 1,200. Each marker is 2% of the total. Added after the timeline slices, the markers
            // sit together where the pie wraps around.
            easySeries.Slices.Add(new OxyPlot.Series.PieSlice("End Compr", (int)totalSum * 0.02) { Fill = colorEndCompression, IsExploded = true });
            easySeries.Slices.Add(new OxyPlot.Series.PieSlice("Start Compr", (int)totalSum * 0.02) { Fill = colorStartCompression, IsExploded = true });

            plotModel1.Series.Add(easySeries);
            return GenerateGraphAddress(plotModel1, width, height);
        }
        #endregion
    }
}
