/*
 * Builds a PDF event summary report for one device event and saves it in a folder named after the
 * device serial number. The constructor copies metrics, chart strings and the selected event from
 * an RML or RMH report processor, then calls CreateDocument, whose CreatePage runs the section
 * builders in a fixed order: header and footer, configuration, event summary, the compression
 * summary, pie charts and timeline when timeline charts exist, and finally the event log. The
 * builders share state through fields: the configuration section sets the serial number used for
 * the save folder and the download time difference that TimeDefinition applies to log times.
 * DefineStyles adds the named styles after the document exists and before PdfDocumentRenderer lays
 * it out, and every chart or legend arrives as a "base64:" string that ImageFromAddress decodes.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;

using PdfSharpCore.Drawing;

using OxyPlot.Series;
using OxyPlot;
using OxyPlot.WindowsForms;

using NorleNor.CalnoTor.Helpers;
using NorleNor.CalnoTor.Helpers.DataProcessors;
using NorleNor.CalnoTor.Models;


namespace NorleNor.CalnoTor.ViewModels

{
    /// <summary>
    /// All the work happens in the constructor, so creating an instance builds, renders, saves and
    /// opens the PDF; ReportFileName is read back afterwards to learn where it went.
    /// </summary>
    internal class ViewModelReport
    {

        #region ReportGenVariables
        /// <summary>
        /// Variables for general report info
        /// </summary>
            private Document document;
            /// <summary>
            /// Only one of rml and rmh is assigned, matching the exact type of the processor passed
            /// in; the other stays null.
            /// </summary>
            private RmcDataReportProcessor rmc;
            private RmlDataReportProcessor rml;
            private RmhDataReportProcessor rmh;
            /// <summary>
            /// Supplies the start and end times, the error list and the tag list read by the event
            /// summary and event log sections, so the constructor must assign it before
            /// CreateDocument runs.
            /// </summary>
            private DataCollection selectedEvent;
            /// <summary>
            /// Set to "RML" or "RMH" by the matching constructor branch and printed in the footer;
            /// stays empty when neither branch matches.
            /// </summary>
            private string reportType = "";
            /// <summary>
            /// Printed in the header and used in the PDF file name; an empty value is replaced by
            /// the event start date in the constructor.
            /// </summary>
            private string eventID;
            /// <summary>
            /// Stays empty until the PDF has been saved, so callers can tell a written report from
            /// a failed one.
            /// </summary>
            private string reportFileName = "";
            private DateTime eventStartDate;
            private DateTime eventEndDate;
            /// <summary>
            /// Captured in the constructor before the document is built, because the header prints
            /// it as the generation time.
            /// </summary>
            private DateTime reportDate;
            /// <summary>
            /// UTC download time minus local download time, computed in
            /// CreateConfigurationSettingsSection and subtracted by TimeDefinition; it is zero
            /// until that section runs or when neither time parses.
            /// </summary>
            private TimeSpan CustomerDiff;

            /// <summary>
            /// Holds the full saved path, joined from the report directory, the serial number
            /// folder and the generated PDF name.
            /// </summary>
            public string ReportFileName
            {
                get
                {
                    return reportFileName;
                }
            }

        /// <summary>
        /// Manually Set Colors for the Reports
        /// </summary>
            OxyColor colorProtocol = OxyColor.FromRgb(0, 0, 139);
            OxyColor colorContinuous = OxyColor.FromRgb(255, 140, 0);
            OxyColor colorPaused = OxyColors.DimGray;
            OxyColor colorStartCompression = OxyColors.Green;
            OxyColor colorEndCompression = OxyColors.Red;
            OxyColor colorCompressions = OxyColors.SteelBlue;



        /// <summary>
        /// Variables reported in report
        /// </summary>
            private string armSerialNumber="";
            /// <summary>
            /// Only the RML branch copies this value; for RMH it keeps its default of 0, so the
            /// average depth row is left out of the compression summary.
            /// </summary>
            private double avgCompressionDepth;
            /// <summary>
            /// Together with activeDuration, the paused total drives the time compressing and time
            /// paused percentages in the compression summary.
            /// </summary>
            private TimeSpan longestPause = new TimeSpan();
            private TimeSpan totalTimePaused = new TimeSpan();
            private TimeSpan activeDuration = new TimeSpan();
            /// <summary>
            /// Treated as milliseconds by the average rate calculation, which divides it by 1000
            /// and then by 60 to get minutes.
            /// </summary>
            private double compressionTime;
            private int totalCompressionCount;
            /// <summary>
            /// Counts of pauses longer than 10 and 20 seconds, computed by the processor and
            /// printed as they stand.
            /// </summary>
            private int tenSecondPauseCount;
            private int twentySecondPauseCount;
            /// <summary>
            /// Printed as given, followed by a percent sign, under the compression ratio chart.
            /// </summary>
            private double compressionFraction;

            /// <summary>
            /// Summary image pie charts
            /// </summary>
                private List<string> imageFileNames = new List<string>();
                /// <summary>
                /// The two pie chart images and the timeline legend, each a "base64:" string
                /// decoded by ImageFromAddress.
                /// </summary>
                private string compressionFractionPieChart = "";
                private string compressionOverViewPieChart = "";
                private string eventTimelineLegend = "";
                public string piTimeChartLegend = "";
                public string piCompressionFractionsLegend = "";
                public string compressionLegend = "";

       
            /// <summary>
            /// When true, section labels say Local and TimeDefinition shifts log times by
            /// CustomerDiff; when false, labels say UTC and times are printed unchanged.
            /// </summary>
            private bool localTime=false;
            private int protocolCompressionCount;

               
            
        #endregion

        #region ReportFileVariables

        #endregion

        /// <summary>
        /// View Model for Generating Event Metrics Report File
        /// </summary>
        /// <param name="_rmc">RMC configuration report data</param>
        /// <param name="_rmx">RML, RMH report data</param>
        /// <param name="_eventID">eventID to print to the report</param>
        /// <param name="reportDirectory">report directory to push the report file to</param>
        public ViewModelReport(RmcDataReportProcessor _rmc, ArmDataReportProcessor _rmx, string _eventID, string reportDirectory= @"C:\ACC\Reports\")
        {
            rmc = _rmc;
            // The comparison is on the exact runtime type, so a subclass of either processor
            // matches neither branch; in that case the metrics keep their defaults and
            // selectedEvent stays null.
            if (_rmx.GetType() == typeof(RmlDataReportProcessor))
            {
                //for case RML Summary Report
                rml = (RmlDataReportProcessor)_rmx;
                // This branch copies every metric and chart string the sections read, including
                // the average compression depth.
                reportType = "RML";
                eventStartDate = rml.EventStartDate;
                eventEndDate = rml.EventEndDate;
                // The timeline chart list decides whether three of the report sections are built
                // at all.
                imageFileNames = rml.compressionTimeLineGraphs;
                localTime = rml.localTime;
                longestPause = rml.longestPause;
                totalTimePaused = rml.totalTimePaused;
                compressionTime = rml.compressionTime;
                totalCompressionCount = rml.TotalCompressionCount;
                activeDuration = rml.activeDuration;
                avgCompressionDepth = rml.AvgCompressionDepth;
                tenSecondPauseCount = rml.tenSecondPauseCount;
                twentySecondPauseCount = rml.twentySecondPauseCount;
                protocolCompressionCount = rml.protocolCompressionCount;
                
                compressionFractionPieChart = rml.compressionFractionPieChart;
                compressionOverViewPieChart = rml.compressionOverViewPieChart;
                eventTimelineLegend = rml.eventTimelineLegend;
                piTimeChartLegend = rml.piTimeChartLegend;
                piCompressionFractionsLegend = rml.piCompressionFractionsLegend;
                compressionFraction = rml.compressionFraction;
                selectedEvent = rml.selectedEvent;
                
                compressionLegend = rml.compressionLegend;
                
            }
            else if (_rmx.GetType() == typeof(RmhDataReportProcessor))
            {
                // Same copy as the RML branch except that the average compression depth is not
                // taken, and compressionTime and totalCompressionCount come from differently named
                // members.
                rmh = (RmhDataReportProcessor)_rmx;
                reportType = "RMH";
                eventStartDate = rmh.EventStartDate;
                eventEndDate = rmh.EventEndDate;
                imageFileNames = rmh.compressionTimeLineGraphs;
                localTime = rmh.localTime;
                longestPause = rmh.longestPause;
                totalTimePaused = rmh.totalTimePaused;
                compressionTime = rmh.CompressionTime;
                totalCompressionCount = rmh.totalCompressionCount;
                activeDuration = rmh.activeDuration;
                tenSecondPauseCount = rmh.tenSecondPauseCount;
                twentySecondPauseCount = rmh.twentySecondPauseCount;
                protocolCompressionCount = rmh.protocolCompressionCount;
                compressionFractionPieChart = rmh.compressionFractionPieChart;
                compressionOverViewPieChart = rmh.compressionOverViewPieChart;
                eventTimelineLegend = rmh.eventTimelineLegend;
                piTimeChartLegend = rmh.piTimeChartLegend;
                piCompressionFractionsLegend = rmh.piCompressionFractionsLegend;
                compressionFraction = rmh.compressionFraction;
                selectedEvent = rmh.selectedEvent;
                
                compressionLegend = rmh.compressionLegend;
            }
            // Must be set before CreateDocument, because the header prints it.
            reportDate = DateTime.Now;
            eventID = _eventID;
            
            // Only the date part is used here, as the fallback event ID.
            string eventDate = eventStartDate.ToString("yyyy-MM-dd");
            
            // An empty event ID falls back to the start date, so the header and the file name
            // always carry some identifier.
            if (eventID == "")
            {
                eventID = eventDate;
            }
            // Builds the full content; as side effects the section builders set armSerialNumber
            // and CustomerDiff, and any exception they throw escapes the constructor because this
            // call sits outside the try below.
            this.document = this.CreateDocument();
            this.document.UseCmykColor = true;
            // Reformatted with the time so the file name sorts by event start; the colon-free
            // pattern keeps it usable in a Windows path.
            eventDate = eventStartDate.ToString("yyyy-MM-ddTHHmmss");
            // The third part is the current minute, second and millisecond with the dot removed,
            // so a report made at 12 minutes 34.567 seconds past the hour ends in "_1234567.pdf",
            // which separates repeat reports of the same event.
            string pdfName = string.Format("{0}_{1}_{2}.pdf", eventDate, eventID, DateTime.Now.ToString("mmss.fff").Replace(".", ""));
          

            // Runs after CreateDocument because it reads this.document, and before rendering
            // because the tables and cells refer to the styles only by name until layout.
            DefineStyles();
            // The true argument asks the renderer for Unicode text encoding, which the middle-dot
            // separators in the header and footer need.
            PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(true);
            pdfRenderer.Document = document;

            // Layout, page fields and image loading all happen here, so an image that cannot be
            // read surfaces at this call.
            pdfRenderer.RenderDocument();

            string filename;
            string folderLoc;
            try
            {
                // The saved path is the report directory, then a folder named after the serial
                // number, then the generated PDF name.
                filename = string.Format(@"{0}\{1}\{2}", reportDirectory, armSerialNumber, pdfName);

                //check if directory exists
                if (!Directory.Exists(reportDirectory))
                {
                    // Creating the base directory first keeps the later per-serial folder creation
                    // from failing on a missing parent.
                    Directory.CreateDirectory(reportDirectory);
                }

                // One folder per device serial number collects all reports for that unit.
                folderLoc = string.Format(@"{0}\{1}", reportDirectory, armSerialNumber);

                if (!Directory.Exists(folderLoc))
                {
                    Directory.CreateDirectory(folderLoc);
                }
                // ReportFileName is set once the save succeeds, before the shell open. Any
                // exception is swallowed below, so an empty ReportFileName means no report was
                // written.
                pdfRenderer.PdfDocument.Save(filename);
                this.reportFileName = filename;
                // The saved file is handed to the shell only after the path has been recorded.
                Program.OpenWithShell(filename);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Create Document Call
        /// </summary>
        public Document CreateDocument()
        {
            // The document built by CreatePage is both stored in the field, where DefineStyles
            // reads it, and returned to the constructor.
            this.document = new Document();
            this.document = CreatePage();
            return this.document;
        }

        private void WaterMark(string filename)
        {
            XFont watermarkFont = new XFont("Times New Roman", 80, XFontStyle.BoldItalic);
            PdfSharpCore.Pdf.PdfDocument document = PdfSharpCore.Pdf.IO.PdfReader.Open(filename);

            // Version of PDF must be at least 1.4 to support graphics states
            if (document.Version < 14)
            {
                document.Version = 14;
            }

            for (int i = 0; i < document.Pages.Count; i++)
            {

                PdfSharpCore.Pdf.PdfPage page = document.Pages[i];

                XGraphics gfx = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append); 

                XSize msize = gfx.MeasureString("DRAFT · DRAFT · DRAFT", watermarkFont );

                gfx.TranslateTransform(page.Width / 2, page.Height / 2);
                gfx.RotateTransform(-Math.Atan(page.Height / page.Width) * 180 / Math.PI);
                gfx.TranslateTransform(-page.Width / 2, -page.Height / 2);
                XGraphicsPath pathBack = new XGraphicsPath();
                pathBack.AddString("DRAFT · DRAFT · DRAFT", watermarkFont.FontFamily, XFontStyle.BoldItalic, 80,new PdfSharpCore.Drawing.XPoint((page.Width -msize.Width)/2,(page.Height-msize.Height)/2), PdfSharpCore.Drawing.XStringFormats.Default);
                XPen pen = new XPen(XColor.FromArgb(50,75,0,130),3);
                XBrush brush = new XSolidBrush(XColor.FromArgb(50, 106, 90, 205));
                gfx.DrawPath(pen, brush,pathBack);
            }
            document.Save(filename);
        }

        /// <summary>
        /// The section builders must run in this order: the configuration section sets CustomerDiff
        /// and armSerialNumber, which the event log and the save path read later.
        /// </summary>
        public Document CreatePage()
        {
            // A local document; it becomes the field's value only after CreateDocument receives it
            // back.
            Document document = new Document();
            Section section = new Section();
            Paragraph paragraph = new Paragraph();

            // Through the ref parameters, section comes back as the document's first section and
            // paragraph as the footer's page number paragraph, and later builders receive these.
            DocumentSettings(ref document, ref section, ref paragraph);
            // Must run before CreateDataEventSection, since it computes the time difference that
            // TimeDefinition applies there.
            CreateConfigurationSettingsSection(ref section, ref paragraph);

            // An empty paragraph holding a line break is the spacer placed between the summary
            // tables.
            Paragraph lineBreak = section.AddParagraph();
            lineBreak.AddLineBreak();
            
            CreateEventSummarySection(ref section, ref paragraph);

            lineBreak = section.AddParagraph();
            lineBreak.AddLineBreak();
            // With no timeline charts, the compression summary, pie charts and timeline are all
            // skipped, leaving the configuration, event summary and event log only.
            if (imageFileNames.Count > 0)
            {
                CreateCompressionSummarySection(ref section, ref paragraph);

                lineBreak = section.AddParagraph();
                lineBreak.AddLineBreak();
            }
            if (imageFileNames.Count > 0)
            {
                CreateCompressionPieChartsSection(ref section, ref paragraph);
            }
            if (imageFileNames.Count > 0)
            {
                
                // A new MigraDoc section starts on a new page, so the timeline opens on its own
                // page.
                section = document.AddSection();
                
                CreateEventTimeLineSection(ref section, ref paragraph, imageFileNames);
            }
            // The event log is always built, whatever the chart count, and adds its own section.
            CreateDataEventSection(ref document,ref section, ref paragraph);
            return document;
        }

        #region ReportPagesSections

        private void DocumentSettings(ref Document document,ref Section section, ref Paragraph paragraph)
        {
            section.PageSetup.PageFormat = PageFormat.Letter;
            // The 20 point header and footer distances are set on the default page setup that
            // document sections draw on.
            document.DefaultPageSetup.HeaderDistance = Unit.FromPoint(20);
            document.DefaultPageSetup.FooterDistance = Unit.FromPoint(20);

           
            // Assigning through ref hands the caller this first section, which the configuration
            // and summary tables are appended to.
            section = document.AddSection();
            section.PageSetup.PageFormat = PageFormat.Letter;
            
            //create header
            Table headerTable = section.Headers.Primary.AddTable();
            // The negative indent pulls the table 40 points into the left margin; the columns add
            // up to 550 points.
            headerTable.Rows.LeftIndent = Unit.FromPoint(-40);
            Column column = new Column();
            column = headerTable.AddColumn(Unit.FromPoint(380));
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            
            column = headerTable.AddColumn(Unit.FromPoint(170));
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            //first row
            Row row = headerTable.AddRow();
            row.Format.Font.Bold = true;
            row.Cells[0].Format.Font.Size = Unit.FromPoint(10);
            row.Cells[0].AddParagraph("EVENT SUMMARY REPORT · RMU-1000");
            row.Cells[1].Format.Font.Size = Unit.FromPoint(8);
            row.Cells[1].AddParagraph(string.Format("GENERATED · {0}", reportDate.ToString("yyyy-MM-dd HH:mm:ss")));
            
            //second row
            row.Format.Font.Bold = true;
            row.Cells[0].AddParagraph(string.Format("EVENT ID · {0}", eventID));
            //if there is device name add it
            if (rmc.DeviceName != null && rmc.DeviceName !="")
            {
                row.Format.Font.Bold = true;
                row.Cells[0].AddParagraph(string.Format("DEVICE NAME · {0}", rmc.DeviceName));
            }
            

            //create footer
            Table footerTable = section.Footers.Primary.AddTable();
            footerTable.Rows.LeftIndent = Unit.FromPoint(-40);
            Column columnFooter = new Column();
            for (int i = 0; i < 2; i++)
            {
                columnFooter = footerTable.AddColumn(Unit.FromPoint(175));
                columnFooter.Borders.Visible = false;
                columnFooter.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
            }
            for (int i = 0; i < 2; i++)
            {
                columnFooter = footerTable.AddColumn(Unit.FromPoint(100));
                columnFooter.Borders.Visible = false;
                columnFooter.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
            }
            // The single footer row holds serial number, event start, file type and the page
            // counter, in that order.
            Row rowFooter = footerTable.AddRow();
            rowFooter.Format.Font.Size = Unit.FromPoint(7);
            //first row to the footer
            rowFooter.Cells[0].AddParagraph(string.Format("Device Serial Number · {0}", rmc.DeviceSerialNumber));
            rowFooter.Cells[1].AddParagraph(string.Format("Event Start · {0}", eventStartDate.ToString("yyyy-MM-dd HH:mm:ss")));
            rowFooter.Cells[2].AddParagraph(string.Format("File Type · {0}", reportType));
            
            // Replacing paragraph through ref means this page number paragraph is what the
            // following section builders receive as their paragraph argument.
            paragraph = new Paragraph();
            paragraph.AddText("Page ");
            // The page and page count fields are filled at render time for each page, giving text
            // such as "Page 2 of 3".
            paragraph.AddPageField();
            paragraph.AddText(" of ");
            paragraph.AddNumPagesField();
            
            rowFooter.Cells[3].Add(paragraph);

        }

        private void CreateConfigurationSettingsSection(ref Section section, ref Paragraph paragraph)
        {
            // Stored in the field because the constructor later uses it as the folder name for the
            // saved report.
            armSerialNumber = rmc.DeviceSerialNumber;
            //calculate the time difference
            try{
                // Both download times are parsed with TryParse, so a value that does not parse
                // becomes DateTime.MinValue; a UTC time of 15:00:00 and a local time of 10:00:00
                // give a difference of 05:00:00, and two unparsable times give zero.
                string pcDownloadTime = rmc.PcDownloadTime;
                string armDownloadTime = rmc.ArmDownloadTime;

                DateTime customerTime = new DateTime();
                DateTime.TryParse(pcDownloadTime, out customerTime);

                DateTime armTime = new DateTime();
                DateTime.TryParse(armDownloadTime, out armTime);

                // Device time minus local time, which is why TimeDefinition subtracts this value
                // to turn device times into local ones.
                CustomerDiff = armTime.Subtract(customerTime);
                
            }catch(Exception e){

            }
            Table table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = new Color(0, 0, 0);
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Borders.Visible = false;
            // The negative indent moves the table 25 points into the left margin.
            table.Rows.LeftIndent = Unit.FromPoint(-25);

            // Before you can add a row, you must define the columns
            Column column = new Column();
            column = table.AddColumn("0.25cm");
            column.Borders.Left.Visible = true;
            for (int i = 0; i < 4; i++)
            {
                column = table.AddColumn("4.5cm");
                column.Borders.Visible = false;
                column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            }
            column = table.AddColumn("0.25cm");
            column.Borders.Right.Visible = true;

            // Create the header of the table
            Row row = new Row();
            row.Format.Alignment = ParagraphAlignment.Left;
            // Heading rows shade both edge cells and merge cell 1 with the four cells to its right
            // to carry the title.
            row = table.AddRow();
            row.HeadingFormat = true;
            row.Cells[0].Shading.Color = Colors.LightGray;
            row.Cells[row.Cells.Count - 1].Shading.Color = Colors.LightGray;
            row.Cells[1].MergeRight = 4;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Justify;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Shading.Color = Colors.LightGray;
            // paragraph is whatever the caller last handed back, here the footer page number
            // paragraph, so this colour is set on that paragraph and not on the heading cell.
            paragraph.Format.Font.Color = Color.FromCmyk(0, 0, 0, 100);
            row.Cells[1].AddParagraph("GENERAL FILE INFORMATION");

            // Both download times are printed exactly as the configuration data holds them,
            // whether or not they parsed above.
            row = table.AddRow();
            row.Cells[1].AddParagraph("Local Download Time");
            row.Cells[2].AddParagraph(rmc.PcDownloadTime);
            row.Cells[3].AddParagraph("UTC Download Time");
            row.Cells[4].AddParagraph(rmc.ArmDownloadTime);
           
            row = table.AddRow();
            row.Cells[1].AddParagraph("Time Difference");
            // A custom TimeSpan format prints no sign and no days, so a difference of minus two
            // hours shows as 02:00:00 and one of 26 hours also shows as 02:00:00.
            row.Cells[2].AddParagraph(CustomerDiff.ToString(@"hh\:mm\:ss"));
            

            //adding ARM connect software to report
            row = table.AddRow();
            row.Cells[1].AddParagraph("RAC-1600 Version");
            // If reading the version throws, the value cell shows red "VERSION NOT FOUND" text in
            // its place; the merge lets the version span two value columns.
            try
            {
                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddParagraph(rmc.NorleNorVersion);
            }
            catch
            {
                row.Cells[2].Format.Font.Color = Colors.Red;
                row.Cells[2].AddParagraph("VERSION NOT FOUND");
            }


            // The configuration, RMH and RML file names are collected in one list so they can be
            // sorted together.
            List<string> associatedFileNames = new List<string>();
            associatedFileNames.Add(rmc.RmcFileName);
            associatedFileNames.Add(rmc.RmhFileName);
            associatedFileNames.Add(rmc.RmlFileName);

                row = table.AddRow();
                row.Cells[1].AddParagraph("Associated Files");
                if (associatedFileNames.Count > 0)
                {
                    // Ordering by the IsNullOrWhiteSpace result puts non-blank names first, since
                    // false sorts before true, and ThenBy sorts those alphabetically, so blank or
                    // null names land at the end.
                    associatedFileNames = associatedFileNames
                                                .OrderBy(string.IsNullOrWhiteSpace) //then add any null or whitespace-only strings
                                                .ThenBy(s => s) //sort the non-whitespace strings however you want
                                                .ToList(); // materialize as a collection
                    // Each name gets its own row, with the "Associated Files" label only on the
                    // first; the AddRow after the last name leaves an empty row that the code
                    // below turns into the UNIT INFORMATION heading.
                    for (int i = 0; i < associatedFileNames.Count; i++)
                    {
                        row.Cells[2].MergeRight = row.Cells.Count - 3;
                        row.Cells[2].AddParagraph(associatedFileNames[i]);
                        row = table.AddRow();
                    }
                }
            // No AddRow here: the heading reuses the spare row left by the file name loop, so
            // adding a row here would leave a blank line in the table.
            row.HeadingFormat = true;
            row.Cells[0].Shading.Color = Colors.LightGray;
            row.Cells[row.Cells.Count - 1].Shading.Color = Colors.LightGray;
            row.Cells[1].MergeRight = 4;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Justify;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Shading.Color = Colors.LightGray;
            paragraph.Format.Font.Color = Color.FromCmyk(0, 0, 0, 100);
            row.Cells[1].AddParagraph("UNIT INFORMATION");

            row = table.AddRow();
            row.Cells[1].AddParagraph("Device Name");
            row.Cells[2].AddParagraph(string.Format("{0}", rmc.DeviceName));
            // With six cells, Count - 3 is 3, so the device name cell absorbs the three cells to
            // its right.
            row.Cells[2].MergeRight = row.Cells.Count - 3;
            
            
            row = table.AddRow();
            row.Cells[1].AddParagraph("Serial Number");
            row.Cells[2].AddParagraph(string.Format("{0}", armSerialNumber));
            row.Cells[3].AddParagraph("Manufactured Date");
            // The manufacture date is printed as the raw string from the configuration data.
            row.Cells[4].AddParagraph(rmc.DeviceManufactureDate);

            row = table.AddRow();
            row.Cells[1].AddParagraph("Software Version");
            row.Cells[2].AddParagraph(rmc.DeviceSoftwareVersion);
            row.Cells[3].AddParagraph("Lifetime Compressions");
            row.Cells[4].AddParagraph(string.Format("{0} compressions", rmc.DeviceLifetimeCompressions));

            row = table.AddRow();
            row.HeadingFormat = true;
            row.Cells[0].Shading.Color = Colors.LightGray;
            row.Cells[row.Cells.Count - 1].Shading.Color = Colors.LightGray;
            row.Cells[1].MergeRight = 4;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Justify;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Shading.Color = Colors.LightGray;
            paragraph.Format.Font.Color = Color.FromCmyk(0, 0, 0, 100);
            row.Cells[1].AddParagraph("UNIT CONFIGURATION");

            row = table.AddRow();
            row.Cells[1].AddParagraph("Compression Rate");
            row.Cells[2].AddParagraph(string.Format("{0} cpm", rmc.CompressionRate));
            row.Cells[2].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row.Cells[3].AddParagraph("Compression Depth");
            // The stored depth is divided by 1000 and then reduced by 0.1, so a stored 2100
            // becomes 2.1 and prints as 2 inches.
            row.Cells[4].AddParagraph(string.Format("{0} in.", (rmc.CompressionDepth / 1000d - 0.1)));
            row.Cells[4].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            row = table.AddRow();
            row.Cells[1].AddParagraph("Protocol Mode");
            // Protocol mode is printed through its ToString form.
            row.Cells[2].AddParagraph(string.Format("{0}", rmc.ProtocolMode));
            row.Cells[2].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row.Cells[3].AddParagraph("Protocol Breath");
            row.Cells[4].AddParagraph(string.Format("{0} seconds", rmc.ProtocolBreaths));
            row.Cells[4].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            row = table.AddRow();
            row.Cells[1].AddParagraph("Continuous Breathing");
            row.Cells[2].AddParagraph(string.Format("{0} breaths/minute", rmc.ContinuousBreathing));
            row.Cells[2].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            // Drawn after all rows exist, because it uses Rows.Count to put a single 1 point black
            // box around the whole table.
            table.SetEdge(0, 0, table.Columns.Count, table.Rows.Count, Edge.Box | Edge.Left | Edge.Right | Edge.Top | Edge.Bottom, BorderStyle.Single, 1, Colors.Black);
        }

        private void CreateEventSummarySection(ref Section section, ref Paragraph paragraph)
        {
            Table table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = new Color(0, 0, 0);
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Borders.Visible = false;
            // The summary tables use two 7 cm columns indented 35 points from the margin.
            table.Rows.LeftIndent = Unit.FromPoint(35);

            // Before you can add a row, you must define the columns
            Column column = new Column();
            column = table.AddColumn("7cm");
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            column = table.AddColumn("7cm");
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            // Create the header of the table
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Left;
            row.Format.Font.Bold = true;
            row.Shading.Color = Colors.LightGray;
            paragraph.Format.Font.Color = Color.FromCmyk(0, 0, 0, 100);
            row.Cells[0].AddParagraph("EVENT SUMMARY");
            row.Cells[0].MergeRight = table.Columns.Count-1;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            List<string> Left;
            List<string> Right;
            // The labels name UTC or local time from localTime, while the start and end values
            // below are printed as copied from the processor, without TimeDefinition.
            if (localTime)
            {
                
                Left = new List<string> {"Start Date (Local)",
                                                        "End Date (Local)",
                                                        "Total Event Duration",
                                                        "Warning(s)"
                                                        };
            }
            else
            {
                Left = new List<string> { "Start Date (UTC)",
                                                        "End Date (UTC)",
                                                        "Total Event Duration",
                                                        "Warning(s)"};
                
            }

            // Right is paired with Left by index, and both hold four entries; the duration uses
            // the default TimeSpan format, such as "01:02:03", with a day part like "1.01:02:03"
            // past one day, and the warning count is the number of errors with severity 1.
            Right = new List<string> { eventStartDate.ToString("yyyy-MM-dd HH:mm:ss"),
                                                        eventEndDate.ToString("yyyy-MM-dd HH:mm:ss"),
                                                        selectedEvent.GetEndDateTime(true).Subtract(selectedEvent.GetStartDateTime(true)).ToString(),
                                                        selectedEvent.errors.FindAll(er => er.severity == 1).Count.ToString()};
            for (int i = 0; i < Left.Count; i++)
            {
                row = table.AddRow();
                row.Cells[0].AddParagraph(Left[i]);
                row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

                row.Cells[1].AddParagraph(Right[i]);
                row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            }
        }

        private void CreateCompressionSummarySection(ref Section section, ref Paragraph paragraph)
        {
            Table table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = new Color(0, 0, 0);
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Borders.Visible = false;
            table.Rows.LeftIndent = Unit.FromPoint(35);

            // Before you can add a row, you must define the columns
            Column column = new Column();
            column = table.AddColumn("7cm");
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            column = table.AddColumn("7cm");
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            // Create the header of the table
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Left;
            row.Format.Font.Bold = true;
            row.Shading.Color = Colors.LightGray;
            paragraph.Format.Font.Color = Color.FromCmyk(0, 0, 0, 100);
            row.Cells[0].AddParagraph("COMPRESSION SUMMARY");
            // Merging cell 0 one cell to the right spans the title over both columns.
            row.Cells[0].MergeRight = 1;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;

            row = table.AddRow();
            row.Cells[0].AddParagraph("Total Active Time");
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            // Formatted as hours, minutes and seconds; any whole days are not shown.
            row.Cells[1].AddParagraph(activeDuration.ToString(@"hh\:mm\:ss"));
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            row = table.AddRow();
            row.Cells[0].AddParagraph("Compressions");
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            row.Cells[1].AddParagraph(totalCompressionCount.ToString());
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            // With 10 minutes active and 2 paused, this gives 80 and 20; with both durations zero
            // the division yields NaN, which boundPercent passes through, so "NaN" is printed, and
            // with zero active time but some pause the infinities clamp to 0 and 100.
            double compressionTimePercent=Math.Round(boundPercent((1-totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds) * 100));
            double pauseTimePercent = Math.Round(boundPercent((totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds) * 100));
            row = table.AddRow();
            row.Cells[0].AddParagraph("Time Compressing");
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            // Time compressing is active time minus paused time, followed by its rounded share in
            // brackets.
            row.Cells[1].AddParagraph(string.Format("{0} ({1}%)",(activeDuration-totalTimePaused).ToString(@"hh\:mm\:ss"),compressionTimePercent));
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            row = table.AddRow();
            row.Cells[0].AddParagraph("Time Paused");
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            row.Cells[1].AddParagraph(string.Format("{0} ({1}%)",totalTimePaused.ToString(@"hh\:mm\:ss"), pauseTimePercent));
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;


            row = table.AddRow();
            row.Cells[0].AddParagraph("Longest Pause");
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            row.Cells[1].AddParagraph(string.Format("{0}", longestPause.ToString(@"hh\:mm\:ss")));
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            row = table.AddRow();
            // The 10 and 20 second thresholds only label the rows; the counts come from the
            // processor.
            row.Cells[0].AddParagraph(string.Format("Pauses > {0} seconds", 10));
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            row.Cells[1].AddParagraph(string.Format("{0}",tenSecondPauseCount));
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            row = table.AddRow();
            row.Cells[0].AddParagraph(string.Format("Pauses > {0} seconds", 20));
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            row.Cells[1].AddParagraph(string.Format("{0}", twentySecondPauseCount));
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            //display in inches
            if (avgCompressionDepth-0.1 > 0)
            {
                row = table.AddRow();
                row.Cells[0].AddParagraph("Avg Compression Depth");
                row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

                row.Cells[1].AddParagraph(string.Format("{0:f1} inches",avgCompressionDepth-0.1));
                row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            }

            // Milliseconds to minutes: 120000 ms is 2 minutes, and 200 compressions over it gives
            // 100 cpm.
            double dblMinutes = compressionTime / 1000 / 60;
            double compressionRate = 0;
            // With no compression time the rate stays 0 rather than dividing by zero.
            if (dblMinutes > 0)
            {
                compressionRate = Math.Round(totalCompressionCount / dblMinutes,1);
            }   

            
            row = table.AddRow();
            row.Cells[0].AddParagraph("Avg Compression Rate");
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            // Rounded to one decimal first, then truncated by the cast: 99.96 rounds to 100.0 and
            // prints 100, while 99.94 becomes 99.9 and prints 99.
            row.Cells[1].AddParagraph(string.Format("{0} cpm", (int)compressionRate));
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
        }

        private void CreateCompressionPieChartsSection(ref Section section, ref Paragraph paragraph)
        {
            Table table = section.AddTable();
            // TableSmall is the 10 point style added in DefineStyles.
            table.Style = "TableSmall";
            table.Borders.Color = new Color(0, 0, 0);
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Borders.Visible = false;
            // Two 9 cm columns hold the overview and ratio charts side by side, shifted 20 points
            // into the left margin.
            table.Rows.LeftIndent = Unit.FromPoint(-20);

            // Before you can add a row, you must define the columns
            Column column = new Column();
            column = table.AddColumn("9cm");
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            column = table.AddColumn("9cm");
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
            // Create the header of the table
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = Colors.LightGray;
            row.Format.Font.Size = 12;
            paragraph.Format.Font.Color = Color.FromCmyk(0, 0, 0, 100);
            row.Cells[0].AddParagraph("COMPRESSION OVERVIEW");
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            row.Cells[1].AddParagraph("COMPRESSION RATIO");
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[1].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            row = table.AddRow();

            // Each chart has its own try, so an image string that fails to decode leaves that cell
            // empty while the other chart still appears.
            try
            {
                Image image1 = row.Cells[0].AddParagraph().AddImage(ImageFromAddress(compressionOverViewPieChart));
                image1.LockAspectRatio = true;
                // The width is fixed at 250 points and, with the aspect ratio locked, the height
                // follows the image.
                image1.Width = Unit.FromPoint(250);
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            }
            catch (Exception e)
            {

            }

            try
            {
                Image image2 = row.Cells[1].AddParagraph().AddImage(ImageFromAddress(compressionFractionPieChart));
                image2.LockAspectRatio = true;
                image2.Width = Unit.FromPoint(250);
                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            }
            catch (Exception e)
            {

            }

            row = table.AddRow();
            // A tab separates the label from the stored fraction, which is printed unchanged with
            // a percent sign.
            row.Cells[1].AddParagraph(string.Format("{0}\t{1}%", "Compression Fraction", compressionFraction));
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;


            // Create the header of the table
            paragraph = section.AddParagraph();
            paragraph.AddLineBreak();
            Table legendTable = section.AddTable();
            legendTable.Style = "TableSmall";

            // The legend table uses two 7 cm columns, indented 45 points, with its heading and
            // image each merged across both.
            legendTable.Rows.LeftIndent = Unit.FromPoint(45);
            Column legendColumn = new Column();
            legendColumn = legendTable.AddColumn("7cm");
            legendColumn.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;

            legendColumn = legendTable.AddColumn("7cm");
            legendColumn.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
            Row legendRow = legendTable.AddRow();
            legendRow.HeadingFormat = true;
            legendRow.Format.Alignment = ParagraphAlignment.Center;
            legendRow.Format.Font.Bold = true;
            legendRow.Format.Font.Size = 10;
            paragraph.Format.Font.Color = Color.FromCmyk(0, 0, 0, 100);
            legendRow.Cells[0].AddParagraph("LEGEND");
            legendRow.Cells[0].Format.Font.Bold = true;
            legendRow.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
            legendRow.Cells[0].MergeRight = 1;
            legendRow.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            legendRow = legendTable.AddRow();
            legendRow.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            // Unlike the two charts above, this decode is not guarded, so a legend string that is
            // not valid "base64:" data throws out of CreatePage and the constructor.
            legendRow.Cells[0].AddParagraph().AddImage(ImageFromAddress(compressionLegend));
            legendRow.Cells[0].MergeRight = 1;
        }

        /// <summary>
        /// The imageFileNames parameter hides the field of the same name; CreatePage passes that
        /// field, so both refer to the same list.
        /// </summary>
        private void CreateEventTimeLineSection(ref Section section, ref Paragraph paragraph,  List<string> imageFileNames)
        {
            Table table = section.AddTable();
            table.Style = "TableSmall";
            table.Borders.Color = new Color(0, 0, 0);
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Borders.Visible = false;
            table.Rows.LeftIndent = Unit.FromPoint(-20);

            // Before you can add a row, you must define the columns
            Column column = new Column();
            // One 515 point column carries the centred EVENT TIMELINE title.
            column = table.AddColumn(Unit.FromPoint(515));
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            // Create the header of the table
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = Colors.LightGray;
            row.Format.Font.Size = 12;
            
            paragraph.Format.Font.Color = Color.FromCmyk(0, 0, 0, 100);
            row.Cells[0].AddParagraph("EVENT TIMELINE");
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            paragraph = section.AddParagraph();
            paragraph.AddLineBreak();

            #region timeSeriesPiTables
            // The charts sit in a second table with one 550 point column and the same 40 point
            // indent as the header.
            Table timeTable = section.AddTable();
            timeTable.Style = "TableSmall";
            timeTable.Borders.Color = new Color(0, 0, 0);
            timeTable.Borders.Width = 0.25;
            timeTable.Borders.Left.Width = 0.5;
            timeTable.Borders.Right.Width = 0.5;
            timeTable.Borders.Visible = false;
            timeTable.Rows.LeftIndent = Unit.FromPoint(-40);

            // Before you can add a row, you must define the columns
            column = new Column();
            column = timeTable.AddColumn(Unit.FromPoint(550));
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            // A legend heading and image are inserted before charts 5, 10 and so on, and once more
            // after the loop when the count is not a multiple of five; with 7 charts the order is
            // charts 0 to 4, legend, charts 5 and 6, legend.
            for (int i = 0; i < imageFileNames.Count; i++)
            {

                if (i % 5 == 0 && i != 0)
                {
                    row = timeTable.AddRow();
                    row.Format.Alignment = ParagraphAlignment.Center;
                    row.Cells[0].Format.Font.Bold = true;
                    row[0].AddParagraph("EVENT TIMELINE LEGEND");
                    
                    row = timeTable.AddRow();
                    row.Format.Alignment = ParagraphAlignment.Center;
                    // The legend decode is not guarded here either, so a bad legend string throws
                    // out of the section.
                    row[0].AddParagraph().AddImage(ImageFromAddress(eventTimelineLegend));
                }
                row = timeTable.AddRow();
                row.Format.Alignment = ParagraphAlignment.Center;
                row[0].AddParagraph().AddImage(ImageFromAddress(imageFileNames[i]));
            }
            // Adds the closing legend for a partial last group; a count divisible by five ends
            // with a chart.
            if (imageFileNames.Count % 5 != 0)
            {
                row = timeTable.AddRow();
                row.Format.Alignment = ParagraphAlignment.Center;
                row.Cells[0].Format.Font.Bold = true;
                row[0].AddParagraph("EVENT TIMELINE LEGEND");

                row = timeTable.AddRow();
                row.Format.Alignment = ParagraphAlignment.Center;
                row[0].AddParagraph().AddImage(ImageFromAddress(eventTimelineLegend));
            }
            #endregion
        }

        private void CreateDataEventSection(ref Document document, ref Section section, ref Paragraph paragraph)
        {

            // The log opens a new section, and so a new page, and the section is handed back to
            // the caller through ref.
            section = document.AddSection();
            Table table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = new Color(0, 0, 0);
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Borders.Visible = false;
            table.Rows.LeftIndent = Unit.FromPoint(-35);

            // Before you can add a row, you must define the columns
            Column column = new Column();
            // Three columns of 4 cm time, 11 cm event name and 4 cm event data make a 19 cm table,
            // shifted 35 points left.
            column = table.AddColumn("4cm");
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            column = table.AddColumn("11cm");
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            column = table.AddColumn("4cm");
            column.Borders.Visible = false;
            column.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

            // Create the header of the table
            Row row = table.AddRow();
            // Both top rows are heading rows, so MigraDoc repeats them at the top of each page the
            // log spans.
            row.HeadingFormat = true;
            row.Shading.Color = new Color(186,198,217);

            row.Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row.Cells[0].Format.Font.Bold = true;

            row.Cells[0].AddParagraph("EVENT INFORMATION");
            row.Cells[0].MergeRight = table.Columns.Count-1;
            
            row = table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Left;
            row.Format.Font.Bold = true;
            row.Shading.Color = Colors.LightGray;

            // Only the column label depends on localTime; the times themselves are shifted later
            // through TimeDefinition.
            if (localTime)
            {
                row.Cells[0].AddParagraph("TIME (LOCAL)");
                row.Cells[0].Format.Font.Bold = true;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            }
            else
            {
                row.Cells[0].AddParagraph("TIME (UTC)");
                row.Cells[0].Format.Font.Bold = true;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            }
            
            row.Cells[1].AddParagraph("DEVICE EVENT");
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            row.Cells[2].AddParagraph("EVENT DATA");
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            
            // The full tag list is filtered first so that only the event types named in the switch
            // reach the log.
            List<DataTag> fullTagList = selectedEvent.GetTagList();
            List<DataTag> filteredTagList = new List<DataTag>();
            //populating the data tags
            foreach(DataTag dataTag in fullTagList){
                switch (dataTag.dataName)
                {
                    case "STARTUP":
                        break;
                    case "PERSISTENT":
                        break;
                    case "ERROR":
                        break;
                    case "RUN_PROTOCOL":
                        break;
                    case "RUN_CONTINUOUS":
                        break;
                    case "PAUSE_BUTTON":
                        break;
                    case "ADJUST_UP_BUTTON":
                        break;
                    case "ADJUST_DOWN_BUTTON":
                        break;
                    case "MUTE_BUTTON":
                        break;
                    case "POWER_BUTTON":
                        break;
                    case "BATTERY_PLUGGED_IN":
                        break;
                    case "BATTERY_UNPLUGGED":
                        break;
                    case "UNIT_SHUT_DOWN":
                        break;
                    case "HIBERNATION":
                        break;
                    case "BATTERY_CHARGE":
                        break;
                    case "BATTID":
                        break;
                        
                    default:
                        continue; 
                }
                filteredTagList.Add(dataTag);
            }
            DateTime tagDateTime;
            string currentBattID;
            //post the rest of the data tags
            int shadingCounter = 0;
            // Empty until the first battery ID has been written to the log, which selects between
            // the first-battery and battery-change branches below.
            string lastBattID = "";
            // The filtered tags are read back as pairs of dataType and data strings, and all the
            // rest of the log works on those strings.
            List<TagHeaders> eventDataTagsAsStr = selectedEvent.TagList2StringList(filteredTagList);
            // Keeps the two most recent battery charge readings, oldest first.
            List<string> chargeStateHolder = new List<string>();
            DateTime lastDateTime = DateTime.MinValue;
            foreach (TagHeaders eventData in eventDataTagsAsStr)
            {
               
                tagDateTime = new DateTime();
                //handle errors transfering text to date time
                try
                {
                    // TryParse does not throw. When data is not a date it sets tagDateTime to
                    // DateTime.MinValue, the same instant as the "0001/1/01" literal tested below,
                    // so every non-date tag (battery id, charge, other values) takes the untimed
                    // branch.
                    DateTime.TryParse(eventData.data, out tagDateTime);
                }
                catch (Exception e)
                {
                    
                }

                //charge state time check
                if (tagDateTime.Date != lastDateTime.Date && tagDateTime != DateTime.MinValue)
                {
                    // A date heading row is added when the date differs from the last
                    // timestamped row. Untimed tags are excluded, so they never start a heading.
                    // lastDateTime starts at DateTime.MinValue and only timestamped rows update
                    // it.
                    row = table.AddRow();
                    // The check above compares unshifted dates while the heading prints the
                    // shifted one, so with a 05:00:00 difference the heading appears when device
                    // time crosses midnight and shows the previous day's date.
                    row.Cells[0].AddParagraph(TimeDefinition(tagDateTime).ToString("yyyy/MM/dd"));
                    // The date heading is merged across all three columns and shaded a light grey.
                    row.Cells[0].MergeRight = table.Columns.Count-1;
                    row.Shading.Color = new Color(225, 225, 225);
                }

                //checking for blank time stamps in the old ARMs, manually setting to 1/1/0001
                if (tagDateTime.Equals(DateTime.Parse("0001/1/01 00:00:00")))
                {
                    //look for battery changes due to not having large rows for it
                    if(eventData.dataType == "BATTID")
                    {
                        // The ID is padded to five digits and prefixed, so "42" becomes 550000042;
                        // PadLeft only pads, so a longer ID keeps every digit.
                        currentBattID=string.Format("5500{0}",eventData.data.PadLeft(5,'0'));
                        // A repeat of the last shown ID and an ID of "0" add nothing.
                        if (currentBattID != lastBattID && eventData.data!="0")
                        {
                            // On a change after an earlier id, the old battery is listed with the
                            // older of the two held charge readings and the new battery with the
                            // newer one. A reading not yet collected leaves its charge row
                            // without a value.
                            if (lastBattID != "")
                            {
                                row = table.AddRow();
                                row.Cells[1].AddParagraph("BATTERY SERIAL NUMBER");
                                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                                row.Cells[2].AddParagraph(lastBattID);
                                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;

                                row = table.AddRow();
                                row.Cells[1].AddParagraph("BATTERY CHARGE");
                                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                                // ElementAtOrDefault returns null for a missing reading, and
                                // formatting null through {0} prints an empty value.
                                row.Cells[2].AddParagraph(string.Format("{0}",chargeStateHolder.ElementAtOrDefault(0)));
                                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;

                                row = table.AddRow();
                                row.Cells[1].AddParagraph("BATTERY SERIAL NUMBER");
                                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                                row.Cells[2].AddParagraph(currentBattID);
                                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;

                                row = table.AddRow();
                                row.Cells[1].AddParagraph("BATTERY CHARGE");
                                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                                row.Cells[2].AddParagraph(string.Format("{0}", chargeStateHolder.ElementAtOrDefault(1)));
                                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                                
                            }
                            else
                            {
                                // For the first battery seen, only its ID and the newest held
                                // charge reading are listed.
                                row = table.AddRow();
                                row.Cells[1].AddParagraph("BATTERY SERIAL NUMBER");
                                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                                row.Cells[2].AddParagraph(currentBattID);
                                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                                try{
                                    row = table.AddRow();
                                    row.Cells[1].AddParagraph("BATTERY CHARGE");
                                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                                    row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                                    row.Cells[2].AddParagraph(string.Format("{0}", chargeStateHolder[chargeStateHolder.Count-1]));
                                    row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                                }catch(Exception e){
                                    
                                }
                            }
                            // Remembering the shown ID lets later tags for the same battery be
                            // skipped.
                            lastBattID = currentBattID;
                        }
                    }
                    else if (eventData.dataType == "BATTERY_CHARGE")
                    {
                        // The buffer is capped at two: readings 80, 75 and 70 leave "75%" and
                        // "70%".
                        chargeStateHolder.Add(eventData.data + "%");
                        if (chargeStateHolder.Count > 2)
                        {
                            chargeStateHolder.RemoveAt(0);
                        }
                    }
                    else
                    {
                        // No row is added for other untimed tags: row still refers to the last row
                        // added, normally the preceding timed tag, and this type and value are
                        // appended as extra paragraphs in its event and data cells.
                        row.Cells[1].AddParagraph(eventData.dataType.Replace("_", " "));
                        row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                        row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                        row.Cells[2].AddParagraph(eventData.data.ToString());
                        row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                        // Any type containing "WARN" gives all three cells the bold Warning style.
                        if (eventData.dataType.Contains("WARN"))
                        {
                            row.Cells[0].Style = "Warning";
                            row.Cells[1].Style = "Warning";
                            row.Cells[2].Style = "Warning";
                        }
                     
                        //check if shadingCounter is odd or even
                        if ((shadingCounter % 2) == 0)
                        {
                            // shadingCounter alternates the row shading. Timestamped rows and
                            // value tags both advance it, so a row's shading can flip again when a
                            // value is written into it.
                            row.Shading.Color = Colors.WhiteSmoke;
                        }
                        else
                        {
                            row.Shading.Color = Colors.White;
                        }
                        shadingCounter++;
                    }

                }
                else
                {
                    // Recording this time lets the next timed tag decide whether a new date
                    // heading is needed.
                    lastDateTime = tagDateTime;
                    row = table.AddRow();
                    // Timed rows print the shifted time only and leave the data cell empty for
                    // untimed tags that follow.
                    row.Cells[0].AddParagraph(TimeDefinition(tagDateTime).ToString("HH:mm:ss"));
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(eventData.dataType.Replace("_", " "));
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                    
                    // Timed warnings get the same bold Warning style as untimed ones.
                    if (eventData.dataType.Contains("WARN"))
                    {
                        row.Cells[0].Style = "Warning";
                        row.Cells[1].Style = "Warning";
                        row.Cells[2].Style = "Warning";
                    }
                    //check if shadingCounter is odd or even
                    if ((shadingCounter % 2) == 0)
                    {
                        row.Shading.Color = Colors.WhiteSmoke;
                    }
                    else
                    {
                        row.Shading.Color = Colors.White;
                    }
                    shadingCounter++;
                }
                //end of else is time parsed
            }

            //filling the edge case where we find a battery Serial number change 
            //but the charge state stays the same 
            TagHeaders lastBattIdTag = eventDataTagsAsStr.FindLast(a => a.dataType == "BATTID");
            TagHeaders lastChargeTag = eventDataTagsAsStr.FindLast(a => a.dataType == "BATTERY_CHARGE");
            if (lastBattIdTag != null && lastChargeTag != null)
            {
                row = table.AddRow();
                row.Cells[1].AddParagraph("BATTERY SERIAL NUMBER");
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                // Built as in the log rows above: "123" prints as 550000123.
                row.Cells[2].AddParagraph(string.Format("5500{0}", lastBattIdTag.data.PadLeft(5, '0')));
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                

                row = table.AddRow();
                row.Cells[1].AddParagraph("BATTERY CHARGE");
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                // The final charge comes from the raw tag data, so the percent sign is added here
                // instead of taken from the buffer.
                row.Cells[2].AddParagraph(string.Format("{0}%", lastChargeTag.data));
                row.Cells[2].Format.Alignment = ParagraphAlignment.Left;


            }

        }
        #endregion


        #region SupportingFunctions
        /// <summary>
        /// Clamp a percentage to the range 0 to 100
        /// </summary>
        /// <param name="tempPercent">percentage to clamp</param>
        /// <returns>clamped percentage</returns>
        private double boundPercent(double tempPercent)
        {
            // Values above 100 become 100 and values below 0 become 0, so 120 returns 100 and -5
            // returns 0; NaN fails both tests and is returned unchanged.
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
        /// Generate the compression graphs
        /// </summary>
        private string GenerateCompressionTypeBreakdownPiChart(List<Tuple<string,double>> piData=null, int width=325, int height=125)
        {
            var model = new PlotModel();

            var pieSeries = new PieSeries
            {
                StartAngle = 360,
            };
            pieSeries.InsideLabelFormat = "";
            pieSeries.OutsideLabelFormat = "{1}   {0}%";
            pieSeries.TickHorizontalLength = 1;
            pieSeries.TickRadialLength = 1;
            
            List<object> colors = new List<object> { 
                colorContinuous,
                colorProtocol
            };
            
            int labelCounter = 1;
            foreach (Tuple<string, double> tupleData in piData)
            {
                pieSeries.Slices.Add(new PieSlice(tupleData.Item1, tupleData.Item2) { Fill = (OxyColor)colors[labelCounter % 2] });
                labelCounter++;
            }

            model.Series.Add(pieSeries);
            return GenerateGraphAddress( model, width, height);
        }

        /// <summary>
        /// Shift device time by the download time difference when the report is shown in local time
        /// </summary>
        public DateTime TimeDefinition(DateTime dateTime)
        {
            
            // In UTC mode times pass through unchanged.
            if(!localTime)
            {
                return dateTime;
            }
            // Subtracting the device-minus-local difference turns device time into local time:
            // 15:30:00 with a difference of 05:00:00 becomes 10:30:00; the result is only correct
            // after CreateConfigurationSettingsSection has set CustomerDiff.
            return dateTime.Subtract(CustomerDiff);
        }

        /// <summary>
        /// Main pass through for the graph file tool
        /// </summary>
        private string GenerateGraphAddress(IPlotModel model, int width = 700, int height = 225)
        {
            var stream = new MemoryStream();
            var pngExporter = new PngExporter { Width = width, Height = height, Background = OxyColors.White };
            pngExporter.Export(model, stream);
            
            //MigraDoc takes the image as a base64 string
            if (stream != null)
            {
                int length = (int)stream.Length;
                byte[] buffer = new byte[(int)stream.Length];
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                stream.Read(buffer, 0, length);
                // ImageFromAddress turns this "base64:" string into the image AddImage takes, so
                // the chart is never written to disk.
                return "base64:" + Convert.ToBase64String(buffer);
            }
            return "";
        }

        /// <summary>
        /// MigraDocCore takes images as image sources, so the "base64:" strings of the charts and
        /// legends are decoded into one.
        /// </summary>
        private static ImageSource.IImageSource ImageFromAddress(string address)
        {
            // The image source implementation is a static setting shared by the whole process; it
            // is set on the first call and reused by every later image load.
            if (ImageSource.ImageSourceImpl == null)
            {
                ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
            }
            // The first seven characters, the "base64:" prefix, are dropped without being checked;
            // a shorter string makes Substring throw, and text that is not valid base64 makes
            // FromBase64String throw a FormatException.
            byte[] image = Convert.FromBase64String(address.Substring("base64:".Length));
            // A fresh GUID name keeps each image distinct even when two charts hold the same
            // bytes, and the lambda hands back the same decoded array whenever MigraDoc asks for
            // it.
            return ImageSource.FromBinary(Guid.NewGuid().ToString(), () => image, 100);
        }
        #endregion

        #region StyleDefinition
        /// <summary>
        /// Must run after this.document has been assigned and before rendering, because the
        /// builders refer to "Table", "TableSmall" and "Warning" only by name and MigraDoc looks
        /// them up at layout.
        /// </summary>
        void DefineStyles()
        {
            // Get the predefined style Normal.
            MigraDocCore.DocumentObjectModel.Style style = document.Styles["Normal"];
            // Because all styles are derived from Normal, the next line changes the 
            // font of the whole document. Or, more exactly, it changes the font of
            // all styles and paragraphs that do not redefine the font.
            style.Font.Name = "Verdana";

            style = document.Styles["Header"];

            // Create a new style called Table based on style Normal
            style = document.Styles.AddStyle("Table", "Normal");
            // Tables using the Table style print in 12 point Times New Roman rather than the
            // Verdana set on Normal.
            style.Font.Name = "Times New Roman";
            style.Font.Size = 12;

            // Create a new style called TableSmall based on style Normal
            style = document.Styles.AddStyle("TableSmall", "Normal");
            style.Font.Name = "Times New Roman";
            style.Font.Size = 10;

            // Applied to every cell of a log row whose type contains "WARN", making it bold at 12
            // points.
            style = document.Styles.AddStyle("Warning", "Normal");
            style.Font.Name = "Times New Roman";
            style.Font.Size = 12;
            style.Font.Bold = true;
            
            // Create a new style called Reference based on style Normal
            style = document.Styles.AddStyle("Reference", "Normal");
            style.ParagraphFormat.SpaceBefore = "5mm";
            style.ParagraphFormat.SpaceAfter = "5mm";
        }
        #endregion
        
    }
}
