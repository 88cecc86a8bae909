/*
 * Turns a recorded event (a DataCollection of named, timestamped tags) into report material:
 * hour-by-hour timeline plots, legend images, clamped percentages and a start-of-compression
 * delay. Plots and legends are rendered to PNG in memory and returned as strings prefixed with
 * "base64:", the form the constructors store in the legend fields. Every timestamp that is placed
 * on a chart goes through TimeDefinition, so localTime and customerDiff must be set before plots
 * are built. Derived classes supply PlotAndAnalyzeCompressions and read the shared colour fields
 * and selectedEvent.
 */
using NorleNor.CalnoTor.Models;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Serialization;

namespace NorleNor.CalnoTor.Helpers.DataProcessors
{
    public abstract class ArmDataReportProcessor
    {

        /// <summary>
        /// Colour fields shared with derived classes and the pie legend; changing one recolours the
        /// matching legend slice and any chart that reads it.
        /// </summary>
        public OxyColor colorProtocol = OxyColor.FromRgb(0, 0, 139);
        public OxyColor colorContinuous = OxyColor.FromRgb(255, 166, 58);
        public OxyColor colorPaused = OxyColors.DimGray;

        public OxyColor colorNonProtocolPauses = OxyColor.FromRgb(215, 215, 215);

        public OxyColor colorAllPauses = OxyColor.FromRgb(150, 150, 150);

        public OxyColor colorStartCompression = OxyColors.Green;
        public OxyColor colorEndCompression = OxyColors.Red;
        public OxyColor colorCompressions = OxyColors.SteelBlue;

        DateTime eventStartDate;
        DateTime eventEndDate;
        DateTime reportDate;
        string armSerialNumber = "";
        private string eventID = "";
        /// <summary>
        /// Offset removed from every tag time by TimeDefinition when localTime is true; the default
        /// zero span leaves times unchanged.
        /// </summary>
        public TimeSpan customerDiff = new TimeSpan();
        public DataCollection selectedEvent = new DataCollection();
        private TimeSpan longPause = new TimeSpan();
        private TimeSpan longestPause = new TimeSpan();
        private TimeSpan totalTimePaused = new TimeSpan();
        public double msFor1Compression = 594;
        private double fulldepthCompressions;
        private double inTimeCompressions;
        double avgCompressionDepth;
        double compressionTime;
        DateTime FirstValidCompressionTimestamp = new DateTime();
        DateTime FinalValidCompressionTimestamp = new DateTime();
        TimeSpan activeDuration = new TimeSpan();
        int protoCount;
        int allCompressionCount;
        int longPauseCount;

        public string eventTimelineLegend = "";
        public string piTimeChartLegend = "";
        public string piCompressionFractionsLegend = "";
        public string compressionLegend = "";
        public bool localTime;

        /// <summary>
        /// Builds the three legend images from plot models at fixed pixel sizes; compressionLegend
        /// stays empty with this constructor.
        /// </summary>
        public ArmDataReportProcessor()
        {
            eventTimelineLegend = GenerateGraphAddress(GenerateTimeChartLegend(), 700, 100);
            piTimeChartLegend = GenerateGraphAddress(GeneratePiTimeChartLegend("START"), 500, 175);
            piCompressionFractionsLegend = GenerateGraphAddress(GeneratePiTimeChartLegend("COMPRESSION_TYPES"), 500, 175);
        }

        /// <summary>
        /// Stores the time settings and event first, then loads two prebuilt legend images from the
        /// resources; an image that cannot be loaded leaves its legend field as an empty string.
        /// </summary>
        public ArmDataReportProcessor(DataCollection _selectedEvent, bool _localTime, TimeSpan _customerDiff)
        {
            localTime = _localTime;
            customerDiff = _customerDiff;
            selectedEvent = _selectedEvent;
            compressionLegend = GenerateGraphAddress("ReportCompressionLegend");
            eventTimelineLegend = GenerateGraphAddress("ReportEventTimelineLegend");
        }

        /// <summary>
        /// Clamps to the range 0 to 100, so 112.5 becomes 100 and -3 becomes 0; NaN fails both
        /// comparisons and is returned unchanged.
        /// </summary>
        public double boundPercent(double tempPercent)
        {
            if (tempPercent > 100)
            {
                tempPercent = 100;
            }
            if (tempPercent < 0)
            {
                tempPercent = 0;
            }
            return tempPercent;
        }

        /// <summary>
        /// Treats any value outside 0 to 3 as invalid and returns 0, so 2.9 is kept and 3.5 becomes
        /// 0; the bounds themselves are kept.
        /// </summary>
        public double FilterCompressionTimeData(double value)
        {
            if (value < 0 || value > 3)
            {
                return 0;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Each derived class performs its own compression analysis and returns its results as a
        /// list of strings.
        /// </summary>
        public abstract List<string> PlotAndAnalyzeCompressions();

        //Time processing helper

        public DateTime TimeDefinition(DateTime dateTime)
        {
            // With localTime set, the offset is subtracted: a customerDiff of 2 hours turns 10:00
            // into 08:00.
            if (localTime)
            {
                return dateTime.Subtract(customerDiff);
            }
            else
            {
                return dateTime;
            }
        }


        //Time Line Processing

        public List<PlotModel> InitializeCompressionPlots(DateTime _minvalue, DateTime _maxvalue, int minutesPerPlot, DataCollection selectedEvent)
        {
            // Gathers every tag for the power, battery and pause events, then orders them by their
            // time so later loops meet them chronologically.
            List<DataTag> Timelinetags = new List<DataTag>();
            Timelinetags.AddRange(selectedEvent.FindAllDataTagsByName("STARTUP"));
            Timelinetags.AddRange(selectedEvent.FindAllDataTagsByName("POWER_BUTTON"));
            Timelinetags.AddRange(selectedEvent.FindAllDataTagsByName("BATTERY_PLUGGED_IN"));
            Timelinetags.AddRange(selectedEvent.FindAllDataTagsByName("BATTERY_UNPLUGGED"));
            Timelinetags.AddRange(selectedEvent.FindAllDataTagsByName("UNIT_SHUT_DOWN"));
            Timelinetags.AddRange(selectedEvent.FindAllDataTagsByName("PAUSE_BUTTON"));

            Timelinetags = Timelinetags.OrderBy(d =>
            {
                return d.GetDateTimeValue();
            }).ToList();

            List<DataTag> STARTUPTags = new List<DataTag>();
            List<DataTag> SHUTDOWNTags = new List<DataTag>();

            // Names are matched with Contains, so any tag whose name includes one of these words
            // lands in the start (green) or stop (red) group; pause tags go in neither.
            for (int x = 0; x < Timelinetags.Count; x++)
            {
                string dataName = Timelinetags[x].dataName;
                if (dataName.Contains("STARTUP") || dataName.Contains("BATTERY_PLUGGED_IN"))
                {
                    STARTUPTags.Add(Timelinetags[x]);
                }
                if (dataName.Contains("BATTERY_UNPLUGGED") || dataName.Contains("UNIT_SHUT_DOWN"))
                {
                    SHUTDOWNTags.Add(Timelinetags[x]);
                }
            }

            DateTime minTime = _minvalue;
            DateTime maxTime = _maxvalue;
            TimeSpan totalEventTime = maxTime - minTime;
            // The span is cut into whole windows of minutesPerPlot minutes, rounded up: 25 minutes
            // at 10 per plot gives 3 plots, the last covering minutes 20 to 30. An end time at or
            // before the start yields no plots.
            int numberOfPlots = (int)Math.Ceiling(totalEventTime.TotalMinutes / minutesPerPlot);
            List<PlotModel> pmList = new List<PlotModel>();
            for (int x = 0; x < numberOfPlots; x++)
            {
                PlotModel pm = new PlotModel();
                double dtaMin = DateTimeAxis.ToDouble(minTime);
                // Each window is [minTime, maxTime); maxTime is recomputed here and becomes the
                // next window's minTime at the end of the loop.
                maxTime = minTime.AddMinutes(minutesPerPlot);
                double dtaMax = DateTimeAxis.ToDouble(maxTime);

                pm.Axes.Add(new DateTimeAxis
                {
                    Position = AxisPosition.Bottom,
                    Angle = -70,
                    Minimum = dtaMin,
                    Maximum = dtaMax,
                    StringFormat = "HH:mm:ss",
                });


                // The vertical axis is hidden and fixed from -0.4 to 2.5 so the two dashed
                // reference lines at 2.1 and 0 and the annotation lines, which stop at 2.5, sit at
                // the same height on every plot.
                pm.Axes.Add(new LinearAxis
                {
                    Position = AxisPosition.Left,
                    TickStyle = OxyPlot.Axes.TickStyle.None,
                    TextColor = OxyColors.Transparent,
                    StartPosition = 0,
                    EndPosition = 1,
                    Minimum = -0.4,
                    Maximum = 2.5
                });

                LineSeries s1 = new LineSeries() { LineStyle = LineStyle.LongDashDotDot };
                s1.Points.Add(new OxyPlot.DataPoint(DateTimeAxis.ToDouble(minTime), 2 + 0.1));
                s1.Points.Add(new OxyPlot.DataPoint(DateTimeAxis.ToDouble(maxTime), 2 + 0.1));
                s1.Color = OxyColors.Black;
                pm.Series.Add(s1);


                LineSeries s2 = new LineSeries() { LineStyle = LineStyle.LongDash };
                s2.Points.Add(new OxyPlot.DataPoint(DateTimeAxis.ToDouble(minTime), 0));
                s2.Points.Add(new OxyPlot.DataPoint(DateTimeAxis.ToDouble(maxTime), 0));
                s2.Color = OxyColors.Black;
                pm.Series.Add(s2);

                foreach (DataTag tag in STARTUPTags)
                {
                    // A tag whose stored time equals the window start is moved forward one second,
                    // changing the shared tag itself; callers that later read the event see the
                    // shifted time. After the shift it no longer equals minTime, so a tag in two
                    // lists is moved only once.
                    if (tag.GetDateTimeValue().Equals(minTime))
                        tag.SetDateTimeValue(tag.GetDateTimeValue().AddSeconds(1));
                    // The range test uses the converted time, while the equality test above uses
                    // the stored time.
                    if (TimeDefinition(tag.GetDateTimeValue()) >= minTime && TimeDefinition(tag.GetDateTimeValue()) < maxTime)
                    {
                        LineStyle lineStyle = LineStyle.LongDash;
                        OxyColor lineColor = OxyColors.Green;

                        pm.Annotations.Add(new LineAnnotation
                        {
                            Type = LineAnnotationType.Vertical,
                            X = DateTimeAxis.ToDouble(TimeDefinition(tag.GetDateTimeValue())),
                            MaximumY = 2.5,
                            Color = lineColor,
                            LineStyle = lineStyle
                        });

                    }
                }
                foreach (DataTag tag in SHUTDOWNTags)
                {
                    if (tag.GetDateTimeValue().Equals(minTime))
                        tag.SetDateTimeValue(tag.GetDateTimeValue().AddSeconds(1));
                    if (TimeDefinition(tag.GetDateTimeValue()) >= minTime && TimeDefinition(tag.GetDateTimeValue()) < maxTime)
                    {
                        LineStyle lineStyle = LineStyle.LongDash;
                        OxyColor lineColor = OxyColors.Red;

                        pm.Annotations.Add(new LineAnnotation
                        {
                            Type = LineAnnotationType.Vertical,
                            X = DateTimeAxis.ToDouble(TimeDefinition(tag.GetDateTimeValue())),
                            MaximumY = 2.5,
                            Color = lineColor,
                            LineStyle = lineStyle
                        });

                    }
                }
                // All sorted tags pass through here, but only those whose name contains
                // PAUSE_BUTTON are drawn, as thicker dotted lines in colorPaused; start and stop
                // tags were already drawn by the loops above.
                foreach (DataTag tag in Timelinetags)
                {
                    if (tag.GetDateTimeValue().Equals(minTime))
                        tag.SetDateTimeValue(tag.GetDateTimeValue().AddSeconds(1));
                    if (TimeDefinition(tag.GetDateTimeValue()) >= minTime && TimeDefinition(tag.GetDateTimeValue()) < maxTime)
                    {
                        LineStyle lineStyle = LineStyle.LongDash;
                        OxyColor lineColor = OxyColors.Black;
                        if (tag.dataName.Contains("PAUSE_BUTTON"))
                        {
                            lineStyle = LineStyle.Dot;
                            lineColor = colorPaused;

                            pm.Annotations.Add(new LineAnnotation
                            {
                                Type = LineAnnotationType.Vertical,
                                X = DateTimeAxis.ToDouble(TimeDefinition(tag.GetDateTimeValue())),
                                MaximumY = 2.5,
                                Color = lineColor,
                                LineStyle = lineStyle,
                                StrokeThickness = 2,
                            });

                        }
                    }
                }
                pmList.Add(pm);
                minTime = maxTime;
            }
            return pmList;
        }

        /// <summary>
        /// Get an image and produce a base64 string that can be 
        /// acces by the report generator code.
        /// </summary>
        /// <param name="name">Name of the image resource</param>
        /// <returns>String representation of the base64 image</returns>
        public string GenerateGraphAddress(string name)
        {
            try
            {
                // Reads a bitmap from the resource set named here in the running assembly and
                // re-encodes it in its own stored format.
                var rm = new ResourceManager("NorleNor.Properties.Resources", Assembly.GetExecutingAssembly());
                using (Bitmap image = (Bitmap)rm.GetObject(name))
                using (MemoryStream memory = new MemoryStream())
                {
                    image.Save(memory, image.RawFormat);

                    if (memory == null)
                    {
                        throw new ArgumentException("No resource with name " + name);
                    }


                    int byteLength = (int)memory.Length;
                    byte[] bytes = new byte[byteLength];


                    // The stream is rewound before reading, because Save leaves the position at
                    // the end; Seek returns 0, so the whole stream is read from offset 0.
                    long pos = memory.Seek(0, SeekOrigin.Begin);

                    byteLength -= (int)pos;
                    memory.Read(bytes, (int)pos, byteLength);

                    return "base64:" + Convert.ToBase64String(bytes);
                }
            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// Renders the plot to PNG at the given pixel size on a white background, then rewinds the
        /// stream and copies all of its bytes into the "base64:" string the report reads.
        /// </summary>
        public string GenerateGraphAddress(IPlotModel model, int width = 700, int height = 225)
        {
            MemoryStream image = new MemoryStream();
            OxyPlot.WindowsForms.PngExporter exporter = new OxyPlot.WindowsForms.PngExporter
            {
                Width = width,
                Height = height,
                Background = OxyColors.White
            };
            exporter.Export(model, image);
            if (image != null)
            {
                int byteLength = (int)image.Length;
                byte[] bytes = new byte[(int)image.Length];

                image.Seek(0, System.IO.SeekOrigin.Begin);

                image.Read(bytes, 0, byteLength);

                return "base64:" + Convert.ToBase64String(bytes);
            }
            return "";
        }

        /// <summary>
        /// Draws the legend as two equal bars for the two compression modes plus labelled vertical
        /// lines for on, off and pause, placed at fixed positions on a hidden 0 to 110 scale so the
        /// labels do not overlap.
        /// </summary>
        public PlotModel GenerateTimeChartLegend()
        {
            var plotmodel = new PlotModel
            {
                Title = "EVENT TIMELINE LEGEND",
                TitleFontSize = 12
            };

            BarSeries seriesBAR1 = new BarSeries();
            // These bar colours are literals: the first equals colorProtocol, but the second is
            // not colorContinuous, so changing the fields does not change these bars.
            seriesBAR1.Items.Add(new BarItem { Value = 50, Color = OxyColor.FromRgb(0, 0, 139) });
            seriesBAR1.Items.Add(new BarItem { Value = 50, Color = OxyColor.FromRgb(255, 140, 0) });

            CategoryAxis catAxis = new CategoryAxis();
            catAxis.Position = AxisPosition.Left;
            catAxis.Labels.Add("PROTOCOL");
            catAxis.Labels.Add("CONTINUOUS");

            LinearAxis valueAxis = new LinearAxis();
            valueAxis.Position = AxisPosition.Bottom;
            valueAxis.TextColor = OxyColors.Transparent;
            valueAxis.TicklineColor = OxyColors.Transparent;
            valueAxis.Maximum = 110;


            LineStyle lineStyle = LineStyle.LongDash;
            OxyColor lineColor = OxyColors.Green;

            plotmodel.Annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                X = 60,
                Color = lineColor,
                LineStyle = lineStyle,
                TextOrientation = AnnotationTextOrientation.Horizontal,
                TextPadding = 5,
                Text = "ON",
            });

            lineStyle = LineStyle.LongDash;
            lineColor = OxyColors.Red;

            plotmodel.Annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                X = 75,
                Color = lineColor,
                LineStyle = lineStyle,
                TextOrientation = AnnotationTextOrientation.Horizontal,
                TextPadding = 5,
                Text = "OFF"
            });

            lineStyle = LineStyle.Dot;
            lineColor = colorPaused;

            plotmodel.Annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                X = 100,
                Color = lineColor,
                LineStyle = lineStyle,
                StrokeThickness = 2,
                TextOrientation = AnnotationTextOrientation.Horizontal,
                TextPadding = 5,
                Text = "PAUSE BUTTON",
            });



            plotmodel.Series.Add(seriesBAR1);
            plotmodel.Axes.Add(catAxis);
            plotmodel.Axes.Add(valueAxis);

            return plotmodel;
        }

        /// <summary>
        /// Every slice has the same value of 50 so each label gets an equal share of the circle;
        /// inside labels are blank and the outside label format {1} shows the slice name.
        /// </summary>
        private PlotModel GeneratePiTimeChartLegend(string slicetype)
        {
            var pm = new PlotModel();

            var piSeries = new PieSeries
            {
                FontSize = 16,
                StartAngle = 45,
                InsideLabelFormat = "",
                OutsideLabelFormat = "{1}",
                TickLabelDistance = 20,
                TickHorizontalLength = 0,
                TickRadialLength = 0
            };

            // An unknown slicetype adds no slices and returns an empty pie.
            switch (slicetype)
            {
                case "START":
                    piSeries.Slices.Add(new PieSlice("End Compr", 50) { Fill = colorEndCompression });
                    piSeries.Slices.Add(new PieSlice("Start Compr", 50) { Fill = colorStartCompression });
                    // This slice is filled with colorPaused, not colorNonProtocolPauses.
                    piSeries.Slices.Add(new PieSlice("Non-protocol Pauses", 50) { Fill = colorPaused });
                    piSeries.Slices.Add(new PieSlice("Continuous", 50) { Fill = colorContinuous });
                    piSeries.Slices.Add(new PieSlice("Protocol", 50) { Fill = colorProtocol });
                    break;
                case "COMPRESSION_TYPES":
                    piSeries.Slices.Add(new PieSlice("Protocol", 50) { Fill = colorProtocol });
                    piSeries.Slices.Add(new PieSlice("Continuous", 50) { Fill = colorContinuous });
                    piSeries.Slices.Add(new PieSlice("All Pauses", 50) { Fill = colorAllPauses });
                    break;
            }





            pm.Series.Add(piSeries);

            return pm;
        }

        /// <summary>
        /// Measures the delay between the last ADJUST_DOWN_BUTTON tag before the first RUN tag and
        /// the given start time. StartCompressionDateTime must already be on the same time basis as
        /// the output of TimeDefinition.
        /// </summary>
        public TimeSpan DetermineStartCompressionEvent(DateTime StartCompressionDateTime)
        {
            var gap = new TimeSpan(0);

            var tags = selectedEvent.GetTagList();
            // Matched with Contains, so the first tag whose name includes RUN is used. A result of
            // 0 (RUN first) or -1 (none) skips the search and returns zero.
            var runIndex = tags.FindIndex(dt => dt.dataName.Contains("RUN"));
            if (runIndex > 0)
            {
                // Keeps the tags from the start up to and including the RUN tag, so only
                // adjustments listed before it are considered.
                tags = tags.GetRange(0, runIndex + 1);
                if (tags.FindLast(dt => dt.dataName == "ADJUST_DOWN_BUTTON") != null)
                {
                    DateTime timeTagValue = TimeDefinition(tags.FindLast(dt => dt.dataName == "ADJUST_DOWN_BUTTON").GetDateTimeValue());
                    gap = StartCompressionDateTime.Subtract(timeTagValue);
                }
                // Only a positive gap is returned: with an adjustment at 10:00:05 and a start at
                // 10:00:12 the result is 7 seconds, while a start at or before the adjustment, or
                // no adjustment at all, gives zero.
                if (gap.TotalMilliseconds > 0)
                {
                    return gap;
                }
            }
            return new TimeSpan(0);
        }
    }
}
