/*
 * Turns a device file into tags and events, with the constructor deciding whether the file is read
 * as text config sections or as a binary tag stream. On the binary path, ParseData splits the
 * bytes into DataTag records using definitions keyed by version and 6-bit tag code.
 * ProcessEventList then groups those tags into DataEvent objects stored in armData. On the text
 * path, ParseRmcData sorts lines into sections and builds RMC, and DecodeRawConfigData turns its
 * config bytes into named numbers. TagList and armCodeVersion are instance state carried between
 * these steps, so ParseData must run before ProcessEventList.
 */
using NorleNor.CalnoTor.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace NorleNor.CalnoTor.Helpers
{
    public class Decoder
    {

        // Private vars
        private DateTime StartDate = new DateTime(2000, 1, 1);
        private string ArmFileName;
        /// <summary>
        /// Version tried first when looking up tag codes; starts at 0 and is replaced by any
        /// nonzero HISTORY_REVISION value, so a change affects only the records after it.
        /// </summary>
        private int armCodeVersion;
        /// <summary>
        /// Binary tag definitions, keyed first by definition version and then by the 6-bit tag code
        /// from the top of each tag byte.
        /// </summary>
        public Dictionary<int, Dictionary<int, ArmDataDefinition>> velralorDataTypeDef = new Dictionary<int, Dictionary<int, ArmDataDefinition>>();
        /// <summary>
        /// Config definitions keyed by name; names containing CTAG_ describe whole config slots,
        /// the rest describe fields inside split slots.
        /// </summary>
        public Dictionary<string, RmcDataDefinition> velralorConfigDataTypeDef = new Dictionary<string, RmcDataDefinition>();
        /// <summary>
        /// Tags in stream order as ParseData decodes them; ProcessEventList reads this list and
        /// GetData hands it out.
        /// </summary>
        private List<DataTag> TagList = new List<DataTag>();
        public DataCollection armData = new DataCollection();
        private bool isRMC;
        public DataRmc RMC = new DataRmc();
        
        /// <summary>
        /// Leaves the file name null and selects the binary path, so ProcessRawData needs one of
        /// the other two constructors to have a file to read.
        /// </summary>
        public Decoder() { }
        public Decoder(string _ArmFile, Dictionary<int, Dictionary<int, ArmDataDefinition>> _velralorDataTypeDef) { this.velralorDataTypeDef = _velralorDataTypeDef; ArmFileName = _ArmFile; isRMC = false; }
        public Decoder(string _ArmFile, Dictionary<string, RmcDataDefinition> _velralorConfigDataTypeDef) { this.velralorConfigDataTypeDef = _velralorConfigDataTypeDef; ArmFileName = _ArmFile; isRMC = true; }

        /// <summary>
        /// Reads the input stream from an ARM or RMX device and outputs a list of usable tags for further processing
        /// </summary>
        /// <param name="def">definition file</param>
        public void ProcessRawData(Definitions def)
        {
            byte[] unparsedArmData;
            string[] unparsedConfigData = null;

            // The mode is fixed by the constructor: a config-definition dictionary selects text
            // config, a version dictionary selects binary records.
            if (isRMC)
            {
                unparsedConfigData = ReadStringData(ArmFileName);
                ParseRmcData(unparsedConfigData, ArmFileName);
            }
            else
            {
                unparsedArmData = ReadBinaryData(ArmFileName);
                ParseData(unparsedArmData);
                // Must follow ParseData, since event grouping reads the TagList that ParseData
                // fills.
                ProcessEventList(def);

                if (ArmFileName.Contains(".rmh"))
                {
                    armData.fileType = "rmh"; //if it contains rmh it is an rmh file type
                }
                // Checked after .rmh, so a name containing both ends up as rml; a name with
                // neither leaves fileType unchanged.
                if (ArmFileName.Contains(".rml"))
                {
                    armData.fileType = "rml"; //if it contains rml it is an rml file type
                }
            }

        }

        /// <summary>
        /// Reads data from ARM file into byte[] array.
        /// </summary>
        /// <param name="_fileName"></param>
        /// <returns></returns>
        private byte[] ReadBinaryData(string _fileName)
        {
            return File.ReadAllBytes(_fileName);
        }

        private string[] ReadStringData(string _fileName)
        {
            return File.ReadAllLines(_fileName);
        }

        /// <summary>
        /// Parses data based on standard rml usb packet rmh structure
        /// </summary>
        /// <param name="RawData">Input from other read function</param>
        private void ParseData(byte[] RawData)
        {
            int offset = 0;
            try
            {
                while (offset < RawData.Length) //walks through sent byte array
                {
                    try
                    {
                        bool found = false;
                        int versionFound = 0;
                        // Example: tag byte 0x8D (1000 1101) gives tagCode 35 and lengthBits 1, so
                        // the record holds one data byte after the tag.
                        int tagCode = RawData[offset] >> 2; //create 6 bit key to find tag
                        int lengthBits = RawData[offset] & 0x03; //retrieves the sent byte length from lower two bits in tag

                        // Tries the current definition version first; before any HISTORY_REVISION
                        // record this is version 0.
                        if (velralorDataTypeDef.ContainsKey(armCodeVersion) && velralorDataTypeDef[armCodeVersion].ContainsKey(tagCode)) //looks in base defintion match version for 6 bit mask
                        {
                            found = true;
                            versionFound = armCodeVersion;
                        }

                        if (!found)
                        {
                            List<int> keyList = new List<int>(velralorDataTypeDef.Keys);
                            keyList = keyList.OrderByDescending(order => order).ToList(); // get the list of version header to look for ordered descending

                            // Walking the descending list from its end tries versions from the
                            // lowest number upward, so the smallest other version defining this
                            // tag code wins.
                            for (int j = keyList.Count() - 1; j >= 0; j--)//loop through all available definitions to find 6 bit mask
                            {
                                if (keyList[j] != armCodeVersion)
                                {
                                    if (velralorDataTypeDef[keyList[j]].ContainsKey(tagCode))//default found searches backwards using descending list
                                    {
                                        found = true;
                                        versionFound = keyList[j];
                                        break;//leave loop
                                    }
                                }
                            }
                            if (!found) //skip anything that does not have a default found 
                            {
                                // Together with the offset++ below, this skips the tag byte plus
                                // its payload: lengthBits 3 skips 5 bytes, lengthBits 0 skips 1.
                                offset += (lengthBits == 3) ? 4 : lengthBits; //check for length if data does not match any known structures only when nothing was found.
                            }
                        }

                        if (found)
                        {
                            ArmDataDefinition DefineData = velralorDataTypeDef[versionFound][tagCode];
                            // Length codes 0, 1 and 2 mean that many payload bytes; code 3 means 4
                            // bytes.
                            int len = (lengthBits == 3) ? lengthBits += 1 : lengthBits; //check value of len and increment as needed
                            // The extra slot holds the tag byte itself at index 0, which
                            // DecodeDate and DecodeDecimal skip.
                            var unit = new byte[len + 1]; //initialize array to take data of size len (usually 1 or 4)

                            // If the record runs past the end of the buffer the read throws, the
                            // inner catch adds one to offset, and no tag is added for that record.
                            for (int i = 0; i < unit.Length; i++)
                            {
                                unit[i] = RawData[offset];
                                offset++;

                            }

                            string historyTagName = DefineData.historyTagName;
                            // Drops everything up to the first underscore, e.g. A_B_C becomes B_C;
                            // with no underscore IndexOf gives -1, index becomes 0 and the whole
                            // name is kept.
                            int index = historyTagName.IndexOf("_") + 1;
                            DataTag Tag = new DataTag(historyTagName.Substring(index, historyTagName.Length - index), unit);
                            // Other data types keep only their raw bytes with no decoded value.
                            switch (DefineData.dataType)
                            {
                                case "timestamp":
                                    // Only 4-byte payloads give a real time; shorter ones make
                                    // DecodeDate return DateTime.MinValue.
                                    Tag.SetDateTimeValue(DecodeDate(Tag.rawData));
                                    break;
                                case "decimal":
                                    Tag.SetDataValue(DecodeDecimal(Tag.rawData, unit.Length));
                                    break;
                            }

                            Tag.dataType = DefineData.dataType;

                            // A null or empty unit in the definition leaves the tag's unit as
                            // DataTag set it.
                            if (DefineData.dataUnit != null && DefineData.dataUnit != "")
                            {
                                Tag.dataUnit = DefineData.dataUnit;
                            }
                            TagList.Add(Tag);

                            // A nonzero revision switches armCodeVersion for every following
                            // record; zero is ignored so the current version stays.
                            if (Tag.dataName.Contains("HISTORY_REVISION"))//check for history revision update
                            {
                                Int32 NewArmCodeVersion = (Int32)Tag.GetDataValue();
                                if (NewArmCodeVersion != 0)
                                {
                                    armCodeVersion = NewArmCodeVersion;
                                }
                            }

                        }
                        else
                        {
                            offset++;
                        }
                    }
                    catch (Exception e)
                    {
                        // Moves one byte on from wherever the failed record left offset, then
                        // reads a tag byte there.
                        offset++;
                    }
                }
            }
            catch (Exception e)
            {
                TagList.Clear(); //empty any well determined tags -- as load will take data at semi-random chunks any hope of resync is futile.
            }
        }

        /// <summary>
        /// Section a config line belongs to; empty is the state before the first known header, and
        /// lines read in it are dropped.
        /// </summary>
        enum ConfigSection
        {
            empty = 0,
            device,
            basic,
            config,
            history,
            log
        }

        private void ParseRmcData(string[] RawData, string ConfigFileName)
        {
            
            Stack<string> ProcessConfig = new Stack<string>();

            // Pushing from the last line down leaves the first line on top, so pops return lines
            // in file order.
            for (int i = RawData.Length - 1; i >=0 ; i--)
            {
                ProcessConfig.Push(RawData[i]);
            }

            List<string> DeviceInfo = new List<string>();
            List<string> BasicInfo = new List<string>();
            List<string> LogData = new List<string>();
            List<string> HistoryData = new List<string>();
            List<string> ConfigData = new List<string>();


            Dictionary<string, Tuple<string, Int64>> UnitConfig = new Dictionary<string, Tuple<string, Int64>>();
            ConfigSection Section = ConfigSection.empty;

            while (ProcessConfig.Count > 0)
            {
                String LineTag = ProcessConfig.Peek();
                // Headers must match exactly, including case and surrounding spaces; any other
                // bracketed line is kept as data of the current section.
                switch (LineTag)
                {
                    case "[Device]":
                        Section = ConfigSection.device;
                        break;
                    case "[Basic]":
                        Section = ConfigSection.basic;
                        break;
                    case "[Config]":
                        Section = ConfigSection.config;
                        break;
                    case "[Log]":
                        Section = ConfigSection.log;
                        break;
                    case "[History]":
                        Section = ConfigSection.history;
                        break;
                }

                // The header line is stored as the first entry of its section's list, because the
                // section is switched before the line is popped.
                switch (Section)
                {
                    case ConfigSection.device:
                        DeviceInfo.Add(ProcessConfig.Pop());
                        break;
                    case ConfigSection.basic:
                        BasicInfo.Add(ProcessConfig.Pop());
                        break;
                    case ConfigSection.config:
                        ConfigData.Add(ProcessConfig.Pop());
                        break;
                    case ConfigSection.log:
                        LogData.Add(ProcessConfig.Pop());
                        break;
                    case ConfigSection.history:
                        HistoryData.Add(ProcessConfig.Pop());
                        break;
                    case ConfigSection.empty:
                        ProcessConfig.Pop();
                        break;
                }
            }

            RMC = new DataRmc(DeviceInfo.ToArray(), BasicInfo.ToArray(), ConfigData.ToArray(), LogData.ToArray(), HistoryData.ToArray(), ConfigFileName);
            // RMC has to be built first, because DecodeRawConfigData reads the config bytes
            // through RMC.GetConfig().
            UnitConfig = DecodeRawConfigData(ConfigData);
            RMC.SetConfigData(UnitConfig);
        }

        /// <summary>
        /// Splits the config definitions into slot and field lookups, then decodes each slot's
        /// bytes from RMC into (name, value) pairs keyed by field key or slot key.
        /// </summary>
        Dictionary<string, Tuple<string, Int64>> DecodeRawConfigData(List<string> RawConfigData)
        {
            Dictionary<string, RmcDataDefinition> slotDefinitions = new Dictionary<string, RmcDataDefinition>();
            Dictionary<string, RmcDataDefinition> fieldDefinitions = new Dictionary<string, RmcDataDefinition>();
            Dictionary<string, RmcDataDefinition> slotFieldDefinitions = new Dictionary<string, RmcDataDefinition>();
            List<string> multiTags = new List<string>();
            Dictionary<string, Tuple<string, Int64>> unitConfigData = new Dictionary<string, Tuple<string, Int64>>();

            foreach (var tag in velralorConfigDataTypeDef)
            {
                if (tag.Key.Contains("CTAG_"))
                {
                    try
                    {
                        // The slot key is the offset padded to two digits, e.g. Offset 7 gives
                        // Config_07; a second definition with the same offset makes Add throw and
                        // only the first is kept.
                        slotDefinitions.Add("Config_" + tag.Value.Offset.ToString("00"), tag.Value);
                    }
                    catch (Exception e)
                    {
                        
                    }
                }
                else
                {
                    fieldDefinitions.Add(tag.Key, tag.Value);
                    // A key such as X-01 marks X as a slot type split into several fields; the
                    // text before the last -0 is recorded.
                    if (tag.Key.Contains("-0"))
                    {
                        multiTags.Add(tag.Key.Substring(0, tag.Key.LastIndexOf("-0")));
                    }
                }
            }
            
            foreach (var line in RMC.GetConfig())
            {
                if (slotDefinitions.ContainsKey(line.Key))
                {
                    string type = slotDefinitions[line.Key].DataType;
                    byte[] data = line.Value;
                    if (multiTags.Contains(type))
                    {
                        foreach (var innerTag in fieldDefinitions)
                        {
                            // Substring match: every field key containing the slot type text is
                            // taken, in the dictionary's enumeration order, and that order sets
                            // how the slot bytes are divided.
                            if (innerTag.Key.Contains(type))
                            {
                                slotFieldDefinitions.Add(innerTag.Key, innerTag.Value);
                            }
                        }

                        // Fields are laid end to end from byte 0 of the slot, each starting where
                        // the previous one's Size ended.
                        int pos = 0;
                        foreach (var newLine in slotFieldDefinitions)
                        {
                            try
                            {
                                string name = newLine.Value.TagName;
                                Int32 start = newLine.Value.Offset;
                                Int32 len = newLine.Value.Size;
                                string dataType = newLine.Value.DataType;
                                byte[] newData = new byte[len + 1];
                                Int64 answer = 0;

                                // Field bytes go to index 1 onwards and are reversed, giving the
                                // big-endian layout after a skipped byte 0 that DecodeDecimal
                                // reads: bytes 2C 01 become 01 2C, which decodes to 300. If the
                                // slot is too short Array.Copy throws, pos is not advanced and the
                                // field is skipped.
                                Array.Copy(data, pos, newData, 1, len);
                                Array.Reverse(newData, 1, newData.Length - 1);
                                pos += len;

                                // Non-decimal fields are stored with value 0.
                                if(dataType.Contains("decimal"))
                                { 
                                    answer = DecodeDecimal(newData, len);
                                }
                                // Keys are field keys, so if a second slot of the same type
                                // appears its Add calls throw and its fields are dropped by the
                                // empty catch.
                                unitConfigData.Add(newLine.Key, Tuple.Create(name, answer));
                            }
                            catch (Exception e)
                            {
                                
                            }
                        }
                        // Emptied so the next split slot builds its own field list; otherwise the
                        // Add above would throw on the repeated keys.
                        slotFieldDefinitions.Clear();
                    }
                    else
                    {
                        try
                        {
                            // Single-value slots are named by their tag name without CTAG_, in
                            // lower case.
                            string name = slotDefinitions[line.Key].TagName.Replace("CTAG_", "").ToLowerInvariant();
                            byte[] newData = line.Value;
                            // Reads the first four bytes in the platform's byte order; fewer than
                            // four bytes throws and the slot is skipped.
                            Int64 answer = BitConverter.ToInt32(newData, 0);
                            if (name.Contains("date"))
                            {

                                // Date values are stored as DateTime ticks rather than seconds,
                                // e.g. 86400 becomes the ticks of 2000-01-02 00:00.
                                answer = StartDate.AddSeconds(answer).Ticks;
                            }
                            unitConfigData.Add(line.Key, Tuple.Create(name, answer));
                        }
                        catch (Exception e)
                        {
                            
                        }
                    }
                }
            }
            return unitConfigData;
        }

        /// <summary>
        /// Reads the bytes after the tag byte as a big-endian count of seconds since StartDate;
        /// e.g. payload 00 00 01 00 is 256 seconds, giving 2000-01-01 00:04:16.
        /// </summary>
        private DateTime DecodeDate(byte[] date)
        {
            if (date.Length >= 4)
            {
                Int64 seconds = 0;
                for (int i = 1; i < date.Length; i++)
                {
                    seconds <<= 8;
                    seconds += date[i];

                }
                return StartDate.AddSeconds(seconds);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Builds a big-endian integer from every byte after index 0, e.g. {tag, 01, 2C} gives 300;
        /// both calls in this class pass a length no larger than the array, so the check holds for
        /// them.
        /// </summary>
        private Int64 DecodeDecimal(byte[] number, int length)
        {
            if (number.Length >= length)
            {
                Int64 decimalValue = 0;
                for (int i = 1; i < number.Length; i++)
                {
                    decimalValue <<= 8;
                    decimalValue += number[i];

                }
                return decimalValue;
            }
            return 0;
        }

        /// <summary>
        /// Returns the TagList field itself, so callers share it with this decoder.
        /// </summary>
        public List<DataTag> GetData()
        {
            return TagList;
        }

        /// <summary>
        /// Processes Tag list to create Event List with related tags.
        /// </summary>
        /// <returns>Collection of ARM event datatypes</returns>
        public DataCollection ProcessEventList(Definitions def)
        {
            DateTime PreviousTimeStamp = new DateTime(); //stores previous timestamp in stack -> used to associate a set timestamp with interpreted data
            List<DataEvent> ListOfEvents = new List<DataEvent>();
            DataEvent CurrentEvent = new DataEvent(); //stores current event
            // True until the first STARTUP tag; before it, the pending event holds only tags that
            // came ahead of any startup.
            bool FirstEvent = true;
            for (int i = 0; i < TagList.Count; i++)
            {
                //Run on STARTUP tag as these occur at the beginning of events
                if (TagList[i].dataName.Contains("STARTUP"))
                {
                    // On the first STARTUP only, the pending event gets a STARTUP [CREATED] tag at
                    // position 0 carrying the time of its first timestamp, if it has one.
                    if (FirstEvent) //get first timestamp for evemt
                    {
                        FirstEvent = false;
                        DataTag firstStampTag = CurrentEvent.FindFirstTimeStamp();

                        if (firstStampTag != null)
                        {
                            DataTag insertTag = new DataTag("STARTUP [CREATED]");
                            insertTag.SetDataValue(Int64.MinValue); //Int64.MinValue instead of 0 as 0 is a possible number from the device.
                            insertTag.SetDateTimeValue(firstStampTag.GetDateTimeValue());
                            insertTag.dataType = "STARTUP";
                            CurrentEvent.insert(insertTag, 0);
                        }
                    }
                    // The STARTUP tag's own time is the one compared with the pending event's last
                    // timestamp.
                    PreviousTimeStamp = TagList[i].GetDateTimeValue();


                    // A gap over 30 seconds closes the pending event after the error, time-span
                    // and analysis steps; a gap of 30 seconds or less, e.g. 20 seconds, keeps
                    // adding to the same event.
                    try
                    {
                        //check of current event and next are reasonable to be thought of as a new event
                        if (((PreviousTimeStamp.Subtract(CurrentEvent.FindLastTimeStamp().GetDateTimeValue()) > TimeSpan.FromSeconds(30))))
                        {
                            CurrentEvent.getEventErrors();
                            CurrentEvent.defineEventTimeSpan();
                            CurrentEvent.EventCompleteAnalysis(def);//analysis of event
                            ListOfEvents.Add(CurrentEvent);
                            CurrentEvent = new DataEvent();
                        }
                    }
                    catch (Exception e)
                    {
                        // If the comparison throws, the pending event is stored without the
                        // analysis steps and a new one is started anyway.
                        ListOfEvents.Add(CurrentEvent);
                        CurrentEvent = new DataEvent();

                    }
                }

                if (TagList[i].dataType == "timestamp")
                {
                    PreviousTimeStamp = TagList[i].GetDateTimeValue();
                }

                // Each ERROR tag is given the most recent STARTUP or timestamp time seen before
                // it, replacing any time it had.
                if (TagList[i].dataName == "ERROR")
                {
                    TagList[i].SetDateTimeValue(PreviousTimeStamp);
                }

                // Every tag lands in the current event, so a STARTUP that opened a new event
                // becomes that event's first tag.
                CurrentEvent.AddToTagList(TagList[i]);
            }
            // The last event is never closed by a gap, so it is analysed here unless it is empty.
            if (CurrentEvent.GetTagList().Count > 0)
            {
                CurrentEvent.defineEventTimeSpan();
                CurrentEvent.EventCompleteAnalysis(def);
                ListOfEvents.Add(CurrentEvent);
            }



            // Passes the events to armData, which is also the returned value.
            armData.UpdateCollection(ListOfEvents);

            return armData;

        }
    }
}
