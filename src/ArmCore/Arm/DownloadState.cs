/*
 * Holds the values one download shares across its steps, plus the current State, and passes
 * ProcessData and GetNextCommand to that state, so the current state decides both the next command
 * and how a reply is read. Each state copies these public fields when it is built and writes its
 * copies back through SetPropertiesForNextState. The caller writes blocksize here directly,
 * setting it to 0 to mark the end of the data.
 */
namespace NorleNor.ArmCore.Arm
{
    using System;
    using System.Collections.Generic;
    using Communication;

    public class DownloadState
    {
        public string armSerialNumber;
        public string pcExtractDateTime;
        public string armExtractDateTime;
        /// <summary>
        /// Defaults to a timestamp taken when this object is built, which has no .rmc in it, so it
        /// must be set before ProcessingFile derives the output name from it.
        /// </summary>
        private string rmcFileName = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        public string absoluteFileName;
        public int writepointer;
        public int readpointer;
        public int filesize; // ARM response of filesize.. right after first pointer command
        public int filecounter;
        public int filecrc = 65535;
        public int blocksize = 1;
        public List<int> extractedData = new List<int>();
        public bool data_extract_success = true;
        public FileType FileType;
        private State _state;

        public String RmcFileName {
            set { rmcFileName = value; }
            get { return this.rmcFileName; }
        }

        public State State
        {
            get
            {
                return this._state;
            }

            set
            {
                this._state = value;
            }
        }

        public double DownloadProgress
        {
            get { return this._state.Download_Progress; }
        }

        /// <summary>
        /// Restores the counters, CRC seed, blocksize and collected values to their start values,
        /// but leaves the success flag, file name, file type and state as they are.
        /// </summary>
        public void ClearDownload()
        {
            this.writepointer = 0;
            this.readpointer = 0;
            this.filesize = 0;
            this.filecrc = 65535;
            this.filecounter = 0;
            this.blocksize = 1;
            this.extractedData.Clear();
        }

        public void ProcessData(int[] data)
        {
            this._state.ProcessData(data);
        }

        public byte[] GetNextCommand()
        {
            return this._state.GetCommand();
        }
    }
}
