/*
 * Runs a download as a chain of state objects: each supplies the command to send, parses the
 * reply, and on success replaces the shared DownloadState's State with the next step. A log
 * download goes write pointer, read pointer, start, data blocks, terminate; a history download
 * goes history pointer, start, data blocks, terminate. Each state copies the shared fields in its
 * constructor and writes its copies back through SetPropertiesForNextState, so values pass forward
 * only through DownloadState. In the pointer and start steps, a reply without the expected pair
 * leaves the state current and the caller sends the same command again, while a non-positive log
 * size or a wrong terminate reply drops to Idle. The last step strips block headers from the
 * collected values, computes a CRC and writes the payload to a file named after the .rmc name.
 */
namespace NorleNor.ArmCore.Arm
{
    using System;
    using System.Collections.Generic;
    using Communication;
    using System.IO;
    using System.Linq;
    using CRC = Communication.CRC;

    /// <summary>
    /// Base for every download step; the protected fields are this step's own copies of the shared
    /// values, and StateTransition picks the step that follows.
    /// </summary>
    public abstract class State
    {
        protected FileType fileType;
        protected double downloadProgress;
        protected int blocksize;
        protected int writepointer;
        protected int readpointer;
        protected int filesize;
        protected int filecounter;
        protected int filecrc = 65535;
        protected int fileSizeFreezeCounter;
        protected List<int> extractedData = new List<int>();
        protected bool data_extract_success = true;
        protected DownloadState _download;

        protected State()
        {
        }

        public double Download_Progress
        {
            get { return downloadProgress; }
        }

        public DownloadState download
        {
            get
            {
                return this._download;
            }

            set
            {
                this._download = value;
            }
        }

        public abstract byte[] GetCommand();

        public abstract void ProcessData(int[] data);

        /// <summary>
        /// Writes back pointers, size, counter, collected values and file type, but not blocksize
        /// or filecrc, which the caller and ProcessingFile set on the download directly.
        /// extractedData was taken from the download, so this assignment keeps the same list
        /// shared.
        /// </summary>
        public void SetPropertiesForNextState()
        {
            this._download.writepointer = this.writepointer;
            this._download.readpointer = this.readpointer;
            this._download.filesize = this.filesize;
            this._download.filecounter = this.filecounter;
            this._download.extractedData = this.extractedData;
            this._download.FileType = this.fileType;
        }

        protected abstract void StateTransition(bool error);
    }

    /// <summary>
    /// Resting state after an error or timeout: it returns no command and ignores every reply.
    /// Neither constructor keeps the download it is given.
    /// </summary>
    internal class Idle : State
    {
        public Idle(State state) : this(state.download)
        {
        }

        public Idle(DownloadState download)
        {
        }

        public override byte[] GetCommand()
        {
            return null;
        }

        public override void ProcessData(int[] data)
        {
        }

        protected override void StateTransition(bool error)
        {
        }

        /// <summary>
        /// Picks the pointer step that matches the file type; any other type changes nothing.
        /// </summary>
        protected void state_transition(FileType ft)
        {
            if (ft == FileType.rml)
            {
                this.download.State = new WriterLogPointer(this);
            }
            else if (ft == FileType.rmh)
            {
                this.download.State = new WriterHistoryPointer(this);
            }
        }
    }

    internal class WriterLogPointer : State
    {
        public WriterLogPointer(State state) : this(state.download)
        {
        }

        /// <summary>
        /// Takes the download's current values as this step's copies; every state constructor
        /// repeats this copy, so a value written to the download later is seen only through
        /// this.download.
        /// </summary>
        public WriterLogPointer(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filecrc = download.filecrc;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;
        }

        public override byte[] GetCommand()
        {
            return CONSTANTS.CMD_LOG_WRITE_POINTER;
        }

        /// <summary>
        /// The Except test passes when the success prefix and the command code both appear anywhere
        /// in the reply, in any order; the loop then looks for them side by side. The pointer is
        /// read little-endian from offsets 5 to 8: values 0x10, 0x27, 0x00, 0x00 give 10000. With
        /// no match the state stays and the caller resends the same command.
        /// </summary>
        public override void ProcessData(int[] data)
        {
            int[] result = { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_LOG_WRITE_POINTER[1] };
            if (!result.Except(data).Any())
            {
                // The bound keeps i + 8 inside the reply, so a match needs at least nine values
                // from the prefix on.
                for (int i = 0; i < data.Count() - 8; i++)
                {
                    if (data[i] == CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == CONSTANTS.CMD_LOG_WRITE_POINTER[1])
                    {
                        this.writepointer = data[i + 5] + (data[i + 6] << 8) + (data[i + 7] << 16) +
                                            (data[i + 8] << 24);
                        this.StateTransition(false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the new write pointer back before ReaderPointer is built, because that
        /// constructor and its wrap test read it from the download.
        /// </summary>
        protected override void StateTransition(bool error)
        {
            this.SetPropertiesForNextState(); // Before moving to next state... set properties for the next state....
            if (!error)
            {
                this.download.State = new ReaderPointer(this.download);
            }
        }
    }

    internal class WriterHistoryPointer : State
    {
        public WriterHistoryPointer(State state) : this(state.download)
        {
        }

        public WriterHistoryPointer(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filecrc = download.filecrc;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;
        }

        public override byte[] GetCommand()
        {
            return CONSTANTS.CMD_HISTORY_POINTER;
        }

        /// <summary>
        /// Reads the same four little-endian values as the log step, but stores them as the file
        /// size, both in this copy and on the download.
        /// </summary>
        public override void ProcessData(int[] data)
        {
            int[] result = { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_HISTORY_POINTER[1] };

            if (!result.Except(data).Any())
            {
                for (int i = 0; i < data.Count() - 8; i++)
                {
                    if (data[i] == CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == CONSTANTS.CMD_HISTORY_POINTER[1])
                    {
                        this.filesize = data[i + 5] + (data[i + 6] << 8) + (data[i + 7] << 16) + (data[i + 8] << 24);
                        this.download.filesize = this.filesize;
                        this.StateTransition(false);
                        break;
                    }
                }
            }
            else
            {
                // A reply without the prefix and code writes the copies back but sets no new
                // state, so the same command goes out again.
                this.StateTransition(true);
            }
        }

        /// <summary>
        /// Writing back first lets StartRetrieveHistory start from the new size.
        /// </summary>
        protected override void StateTransition(bool error)
        {
            this.SetPropertiesForNextState(); // Before moving to next state... set properties for the next state....
            if (!error)
            {
                this.download.State = new StartRetrieveHistory(this);
            }
        }
    }

    internal class ReaderPointer : State
    {
        public ReaderPointer(State state) : this(state.download)
        {
        }

        public ReaderPointer(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filecrc = download.filecrc;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;
        }

        public override byte[] GetCommand()
        {
            return CONSTANTS.CMD_LOG_READ_POINTER;
        }

        public override void ProcessData(int[] data)
        {
            int[] result = { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_LOG_READ_POINTER[1] };
            if (!result.Except(data).Any())
            {
                if (data.Count() > 8)
                {
                    for (int i = 0; i < data.Count() - 8; i++)
                    {
                        if (data[i] == CONSTANTS.CMD_SUCCESS_PREFIX && data[i + 1] == CONSTANTS.CMD_LOG_READ_POINTER[1])
                        {
                            this.readpointer = data[i + 5] + (data[i + 6] << 8) + (data[i + 7] << 16) +
                                               (data[i + 8] << 24);
                            this.filesize = this.writepointer - this.readpointer;

                            // When write is not above read, the size runs round the end of the
                            // 1000000-value log: 1000000 - read + write. For example, write 100
                            // and read 300 give 999800.
                            if (this.download.writepointer <= this.readpointer)
                            {
                                this.filesize = 1000000 - this.readpointer + this.writepointer;
                            }

                            // Write above read always gives a positive size, and the wrap rule
                            // gives a size of zero or less only when read is at least 1000000
                            // above write; that case drops to Idle.
                            if (this.filesize > 0)
                            {
                                this.StateTransition(false);
                                break;
                            }
                            else
                            {
                                this.StateTransition(true);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writing back before choosing lets StartRetrieveLog or Idle be built from the new
        /// pointers and size; the second call writes the same values again once the new state
        /// exists.
        /// </summary>
        protected override void StateTransition(bool error)
        {
            this.SetPropertiesForNextState(); // Before moving to next state... set properties for the next state....
           
            if (error)
            {                
                this.download.State = new Idle(this);
            }
            else
            {
                this.download.State = new StartRetrieveLog(this);
            }

            this.SetPropertiesForNextState(); // Before moving to next state... set properties for the next state....
        }
    }

    internal class StartRetrieveLog : State
    {
        public StartRetrieveLog(State state) : this(state.download)
        {
        }

        public StartRetrieveLog(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filecrc = download.filecrc;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;
        }

        public override byte[] GetCommand()
        {
            return CONSTANTS.CMD_RETRIEVE_LOG;
        }

        /// <summary>
        /// Only the presence of the prefix and the command code is checked, anywhere in the reply;
        /// any other reply writes back and stays, so the start command is resent.
        /// </summary>
        public override void ProcessData(int[] data)
        {
            int[] result = { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_RETRIEVE_LOG[1] };
            if (!result.Except(data).Any())
            {                
                this.StateTransition(false);                
            }
            else
            {
                this.StateTransition(true);
            }
        }

        protected override void StateTransition(bool error)
        {
            this.SetPropertiesForNextState();

            // ContinueRetrieve is built after the write-back, so it starts with this download's
            // size and counter.
            if (!error)
            {
                this.download.State = new ContinueRetrieve(this.download);
            }
        }
    }

    internal class StartRetrieveHistory : State
    {
        public StartRetrieveHistory(State state) : this(state.download)
        {
        }

        public StartRetrieveHistory(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filecrc = download.filecrc;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;
        }

        public override byte[] GetCommand()
        {
            return CONSTANTS.CMD_RETRIEVE_HISTORY;
        }

        public override void ProcessData(int[] data)
        {
            int[] result = { CONSTANTS.CMD_SUCCESS_PREFIX, CONSTANTS.CMD_RETRIEVE_HISTORY[1] };
            if (!result.Except(data).Any())
            {               
                this.StateTransition(false);                
            }
            else
            {
                this.StateTransition(true);
            }
        }

        /// <summary>
        /// Here the next state is built before the write-back; this step changes none of its
        /// copies, so ContinueRetrieve still sees the values the pointer step left.
        /// </summary>
        protected override void StateTransition(bool error)
        {
            if (!error)
            {
                this.download.State = new ContinueRetrieve(this);
            }

            this.SetPropertiesForNextState();
        }
    }

    internal class ContinueRetrieve : State
    {
        public ContinueRetrieve(State state) : this(state.download)
        {
        }

        public ContinueRetrieve(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filecrc = download.filecrc;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;           
        }

        public override byte[] GetCommand()
        {
            return CONSTANTS.CMD_DATA_BLOCK;
        }

        /// <summary>
        /// Each data-block reply is appended whole, headers included, and ProcessingFile later
        /// separates headers from payload. The end is marked by the caller setting
        /// download.blocksize to 0 when a short reply holds a zero-length block header, which is
        /// why the shared field is read here and not this state's copy.
        /// </summary>
        public override void ProcessData(int[] _data)
        {
            var data = _data.ToList();

            if (this.download.blocksize == 0)
            {
                // The reply that carries the end marker is not appended. The terminate step is
                // built here, yet the counter and progress lines below still run on this object
                // and are written back to the download.
                this.StateTransition(false);
            }
            else
            {
                this.extractedData.AddRange(data);
            }

            // Every received value counts, headers included, at 100 each, so the division below
            // reads as a percentage of filesize.
            this.filecounter += data.Count() * 100;

            // Example: 500 values give filecounter 50000, and with filesize 1000 that is 50. A
            // filesize of 0 gives 0.
            this.downloadProgress = filesize == 0 ? 0 : Math.Round((double)filecounter / filesize);

            this.SetPropertiesForNextState();
        }

        /// <summary>
        /// Only an rmh or rml file type moves on to a terminate step; any other type leaves this
        /// state current.
        /// </summary>
        protected override void StateTransition(bool error)
        {
            this.SetPropertiesForNextState();

            if (error)
            {
                this.download.State = new Idle(this.download);
                return;
            }
            if (this.fileType == FileType.rmh)
            {
                this.download.State = new TerminateHistoryRetrieve(this.download);
            }
            else if (this.fileType == FileType.rml)
            {
                this.download.State = new TerminateLogRetrieve(this.download);
            }
        }
    }

    internal class TerminateLogRetrieve : State
    {
        public TerminateLogRetrieve(State state) : this(state.download)
        {
        }

        public TerminateLogRetrieve(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filecrc = download.filecrc;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;
        }

        public override byte[] GetCommand()
        {
            return CONSTANTS.CMD_RETRIEVE_LOG_TERMINATE;
        }

        /// <summary>
        /// Passes when every value of the fixed list appears somewhere in the reply, in any order;
        /// any other reply drops the download to Idle.
        /// </summary>
        public override void ProcessData(int[] data)
        {
            int[] result = { 0x21, 0x0C, 0x00, 0x00, 0x5B, 0xB0 };

            if (!result.Except(data).Any())
            {
                this.StateTransition(false);
            }
            else
            {
                this.StateTransition(true);
            }
        }

        protected override void StateTransition(bool error)
        {
            if (error)
            {
                this.download.State = new Idle(this.download);
            }
            else
            {
                // The ProcessingFile constructor writes the file and sets State to
                // ExtractComplete. This assignment runs after it, so State ends as ProcessingFile,
                // which ArmExtract checks, with the write result, as success.
                this.download.State = new ProcessingFile(this.download);
            }

            this.SetPropertiesForNextState();
        }
    }

    internal class TerminateHistoryRetrieve : State
    {
        public TerminateHistoryRetrieve(State state) : this(state.download)
        {
        }

        public TerminateHistoryRetrieve(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filecrc = download.filecrc;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;
        }

        public override byte[] GetCommand()
        {
            return CONSTANTS.CMD_RETRIEVE_HISTORY_TERMINATE;
        }

        /// <summary>
        /// Same test as the log terminate step, with its own fixed list; a failed match also drops
        /// to Idle.
        /// </summary>
        public override void ProcessData(int[] data)
        {
            int[] result = { 0x21, 0x0B, 0x00, 0x00, 0xCB, 0x35 };

            if (!result.Except(data).Any())
            {
                this.StateTransition(false);
            }
            else
            {
                this.StateTransition(true);
            }
        }

        /// <summary>
        /// As in the log step, ProcessingFile finishes its work inside its constructor, so State is
        /// assigned ProcessingFile only after the file has been written.
        /// </summary>
        protected override void StateTransition(bool error)
        {
            if (error)
            {
                this.download.State = new Idle(this.download);
            }
            else
            {
                this.download.State = new ProcessingFile(this.download);
            }

            this.SetPropertiesForNextState();
        }
    }

    /// <summary>
    /// Final working step, done entirely while it is being constructed; afterwards it sends no
    /// command and ignores replies.
    /// </summary>
    internal class ProcessingFile : State
    {
        public ProcessingFile(State state) : this(state.download)
        {
            this.fileType = download.FileType;
        }

        public ProcessingFile(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filecrc = download.filecrc;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;
            // The counter restarts at 0 so ProcessLogFile can refill it from the block lengths
            // alone. Only rml and rmh lead to the parse and write; any other file type builds the
            // object and writes nothing.
            this.filecounter = 0;

            if (download.FileType == FileType.rml)
            {
                this.StateTransition(false);
            }
            else if (download.FileType == FileType.rmh)
            {
                this.StateTransition(false);
            }
        }

        public override byte[] GetCommand()
        {
            return null;
        }

        public override void ProcessData(int[] data)
        {
        }

        /// <summary>
        /// Parses, then writes, then sets ExtractComplete; the success flag, and absoluteFileName
        /// when the write succeeds, record the result on the download.
        /// </summary>
        protected override void StateTransition(bool error)
        {
            if (!error)
            {
                var mergedDataList = ProcessLogFile(this.download.extractedData);

                // ArmExtract reads a failed write as no success and as a timeout.
                this.download.data_extract_success = this.WriteLogFile(mergedDataList, download.FileType);
                
                this.download.State = new ExtractComplete(this.download);
            }
        }

        /// <summary>
        /// Scans the collected values for each header, made of the success prefix, the block code
        /// and a two-value little-endian length, with the payload starting four values after the
        /// prefix. For example, a header at index 10 with length values 0x04, 0x00 copies indices
        /// 14 to 17, and the jump plus the loop step resume the scan at index 17.
        /// </summary>
        private List<int> ProcessLogFile(List<int> byteList)
        {
            CRC oCRC = new CRC();
            List<int> filedata = new List<int>();
            int i;
            for (i = 0; i < byteList.Count - 1; i++)
            {
                if (byteList[i] == CONSTANTS.CMD_SUCCESS_PREFIX && byteList[i + 1] == CONSTANTS.CMD_DATA_BLOCK[1])
                {
                    this.blocksize = byteList[i + 2] + (byteList[i + 3] << 8);

                    // Adds 100 per payload value, the same units ContinueRetrieve counted in.
                    this.filecounter += this.blocksize * 100;

                    if (this.blocksize > 0)
                    {
                        try
                        {
                            filedata.AddRange(byteList.GetRange(i + 4, this.blocksize));
                            i = i + this.blocksize + 2;

                            this.SetPropertiesForNextState();
                        }
                        catch (Exception)
                        {
                            // If fewer than blocksize values remain, GetRange throws and this
                            // block is dropped; the scan goes on from the next index.
                            continue;
                        }
                    }
                }
            }

            // Convert.ToByte throws OverflowException for any value outside 0 to 255, and nothing
            // here catches it.
            byte[] fileBytes = Array.ConvertAll(filedata.ToArray(), Convert.ToByte);
            var crc = oCRC.CRC16(fileBytes, 65535);
            // The two CRC values are combined, the first as the low byte and the second as the
            // high byte, and stored on the download, where ArmExtract.FileCrc reads it.
            this.filecrc = crc[0] + (crc[1] << 8);
            this.download.filecrc = this.filecrc;

            return filedata;
        }

        /// <summary>
        /// The output name is RmcFileName cut at its last .rmc, plus the new extension, so
        /// unit7.rmc becomes unit7.rml. For any other file type the name stays empty, FileStream
        /// throws, and the method returns false.
        /// </summary>
        private bool WriteLogFile(List<int> byteList, FileType filetype = FileType.rml)
        {
            var absoluteFileName = "";

            if (filetype == FileType.rml)
            {
                // If RmcFileName has no .rmc, LastIndexOf returns -1 and Substring throws before
                // the try.
                absoluteFileName = string.Format("{0}.rml", this.download.RmcFileName.Substring(0, this.download.RmcFileName.LastIndexOf(".rmc")));
            }
            else if (filetype == FileType.rmh)
            {
                absoluteFileName = string.Format("{0}.rmh", this.download.RmcFileName.Substring(0, this.download.RmcFileName.LastIndexOf(".rmc")));
            }

            int[] integers = byteList.ToArray();

            try
            {
                using (var fs = new FileStream(absoluteFileName, FileMode.Create, FileAccess.Write))
                using (var writer = new BinaryWriter(fs))
                    foreach (int elem in integers)
                    {
                        writer.Write((byte)elem);
                    }

                this.download.absoluteFileName = absoluteFileName;
                // This list is the one shared with the download, so clearing it empties the
                // download's collected values too, on success and on failure alike.
                this.download.extractedData.Clear(); // flush memory
                return true;
            }
            catch (Exception)
            {
                this.download.extractedData.Clear(); // flush memory
                return false;
            }
        }
    }

    /// <summary>
    /// End state: it returns no command, ignores replies, and its constructor's transition calls do
    /// nothing.
    /// </summary>
    internal class ExtractComplete : State
    {
        public ExtractComplete(State state) : this(state.download)
        {
            this.fileType = download.FileType;
        }

        public ExtractComplete(DownloadState download)
        {
            this.download = download;
            this.blocksize = download.blocksize;
            this.filesize = download.filesize;
            this.filecounter = download.filecounter;
            this.writepointer = download.writepointer;
            this.readpointer = download.readpointer;
            this.extractedData = download.extractedData;
            this.fileType = download.FileType;

            if (download.FileType == FileType.rml)
            {
                this.StateTransition(false);
            }
            else if (download.FileType == FileType.rmh)
            {
                this.StateTransition(false);
            }
        }

        public override byte[] GetCommand()
        {
            return null;
        }

        public override void ProcessData(int[] data)
        {
        }

        protected override void StateTransition(bool error)
        {
        }
    }
}
