/*
 * Wraps an already configured SerialPort. It opens the port at construction, appends a CRC16 to
 * every outgoing command, and hands incoming bytes as lists to the DataReceived callback. Incoming
 * data arrives through the port's DataReceived event, or on Mono through a background polling
 * thread started each time the port is opened. If the callback is unassigned when bytes arrive,
 * invoking it throws inside the handler's try, and those bytes are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;

namespace Communication
{
    /// <summary>
    /// Provides basic serial port communication.
    /// </summary>
    public class Comm
    {
        //Internal port object (setter exposed through the constructor).
        public SerialPort port;
        //Setter (public delegate exposed).
        public Action<List<int>> DataReceived;

        #region Accessors
        //Port name accessor (getter).
        public string portName
        {
            get
            {
                return port.PortName;
            }
        }
        #endregion

        //CRC obejct
        CRC oCRC = new CRC();


        #region Construction
        /// <param name="_port">SerialPort object that has already been designated a port and had its properties set.</param>
        public Comm(SerialPort _port)
        {
            port = _port;
            // Subscribed before opening, so the handler is already attached once the port can
            // raise events.
            port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
            try
            {
                port.Open();
                ReadOnMono();
            }
            catch (Exception)
            {
                // An open failure is swallowed, so the object still exists with a closed port, and
                // Write then only reports that the port is closed.
                port.Close();
            }
        }
        #endregion

        #region Public Methods`
        void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            List<int> received = new List<int>();
            try
            {
                // Drains everything buffered at this moment; ReadByte returns an int, so each
                // element is 0–255.
                while (port.BytesToRead > 0)
                {
                    received.Add(port.ReadByte());
                }
                // The count check stops an empty list from being passed on when the event fires
                // with nothing left to read.
                if (received != null && received.Count > 0)
                {
                    //Call event handler back in the application
                    DataReceived(received);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mono's SerialPort never raises DataReceived, so a reader thread hands on what arrives
        /// the same way while the port is open.
        /// </summary>
        void ReadOnMono()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Background, so the reader thread does not keep the process alive at exit.
                new System.Threading.Thread(ReadWhileOpen) { IsBackground = true }.Start();
            }
        }

        void ReadWhileOpen()
        {
            try
            {
                // The loop ends when the port closes; when idle it polls every 5 ms, and it passes
                // null event args, which the handler never reads.
                while (port.IsOpen)
                {
                    if (port.BytesToRead > 0)
                        port_DataReceived(port, null);
                    else
                        System.Threading.Thread.Sleep(5);
                }
            }
            catch (Exception)
            {
            }
        }

        public void SetBaudrate(int baud)
        {
            port.BaudRate = baud;
        }

        public void Write(byte[] cmd)
        {
            if (port.IsOpen)
            {
                // CRC16 is seeded with 0xFFFF, and AppendBytes builds the frame actually sent from
                // the command and these CRC bytes.
                byte[] crcBytes = oCRC.CRC16(cmd, 0xFFFF);
                byte[] send = oCRC.AppendBytes(cmd, crcBytes);

                try
                {
                    port.Write(send, 0, send.Length);
                }
                catch (Exception e)
                {
                    // Write errors only go to the console; the caller gets no exception or return
                    // value.
                    Console.Write(string.Format("ERROR - {0}", e.Message));
                }
            }
            else
            {
                Console.Write("PORT IS CLOSED... CAN'T WRITE.");
            }
        }

        public int checkReadBufferCount()
        {
            return port.BytesToRead;
        }

        public int checkWriteBufferCount()
        {
            return port.BytesToWrite;
        }

        public void clearReadBuffer()
        {
            port.DiscardInBuffer();
        }

        public void ClosePort()
        {
            port.Close();
        }

        public void OpenPort()
        {
            port.Open();
            ReadOnMono();
        }
        #endregion
    }
}
