using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Communication;

namespace NorleNor.ArmCore
{
    /// <summary>
    /// Default abstract class to represnent the ARM Command States.
    /// </summary>
    public abstract class ArmCommandState
    {

        /// <summary>
        /// Protected memeber variable for all abstracted classes.
        /// </summary>
        protected byte sessionInfo = 255;   //protected memeber variable for all abstracted classes
        /// <summary>
        /// Protected memeber variable for all abstracted classes.
        /// </summary>
        protected CRC oCRC = new CRC();                             //anther protected memeber variable that will be used across all abstracted classes

        /// <summary>
        /// This is the ARM command request context that all objects will reference
        /// </summary>
        protected ArmCommandContext _armRequest;

        /// <summary>
        /// This is the ARM command request context that all objects will contain
        /// </summary>
        public ArmCommandContext armRequest
        {
            // Every state must hold the shared context. StateResolution writes the next state into
            // it.
            get
            {
                return _armRequest;
            }
            set
            {
                _armRequest = value;
            }
        }

        /// <summary>
        /// This method is the abstract Process data method to be implemented by the child states to process the data.
        /// </summary>
        /// <param name="data">Raw data recieved from Serial Port</param>
        public abstract void ProcessData(int[] data);

        /// <summary>
        /// This method is the abstract Process data method to be implemented by the child states to process the data.
        /// This does not implement a request: It will return an empty byte[] until otherwise implememted.
        /// </summary>
        public abstract byte[] GetRequestCommand();

        /// <summary>
        /// This method is the abstract Process data method to be implemented by the child states to process the data.
        /// This does not implement a request: It will return an empty byte[] until otherwise implememted.
        /// </summary>
        public virtual byte[] GetRequestCommand(int integerValue)
        {
            // Default overloads ignore their arguments and return the plain request bytes. A state
            // that does not override a set overload sends its request command instead.
            return GetRequestCommand();
        }

        /// <summary>
        /// This method is the abstract Process data method to be implemented by the child states to process the data.
        /// This does not implement a request: It will return an empty byte[] until otherwise implememted.
        /// </summary>
        public virtual byte[] GetSetCommand()
        {
            return GetRequestCommand();
        }

        /// <summary>
        /// This method is the abstract Process data method to be implemented by the child states to process the data.
        /// This does not implement a request: It will return an empty byte[] until otherwise implememted.
        /// </summary>
        public virtual byte[] GetSetCommand(int integerValue)
        {
            return GetRequestCommand();
        }

        /// <summary>
        /// This method is the abstract Process data method to be implemented by the child states to process the data.
        /// This does not implement a request: It will return an empty byte[] until otherwise implememted.
        /// </summary>
        public virtual byte[] GetSetCommand(string stringValue)
        {
            return GetRequestCommand();
        }

        /// <summary>
        /// This method is the abstract Process data method to be implemented by the child states to process the data.
        /// This does not implement a request: It will return an empty byte[] until otherwise implememted.
        /// </summary>
        public virtual byte[] GetSetCommand(DateTime dateTimeValue)
        {
            return GetRequestCommand();
        }

        /// <summary>
        /// This method is the abstract Process data method to be implemented by the child states to process the data.
        /// This does not implement a request: It will return an empty byte[] until otherwise implememted.
        /// </summary>
        public virtual byte[] GetSetCommand(int integerValue, byte[] byteArrayValue)
        {
            return GetRequestCommand();
        }

        /// <summary>
        /// This method is the abstract Process data method to be implemented by the child states to process the data.
        /// This does not implement a request: It will return an empty byte[] until otherwise implememted.
        /// </summary>
        public virtual void GetSetCommand(Comm commValue, Communication.FileType fileType)
        {
            // The request bytes are built and discarded. Nothing is written to the port unless a
            // state overrides this.
            GetRequestCommand();
        }

        /// <summary>
        /// This method is the abstract processor... this method is implemeneted in the lightweight classes to determin how to handle an error.
        /// </summary>
        /// <param name="error"></param>
        protected abstract void StateResolution(bool error);

        /// <summary>
        /// standard private method for converting integer array to bytes.
        /// </summary>
        /// <param name="data">int[] to be converted</param>
        /// <returns>bytes</returns>
        protected byte[] ConvertIntArrayToByteArray(int[] data) 
        {
            // Each int keeps only its low byte on the little-endian platform, so 0x1FF becomes
            // 0xFF.
            List<byte> bytes = new List<byte>(data.GetUpperBound(0));
            foreach (int value in data)
            {
                bytes.Add(BitConverter.GetBytes(value)[0]);
            }
            return bytes.ToArray();
        }

    }

    /// <summary>
    /// This class contains the idle state, where the object will just wait for a command.
    /// </summary>
    class Idle : ArmCommandState 
    {
        public Idle(ArmCommandState armCommand)
            :this(armCommand.armRequest)
        {
        }

        public Idle(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }

        public override byte[] GetRequestCommand() 
        {
            // Reaching Idle's request builder tells the extractor to stop. The empty array means
            // nothing is sent.
            this.armRequest._armExtract.ExtractionHandler(true);
            return new byte[0]; 
        }
        
        public override void ProcessData(int[] data) 
        { 
            // Idle only echoes incoming values to the console and never changes state.
            Console.Write("IDLE - DATA OUTPUT :");
            foreach (int output in data)
            {
                Console.Write(" " + output.ToString());
            }
        }
        protected override void StateResolution(bool error) 
        { 
        }
    }

    /// <summary>
    /// This class contains the data for processing the ping command.
    /// </summary>
    class Ping : ArmCommandState 
    {
        bool serialEmbeddedPacket = false;
        int[] rawData;
        bool connected = false;

        public Ping(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        {
        }

        public Ping(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
            this.connected = _armRequest.connected;
        }

        public override byte[] GetRequestCommand()
        {
            return new byte[6]{0x21,0x00,0x00,0x00,0x3A,0xC5};
        }

        public override void ProcessData(int[] data)
        {
            
            List<int> values = data.ToList();
            List<int> expectedData = CONSTANTS.CMD_PING_RESPONSE.Select(b => (int)b).ToList();
            bool result = false;
            // Succeeds on an exact 6-byte echo of the ping at any offset, e.g. a leading stray
            // byte before 21 00 00 00 3A C5. It also succeeds on the header 21 00 04 00 at any
            // offset. Anything else fails.
            for (int x = 0; x < data.Count(); x++)
            {
                // Near the end Take returns fewer than six values, and SequenceEqual is false
                // rather than going out of range.
                if (values.Skip(x).Take(expectedData.Count()).SequenceEqual(expectedData))
                {
                    result = true;
                    break;
                }
                else if ((x + 3 < values.Count) && (values[x] == 0x21) && (values[x + 1] == 0x00) && (values[x + 2] == 0x04) && (values[x + 3] == 0x00))
                {
                    result = true;
                    serialEmbeddedPacket = true;
                    rawData = data;
                    break;
                }
            }

            if (result == true)
            {
                connected = true;
                this.StateResolution(false);
            }
            else
            {
                // A failed match clears the connected flag as well as moving to CommandFailed.
                connected = false;
                this.StateResolution(true);
            }
        }

        private void SetPropertiesForContext()
        {
            this.armRequest.connected = connected;
        }

        protected override void StateResolution(bool error) 
        {
            // The flag must reach the context before the state swap. ARM.ProcessData reads it
            // right after this returns, and the polling loops may act as soon as the state
            // changes.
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
    }

    /// <summary>
    /// This class will enable the streaming mode for the ARM device.
    /// </summary>
    class EnableStream : ArmCommandState 
    {

        public EnableStream(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        {
        }

        public EnableStream(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }

        public override byte[] GetRequestCommand()
        {
            return CONSTANTS.CMD_ENABLE_STREAMING;
        }

        public override void ProcessData(int[] _data)
        {
            byte[] data = ConvertIntArrayToByteArray(_data);
            byte[] goodResult = CONSTANTS.CMD_STREAMING_SUCCESS;
            // Passes when every distinct byte of CMD_STREAMING_SUCCESS appears somewhere in the
            // reply. Order, count and extra bytes are ignored.
            if (!(goodResult.Except(data).Any()))
            {
                this.StateResolution(false);
            }
            else
            {
                this.StateResolution(true);
            }
        }

        protected override void StateResolution(bool error)
        {
            if (error)
            {
                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                this.armRequest.armCommand = new Idle(this);
            }
        }
    }

    /// <summary>
    /// This class will disable the streaming mode for the ARM device.
    /// </summary>
    class DisableStream : ArmCommandState
    {

        public DisableStream(ArmCommandState armCommand)
            : this(armCommand.armRequest)
        {
        }

        public DisableStream(ArmCommandContext _armRequest)
        {
            this.armRequest = _armRequest;
        }

        public override byte[] GetRequestCommand()
        {
            return CONSTANTS.CMD_DISABLE_STREAMING;
        }

        public override void ProcessData(int[] _data)
        {
            byte[] data = ConvertIntArrayToByteArray(_data);
            byte[] goodResult = CONSTANTS.CMD_STREAMING_SUCCESS;
            // Same loose match as EnableStream. Both states accept the same success bytes.
            if (!(goodResult.Except(data).Any()))
            {
                this.StateResolution(false);
            }
            else
            {
                this.StateResolution(true);
            }
        }

        protected override void StateResolution(bool error)
        {
            if (error)
            {
                this.armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                this.armRequest.armCommand = new Idle(this);
            }
        }
    }
}
