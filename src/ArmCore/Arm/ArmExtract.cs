namespace NorleNor.ArmCore.Arm
{
    using System;
    using System.Collections.Generic;
    using Communication;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Drives one download over a Comm port. Each reply goes to the current State, then the next
    /// state's command is sent, until the state becomes ProcessingFile.
    /// </summary>
    public class ArmExtract
    {
        private Comm serialport;
        private Stopwatch idle = new Stopwatch();
        private CRC oCRC = new CRC();
        private Stopwatch extractTimeout = new Stopwatch();
        private DownloadState download = new DownloadState();
        private bool stopExtraction;

        public bool ExtractSuccess
        {
            get
            {
                // This getter has a side effect. The first read that sees ProcessingFile with its
                // file written also stops listening to the port.
                if (this.download.State.GetType().Equals(typeof(ProcessingFile)) && this.download.data_extract_success)
                {
                    this.serialport.DataReceived -= new Action<List<int>>(this.ProcessData);
                    return true;
                }

                return false;
            }
        }

        public bool ExtractTimeout
        {
            get
            {
                // Counts time since the last reply or restart. Past 5000 ms outside
                // ProcessingFile, or when its file could not be written, the download drops to
                // Idle and the handler is removed. In ProcessingFile the watch restarts, so a
                // finished download never reports a timeout.
                if (this.extractTimeout.ElapsedMilliseconds > 5000L)
                {
                    if (!this.download.State.GetType().Equals(typeof(ProcessingFile)) || !this.download.data_extract_success)
                    {
                        this.download.State = new Idle(this.download);
                        this.serialport.DataReceived -= new Action<List<int>>(this.ProcessData);
                        return true;
                    }
                    else
                    {
                        this.extractTimeout.Restart();
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        public double DownloadProgress
        {
            get { return this.download.DownloadProgress; }
        }

        public string RmcFileName
        {
            set { this.download.RmcFileName = value; }
        }

        public int FileCrc { get { return this.download.filecrc; } }

        public int FileSize { get { return this.download.filesize; } }

        public string AbsoluteFileName
        {
            get
            {
                var filename = "";
                
                // Until a file has been written, the ARM extract date-time string is returned in
                // place of a file name.
                if (this.download.absoluteFileName == null)
                {
                    filename = this.download.armExtractDateTime;
                }
                else
                {
                    filename = this.download.absoluteFileName;
                }

                return filename;
            }
        }

        // Call to setup Class
        public void InitializeArmExtract(Comm _serialport, string serialNumber, string pcExtractDateTime, string armExtractDateTime)
        {
            // The old DownloadState is cleared before it is replaced. Its extractedData list is
            // shared by reference with the states built from it, so their lists empty too.
            this.download.ClearDownload();
            this.download = new DownloadState();
            this.serialport = _serialport;
            this.download.armSerialNumber = serialNumber;
            this.download.pcExtractDateTime = pcExtractDateTime;
            this.download.armExtractDateTime = armExtractDateTime;
            this.extractTimeout.Reset();
            this.stopExtraction = false;
        }

        /// <summary>
        ///  When Extraction is over, this method is called with stopExtraction = true to clear buffer and 
        /// reset value to false for next extraction
        /// </summary>
        /// <param name="_stopExtraction">True to stop extraction, false to continue downlaod</param>
        public void ExtractionHandler(bool _stopExtraction = true)
        {
            this.stopExtraction = _stopExtraction;

            if (this.stopExtraction)
            {
                this.serialport.DataReceived -= new Action<List<int>>(this.ProcessData);
            }
        }

        public void DownloadFile(FileType fileType)
        {
            this.download.FileType = fileType;

            // Removing before adding keeps repeated calls from attaching the handler twice.
            this.serialport.DataReceived -= new Action<List<int>>(this.ProcessData);
            this.serialport.DataReceived += new Action<List<int>>(this.ProcessData);
                            
            if (fileType == FileType.rmh)
            {
                this.download.State = new WriterHistoryPointer(this.download);
            }
            else if (fileType == FileType.rml)
            {
                this.download.State = new WriterLogPointer(this.download);
            }

            // This sends the first command, and ProcessData sends every later one. If fileType is
            // neither rmh nor rml, the state is left as it was.
            this.SendCommand(this.download.GetNextCommand());
        }

        private void ProcessData(List<int> data)
        {
            bool isNoData = false;
            int[] _data = data.ToArray();
            
            if (this.stopExtraction == false)
            {
                this.extractTimeout.Restart();

                // Outside ContinueRetrieve, a reply of 0 or 1 values is skipped and no command is
                // sent. The next DataReceived event carries on.
                if (_data.Count() <= 1 && !this.download.State.GetType().Equals(typeof(ContinueRetrieve)))
                {
                    Thread.Sleep(25);
                    isNoData = true;
                }
                else if (this.download.State.GetType().Equals(typeof(ContinueRetrieve)))
                {
                    // IF I do receive a NACK (while I am in ContinueRetrieve
                    if (_data.Count() < 20 && _data.Count() > 1)
                    {
                        // A short reply holding 0x21 0x0D 0x00 0x00 sets blocksize to 0.
                        // ContinueRetrieve reads that as the end of data and moves to the
                        // terminate state.
                        for (int i = 0; i < _data.Count() - 3; i++)
                        {
                            if (_data[i] == CONSTANTS.CMD_SUCCESS_PREFIX && _data[i + 1] == CONSTANTS.CMD_DATA_BLOCK[1] && _data[i + 2] == 0x00 && _data[i + 3] == 0x00)
                            {
                                this.download.blocksize = 0;
                                break;
                            }
                        }
                    }

                    if (data.Count > 1)
                    {
                        this.download.ProcessData(_data);

                        // Busy-waits 8 ms after a chunk under 512 values, before the next block is
                        // requested.
                        if (data.Count < 512) // If size data extraction < 512, state machine needs to process it before next block..
                        {
                            this.idle.Start(); // wait couple of ms.. just in case
                            do
                            {
                            } // Dirty trick. This freezes thread for less then 10ms
                            while (this.idle.ElapsedMilliseconds < 8);
                            this.idle.Reset();
                        }
                    }
                    else
                    {
                        isNoData = true;
                    }
                }
                else
                {
                    this.download.ProcessData(_data);
                }

                if (data.Count > 2)
                {
                    // 0x3F in either of the first two values stops the extraction and
                    // unsubscribes.
                    if (data[0] == CONSTANTS.CMD_FAILURE_PREFIX || data[1] == CONSTANTS.CMD_FAILURE_PREFIX)
                    {
                        this.ExtractionHandler();
                    }
                }

                if (isNoData == false && this.stopExtraction == false)
                {
                    // The command comes from the state ProcessData just left in place. A reply
                    // that matched nothing leaves the state unchanged, so the same command is sent
                    // again.
                    if (!this.download.State.GetType().Equals(typeof(ProcessingFile)))
                    {
                        this.extractTimeout.Restart();
                        this.SendCommand(this.download.GetNextCommand());
                    }
                }
            }
            else
            {
                this.serialport.DataReceived -= new Action<List<int>>(this.ProcessData);
            }
        }

        public void SendCommand(byte[] cmd)
        {
            try
            {
                // Start, not Restart, so a running watch keeps counting. A failed write leaves the
                // watch running, so ExtractTimeout reports it.
                this.extractTimeout.Start();
                this.serialport.Write(cmd);
            }
            catch (Exception)
            {
            }
        }
    }
}
