using System;
using Communication;
using System.Diagnostics;
using NorleNor.ArmCore.Arm;

namespace NorleNor.ArmCore
{
    /// <summary>
    /// Shared data for all command states. States read and write the public fields, and finish by
    /// assigning a new object to armCommand. That swap is the only completion signal the ARM wait
    /// loops see.
    /// </summary>
    public class ArmCommandContext
    {
        /// <summary>
        /// The object contrains the shared variables between all ARM command states.
        /// 
        /// This class is the context class that is apart of the state model design pattern.
        /// 
        /// </summary>

        private ArmCommandState _armCommand;
        private string workingDirectory;
        public ArmExtract _armExtract = new ArmExtract();
        public int armConfigurationSize;
        public string absoluteRmcFilePath = "";
        public int rmlFileCrc;
        public int rmlFileSize;
        public string absoluteRmlFilePath = "";
        public int rmhFileCrc;
        public int rmhFileSize;
        public string absoluteRmhFilePath = "";
        /// <summary>
        /// Started by any Get...Command overload when it is not running. ProcessData calls Reset,
        /// which stops and zeroes it, so only an unanswered command can time out.
        /// </summary>
        Stopwatch timeout = new Stopwatch();
        private int timeoutMilliseconds = 5000;
        public bool connected = false;

        public string WorkingDirectory
        {
            get
            {
                return workingDirectory;
            }
            set
            {
                workingDirectory = value;
            }
        }

        public bool Timeout
        {
            get
            {
                // Strictly greater: exactly 5000 ms is not yet a timeout.
                if (timeout.Elapsed.TotalMilliseconds > this.timeoutMilliseconds)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public string SerialNumber
        {
            get
            {
                return unitSerialNumber;
            }
            set
            {
                unitSerialNumber = value;
            }
        }
        public int Baudrate
        {
            get
            {
                return baudrate;
            }
            set
            {
                baudrate = value;
            }
        }
        public string unitTime = "";

        public string pcTime = "";
        public string norleNorSoftwareVersion = "";
        public string norleNorBuildDate = "";

        public string ArmSoftwareVersion
        {
            get
            {
                return this.armSoftwareVersion;
            }
            set
            {
                this.armSoftwareVersion = value;
            }
        }
        public string ArmBootVersion
        {
            get
            {
                return this.bootVersion;
            }
            set
            {
                this.bootVersion = value;
            }
        }
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }
            set
            {
                this.deviceName = value;
            }
        }
        protected string unitSerialNumber = ""; //protected variable to allow inheratance to access the memeber variable
        protected string armSoftwareVersion = ""; //protected variable to allow inheratance to access the memeber variable
        protected string bootVersion = ""; //protected variable to allow inheratance to access the memeber variable
        protected string deviceName = ""; //protected variable to allow inheratance to access the memeber variable
        protected int baudrate; //protected variable to allow inheratance to access the memeber variable
        /// <summary>
        /// 255 is the starting value. ARM.ProcessData reads it as a cue to send both the session
        /// set and request commands.
        /// </summary>
        public byte sessionInfo = 255;
        public int compressionsPerMinute = 0;
        public int nextMaintenance = 1200000;
        public int compressionDepth = 0;
        public int motorStrokesLimit = 0;
        public double maintenanceTime = 0;
        public string batteryExpiration = "";
        public double motorTally = 0;
        public int batterySerialNumber = 0;
        public int batteryCharge = 0;

        public ArmCommandState armCommand
        {
            get
            {
                return _armCommand;
            }
            set
            {
                _armCommand = value;
            }
        }

        /// <summary>
        /// This method will process the data.
        /// </summary>
        /// <param name="data"></param>
        public void ProcessData(int[] data)
        {
            // The clock is cleared before the state runs, so a command sent in response to this
            // reply times from zero.
            timeout.Reset();
            _armCommand.ProcessData(data);
        }

        /// <summary>
        /// Clears the clock, so the next command times from zero even after a timeout.
        /// </summary>
        public void ResetTimeout()
        {
            timeout.Reset();
        }

        /// <summary>
        /// This method will return a request command for a data / configuration object.
        /// </summary>
        /// <returns>bytes[]</returns>
        public byte[] GetRequestCommand()
        {
            if (timeout.IsRunning == false)
            {
                timeout.Start();
            }
            return _armCommand.GetRequestCommand();
        }

        public byte[] GetRequestCommand(int integerValue)
        {
            if (timeout.IsRunning == false)
            {
                timeout.Start();
            }
            return _armCommand.GetRequestCommand( integerValue);
        }

        /// <summary>
        /// This method will return the byte array for setting the request.
        /// </summary>
        public byte[] GetSetCommand()
        {
            if (timeout.IsRunning == false)
            {
                timeout.Start();
            }
            return _armCommand.GetSetCommand();
        }

        /// <summary>
        /// This method will return the byte array for setting a configuration object with an integer value.
        /// </summary>
        /// <param name="integerValue">integer value to send with the command</param>
        /// <returns>byte[]</returns>
        public byte[] GetSetCommand(int integerValue)
        {
            if (timeout.IsRunning == false)
            {
                timeout.Start();
            }
            return _armCommand.GetSetCommand(integerValue);
        }

        /// <summary>
        /// This method will return the byte array for setting a configuration object with a string value.
        /// </summary>
        /// <param name="stringValue">string value to send with the command</param>
        /// <returns>byte[]</returns>
        public byte[] GetSetCommand(string stringValue)
        {
            if (timeout.IsRunning == false)
            {
                timeout.Start();
            }
            return _armCommand.GetSetCommand(stringValue);
        }

        /// <summary>
        /// This method will return the byte array for setting a configuration object with a DateTime value.
        /// </summary>
        /// <param name="dateTimeValue">Date and Time to set to device</param>
        /// <returns>byte[]</returns>
        public byte[] GetSetCommand(DateTime dateTimeValue)
        {
            if (timeout.IsRunning == false)
            {
                timeout.Start();
            }
            return _armCommand.GetSetCommand(dateTimeValue);
        }

        /// <summary>
        /// This method will return the byte array for setting a configuration object with an ints and a byte array value.
        /// Designed for the ARMConfiguration since it requires an int and byte path.
        /// </summary>
        /// <param name="integerValue">the configuration object</param>
        /// <param name="byteArrayValue">path size plus path value</param>
        public byte[] GetSetCommand(int integerValue, byte[] byteArrayValue)
        {
            if (timeout.IsRunning == false)
            {
                timeout.Start();
            }
            return _armCommand.GetSetCommand(integerValue, byteArrayValue);
        }

        /// <summary>
        /// This method will set the data extraction command to the commport.
        /// </summary>
        public void GetSetCommand(Comm commValue, FileType fileType)
        {
            // Unlike the other overloads, this one does not start the timeout stopwatch.
            _armCommand.GetSetCommand(commValue, fileType);
        }
    }
}
