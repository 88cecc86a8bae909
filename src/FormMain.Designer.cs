namespace NorleNor
{
    partial class FormMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.downloadProgressBar = new System.Windows.Forms.ProgressBar();
            this.chkConfig = new System.Windows.Forms.CheckBox();
            this.chkLog = new System.Windows.Forms.CheckBox();
            this.chkHistory = new System.Windows.Forms.CheckBox();
            this.lblBatteryExpValue = new System.Windows.Forms.Label();
            this.lblBatteryChargeValue = new System.Windows.Forms.Label();
            this.lblBatterySNValue = new System.Windows.Forms.Label();
            this.lblMaintTimeValue = new System.Windows.Forms.Label();
            this.lblUnitSNValue = new System.Windows.Forms.Label();
            this.pictureLogo = new System.Windows.Forms.PictureBox();
            this.lblAppName = new System.Windows.Forms.Label();
            this.pictureUSB = new System.Windows.Forms.PictureBox();
            this.picturePower = new System.Windows.Forms.PictureBox();
            this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
            this.listARMFiles = new System.Windows.Forms.ListBox();
            this.pictureTitle = new System.Windows.Forms.PictureBox();
            this.pictureRefresh = new System.Windows.Forms.PictureBox();
            this.txtAdditionalInfo = new System.Windows.Forms.TextBox();
            this.comboPorts = new System.Windows.Forms.ComboBox();
            this.pictureHelp = new System.Windows.Forms.PictureBox();
            this.pictureExplorer = new System.Windows.Forms.PictureBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageExtract = new System.Windows.Forms.TabPage();
            this.pictureBoxDarkenExtract = new System.Windows.Forms.PictureBox();
            this.lblActiveArmComport = new System.Windows.Forms.Label();
            this.overallProgressBar = new System.Windows.Forms.ProgressBar();
            this.buttonDownload = new System.Windows.Forms.Button();
            this.tabPageReport = new System.Windows.Forms.TabPage();
            this.pictureBoxDarkenReport = new System.Windows.Forms.PictureBox();
            this.buttonGeneratePdfReport = new System.Windows.Forms.Button();
            this.buttonDeleteReports = new System.Windows.Forms.Button();
            this.pictureBoxReportArmComboLabel = new System.Windows.Forms.PictureBox();
            this.checkBoxConvertToLocal = new System.Windows.Forms.CheckBox();
            this.panelCalendar = new System.Windows.Forms.Panel();
            this.comboBoxYear = new System.Windows.Forms.ComboBox();
            this.comboBoxMonth = new System.Windows.Forms.ComboBox();
            this.monthCalendarReport = new Velralor.Calendar.MonthCalendar();
            this.comboReportArmSn = new System.Windows.Forms.ComboBox();
            this.listViewDailyEvents = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.textBoxEventId = new System.Windows.Forms.TextBox();
            this.treeViewGeneratedReports = new System.Windows.Forms.TreeView();
            this.checkAllSessionReport = new System.Windows.Forms.CheckBox();
            this.checkBoxRmhOnly = new System.Windows.Forms.CheckBox();
            this.panelConfiguration = new System.Windows.Forms.FlowLayoutPanel();
            this.panelSetArmConfiguration = new System.Windows.Forms.Panel();
            this.buttonSetDateTime = new System.Windows.Forms.Button();
            this.buttonSetDeviceName = new System.Windows.Forms.Button();
            this.textBoxUnitNameInput = new System.Windows.Forms.TextBox();
            this.panelNorleNorConfiguration = new System.Windows.Forms.Panel();
            this.buttonResetFolder = new System.Windows.Forms.Button();
            this.buttonSelectFileSaveRoot = new System.Windows.Forms.Button();
            this.panelReportConfiguration = new System.Windows.Forms.Panel();
            this.buttonReportManual = new System.Windows.Forms.Button();
            this.lblUdid = new System.Windows.Forms.Label();
            this.flowLayoutControls = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonTabExtract = new System.Windows.Forms.PictureBox();
            this.buttonTabReport = new System.Windows.Forms.PictureBox();
            this.panelConfigurationControls = new System.Windows.Forms.Panel();
            this.pictureConfigurationSettings = new System.Windows.Forms.PictureBox();
            this.betaLabel = new System.Windows.Forms.Label();
            this.pictureTabSeperator = new System.Windows.Forms.PictureBox();
            this.lblAppTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureUSB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picturePower)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureRefresh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureHelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureExplorer)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabPageExtract.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDarkenExtract)).BeginInit();
            this.tabPageReport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDarkenReport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxReportArmComboLabel)).BeginInit();
            this.panelCalendar.SuspendLayout();
            this.panelConfiguration.SuspendLayout();
            this.panelSetArmConfiguration.SuspendLayout();
            this.panelNorleNorConfiguration.SuspendLayout();
            this.panelReportConfiguration.SuspendLayout();
            this.flowLayoutControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.buttonTabExtract)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonTabReport)).BeginInit();
            this.panelConfigurationControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureConfigurationSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTabSeperator)).BeginInit();
            this.SuspendLayout();
            // 
            // downloadProgressBar
            // 
            this.downloadProgressBar.BackColor = System.Drawing.Color.LightSteelBlue;
            this.downloadProgressBar.Location = new System.Drawing.Point(201, 400);
            this.downloadProgressBar.Name = "downloadProgressBar";
            this.downloadProgressBar.Size = new System.Drawing.Size(461, 19);
            this.downloadProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.downloadProgressBar.TabIndex = 3;
            // 
            // chkConfig
            // 
            this.chkConfig.AutoSize = true;
            this.chkConfig.BackColor = System.Drawing.Color.Transparent;
            this.chkConfig.Checked = true;
            this.chkConfig.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkConfig.Enabled = false;
            this.chkConfig.Location = new System.Drawing.Point(92, 407);
            this.chkConfig.Name = "chkConfig";
            this.chkConfig.Size = new System.Drawing.Size(15, 14);
            this.chkConfig.TabIndex = 5;
            this.chkConfig.UseVisualStyleBackColor = false;
            // 
            // chkLog
            // 
            this.chkLog.AutoSize = true;
            this.chkLog.BackColor = System.Drawing.Color.Transparent;
            this.chkLog.Location = new System.Drawing.Point(92, 453);
            this.chkLog.Name = "chkLog";
            this.chkLog.Size = new System.Drawing.Size(15, 14);
            this.chkLog.TabIndex = 6;
            this.chkLog.UseVisualStyleBackColor = false;
            // 
            // chkHistory
            // 
            this.chkHistory.AutoSize = true;
            this.chkHistory.BackColor = System.Drawing.Color.Transparent;
            this.chkHistory.Location = new System.Drawing.Point(92, 500);
            this.chkHistory.Name = "chkHistory";
            this.chkHistory.Size = new System.Drawing.Size(15, 14);
            this.chkHistory.TabIndex = 7;
            this.chkHistory.UseVisualStyleBackColor = false;
            // 
            // lblBatteryExpValue
            // 
            this.lblBatteryExpValue.BackColor = System.Drawing.Color.White;
            this.lblBatteryExpValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblBatteryExpValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblBatteryExpValue.Location = new System.Drawing.Point(435, 318);
            this.lblBatteryExpValue.Name = "lblBatteryExpValue";
            this.lblBatteryExpValue.Size = new System.Drawing.Size(195, 20);
            this.lblBatteryExpValue.TabIndex = 9;
            // 
            // lblBatteryChargeValue
            // 
            this.lblBatteryChargeValue.BackColor = System.Drawing.Color.White;
            this.lblBatteryChargeValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblBatteryChargeValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblBatteryChargeValue.Location = new System.Drawing.Point(435, 285);
            this.lblBatteryChargeValue.Name = "lblBatteryChargeValue";
            this.lblBatteryChargeValue.Size = new System.Drawing.Size(195, 20);
            this.lblBatteryChargeValue.TabIndex = 8;
            // 
            // lblBatterySNValue
            // 
            this.lblBatterySNValue.BackColor = System.Drawing.Color.White;
            this.lblBatterySNValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblBatterySNValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblBatterySNValue.Location = new System.Drawing.Point(435, 252);
            this.lblBatterySNValue.Name = "lblBatterySNValue";
            this.lblBatterySNValue.Size = new System.Drawing.Size(195, 20);
            this.lblBatterySNValue.TabIndex = 7;
            // 
            // lblMaintTimeValue
            // 
            this.lblMaintTimeValue.BackColor = System.Drawing.Color.White;
            this.lblMaintTimeValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblMaintTimeValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblMaintTimeValue.Location = new System.Drawing.Point(435, 159);
            this.lblMaintTimeValue.Name = "lblMaintTimeValue";
            this.lblMaintTimeValue.Size = new System.Drawing.Size(195, 20);
            this.lblMaintTimeValue.TabIndex = 6;
            // 
            // lblUnitSNValue
            // 
            this.lblUnitSNValue.BackColor = System.Drawing.Color.White;
            this.lblUnitSNValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblUnitSNValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblUnitSNValue.Location = new System.Drawing.Point(435, 130);
            this.lblUnitSNValue.Name = "lblUnitSNValue";
            this.lblUnitSNValue.Size = new System.Drawing.Size(195, 20);
            this.lblUnitSNValue.TabIndex = 5;
            // 
            // pictureLogo
            // 
            this.pictureLogo.BackColor = System.Drawing.Color.Transparent;
            this.pictureLogo.Image = global::NorleNor.Properties.Resources.NorleNorLogo;
            this.pictureLogo.InitialImage = null;
            this.pictureLogo.Location = new System.Drawing.Point(0, 1);
            this.pictureLogo.Name = "pictureLogo";
            this.pictureLogo.Size = new System.Drawing.Size(342, 73);
            this.pictureLogo.TabIndex = 11;
            this.pictureLogo.TabStop = false;
            // 
            // lblAppName
            // 
            this.lblAppName.BackColor = System.Drawing.Color.White;
            this.lblAppName.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblAppName.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblAppName.Location = new System.Drawing.Point(424, 43);
            this.lblAppName.Name = "lblAppName";
            this.lblAppName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAppName.Size = new System.Drawing.Size(282, 18);
            this.lblAppName.TabIndex = 12;
            this.lblAppName.Text = "<app version>";
            this.lblAppName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pictureUSB
            // 
            this.pictureUSB.BackColor = System.Drawing.Color.Transparent;
            this.pictureUSB.Location = new System.Drawing.Point(373, 73);
            this.pictureUSB.Name = "pictureUSB";
            this.pictureUSB.Size = new System.Drawing.Size(40, 38);
            this.pictureUSB.TabIndex = 14;
            this.pictureUSB.TabStop = false;
            // 
            // picturePower
            // 
            this.picturePower.BackColor = System.Drawing.Color.Transparent;
            this.picturePower.Location = new System.Drawing.Point(459, 73);
            this.picturePower.Name = "picturePower";
            this.picturePower.Size = new System.Drawing.Size(43, 37);
            this.picturePower.TabIndex = 15;
            this.picturePower.TabStop = false;
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.EnableRaisingEvents = true;
            this.fileSystemWatcher1.IncludeSubdirectories = true;
            this.fileSystemWatcher1.SynchronizingObject = this;
            this.fileSystemWatcher1.Changed += new System.IO.FileSystemEventHandler(this.fileSystemWatcher1_Changed);
            // 
            // listARMFiles
            // 
            this.listARMFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.listARMFiles.FormattingEnabled = true;
            this.listARMFiles.Location = new System.Drawing.Point(201, 423);
            this.listARMFiles.Name = "listARMFiles";
            this.listARMFiles.Size = new System.Drawing.Size(461, 95);
            this.listARMFiles.TabIndex = 24;
            this.listARMFiles.DoubleClick += new System.EventHandler(this.listARMFiles_DoubleClick);
            // 
            // pictureTitle
            // 
            this.pictureTitle.BackColor = System.Drawing.Color.Transparent;
            this.pictureTitle.Location = new System.Drawing.Point(500, 11);
            this.pictureTitle.Name = "pictureTitle";
            this.pictureTitle.Size = new System.Drawing.Size(207, 35);
            this.pictureTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureTitle.TabIndex = 27;
            this.pictureTitle.TabStop = false;
            // 
            // pictureRefresh
            // 
            this.pictureRefresh.BackColor = System.Drawing.Color.Transparent;
            this.pictureRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureRefresh.Image = global::NorleNor.Properties.Resources.NorleNorRefresh;
            this.pictureRefresh.InitialImage = null;
            this.pictureRefresh.Location = new System.Drawing.Point(610, 33);
            this.pictureRefresh.Name = "pictureRefresh";
            this.pictureRefresh.Size = new System.Drawing.Size(52, 51);
            this.pictureRefresh.TabIndex = 28;
            this.pictureRefresh.TabStop = false;
            this.pictureRefresh.Click += new System.EventHandler(this.pictureRefresh_Click);
            // 
            // txtAdditionalInfo
            // 
            this.txtAdditionalInfo.AcceptsReturn = true;
            this.txtAdditionalInfo.BackColor = System.Drawing.Color.White;
            this.txtAdditionalInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtAdditionalInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtAdditionalInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.txtAdditionalInfo.Location = new System.Drawing.Point(435, 188);
            this.txtAdditionalInfo.Multiline = true;
            this.txtAdditionalInfo.Name = "txtAdditionalInfo";
            this.txtAdditionalInfo.ReadOnly = true;
            this.txtAdditionalInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAdditionalInfo.Size = new System.Drawing.Size(212, 38);
            this.txtAdditionalInfo.TabIndex = 31;
            this.txtAdditionalInfo.Enter += new System.EventHandler(this.txtAdditionalInfo_Enter);
            // 
            // comboPorts
            // 
            this.comboPorts.BackColor = System.Drawing.SystemColors.Control;
            this.comboPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPorts.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.comboPorts.FormattingEnabled = true;
            this.comboPorts.Location = new System.Drawing.Point(509, 84);
            this.comboPorts.Name = "comboPorts";
            this.comboPorts.Size = new System.Drawing.Size(75, 24);
            this.comboPorts.TabIndex = 32;
            this.comboPorts.SelectionChangeCommitted += new System.EventHandler(this.comboPorts_SelectionChangeCommitted);
            this.comboPorts.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.No_MouseWheel);
            // 
            // pictureHelp
            // 
            this.pictureHelp.BackColor = System.Drawing.Color.Transparent;
            this.pictureHelp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureHelp.Image = global::NorleNor.Properties.Resources.menuButtonInformation;
            this.pictureHelp.InitialImage = null;
            this.pictureHelp.Location = new System.Drawing.Point(468, 0);
            this.pictureHelp.Name = "pictureHelp";
            this.pictureHelp.Size = new System.Drawing.Size(30, 30);
            this.pictureHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureHelp.TabIndex = 33;
            this.pictureHelp.TabStop = false;
            this.pictureHelp.Click += new System.EventHandler(this.pictureHelp_Click);
            // 
            // pictureExplorer
            // 
            this.pictureExplorer.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureExplorer.Image = global::NorleNor.Properties.Resources.NorleNorExplorer;
            this.pictureExplorer.Location = new System.Drawing.Point(30, 460);
            this.pictureExplorer.Name = "pictureExplorer";
            this.pictureExplorer.Size = new System.Drawing.Size(32, 32);
            this.pictureExplorer.TabStop = false;
            this.pictureExplorer.Click += new System.EventHandler(this.pictureExplorer_Click);
            // 
            // btnExit
            // 
            this.btnExit.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.btnExit.ForeColor = System.Drawing.Color.Black;
            this.btnExit.Location = new System.Drawing.Point(400, 3);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(60, 24);
            this.btnExit.Text = "Exit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // tabControl
            // 
            this.tabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControl.Controls.Add(this.tabPageExtract);
            this.tabControl.Controls.Add(this.tabPageReport);
            this.tabControl.Cursor = System.Windows.Forms.Cursors.Default;
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl.HotTrack = true;
            this.tabControl.ItemSize = new System.Drawing.Size(0, 1);
            this.tabControl.Location = new System.Drawing.Point(0, 111);
            this.tabControl.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl.Multiline = true;
            this.tabControl.Name = "tabControl";
            this.tabControl.Padding = new System.Drawing.Point(0, 0);
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(709, 550);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl.TabIndex = 37;
            this.tabControl.TabStop = false;
            // 
            // tabPageExtract
            // 
            this.tabPageExtract.BackColor = System.Drawing.Color.Transparent;
            this.tabPageExtract.BackgroundImage = global::NorleNor.Properties.Resources.backgroundExtractTab;
            this.tabPageExtract.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tabPageExtract.Controls.Add(this.pictureBoxDarkenExtract);
            this.tabPageExtract.Controls.Add(this.lblActiveArmComport);
            this.tabPageExtract.Controls.Add(this.listARMFiles);
            this.tabPageExtract.Controls.Add(this.pictureExplorer);
            this.tabPageExtract.Controls.Add(this.comboPorts);
            this.tabPageExtract.Controls.Add(this.downloadProgressBar);
            this.tabPageExtract.Controls.Add(this.chkConfig);
            this.tabPageExtract.Controls.Add(this.txtAdditionalInfo);
            this.tabPageExtract.Controls.Add(this.pictureRefresh);
            this.tabPageExtract.Controls.Add(this.lblBatteryExpValue);
            this.tabPageExtract.Controls.Add(this.picturePower);
            this.tabPageExtract.Controls.Add(this.chkLog);
            this.tabPageExtract.Controls.Add(this.pictureUSB);
            this.tabPageExtract.Controls.Add(this.chkHistory);
            this.tabPageExtract.Controls.Add(this.lblMaintTimeValue);
            this.tabPageExtract.Controls.Add(this.lblBatteryChargeValue);
            this.tabPageExtract.Controls.Add(this.lblBatterySNValue);
            this.tabPageExtract.Controls.Add(this.lblUnitSNValue);
            this.tabPageExtract.Controls.Add(this.overallProgressBar);
            this.tabPageExtract.Controls.Add(this.buttonDownload);
            this.tabPageExtract.Cursor = System.Windows.Forms.Cursors.Default;
            this.tabPageExtract.Location = new System.Drawing.Point(4, 5);
            this.tabPageExtract.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageExtract.Name = "tabPageExtract";
            this.tabPageExtract.Size = new System.Drawing.Size(701, 541);
            this.tabPageExtract.TabIndex = 0;
            // 
            // pictureBoxDarkenExtract
            // 
            this.pictureBoxDarkenExtract.Image = global::NorleNor.Properties.Resources.backgroundDim;
            this.pictureBoxDarkenExtract.Location = new System.Drawing.Point(15, 27);
            this.pictureBoxDarkenExtract.Name = "pictureBoxDarkenExtract";
            this.pictureBoxDarkenExtract.Size = new System.Drawing.Size(114, 95);
            this.pictureBoxDarkenExtract.TabIndex = 47;
            this.pictureBoxDarkenExtract.TabStop = false;
            this.pictureBoxDarkenExtract.Visible = false;
            this.pictureBoxDarkenExtract.Click += new System.EventHandler(this.pictureBoxDarken_Click);
            // 
            // lblActiveArmComport
            // 
            this.lblActiveArmComport.BackColor = System.Drawing.SystemColors.Control;
            this.lblActiveArmComport.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblActiveArmComport.Location = new System.Drawing.Point(509, 85);
            this.lblActiveArmComport.Name = "lblActiveArmComport";
            this.lblActiveArmComport.Size = new System.Drawing.Size(55, 22);
            this.lblActiveArmComport.TabIndex = 36;
            this.lblActiveArmComport.Text = "-----";
            this.lblActiveArmComport.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblActiveArmComport.Click += new System.EventHandler(this.lblActiveArmComport_Click);
            // 
            // overallProgressBar
            // 
            this.overallProgressBar.BackColor = System.Drawing.Color.LightSteelBlue;
            this.overallProgressBar.Location = new System.Drawing.Point(201, 386);
            this.overallProgressBar.Name = "overallProgressBar";
            this.overallProgressBar.Size = new System.Drawing.Size(461, 10);
            this.overallProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.overallProgressBar.TabIndex = 38;
            // 
            // buttonDownload
            // 
            this.buttonDownload.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(204)))), ((int)(((byte)(224)))));
            this.buttonDownload.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.buttonDownload.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonDownload.FlatAppearance.BorderSize = 0;
            this.buttonDownload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDownload.Image = global::NorleNor.Properties.Resources.NorleNorDownloadDisabled;
            this.buttonDownload.Location = new System.Drawing.Point(123, 447);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(71, 71);
            this.buttonDownload.TabIndex = 60;
            this.buttonDownload.UseVisualStyleBackColor = false;
            this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
            // 
            // tabPageReport
            // 
            this.tabPageReport.BackColor = System.Drawing.Color.Transparent;
            this.tabPageReport.BackgroundImage = global::NorleNor.Properties.Resources.backgroundReportTab;
            this.tabPageReport.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tabPageReport.Controls.Add(this.pictureBoxDarkenReport);
            this.tabPageReport.Controls.Add(this.buttonGeneratePdfReport);
            this.tabPageReport.Controls.Add(this.buttonDeleteReports);
            this.tabPageReport.Controls.Add(this.pictureBoxReportArmComboLabel);
            this.tabPageReport.Controls.Add(this.checkBoxConvertToLocal);
            this.tabPageReport.Controls.Add(this.panelCalendar);
            this.tabPageReport.Controls.Add(this.monthCalendarReport);
            this.tabPageReport.Controls.Add(this.comboReportArmSn);
            this.tabPageReport.Controls.Add(this.listViewDailyEvents);
            this.tabPageReport.Controls.Add(this.textBoxEventId);
            this.tabPageReport.Controls.Add(this.treeViewGeneratedReports);
            this.tabPageReport.Controls.Add(this.checkAllSessionReport);
            this.tabPageReport.Cursor = System.Windows.Forms.Cursors.Default;
            this.tabPageReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPageReport.Location = new System.Drawing.Point(4, 5);
            this.tabPageReport.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageReport.Name = "tabPageReport";
            this.tabPageReport.Size = new System.Drawing.Size(701, 541);
            this.tabPageReport.TabIndex = 1;
            // 
            // pictureBoxDarkenReport
            // 
            this.pictureBoxDarkenReport.Image = global::NorleNor.Properties.Resources.backgroundDim;
            this.pictureBoxDarkenReport.Location = new System.Drawing.Point(241, 5);
            this.pictureBoxDarkenReport.Name = "pictureBoxDarkenReport";
            this.pictureBoxDarkenReport.Size = new System.Drawing.Size(114, 95);
            this.pictureBoxDarkenReport.TabIndex = 53;
            this.pictureBoxDarkenReport.TabStop = false;
            this.pictureBoxDarkenReport.Visible = false;
            this.pictureBoxDarkenReport.Click += new System.EventHandler(this.pictureBoxDarken_Click);
            // 
            // buttonGeneratePdfReport
            // 
            this.buttonGeneratePdfReport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(204)))), ((int)(((byte)(224)))));
            this.buttonGeneratePdfReport.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.buttonGeneratePdfReport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonGeneratePdfReport.FlatAppearance.BorderSize = 0;
            this.buttonGeneratePdfReport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonGeneratePdfReport.Image = global::NorleNor.Properties.Resources.buttonGenerateReport;
            this.buttonGeneratePdfReport.Location = new System.Drawing.Point(583, 440);
            this.buttonGeneratePdfReport.Name = "buttonGeneratePdfReport";
            this.buttonGeneratePdfReport.Size = new System.Drawing.Size(71, 71);
            this.buttonGeneratePdfReport.TabIndex = 59;
            this.buttonGeneratePdfReport.UseVisualStyleBackColor = false;
            this.buttonGeneratePdfReport.Click += new System.EventHandler(this.buttonGeneratePdfReport_Click);
            // 
            // buttonDeleteReports
            // 
            this.buttonDeleteReports.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(204)))), ((int)(((byte)(224)))));
            this.buttonDeleteReports.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.buttonDeleteReports.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonDeleteReports.FlatAppearance.BorderSize = 0;
            this.buttonDeleteReports.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonDeleteReports.Image = global::NorleNor.Properties.Resources.buttonTrash;
            this.buttonDeleteReports.Location = new System.Drawing.Point(339, 481);
            this.buttonDeleteReports.Name = "buttonDeleteReports";
            this.buttonDeleteReports.Size = new System.Drawing.Size(33, 30);
            this.buttonDeleteReports.TabIndex = 55;
            this.buttonDeleteReports.UseVisualStyleBackColor = false;
            this.buttonDeleteReports.Click += new System.EventHandler(this.buttonDeleteReports_Click);
            // 
            // pictureBoxReportArmComboLabel
            // 
            this.pictureBoxReportArmComboLabel.Image = global::NorleNor.Properties.Resources.reportSerialNumberLogo;
            this.pictureBoxReportArmComboLabel.Location = new System.Drawing.Point(58, 50);
            this.pictureBoxReportArmComboLabel.Name = "pictureBoxReportArmComboLabel";
            this.pictureBoxReportArmComboLabel.Size = new System.Drawing.Size(34, 17);
            this.pictureBoxReportArmComboLabel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxReportArmComboLabel.TabIndex = 52;
            this.pictureBoxReportArmComboLabel.TabStop = false;
            // 
            // checkBoxConvertToLocal
            // 
            this.checkBoxConvertToLocal.AutoSize = true;
            this.checkBoxConvertToLocal.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxConvertToLocal.Checked = true;
            this.checkBoxConvertToLocal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxConvertToLocal.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.checkBoxConvertToLocal.Location = new System.Drawing.Point(403, 423);
            this.checkBoxConvertToLocal.Name = "checkBoxConvertToLocal";
            this.checkBoxConvertToLocal.Size = new System.Drawing.Size(124, 17);
            this.checkBoxConvertToLocal.TabIndex = 10;
            this.checkBoxConvertToLocal.Text = "Report in Local Time";
            this.checkBoxConvertToLocal.UseVisualStyleBackColor = false;
            this.checkBoxConvertToLocal.CheckedChanged += new System.EventHandler(this.checkBoxConvertToLocal_CheckedChanged);
            // 
            // panelCalendar
            // 
            this.panelCalendar.BackColor = System.Drawing.Color.White;
            this.panelCalendar.Controls.Add(this.comboBoxYear);
            this.panelCalendar.Controls.Add(this.comboBoxMonth);
            this.panelCalendar.Location = new System.Drawing.Point(60, 106);
            this.panelCalendar.Name = "panelCalendar";
            this.panelCalendar.Size = new System.Drawing.Size(304, 28);
            this.panelCalendar.TabIndex = 47;
            // 
            // comboBoxYear
            // 
            this.comboBoxYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxYear.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.comboBoxYear.FormattingEnabled = true;
            this.comboBoxYear.Location = new System.Drawing.Point(3, 3);
            this.comboBoxYear.Name = "comboBoxYear";
            this.comboBoxYear.Size = new System.Drawing.Size(142, 24);
            this.comboBoxYear.TabIndex = 44;
            this.comboBoxYear.SelectedIndexChanged += new System.EventHandler(this.comboBoxYear_SelectedIndexChanged);
            // 
            // comboBoxMonth
            // 
            this.comboBoxMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMonth.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.comboBoxMonth.FormattingEnabled = true;
            this.comboBoxMonth.Location = new System.Drawing.Point(156, 3);
            this.comboBoxMonth.Name = "comboBoxMonth";
            this.comboBoxMonth.Size = new System.Drawing.Size(144, 24);
            this.comboBoxMonth.TabIndex = 45;
            this.comboBoxMonth.SelectedIndexChanged += new System.EventHandler(this.comboBoxMonth_SelectedIndexChanged);
            // 
            // monthCalendarReport
            // 
            this.monthCalendarReport.ActiveMonth.Month = 6;
            this.monthCalendarReport.ActiveMonth.Year = 2018;
            this.monthCalendarReport.Culture = new System.Globalization.CultureInfo("en-US");
            this.monthCalendarReport.ExtendedSelectionKey = Velralor.Calendar.mcExtendedSelectionKey.None;
            this.monthCalendarReport.Footer.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.monthCalendarReport.Header.BackColor1 = System.Drawing.Color.White;
            this.monthCalendarReport.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.monthCalendarReport.Header.MonthSelectors = false;
            this.monthCalendarReport.Header.TextColor = System.Drawing.Color.White;
            this.monthCalendarReport.ImageList = null;
            this.monthCalendarReport.Location = new System.Drawing.Point(52, 103);
            this.monthCalendarReport.MaxDate = new System.DateTime(2028, 6, 28, 15, 0, 55, 128);
            this.monthCalendarReport.MinDate = new System.DateTime(2008, 6, 28, 15, 0, 55, 128);
            this.monthCalendarReport.Month.BackgroundImage = null;
            this.monthCalendarReport.Month.Colors.Focus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(213)))), ((int)(((byte)(224)))));
            this.monthCalendarReport.Month.Colors.Focus.Border = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(198)))), ((int)(((byte)(214)))));
            this.monthCalendarReport.Month.Colors.Selected.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(198)))), ((int)(((byte)(214)))));
            this.monthCalendarReport.Month.Colors.Selected.Border = System.Drawing.Color.FromArgb(((int)(((byte)(95)))), ((int)(((byte)(97)))), ((int)(((byte)(135)))));
            this.monthCalendarReport.Month.DateFont = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.monthCalendarReport.Month.ImageAlign = Velralor.Calendar.mcItemAlign.TopRight;
            this.monthCalendarReport.Month.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.monthCalendarReport.Month.Transparency.Background = 255;
            this.monthCalendarReport.Month.Transparency.Text = 255;
            this.monthCalendarReport.Name = "monthCalendarReport";
            this.monthCalendarReport.SelectionMode = Velralor.Calendar.mcSelectionMode.One;
            this.monthCalendarReport.SelectTrailingDates = false;
            this.monthCalendarReport.ShowFooter = false;
            this.monthCalendarReport.ShowToday = false;
            this.monthCalendarReport.ShowTrailingDates = false;
            this.monthCalendarReport.Size = new System.Drawing.Size(320, 245);
            this.monthCalendarReport.TabIndex = 41;
            this.monthCalendarReport.Weekdays.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.monthCalendarReport.Weekdays.TextColor = System.Drawing.Color.Black;
            this.monthCalendarReport.Weeknumbers.BackColor1 = System.Drawing.Color.Black;
            this.monthCalendarReport.Weeknumbers.BackColor2 = System.Drawing.Color.Black;
            this.monthCalendarReport.Weeknumbers.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.monthCalendarReport.Weeknumbers.TextColor = System.Drawing.Color.Black;
            this.monthCalendarReport.MonthChanged += new Velralor.Calendar.MonthChangedEventHandler(this.monthCalendarReport_MonthChanged);
            this.monthCalendarReport.DaySelected += new Velralor.Calendar.DaySelectedEventHandler(this.monthCalendarReport_DaySelected);
            this.monthCalendarReport.BeforeDayDeselected += new Velralor.Calendar.DayStateChangedEventHandler(this.monthCalendarReport_BeforeDayDeselected);
            // 
            // comboReportArmSn
            // 
            this.comboReportArmSn.BackColor = System.Drawing.Color.White;
            this.comboReportArmSn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboReportArmSn.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.comboReportArmSn.FormattingEnabled = true;
            this.comboReportArmSn.Location = new System.Drawing.Point(101, 50);
            this.comboReportArmSn.Name = "comboReportArmSn";
            this.comboReportArmSn.Size = new System.Drawing.Size(102, 24);
            this.comboReportArmSn.TabIndex = 42;
            this.comboReportArmSn.SelectionChangeCommitted += new System.EventHandler(this.comboReportArmSn_SelectionChangeCommitted);
            this.comboReportArmSn.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.No_MouseWheel);
            // 
            // listViewDailyEvents
            // 
            this.listViewDailyEvents.AutoArrange = false;
            this.listViewDailyEvents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listViewDailyEvents.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.listViewDailyEvents.FullRowSelect = true;
            this.listViewDailyEvents.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewDailyEvents.HideSelection = false;
            this.listViewDailyEvents.Location = new System.Drawing.Point(384, 37);
            this.listViewDailyEvents.Name = "listViewDailyEvents";
            this.listViewDailyEvents.Size = new System.Drawing.Size(270, 311);
            this.listViewDailyEvents.TabIndex = 11;
            this.listViewDailyEvents.UseCompatibleStateImageBehavior = false;
            this.listViewDailyEvents.View = System.Windows.Forms.View.Details;
            this.listViewDailyEvents.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.listViewDailyEvents_ColumnWidthChanging);
            this.listViewDailyEvents.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewDailyEvents_KeyDown);
            this.listViewDailyEvents.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewDailyEvents_KeyUp);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "";
            this.columnHeader1.Width = 30;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Event Time (UTC)";
            this.columnHeader2.Width = 120;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Duration (min)";
            this.columnHeader3.Width = 98;
            // 
            // textBoxEventId
            // 
            this.textBoxEventId.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textBoxEventId.ForeColor = System.Drawing.Color.DimGray;
            this.textBoxEventId.Location = new System.Drawing.Point(403, 397);
            this.textBoxEventId.Name = "textBoxEventId";
            this.textBoxEventId.Size = new System.Drawing.Size(251, 20);
            this.textBoxEventId.TabIndex = 41;
            this.textBoxEventId.Text = "Set Custom Event ID...";
            this.textBoxEventId.Enter += new System.EventHandler(this.textBoxEventId_Enter);
            this.textBoxEventId.Leave += new System.EventHandler(this.textBoxEventId_Leave);
            // 
            // treeViewGeneratedReports
            // 
            this.treeViewGeneratedReports.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewGeneratedReports.CheckBoxes = true;
            this.treeViewGeneratedReports.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.treeViewGeneratedReports.FullRowSelect = true;
            this.treeViewGeneratedReports.HideSelection = false;
            this.treeViewGeneratedReports.Location = new System.Drawing.Point(52, 391);
            this.treeViewGeneratedReports.Name = "treeViewGeneratedReports";
            this.treeViewGeneratedReports.ShowLines = false;
            this.treeViewGeneratedReports.ShowPlusMinus = false;
            this.treeViewGeneratedReports.ShowRootLines = false;
            this.treeViewGeneratedReports.Size = new System.Drawing.Size(320, 82);
            this.treeViewGeneratedReports.TabIndex = 56;
            this.treeViewGeneratedReports.DoubleClick += new System.EventHandler(this.treeViewGeneratedReports_DoubleClick);
            // 
            // checkAllSessionReport
            // 
            this.checkAllSessionReport.AutoSize = true;
            this.checkAllSessionReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.checkAllSessionReport.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.checkAllSessionReport.Location = new System.Drawing.Point(56, 479);
            this.checkAllSessionReport.Name = "checkAllSessionReport";
            this.checkAllSessionReport.Size = new System.Drawing.Size(70, 17);
            this.checkAllSessionReport.TabIndex = 58;
            this.checkAllSessionReport.Text = "Select All";
            this.checkAllSessionReport.UseVisualStyleBackColor = true;
            this.checkAllSessionReport.CheckedChanged += new System.EventHandler(this.checkAllSessionReport_CheckedChanged);
            // 
            // checkBoxRmhOnly
            // 
            this.checkBoxRmhOnly.AutoSize = true;
            this.checkBoxRmhOnly.Location = new System.Drawing.Point(179, 5);
            this.checkBoxRmhOnly.Name = "checkBoxRmhOnly";
            this.checkBoxRmhOnly.Size = new System.Drawing.Size(141, 20);
            this.checkBoxRmhOnly.TabIndex = 48;
            this.checkBoxRmhOnly.Text = "checkBoxRmhOnly";
            this.checkBoxRmhOnly.UseVisualStyleBackColor = true;
            // 
            // panelConfiguration
            // 
            this.panelConfiguration.AutoSize = true;
            this.panelConfiguration.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelConfiguration.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.panelConfiguration.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelConfiguration.Controls.Add(this.panelSetArmConfiguration);
            this.panelConfiguration.Controls.Add(this.panelNorleNorConfiguration);
            this.panelConfiguration.Controls.Add(this.panelReportConfiguration);
            this.panelConfiguration.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panelConfiguration.Location = new System.Drawing.Point(375, 122);
            this.panelConfiguration.Name = "panelConfiguration";
            this.panelConfiguration.Padding = new System.Windows.Forms.Padding(3);
            this.panelConfiguration.Size = new System.Drawing.Size(326, 258);
            this.panelConfiguration.TabIndex = 42;
            // 
            // panelSetArmConfiguration
            // 
            this.panelSetArmConfiguration.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.panelSetArmConfiguration.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSetArmConfiguration.Controls.Add(this.buttonSetDateTime);
            this.panelSetArmConfiguration.Controls.Add(this.buttonSetDeviceName);
            this.panelSetArmConfiguration.Controls.Add(this.textBoxUnitNameInput);
            this.panelSetArmConfiguration.Location = new System.Drawing.Point(8, 13);
            this.panelSetArmConfiguration.Margin = new System.Windows.Forms.Padding(5, 10, 5, 10);
            this.panelSetArmConfiguration.Name = "panelSetArmConfiguration";
            this.panelSetArmConfiguration.Padding = new System.Windows.Forms.Padding(5);
            this.panelSetArmConfiguration.Size = new System.Drawing.Size(308, 81);
            this.panelSetArmConfiguration.TabIndex = 43;
            // 
            // buttonSetDateTime
            // 
            this.buttonSetDateTime.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonSetDateTime.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buttonSetDateTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSetDateTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.buttonSetDateTime.ForeColor = System.Drawing.Color.Black;
            this.buttonSetDateTime.Location = new System.Drawing.Point(30, 42);
            this.buttonSetDateTime.Name = "buttonSetDateTime";
            this.buttonSetDateTime.Size = new System.Drawing.Size(239, 25);
            this.buttonSetDateTime.TabIndex = 34;
            this.buttonSetDateTime.Text = "Sync Device Date/Time";
            this.buttonSetDateTime.UseVisualStyleBackColor = false;
            this.buttonSetDateTime.Click += new System.EventHandler(this.buttonSetDateTime_Click);
            // 
            // buttonSetDeviceName
            // 
            this.buttonSetDeviceName.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonSetDeviceName.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buttonSetDeviceName.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSetDeviceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.buttonSetDeviceName.ForeColor = System.Drawing.Color.Black;
            this.buttonSetDeviceName.Location = new System.Drawing.Point(265, 10);
            this.buttonSetDeviceName.Name = "buttonSetDeviceName";
            this.buttonSetDeviceName.Size = new System.Drawing.Size(37, 22);
            this.buttonSetDeviceName.TabIndex = 35;
            this.buttonSetDeviceName.Text = "OK";
            this.buttonSetDeviceName.UseVisualStyleBackColor = false;
            this.buttonSetDeviceName.Click += new System.EventHandler(this.buttonSetDeviceName_Click);
            // 
            // textBoxUnitNameInput
            // 
            this.textBoxUnitNameInput.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textBoxUnitNameInput.ForeColor = System.Drawing.Color.DimGray;
            this.textBoxUnitNameInput.Location = new System.Drawing.Point(5, 10);
            this.textBoxUnitNameInput.MaxLength = 60;
            this.textBoxUnitNameInput.Name = "textBoxUnitNameInput";
            this.textBoxUnitNameInput.Size = new System.Drawing.Size(261, 22);
            this.textBoxUnitNameInput.TabIndex = 42;
            this.textBoxUnitNameInput.Text = "Set Device Name....";
            this.textBoxUnitNameInput.Enter += new System.EventHandler(this.textBoxUnitNameInput_Enter);
            this.textBoxUnitNameInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxUnitNameInput_KeyPress);
            this.textBoxUnitNameInput.Leave += new System.EventHandler(this.textBoxUnitNameInput_Leave);
            // 
            // panelNorleNorConfiguration
            // 
            this.panelNorleNorConfiguration.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.panelNorleNorConfiguration.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelNorleNorConfiguration.Controls.Add(this.buttonResetFolder);
            this.panelNorleNorConfiguration.Controls.Add(this.buttonSelectFileSaveRoot);
            this.panelNorleNorConfiguration.Location = new System.Drawing.Point(8, 114);
            this.panelNorleNorConfiguration.Margin = new System.Windows.Forms.Padding(5, 10, 5, 10);
            this.panelNorleNorConfiguration.Name = "panelNorleNorConfiguration";
            this.panelNorleNorConfiguration.Padding = new System.Windows.Forms.Padding(5);
            this.panelNorleNorConfiguration.Size = new System.Drawing.Size(308, 67);
            this.panelNorleNorConfiguration.TabIndex = 44;
            // 
            // buttonResetFolder
            // 
            this.buttonResetFolder.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonResetFolder.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buttonResetFolder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonResetFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.buttonResetFolder.ForeColor = System.Drawing.Color.Black;
            this.buttonResetFolder.Location = new System.Drawing.Point(30, 36);
            this.buttonResetFolder.Name = "buttonResetFolder";
            this.buttonResetFolder.Size = new System.Drawing.Size(239, 23);
            this.buttonResetFolder.TabIndex = 40;
            this.buttonResetFolder.Text = "Restore Default Location";
            this.buttonResetFolder.UseVisualStyleBackColor = false;
            this.buttonResetFolder.Click += new System.EventHandler(this.buttonResetFolder_Click);
            // 
            // buttonSelectFileSaveRoot
            // 
            this.buttonSelectFileSaveRoot.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonSelectFileSaveRoot.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.buttonSelectFileSaveRoot.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSelectFileSaveRoot.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.buttonSelectFileSaveRoot.ForeColor = System.Drawing.Color.Black;
            this.buttonSelectFileSaveRoot.Location = new System.Drawing.Point(30, 7);
            this.buttonSelectFileSaveRoot.Name = "buttonSelectFileSaveRoot";
            this.buttonSelectFileSaveRoot.Size = new System.Drawing.Size(239, 23);
            this.buttonSelectFileSaveRoot.TabIndex = 39;
            this.buttonSelectFileSaveRoot.Text = "Set File Location";
            this.buttonSelectFileSaveRoot.UseVisualStyleBackColor = false;
            this.buttonSelectFileSaveRoot.Click += new System.EventHandler(this.buttonSelectFileSaveRoot_Click);
            // 
            // panelReportConfiguration
            // 
            this.panelReportConfiguration.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.panelReportConfiguration.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelReportConfiguration.Controls.Add(this.buttonReportManual);
            this.panelReportConfiguration.Location = new System.Drawing.Point(8, 201);
            this.panelReportConfiguration.Margin = new System.Windows.Forms.Padding(5, 10, 5, 10);
            this.panelReportConfiguration.Name = "panelReportConfiguration";
            this.panelReportConfiguration.Padding = new System.Windows.Forms.Padding(5);
            this.panelReportConfiguration.Size = new System.Drawing.Size(308, 42);
            this.panelReportConfiguration.TabIndex = 47;
            // 
            // buttonReportManual
            // 
            this.buttonReportManual.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonReportManual.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonReportManual.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.buttonReportManual.Location = new System.Drawing.Point(30, 8);
            this.buttonReportManual.Name = "buttonReportManual";
            this.buttonReportManual.Size = new System.Drawing.Size(239, 23);
            this.buttonReportManual.TabIndex = 50;
            this.buttonReportManual.Text = "Manually Load Device Data";
            this.buttonReportManual.UseVisualStyleBackColor = false;
            this.buttonReportManual.Click += new System.EventHandler(this.buttonReportManual_Click);
            // 
            // lblUdid
            // 
            this.lblUdid.BackColor = System.Drawing.Color.White;
            this.lblUdid.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblUdid.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblUdid.Location = new System.Drawing.Point(423, 60);
            this.lblUdid.Name = "lblUdid";
            this.lblUdid.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblUdid.Size = new System.Drawing.Size(282, 18);
            this.lblUdid.TabIndex = 40;
            this.lblUdid.Text = "<app udid>";
            this.lblUdid.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // flowLayoutControls
            // 
            this.flowLayoutControls.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.flowLayoutControls.Controls.Add(this.buttonTabExtract);
            this.flowLayoutControls.Controls.Add(this.buttonTabReport);
            this.flowLayoutControls.Controls.Add(this.panelConfigurationControls);
            this.flowLayoutControls.Location = new System.Drawing.Point(0, 82);
            this.flowLayoutControls.Name = "flowLayoutControls";
            this.flowLayoutControls.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.flowLayoutControls.Size = new System.Drawing.Size(710, 35);
            this.flowLayoutControls.TabIndex = 43;
            // 
            // buttonTabExtract
            // 
            this.buttonTabExtract.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonTabExtract.Image = global::NorleNor.Properties.Resources.menuButtonDownloadEnabled;
            this.buttonTabExtract.Location = new System.Drawing.Point(4, 3);
            this.buttonTabExtract.Name = "buttonTabExtract";
            this.buttonTabExtract.Size = new System.Drawing.Size(76, 30);
            this.buttonTabExtract.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.buttonTabExtract.TabIndex = 45;
            this.buttonTabExtract.TabStop = false;
            this.buttonTabExtract.Click += new System.EventHandler(this.buttonTabExtract_Click);
            // 
            // buttonTabReport
            // 
            this.buttonTabReport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonTabReport.Image = global::NorleNor.Properties.Resources.menuButtonRecordsDisabled;
            this.buttonTabReport.Location = new System.Drawing.Point(86, 3);
            this.buttonTabReport.Name = "buttonTabReport";
            this.buttonTabReport.Size = new System.Drawing.Size(76, 30);
            this.buttonTabReport.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.buttonTabReport.TabIndex = 46;
            this.buttonTabReport.TabStop = false;
            this.buttonTabReport.Click += new System.EventHandler(this.buttonTabReport_Click);
            // 
            // panelConfigurationControls
            // 
            this.panelConfigurationControls.Controls.Add(this.checkBoxRmhOnly);
            this.panelConfigurationControls.Controls.Add(this.pictureConfigurationSettings);
            this.panelConfigurationControls.Controls.Add(this.pictureHelp);
            this.panelConfigurationControls.Controls.Add(this.btnExit);
            this.panelConfigurationControls.Location = new System.Drawing.Point(168, 3);
            this.panelConfigurationControls.Name = "panelConfigurationControls";
            this.panelConfigurationControls.Size = new System.Drawing.Size(537, 30);
            this.panelConfigurationControls.TabIndex = 43;
            // 
            // pictureConfigurationSettings
            // 
            this.pictureConfigurationSettings.BackColor = System.Drawing.Color.Transparent;
            this.pictureConfigurationSettings.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureConfigurationSettings.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureConfigurationSettings.Image = global::NorleNor.Properties.Resources.menuButtonConfigDisabled;
            this.pictureConfigurationSettings.InitialImage = null;
            this.pictureConfigurationSettings.Location = new System.Drawing.Point(506, 0);
            this.pictureConfigurationSettings.Name = "pictureConfigurationSettings";
            this.pictureConfigurationSettings.Size = new System.Drawing.Size(30, 30);
            this.pictureConfigurationSettings.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureConfigurationSettings.TabIndex = 43;
            this.pictureConfigurationSettings.TabStop = false;
            this.pictureConfigurationSettings.Click += new System.EventHandler(this.pictureConfigurationSettings_Click);
            // 
            // betaLabel
            // 
            this.betaLabel.AutoSize = true;
            this.betaLabel.BackColor = System.Drawing.Color.White;
            this.betaLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.betaLabel.ForeColor = System.Drawing.Color.Red;
            this.betaLabel.Location = new System.Drawing.Point(11, 63);
            this.betaLabel.Name = "betaLabel";
            this.betaLabel.Size = new System.Drawing.Size(331, 16);
            this.betaLabel.TabIndex = 44;
            this.betaLabel.Text = "BETA BUILD - NOT INTENDED FOR RELEASE";
            // 
            // pictureTabSeperator
            // 
            this.pictureTabSeperator.BackColor = System.Drawing.Color.Red;
            this.pictureTabSeperator.Location = new System.Drawing.Point(0, 82);
            this.pictureTabSeperator.Margin = new System.Windows.Forms.Padding(0);
            this.pictureTabSeperator.Name = "pictureTabSeperator";
            this.pictureTabSeperator.Size = new System.Drawing.Size(710, 1);
            this.pictureTabSeperator.TabIndex = 46;
            this.pictureTabSeperator.TabStop = false;
            // 
            // lblAppTitle
            // 
            this.lblAppTitle.BackColor = System.Drawing.Color.White;
            this.lblAppTitle.Font = new System.Drawing.Font("Verdana", 26F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblAppTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblAppTitle.Location = new System.Drawing.Point(341, 10);
            this.lblAppTitle.Name = "lblAppTitle";
            this.lblAppTitle.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAppTitle.Size = new System.Drawing.Size(366, 35);
            this.lblAppTitle.TabIndex = 47;
            this.lblAppTitle.Text = "<app title>";
            this.lblAppTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FormMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(709, 661);
            this.Controls.Add(this.panelConfiguration);
            this.Controls.Add(this.lblAppTitle);
            this.Controls.Add(this.pictureTabSeperator);
            this.Controls.Add(this.betaLabel);
            this.Controls.Add(this.flowLayoutControls);
            this.Controls.Add(this.lblUdid);
            this.Controls.Add(this.lblAppName);
            this.Controls.Add(this.pictureTitle);
            this.Controls.Add(this.pictureLogo);
            this.Controls.Add(this.tabControl);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "<app name>";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureUSB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picturePower)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureRefresh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureHelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureExplorer)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabPageExtract.ResumeLayout(false);
            this.tabPageExtract.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDarkenExtract)).EndInit();
            this.tabPageReport.ResumeLayout(false);
            this.tabPageReport.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDarkenReport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxReportArmComboLabel)).EndInit();
            this.panelCalendar.ResumeLayout(false);
            this.panelConfiguration.ResumeLayout(false);
            this.panelSetArmConfiguration.ResumeLayout(false);
            this.panelSetArmConfiguration.PerformLayout();
            this.panelNorleNorConfiguration.ResumeLayout(false);
            this.panelReportConfiguration.ResumeLayout(false);
            this.flowLayoutControls.ResumeLayout(false);
            this.flowLayoutControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.buttonTabExtract)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonTabReport)).EndInit();
            this.panelConfigurationControls.ResumeLayout(false);
            this.panelConfigurationControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureConfigurationSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTabSeperator)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar downloadProgressBar;
        private System.Windows.Forms.CheckBox chkConfig;
        private System.Windows.Forms.CheckBox chkLog;
        private System.Windows.Forms.CheckBox chkHistory;
        private System.Windows.Forms.Label lblBatteryExpValue;
        private System.Windows.Forms.Label lblBatteryChargeValue;
        private System.Windows.Forms.Label lblBatterySNValue;
        private System.Windows.Forms.Label lblMaintTimeValue;
        private System.Windows.Forms.Label lblUnitSNValue;
        private System.Windows.Forms.PictureBox pictureLogo;
        private System.Windows.Forms.Label lblAppName;
        private System.Windows.Forms.PictureBox pictureUSB;
        private System.Windows.Forms.PictureBox picturePower;
        private System.IO.FileSystemWatcher fileSystemWatcher1;
        private System.Windows.Forms.ListBox listARMFiles;
        private System.Windows.Forms.PictureBox pictureRefresh;
        private System.Windows.Forms.PictureBox pictureTitle;
        private System.Windows.Forms.TextBox txtAdditionalInfo;
        private System.Windows.Forms.ComboBox comboPorts;
        private System.Windows.Forms.PictureBox pictureHelp;
        private System.Windows.Forms.PictureBox pictureExplorer;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageExtract;
        private System.Windows.Forms.TabPage tabPageReport;
        private System.Windows.Forms.CheckBox checkBoxConvertToLocal;
        private System.Windows.Forms.ListView listViewDailyEvents;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.TextBox textBoxEventId;
        private System.Windows.Forms.Button buttonSetDateTime;
        private System.Windows.Forms.Button buttonSetDeviceName;
        private System.Windows.Forms.TextBox textBoxUnitNameInput;
        private System.Windows.Forms.Label lblActiveArmComport;
        private System.Windows.Forms.ProgressBar overallProgressBar;
        private System.Windows.Forms.Label lblUdid;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutControls;
        private System.Windows.Forms.Panel panelConfigurationControls;
        private System.Windows.Forms.ComboBox comboReportArmSn;
        private System.Windows.Forms.Button buttonSelectFileSaveRoot;
        private System.Windows.Forms.Label betaLabel;
        private System.Windows.Forms.Button buttonResetFolder;
        private System.Windows.Forms.ComboBox comboBoxMonth;
        private System.Windows.Forms.ComboBox comboBoxYear;
        private Velralor.Calendar.MonthCalendar monthCalendarReport;
        private System.Windows.Forms.FlowLayoutPanel panelConfiguration;
        private System.Windows.Forms.Panel panelSetArmConfiguration;
        private System.Windows.Forms.Panel panelNorleNorConfiguration;
        private System.Windows.Forms.Panel panelCalendar;
        private System.Windows.Forms.Button buttonReportManual;
        private System.Windows.Forms.PictureBox pictureTabSeperator;
        private System.Windows.Forms.PictureBox buttonTabExtract;
        private System.Windows.Forms.PictureBox buttonTabReport;
        private System.Windows.Forms.PictureBox pictureConfigurationSettings;
        private System.Windows.Forms.Panel panelReportConfiguration;
        private System.Windows.Forms.PictureBox pictureBoxDarkenExtract;
        private System.Windows.Forms.PictureBox pictureBoxReportArmComboLabel;
        private System.Windows.Forms.PictureBox pictureBoxDarkenReport;
        private System.Windows.Forms.Label lblAppTitle;
        private System.Windows.Forms.Button buttonDeleteReports;
        private System.Windows.Forms.TreeView treeViewGeneratedReports;
        private System.Windows.Forms.CheckBox checkBoxRmhOnly;
        private System.Windows.Forms.Button buttonGeneratePdfReport;
        private System.Windows.Forms.Button buttonDownload;
        private System.Windows.Forms.CheckBox checkAllSessionReport;
    }
}
