using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Management;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Resources;
using System.Reflection;
using System.Globalization;

using Communication;
using NorleNor.ArmCore;
using NorleNor.CalnoTor.Models;
using NorleNor.CalnoTor.Helpers;
using NorleNor.CalnoTor.Helpers.DataProcessors;
using NorleNor.CalnoTor.ViewModels;

using System.Xml;
using System.Xml.Linq;

namespace NorleNor
{
    public partial class FormMain : Form
    {
        // Declare variables to be used throughout the form
        // Variables to be used throughout the app
        ARM activeARM = new ARM();
        /// <summary>
        /// Number of serial ports the OS reported when the last scan finished. DispatcherTick
        /// starts a new scan only when the current count differs from this, so plugging in or
        /// removing any port triggers discovery on the next 3 s tick, while an unchanged count
        /// never rescans.
        /// </summary>
        int comportCount;
        /// <summary>
        /// Port names found by the last scan, already sorted. bgwFindARMs_RunWorkerCompleted
        /// replaces the whole list and binds it to comboPorts, and bgwConnect2ARM_DoWork walks it
        /// in this order, so the first port whose unit answers and configures becomes the active
        /// one.
        /// </summary>
        BindingList<string> connectedARMs = new BindingList<string>();
        /// <summary>
        /// Handed to the rml and rmh report processors in GenerateReport. It follows the Report in
        /// Local Time checkbox, which starts checked, and is read only when a report is generated,
        /// not when data is decoded.
        /// </summary>
        bool useLocalTime = true;
        /// <summary>
        /// Gate set by user-started unit commands (manual connect, refresh, device name, clock
        /// sync, the extract pre-check). While it is true DispatcherTick does nothing at all, so
        /// the timer never sends its own scan, connect or ping into a command the user is waiting
        /// on.
        /// </summary>
        bool userActionPending;
        /// <summary>
        /// Set when only one of the rmh/rml files will be decoded for a report.
        /// bgwRmx_RunWorkerCompleted then builds the calendar from that single file instead of
        /// waiting for both, and skips CombineRmhAndRml. bgwRmc_RunWorkerCompleted resets it for
        /// every new report.
        /// </summary>
        bool singleFile;
        /// <summary>
        /// Save root taken from the settings file, or from the resource default when the file
        /// cannot supply one; workingDirectory and reportDirectory are the ACC\Logs and ACC\Reports
        /// folders beneath it.
        /// </summary>
        string rootDirectory = "";
        /// <summary>
        /// Downloads land in one subfolder per unit serial number under this folder; the file
        /// watcher, the file list, the report serial combo and the report loaders all read from it.
        /// </summary>
        string workingDirectory = "";
        /// <summary>
        /// Folder handed to ViewModelReport for generated report files.
        /// </summary>
        string reportDirectory = "";
        string unitsn = "";
        int mainthours;
        /// <summary>
        /// Product version and the executable's last-write time as text; ExtractDataFromArm passes
        /// both to the unit object before every download.
        /// </summary>
        string appVersion = "";
        string appBuildDate = "";
        /// <summary>
        /// Per-user local application data folder; the settings file lives in a fixed subfolder
        /// under it.
        /// </summary>
        string appDataLocalFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Reads titles, labels and message texts from the assembly resources; every user-facing
        /// string that isn't a literal comes through here.
        /// </summary>
        public ResourceManager rm = new ResourceManager("NorleNor.Properties.Resources", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Cache of unit objects keyed by port name (Item2), so connecting to a port again reuses
        /// the same ARM instead of opening a second one on it. After each scan, entries whose port
        /// disappeared have their port closed and are removed.
        /// </summary>
        List<Tuple<ARM, string, bool>> initializedARMs = new List<Tuple<ARM, string, bool>>();
        /// <summary>
        /// Serial-number folder names found under workingDirectory, bound to comboReportArmSn.
        /// DirSearch only appends names that are not already present, and nothing here removes
        /// entries.
        /// </summary>
        BindingList<string> reportArmSnList = new BindingList<string>();

        // Extract History flags
        bool extractHistory = true;
        /// <summary>
        /// Both flags are copied from chkHistory and chkLog by CheckFilesToExtract before a
        /// download. The download completion handler reads them to decide whether to chain the rml
        /// and rmh transfers, and clears them after a cancel or a failure so no further file is
        /// attempted.
        /// </summary>
        bool extractLog = true;

        // Extracted data management variables
        ImageList imageList = new ImageList();
        /// <summary>
        /// One entry per decoded event: its date and two flags. It feeds the bolded calendar days
        /// (Item2 paints light green, Item3 adds a red W) and the year and month combos.
        /// </summary>
        List<Tuple<DateTime, bool, bool>> eventHeaders = new List<Tuple<DateTime, bool, bool>>();

        // Backround worker threads & Eventhandlers
        BackgroundWorker bgwFindARMs = new BackgroundWorker();
        /// <summary>
        /// Each worker runs one kind of job: automatic connect, user-chosen connect and downloads.
        /// Callers check IsBusy before RunWorkerAsync because starting a worker that is already
        /// running throws InvalidOperationException.
        /// </summary>
        BackgroundWorker bgwConnect2ARM = new BackgroundWorker();
        BackgroundWorker bgwUserSelectConnect2ARM = new BackgroundWorker();
        BackgroundWorker bgwDownloadProgress = new BackgroundWorker();

        // Decoder Stuffs
        BackgroundWorker bgwRmx = new BackgroundWorker();
        /// <summary>
        /// bgwRmh and bgwRml share bgwRmx_DoWork and bgwRmx_RunWorkerCompleted, so the history and
        /// log files decode in parallel; bgwRmc decodes the configuration file that names them.
        /// </summary>
        BackgroundWorker bgwRmh = new BackgroundWorker();
        BackgroundWorker bgwRml = new BackgroundWorker();
        BackgroundWorker bgwRmc = new BackgroundWorker();
        /// <summary>
        /// Holds the definition tables passed to each Decoder and to ProcessRawData:
        /// velralorDataTypeDef for rmh/rml files and velralorConfigDataTypeDef for rmc files.
        /// </summary>
        Definitions def = new Definitions();

        // Decoded report data
        private ViewModelRmx ViewRmx { get; set; }
        /// <summary>
        /// ViewRmh and ViewRml keep each decoded file, while ViewRmx is what the calendar, event
        /// list and report generation read: either one file's view or the merged view from
        /// CombineRmhAndRml. ClearReportGUI resets all three to null.
        /// </summary>
        private ViewModelRmx ViewRml { get; set; }
        private ViewModelRmx ViewRmh { get; set; }
        /// <summary>
        /// Decoded configuration file; supplies the rmh/rml file names, the serial number and the
        /// TimeDifference used when reports are built.
        /// </summary>
        private RmcDataReportProcessor rmcDataReportProcessor { get; set; }

        // Dispatch timer
        System.Windows.Forms.Timer dispatcherTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Builds the designer layout and hides the beta banner; all other setup waits for the Load
        /// event.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            betaLabel.Visible = false;
        }


        /// <summary>
        /// SetupControls reads the settings file and sets workingDirectory, so it has to run before
        /// the file list is scanned here.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            // Sets the size of the progress bar to report progress during the File Download
            downloadProgressBar.Minimum = 0;
            // 110 is also the step each finished file adds to overallProgressBar, and
            // ProgressChanged caps the live value at 95% of this maximum, 104.
            downloadProgressBar.Maximum = 110;

            // Sets up the form by updating labels
            SetupControls();

            // Updates the UI to make first connection
            RefreshFileList();

            // Init pictures
            picturePower.Image = NorleNor.Properties.Resources.NorleNorX;
            // Both status pictures start as the X; bgwFindARMs_RunWorkerCompleted switches the USB
            // one and UpdateGUI the power one to the check mark.
            pictureUSB.Image = NorleNor.Properties.Resources.NorleNorX;
        }
        /// <summary>
        /// Registers the eight image keys that UpdateEventsList assigns: one per combination of
        /// source (history or log), enabled or disabled, and with or without the error marker.
        /// </summary>
        private void CreateCalnoTorImageList()
        {
            // Main Tab control
            imageList.Images.Add("historyEnabled", NorleNor.Properties.Resources.history_list_enabled);
            imageList.Images.Add("historyDisabled", NorleNor.Properties.Resources.history_list_disabled);
            imageList.Images.Add("historyEnabledError", NorleNor.Properties.Resources.history_list_enabled_error);
            imageList.Images.Add("historyDisabledError", NorleNor.Properties.Resources.history_list_disabled_error);

            imageList.Images.Add("logEnabled", NorleNor.Properties.Resources.log_list_enabled);
            imageList.Images.Add("logDisabled", NorleNor.Properties.Resources.log_list_disabled);
            imageList.Images.Add("logEnabledError", NorleNor.Properties.Resources.log_list_enabled_error);
            imageList.Images.Add("logDisabledError", NorleNor.Properties.Resources.log_list_disabled_error);

            imageList.ColorDepth = ColorDepth.Depth24Bit;

            // One list serves both the daily events list and the tab control, so a key added here
            // is available to both.
            listViewDailyEvents.SmallImageList = imageList;
            tabControl.ImageList = imageList;
        }

        /// <summary>
        /// Runs once from Load. The settings file must exist before SetFileSaveRootDirectory reads
        /// it, and each worker's handlers must be attached before the first scan is started at the
        /// end of this method.
        /// </summary>
        private void SetupControls()
        {
            // Set RMH Only checkbox to invisible
            checkBoxRmhOnly.Visible = false;

            // Set the font and app name
            this.Text = rm.GetString("strAppTitle");
            // The window title and the large header label share one resource string.
            lblAppTitle.Text = this.Text;

            // Get Company Logo Image
            SetCompanyLogo();

            // Sets the Label attached to the PictureBox for the software version
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The version label uses only FileMajorPart and FileMinorPart, formatted as
            // v<major>.<minor>; build and revision are dropped. The full ProductVersion is kept
            // separately for downloads.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            FileInfo fileInfo = new FileInfo(assembly.Location);
            string fileVersion = string.Format("v{0}.{1}", fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart);
            string fileUdid = rm.GetString("strSoftwareUdid");

            lblAppName.Text = string.Format("{0}  {1}", fileVersion, rm.GetString("strARMPartNo"));
            lblUdid.Text = string.Format("UDID: {0}", fileUdid);

            // Stores app version and build date for later use
            appVersion = fileVersionInfo.ProductVersion.ToString();
            // The build date is taken from the executable's last-write time and formatted with the
            // current culture.
            appBuildDate = fileInfo.LastWriteTime.ToString();

            // Configuration Settings Panel is not visible by default
            panelConfiguration.Visible = false;
            panelSetArmConfiguration.Visible = false;

            // Set Seperation of controls
            pictureTabSeperator.BackColor = Color.FromArgb(202, 207, 213);
            flowLayoutControls.BackColor = Color.FromArgb(230, 230, 230);
            panelConfiguration.BackColor = Color.FromArgb(230, 230, 230);

            // Darken cover on Extract Tab
            pictureBoxDarkenExtract.Visible = false;

            // Configuration for Report Tab is not visible by default
            panelReportConfiguration.Visible = false;
            // Creates the settings file with defaults if it is missing, so
            // SetFileSaveRootDirectory normally finds one to read.
            AppSettingsSetup();

            // Set file save directory
            SetFileSaveRootDirectory();

            // Prepare background workers
            bgwFindARMs.DoWork += new DoWorkEventHandler(bgwFindARMs_DoWork);
            bgwFindARMs.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwFindARMs_RunWorkerCompleted);
            // Cancellation support is required because CleanUp and attemptConnect2ParticularARM
            // call CancelAsync, which throws on a worker that does not support it.
            bgwFindARMs.WorkerSupportsCancellation = true;

            bgwConnect2ARM.DoWork += new DoWorkEventHandler(bgwConnect2ARM_DoWork);
            bgwConnect2ARM.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwConnect2ARM_RunWorkerCompleted);
            bgwConnect2ARM.WorkerSupportsCancellation = true;

            bgwUserSelectConnect2ARM.DoWork += new DoWorkEventHandler(bgwUserSelectConnect2ARM_DoWork);
            bgwUserSelectConnect2ARM.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwUserSelectConnect2ARM_RunWorkerCompleted);
            bgwUserSelectConnect2ARM.WorkerSupportsCancellation = true;

            bgwDownloadProgress.DoWork += new DoWorkEventHandler(bgwDownloadProgress_DoWork);
            bgwDownloadProgress.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwDownloadProgress_RunWorkerCompleted);
            bgwDownloadProgress.ProgressChanged += new ProgressChangedEventHandler(bgwDownloadProgress_ProgressChanged);
            // Progress reporting must be enabled, or ReportProgress in bgwDownloadProgress_DoWork
            // throws InvalidOperationException.
            bgwDownloadProgress.WorkerReportsProgress = true;
            bgwDownloadProgress.WorkerSupportsCancellation = true;

            // The rmh and rml workers share handlers; bgwRmx_RunWorkerCompleted tells their
            // results apart by the decoded fileType.
            bgwRmh.DoWork += new DoWorkEventHandler(bgwRmx_DoWork);
            bgwRmh.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwRmx_RunWorkerCompleted);

            bgwRml.DoWork += new DoWorkEventHandler(bgwRmx_DoWork);
            bgwRml.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwRmx_RunWorkerCompleted);

            bgwRmc.DoWork += new DoWorkEventHandler(bgwRmc_DoWork);
            bgwRmc.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwRmc_RunWorkerCompleted);

            // The first port scan starts at once instead of waiting for the first 3 s timer tick.
            if (!bgwFindARMs.IsBusy)
                bgwFindARMs.RunWorkerAsync();

            // Setup image list for report views
            CreateCalnoTorImageList();

            // Dispatch Timer code
            dispatcherTimer.Tick += new EventHandler(DispatcherTick);
            // 3000 ms between ticks; each tick may start a scan, start an automatic connect or
            // ping the connected unit.
            dispatcherTimer.Interval = 3000;
            dispatcherTimer.Start();

            // Initialize checkboxes
            chkLog.Checked = true;
            // Both download checkboxes start checked; chkConfig is disabled in the designer and
            // stays checked because the rmc file is always downloaded first.
            chkHistory.Checked = true;
            chkConfig.Checked = true;
        }
        /// <summary>
        /// Makes sure the settings file exists. The default content has a root of C:\ and one
        /// history entry with the same path. With recreate set, any existing file is replaced by
        /// that default; without it an existing file is left untouched. I/O errors are swallowed,
        /// so callers must cope with a file that still does not exist afterwards.
        /// </summary>
        private void AppSettingsSetup(bool recreate = false)
        {
            // The settings file path is the local application data folder, a fixed subfolder, then
            // appSettings.xml.
            string settingsFilePath = string.Format("{0}\\{1}\\{2}", appDataLocalFolder, "Velralor", "appSettings.xml");
            // CreateDirectory does nothing when the folder already exists, and XDocument.Save
            // below fails with DirectoryNotFoundException without it.
            Directory.CreateDirectory(string.Format("{0}\\{1}", appDataLocalFolder, "Velralor"));

            // Overwrite file location if user decides to recreate
            if (recreate)
            {
                try
                {
                    // Deleting and rewriting gives the same result as the else branch: both end
                    // with a fresh default file.
                    if (File.Exists(settingsFilePath))
                    {
                        File.Delete(settingsFilePath);
                        XDocument xDoc = new XDocument(
                            new XElement("appSettings",
                            new XElement("rootDirectory","C:\\"),
                            new XElement("historicalRootDirectories",
                            new XElement("previousRootDirectory", "C:\\"))));
                        xDoc.Save(settingsFilePath);

                    }
                    else
                    {
                        XDocument xDoc = new XDocument(
                            new XElement("appSettings",
                            new XElement("rootDirectory", "C:\\"),
                            new XElement("historicalRootDirectories",
                            new XElement("previousRootDirectory", "C:\\"))));
                        xDoc.Save(settingsFilePath);
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                // Check exisitence of file in NorleNor userfolder
                try
                {
                    if (!File.Exists(settingsFilePath))
                    {
                        XDocument xDoc = new XDocument(
                        new XElement("appSettings",
                        new XElement("rootDirectory", "C:\\"),
                        new XElement("historicalRootDirectories",
                        new XElement("previousRootDirectory", "C:\\"))));
                        xDoc.Save(settingsFilePath);
                    }
                }
                catch (Exception ex)
                {
                    // File not accessable
                }
            }
        }

        /// <summary>
        /// Reads the chosen root from the settings file, derives the log and report folders,
        /// creates them and points the file watcher and the file list at them. Any failure to get a
        /// non-empty rootDirectory falls back to the resource default.
        /// </summary>
        private void SetFileSaveRootDirectory()
        {
            string fileParsepath = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                string settingsFilePath = string.Format("{0}\\{1}\\{2}", appDataLocalFolder, "Velralor", "appSettings.xml");
                // A missing file, malformed XML or a missing rootDirectory element
                // (SelectSingleNode returns null, then InnerText throws) all land in the catch and
                // use the default root.
                doc.Load(settingsFilePath);

                XmlNode root = doc.DocumentElement;
                XmlNode rootDir = root.SelectSingleNode("rootDirectory");
                fileParsepath = rootDir.InnerText;
                if (fileParsepath == null || fileParsepath == "")
                {
                    // An empty element is treated like a missing one and also falls back to the
                    // default.
                    throw new Exception("Invalid rootDirectory");
                }       
            }
            catch (Exception ex)
            {
                //  Fall back to the default root directory
                fileParsepath = rm.GetString("strRootDirectory");
            }

            // Set Variable used throughout the file creation process
            workingDirectory = Path.GetFullPath(string.Format("{0}\\{1}", fileParsepath, "ACC\\Logs"));
            // Example: a root of C:\ formats as C:\\ACC\Logs with a doubled separator, which
            // GetFullPath collapses to C:\ACC\Logs; reports then go to C:\ACC\Reports.
            reportDirectory = Path.GetFullPath(string.Format("{0}\\{1}", fileParsepath, "ACC\\Reports"));
            // Ensure direcotry existance
            System.IO.Directory.CreateDirectory(workingDirectory);
            // Both folders are created before use because setting FileSystemWatcher.Path to a
            // directory that does not exist throws ArgumentException.
            System.IO.Directory.CreateDirectory(reportDirectory);

            // Root Directory string
            rootDirectory = fileParsepath;

            // Set folder path to workingDirectory for FileSystemWatcher and Update UI
            fileSystemWatcher1.Path = workingDirectory;
            // The watcher includes subdirectories, so changes inside any serial-number folder also
            // refresh the list.
            RefreshFileList();
        }

        /// <summary>
        /// Writes a new root into the settings file. LoadDefault writes C:\; otherwise the user
        /// picks a folder, which is stored and also appended to historicalRootDirectories when not
        /// already listed. Callers follow it with SetFileSaveRootDirectory, which applies the
        /// stored root.
        /// </summary>
        private void AppSettingsHandler(bool LoadDefault = false)
        {
            XmlDocument doc = new XmlDocument();
            string settingsFilePath = string.Format("{0}\\{1}\\{2}", appDataLocalFolder, "Velralor", "appSettings.xml");
            if (LoadDefault)
            {
                try
                {
                    doc.Load(settingsFilePath);
                    XmlNode root = doc.DocumentElement;
                    XmlNode rootDir = root.SelectSingleNode("rootDirectory");
                    rootDir.InnerText = "C:\\";
                    doc.Save(settingsFilePath);
                }
                catch (Exception ex)
                {
                    
                    // On a read or write failure the user is told, the file is rebuilt from
                    // defaults by AppSettingsSetup(true), then reloaded and the root written
                    // again.
                    MessageBox.Show(rm.GetString("strDirectoryNotFound"));
                    AppSettingsSetup(true);
                    doc.Load(settingsFilePath);
                    XmlNode root = doc.DocumentElement;
                    XmlNode rootDir = root.SelectSingleNode("rootDirectory");
                    rootDir.InnerText = "C:\\";
                    doc.Save(settingsFilePath);
                }
                
            }
            else
            {

                // Get location of file save drive/directory
                FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
                // Cancelling the dialog leaves the settings file unchanged, so the caller's
                // SetFileSaveRootDirectory simply reapplies the old root.
                if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                {
                    string fileParsepath = folderBrowserDialog1.SelectedPath;
                    //Write to XML that file location has been changed
                    try
                    {
                        doc.Load(settingsFilePath);
                        XmlNode root = doc.DocumentElement;
                        XmlNode rootDir = root.SelectSingleNode("rootDirectory");
                        rootDir.InnerText = fileParsepath;
                        doc.Save(settingsFilePath);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(rm.GetString("strDirectoryNotFound"));
                        AppSettingsSetup(true);
                        //Write to XML that file location has been changed
                        doc.Load(settingsFilePath);
                        XmlNode root = doc.DocumentElement;
                        XmlNode rootDir = root.SelectSingleNode("rootDirectory");
                        rootDir.InnerText = fileParsepath;
                        doc.Save(settingsFilePath);
                    }
                    
                    // Write to XML whether not this is a new directory
                    XmlNode rootHist = doc.DocumentElement;
                    // Whichever branch ran, doc now holds the file as just written, so the history
                    // list is read from that same content.
                    XmlNode rootDirHistoric = rootHist.SelectSingleNode("historicalRootDirectories");

                    XmlNodeList childRootDirectoryNodes = rootDirHistoric.ChildNodes;
                    // True while the chosen path is not yet in the history list. It is cleared
                    // when a matching entry is found.
                    Boolean isNewDirectory = true;
                    // The comparison is an exact string match, so C:\Data and C:\Data\ count as
                    // different folders; entries that are blank after trimming are removed from
                    // the list.
                    foreach (XmlNode node in childRootDirectoryNodes)
                    {
                        if (node.InnerText == fileParsepath)
                        { isNewDirectory = false; }
                        if (node.InnerText.Trim() == "")
                        { rootDirHistoric.RemoveChild(node); }
                    }
                    if (isNewDirectory)
                    {
                        XmlElement newDirectory = doc.CreateElement("previousRootDirectory");
                        newDirectory.InnerText = fileParsepath;
                        rootDirHistoric.AppendChild(newDirectory);
                        // The file is written again only when a new history entry was appended.
                        doc.Save(settingsFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the designer's logo with the first image in the Graphics\Company Logo folder
        /// under the program's startup folder that fits within 400 x 73 pixels. Files that are not
        /// images throw in Image.FromFile and are skipped; a missing folder throws in GetFiles and
        /// leaves the default logo.
        /// </summary>
        private void SetCompanyLogo()
        {
            try
            {
                string[] files = System.IO.Directory.GetFiles(string.Format("{0}\\Graphics\\Company Logo", Application.StartupPath));
                foreach (string file in files)
                {
                    try
                    {
                        Image loadedImage = Image.FromFile(file);
                        // Example: a 380 x 70 image is shown and ends the search; a 500 x 60 image
                        // is too wide, is disposed, and the next file is tried.
                        if (loadedImage.Width <= 400 && loadedImage.Height <= 73)
                        {
                            // The chosen image is not disposed because the picture box keeps
                            // drawing it.
                            this.pictureLogo.Image = loadedImage;
                            this.pictureLogo.Refresh();
                            break;
                        }
                        loadedImage.Dispose();
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Copies the active unit's details into the Extract tab, then decides whether the tab
        /// shows a ready unit. The copy runs when a new non-empty serial number arrived, when the
        /// serial label is empty, or when forceUpdate is set; &amp;&amp; binds tighter than ||, so
        /// the first two tests form one case.
        /// </summary>
        private void UpdateGUI(bool forceUpdate = false)
        {
            // Update UI Text?
            if (lblUnitSNValue.Text != activeARM.ArmSerialNumber && activeARM.ArmSerialNumber != "" || (lblUnitSNValue.Text == "" || lblUnitSNValue.Text == null || forceUpdate))
            {
                lblActiveArmComport.Text = activeARM.portName;
                lblUnitSNValue.Text = activeARM.ArmSerialNumber;
                // The percentage assumes a 200-hour interval and uses Math.Round's default
                // half-to-even rounding: 150 hours shows "150 hours  (75%)", and 101 hours gives
                // 50.5, shown as 50%.
                lblMaintTimeValue.Text = string.Format("{0} hours  ({1}%)", activeARM.MaintenanceTime, Math.Round(activeARM.MaintenanceTime / 200d * 100d));
                lblBatterySNValue.Text = activeARM.BatterySerialNumber.ToString();
                // Battery serial 0 with charge 0 is shown as AC powered, as is any charge outside
                // 0..100; for example charge 87 shows "87%" and charge 150 shows "AC Powered".
                if (activeARM.BatterySerialNumber == 0 && activeARM.BatteryCharge == 0)
                {
                    lblBatteryChargeValue.Text = "AC Powered";
                }
                else if (activeARM.BatteryCharge <= 100 && activeARM.BatteryCharge >= 0)
                {
                    lblBatteryChargeValue.Text = activeARM.BatteryCharge.ToString() + "%";
                }
                else
                {
                    lblBatteryChargeValue.Text = "AC Powered";
                }
                lblBatteryExpValue.Text = activeARM.BatteryExpiration;
                mainthours = activeARM.MaintenanceTime;
                unitsn = activeARM.ArmSerialNumber;

                string armInfo = "";
                // The device name line is added only when the unit has a non-blank name; the last
                // line joins CompressionsPerMinute and CompressionDepth with a slash.
                if (activeARM.DeviceName.Trim() != "")
                { armInfo = string.Format("{0} {1}\r\n{2} {3}\r\n{4} {5}/{6}", rm.GetString("strDeviceNameLabel"), activeARM.DeviceName, rm.GetString("strSoftwareVersionLabel"), activeARM.UnitSoftwareVersion, rm.GetString("strConfigSettingsLabel"), activeARM.CompressionsPerMinute, activeARM.CompressionDepth); }
                else
                { armInfo = string.Format("{0} {1}\r\n{2} {3}/{4}", rm.GetString("strSoftwareVersionLabel"), activeARM.UnitSoftwareVersion, rm.GetString("strConfigSettingsLabel"), activeARM.CompressionsPerMinute, activeARM.CompressionDepth); }
                armInfo = armInfo.Trim();

                txtAdditionalInfo.Text = armInfo;

                // Shows the unit's port in comboPorts through SelectedCOMPort, which only sets the
                // combo text.
                SelectedCOMPort(activeARM.portName);
            }

            // Ready needs the serial label to match the unit and the info box to contain a
            // non-empty software version; anything else clears the panel, for example a unit that
            // answered with an empty serial number.
            if (lblUnitSNValue.Text == activeARM.ArmSerialNumber && txtAdditionalInfo.Text.Contains(activeARM.UnitSoftwareVersion) && activeARM.ArmSerialNumber != "" && activeARM.UnitSoftwareVersion != "")
            {
                picturePower.Image = NorleNor.Properties.Resources.NorleNorCheck;
                buttonDownload.Image = NorleNor.Properties.Resources.NorleNorDownloadEnabled;
            }
            else
            {
                ClearUI();
            }
        }

        // Updates the UI based on the connection state of the active ARM
        private bool NorleNoredLabel()
        {
            try
            {
                // A connected unit is shown and the device configuration panel is offered;
                // otherwise its port is closed, if open, so a later connect attempt can reopen it,
                // and the no-unit state is shown.
                if (activeARM.connected)
                {
                    UpdateGUI();
                    panelSetArmConfiguration.Visible = true;

                    return true;
                }
                else
                {
                    if (activeARM.IsPortOpen())
                    {
                        activeARM.ClosePort();
                    }

                    NoNorleNored();
                }
            }
            catch (Exception ex)
            {
                // An exception from the unit object is treated the same as a lost connection.
                NoNorleNored();
            }

            // Every failure path returns false; bgwUserSelectConnect2ARM_RunWorkerCompleted sets
            // connected from this value.
            return false;
        }

        /// <summary>
        /// Called only on Mono to resolve /dev/serial/by-id symbolic links. P/Invoke resolves the
        /// library on first call, so runs that never take that path never load libc.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libc")]
        static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);

        /// <summary>
        /// Returns the sorted serial ports that belong to the maker's devices, as names usable with
        /// SerialPort. It runs on the scan worker. A port is kept only if SerialPort.GetPortNames
        /// also lists it, so device entries without a live port are dropped.
        /// </summary>
        public List<string> GetFriendlyPortNames()
        {
            List<string> applicablePortNames = new List<string>();
            string[] standardPortNames = System.IO.Ports.SerialPort.GetPortNames();

            // Mono has no WMI and lists /dev/tty* names: on Linux, udev's by-id links name the maker.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Only links whose name matches the maker pattern are read; a missing by-id folder
                // gives an empty array and therefore an empty result.
                foreach (string link in Directory.Exists("/dev/serial/by-id") ? Directory.GetFiles("/dev/serial/by-id", "*Velralor*") : new string[0])
                {
                    byte[] target = new byte[256];
                    // readlink writes no terminator and returns the target length, or -1 on error;
                    // Math.Max turns -1 into an empty target, which resolves to the by-id folder
                    // itself and fails the Contains check below.
                    int length = (int)readlink(link, target, (IntPtr)target.Length);
                    // A relative target is resolved against the link folder: ../../ttyUSB0 becomes
                    // /dev/ttyUSB0, which is then matched against the runtime's port names.
                    string port = Path.GetFullPath(Path.Combine("/dev/serial/by-id", System.Text.Encoding.ASCII.GetString(target, 0, Math.Max(length, 0))));
                    if (standardPortNames.Contains(port))
                        applicablePortNames.Add(port);
                }
                applicablePortNames.Sort();
                return applicablePortNames;
            }

            // WMI query over Plug and Play devices whose Manufacturer equals the fixed maker
            // string exactly; the COM number is later read from each row's Caption or DeviceID.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE Manufacturer = 'Velralor, LLC'"))
            {
                List<string> fullPortsNames = new List<string>();
                List<string> fullPortCOMPorts = new List<string>();
                string com;

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // Caption and DeviceID are joined into one string so the first "COM" found in
                    // either can be parsed.
                    com = string.Format("{0} - {1}", queryObj["Caption"], queryObj["DeviceID"]);
                    fullPortsNames.Add(com);
                }

                foreach (string x in fullPortsNames)
                {
                    // Scans from just after the first "COM" and collects digits until the first
                    // non-digit: "Device (COM12) - ..." gives COM12, with ')' ending the number
                    // and adding it to the list.
                    int idx = x.IndexOf("COM") + 3;
                    int len = x.Count() - idx;
                    string findCOM = "COM";
                    for (int i = idx; i < idx + len; ++i)
                    {
                        if (((x[i] >= '0') && (x[i] <= '9')))
                        {
                            findCOM = findCOM + x[i];
                        }
                        else
                        {
                            fullPortCOMPorts.Add(findCOM);
                            break;
                        }
                    }
                }

                // Keeps only names also in GetPortNames, in the order the WMI rows arrived.
                for (int i = 0; i < fullPortCOMPorts.Count; i++)
                {
                    foreach (string port in standardPortNames)
                    {
                        if (fullPortCOMPorts[i] == port)
                        {
                            applicablePortNames.Add(port);
                            break;
                        }
                    }
                }
            }
            // Default string sorting is not numeric: COM10 sorts before COM3.
            applicablePortNames.Sort();
            return applicablePortNames;
        }

        #region Update Connection
        /// <summary>
        /// Runs every 3 s on the UI thread. It does nothing while a user-started action has set
        /// userActionPending or the automatic connect runs, and it starts that connect only
        /// while no port scan runs, so the unit and its cache are touched by one thread at a time.
        /// </summary>
        private void DispatcherTick(object sender, EventArgs e)
        {
            if (!userActionPending && !bgwConnect2ARM.IsBusy)
            {
                if (!bgwFindARMs.IsBusy)
                {
                    // A scan starts only when the OS port count changed since the last finished
                    // scan, for example 3 ports before and 4 now, and never while one is already
                    // running.
                    if (comportCount != System.IO.Ports.SerialPort.GetPortNames().Count())
                    {
                        bgwFindARMs.RunWorkerAsync();
                    }
                }

                if (activeARM.connected == false)
                {
                    // Automatic connect runs only while the Extract tab is shown, at least one
                    // candidate port exists and no scan is replacing connectedARMs.
                    if (tabControl.SelectedTab == tabPageExtract && connectedARMs.Any() && !bgwFindARMs.IsBusy)
                    {
                        bgwConnect2ARM.RunWorkerAsync();
                    }
                }
                else
                {
                    // An Idle unit gets a keep-alive ping through IsArmPoweredOn, which sets or
                    // clears connected from the answer.
                    if (activeARM.currentState == typeof(Idle))
                    {
                        try
                        {
                            if (!bgwDownloadProgress.IsBusy)
                            {
                                IsArmPoweredOn();
                            }
                            else
                            {
                                // Generally this should never happen
                                Thread.Sleep(250);
                                // A download worker still running while the unit is Idle and in no
                                // extract state is treated as stuck: the extract is stopped, the
                                // unit marked disconnected and then pinged again.
                                if (!ExtractInProgressCheck)
                                {
                                    activeARM.StopArmExtract();
                                    activeARM.connected = false;
                                    IsArmPoweredOn();
                                    NorleNoredLabel();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        // NorleNoredLabel runs after every Idle check, so a failed ping clears the
                        // panel within the same tick.
                        NorleNoredLabel();
                    }
                    else
                    {
                        // A unit in any other state is left alone while a download runs; without a
                        // download, a Timeout marks it disconnected and updates the panel.
                        if (!bgwDownloadProgress.IsBusy)
                        {
                            if (activeARM.Timeout)
                            {
                                activeARM.connected = false;
                                IsArmPoweredOn();
                                NorleNoredLabel();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region bgwFindARMs
        /// <summary>
        /// True while the unit is in one of the four states used by downloads and device
        /// configuration. The settings toggle refuses to open or close during these, and the
        /// user-connect worker stops the extract first.
        /// </summary>
        public bool ExtractInProgressCheck
        {
            get
            {
                if (activeARM != null)
                {
                    if (activeARM.currentState == typeof(CreateRmcFile) || activeARM.currentState == typeof(ExtractData) || activeARM.currentState == typeof(PostExtractWait) || activeARM.currentState == typeof(ArmConfiguration))
                    { return true; }
                    else
                    { return false; }
                }
                else
                { return false; }
            }
        }

        /// <summary>
        /// Keeps the WMI query and the device lookup off the UI thread; the port list becomes
        /// e.Result for the completion handler.
        /// </summary>
        private void bgwFindARMs_DoWork(object sender, DoWorkEventArgs e)
        {
            GetFriendlyPortNames();

            e.Result = GetFriendlyPortNames();
        }

        private void bgwFindARMs_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The port count is stored even when the scan failed or was cancelled, so
            // DispatcherTick waits for the next change in count before scanning again.
            comportCount = System.IO.Ports.SerialPort.GetPortNames().Count();
            if (e.Error != null)
            { return; }
            else if (e.Cancelled)
            { return; }
            else
            {

                // Parse result - COMNUM and Name
                List<string> combinedPorts = (List<string>)e.Result;

                // Update UI image with check or red X
                if (combinedPorts.Any())
                {
                    pictureUSB.Image = NorleNor.Properties.Resources.NorleNorCheck;
                }
                else
                {
                    pictureUSB.Image = NorleNor.Properties.Resources.NorleNorX;
                }

                // Setup Source collection and assign to comboboxes
                connectedARMs = new BindingList<string>(combinedPorts);
                // Binding a new list replaces the combo's items in one step; the previous
                // BindingList is no longer referenced by the form.
                comboPorts.DataSource = connectedARMs;

                Tuple<ARM, string, bool> selectedArm;
                // Names are copied into a separate list first, so removing from initializedARMs
                // inside the loop does not disturb the enumeration. Each cached unit whose port is
                // gone has its port closed and its entry removed.
                foreach (var item in initializedARMs.Select(arm => arm.Item2).ToList())
                {
                    if (!connectedARMs.Contains(item))
                    {
                        selectedArm = initializedARMs.Find(arm => arm.Item2.Equals(item));
                        if (selectedArm != null)
                        {
                            selectedArm.Item1.ClosePort();
                            initializedARMs.Remove(selectedArm);
                        }
                    }
                }
            }
        }
        #endregion

        #region bgwConnect2ARM
        /// <summary>
        /// Tries each candidate port in order and stops at the first unit that both reports
        /// connected and completes ConfigureActiveArmMode. A unit that opens but fails
        /// configuration is marked disconnected and the next port is tried.
        /// </summary>
        private void bgwConnect2ARM_DoWork(object sender, DoWorkEventArgs e)
        {
            bool result;
            foreach (string portName in connectedARMs)
            {
                try
                {
                    if (!initializedARMs.Exists(arm => arm.Item2.Equals(portName)))
                    {
                        initializedARMs.Add(Tuple.Create(new ARM(portName), portName, false));
                    }

                    // activeARM is reassigned on this worker thread; the UI thread's timer stays
                    // out while it runs.
                    activeARM = initializedARMs.Find(arm => arm.Item2.Equals(portName)).Item1;
                    // connected is checked right after opening, so only a unit the ARM object now
                    // reports as connected goes through configuration.
                    activeARM.InitializePort();

                    if (activeARM.connected)
                    {
                        result = ConfigureActiveArmMode();
                        if (result)
                        {
                            break; // Norlenor connected!
                        }
                        else
                        {
                            activeARM.connected = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception on any port sets Cancel while the loop goes on to later ports;
                    // the completion handler then sees Cancelled and skips NorleNoredLabel,
                    // leaving later ticks to update the panel.
                    e.Cancel = true;
                }

                if (bgwConnect2ARM.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread; only a clean finish updates the panel, and NorleNoredLabel alone
        /// decides what is shown.
        /// </summary>
        private void bgwConnect2ARM_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                return;
            }
            else if (e.Cancelled)
            {
                return;
            }
            else
            {
                NorleNoredLabel();
            }
        }

        // Manual selected device
        private void bgwUserSelectConnect2ARM_DoWork(object sender, DoWorkEventArgs e)
        {
            // Disconnects cleanly from the current unit and connects to the port passed as the
            // argument: the chosen combo item, or the current port on a refresh. It runs while
            // userActionPending keeps the timer out, and its completion releases that flag.
            string selectedcomport = (string)e.Argument;
            Stopwatch reset = new Stopwatch();

            // Clean Port and connect to new ARM
            if (ExtractInProgressCheck)
            {
                // A running extract is stopped and given 1 s before the state wait below.
                activeARM.StopArmExtract();
                Thread.Sleep(1000);
            }

            if (activeARM.currentState != typeof(Idle))
            {
                // Waits up to 5 s, in 50 ms steps, for the unit to reach Idle or CommandFailed;
                // after 5 s the disconnect goes ahead anyway.
                reset.Start();
                while (activeARM.currentState != typeof(Idle) && activeARM.currentState != typeof(CommandFailed))
                {
                    Thread.Sleep(50);
                    if (reset.ElapsedMilliseconds > 5000)
                    {
                        break;
                    }
                }
                reset.Stop();
            }

            // Returns the old unit to normal mode with streaming enabled, the reverse of
            // ConfigureActiveArmMode, before its port is closed; the 500 ms pauses give each
            // command time to take effect.
            activeARM.SetMode(MODE.NORMAL);
            Thread.Sleep(500);
            activeARM.SetStream(STREAMING.ENABLE);

            // Wait for stream to enable
            Thread.Sleep(500);

            activeARM.ClosePort();
            activeARM.connected = false;

            // 1 s pause between closing the old port and opening the new one; on a refresh the
            // same port is reopened.
            Thread.Sleep(1000);
            try
            {
                bool result = false;

                if (!initializedARMs.Exists(arm => arm.Item2.Equals(selectedcomport)))
                {
                    initializedARMs.Add(Tuple.Create(new ARM(selectedcomport), selectedcomport, false));
                }

                activeARM = initializedARMs.Find(arm => arm.Item2.Equals(selectedcomport)).Item1;
                // Unlike the automatic worker, this one decides whether to configure from
                // InitializePort's return value.
                result = activeARM.InitializePort();

                // Norlenor connected!
				if (result)
                {
                    if (!ConfigureActiveArmMode())
                    {
                        activeARM.connected = false;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            if (bgwUserSelectConnect2ARM.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private void bgwUserSelectConnect2ARM_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
            // connected is set from NorleNoredLabel's result, so an error or cancel leaves the
            // unit marked disconnected. Clearing userActionPending and re-enabling comboPorts here
            // is what lets DispatcherTick and the user act again.
            bool IsNorleNored = false;
            if (e.Error == null && !e.Cancelled)
            {
                IsNorleNored = NorleNoredLabel();
            }
            if (IsNorleNored)
            {
                activeARM.connected = true;
            }
            else
            {
                activeARM.connected = false;
            }
            
            userActionPending = false;
            comboPorts.Enabled = true;
        }
        #endregion

        #region bgwDownloadProgress
        private void bgwDownloadProgress_DoWork(object sender, DoWorkEventArgs e)
        {
            // Downloads one file type from the active unit. For rmh and rml the unit drives the
            // transfer and this loop only watches its progress; the rmc transfer is driven packet
            // by packet from here.
            FileType fileType = (FileType)e.Argument;
            // Download RMH/RML file
            if (fileType != FileType.rmc)
            {
                // Request battery information for eCapture
                activeARM.RequestBatteryInformation();
                Thread.Sleep(500);
                // Battery information is requested first, with 500 ms for the reply, before the
                // extract command for the file type is sent.
                activeARM.SendDataExtract(fileType);

                // Wait for Transition to state
                Thread.Sleep(100);

                // Progress is forwarded only when its integer value changes, checked every 150 ms;
                // a cancel request or a Timeout ends the loop and marks the run cancelled.
                int prevProg = 0;
                while (activeARM.currentState == typeof(ExtractData))
                {
                    if (prevProg != (int)activeARM.DownloadProgress)
                    {
                        bgwDownloadProgress.ReportProgress((int)activeARM.DownloadProgress);
                    }
                    prevProg = (int)activeARM.DownloadProgress;

                    if (bgwDownloadProgress.CancellationPending || activeARM.Timeout)
                    {
                        e.Cancel = true;
                        break;
                    }
                    Thread.Sleep(150);
                }

                // Leaving the loop because the state changed counts as a normal finish; the
                // completion handler then checks whether the unit ended in CommandFailed.
                return;
            }
            // Download RMC file
            else
            {
                int packet = 0;
                int previousRmcSize = 0;
                // The rmc path first confirms the unit answers a serial-number request; a unit
                // that does not is marked disconnected and the run ends without Cancel, which the
                // completion handler treats as a lost unit.
                bool ArmOn = IsArmPoweredOn(true);
                if (ArmOn)
                {
                    // The unit's date/time is requested before the configuration file is built,
                    // and the request is repeated after every CommandFailed until the unit is
                    // Idle; a cancel or Timeout ends the run.
                    activeARM.RequestArmDateTime();

                    // This loop ends when the unit reaches Idle, and the download ends on a cancel
                    // or a timeout. A CommandFailed state resends the date/time request.
                    while (activeARM.currentState != typeof(Idle))
                    {
                        Thread.Sleep(100);
                        // Resend command for date/time if failed
                        if (activeARM.currentState == typeof(CommandFailed))
                        {
                            activeARM.RequestArmDateTime();
                            Thread.Sleep(100);
                        }
                        if (bgwDownloadProgress.CancellationPending || activeARM.Timeout)
                        { e.Cancel = true; return; }
                    }

                    activeARM.SendDataExtract(fileType);

                    // Wait for Transition to state
                    Thread.Sleep(100);
                    // While the unit builds the rmc file, a packet request goes out whenever
                    // RmcConfigurationSize has not changed since the previous 100 ms pass (the
                    // first pass compares with 0). Progress is packet * 3: packet 10 reports 30,
                    // and from packet 35 (105) the bar stays at its 104 cap.
                    while (activeARM.currentState == typeof(CreateRmcFile))
                    {
                        if (activeARM.RmcConfigurationSize == previousRmcSize)
                        {
                            bgwDownloadProgress.ReportProgress(packet * 3);
                            activeARM.SendDataExtract(packet);
                            packet++;
                        }

                        Thread.Sleep(100);

                        // Check to see if cancellation is pending - if so exit
                        if (bgwDownloadProgress.CancellationPending)
                        { e.Cancel = true; break; }

                        // Check Progress
                        previousRmcSize = activeARM.RmcConfigurationSize;
                    }
                }
                else
                {
                    activeARM.connected = false;
                }
            }
        }

        private void bgwDownloadProgress_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Clamp value between Min/Max of progress bar
            double value = e.ProgressPercentage;
            // Live progress is capped at 95% of the maximum so the bar fills completely only when
            // the completion handler sets it: with Maximum 110 the cap is 104.5, stored as 104.
            if (value > downloadProgressBar.Maximum * 0.95)
                value = downloadProgressBar.Maximum * 0.95;
            else if (value < downloadProgressBar.Minimum)
                value = downloadProgressBar.Minimum;

            downloadProgressBar.Value = (int)value;
        }

        private void progressOverAllProgressBar()
        {
            try
            {
                // Each finished file adds 110 to the overall bar, so with all three files the
                // maximum is 330 and the steps are 110, 220, 330. Setting Value past Maximum
                // throws ArgumentOutOfRangeException, and the catch then parks the bar at 95% of
                // the maximum.
                overallProgressBar.Value += 110;
            }
            catch (Exception ex)
            {
                overallProgressBar.Value = (int)(overallProgressBar.Maximum * 0.95);
            }
        }

        /// <summary>
        /// Chains the whole extract from the UI thread. After each file it starts rml if the log is
        /// wanted and not yet done, otherwise rmh if history is wanted; only one worker run exists,
        /// so files follow one another. When nothing more is started it fills both bars, leaves the
        /// post-extract state and loads the new data into the report tab.
        /// </summary>
        private void bgwDownloadProgress_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            { return; }
            else
            {
                if (e.Cancelled)
                {
                    // Delete file if exists
                    Console.WriteLine("Download Canceled");
                    // A cancel (user request or timeout) hands the current flags to
                    // ExtractFileErrorHandling, resets both bars, leaves the post-extract state
                    // and clears both flags so no further file is chained.
                    activeARM.ExtractFileErrorHandling(extractHistory, extractLog);

                    downloadProgressBar.Value = downloadProgressBar.Minimum;
                    overallProgressBar.Value = overallProgressBar.Minimum;

                    activeARM.ExitPostExtractState();

                    // Turn off download attempt flags if failure/cancelled
                    extractHistory = false;
                    extractLog = false;
                }
                else
                {
                    // Update UI Variables - Complete       
                    downloadProgressBar.Value = downloadProgressBar.Minimum;
                    progressOverAllProgressBar();

                    //      Stop Program after collection is done
                    if (activeARM.connected)
                    {
                        // A unit that ended in CommandFailed gets the same cleanup plus
                        // ResetExtractData and is then dropped; ExtractFileErrorHandling runs only
                        // when an rmc path was recorded.
                        if (activeARM.currentState == typeof(CommandFailed))
                        {
                            if (activeARM.RmcFilePath != "")
                            {
                                activeARM.ExtractFileErrorHandling(extractHistory, extractLog);
                            }

                            downloadProgressBar.Value = downloadProgressBar.Minimum;
                            overallProgressBar.Value = overallProgressBar.Minimum;

                            activeARM.ExitPostExtractState();

                            activeARM.ResetExtractData();
                           
                            // Turn off download attempt flags if failure/cancelled
                            extractHistory = false;
                            extractLog = false;

                            activeARM.connected = false;
                            NoNorleNored();
                        }
                        else
                        {
                            // Check if flag is turned on for RML extraction based on user selection
                            if (!activeARM.rmlExtractComplete && (extractLog))
                            {
                                // IsBusy is already false inside a completion handler, so the rml
                                // download starts here; starting it makes IsBusy true for the rmh
                                // check below, which therefore waits for the next completion.
                                if (!bgwDownloadProgress.IsBusy)
                                {
                                    bgwDownloadProgress.RunWorkerAsync(FileType.rml);
                                }
                                else
                                {
                                    // Update Checkbox for Extracting RML data, we want to keep retrying RMC
                                    if (activeARM.Timeout == true)
                                    {
                                        // Reached when the worker is busy and the unit has timed
                                        // out: the history flag is cleared and, after 250 ms, a
                                        // ping is sent.
                                        activeARM.ExtractFileErrorHandling(true, false, true);
                                        // Turn off flags if in postWaitExtract
                                        extractHistory = false;
                                        Thread.Sleep(250);
                                        activeARM.SendPing();
                                    }
                                }
                            }

                            // Check if flag is turned on for RMH extraction based on user selection
                            if (!activeARM.rmhExtractComplete && (extractHistory))
                            {
                                if (!bgwDownloadProgress.IsBusy)
                                {
                                    // Below 20% charge the user is asked before the history
                                    // download; No clears extractHistory so the chain ends. For
                                    // example 15% asks first, 20% starts at once.
                                    if (activeARM.BatteryCharge < 20)
                                    {
                                        DialogResult confirmResult = MessageBox.Show(rm.GetString("strBatteryChargeLowWarning"),
                                            rm.GetString("strBatteryChargeLowWarningCaption"),
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Warning);
                                        if (confirmResult == DialogResult.Yes)
                                        {
                                            bgwDownloadProgress.RunWorkerAsync(FileType.rmh);
                                        }
                                        else
                                        {
                                            activeARM.ExtractFileErrorHandling(true, false, true);
                                            extractHistory = false;
                                            Thread.Sleep(250);
                                            activeARM.SendPing();
                                        }
                                    }
                                    else
                                    {
                                        bgwDownloadProgress.RunWorkerAsync(FileType.rmh);
                                    }
                                }
                                else
                                {
                                    // Update Checkbox for Extracting RMH data, we want to keep retrying RMC
                                    if (activeARM.Timeout == true)
                                    {
                                        activeARM.ExtractFileErrorHandling(true, false, true);
                                        // Turn off flags if in postWaitExtract
                                        extractHistory = false;
                                        Thread.Sleep(250);
                                        activeARM.SendPing();
                                    }
                                }
                            }
                        }

                        // Update UI Variables - Complete
                        if (!bgwDownloadProgress.IsBusy)
                        {
                            // Reached only when no further download was started: both bars are set
                            // to their maximums.
                            downloadProgressBar.Value = downloadProgressBar.Maximum;
                            overallProgressBar.Value = overallProgressBar.Maximum;

                            // Exit PostExtractWait if in this state
                            if (activeARM.currentState == typeof(PostExtractWait))
                            {
                                activeARM.ExitPostExtractState();

                                // Select the item just downloaded & report tab
                                comboReportArmSn.SelectedItem = activeARM.ArmSerialNumber;
                                // Loads the newest complete file set for the serial selected just
                                // above; if that serial is not in the combo the previous selection
                                // stays and its data is loaded instead.
                                LoadReportGUI(false, "");
                            }
                        }
                    }
                    else
                    {
                        downloadProgressBar.Value = downloadProgressBar.Minimum;
                        overallProgressBar.Value = overallProgressBar.Minimum;
                        // A unit that dropped during the download has its files handled with the
                        // current flags and the panel cleared.
                        activeARM.ExtractFileErrorHandling(extractHistory, extractLog);
                        NoNorleNored();
                    }
                }
            }
        }
        #endregion
        #region GenerateReportStuff
        /// <summary>
        /// Decodes one rmh or rml file on a worker thread. The argument list holds the file path
        /// and the definition table, in that order; the decoded DataCollection becomes e.Result.
        /// </summary>
        private void bgwRmx_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> args = (List<object>)e.Argument;
            string file = (string)args[0];
            Dictionary<int, Dictionary<int, ArmDataDefinition>> DataTypeDefinitions = (Dictionary<int, Dictionary<int, ArmDataDefinition>>)args[1];

            Decoder decoder = new Decoder(file, DataTypeDefinitions);
            decoder.ProcessRawData(def);
            e.Result = decoder.armData;
        }

        /// <summary>
        /// Called once per decoded file. It stores the view model for its type and rebuilds the
        /// calendar only when both ViewRmh and ViewRml are present or singleFile is set, so with
        /// two files the first completion only stores and the second one builds.
        /// </summary>
        private void bgwRmx_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            { return; }
            else
    
            if (e.Cancelled)
            { return; }
            else
            {
                // Create View Model for Each rmh/rml decoded file
                var tempViewModelRmx = new ViewModelRmx((DataCollection)e.Result);

               

                // Store off Visible Results - ViewModelRmx readable from single file but stored off regardless
                if (!checkBoxRmhOnly.Checked)
                {
                    // Both file types are kept; ViewRmx points at whichever file decoded last
                    // until CombineRmhAndRml replaces it with the merged view.
                    if (tempViewModelRmx.rmx.fileType == "rmh")
                    {
                        ViewRmh = new ViewModelRmx((DataCollection)e.Result);
                        ViewRmh.SetSourceType("rmh");
                        ViewRmx = tempViewModelRmx;
                    }
                    else if (tempViewModelRmx.rmx.fileType == "rml")
                    {
                        ViewRml = new ViewModelRmx((DataCollection)e.Result);
                        ViewRml.SetSourceType("rml");
                        ViewRmx = tempViewModelRmx;
                    }
                }
                else if (tempViewModelRmx.rmx.fileType == "rmh") // Check for rmh only, generate pdf from that file
                {
                    ViewRmh = new ViewModelRmx((DataCollection)e.Result);
                    ViewRmh.SetSourceType("rmh");
                    ViewRmx = tempViewModelRmx;
                    singleFile = true;
                }

                // Update View once both files decoded
                if ((ViewRmh != null && ViewRml != null) || singleFile)
                {
                    // Create Intersection of dateTime objects
                    if (!singleFile)
                    { CombineRmhAndRml(); }

                    // The event list and the calendar's day marks are rebuilt from scratch each
                    // time, so days from a previous unit do not linger.
                    eventHeaders.Clear();
                    monthCalendarReport.ResetDateInfo();

                    //Retrieving all events from the combined events.
                    eventHeaders.AddRange(ViewRmx.GetEventHeaders());
                    // Latest event date; the calendar, the year combo and the month combo all open
                    // on it.
                    var maxDate = eventHeaders.Max(date => date.Item1);

                    if (maxDate != null)
                    {
                        DateTime lastActiveMonth = maxDate;

                        // Sorting makes the last item the most recent year, which SelectedIndex =
                        // Count - 1 picks below.
                        comboBoxYear.Sorted = true;
                        comboBoxYear.Items.Clear();
                        comboBoxMonth.Items.Clear();
                        foreach (int year in eventHeaders.Select(y => y.Item1.Year).Distinct())
                        {
                            comboBoxYear.Items.Add(year);
                        }

                        // One DateItem per event header with the time of day stripped; several
                        // events on one day give several items for that day.
                        var dates = new Velralor.Calendar.DateItem[eventHeaders.Count];
                        dates.Initialize();

                        for (int i = 0; i < dates.Count(); i++)
                        {
                            dates[i] = new Velralor.Calendar.DateItem();
                            dates[i].Date = new DateTime(eventHeaders[i].Item1.Year, eventHeaders[i].Item1.Month, eventHeaders[i].Item1.Day);
                            dates[i].BoldedDate = true;
                            // Item2 set paints the day light green; Item3 set adds a red "W" to
                            // it.
                            if (eventHeaders[i].Item2)
                                dates[i].BackColor1 = System.Drawing.Color.LightGreen;
                            if (eventHeaders[i].Item3)
                            {
                                dates[i].TextColor = Color.Red;
                                dates[i].Text = "W";
                            }
                        }

                        monthCalendarReport.AddDateInfo(dates);

                        // Select most recent date
                        monthCalendarReport.SelectDate(lastActiveMonth);
                        // Selecting the year fires comboBoxYear_SelectedIndexChanged, which
                        // reloads the month names for that year.
                        comboBoxYear.SelectedIndex = comboBoxYear.Items.Count - 1;
                        LoadComboBoxMonth();
                        string month = lastActiveMonth.ToString("MMMM");
                        var monthIndex = comboBoxMonth.Items.IndexOf(month);
                        // Setting the month moves the calendar to it and clears the events list,
                        // so UpdateEventsList has to run after this line for its rows to stay.
                        comboBoxMonth.SelectedIndex = monthIndex;

                        UpdateEventsList(lastActiveMonth);
                    }
                }
            }
        }

        // Main Tab stuff
        private void bgwRmc_DoWork(object sender, DoWorkEventArgs e)
        {
            // Decodes the configuration (rmc) file with the configuration definition table; the
            // argument list holds the path then the table, and e.Result is the decoded DataRmc.
            List<object> args = (List<object>)e.Argument;
            string file = (string)args[0];
            Dictionary<string, RmcDataDefinition> DataTypeDefinitions = (Dictionary<string, RmcDataDefinition>)args[1];

            Decoder decoder = new Decoder(file, DataTypeDefinitions);
            decoder.ProcessRawData(def);
            e.Result = decoder.RMC;
        }

        private void bgwRmc_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            { return; }
            else
            if (e.Cancelled)
            { return; }
            else
            {
                // Create Report data processor
                rmcDataReportProcessor = new RmcDataReportProcessor((DataRmc)e.Result);

                /*Find relevant rmh/rml files - do it this way because device time is unreliable*/
                string rmhFileName = rmcDataReportProcessor.RmhFileName;
                string rmlFileName = rmcDataReportProcessor.RmlFileName;
                string rmcFileName = rmcDataReportProcessor.RmcFileName;
                string serialNum = rmcDataReportProcessor.DeviceSerialNumber;
                // Reset for every new report; it becomes true below when either companion file
                // cannot be found.
                singleFile = false;

                // Find rmh file - if legacy rmc file won't have rmh file name
                string rmhFile = Path.GetFullPath(string.Format("{0}\\{1}\\{2}", workingDirectory, serialNum, rmhFileName));
                // Example: an older rmc that stores only the base name gives <logs>\12345\abc,
                // which becomes <logs>\12345\abc.rmh before the existence check.
                if (!rmhFile.Contains(".rmh")) // Add extra information if not provided for legacy rmc files
                { rmhFile = rmhFile + ".rmh"; }
                // ProcessArmFile returns this path if the file exists, otherwise the rmc file's
                // own name with the extension swapped if that exists, otherwise an empty string.
                rmhFile = ProcessArmFile(rmcFileName, serialNum, rmhFile);

                // Find rml file - if legacy rmc file won't have rml file name
                string rmlFile = Path.GetFullPath(string.Format("{0}\\{1}\\{2}", workingDirectory, serialNum, rmlFileName));
                if (!rmlFile.Contains(".rml")) // Add extra information if not provided for legacy rmc files
                { rmlFile = rmlFile + ".rml"; }
                rmlFile = ProcessArmFile(rmcFileName, serialNum, rmlFile);

                // With one companion missing only the other is decoded and shown on its own; with
                // both missing nothing is decoded and the calendar stays as it was cleared.
                if (rmlFile == "" || rmhFile == "") { singleFile = true; }

                if (rmhFile != "")
                {
                    if (!bgwRmh.IsBusy)
                    {
                        Dictionary<int, Dictionary<int, ArmDataDefinition>> DataTypeDefinitions = def.velralorDataTypeDef;
                        List<object> args = new List<object>();
                        args.Add(rmhFile);
                        args.Add(DataTypeDefinitions);

                        // Both decoders may run at once; each completion lands in
                        // bgwRmx_RunWorkerCompleted on the UI thread, so the view models are never
                        // updated by both at the same moment.
                        bgwRmh.RunWorkerAsync(args);
                    }
                }

                if (rmlFile != "")
                {
                    if (!bgwRml.IsBusy)
                    {
                        Dictionary<int, Dictionary<int, ArmDataDefinition>> DataTypeDefinitions = def.velralorDataTypeDef;
                        List<object> args = new List<object>();
                        args.Add(rmlFile);
                        args.Add(DataTypeDefinitions);

                        bgwRml.RunWorkerAsync(args);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a companion file for an rmc. The type comes from the extension text already in
        /// the path; when that path does not exist, the rmc file's name with .rmc replaced is tried
        /// in the same serial folder, for example abc.rmc gives abc.rmh. An empty string means
        /// neither exists.
        /// </summary>
        private string ProcessArmFile(string rmcFileName, string serialNumber, string filePath)
        {
            string ret = filePath;
            string fileType = "";
            // Determine if file exist,.rmh/rml appended in Config data, if not make it
            if (ret.Contains(".rmh"))
            {
                fileType = ".rmh";
            }
            else if (ret.Contains(".rml"))
            {
                fileType = ".rml";
            }

            if (!System.IO.File.Exists(ret))
            {
                string fileFromRmcName = Path.GetFullPath(string.Format("{0}\\{1}\\{2}", workingDirectory, serialNumber, rmcFileName.Replace(".rmc", fileType)));
                if (System.IO.File.Exists(fileFromRmcName))
                {
                    ret = fileFromRmcName;
                }
                else
                {
                    ret = "";
                }
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// Brings a freshly opened unit into the state downloads need: session, high-speed link,
        /// maintenance mode, streaming off, then reads its details. It runs on the connect workers
        /// and blocks with sleeps, each wait limited to 5 s. A failed step sets the result false
        /// but later steps still run, except during the baud-rate change, which returns at once.
        /// </summary>
        private bool ConfigureActiveArmMode(bool sleepCheck = false)
        {
            bool result = true;
            Stopwatch reset = new Stopwatch();

            Thread.Sleep(500);
            reset.Start();
            // A session is requested only when SessionStatus is not 1; waiting stops at Idle, at
            // CommandFailed or after 5 s.
            if (activeARM.SessionStatus != 1)
            {
                activeARM.GetSession();
                // The loop runs until the state is Idle; CommandFailed and the 5 s limit are
                // handled inside it.
                while (!activeARM.currentState.Equals(typeof(Idle)) || activeARM.currentState.Equals(typeof(CommandFailed)))
                {
                    if (activeARM.currentState == typeof(CommandFailed) || reset.ElapsedMilliseconds > 5000)
                    {
                        result = false;
                        break;
                    }
                    Thread.Sleep(250);
                }
            }

            // Set up high speed connection
            reset.Reset();
            // Switches to 576000 baud only when the link uses another rate. Once the unit returns
            // to Idle the port is reopened every 250 ms, for up to 5 s, until the unit object
            // reports connected again.
            if (activeARM.BaudRate() != CONSTANTS.BAUD_RATE_576000)
            {
                Stopwatch wait = new Stopwatch();
                activeARM.SetBaudrate(CONSTANTS.BAUD_RATE_576000);
                reset.Start();
                while (!activeARM.currentState.Equals(typeof(Idle)) || activeARM.currentState.Equals(typeof(CommandFailed)))
                {
                    if (activeARM.currentState == typeof(CommandFailed))
                    {
                        result = false;
                        return result;
                    }
                    else if (reset.ElapsedMilliseconds > 5000)
                    {
                        result = false;
                        return result;
                    }
                    Thread.Sleep(200);
                }
                // connected is cleared so the reopen loop below keeps calling InitializePort until
                // the new-rate link is back up.
                activeARM.connected = false;
                wait.Start();
                while (!activeARM.connected)
                {
                    activeARM.InitializePort();

                    if (wait.ElapsedMilliseconds > 5000)
                    {
                        break;
                    }

                    Thread.Sleep(250);
                }
            }
            // Maintenance mode is entered next, with the same wait for Idle and the same handling
            // of CommandFailed and the 5 s limit.
            activeARM.SetMode(MODE.MAINTENANCE);
            reset.Start();
            while (activeARM.currentState != typeof(Idle) || activeARM.currentState == typeof(CommandFailed))
            {
                if (activeARM.currentState == typeof(CommandFailed) || reset.ElapsedMilliseconds > 5000)
                {
                    result = false;
                    break;
                }
                Thread.Sleep(100);
            }

            // Disable outstreams when in Diagnostic Mode
            reset.Reset();
            reset.Start();
            // Streaming is turned off here; CleanUp and the user-connect worker turn it back on
            // before letting the unit go.
            activeARM.SetStream(STREAMING.DISABLE);
            while (!activeARM.currentState.Equals(typeof(Idle)) || activeARM.currentState == typeof(CommandFailed))
            {
                if (activeARM.currentState == typeof(CommandFailed) || reset.ElapsedMilliseconds > 5000)
                {
                    result = false;
                    break;
                }
                Thread.Sleep(250);
            }
            reset.Reset();
            reset.Start();

            // Check if ARM is On
            bool armStatus = IsArmPoweredOn(true);
            if (armStatus)
            {
                // PollArmForInformation is the first operand, so it always runs once the unit
                // answers, even after an earlier step failed; a failed maintenance step with a
                // good poll still returns false.
                result = PollArmForInformation() && result;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Sends seven requests in fixed order: motor tally, motor configuration, protocol,
        /// battery, software version, bootloader version, device name. Each waits while the unit
        /// stays in that request's state or in CommandFailed, resending on CommandFailed, and the
        /// method returns false at the first step that runs past 2 s, skipping the rest.
        /// </summary>
        private bool PollArmForInformation()
        {
            bool result = true;
            Stopwatch reset = new Stopwatch();
            int timeoutReference = 2000;
            reset.Start();
            activeARM.RequestMotorTally();
            // The wait ends on any other state, Idle included, which moves on to the next request.
            while (activeARM.currentState == typeof(MotorTally) || activeARM.currentState == typeof(CommandFailed))
            {
                if (reset.ElapsedMilliseconds > timeoutReference)
                {
                    result = false;
                    return result;
                }
                // Wait to clear baud rate transition time
                if (activeARM.currentState == typeof(CommandFailed))
                {
                    activeARM.RequestMotorTally();
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }
            activeARM.RequestMotorConfig();
            reset.Restart();
            while (activeARM.currentState == typeof(MotorConfiguration) || activeARM.currentState == typeof(CommandFailed))
            {
                if (reset.ElapsedMilliseconds > timeoutReference)
                {
                    result = false;
                    return result;
                }
                // Wait to clear baud rate transition time
                if (activeARM.currentState == typeof(CommandFailed))
                {
                    activeARM.RequestMotorConfig();
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }
            activeARM.RequestArmProtocol();
            reset.Restart();
            while (activeARM.currentState == typeof(ArmProtocol) || activeARM.currentState == typeof(CommandFailed))
            {
                if (reset.ElapsedMilliseconds > timeoutReference)
                {
                    result = false;
                    return result;
                }
                // Wait to clear baud rate transition time
                if (activeARM.currentState == typeof(CommandFailed))
                {
                    activeARM.RequestArmProtocol();
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }
            activeARM.RequestBatteryInformation();
            reset.Restart();
            while (activeARM.currentState == typeof(BatteryInformation) || activeARM.currentState == typeof(CommandFailed))
            {
                if (reset.ElapsedMilliseconds > timeoutReference)
                {
                    result = false;
                    return result;
                }
                // Wait to clear baud rate transition time
                if (activeARM.currentState == typeof(CommandFailed))
                {
                    activeARM.RequestBatteryInformation();
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }

            activeARM.RequestArmSoftwareVersion();
            reset.Restart();
            while (activeARM.currentState == typeof(ArmSoftwareVersion) || activeARM.currentState == typeof(CommandFailed))
            {
                if (reset.ElapsedMilliseconds > timeoutReference)
                {
                    result = false;
                    return result;
                }
                // Wait to clear baud rate transition time
                if (activeARM.currentState == typeof(CommandFailed))
                {
                    activeARM.RequestArmSoftwareVersion();
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }

            activeARM.RequestArmBootloaderVersion();
            reset.Restart();
            while (activeARM.currentState == typeof(ArmBootLoaderVersion) || activeARM.currentState == typeof(CommandFailed))
            {
                if (reset.ElapsedMilliseconds > timeoutReference)
                {
                    result = false;
                    return result;
                }
                // Wait to clear baud rate transition time
                if (activeARM.currentState == typeof(CommandFailed))
                {
                    activeARM.RequestArmBootloaderVersion();
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }

            // The device name request waits on the ArmConfiguration state rather than on a state
            // of its own.
            activeARM.RequestDeviceName();
            reset.Restart();
            while (activeARM.currentState == typeof(ArmConfiguration) || activeARM.currentState == typeof(CommandFailed))
            {
                if (reset.ElapsedMilliseconds > timeoutReference)
                {
                    result = false;
                    return result;
                }
                // Wait to clear baud rate transition time
                if (activeARM.currentState == typeof(CommandFailed))
                {
                    activeARM.RequestDeviceName();
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }
            reset.Reset();
            return result;
        }
        #region Helper Functions
        /// <summary>
        /// Checks that the unit still answers. By default it pings and waits up to 250 ms; Idle
        /// afterwards sets connected true, anything else sets it false. With acPoweredArm set it
        /// asks for the serial number instead, waits up to 5 s and resends once on failure or
        /// timeout; this branch returns the answer but does not change connected.
        /// </summary>
        private bool IsArmPoweredOn(bool acPoweredArm = false)
        {
            Stopwatch reset = new Stopwatch();
            reset.Start();
            if (!acPoweredArm)
            {
                activeARM.SendPing();

                while (activeARM.currentState == typeof(Ping))
                {
                    if (reset.ElapsedMilliseconds > 250)
                    { break; }

                    Thread.Sleep(50);
                }

                if (activeARM.currentState == typeof(Idle))
                {
                    activeARM.connected = true;
                    return true;
                }
                else
                {
                    activeARM.connected = false; 
                    return false;
                }
            }
            else
            {
                // Example: a reply within the wait leaves the SerialNumber state and returns true;
                // a CommandFailed triggers one resend, and if 100 ms later the state is still
                // CommandFailed or SerialNumber the method returns false.
                activeARM.RequestSerialNumber();
                while (activeARM.currentState == typeof(SerialNumber) || activeARM.currentState == typeof(CommandFailed))
                {
                    if (activeARM.currentState == typeof(CommandFailed) || reset.ElapsedMilliseconds > 5000)
                    {
                        activeARM.RequestSerialNumber();
                        Thread.Sleep(100);
                        break;
                    }
                    Thread.Sleep(100);
                }
                if (activeARM.currentState == typeof(CommandFailed) || activeARM.currentState == typeof(SerialNumber))
                { return false; }
                else
                { return true; }
            }
        }

        /// <summary>
        /// Shows the no-unit state: X icon, disabled download image, empty labels, hidden device
        /// configuration panel and connected cleared. The port error box appears only when a serial
        /// number was on screen before, so repeated calls while nothing is shown stay silent.
        /// </summary>
        private void NoNorleNored()
        {
            // Reset UI
            picturePower.Image = NorleNor.Properties.Resources.NorleNorX;
            buttonDownload.Image = NorleNor.Properties.Resources.NorleNorDownloadDisabled;
            bool clearUiResult = ClearUI();
            panelSetArmConfiguration.Visible = false;
            activeARM.connected = false;
            if (clearUiResult)
            {
                MessageBox.Show(rm.GetString("strSerialPortError"));
            }
        }

        /// <summary>
        /// Returns true only when a serial number was on screen. NoNorleNored uses this to show
        /// the port error once, when a shown unit is lost.
        /// </summary>
        private bool ClearUI()
        {
            bool serialNumberShown = false;
            if (lblUnitSNValue.Text != "")
            {
                serialNumberShown = true;
            }
            lblUnitSNValue.Text = "";
            lblActiveArmComport.Text = "-----";
            lblBatteryChargeValue.Text = "";
            lblBatteryExpValue.Text = "";
            lblBatterySNValue.Text = "";
            lblMaintTimeValue.Text = "";
            txtAdditionalInfo.Text = "";
            overallProgressBar.Value = overallProgressBar.Minimum;
            downloadProgressBar.Value = downloadProgressBar.Minimum;
            // DoEvents lets the cleared labels paint before the caller continues, since several
            // callers block the UI thread with sleeps right afterwards.
            Application.DoEvents();
            return serialNumberShown;
        }
        #endregion
        #region Clean Up
        /// <summary>
        /// Closing the window returns the unit to normal mode with streaming on, through CleanUp.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            CleanUp();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            CleanUp();
            Application.Exit();
        }

        /// <summary>
        /// Asks the scan, connect and download workers to stop, then sends normal mode and
        /// streaming enable to the active unit, pausing 500 ms after each command.
        /// </summary>
        private void CleanUp()
        {
            bgwConnect2ARM.CancelAsync();
            bgwDownloadProgress.CancelAsync();
            bgwFindARMs.CancelAsync();

            activeARM.SetMode(MODE.NORMAL);

            // Delay for Mode state Transition
            Thread.Sleep(500);

            // Enable outgoing streams
            activeARM.SetStream(STREAMING.ENABLE);

            // Delay for Stream set state Transition
            Thread.Sleep(500);
        }
        #endregion
        #region fsWatcher

        /// <summary>
        /// The watcher's SynchronizingObject is the form, so this handler runs on the UI thread and
        /// may touch the list directly; every change under workingDirectory rebuilds the whole
        /// list.
        /// </summary>
        private void fileSystemWatcher1_Changed(object sender, FileSystemEventArgs e)
        {
            RefreshFileList();
        }

        /// <summary>
        /// Rebuilds listARMFiles from disk, then rebinds comboReportArmSn to reportArmSnList, which
        /// DirSearch may have extended.
        /// </summary>
        private void RefreshFileList()
        {
            listARMFiles.Items.Clear();
            DirSearch(workingDirectory);
            listARMFiles.Refresh();
            comboReportArmSn.DataSource = reportArmSnList;
        }
        // Populate list
        private void DirSearch(string dir)
        {
            // Looks one level deep: each subfolder of dir is treated as a unit folder. A folder
            // with a non-zero numeric name and at least one file adds that name to the report
            // serial list; files from every subfolder, numeric or not, go into listARMFiles.
            try
            {
                foreach (string folder in Directory.GetDirectories(dir))
                {
                    try
                    {
                        if (Directory.GetFiles(folder).Count() > 0)
                        {
                            // Takes the last path segment. For example, "C:\ACC\Logs\12345" gives
                            // "12345", and so does Mono's "C:\ACC\Logs/12345".
                            string folderName = Path.GetFileName(folder);
                            long serialNumber;
                            // Example: "12345" and "007" are accepted (the latter kept as
                            // written), while "0" and "Backup" are not.
                            if (Int64.TryParse(folderName, out serialNumber))
                            {
                                if (!reportArmSnList.Contains(folderName) && (serialNumber != 0))
                                { reportArmSnList.Add(folderName); }
                            }
                        }
                    }
                    catch (Exception ex) { }

                    // Add files ordered by creation time
                    IEnumerable<string> fileNames = Directory.GetFiles(folder).OrderBy(t => new FileInfo(t).CreationTime);
                    // Files are listed oldest first by creation time, folder by folder.
                    List<string> fileList = fileNames.ToList();

                    foreach (string file in fileList)
                    {
                        FormMain.ComboboxItem item = new FormMain.ComboboxItem();
                        item.Text = file;
                        item.Value = file;
                        listARMFiles.Items.Add(item);

                        if (activeARM != null)
                        {
                            // Every file under the active unit's folder is selected in turn, so
                            // the last one, the newest, ends up selected.
                            if (file.Contains("\\" + activeARM.ArmSerialNumber + "\\"))
                            {
                                listARMFiles.SelectedItem = item;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }
        #endregion
        #region UI Handling
        private void listARMFiles_DoubleClick(object sender, EventArgs e)
        {
            // Opens the folder holding the selected file, after checking that both the folder and
            // the file still exist; the file itself is not opened.
            if (listARMFiles.SelectedIndex > -1)
            {
                string path = ((ComboboxItem)listARMFiles.SelectedItem).Text;
                string pathDir = Path.GetDirectoryName(path);
                if (!Directory.Exists(pathDir))
                { MessageBox.Show(rm.GetString("strDirectoryNotFound")); return; }
                if (!File.Exists(path))
                { MessageBox.Show(rm.GetString("strFileNotFound")); return; }
                Program.OpenWithShell(pathDir);
            }
        }
        private void pictureRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                // Refresh acts only on a connected unit, reconnecting to the same port through the
                // user-connect worker.
                if (activeARM.connected)
                {
                    // Clear current UI
                    ClearUI();

                    attemptConnect2ParticularARM(true);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Copies the two checkbox states into the flags that size the overall bar and drive the
        /// download chain.
        /// </summary>
        private void CheckFilesToExtract()
        {
            // Extract History log (.rmh)
            if (chkHistory.Checked)
            {
                extractHistory = true;
            }
            else
            {
                extractHistory = false;
            }

            // Extract Event Log (.rml)
            if (chkLog.Checked)
            {
                extractLog = true;
            }
            else
            {
                extractLog = false;
            }
        }

        private void pictureDownload_Click(object sender, EventArgs e)
        {
            ExtractDataFromArm();
        }

        /// <summary>
        /// Starts a full extract: confirm the unit answers, size the overall bar, prepare the unit
        /// object and start the rmc download, whose completion chains the rest.
        /// </summary>
        private void ExtractDataFromArm()
        {
            if (!bgwDownloadProgress.IsBusy)
            {
                // Prevent any issue from popping up
                userActionPending = true;

                // Check to see if ARM still connected
                bool ArmStillOn = IsArmPoweredOn(true);
                // A unit that does not answer the serial-number request is shown as lost through
                // NoNorleNored, and no download is started.
                if (!ArmStillOn)
                {
                    NoNorleNored();
                    activeARM.connected = false;
                }

                // Clear popup
                userActionPending = false;

                if (activeARM.connected)
                {
                    // Clear progress
                    downloadProgressBar.Value = downloadProgressBar.Minimum;
                    overallProgressBar.Value = overallProgressBar.Minimum;

                    // Determine number of files to download
                    overallProgressBar.Maximum = 110;
                    CheckFilesToExtract();

                    // One 110 step per file: rmc alone gives 110, rmc plus log 220, all three 330.
                    if (extractHistory) { overallProgressBar.Maximum += 110; }
                    if (extractLog) { overallProgressBar.Maximum += 110; }

                    // For rmc report
                    activeARM.ResetExtractData();
                    // ResetExtractData clears state from any previous extract before the unit
                    // object receives the save folder, the app version and the build date.
                    activeARM.WorkingDirectory = workingDirectory;
                    activeARM.NorleNorSoftwareVersion = appVersion;
                    activeARM.NorleNorBuildDate = appBuildDate;

                    // Start extraction data
                    bgwDownloadProgress.RunWorkerAsync(FileType.rmc);
                }
            }
        }

        /// <summary>
        /// Same checks as a double-click on the file list: opens the folder of the selected file.
        /// </summary>
        private void pictureExplorer_Click(object sender, EventArgs e)
        {
            if (listARMFiles.SelectedIndex > -1)
            {
                string path = ((ComboboxItem)listARMFiles.SelectedItem).Text;
                string pathDir = Path.GetDirectoryName(path);
                if (!Directory.Exists(pathDir))
                { MessageBox.Show(rm.GetString("strDirectoryNotFound")); return; }
                if (!File.Exists(path))
                { MessageBox.Show(rm.GetString("strFileNotFound")); return; }
                Program.OpenWithShell(pathDir);
            }
        }

        /// <summary>
        /// For a DropDownList combo, setting Text selects the item with that text.
        /// </summary>
        private void SelectedCOMPort(string portname)
        {
            comboPorts.Text = portname;
        }
        // Manual COM Port Selection
        private void comboPorts_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Clear current UI
            ClearUI();
            // Connect to current ARM
            attemptConnect2ParticularARM();
        }

        /// <summary>
        /// Starts bgwUserSelectConnect2ARM for the chosen port, or for the current port when
        /// refresh is set. userActionPending is set first and is cleared by the worker's
        /// completion, or directly here on every path that does not start it.
        /// </summary>
        private void attemptConnect2ParticularARM(bool refresh = false)
        {

            userActionPending = true;
            Thread.Sleep(250);
            try
            {
                int portSelectedIndex = comboPorts.SelectedIndex;
                // SelectedIndex is -1 when nothing is chosen; indexing then throws, and the catch
                // re-enables the combo and releases the timer.
                var portName = comboPorts.Items[portSelectedIndex].ToString();
                if (portName != null)
                {
                    // Clean up scenario
                    if (bgwConnect2ARM.IsBusy)
                    {
                        // CancelAsync only requests a stop, and IsBusy stays true until the
                        // worker's completion runs on this UI thread, which is busy here; so when
                        // the automatic connect was running, the else branch below is taken and
                        // this selection is not started.
                        bgwConnect2ARM.CancelAsync();
                    }

                    if (!bgwConnect2ARM.IsBusy)
                    {
                        // Clean UI or refresh current ARM
                        ClearUI();
                        picturePower.Image = NorleNor.Properties.Resources.NorleNorX;

                        if (!bgwUserSelectConnect2ARM.IsBusy)
                        {
                            comboPorts.Enabled = false;
                            if (refresh)
                            {
                                NoNorleNored();
                                // NoNorleNored runs first so the panel shows no unit while the
                                // worker reconnects.
                                bgwUserSelectConnect2ARM.RunWorkerAsync(activeARM.portName);
                            }
                            else
                            {
                                // ClearUI has just emptied the serial label, so NoNorleNored shows
                                // no error box here.
                                NoNorleNored();
                                bgwUserSelectConnect2ARM.RunWorkerAsync(portName);
                            }
                        }
                        else
                        {
                            // Another user connect is still running: this request is dropped and
                            // the timer released.
                            userActionPending = false;
                        }
                    }
                    else
                    {
                        // Cancel Connection & attempt reconnection: the timer takes over again.
                        bgwConnect2ARM.CancelAsync();
                        Thread.Sleep(500);
                        userActionPending = false;
                    }
                }
            }
            catch (Exception ex)
            {
                userActionPending = false;
                comboPorts.Enabled = true;
            }
        }
        #endregion
        #region MissingButtons/TextBox
        /// <summary>
        /// Opens the first PDF in the process's current directory whose name matches the fixed
        /// pattern; that directory need not be the program folder SetCompanyLogo uses.
        /// </summary>
        private void pictureHelp_Click(object sender, EventArgs e)
        {
            string path = System.IO.Directory.GetCurrentDirectory();
            string searchPattern = "*RAC-U1511*.pdf";
            string[] files = System.IO.Directory.GetFiles(path, searchPattern);
            if(files.Length > 0)
            {
                try
                {
                    Program.OpenWithShell(files[0]);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(rm.GetString("strNoPdfApp"));
                }
            }
            else
            {
                MessageBox.Show(rm.GetString("strFileNotFound"));
            }
		}

        // Disable Mousewheel event for comboboxes
        private void No_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
        }

        /// <summary>
        /// The combo is re-enabled as soon as decoding has been started, since LoadReportGUI only
        /// starts background work and returns.
        /// </summary>
        private void comboReportArmSn_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Prevent new update calls while the current call is loading data
            comboReportArmSn.Enabled = false;

            // Clear decoded data from Report criteria - Custom Header stuffs
            ClearReportGUI();

            // Attempt to load new report pdf with defaults
            LoadReportGUI();

            // Re enblabe selections
            comboReportArmSn.Enabled = true;
        }

        /// <summary>
        /// Nulls the three view models and the rmc processor so the next decode starts from scratch
        /// and bgwRmx_RunWorkerCompleted waits for both ViewRmh and ViewRml again.
        /// </summary>
        private void ClearReportGUI()
        {
            listViewDailyEvents.Items.Clear();
            monthCalendarReport.ResetDateInfo();
            monthCalendarReport.ClearSelection();
            comboBoxYear.Items.Clear();
            comboBoxMonth.Items.Clear();
            rmcDataReportProcessor = null;
            ViewRmx = null;
            ViewRml = null;
            ViewRmh = null;
        }

        /// <summary>
        /// With manualSelect it loads the given rmc path. Otherwise it looks in the selected
        /// serial's folder under workingDirectory for the newest rmc by creation time whose base
        /// name appears in at least two file paths there, meaning the rmc plus at least one
        /// companion.
        /// </summary>
        private void LoadReportGUI(bool manualSelect = false, string manualRmc = "")
        {
            if (manualSelect)
            {
                if ((manualRmc != "") && !bgwRmc.IsBusy)
                {
                    LoadReportData(manualRmc);
                }
            }
            else
            {
                string reportPath = workingDirectory;
                string reportSelectedFile = "";
                string reportSerialNumber = comboReportArmSn.Items[comboReportArmSn.SelectedIndex].ToString();

                reportPath = reportPath + "\\" + reportSerialNumber;
                string fileNoExt = "";
                // Parse Files
                if (Directory.Exists(reportPath)) // Check that the Serial Number subdirectory exist
                {
                    List<string> fileNames = Directory.GetFiles(reportPath).ToList<string>();
                    List<string> rmcFiles = fileNames.Where(file => file.Contains(".rmc")).ToList<string>();
                    rmcFiles = rmcFiles.OrderBy(od => File.GetCreationTime(od)).Reverse().ToList();
                    int numCount;

                    foreach (string file in rmcFiles)
                    {
                        fileNoExt = Path.GetFileNameWithoutExtension(file);
                        // Example: abc.rmc next to abc.rmh gives 2 and is chosen; a lone xyz.rmc
                        // gives 1 and the next older rmc is tried.
                        numCount = fileNames.Where(f => f.Contains(fileNoExt)).Count();
                        if (numCount >= 2) // Assume at least one of the other collection files exists
                        {
                            reportSelectedFile = file;
                            // fileNoExt is rebuilt as folder plus base name so that adding .rmc
                            // below yields the full path again.
                            fileNoExt = Path.GetDirectoryName(reportSelectedFile) + @"\" + Path.GetFileNameWithoutExtension(reportSelectedFile);
                            break;
                        }
                    }
                }

                if (reportSelectedFile != "" && !bgwRmc.IsBusy)
                {
                    LoadReportData(fileNoExt + ".rmc");
                }
            }
        }

        /// <summary>
        /// Starts the rmc decode with the configuration definition table; its completion finds and
        /// starts the rmh and rml decodes. Nothing happens while a decode is running or when the
        /// name lacks .rmc.
        /// </summary>
        private void LoadReportData(string fileName)
        {
            if (!bgwRmc.IsBusy)
            {
                rmcDataReportProcessor = null;

                string file = fileName;
                if (file.Contains(".rmc"))
                {
                    // Parallel process
                    Dictionary<string, RmcDataDefinition> DataTypeDefinitions = def.velralorConfigDataTypeDef;
                    List<object> args = new List<object>();
                    args.Add(file);
                    args.Add(DataTypeDefinitions);
                    bgwRmc.RunWorkerAsync(args);
                }
            }
        }

        /// <summary>
        /// Merges the two decoded files into ViewRmx. Every log (rml) event is kept; history (rmh)
        /// events are added unless a log event has the same start time, and after the fourth such
        /// match the rest of the history is skipped.
        /// </summary>
        private void CombineRmhAndRml()
        {
            // When the history file has no events nothing is merged, and ViewRmx stays as
            // bgwRmx_RunWorkerCompleted last set it.
            DataCollection combinedCopy = new DataCollection();

            // Extract start/end date/times
            DateTime rmlStart = ViewRml.rmx.GetStartDateTime(true);
            DateTime rmlEnd = ViewRml.rmx.GetEndDateTime(true);

            // Remove Overlapping events
            if (ViewRmh.rmx.dataCollection.Count > 0)
            {
                // Take Full log and add in History Events
                combinedCopy.AddRangeToCollection(ViewRml.rmx.dataCollection);

                // Add in RMH accounting for overlap
                int overlap = 0;
                foreach (DataEvent rmhEvent in ViewRmh.rmx.dataCollection)
                {
                   
                    // Example: history events A and B, then C, D, E and F that all match log
                    // events. A and B are added, C to E raise overlap to 3, and F makes it 4 and
                    // ends the loop.
                    if (ViewRml.rmx.dataCollection.Exists(rmlEvent => rmlEvent.startEventDate.Equals(rmhEvent.startEventDate)))
                    {
                        overlap++;
                        if (overlap > 3)
                            break;
                    }
                    else
                    {
                        combinedCopy.AddToCollection(rmhEvent);
                    }
                        
                }

                combinedCopy.OrderCollectionByDate();

                // Check for Erroneous RML events Here
                DataEvent thisRml = combinedCopy.dataCollection.Find(rml => rml.SourceType.Contains("rml"));
                // Only the earliest log event after sorting is checked: if the event just before
                // it ends at the same time, the shorter of the two is removed, and on equal spans
                // the log event goes.
                int rmlIndex = combinedCopy.dataCollection.IndexOf(thisRml);
                if (rmlIndex > 0)
                {
                    DataEvent previousEvent = combinedCopy.dataCollection[rmlIndex - 1];
                    if (thisRml.endEventDate == previousEvent.endEventDate)
                    {
                        if (thisRml.eventTimeSpan > previousEvent.eventTimeSpan)
                        {
                            combinedCopy.RemoveFromCollection(previousEvent);
                        }
                        else
                        {
                            combinedCopy.RemoveFromCollection(thisRml);
                        }
                    }
                }

                ViewRmx = new ViewModelRmx(combinedCopy);
            }
        }
        #endregion

        private void buttonGenerateReport_Click(object sender, EventArgs e)
        {
            GenerateReport();
        }

        /// <summary>
        /// Builds one report from the rows selected in the daily events list on the selected
        /// calendar day. Each row's time is joined to the day and parsed back; the matching events,
        /// sorted by start, form the collection whose fileType picks the rml or rmh processor. The
        /// new report's file name goes to the top of the tree.
        /// </summary>
        private void GenerateReport()
        {
            if (monthCalendarReport.SelectedDates.Count > 0)
            {
                List<string> dateTimeStrings = new List<string>();

                foreach (ListViewItem item in listViewDailyEvents.SelectedItems)
                {
                    // The row's time, e.g. "08:15:30" (Mono's ListViewSubItem.ToString() does not
                    // hold the text, so it is read from Text).
                    string time = item.SubItems[1].Text;
                    // The day is formatted with ToShortDateString and parsed back by TryParse in
                    // the same current culture; a row whose joined text fails to parse is dropped.
                    time = string.Format("{0} {1}", monthCalendarReport.SelectedDates[0].ToShortDateString(), time);
                    dateTimeStrings.Add(time);
                }

                List<DateTime> dateTimes = new List<DateTime>();
                DateTime tempTime = new DateTime();

                foreach (string time in dateTimeStrings)
                {
                    if (DateTime.TryParse(time, out tempTime))
                        dateTimes.Add(tempTime);
                }

                // Create Data Collection for the selected events
                if (dateTimes.Count > 0)
                {
                    try
                    {
                        DataCollection dataCollection = new DataCollection();
                        List<DataEvent> dataEvents = new List<DataEvent>();
                        string eventId = "";
                        // The placeholder text counts as no event ID. An ID with characters from
                        // Path.GetInvalidFileNameChars is rejected, and report generation ends
                        // after its message.
                        if (textBoxEventId.Text != "Set Custom Event ID..." && (textBoxEventId.Text.Trim() != ""))
                        {
                            eventId = textBoxEventId.Text;
                            if (!IsValidFileName(eventId))
                            {
                                MessageBox.Show("Invalid character in Event ID!", "Event ID Error");
                                textBoxEventId.Text = "Set Custom Event ID...";
                                textBoxEventId.ForeColor = Color.DimGray;
                                return;
                            }
                        }

                        for (int y = 0; y < dateTimes.Count; y++)
                        {
                            // FindDataEventDateTime looks each time up in ViewRmx; a time with no
                            // matching event is skipped.
                            var dataEvent = ViewRmx.rmx.FindDataEventDateTime(dateTimes[y]);
                            if (dataEvent != null)
                                dataEvents.Add(dataEvent);
                        }
                        dataEvents.Sort((a, b) => a.startEventDate.CompareTo(b.startEventDate));
                        dataCollection.AddRangeToCollection(dataEvents);
                        dataCollection.ProcessCollection();

                        // TimeDifference from the rmc data is parsed with TimeSpan.Parse. A value
                        // that does not parse ends generation in the catch below, which shows why.
                        TimeSpan correctTime = TimeSpan.Parse(rmcDataReportProcessor.TimeDifference);

                        // Generate Corresponding PDF with Header information
                        switch (dataCollection.fileType)
                        {
                            case "rml":
                                // Each processor gets the selected events, the local-time choice
                                // and the rmc time offset; ViewModelReport also receives the rmc
                                // processor, the event ID and the report folder.
                                RmlDataReportProcessor rmlReportProcessor = new RmlDataReportProcessor(dataCollection, useLocalTime, correctTime);
                                ViewModelReport rmlViewModelReport = new ViewModelReport(rmcDataReportProcessor, rmlReportProcessor, eventId, reportDirectory);

                                // Add item to list box
                                ComboboxItem rmlItem = new ComboboxItem();
                                // The tree shows only the file name; the full path goes into Tag
                                // for opening and deleting.
                                rmlItem.Text = Path.GetFileName(rmlViewModelReport.ReportFileName);
                                rmlItem.Value = rmlViewModelReport.ReportFileName;

                                // Add report to Treeview control
                                TreeNode rmlFileNode = new TreeNode(rmlItem.Text) { Tag = rmlItem.Value }; // Fix issue #37 DFTL-265

                                // Add report to the top of the list
                                treeViewGeneratedReports.Nodes.Insert(0, rmlFileNode);

                                break;
                            case "rmh":
                                RmhDataReportProcessor rmhReportProcessor = new RmhDataReportProcessor(dataCollection, useLocalTime, correctTime);
                                ViewModelReport rmhViewModelReport = new ViewModelReport(rmcDataReportProcessor, rmhReportProcessor, eventId, reportDirectory);

                                // Add item to list box
                                ComboboxItem rmhItem = new ComboboxItem();
                                rmhItem.Text = Path.GetFileName(rmhViewModelReport.ReportFileName);
                                rmhItem.Value = rmhViewModelReport.ReportFileName;

                                // Add report to Treeview control
                                TreeNode rmhFileNode = new TreeNode(rmhItem.Text) { Tag = rmhItem.Value }; // Fix issue #37 DFTL-265

                                // Add report to the top of the list
                                treeViewGeneratedReports.Nodes.Insert(0, rmhFileNode);

                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while building the report, including a TimeDifference that
                        // does not parse or no loaded rmc data, shows its message here.
                        MessageBox.Show(ex.Message, "Report Error");
                    }
                }
            }
        }

        private void buttonSetDeviceName_Click(object sender, EventArgs e)
        {
            SetDeviceName();
        }
        /// <summary>
        /// Asks the unit for its name to check it still answers, then, if the box holds user text,
        /// confirms and sends the new name. A unit that is not Idle 250 ms after the request is
        /// treated as lost and a rescan starts. It always ends by restoring the prompt, taking
        /// focus off the box and toggling the settings panel.
        /// </summary>
        private void SetDeviceName()
        {
            userActionPending = true;
            activeARM.RequestDeviceName();
            Thread.Sleep(250);
            string newDeviceName = "";

            // Both prompt spellings, "Set Device Name...." from the designer and "Set Device Name
            // ...." set here, contain this text, so either counts as no input.
            if (!textBoxUnitNameInput.Text.Contains("Set Device Name"))
            {
                if (activeARM.currentState == typeof(Idle))
                {
                    newDeviceName = textBoxUnitNameInput.Text;
                    DialogResult confirmResult = MessageBox.Show(string.Format("Current Device Name: {0}\r\nRequested Change: {1}\r\nUpdate Name?", activeARM.DeviceName, newDeviceName), "Device Name", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    if (confirmResult == DialogResult.Yes)
                    {
                        activeARM.SetDeviceName(newDeviceName);
                        Thread.Sleep(250);
                        if (activeARM.currentState == typeof(Idle)) // Fixed this fail property set with custom event DFTL-377
                        {
                            ClearUI();
                            Thread.Sleep(250);
                            // forceUpdate makes UpdateGUI rewrite the panel even though the serial
                            // number has not changed, so the new name appears.
                            UpdateGUI(true);
                        }
                        else
                        { MessageBox.Show("Error Setting Device Name!", "Configuration Error"); }
                    }
                }
                else
                {
                    activeARM.connected = false;
                    NoNorleNored();
                    DisableConfigurationPopUp();
                    if (!bgwFindARMs.IsBusy)
                        bgwFindARMs.RunWorkerAsync();
                }
            }
            textBoxUnitNameInput.Text = "Set Device Name ....";
            textBoxUnitNameInput.ForeColor = Color.DimGray;
            // Focus moves to the logo, so the box's Enter handler clears the prompt again only
            // when the user clicks back into it.
            pictureLogo.Focus();
            userActionPending = false;

            // The panel was open for this button to be clicked, so the toggle closes it unless an
            // extract state blocks toggling.
            pictureConfigurationClickHandler();
        }
        /// <summary>
        /// The label sits over comboPorts; clicking it opens the combo's list when the combo is
        /// enabled.
        /// </summary>
        private void lblActiveArmComport_Click(object sender, EventArgs e)
        {
            if (comboPorts.Enabled)
                comboPorts.DroppedDown = true;
        }
        private void buttonTabExtract_Click(object sender, EventArgs e)
        {
            // Request Menu Button Image based on current locale
            buttonTabExtract.Image = NorleNor.Properties.Resources.menuButtonDownloadEnabled;
            buttonTabReport.Image = NorleNor.Properties.Resources.menuButtonRecordsDisabled;

            // Showing the Extract tab also lets DispatcherTick resume automatic connects, which it
            // starts only on this tab.
            tabControl.SelectedTab = tabPageExtract;

            // Turn off report tab configuration panel
            panelReportConfiguration.Visible = false;
        }
        private void buttonTabReport_Click(object sender, EventArgs e)
        {
            // Request Menu Button Image based on current locale
            buttonTabExtract.Image = NorleNor.Properties.Resources.menuButtonDownloadDisabled;
            buttonTabReport.Image = NorleNor.Properties.Resources.menuButtonRecordsEnabled;

            // The manual load button lives in panelReportConfiguration, so it is offered only
            // while the Report tab is shown.
            tabControl.SelectedTab = tabPageReport;

            // Turn on report tab configuration panel
            panelReportConfiguration.Visible = true;
        }
        private void textBoxUnitNameInput_Enter(object sender, EventArgs e)
        {
            // Any text is cleared on entry, prompt or not.
            textBoxUnitNameInput.Text = "";
            textBoxUnitNameInput.ForeColor = Color.Black;
        }
        private void textBoxUnitNameInput_Leave(object sender, EventArgs e)
        {
            // Blank input brings back the grey prompt, which SetDeviceName treats as no input.
            if (textBoxUnitNameInput.Text.Trim() == "")
            {
                // Change textbox to input prompt
                textBoxUnitNameInput.Text = "Set Device Name ....";
                textBoxUnitNameInput.ForeColor = Color.DimGray;
            }
        }
        private void textBoxUnitNameInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The Enter key submits the name just like the OK button.
            if (e.KeyChar == '\r')
            {
                SetDeviceName();
            }
        }
        private void buttonSelectFileSaveRoot_Click(object sender, EventArgs e)
        {
            // Stores the new root, applies it (folders, watcher path, file list), then toggles the
            // settings panel shut.
            AppSettingsHandler();
            SetFileSaveRootDirectory();
            pictureConfigurationClickHandler();
        }
        private void buttonResetFolder_Click(object sender, EventArgs e)
        {
            // Same sequence with the default root of C:\.
            AppSettingsHandler(true);
            SetFileSaveRootDirectory();
            pictureConfigurationClickHandler();
        }

        private void listViewDailyEvents_KeyDown(object sender, KeyEventArgs e)
        {
            // While Ctrl is held MultiSelect is off, so Ctrl+click cannot add rows; any key
            // release turns it back on.
            if (e.KeyCode == Keys.ControlKey && listViewDailyEvents.MultiSelect)
            {
                listViewDailyEvents.MultiSelect = false;
            }
        }
        private void listViewDailyEvents_KeyUp(object sender, KeyEventArgs e)
        {
            if (!listViewDailyEvents.MultiSelect)
            {
                listViewDailyEvents.MultiSelect = true;
            }
        }
        /// <summary>
        /// Refills the events list for the selected day when the shown month changes; with no day
        /// selected it does nothing, and exceptions are ignored.
        /// </summary>
        private void monthCalendarReport_MonthChanged(object sender, Velralor.Calendar.MonthChangedEventArgs e)
        {
            try
            {
                if (monthCalendarReport.SelectedDates.Count > 0)
                {
                    DateTime selectedDate = monthCalendarReport.SelectedDates[0];

                    var tempList = new List<DateTime>();
                    tempList.Add(selectedDate);
                    tempList.Sort((a, b) => a.CompareTo(b));

                    // Using first selected item as reference for update time header
                    UpdateEventsList(selectedDate);
                }
            }
            catch (Exception ex) { }
        }
        private void monthCalendarReport_DaySelected(object sender, Velralor.Calendar.DaySelectedEventArgs e)
        {
            try
            {
                // Days holds the selected days as strings; the first is parsed with the current
                // culture.
                UpdateEventsList(DateTime.Parse(e.Days[0]));
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Asks ViewRmx for the events of the given day and rebuilds the list: a blank first cell
        /// carrying the icon, the start time as HH:mm:ss and the duration text. GenerateReport
        /// later reads the time back from the second cell.
        /// </summary>
        private void UpdateEventsList(DateTime startDate)
        {
            List<DateTime> dts = new List<DateTime>();
            dts.Add(startDate);
            dts.Sort((a, b) => a.CompareTo(b));
            if (ViewRmx != null)
            {
                var results = ViewRmx.GetEvents2Header(dts);

                listViewDailyEvents.Items.Clear();
                foreach (var item in results)
                {
                    DateTime startTime = item.Item1;
                    string timeOnly = startTime.ToString("HH:mm:ss");
                    bool hasHistory = item.Item2;
                    string sourceType = item.Item3;
                    string totalTime = item.Item4;
                    bool isErroneous = item.Item5;
                    string[] row = { " ", timeOnly, totalTime };
                    ListViewItem listViewItem = new ListViewItem(row);
                    // The key is one of the eight registered in CreateCalnoTorImageList.
                    // Source types other than rmh or rml get no image.
                    if (isErroneous)
                    {
                        if (sourceType == "rmh")
                        {
                            if (hasHistory)
                                listViewItem.ImageKey = "historyEnabledError";
                            else
                                listViewItem.ImageKey = "historyDisabledError";
                        }
                        else if (sourceType == "rml")
                        {
                            if (hasHistory)
                                listViewItem.ImageKey = "logEnabledError";
                            else
                                listViewItem.ImageKey = "logDisabledError";
                        }
                    }
                    else
                    {
                        if (sourceType == "rmh")
                        {
                            if (hasHistory)
                                listViewItem.ImageKey = "historyEnabled";
                            else
                                listViewItem.ImageKey = "historyDisabled";
                        }
                        else if (sourceType == "rml")
                        {
                            if (hasHistory)
                                listViewItem.ImageKey = "logEnabled";
                            else
                                listViewItem.ImageKey = "logDisabled";
                        }
                    }

                    listViewDailyEvents.Items.Add(listViewItem);
                }
            }
        }

        /// <summary>
        /// Reads the unit clock, shows how far it is from the PC and, if confirmed, sets it to PC
        /// time. The PC time is taken after the 250 ms wait so both readings are close together.
        /// </summary>
        private void buttonSetDateTime_Click(object sender, EventArgs e)
        {
            userActionPending = true;
            DateTime unitTime = new DateTime();
            activeARM.RequestArmDateTime();
            Thread.Sleep(250);
            var computerTime = DateTime.Now; // Update Computer Time before processing

            if (activeARM.currentState == typeof(Idle))
            {
                // Calculate number of seconds different
                bool result = DateTime.TryParse(activeARM.UnitTime, out unitTime);
                if (result)
                {
                    // ToLocalTime treats a parsed value without zone information as UTC. The
                    // difference is shown as an absolute value with one decimal: a unit 2.34 s
                    // behind shows 2.3 seconds.
                    unitTime = unitTime.ToLocalTime();
                    DialogResult confirmResult = MessageBox.Show(string.Format("Current Device Date/Time: {0}\r\nDifference From Local Time: {1:0.0} seconds\r\nSynchronize to PC time?", unitTime.ToString("yyyy/MM/dd HH:mm:ss"), Math.Abs(computerTime.Subtract(unitTime).TotalSeconds)), "Clock Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    if (confirmResult == DialogResult.Yes)
                    {
                        activeARM.SetArmDateTime();
                        Thread.Sleep(250);
                        // Success is judged by the unit being Idle 250 ms after the set command.
                        if (activeARM.currentState != typeof(Idle))
                        { MessageBox.Show("Error Setting Date/Time", "Configuration Error"); }
                    }
                }
                else
                {
                    // A reply that does not parse is handled like a unit that stopped answering:
                    // panel cleared, settings closed, rescan started.
                    NoNorleNored();
                    DisableConfigurationPopUp();
                    if (!bgwFindARMs.IsBusy)
                        bgwFindARMs.RunWorkerAsync();
                }
            }
            else
            {
                NoNorleNored();
                DisableConfigurationPopUp();
                if (!bgwFindARMs.IsBusy)
                    bgwFindARMs.RunWorkerAsync();
            }


            userActionPending = false;

            pictureConfigurationClickHandler();
        }

        private void comboBoxYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadComboBoxMonth();
        }
        /// <summary>
        /// Fills the month combo with the distinct names of months that have events in the selected
        /// year, in reverse of their first appearance in eventHeaders, and empties the events list.
        /// </summary>
        private void LoadComboBoxMonth()
        {
            comboBoxMonth.Items.Clear();
            listViewDailyEvents.Items.Clear();

            string selectedYear = comboBoxYear.SelectedItem.ToString();
            List<string> filteredMonth = new List<string>();

            // Collect month names of the selected year
            foreach (Tuple<DateTime, bool, bool> dates in eventHeaders.Where(dates => dates.Item1.Year.ToString() == selectedYear))
            {
                // Names use the current culture, matching ParseExact in
                // comboBoxMonth_SelectedIndexChanged and the ToString("MMMM") lookup in
                // bgwRmx_RunWorkerCompleted.
                filteredMonth.Add(dates.Item1.ToString("MMMM", CultureInfo.CurrentCulture));
            }

            comboBoxMonth.Items.AddRange(filteredMonth.Distinct().Reverse().ToArray());
        }
        private void comboBoxMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            listViewDailyEvents.Items.Clear();

            try
            {
                // Moves the calendar to the chosen year and month; a null selection, for example
                // after Items.Clear, throws on ToString and is ignored by the catch.
                monthCalendarReport.ActiveMonth.Year = int.Parse(comboBoxYear.SelectedItem.ToString());
                monthCalendarReport.ActiveMonth.Month = DateTime.ParseExact(comboBoxMonth.SelectedItem.ToString(), "MMMM", CultureInfo.CurrentCulture).Month;
            }
            catch (Exception ex)
            {
            }
        }

        private void textBoxEventId_Leave(object sender, EventArgs e)
        {
            // A blank box goes back to the grey prompt, which GenerateReport treats as no event
            // ID.
            if (textBoxEventId.Text.Trim() == "")
            {
                textBoxEventId.ForeColor = Color.DimGray;
                textBoxEventId.Text = "Set Custom Event ID...";
            }
        }

        private void textBoxEventId_Enter(object sender, EventArgs e)
        {
            textBoxEventId.ForeColor = Color.Black;
            // The prompt is cleared on entry, but text the user typed earlier is kept.
            if (textBoxEventId.Text == "Set Custom Event ID..." || (textBoxEventId.Text.Trim() == ""))
            {
                textBoxEventId.Text = "";
            }
        }

        /// <summary>
        /// The flag is read when a report is generated, so changing it needs no reload of decoded
        /// data.
        /// </summary>
        private void checkBoxConvertToLocal_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxConvertToLocal.Checked)
            { useLocalTime = true; }
            else
            { useLocalTime = false; }
        }

        /// <summary>
        /// Keeping a day selected guarantees that SelectedDates[0] exists for MonthChanged and
        /// GenerateReport.
        /// </summary>
        private void monthCalendarReport_BeforeDayDeselected(object sender, Velralor.Calendar.DayStateChangedEventArgs e)
        {
            // Don't allow deselection date in calendar view
            e.Cancel = true;
        }

        /// <summary>
        /// Resizing is cancelled and the current width kept, so the icon, time and duration columns
        /// stay at their designer widths.
        /// </summary>
        private void listViewDailyEvents_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            e.Cancel = true;
            e.NewWidth = listViewDailyEvents.Columns[e.ColumnIndex].Width;
        }

        /// <summary>
        /// Lets the user pick any rmc file, starting in the selected unit's folder, then clears and
        /// reloads the report views from it. The settings panel is toggled shut whether or not a
        /// file was chosen.
        /// </summary>
        private void buttonReportManual_Click(object sender, EventArgs e)
        {
            string selectedFile;
            OpenFileDialog fileDialog = new OpenFileDialog();
            string startPath = string.Format(@"{0}\{1}", workingDirectory, comboReportArmSn.SelectedItem.ToString());
            fileDialog.Filter = "ARM configuration files (*.rmc) |*.rmc";
            fileDialog.InitialDirectory = Path.GetFullPath(startPath); ;
            DialogResult fileResult = fileDialog.ShowDialog();
            if (fileResult == DialogResult.OK)
            {
                selectedFile = fileDialog.FileName;

                ClearReportGUI();
                LoadReportGUI(true, selectedFile);
            }

            pictureConfigurationClickHandler();
        }

        private void pictureConfigurationSettings_Click(object sender, EventArgs e)
        {
            // Toggle Config Dialog for Report or Extract
            pictureConfigurationClickHandler();
        }
        /// <summary>
        /// Toggles the settings panel and the dim covers over both tabs; while an extract or
        /// configuration state is active, clicks are ignored.
        /// </summary>
        private void pictureConfigurationClickHandler()
        {
            if (!ExtractInProgressCheck)
            {
                bool newState = !panelConfiguration.Visible;

                panelConfiguration.Visible = newState;

                if (newState)
                {
                    // Update UI to reflect configuration settings
                    pictureConfigurationSettings.Image = NorleNor.Properties.Resources.menuButtonConfigEnabled;

                    // Darken Extract page
                    pictureBoxDarkenExtract.Visible = true;
                    pictureBoxDarkenExtract.SizeMode = PictureBoxSizeMode.AutoSize;
                    // Covers are centered with integer division: on the 701 x 541 tab page a 114 x
                    // 95 cover lands at (350 - 57, 270 - 47) = (293, 223).
                    pictureBoxDarkenExtract.Location = new Point((tabPageExtract.Width / 2) - (pictureBoxDarkenExtract.Width / 2), (tabPageExtract.Height / 2) - (pictureBoxDarkenExtract.Height / 2));

                    // Darken Report page
                    pictureBoxDarkenReport.Visible = true;
                    pictureBoxDarkenReport.SizeMode = PictureBoxSizeMode.AutoSize;
                    pictureBoxDarkenReport.Location = new Point((tabPageReport.Width / 2) - (pictureBoxDarkenReport.Width / 2), (tabPageReport.Height / 2) - (pictureBoxDarkenReport.Height / 2));
                }
                else
                {
                    pictureConfigurationSettings.Image = NorleNor.Properties.Resources.menuButtonConfigDisabled;
                    pictureBoxDarkenExtract.Visible = false;
                    pictureBoxDarkenReport.Visible = false;
                }
            }
        }

        private void pictureBoxGeneratePDF_Click(object sender, EventArgs e)
        {
            GenerateReport();
        }

        /// <summary>
        /// Clicking either cover closes the settings panel and resets the button image, without the
        /// extract-state check the toggle uses.
        /// </summary>
        private void pictureBoxDarken_Click(object sender, EventArgs e)
        {
            panelConfiguration.Visible = false;
            pictureConfigurationSettings.Image = NorleNor.Properties.Resources.menuButtonConfigDisabled;
            pictureBoxDarkenExtract.Visible = false;
            pictureBoxDarkenReport.Visible = false;
        }

        // Makes configuration panel invisible
        private void DisableConfigurationPopUp()
        {
            // Hides the panel and both covers; the settings button image is left as it is.
            panelConfiguration.Visible = false;
            pictureBoxDarkenExtract.Visible = false;
            pictureBoxDarkenReport.Visible = false;
        }

        /// <summary>
        /// Moving focus to the logo keeps the caret out of the read-only info box.
        /// </summary>
        private void txtAdditionalInfo_Enter(object sender, EventArgs e)
        {
            pictureLogo.Focus();
        }

        private void buttonConfigurationSettings_Click(object sender, EventArgs e)
        {
            // Toggle state
            bool newState = !panelConfiguration.Visible;
            panelConfiguration.Visible = newState;
        }

        /// <summary>
        /// Deletes the files of all checked report nodes. Checked nodes are collected first because
        /// removing from Nodes while enumerating it would break the loop. A node is removed even
        /// when its file was already gone; nodes whose delete throws stay and are listed in one
        /// message.
        /// </summary>
        private void buttonDeleteReports_Click(object sender, EventArgs e)
        {
            List<TreeNode> selectedNodes = new List<TreeNode>();
            List<string> failedDelete = new List<string>();

            // Collect list of selected reports
            foreach (TreeNode node in treeViewGeneratedReports.Nodes)
            {
                if (node.Checked)
                {
                    selectedNodes.Add(node);
                }
            }

            foreach (TreeNode node in selectedNodes)
            {
                string filePath = Path.GetFullPath(node.Tag.ToString());
                try
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    treeViewGeneratedReports.Nodes.Remove(node);
                    treeViewGeneratedReports.Refresh();
                }
                catch (Exception ex)
                {
                    failedDelete.Add(filePath);
                }
            }

            // Collect List of reports that failed to delete
            string errorStr = "";
            foreach (string str in failedDelete)
            {
                errorStr += str + "\r\n";
            }

            // Remove Failed to delete files and prompt User - Associated item may be open
            if (errorStr != "")
            {
                MessageBox.Show("Failed To Delete Following: \r\n" + errorStr);
            }
            else
            {
                // Unchecking Select All fires its CheckedChanged handler, which unchecks any
                // remaining nodes.
                checkAllSessionReport.Checked = false;
            }
        }
        /// <summary>
        /// Shows the report file: on Windows Explorer opens with the file highlighted, on Mono its
        /// folder is opened. A missing file is reported and its node removed.
        /// </summary>
        private void treeViewGeneratedReports_DoubleClick(object sender, EventArgs e)
        {
            // Open file location of item
            string filepath = treeViewGeneratedReports.SelectedNode.Tag.ToString();
            TreeNode selectedNode = treeViewGeneratedReports.SelectedNode;

            if (File.Exists(filepath))
            {
                try
                {
                    string directoryPath = Path.GetDirectoryName(filepath);
                    string fileNameRelative = Path.GetFileName(filepath);
                    // "/select," opens Explorer with the report file highlighted. Mono would split
                    // that command line and strip its backslashes, so there the folder is opened.
                    if (Type.GetType("Mono.Runtime") != null)
                        Program.OpenWithShell(directoryPath);
                    else
                        System.Diagnostics.Process.Start("explorer.exe", "/select, " + filepath);
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                MessageBox.Show(string.Format("File Not Found!\r\n\r\n{0}", filepath), "Error");
                try
                {
                    treeViewGeneratedReports.Nodes.Remove(selectedNode);
                    treeViewGeneratedReports.Refresh();
                }
                catch (Exception ex)
                {

                }
            }
        }

        private void checkAllSessionReport_CheckedChanged(object sender, EventArgs e)
        {
            CheckAllSessionReportsHandler(true);
        }
        /// <summary>
        /// Applies the Select All state to every report node and its children.
        /// </summary>
        private void CheckAllSessionReportsHandler(bool handleLogic = true)
        {
            if (handleLogic)
            {
                if (checkAllSessionReport.Checked)
                {
                    CheckAllNodes(treeViewGeneratedReports.Nodes);
                }
                else
                {
                    UncheckAllNodes(treeViewGeneratedReports.Nodes);
                }
            }
        }

        public void CheckAllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                node.Checked = true;
                CheckChildren(node, true);
            }
        }
        public void UncheckAllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                node.Checked = false;
                CheckChildren(node, false);
            }
        }
        /// <summary>
        /// Recursion covers any depth; GenerateReport adds only top-level nodes, so report nodes
        /// have no children to visit.
        /// </summary>
        private void CheckChildren(TreeNode rootNode, bool isChecked)
        {
            foreach (TreeNode node in rootNode.Nodes)
            {
                CheckChildren(node, isChecked);
                node.Checked = isChecked;
            }
        }

        private void buttonGeneratePdfReport_Click(object sender, EventArgs e)
        {
            GenerateReport();
        }

        /// <summary>
        /// The button does nothing unless a unit is connected.
        /// </summary>
        private void buttonDownload_Click(object sender, EventArgs e)
        {
            if (activeARM.connected)
            {
                ExtractDataFromArm();
            }
        }

        ///////////// Copied Borrowed Funtions ////////////////

        private bool IsValidFileName(string fileName)
        {
            // False for null, empty, or any character from Path.GetInvalidFileNameChars; for
            // example "Run 7" passes and "Run/7" fails.
            bool valid = (!string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0);
            if (valid)
                return true;
            else
                return false;
        }

        // Developer defined types
        public class ComboboxItem
        {
            /// <summary>
            /// Pairs display text with a value; ToString returns Text, which is what the ListBox
            /// shows. The file list stores the full path in both.
            /// </summary>
            public string Text { get; set; }
            public object Value { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }

    }
}
