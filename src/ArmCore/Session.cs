/*
 * Defines the command states of a state machine that talks to an Arm device. Each state supplies
 * the request bytes to send and parses the device's reply in ProcessData. Its StateResolution then
 * copies what it parsed onto the shared ArmCommandContext and replaces the context's armCommand
 * with the next state, usually Idle on success or CommandFailed on error. The constructor taking
 * an ArmCommandState reuses the previous state's context, so results accumulate across commands.
 * Most parsers find the success prefix followed by the command's second byte, read a two-byte
 * little-endian length after it, and take the payload from five bytes past the prefix. ArmProtocol
 * reads the stroke limit and tally left by MotorConfiguration and MotorTally, and ExtractData
 * passes on the serial number and times set by SerialNumber and ArmDateTime.
 */
namespace NorleNor.ArmCore
{
    using System;
    using System.Linq;

    using System.Collections.Generic;
    using Communication;

	#region STATE CLASS:  Session

	/// <summary>
	///  State subclass to query the Arm Device for a session
	/// </summary>
	internal class Session : ArmCommandState
	{
		#region constructor
		/// <summary>
		/// Chaining to the context constructor lets the new state take over the context of the
		/// state it replaces, as every state class here does.
		/// </summary>
		public Session( ArmCommandState armCommand )
			: this( armCommand.armRequest )
		{ }

		public Session( ArmCommandContext _armRequest )
		{
			this.armRequest = _armRequest;
		}
		#endregion

		#region public overrides

		public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_GET_SESSION; }

		/// <summary>
		/// Returns the fixed session-open command; unlike the Baudrate and ArmDateTime set
		/// commands, this overload takes no argument.
		/// </summary>
		public override byte[] GetSetCommand() { return Communication.CONSTANTS.CMD_SESSION_OPEN; }

		public override void ProcessData( int[] _data )
        {       
            byte[] data = ConvertIntArrayToByteArray(_data);
            // Fixed six-byte replies matched below alongside the session constants; like those
            // constants, each is compared as a set of byte values.
            byte[] sessionFailureReply = { 63, 48, 0, 0, 98, 185 };
            byte[] sessionEmptySuccessReply = { 33, 48, 0, 0, 159, 0 };

            // Except yields the constant's distinct bytes that are missing from the reply, so this
            // test passes when every byte value of CMD_SESSION_AVAILABLE appears somewhere in the
            // reply, in any order or position. The branches are tried in turn, and the first match
            // decides sessionInfo.
            if (!(CONSTANTS.CMD_SESSION_AVAILABLE.Except(data).Any()))                                  //check if session is available
            {
                // sessionInfo is 0 for available, 2 for busy and 1 otherwise. Passing true means
                // StateResolution makes no transition, so Session stays the current state.
                this.sessionInfo = 0;
                this.StateResolution(true);
            }
            else if (!(CONSTANTS.CMD_SESSION_CONNECTED.Except(data).Any()))                         //check if current session is connected
            {
                this.sessionInfo = 1;
                // Only this branch and the empty-success and failure-reply branches pass false,
                // which moves the machine to Idle.
                this.StateResolution(false);
            }
            else if (!(CONSTANTS.CMD_SESSION_BUSY.Except(data).Any()))                              //check if a session is busy
            {
                this.sessionInfo = 2;
                this.StateResolution(true);
            }
            else if (!(sessionEmptySuccessReply.Except(data).Any()))                                //check for an empty success reply
            {
                this.sessionInfo = 1;
                this.StateResolution(false);
            }
            else if (!(sessionFailureReply.Except(data).Any()))                                     //check for a failure reply
            {
                this.sessionInfo = 1;
                this.StateResolution(false);
            }
            else
            {
                // An unrecognised reply records 1 but, like the available and busy cases, leaves
                // Session in place for a later reply.
                this.sessionInfo = 1;
                this.StateResolution(true);
            }         
        }

		private void SetPropertiesForContext()
		{
			// reset the property of the class for the command state to the request
			this._armRequest.sessionInfo = this.sessionInfo;
		}
		#endregion

		#region protected overrides
		/// <summary>
		/// sessionInfo is copied on every call, whether or not a transition follows; with error
		/// set, armCommand is left unchanged.
		/// </summary>
		protected override void StateResolution( bool error )
		{
			// transfer the commmand state class variables to the armRequest context class variables
			this.SetPropertiesForContext();
			
            if (!error)
            {
                this.armRequest.armCommand = new Idle(this);
            }
		}
		#endregion
    }
    #endregion

	#region STATE CLASS:  SerialNumber

	/// <summary>
    ///  State subclass to query the Arm Device for a serial number
	/// </summary>
	internal class SerialNumber : ArmCommandState
	{
		#region constructor
		public SerialNumber( ArmCommandState armCommand )
			: this( armCommand.armRequest )
		{ }

		public SerialNumber( ArmCommandContext _armRequest)
		{
			this.armRequest = _armRequest;
            // Clears any serial number from an earlier run, so a failed parse leaves the context
            // empty rather than stale.
            _armRequest.SerialNumber = "";
		}
        #endregion

        #region variables
        /// <summary>
        /// Stays empty unless a payload decodes; an empty value is what marks the command as failed
        /// below.
        /// </summary>
        string UnitSerialNumber = "";
        #endregion
        #region public overrides
        public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_UNIT_SERIALNUMBER; }

        public override void ProcessData(int[] data)
        {
            int index = -1;
            // Scans for the success prefix directly followed by the command's second byte;
            // stopping one short keeps data[i + 1] in range.
            for (int i = 0; i < data.Count() - 1; i++)
            {
                if (data[i] == Communication.CONSTANTS.CMD_SUCCESS_PREFIX &&
                   data[i + 1] == Communication.CONSTANTS.CMD_UNIT_SERIALNUMBER[1])
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                // Copies everything from the prefix onward, so the frame offsets below count from
                // the prefix.
                List<int> frame = new List<int>();
                for (int j = index; j < data.Count(); j++)
                {
                    frame.Add(data[j]);
                }

                // A frame of five or fewer elements is never parsed, so frame[2] and frame[3] are
                // read only when present.
                if (frame.Count > 4)
                {
                    // The length field is two bytes, low byte first, and counts three bytes beyond
                    // the payload. The payload starts five bytes after the prefix, so a field of
                    // 07 00 gives a 4-byte payload at frame[5..8].
                    int payloadLength = frame[2] + (frame[3] << 8) - 3;
                    // The second test makes sure the whole payload is present before any byte of
                    // it is read.
                    if (payloadLength > 0 && frame.Count >= 5 + payloadLength)
                    {
                        if (payloadLength == 2)
                        {
                            // Two-byte payload read as a little-endian number, e.g. 39 30 gives
                            // 0x3039 = 12345.
                            UnitSerialNumber = (frame[5] + (frame[6] << 8)).ToString();
                        }
                        else if (payloadLength == 4)
                        {
                            // Four-byte payload read little-endian, with the least significant
                            // byte at frame[5].
                            UnitSerialNumber = (frame[5] + (frame[6] << 8) + (frame[7] << 16) + (frame[8] << 24)).ToString();
                        }
                        else
                        {
                            // Any other payload length goes through this block; an exception here
                            // leaves the serial number empty, and the command then fails below.
                            try
                            {
                                byte[] payload = new byte[6];
                                Array.Copy(frame.ToArray(), 5, payload, 0, payloadLength);
                                UnitSerialNumber = System.Text.Encoding.ASCII.GetString(payload);
                            }
                            catch (Exception )
                            {
                                UnitSerialNumber = ""; //didn't return a number
                            }
                        }
                    }
                }
            }

            // A reply of zero or one element resolves nothing and the state keeps waiting;
            // otherwise an empty serial number counts as an error.
            if (data.Count() > 1)
            {
                bool cmdSuccess;

                if (UnitSerialNumber == "")
                    cmdSuccess = false;
                else
                    cmdSuccess = true;

                this.StateResolution(!cmdSuccess);
            }
        }

		private void SetPropertiesForContext()
		{
			// reset the property of the class for the command state to the request
			this.armRequest.SerialNumber = this.UnitSerialNumber;
		}
		#endregion

		#region protected overrides
		/// <summary>
		/// Both branches copy the serial number to the context first, so on failure the context
		/// receives the empty string.
		/// </summary>
		protected override void StateResolution(bool error)
		{
			if (error)
			{
				// transfer the commmand state class variables to the armRequest context class variables
				this.SetPropertiesForContext();

				this.armRequest.armCommand = new CommandFailed(this);
			}
			else
			{
				// transfer the commmand state class variables to the armRequest context class variables
				this.SetPropertiesForContext();
				
				this.armRequest.armCommand = new Idle(this);

			}
		}
		#endregion
    }
    #endregion

	#region STATE CLASS:  NormalMode

	/// <summary>
	///  State subclass for getting the unit into normal operating mode
	/// </summary>
	internal class NormalMode : ArmCommandState
	{
		#region constructor
		public NormalMode( ArmCommandState armCommand )
			: this( armCommand.armRequest )
		{ }

		public NormalMode( ArmCommandContext _armRequest )
		{
			this.armRequest = _armRequest;
		}
		#endregion

		#region variables
		private int mode = 1;
		#endregion

		#region public overrides
		public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_NORMAL_MODE; }

		public override void ProcessData( int[] _data )
		{
			byte[] data = ConvertIntArrayToByteArray( _data );
			byte[] normalMode = CONSTANTS.CMD_NORMAL_MODE_SUCCESS;
			bool cmdSuccess;

			// Passes when each byte value of the success constant occurs somewhere in the reply,
			// regardless of order or repetition.
			if( !( normalMode.Except( data ).Any() ) ) // verify
			{
				cmdSuccess = true;
			}
			else
			{
				cmdSuccess = false;
			}

			this.StateResolution( !cmdSuccess );
		}

		protected override void StateResolution( bool error )
		{
			// On error nothing changes, so NormalMode remains current and a later reply can still
			// succeed.
			if( error )
			{
			}
			else
			{
				this.armRequest.armCommand = new Idle( this );
			}
		}
		#endregion
    }
    #endregion

	#region STATE CLASS:  MaintenanceMode

	/// <summary>
	///  State subclass for getting the unit into maintenance mode
	/// </summary>
	internal class MaintenanceMode : ArmCommandState
	{
		#region constructor
		public MaintenanceMode( ArmCommandState armCommand )
			: this( armCommand.armRequest )
		{ }

		public MaintenanceMode( ArmCommandContext _armRequest)
		{
			this.armRequest = _armRequest;
		}
        #endregion

        #region public overrides
		public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_MAINTENANCE_MODE; }

		public override void ProcessData( int[] _data )
		{
			byte[] data = ConvertIntArrayToByteArray( _data );
			byte[] maintenanceMode = CONSTANTS.CMD_MAINTENANCE_MODE_SUCCESS;
			bool cmdSuccess;

            if (!(maintenanceMode.Except(data).Any()))                  // verify
			{
				cmdSuccess = true;
			}
			else
			{
				cmdSuccess = false;
			}

			this.StateResolution( !cmdSuccess );
		}

		protected override void StateResolution( bool error )
		{
			// Unlike NormalMode, a reply without the success bytes moves straight to
			// CommandFailed.
			if( error )
			{
				this.armRequest.armCommand = new CommandFailed( this );
			}
			else
			{
				this.armRequest.armCommand = new Idle( this );
			}
		}
		#endregion
	}
	#endregion

	#region STATE CLASS:  Baudrate

	/// <summary>
	///  State subclass for setting the unit's communications baudrate
	/// </summary>
	internal class Baudrate : ArmCommandState
	{
		#region constructor
		public Baudrate( ArmCommandState armCommand )
			: this( armCommand.armRequest )
		{ }

		public Baudrate( ArmCommandContext _armRequest )
		{
            this.armRequest = _armRequest;
        }
		#endregion

		#region public overrides
		/// <summary>
		/// No plain query exists for this state; the command is built by GetSetCommand(int)
		/// instead.
		/// </summary>
		public override byte[] GetRequestCommand() { return null; }

		public override byte[] GetSetCommand( int baudrate )
		{
			// The requested rate is stored on the context as soon as the command is built, before
			// any reply confirms it.
			CRC oCRC = new CRC();
			// set the property of the class for the command state to the request
			this.SetPropertiesForContext( baudrate );

			byte[] b4bps = new byte[4];
			// BitConverter yields the four bytes of the int in the platform's byte order,
			// little-endian on common hardware, so 115200 (0x1C200) becomes 00 C2 01 00.
			Array.Copy( BitConverter.GetBytes( baudrate ), b4bps, BitConverter.GetBytes( baudrate ).Length );

			// The four rate bytes are added after the CMD_BAUD_RATE bytes by AppendBytes.
			byte[] command = oCRC.AppendBytes( CONSTANTS.CMD_BAUD_RATE, b4bps );

			return command;
		}

		public override void ProcessData( int[] _data )
		{
			byte[] data = ConvertIntArrayToByteArray( _data );
			// Only the first two bytes of the baud-rate command are looked for in the reply, as a
			// set of values.
			byte[] command = { CONSTANTS.CMD_BAUD_RATE[ 0 ], CONSTANTS.CMD_BAUD_RATE[ 1 ] };
			bool cmdSuccess;

			if( !( command.Except( data ).Any() ) ) // verify
			{
				cmdSuccess = true;
			}
			else
			{
				cmdSuccess = false;
			}

			this.StateResolution( !cmdSuccess );
        }

		private void SetPropertiesForContext( int baudrate )
		{
			// reset the property of the class for the command state to the request
			this.armRequest.Baudrate = baudrate;
		}

		protected override void StateResolution( bool error )
		{
			// On error the state stays Baudrate, and the context keeps the rate stored by
			// GetSetCommand.
			if( error )
			{
			}
			else
			{
				this.armRequest.armCommand = new Idle( this );
			}
		}
		#endregion
    }
    #endregion

    #region STATE CLASS:  ArmProtocol

    /// <summary>
    ///  State subclass for getting general data about the unit
    /// </summary>
    internal class ArmProtocol : ArmCommandState
    {
        #region variables
        /// <summary>
        /// Working copies of the protocol values; the three maintenance inputs are seeded from the
        /// context in the constructor.
        /// </summary>
        int compressionsPerMinute = 0;
        int compressionDepth = 0;
        int motorStrokesLimit = 0;
        int nextMaintenance = 0;
        double maintenanceTime = 0.0;
        double motorTally = 0;
        double remainingStrokes = 0;
        #endregion

        #region constructor
        public ArmProtocol(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        { }

        public ArmProtocol(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
            // Takes the limit, tally and maintenance target already on the context, so
            // MotorConfiguration and MotorTally must have run first for the estimate below to use
            // values from the device.
            this.motorStrokesLimit = _armRequest.motorStrokesLimit;
            this.motorTally = _armRequest.motorTally;
            this.nextMaintenance = _armRequest.nextMaintenance;
        }
        #endregion

        #region public overrides
        public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_UNIT_PROTOCOL; }

        public override void ProcessData(int[] data)
        {  
            int[] cmdPrefix = { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_UNIT_PROTOCOL[1] };

            int index = -1;

            // A quick set test that both prefix values occur anywhere in the reply, before the
            // exact adjacent pair is searched for.
            if (!(cmdPrefix.Except(data).Any()))
            {
                for (int i = 0; i < data.Count() - 1; i++)
                {
                    if (data[i] == CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == CONSTANTS.CMD_UNIT_PROTOCOL[1])
                    {
                        index = i;
                        break;
                    }
                }

                int payloadLength = -1;
                // Checks that both length bytes exist; the length field counts three bytes beyond
                // the payload.
                if (index >= 0 && index + 3 < data.Length)
                    payloadLength = data[index + 2] + (data[index + 3] << 8) - 3;

                // At least six payload bytes are needed because payload[5] is the highest index
                // read, and the whole payload must lie inside the reply.
                if (payloadLength >= 6 && index + 5 + payloadLength <= data.Length)
                {
                    int[] payload = new int[payloadLength];
                    Array.Copy(data, index + 5, payload, 0, payloadLength);

                    // payload[0] is compressions per minute and payload[2..3] a little-endian
                    // depth; payload[1] is not read.
                    this.compressionsPerMinute = payload[0];
                    this.compressionDepth = payload[2] + (payload[3] << 8);
                    int maintenanceFrequency = payload[4];
                    int compressionType = payload[5];

                    // A positive stroke limit replaces the maintenance target; a zero limit keeps
                    // the target taken from the context in the constructor.
                    if (this.motorStrokesLimit > 0)
                        this.nextMaintenance = this.motorStrokesLimit;

                    remainingStrokes = (double)(this.nextMaintenance - this.motorTally);
                    // Remaining strokes are divided by strokes per minute and then by 60. For
                    // example, limit 100000, tally 40000 and 100 per minute give 60000 / 100 / 60
                    // = 10. A rate of 0 makes the double division give infinity, or NaN when no
                    // strokes remain.
                    maintenanceTime = (double)(this.remainingStrokes / (double)this.compressionsPerMinute / (double)60);

                    this.StateResolution(false);
                }
                else
                {
                    this.StateResolution(true);               
                }
            }
            else
            {
                this.StateResolution(true);
            }
        }

        private void SetPropertiesForContext()
        {
            // reset the property of the class for the command state to the request
            this.armRequest.compressionsPerMinute = this.compressionsPerMinute;
            this.armRequest.compressionDepth = this.compressionDepth;
            this.armRequest.nextMaintenance = this.nextMaintenance;
            this.armRequest.maintenanceTime = this.maintenanceTime;
        }

        /// <summary>
        /// Rate, depth, target and time reach the context even on error, so a failed parse writes
        /// the zeros or constructor values held at that point.
        /// </summary>
        protected override void StateResolution(bool error)
        {
            if (error)
            {
                // transfer the commmand state class variables to the armRequest context class variables
                this.SetPropertiesForContext();

                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                // transfer the commmand state class variables to the armRequest context class variables
                this.SetPropertiesForContext();

                this.armRequest.armCommand = new Idle(this);
            }
        }
        #endregion
    }
    #endregion

    #region  STATE CLASS:  ArmSoftwareVersion

    /// <summary>
    ///  State subclass for getting the unit's software version
    /// </summary>
    internal class ArmSoftwareVersion : ArmCommandState
    {
        #region constructor
        public ArmSoftwareVersion(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        { }

        #region variables
        string armSoftwareVersion = "";
        #endregion
        public ArmSoftwareVersion(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }
        #endregion

        #region public overrides
        public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_UNIT_SW_VERSION; }

        public override void ProcessData(int[] data)
        {
            int index = -1;

            int[] cmdPrefix = { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_UNIT_SW_VERSION[1] };

            // Same set test as ArmProtocol: both prefix values must appear somewhere before the
            // adjacent pair is searched for.
            if (!(cmdPrefix.Except(data).Any()))
            {
                for (int i = 0; i < data.Count() - 1; i++)
                {
                    if (data[i] == CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == CONSTANTS.CMD_UNIT_SW_VERSION[1])
                    {
                        index = i;
                        break;
                    }
                }

                if (index >= 0)
                {
                    // More than four elements from the prefix onward guarantee that both length
                    // bytes can be read.
                    if (data.Count() - index > 4)
                    {
                        // Here the length field counts one byte beyond the payload, not three as
                        // in ArmProtocol.
                        int payloadLength = data[index + 2] + (data[index + 3] << 8) - 1;

                        // Each int is cut to its low byte so the payload can be held as bytes.
                        byte[] bData = Array.ConvertAll<int, byte>(data, delegate(int c)
                        {
                            return (byte)c;
                        });

                        // Two payload bytes are the minimum, since payload[1] is the highest index
                        // read.
                        if (payloadLength >= 2 && index + 5 + payloadLength <= data.Count())
                        {
                            byte[] payload = new byte[payloadLength];
                            Array.Copy(bData, index + 5, payload, 0, payloadLength);

                            // payload[1] packs the major number in its upper six bits and the top
                            // two bits of the minor number in its lower two, while payload[0]
                            // holds the minor's low eight bits. For example, 0D 0D gives major 13
                            // >> 2 = 3 and minor 13 + (1 << 8) = 269, so "3.269".
                            int intPart = payload[1] >> 2;
                            int decHighBits = payload[1] & 0x03;
                            int decPart = ((int)payload[0] + (decHighBits << 8));

                            armSoftwareVersion = intPart.ToString() + "." + decPart.ToString();

                            this.StateResolution(false);
                        }
                        else
                        {
                            this.StateResolution(true);
                        }
                    }
                    else
                    {
                        this.StateResolution(true);
                    }
                }
                else
                {
                    this.StateResolution(true);
                }
            }
            else
            {
                this.StateResolution(true);
            }
        }

        private void SetPropertiesForContext()
        {
            // reset the property of the class for the command state to the request
            this.armRequest.ArmSoftwareVersion = this.armSoftwareVersion;
        }

        /// <summary>
        /// The version is copied even on error, so a failed reply writes the empty string to the
        /// context.
        /// </summary>
        protected override void StateResolution(bool error)
        {
            // transfer the commmand state class variables to the armRequest context class variables
             this.SetPropertiesForContext();
            if (error)
            {
                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                this.armRequest.armCommand = new Idle(this);
            }
        }
        #endregion
    }
    #endregion

    #region  STATE CLASS:  BatteryInformation

    /// <summary>
    ///  State subclass for getting the unit's battery info such as if battery attached and battery charge level
    /// </summary>
    internal class BatteryInformation : ArmCommandState
    {

        #region constructor
        public BatteryInformation(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        { }
        #region variables
        int batterySerialNumber;
        int batteryCharge;
        string batteryExpiration = "";
        #endregion

        public BatteryInformation(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }
        #endregion

        #region public overrides
        public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_BATTERY_INFO; }

        public override void ProcessData(int[] data)
        {
            int index = -1;

            for (int i = 0; i < data.Count() - 1; i++)
            {
                if (data[i] == Communication.CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == Communication.CONSTANTS.CMD_BATTERY_INFO[1])
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                try
                {
                    // Unlike the other parsers, this uses the full length field and copies from
                    // four bytes past the prefix. Missing length bytes or a short reply make the
                    // reads or Array.Copy throw, which the catch turns into an error.
                    int payloadLength = data[index + 2] + (data[index + 3] << 8);
                    int[] payload = new int[payloadLength];
                    Array.Copy(data, index + 4, payload, 0, payloadLength);
                    // Serial number and expiry are little-endian 32-bit values at payload[24..27]
                    // and payload[28..31], and charge is a 16-bit value at payload[6..7]. A
                    // payload under 32 elements throws on these reads.
                    this.batterySerialNumber = payload[24] + (payload[25] << 8) + (payload[26] << 16) + (payload[27] << 24);
                    this.batteryCharge = payload[6] + (payload[7] << 8);
                    int expDate = payload[28] + (payload[29] << 8) + (payload[30] << 16) + (payload[31] << 24);
                    DateTime originDate = System.DateTime.ParseExact("1/1/2000 00:00:00", "M/d/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    // The expiry counts seconds from 1 January 2000 and is shown as year and
                    // month. The escaped slash prints a literal '/' whatever the culture's date
                    // separator. For example, 31622400 seconds, the 366 days of 2000, gives
                    // "2001/01".
                    this.batteryExpiration = (originDate.AddSeconds(expDate)).ToString("yyyy" + @"\/" + "MM");

                    this.StateResolution(false);
                }
                catch (Exception )
                {
                    this.StateResolution(true);
                }                
            }
            else
            {
                this.StateResolution(true);
            }
        }

        private void SetPropertiesForContext()
        {
            // reset the property of the class for the command state to the request
            this.armRequest.batterySerialNumber = this.batterySerialNumber;
            this.armRequest.batteryCharge = this.batteryCharge;
            this.armRequest.batteryExpiration = this.batteryExpiration;
        }

        protected override void StateResolution(bool error)
        {
            // On error nothing is copied, so the context keeps any earlier battery values.
            if (error)
            {
                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                // transfer the commmand state class variables to the armRequest context class variables
                this.SetPropertiesForContext();

                this.armRequest.armCommand = new Idle(this);
            }
        }
        #endregion
    }
    #endregion

    #region  STATE CLASS:  MotorConfiguration

    /// <summary>
    ///  State subclass for getting the unit's motor stroke limit
    /// </summary>
    internal class MotorConfiguration : ArmCommandState
    {
        #region constructor
        public MotorConfiguration(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        { }
        #region variables
        int motorStrokesLimit;
        #endregion
        public MotorConfiguration(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }
        #endregion

        #region public overrides
        public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_MOTOR_CONFIG; }

        public override void ProcessData(int[] data)
        {
            int index = -1;

            for (int i = 0; i < data.Count() - 1; i++)
            {
                if (data[i] == CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == CONSTANTS.CMD_MOTOR_CONFIG[1])
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0 && index + 3 < data.Length)
            {
                // The length field counts one byte beyond the payload; four payload bytes are
                // needed for the 32-bit limit.
                int payloadLength = data[index + 2] + (data[index + 3] << 8) - 1;

                if (payloadLength >= 4 && index + 5 + payloadLength <= data.Length)
                {
                    int[] payload = new int[payloadLength];
                    Array.Copy(data, index + 5, payload, 0, payloadLength);

                    // Little-endian 32-bit value, with the least significant byte first.
                    this.motorStrokesLimit = payload[0] + (payload[1] << 8) + (payload[2] << 16) + (payload[3] << 24);
                    
                    this.StateResolution(false);
                }
                else
                {
                    this.StateResolution(true);
                }
            }
            else
            {
                this.StateResolution(true);
            }
        }

        private void SetPropertiesForContext()
        {
            // reset the property of the class for the command state to the request
            this.armRequest.motorStrokesLimit = this.motorStrokesLimit;
        }

        /// <summary>
        /// Copied on both paths, so a failed read writes 0 to the context, which ArmProtocol treats
        /// as having no limit.
        /// </summary>
        protected override void StateResolution(bool error)
        {
            // transfer the commmand state class variables to the armRequest context class variables
            this.SetPropertiesForContext();

            if (error)
            {
                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                this.armRequest.armCommand = new Idle(this);  
            }
        }
        #endregion
    }
    #endregion

    #region  STATE CLASS:  MotorTally

    /// <summary>
    ///  State subclass for getting the unit's motor stroke tally
    /// </summary>
    internal class MotorTally : ArmCommandState
    {
        #region constructor
        public MotorTally(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        { }
        #region variables
        int motorTally;
        #endregion

        public MotorTally(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }
        #endregion

        #region public overrides
        public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_MOTOR_TALLY; }

        public override void ProcessData(int[] data)
        {
            int index = -1;

            for (int i = 0; i < data.Count() - 1; i++)
            {
                if (data[i] == Communication.CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == Communication.CONSTANTS.CMD_MOTOR_TALLY[1])
                {
                    index = i;
                    break;
                }
            }

            // -1 marks a missing or short header, and it fails the size test below.
            int payloadLength = -1;
            if (index >= 0 && index + 3 < data.Length)
                payloadLength = data[index + 2] + (data[index + 3] << 8) - 1;

            if (payloadLength >= 4 && index + 5 + payloadLength <= data.Length)
            {
                int[] payload = new int[payloadLength];
                Array.Copy(data, index + 5, payload, 0, payloadLength);
                // Little-endian 32-bit stroke count from the first four payload bytes.
                this.motorTally = payload[0] + (payload[1] << 8) + (payload[2] << 16) + (payload[3] << 24);
                this.StateResolution(false);
            }
            else
            {
                this.StateResolution(true);
            }
        }

        private void SetPropertiesForContext()
        {
            // reset the property of the class for the command state to the request
            this.armRequest.motorTally = this.motorTally;
        }

        /// <summary>
        /// A failed read writes 0 as the tally, which ArmProtocol then uses when computing the
        /// remaining strokes.
        /// </summary>
        protected override void StateResolution(bool error)
        {
            // transfer the commmand state class variables to the armRequest context class variables
            this.SetPropertiesForContext();

            if (error)
            {
                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                this.armRequest.armCommand = new Idle(this);               
            }
        }
        #endregion
    }
    #endregion

    #region  STATE CLASS:  DateTime

    /// <summary>
    ///  State subclass for getting the unit's current date and time
    /// </summary>
    internal class ArmDateTime : ArmCommandState
    {
        #region constructor
        public ArmDateTime(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        { }
        #region variables
        string unitTime = "";
        string pcTime = "";
        #endregion

        public ArmDateTime(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }
        #endregion

        #region public overrides
        public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_GET_UNIT_DATETIME; }

        public override byte[] GetSetCommand(DateTime dateTime)
        {
            // Seconds since 2000-01-01 00:00, truncated to int. For example, 2000-01-02 00:00
            // gives 86400 (0x15180), sent as 80 51 01 00 in the platform's byte order,
            // little-endian on common hardware.
            DateTime originDate = new DateTime(2000, 1, 1, 0, 0, 0);
            int secsSinceOriginDate = (int)dateTime.Subtract(originDate).TotalSeconds;

            byte[] secs = BitConverter.GetBytes(secsSinceOriginDate);
            // The four second bytes are added after the CMD_SET_UNIT_DATETIME bytes.
            byte[] command = oCRC.AppendBytes(CONSTANTS.CMD_SET_UNIT_DATETIME, secs);

            return command;
        }

        public override void ProcessData(int[] data)
        {
            int index = -1;

            for (int i = 0; i < data.Count() - 1; i++)
            {
                if (data[i] == Communication.CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == Communication.CONSTANTS.CMD_GET_UNIT_DATETIME[1])
                {
                    index = i;
                    break;
                }
            }

            // A shorter reply, or one without the prefix, leaves the state unchanged, waiting for
            // more data.
            if (index >= 0 && data.Count() > index + 8)
            {
                // The reply must reach index + 8; the seconds are read from the four elements
                // starting four past the prefix.
                int[] payload = new int[4];

                try
                {
                    // The PC time is taken when the reply is parsed, so unitTime and pcTime
                    // describe the same moment.
                    DateTime locTime = DateTime.Now;
                Array.Copy(data, index + 4, payload, 0, 4);
                int unitSec = payload[0] + (payload[1] << 8) + (payload[2] << 16) + (payload[3] << 24);
                DateTime originDate = System.DateTime.ParseExact("1/1/2000 00:00:00", "M/d/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                // Seconds from 1 January 2000, formatted as yyyy/MM/dd HH:mm:ss with literal
                // slashes.
                this.unitTime = (originDate.AddSeconds(unitSec)).ToString("yyyy" + @"\/" + "MM" + @"\/" + "dd" + @" " + "HH:mm:ss");
                this.pcTime = locTime.ToString("yyyy" + @"\/" + "MM" + @"\/" + "dd" + @" " + "HH:mm:ss");
                    this.StateResolution(false);
                }
                catch(Exception )
                {
                    this.StateResolution(true);
                }        
        }
        }

        private void SetPropertiesForContext()
        {
            // reset the property of the class for the command state to the request
            this.armRequest.unitTime = this.unitTime;
            this.armRequest.pcTime = this.pcTime;
        }

        /// <summary>
        /// Both strings are copied even on error, so they may still be empty.
        /// </summary>
        protected override void StateResolution(bool error)
        {
            // transfer the commmand state class variables to the armRequest context class variables
            this.SetPropertiesForContext();

            if (error)
            {
                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                this.armRequest.armCommand = new Idle(this);
            }
        }

        #endregion
    }
    #endregion

    #region  STATE CLASS:  ArmBootLoaderVersion

    /// <summary>
    ///  State subclass for getting the unit's boot loader version
    /// </summary>
    internal class ArmBootLoaderVersion : ArmCommandState
    {
        #region constructor
        public ArmBootLoaderVersion(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        { }

        #region variables
        string bootVersion = "";
        #endregion
        public ArmBootLoaderVersion(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }
        #endregion

        #region public overrides
        public override byte[] GetRequestCommand() { return Communication.CONSTANTS.CMD_UNIT_BOOTLOADER; }

        public override void ProcessData(int[] data)
        {
            int index = -1;

            int[] cmdPrefix = { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_UNIT_BOOTLOADER[1] };

            if (!(cmdPrefix.Except(data).Any()))
            {
                for (int i = 0; i < data.Count() - 1; i++)
                {
                    if (data[i] == CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == CONSTANTS.CMD_UNIT_BOOTLOADER[1])
                    {
                        index = i;
                        break;
                    }
                }

                int payloadLength = -1;
                if (index >= 0 && data.Count() > index + 3)
                    payloadLength = data[index + 2] + (data[index + 3] << 8) - 3;

                // A zero-length payload is accepted and gives an empty version string with
                // success.
                if (payloadLength >= 0 && index + 5 + payloadLength <= data.Length)
                {
                    int[] payload = new int[payloadLength];
                    Array.Copy(data, index + 5, payload, 0, payloadLength);

                    byte[] bData = Array.ConvertAll<int, byte>(payload, delegate(int c)
                    {
                        return (byte)c;
                    });

                    // Each value is cut to its low byte and decoded as ASCII.
                    bootVersion = System.Text.Encoding.ASCII.GetString(bData);

                    this.StateResolution(false);
                }
                else
                {
                    this.StateResolution(true);
                }
            }
            else
            {
                this.StateResolution(true);
            }
        }

        private void SetPropertiesForContext()
        {
            // reset the property of the class for the command state to the request
            this.armRequest.ArmBootVersion = this.bootVersion;
        }

        protected override void StateResolution(bool error)
        {
            // transfer the commmand state class variables to the armRequest context class variables
            this.SetPropertiesForContext();

            if (error)
            {
                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                this.armRequest.armCommand = new Idle(this);
            }
        }
        #endregion
    }
    #endregion

	#region  STATE CLASS:  ArmConfiguration

	/// <summary>
	///  This class has 2 variations (GetRequestCommand).  It is here to keep all the commands that
	///  have to do with retrieving specific configurations from the unit.
	/// </summary>
	internal class ArmConfiguration : ArmCommandState
	{
		#region constructor
		public ArmConfiguration( ArmCommandState armCommand )
			: this( armCommand.armRequest )
		{ }

		public ArmConfiguration( ArmCommandContext _armRequest )
		{
			this.armRequest = _armRequest;
		}
		#endregion

		#region public overrides
		/// <summary>
		/// The parameterless query returns null; callers use the overload that takes a
		/// configuration index.
		/// </summary>
		public override byte[] GetRequestCommand() { return null; }

		/// <summary>
		/// Command to get configuration description strings from the ARM.
		/// Example: SeriesNumber, ModelNumber, ManufactureDate, DeviceName
		/// </summary>
		/// <param name="armConfigIterator">01-Series Number, 03-Model Number, 05-ManufactureDate, 0A6-WLChangeCausesCPRSpeedChangeEnabled, 36-DeviceName</param>
		public override byte[] GetRequestCommand( int armConfigIterator )
		{
			// The index is cast to one byte, so values above 255 keep only their low eight bits.
			byte[] cmdParameter = { (byte)armConfigIterator };
			byte[] command = oCRC.AppendBytes( CONSTANTS.CMD_UNIT_CONFIG, cmdParameter );

			return command;
        }

        /// <summary>
        /// Builds CMD_SET_UNIT_CONFIG, a two-byte little-endian size, then the offset byte, the
        /// data and the CRC16 of offset plus data. The size counts the whole payload, CRC bytes
        /// included; for example, a 300-byte payload gives 2C 01.
        /// </summary>
        public override byte[] GetSetCommand(int armConfigOffSet, byte[] data)
        {
            byte[] cfgOffSet = { (byte)armConfigOffSet };
            byte[] payload = oCRC.AppendBytes(cfgOffSet, data);

            // CRC16 is computed over the offset byte and data only, then appended to them.
            payload = oCRC.AppendBytes(payload, oCRC.CRC16(payload, 0));

            int sizePayload = payload.Count();
            byte[] dataSize = new byte[2] { (byte)(sizePayload & 0xFF), (byte)((sizePayload >> 8) & 0xFF) };

            byte[] command = oCRC.AppendBytes(CONSTANTS.CMD_SET_UNIT_CONFIG, dataSize);
            command = oCRC.AppendBytes(command, payload);

            return command;
        }

		public override void ProcessData( int[] _data )
		{
			int index = -1;
			byte[] data = ConvertIntArrayToByteArray( _data );
            for (int i = 0; i < data.Count() - 1; i++)
			{
				if( data[ i ] == CONSTANTS.CMD_SUCCESS_PREFIX && data[ i + 1 ] == CONSTANTS.CMD_UNIT_CONFIG[ 1 ] )
				{
					index = i;
					break;
				}
			}

			int lengthField = -1;
			// Needs data[index + 4], the configuration byte, as well as the two length bytes.
			if( index >= 0 && index + 4 < data.Length )
				lengthField = data[ index + 2 ] + ( data[ index + 3 ] << 8 );

			// The length field counts three bytes beyond the payload; this test checks that the
			// whole payload is present.
			if( lengthField >= 3 && index + 5 + ( lengthField - 3 ) <= data.Length )
			{
				byte[] payload = new byte[ lengthField - 3 ];
				Array.Copy( data, index + 5, payload, 0, payload.Length );

				// The byte after the length field identifies which configuration the payload
				// holds.
				byte configByte = data[ index + 3 + 1 ]; // always get the character to determine what the payload represents

				switch( configByte )
				{
					// Only configuration 30 is stored, as a UTF-8 device name; other
					// configurations still resolve as success without storing anything.
					case 30:
						armRequest.DeviceName = System.Text.Encoding.UTF8.GetString( payload );
						break;
                }
                this.StateResolution( false );
			}
            else if (data.Count() > 1)
            {
                // A reply of zero or one element leaves the state waiting; longer replies that
                // cannot be parsed fail.
                this.StateResolution(true);
            }
		}

		protected override void StateResolution( bool error )
		{
			if( error )
			{
                this.armRequest.armCommand = new CommandFailed(this);
			}
			else
			{
				this.armRequest.armCommand = new Idle( this);
			}
		}
		#endregion
    }
    #endregion

    #region STATE CLASS:  ExtractData

    /// <summary>
    /// State subclass for the Extract operation
    /// </summary>
    internal class ExtractData : ArmCommandState
    {
        /// <summary>
        /// File details captured from the extractor once it reports success;
        /// SetPropertiesForContext reads them.
        /// </summary>
        string fileName;
        int fileSize = 0;
        int fileCrc = 0;

        #region constructor
        public ExtractData(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        { }

        public ExtractData(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }
        #endregion

        #region public overrides

        /// <summary>
        /// Polled while the extractor runs; each call returns the progress cast to one byte and may
        /// resolve the state. Success stores the file details and moves to PostExtractWait, and a
        /// timeout moves to CommandFailed. If both flags are set in one call, the later failure
        /// transition replaces the first.
        /// </summary>
        public override byte[] GetRequestCommand()
        {
            double fileProgress = this.armRequest._armExtract.DownloadProgress;

            if (this.armRequest._armExtract.ExtractSuccess)
            {
                this.fileName = this.armRequest._armExtract.AbsoluteFileName;
                this.fileSize = this.armRequest._armExtract.FileSize;
                this.fileCrc = this.armRequest._armExtract.FileCrc;

                this.StateResolution(false);
            }

            if (this.armRequest._armExtract.ExtractTimeout)
            {
                this.StateResolution(true);
            }

            return new byte[] { (byte)fileProgress };
        }


        /// <summary>
        /// Starts a download with the port and with SerialNumber, unitTime and pcTime taken from
        /// the context, so those commands should have run first. Results arrive through the polled
        /// GetRequestCommand, not through ProcessData.
        /// </summary>
        public override void GetSetCommand(Comm serialPort, FileType fileType)
        {
            this.armRequest._armExtract.InitializeArmExtract(serialPort, this.armRequest.SerialNumber,
                this.armRequest.unitTime, this.armRequest.pcTime);

            this.armRequest._armExtract.RmcFileName = this.armRequest.absoluteRmcFilePath;

            this.StartArmExtract(fileType);
        }

        private void SetPropertiesForContext()
        {
            // The file kind is chosen by whether the name contains .rmh or .rml; a name containing
            // neither stores nothing.
            if (this.fileName.Contains(".rmh"))
            {
                this.armRequest.absoluteRmhFilePath = this.fileName;
                this.armRequest.rmhFileSize = this.fileSize;
                this.armRequest.rmhFileCrc = this.fileCrc;

                // When an rmc path is set, a [History] section with the file's name, size and CRC
                // is appended to that file, since the StreamWriter opens it in append mode.
                if (this.armRequest.absoluteRmcFilePath != "")
                {
                    using System.IO.StreamWriter outFile = new System.IO.StreamWriter(this.armRequest.absoluteRmcFilePath, true);
                    outFile.WriteLine("");
                    outFile.WriteLine("[History]");
                    outFile.WriteLine(@"File_name=" + this.fileName);
                    outFile.WriteLine(@"File_size=" + this.fileSize);
                    outFile.WriteLine(@"File_CRC=" + this.fileCrc);
                    outFile.Close();
                }
            }
            else if (this.fileName.Contains(".rml"))
            {
                this.armRequest.absoluteRmlFilePath = this.fileName;
                this.armRequest.rmlFileSize = this.fileSize;
                this.armRequest.rmlFileCrc = this.fileCrc;

                // Same as the .rmh case, but appends a [Log] section for the .rml file.
                if (this.armRequest.absoluteRmcFilePath != "")
                {
                    using System.IO.StreamWriter outFile = new System.IO.StreamWriter(this.armRequest.absoluteRmcFilePath, true);
                    outFile.WriteLine("");
                    outFile.WriteLine("[Log]");
                    outFile.WriteLine(@"File_name=" + this.fileName);
                    outFile.WriteLine(@"File_size=" + this.fileSize);
                    outFile.WriteLine(@"File_CRC=" + this.fileCrc);
                    outFile.Close();
                }
            }
        }

        /// <summary>
        /// Left empty because extract progress is read by polling GetRequestCommand.
        /// </summary>
        public override void ProcessData(int[] data) { }

        protected override void StateResolution(bool error)
        {
            if (error)
            {
                // On failure no file details reach the context.
                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                // transfer the commmand state class variables to the armRequest context class variables
                this.SetPropertiesForContext();
                
                this.armRequest.armCommand = new PostExtractWait(this);
            }
        }

        private void StartArmExtract(FileType fileType)
        {
            this.armRequest._armExtract.DownloadFile(fileType);
        }

        #endregion
    }
    #endregion

    /// <summary>
    /// Holding state entered from ExtractData on success; it sends nothing and moves to Idle only
    /// when GetSetCommand is called.
    /// </summary>
    internal class PostExtractWait : ArmCommandState
    {
        #region constructor
        public PostExtractWait(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        { }

        public PostExtractWait(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }
        #endregion

        #region public overrides

        public override byte[] GetRequestCommand()
        {
            return new byte[] { };
        }

        public override byte[] GetSetCommand()
        {
            // Calling this is the only way out of the wait; it switches to Idle and returns an
            // empty command.
            this.StateResolution(false);
            return new byte[] { };
        }

        public override void ProcessData(int[] data) { }

        private void SetPropertiesForContext()
        {
        }

        protected override void StateResolution(bool error)
        {
            // Nothing in this class passes true; if it did, the state would stay unchanged.
            if (error)
            {
            }
            else
            {
                this.armRequest.armCommand = new Idle(this);
            }
        }

        #endregion
    }
}
