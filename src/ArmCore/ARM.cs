using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using Communication;

namespace NorleNor.ArmCore
{
    /// <summary>
    /// This is the new ARM object to handle the data requests and processing within the ARM state machine.
    /// Major changes have been made to accomodate multithreading and future command set requirements.
    /// </summary>
    public class ARM
    {
        #region Class Methods
        /// <summary>
        /// Returns the working directory for the data requests in the context.
        /// At this time it is a requirement to know a valid working directory
        /// when requesting data from the ARM device.
        /// </summary>
        public string WorkingDirectory
        {
            // The context keeps its own copy of the working directory, so a new value is pushed to
            // it as well as stored here.
            get
            {
                return this.workingDirectory;
            }
            set
            {
                workingDirectory = value;
                if (this.dataRequest != null)
                {
                    this.dataRequest.WorkingDirectory = value;
                }
            }
        }

        //Private data members
        Stopwatch timeout = new Stopwatch();
        private CRC oCRC = new CRC();

        private string workingDirectory;
        private string norleNorSoftwareVersion;
        private string norleNorBuildDate;
        private string armSerialNumber = "";
        private int requestedBaudrate = CONSTANTS.BAUD_RATE_19200;
        private int armConfigIterator;
        private List<string> armConfigurationData = new List<string>();
        ArmCommandContext dataRequest = new ArmCommandContext();
        public Comm serialPort;
        public bool connected;

        /// <summary>
        /// Returns the software version. Used on created data files
        /// </summary>
        public string NorleNorSoftwareVersion
        {
            get
            {
                return this.norleNorSoftwareVersion;
            }
            set
            {
                this.norleNorSoftwareVersion = value;
                if (this.dataRequest != null)
                {
                    this.dataRequest.norleNorSoftwareVersion = value;
                }
            }
        }


        /// <summary>
        /// Returns the build date. Used for created data files
        /// </summary>
        public string NorleNorBuildDate
        {
            get
            {
                return this.norleNorBuildDate;
            }
            set
            {
                this.norleNorBuildDate = value;
                if (this.dataRequest != null)
                {
                    this.dataRequest.norleNorBuildDate = value;
                }
            }
        }

        /// <summary>
        /// Simple property to return the RMC Configuration size.
        /// </summary>
        public int RmcConfigurationSize
        {
            get
            {
                try
                {
                    // Any exception while reading the size gives -1, so callers cannot tell a
                    // failed read from a real value by sign alone.
                    return this.dataRequest.armConfigurationSize;
                }
                catch
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Returns if the dataRequest.Timeout has been breached.
        /// </summary>
        public bool Timeout
        {
            get
            {
                // True once more than 5000 ms have passed since a Get...Command call started the
                // context stopwatch with no reply since. A reply stops and zeroes it.
                return this.dataRequest.Timeout;
            }
        }

        /// <summary>
        /// Returns the port name of the communication port
        /// </summary>
        public string portName
        {
            get
            {
                return this.serialPort.portName;
            }
        }

        /// <summary>
        /// Returns the device name (user friendly name from configuration)
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this.dataRequest.DeviceName;
            }
        }

        public string UnitTime
        {
            get
            {
                return this.dataRequest.unitTime;
            }
        }

        public byte SessionStatus
        {
            get
            {
                return this.dataRequest.sessionInfo;
            }
        }

        public double DownloadProgress
        {
            get
            {
                // Reading this calls the current state's request builder, which starts the context
                // timeout if it is not running. Under Idle it also calls ExtractionHandler(true).
                // The first byte is taken as the percent, and an empty array gives 0.
                byte[] cmd = this.dataRequest.GetRequestCommand();
                double percent = 0.0;
                if (cmd.Count() > 0)
                {
                    percent = cmd[0];
                }
                return percent;
            }
        }

        public int CompressionsPerMinute
        {
            get
            {
                return this.dataRequest.compressionsPerMinute;
            }
        }

        public int CompressionDepth
        {
            get
            {
                return this.dataRequest.compressionDepth;
            }
        }

        public int NextMaintenance
        {
            get
            {
                return this.dataRequest.nextMaintenance;
            }
        }

        public int MaintenanceTime
        {
            get
            {
                return (int)this.dataRequest.maintenanceTime;
            }
        }

        public int BatterySerialNumber
        {
            get
            {
                return this.dataRequest.batterySerialNumber;
            }
        }

        public int BatteryCharge
        {
            get
            {
                return this.dataRequest.batteryCharge;
            }
        }

        public string BatteryExpiration
        {
            get
            {
                return this.dataRequest.batteryExpiration;
            }
        }

        public int MotorTally
        {
            get
            {
                return (int)this.dataRequest.motorTally;
            }
        }

        public int MotorStrokesLimit
        {
            get
            {
                return this.dataRequest.motorStrokesLimit;
            }
        }


        public string UnitSoftwareVersion
        {
            get
            {
                return this.dataRequest.ArmSoftwareVersion;
            }
        }

        public string UnitBootloaderVersion
        {
            get
            {
                return this.dataRequest.ArmBootVersion;
            }
        }

        public bool rmlExtractComplete
        {
            get
            {
                // A non-empty path counts as a finished log download. ResetExtractData clears it
                // before each extraction.
                if (this.dataRequest.absoluteRmlFilePath != "")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        public bool rmhExtractComplete
        {
            get
            {
                // A non-empty path counts as a finished history download. ResetExtractData clears
                // it before each extraction.
                if (this.dataRequest.absoluteRmhFilePath != "")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public string RmcFilePath
        {
            get
            {
                return this.dataRequest.absoluteRmcFilePath;
            }
        }

        public string ArmSerialNumber
        {
            get
            {
                return armSerialNumber;
            }
        }

        /// <summary>
        /// Constructor for the ARM object
        /// </summary>
        /// <returns>no return type</returns>
        public ARM()
        {

        }
        /// <summary>
        /// Constructor for the ARM object
        /// </summary>
        /// <param name="comportName">The com port to be used in string format. i.e. "COM3"</param>
        /// <param name="bluetooth">Is this a bluetooth connection (deprecated, should always be false)</param>
        /// <returns>no return type</returns>
        public ARM(string comportName, bool bluetooth = false)
        {
            // The port opens at 19200, the first rate InitializePort tries. The state starts as
            // Idle, so currentState reads Idle before any command is sent.
            serialPort = new Comm(new System.IO.Ports.SerialPort(comportName, CONSTANTS.BAUD_RATE_19200));
            serialPort.DataReceived += new Action<List<int>>(ProcessData);
            dataRequest.armCommand = new Idle(dataRequest);
        }

        /// <summary>
        /// ProcessData to process data 
        /// </summary>
        private void ProcessData(List<int> _data)
        {
            // Runs from the Comm DataReceived callback. Every state change that the polling loops
            // wait on happens here.
            int[] data = _data.ToArray();
            Type state = dataRequest.armCommand.GetType();

            // Packets of zero or one value are dropped without touching the state, the context
            // timeout or the connected flag.
            if (data.Count() > 1)
            {
                timeout.Reset();
                if (state == typeof(Session))
                {
                    // Session replies of five or more values are parsed. A shorter reply drops the
                    // state back to Idle without parsing.
                    if (data.Count() > 4)
                    {
                        this.dataRequest.ProcessData(data);
                        // Any session value other than 1 triggers a set command. 255, the
                        // context's initial value, also triggers a request, so both go out in that
                        // case, set first.
                        if (this.dataRequest.sessionInfo != 1)
                        {
                            this.SendCommand(this.dataRequest.GetSetCommand());
                        }
                        if (this.dataRequest.sessionInfo == 255)
                        {
                            this.SendCommand(this.dataRequest.GetRequestCommand());
                        }
                    }
                    else
                    {
                        this.dataRequest.armCommand = new Idle(this.dataRequest);
                    }
                }
                else if (state == typeof(Baudrate))
                {
                    this.dataRequest.ProcessData(data);
                }
                else if (state == typeof(SerialNumber))
                {
                    this.dataRequest.ProcessData(data);
                    // Copied only after the SerialNumber state has parsed the reply, so the field
                    // holds the last successful read.
                    armSerialNumber = dataRequest.SerialNumber;
                }
                else if (state == typeof(Idle))
                {
                    this.dataRequest.ProcessData(data);
                }
                else
                {
                    this.dataRequest.ProcessData(data);
                }
                // The Ping state writes the context's connected flag. It is mirrored here after
                // every accepted packet.
                connected = dataRequest.connected;
            }
        }

        /// <summary>
        /// Supports auto-baudrate detection when connecting with the ARM device.
        /// </summary>
        public bool InitializePort(bool bluetooth = false)
        {
            // Tries 19200, then 115200, then 576000. Each try pings and polls until the state is
            // Idle, CommandFailed or timed out. Returns true only when a ping reached Idle, and a
            // session request follows at once.
            bool opened = false;
            connected = false;
            
            //Is the port open?
            if (!this.serialPort.port.IsOpen)
            {
                //Open the port.
                this.serialPort.OpenPort();
            }

            if (!bluetooth)
            {
                //Try the default baud rate
                this.serialPort.SetBaudrate(CONSTANTS.BAUD_RATE_19200);
                // Bytes received at the previous rate would be garbage at the new one and could be
                // parsed as the ping reply.
                this.serialPort.port.DiscardInBuffer();
                this.dataRequest.ResetTimeout();
                this.SendPing();  //send a standard ping and see what comes back
                while (currentState != typeof(Idle))
                {
                    // The state is moved by ProcessData on the callback thread, so this thread
                    // only sleeps and rechecks.
                    Thread.Sleep(50);  //just sleep... We need to wait for the incoming commands to be processed.
                    //check to see if we got a command failed or a timeout....
                    if (currentState == typeof(CommandFailed) || dataRequest.Timeout)
                    {
                        break;
                    }
                }
                if (currentState == typeof(Idle))
                {
                    opened = true;
                    this.GetSession();
                }
                else
                {
                    //Try the second baud rate (arm-connect -> arm)
                    this.serialPort.SetBaudrate(CONSTANTS.BAUD_RATE_115200);
                    this.serialPort.port.DiscardInBuffer();
                    this.dataRequest.ResetTimeout();
                    this.SendPing();  //send a standard ping and see what comes back
                    while (currentState != typeof(Idle))
                    {
                        Thread.Sleep(50);  //just sleep... We need to wait for the incoming commands to be processed.
                        //check to see if we got a command failed or a timeout....
                        if (currentState == typeof(CommandFailed) || dataRequest.Timeout)
                        {
                            break;
                        }
                    }
                    if (currentState == typeof(Idle))
                    {
                        opened = true;
                        this.GetSession();
                    }
                    else
                    {
                        //Try the thrid baudrate (arm-connect wireless)
                        this.serialPort.SetBaudrate(CONSTANTS.BAUD_RATE_576000);
                        this.serialPort.port.DiscardInBuffer();
                        this.dataRequest.ResetTimeout();
                        this.SendPing();  //send a standard ping and see what comes back
                        while (currentState != typeof(Idle))
                        {
                            Thread.Sleep(50);  //just sleep... We need to wait for the incoming commands to be processed.
                            //check to see if we got a command failed or a timeout....
                            if (currentState == typeof(CommandFailed) || dataRequest.Timeout)
                            {
                                break;
                            }
                        }
                        if (currentState == typeof(Idle))
                        {
                            opened = true;
                            this.GetSession();
                        }
                    }
                }
            }
            else
            {
                // Bluetooth path: one ping at the current rate and a fixed 500 ms wait. GetSession
                // runs whether or not the ping succeeded, and opened stays false, so this branch
                // returns false.
                SendPing();
                Thread.Sleep(500);  //wait for those incoming commands to be processed.
                if (connected)
                { 
                    this.GetSession();
                }
                else
                {
                    this.GetSession();
                }
            }
            return opened;
        }

        /// <summary>
        /// This method will send the command to the device.
        /// </summary> 
        /// <param name="cmd">Array of bytes to be sent</param>
        private void SendCommand(byte[] cmd)
        {
            try
            {
                // Pending input is cleared before the write so the next reply is not mixed with
                // leftover bytes. Write exceptions are swallowed; callers only notice through the
                // timeout or the state.
                if (this.serialPort.checkReadBufferCount() > 0)
                {
                    this.serialPort.clearReadBuffer();
                }
                this.serialPort.Write(cmd);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This method makes sure the absolute paths for the extraction are cleared before an extraction process begins.
        /// </summary>
        public void ResetExtractData()
        {
            // Empty paths mean "not downloaded" to rmlExtractComplete, rmhExtractComplete and the
            // rml/rmh guard in SendDataExtract, so this must run before a new extraction.
            this.dataRequest.absoluteRmcFilePath = "";
            this.dataRequest.absoluteRmhFilePath = "";
            this.dataRequest.rmhFileCrc = 0;
            this.dataRequest.rmhFileSize = 0;

            this.dataRequest.absoluteRmlFilePath = "";
            this.dataRequest.rmlFileCrc = 0;
            this.dataRequest.rmlFileSize = 0;

        }

        /// <summary>
        /// This method corrects the records file for abnormal cases.
        /// </summary>
        /// <param name="extractHistory">Was the extraction mode for history requested?</param>
        /// <param name="extractLog">Was the extraction mode for log files requested?</param>
        public void ExtractFileErrorHandling(bool extractHistory, bool extractLog, bool userAborted = false)
        {
            try
            {
                string recordsPath = "";
                string historyPath = "";
                string logPath = "";

                if (this.dataRequest.absoluteRmcFilePath != "")
                {
                    recordsPath = Path.GetFullPath(this.dataRequest.absoluteRmcFilePath);
                    logPath = Path.GetDirectoryName(recordsPath) + @"\" + Path.GetFileNameWithoutExtension(recordsPath) + ".rml";
                    historyPath = Path.GetDirectoryName(recordsPath) + @"\" + Path.GetFileNameWithoutExtension(recordsPath) + ".rmh";

                    // A history download counts as failed when it was requested but its path is
                    // still empty. The partial file is removed and a note is appended to the
                    // records file.
                    if ((extractHistory) && (!this.rmhExtractComplete))
                    {
                        //Delete a half baked file if it exists...
                        if (File.Exists(historyPath))
                        {
                            File.Delete(historyPath);
                        }

                        // userAborted changes only the history note. The log note below always
                        // reports a download error.
                        if (userAborted)
                        {
                            //Let the user know what happened...
                            using StreamWriter writer = new StreamWriter(recordsPath, true);
                            writer.WriteLine("");
                            writer.WriteLine("[History]");
                            writer.WriteLine("USER ABORTED OPERATIONS!");
                            writer.Close();
                        }
                        else
                        {
                            //Let the user know what happened...
                            using StreamWriter writer = new StreamWriter(recordsPath, true);
                            writer.WriteLine("");
                            writer.WriteLine("[History]");
                            writer.WriteLine("ERROR DOWNLOADING HISTORY FILE!");
                            writer.Close();
                        }
                    }

                    // Same rule for the log file: requested but its path is still empty.
                    if ((extractLog) && (!this.rmlExtractComplete))
                    {
                        //Delete a half baked file if it exists...
                        if (File.Exists(logPath))
                        {
                            File.Delete(logPath);
                        }

                        //Let the user know what happened...
                        using StreamWriter writer = new StreamWriter(recordsPath, true);
                        writer.WriteLine("");
                        writer.WriteLine("[Log]");
                        writer.WriteLine("ERROR DOWNLOADING LOG FILE!");
                        writer.Close();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This method will stop the currentData Extraction.
        /// </summary>
        public void StopArmExtract()
        {
            // The same call Idle.GetRequestCommand makes, so reading DownloadProgress while idle
            // has this effect too.
            this.dataRequest._armExtract.ExtractionHandler(true);
        }


        /// <summary>
        /// This command sends a ping command and expects and idle return packet.
        /// changes context state: Yes -> Idle
        /// </summary>
        public void SendPing()
        {
            // The state is set before the bytes are sent so the reply is parsed by Ping and not by
            // the previous state. The same order holds in every request method below.
            this.dataRequest.armCommand = new Ping(dataRequest);
            this.SendCommand(dataRequest.GetRequestCommand());
        }

        /// <summary>
        /// This method will send the data extraction command...
        /// </summary>
        /// <param name="fileType">Type of data to request... issues request for one file type at a time</param>
        public void SendDataExtract(Communication.FileType fileType)
        {
            // Handles one file type per call. rml and rmh start only when the records file path
            // exists; otherwise nothing is sent and the state is unchanged. rmc only switches
            // state and copies the working directory.
            switch (fileType)
            {
                case (FileType.rml):
                    {
                        if (this.dataRequest.absoluteRmcFilePath != "")
                        {
                            this.dataRequest.armCommand = new ExtractData(dataRequest);
                            // The extraction command goes through the Comm passed in, not
                            // SendCommand. The read buffer is not cleared and the context timeout
                            // is not started.
                            dataRequest.GetSetCommand(serialPort, fileType);
                        }
                        break;
                    }
                case (FileType.rmh):
                    {
                        if (this.dataRequest.absoluteRmcFilePath != "")
                        {
                            this.dataRequest.armCommand = new ExtractData(dataRequest);
                            dataRequest.GetSetCommand(serialPort, fileType);
                        }
                        break;
                    }
                case (FileType.rmc):
                    {
                        this.dataRequest.armCommand = new CreateRmcFile(dataRequest);
                        this.dataRequest.WorkingDirectory = this.workingDirectory;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// This method will send only RMC file extraction commands...
        /// </summary>
        public void SendDataExtract(int configurationIterator)
        {
            // Offsets up to 32 send a set command carrying the offset. Above 32 only the request
            // builder runs, which starts the timeout but writes nothing.
            if (configurationIterator <= 32)
            {
                this.SendCommand(this.dataRequest.GetSetCommand(configurationIterator));
            }
            else
            {
                this.dataRequest.GetRequestCommand();
            }
        }

        /// <summary>
        /// This method will request the serial number of the connected ARM device.
        /// Note: That the converstion of the serial number to a human understandable
        /// number happens at a different time and the property can should /will be used for the
        /// serial number off the ARM devices.
        /// </summary>
        public void RequestSerialNumber()
        {
            this.dataRequest.armCommand = new SerialNumber(dataRequest);
            this.SendCommand(dataRequest.GetRequestCommand());
        }

        /// <summary>
        /// This method will send a request to the ARM to give the Date and Time of day
        /// </summary>
        public void RequestArmDateTime()
        {
            this.dataRequest.armCommand = new ArmDateTime(dataRequest);
            this.SendCommand(dataRequest.GetRequestCommand());
        }

        /// <summary>
        /// This method will set the time of day on the ARM device as the machine sending the 
        /// command is UTC.
        /// </summary>
        public void SetArmDateTime()
        {
            this.dataRequest.armCommand = new ArmDateTime(dataRequest);
            // The device clock is set from the PC's UTC time, not local time.
            this.SendCommand(dataRequest.GetSetCommand(DateTime.UtcNow));
        }


        /// <summary>
        /// This method will request the number of motor strokes for the motor assembly.
        /// </summary>
        public void RequestMotorTally()
        {
            this.dataRequest.armCommand = new MotorTally(dataRequest);
            this.SendCommand(dataRequest.GetRequestCommand());
            // Busy-waits with no sleep until ProcessData moves the state off MotorTally or the
            // 5000 ms timeout passes. The calling thread is blocked throughout. The same pattern
            // is used in the waits below.
            while (this.dataRequest.armCommand.GetType().Equals(typeof(MotorTally)))
            {
                if (Timeout)
                {
                    return;
                }
                else
                {
                    //Wait for the command to process
                }
            }
        }

        /// <summary>
        /// This methode will request the motor configuration off the device.
        /// </summary>
        public void RequestMotorConfig()
        {
            this.dataRequest.armCommand = new MotorConfiguration(dataRequest);
            this.SendCommand(dataRequest.GetRequestCommand());
            while (this.dataRequest.armCommand.GetType().Equals(typeof(MotorConfiguration)))
            {
                if (this.Timeout)
                {
                    return;
                }
                else
                {
                    //Wait for the command to process
                }
            }
        }

        /// <summary>
        /// This method will set the device name on the NorleNor device. the device name
        /// can be up to 60 characters long and will shorten the name to the desired length if needed.
        /// </summary>
        /// <param name="deviceName">String to be set as the device name.</param>
        public void SetDeviceName(string deviceName)
        {
            String tempDeviceName = "";
            tempDeviceName = deviceName;
            // Truncated to 60 characters before encoding. ASCII encoding turns any non-ASCII
            // character into '?', so the device gets one byte per character.
            if (tempDeviceName.Count() > 60)
            {
                tempDeviceName = tempDeviceName.Substring(0, 60);
            }
            byte[] deviceNameByteArray = System.Text.Encoding.ASCII.GetBytes(tempDeviceName);
            this.dataRequest.armCommand = new ArmConfiguration(dataRequest);
            // Offset 30 is the device name slot, the same offset RequestDeviceName reads and
            // ArmConfig decodes.
            this.SendCommand(this.dataRequest.GetSetCommand(30, deviceNameByteArray));
        }

        /// <summary>
        /// This method will request the device name
        /// </summary>
        public void RequestDeviceName()
        {
            this.dataRequest.armCommand = new ArmConfiguration(dataRequest);
            this.SendCommand(this.dataRequest.GetRequestCommand(30));
            while (this.dataRequest.armCommand.GetType().Equals(typeof(ArmConfiguration)))
            {
                if (this.Timeout)
                {
                    return;
                }
                else
                {
                    //Wait for the command to process
                }
            }
        }

        /// <summary>
        /// This method will set the baudrate on the device
        /// </summary>
        public void SetBaudrate(int _baudrate)
        {
            // Only the value sent to the device is stored. The local port rate is not changed
            // here.
            this.requestedBaudrate = _baudrate;
            this.dataRequest.armCommand = new Baudrate(dataRequest);
            this.SendCommand(this.dataRequest.GetSetCommand(this.requestedBaudrate));
        }

        /// <summary>
        /// Method to request the ARM protocol version.
        /// </summary>
        public void RequestArmProtocol()
        {
            this.dataRequest.armCommand = new ArmProtocol(dataRequest);
            this.SendCommand(this.dataRequest.GetRequestCommand());
        }

        /// <summary>
        /// Method to request the battery information.
        /// </summary>
        public void RequestBatteryInformation()
        {
            this.dataRequest.armCommand = new BatteryInformation(dataRequest);
            this.SendCommand(this.dataRequest.GetRequestCommand());
            while (this.dataRequest.armCommand.GetType().Equals(typeof(BatteryInformation)))
            {
                if (this.Timeout)
                {
                    return;
                }
                else
                {
                    //Wait for the command to process
                }
            }
        }

        /// <summary>
        /// This method will request the ARM software version.
        /// </summary>
        public void RequestArmSoftwareVersion()
        {
            this.dataRequest.armCommand = new ArmSoftwareVersion(dataRequest);
            this.SendCommand(this.dataRequest.GetRequestCommand());
            while (this.dataRequest.armCommand.GetType().Equals(typeof(ArmSoftwareVersion)))
            {
                if (this.Timeout)
                {
                    return;
                }
                else
                {
                    //Wait for the command to process
                }
            }
        }

        /// <summary>
        /// This method will request the ARM bootloader version.
        /// </summary>
        public void RequestArmBootloaderVersion()
        {

            this.dataRequest.armCommand = new ArmBootLoaderVersion(dataRequest);
            this.SendCommand(this.dataRequest.GetRequestCommand());
            while (this.dataRequest.armCommand.GetType().Equals(typeof(ArmBootLoaderVersion)))
            {
                if (this.Timeout)
                {
                    return;
                }
                else
                {
                    //Wait for the command to process
                }
            }
        }



        public void SetStream(STREAMING mode)
        {
            if (mode == STREAMING.ENABLE)
            {
                this.dataRequest.armCommand = new EnableStream(dataRequest);
            }
            else
            {
                this.dataRequest.armCommand = new DisableStream(dataRequest);
            }
            this.SendCommand(this.dataRequest.GetRequestCommand());
        }

        public int SetMode(MODE mode = MODE.NORMAL)
        {
            int ret = 0;
            // The return value is always 0 whatever the outcome.
            if ((mode == MODE.NORMAL))
            {
                this.dataRequest.armCommand = new NormalMode(dataRequest);
            }
            else
            {
                this.dataRequest.armCommand = new MaintenanceMode(dataRequest);
            }
            this.SendCommand(dataRequest.GetRequestCommand());
            return ret;
        }

        /// <summary>
        /// This method is used to Get Session.
        /// </summary>
        public void GetSession()
        {
            this.dataRequest.armCommand = new Session(dataRequest);
            this.SendCommand(this.dataRequest.GetRequestCommand());
        }

        private void SendCreateConfigurationFile()
        {
            // Collected lines are cleared, but the iterator is not reset. The first block
            // requested is whatever offset the iterator holds.
            this.armConfigurationData.Clear();
            requestArmConfigEntireBlock();

        }

        public void ExitPostExtractState()
        {
            // Only the current state's set-command builder runs. Its bytes are not written to the
            // port here.
            this.dataRequest.GetSetCommand();
        }

        /// <summary>
        /// Frame layout: CMD_SET_UNIT_CONFIG, 2-byte little-endian length, offset byte, data, CRC16
        /// over offset and data. The length counts offset, data and CRC bytes.
        /// </summary>
        private void SetArmConfig(int configOffSet, byte[] data)
        {
            //clear and add command //adding offset to data//get crc////get total length/////store length/////compile///

            //Adding Offset to data
            byte[] offsetByte = { (byte)(configOffSet) };
            // The offset is cast to byte, so only its low 8 bits are sent.
            byte[] finalData = oCRC.AppendBytes(offsetByte, data);

            //Get CRC
            finalData = oCRC.AppendBytes(finalData, oCRC.CRC16(finalData, 0));

            //Get total bytes
            int length = finalData.Count();
            // Example: a total of 300 bytes goes out as 0x2C, 0x01.
            byte[] calculatedLength = { (byte)(length & 0xFF), (byte)((length >> 8) & 0xFF) };

            //Compile and send
            byte[] compiledData = oCRC.AppendBytes(CONSTANTS.CMD_SET_UNIT_CONFIG, calculatedLength);
            compiledData = oCRC.AppendBytes(compiledData, finalData);
            this.SendCommand(compiledData);
        }


        public void RequestArmConfig(int configOffSet)
        {
            byte[] offsetByte = { (byte)(configOffSet) };
            byte[] cmd = oCRC.AppendBytes(CONSTANTS.CMD_UNIT_CONFIG, offsetByte);
            this.SendCommand(cmd);
        }

        /// <summary>
        /// This method will handle an armConfigurationResponse.
        /// </summary>
        /// <param name="_rawData">The raw data from the port</param>
        private void ArmConfig(int[] _rawData)
        {
            // Scans for the success prefix followed by the second byte of CMD_UNIT_CONFIG. The
            // length is at +2/+3 (little-endian), the offset at +4 and the payload from +5.
            int cmdStart = -1;
            byte[] localData = _rawData.Select(i => (byte)i).ToArray();
            for (int x = 0; x < (localData.Count() - 1); x++)
            {
                if (localData[x] == CONSTANTS.CMD_SUCCESS_PREFIX && localData[x + 1] == CONSTANTS.CMD_UNIT_CONFIG[1])
                {
                    cmdStart = x;
                    break;
                }
            }

            // Payload length is the declared length minus 3; a declared 15 copies 12 bytes. A
            // declared length under 3, or a packet shorter than the declared length, throws here.
            if (cmdStart >= 0)
            {
                //Grab the size of the response
                int blockSize = localData[cmdStart + 2] + (localData[cmdStart + 3] << 8);
                //copy out the offset
                //trim off head and tail
                byte[] data = new byte[blockSize - 3];
                Array.Copy(localData, (cmdStart + 5), data, 0, data.Length);

                byte configOffSet = localData[cmdStart + 4];

                // Only offset 30, the device name, is decoded. Other offsets are ignored.
                switch (configOffSet)
                {
                    case (30):
                        {
                            dataRequest.DeviceName = System.Text.Encoding.ASCII.GetString(data);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }

        public int ArmConfigIterator
        {
            get
            {
                return this.armConfigIterator;
            }
        }

        public void requestArmConfigEntireBlock()
        {
            // The request is CMD_UNIT_CONFIG followed by the current iterator as the offset byte,
            // with no length or CRC.
            byte[] offsetByte = { (byte)(this.armConfigIterator) };
            byte[] cmd = oCRC.AppendBytes(CONSTANTS.CMD_UNIT_CONFIG, offsetByte);
            this.SendCommand(cmd);
        }

        /// <summary>
        /// This method will handle an ArmRmcFileResponse
        /// </summary>
        private void ArmRmcFile(int[] _rawData)
        {
            // Each reply adds one "Config_NN=" line with the payload as spaced hex. For example,
            // offset 7 with bytes 01 AB gives "Config_07=01 AB".
            int cmdStart = -1;
            bool valid = false;
            byte[] localData = _rawData.Select(i => (byte)i).ToArray();
            for (int x = 0; x < (localData.Count() - 1); x++)
            {
                if (localData[x] == CONSTANTS.CMD_SUCCESS_PREFIX && localData[x + 1] == CONSTANTS.CMD_UNIT_CONFIG[1])
                {
                    cmdStart = x;
                    valid = true;
                    break;
                }
                else if (localData[x] == CONSTANTS.CMD_FAILURE_PREFIX && localData[x+1] == CONSTANTS.CMD_UNIT_CONFIG[1])
                {
                    //Next one
                    string value = "Config_" + armConfigIterator.ToString("00") + "=";
                    armConfigurationData.Add(value);
                    cmdStart = -1;
                    valid = true;
                    break;
                }
            }

            if (cmdStart >= 0)
            {
                int blockSize = localData[cmdStart + 2] + (localData[cmdStart + 3] << 8);
                //copy out the offset
                //trim off head and tail
                byte[] data = new byte[blockSize - 3];
                Array.Copy(localData, (cmdStart + 5), data, 0, data.Length);
                string configAsString = "Config_" + armConfigIterator.ToString("00") + "=" + BitConverter.ToString(data).Replace("-", " ");

                //Create ini file here going by offset.....
                armConfigurationData.Add(configAsString);
            }

            if (valid)
            {
                // Offsets 0 to 31 are read, 32 blocks in all, with 250 ms between requests. After
                // 31 the iterator wraps to 0 and no further request is sent.
                if (armConfigIterator < 31)
                {
                    armConfigIterator += 1;
                    Thread.Sleep(250);
                    this.requestArmConfigEntireBlock();
                }
                else
                {
                    armConfigIterator = 0;
                }
            }
            else
            {
                //Error
                // An unrecognised reply logs the raw bytes and stops the walk without advancing
                // the iterator.
                armConfigurationData.Add("failed to grab config.. =" + BitConverter.ToString(localData).Replace("-", " "));
            }
        }

        #endregion
        #region Interface Methods

        public void ClosePort()
        {
            this.serialPort.ClosePort();
        }

        public bool IsPortOpen()
        {
            return this.serialPort.port.IsOpen;
        }

        public int BaudRate()
        {
            return this.serialPort.port.BaudRate;
        }

        #endregion

        /// <summary>
        /// Returns The State of the Arm
        /// </summary>
        public Type currentState
        {
            get
            {
                // Any exception reading the state, such as a null state, is reported as Idle. The
                // polling loops then treat it as success.
                try
                {
                    return dataRequest.armCommand.GetType();
                }
                catch (Exception)
                {
                    return typeof(Idle);
                }
            }
        }
    }
}
