using System;

namespace Communication
{
    /// <summary>
    /// Byte 0 is 0x21 for commands that set a value and for success replies, and 0x3F for reads and
    /// failure replies. Byte 1 is the command code. Bytes 2 and 3 are the payload length, low byte
    /// first. The payload follows.
    /// </summary>
    public static class CONSTANTS
    {
        //Define device commands
        public static readonly byte[] CMD_ENABLE_STREAMING = { 0x21, 0x13, 0x02, 0x00, 0x01, 0x00 };
        /// <summary>
        /// The enable/disable, maintenance/normal and open/close pairs differ only in the first
        /// payload byte, 01 or 00.
        /// </summary>
        public static readonly byte[] CMD_DISABLE_STREAMING = { 0x21, 0x13, 0x02, 0x00, 0x00, 0x00 };
        public static readonly byte[] CMD_MAINTENANCE_MODE = { 0x21, 0x10, 0x02, 0x00, 0x01, 0x00 };
        public static readonly byte[] CMD_NORMAL_MODE = { 0x21, 0x10, 0x02, 0x00, 0x00, 0x00 };
        /// <summary>
        /// The length field promises 4 payload bytes, but only the header is here. The caller must
        /// append the payload, as for CMD_SET_UNIT_DATETIME. CMD_SET_UNIT_CONFIG stops before the
        /// length field.
        /// </summary>
        public static readonly byte[] CMD_BAUD_RATE = { 0x21, 0x2D, 0x04, 0x00 };
        public static readonly byte[] CMD_PING = { 0x21, 0x00, 0x00, 0x00 };
        public static readonly byte[] CMD_SESSION_OPEN = { 0x21, 0x30, 0x02, 0x00, 0x01, 0x00 };
        public static readonly byte[] CMD_SESSION_CLOSE = { 0x21, 0x30, 0x02, 0x00, 0x00, 0x00 };
        public static readonly byte[] CMD_SET_UNIT_DATETIME = { 0x21, 0x05, 0x04, 0x00 };
        public static readonly byte[] CMD_SET_UNIT_CONFIG = { 0x21, 0x02 };
        //Success Response Command Prefix
        public static readonly byte CMD_SUCCESS_PREFIX = 0x21;
        //Failure Response Command Prefix
        public static readonly byte CMD_FAILURE_PREFIX = 0x3F;
        //Response ACK
        public static readonly byte CMD_RESPONSE_ACK = 0x06;
        //Response NAK
        public static readonly byte CMD_RESPONSE_NAK = 0x15;
        //Device Unit Serial Number
        public static readonly byte[] CMD_UNIT_SERIALNUMBER = { 0x3F, 0x02, 0x01, 0x00, 0x01 };
        //Device Unit Motor Tally
        public static readonly byte[] CMD_MOTOR_TALLY = { 0x3F, 0x28, 0x01, 0x00, 0x06 };
        /// <summary>
        /// Same command code 0x28 as the tally, pointer and version reads. Only the one-byte
        /// selector differs.
        /// </summary>
        public static readonly byte[] CMD_MOTOR_CONFIG = { 0x3F, 0x28, 0x01, 0x00, 0x05 };
        //Device Unit Protocol
        public static readonly byte[] CMD_UNIT_PROTOCOL = { 0x3F, 0x02, 0x01, 0x00, 0x03 };
        //Device Unit Battery Info
        public static readonly byte[] CMD_BATTERY_INFO = { 0x3F, 0x18, 0x00, 0x00 };
        //Get Device Date/Time
        public static readonly byte[] CMD_GET_UNIT_DATETIME = { 0x3F, 0x05, 0x00, 0x00 };
        //Get Device SW version number
        public static readonly byte[] CMD_UNIT_SW_VERSION = { 0x3F, 0x28, 0x01, 0x00, 0x07 };
        //Get Device Bootloader version number
        public static readonly byte[] CMD_UNIT_BOOTLOADER = { 0x3F, 0x28, 0x01, 0x00, 0x0D };
        //Get Device Unit Config Settings
        public static readonly byte[] CMD_UNIT_CONFIG = { 0x3F, 0x02, 0x01, 0x00 };
        //Get log write pointer
        public static readonly byte[] CMD_LOG_WRITE_POINTER = { 0x3F, 0x28, 0x01, 0x00, 0x01 };
        //Get log read pointer
        public static readonly byte[] CMD_LOG_READ_POINTER = { 0x3F, 0x28, 0x01, 0x00, 0x02 };
        //Retrieve log command
        public static readonly byte[] CMD_RETRIEVE_LOG = { 0x3F, 0x0C, 0x01, 0x00, 0x01 };
        //Data block pointer command
        public static readonly byte[] CMD_DATA_BLOCK = { 0x3F, 0x0D, 0x00, 0x00 };
        //Retrieve log terminate
        public static readonly byte[] CMD_RETRIEVE_LOG_TERMINATE = { 0x3F, 0x0C, 0x01, 0x00, 0x00 };
        //Get history pointer
        public static readonly byte[] CMD_HISTORY_POINTER = { 0x3F, 0x28, 0x01, 0x00, 0x00 };
        //Retrieve history command
        public static readonly byte[] CMD_RETRIEVE_HISTORY = { 0x3F, 0x0B, 0x01, 0x00, 0x01 };
        //Retrieve history terminate
        public static readonly byte[] CMD_RETRIEVE_HISTORY_TERMINATE = { 0x3F, 0x0B, 0x01, 0x00, 0x00 };

        /// <summary>
        /// Zero-length reads of command codes 0x10 and 0x30, whose set forms are the mode and
        /// session commands above.
        /// </summary>
        public static readonly byte[] CMD_GET_MODE = { 0x3F, 0x10, 0x00, 0x00 };
        public static readonly byte[] CMD_GET_SESSION = { 0x3F, 0x30, 0x00, 0x00 };

        //Responses
        //PING COMMAND Response
        public static readonly byte[] CMD_PING_RESPONSE = {0x21, 0x00, 0x00, 0x00, 0x3A, 0xC5 };
        //Define maintenance mode success response
        public static readonly byte[] CMD_MAINTENANCE_MODE_SUCCESS = { 0x21, 0x10, 0x01, 0x00, 0x01 };
        //Define normal mode success response
        public static readonly byte[] CMD_NORMAL_MODE_SUCCESS = { 0x21, 0x10, 0x01, 0x00, 0x00 };
        //Session available response
        public static readonly byte[] CMD_SESSION_AVAILABLE = { 0x21, 0x30, 0x01, 0x00, 0x00, 0x30, 0xA8 };
        //Session connected response
        public static readonly byte[] CMD_SESSION_CONNECTED = { 0x21, 0x30, 0x01, 0x00, 0x01, 0x11, 0xB8 };
        //Session busy response
        public static readonly byte[] CMD_SESSION_BUSY = { 0x21, 0x30, 0x01, 0x00, 0x02 };
        //Stream command success response
        public static readonly byte[] CMD_STREAMING_SUCCESS = { 0x21, 0x13, 0x00, 0x00, 0x09, 0xDF };
        
        //Define device baud rates
        public static readonly Int32 BAUD_RATE_19200 = 19200;
        /// <summary>
        /// readonly fixes only the reference. Writing into any of these arrays changes it for every
        /// later use, so build outgoing frames in a copy.
        /// </summary>
        public static readonly Int32 BAUD_RATE_57600 = 57600;
        public static readonly Int32 BAUD_RATE_115200 = 115200;
        public static readonly Int32 BAUD_RATE_576000 = 576000;


    }
}
