using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace NorleNor.ArmCore
{
    // ********************* WRITE DATA TO .RMC FILE********************
    class CreateRmcFile : ArmCommandState
    {
        /*********************************************************************************
        *
        * Constructor & Member Variables
        *
        * *******************************************************************************/
        private List<string> armConfigurationData = new List<string>();
        private        int   failureCount          = 0;

        /*********************************************************************************
        *
        * Constructor & Member Variables
        *
        * *******************************************************************************/
        public CreateRmcFile(ArmCommandState armCommand) : this(armCommand.armRequest)
        {
        }

        /*********************************************************************************
        * Create the object from the ARM Connect State Machine context
        * It should also set all context properties.
        * 
        * *******************************************************************************/
        public CreateRmcFile(ArmCommandContext _armRequest) 
        {
            armRequest = _armRequest;
        }

        /*********************************************************************************
        * Common Group
        * Writes the collected configuration to the .rmc file
        * *******************************************************************************/
        public override byte[] GetRequestCommand()
        {
            // Writing the file also resolves the state, and no bytes are sent to the device.
            WriteConfigFile();
            return new byte[0];
        }
        /*********************************************************************************
        * Common Group
        * Builds the unit config request for the given config item
        * *******************************************************************************/
        public override byte[] GetSetCommand(int armConfigIterator)
        {
            // The item index is sent as one byte, so values above 255 wrap.
            byte[] data = { (byte)armConfigIterator };

            // Request that config item
            byte[] command = oCRC.AppendBytes(Communication.CONSTANTS.CMD_UNIT_CONFIG, data);
            return command;
        }

       /*********************************************************************************
        * Common Group
        * The response is scanned for a success or failure prefix
        *
        * HACK:
        * This code assumes that failures that we get back from the arm are
        * only due to invalid commands and as such adds a place holder string
        * for the configuration value
        *
        * *******************************************************************************/
        public override void ProcessData(int[] data)
        {
            int find_index = -1;
            bool valid = false;
            // Each received value is truncated to its low 8 bits.
            byte[] bytes = data.Select(i => (byte)i).ToArray();

            // This loop will look for a pattern of bytes
            // within the data steam that would indicate a successful command preceded
            // by specific data payload
            for (int i = 0; i < bytes.Count() - 1; ++i)
            {
                // Success and failure are checked at each position, and the earliest match wins.
                // The loop stops one byte short of the end so that i + 1 stays in range.
                if ((bytes[i] == Communication.CONSTANTS.CMD_SUCCESS_PREFIX) &&
                    (bytes[i + 1] == Communication.CONSTANTS.CMD_UNIT_CONFIG[1]))
                {
                    find_index = i;
                    valid = true;
                    break;
                }
                if ((bytes[i] == Communication.CONSTANTS.CMD_FAILURE_PREFIX) &&
                    (bytes[i + 1] == Communication.CONSTANTS.CMD_UNIT_CONFIG[1]))
                {

                    // Item names are zero-based and use the count before adding, so the first item
                    // is Config_00. The empty placeholder keeps later items numbered in step with
                    // the items requested.
                    string failureString = "Config_" + armConfigurationData.Count.ToString("00") + "=";
                    armConfigurationData.Add(failureString);
                    find_index = -1;
                    valid = true;
                    ++failureCount;
                    break;
                }
            }

            // This will have to parse the data block and transform it into a readable string
            if (find_index >= 0 && find_index + 3 < bytes.Length)
            {
                // Block size is a little-endian 16-bit value: low byte at find_index+2, high byte
                // at find_index+3. For bytes 0x07 0x00 the size is 7, giving a 4-byte payload
                // copied from find_index+5.
                int block_size = bytes[find_index + 2] + (bytes[find_index + 3] << 8);
                int dataLength = block_size - 3;
                // Rejects block sizes below 3 and payloads running past the received bytes.
                // Nothing is added in that case, so the item count does not advance for this
                // response.
                if (dataLength >= 0 && find_index + 5 + dataLength <= bytes.Length)
                {
                    byte[] dataBlock = new byte[dataLength];
                    Array.Copy(bytes, find_index+5, dataBlock, 0, dataBlock.Length);

                    string dataBlockAsString = "Config_" + armConfigurationData.Count.ToString("00") + "=" + BitConverter.ToString(dataBlock).Replace("-", " ");

                    armConfigurationData.Add(dataBlockAsString);
                }
            }

            // The context sees the running item count after every response, placeholders included.
            armRequest.armConfigurationSize = armConfigurationData.Count;
        }

        private void SetPropertiesForContext()
        {
        }

        protected override void StateResolution(bool error)
        {
            SetPropertiesForContext();

            if (error)
            {
                armRequest.armCommand = new CommandFailed(this);
            }
            else
            {
                armRequest.armCommand = new PostExtractWait(this);
            }
        }

        private void WriteConfigFile()
        {
            // If the count of config items is still less than 0x20
            // or too many items failed, the extraction has failed
            if (armConfigurationData.Count() < 0x20 ||
                failureCount >= 0x20)
            {
                // Update the state machine
                StateResolution(true);
                return;
            }

            string localFilePath = armRequest.WorkingDirectory;

            if (!System.IO.Directory.Exists(String.Format("{0}\\{1}", localFilePath, armRequest.SerialNumber)))
            {
                System.IO.Directory.CreateDirectory(String.Format("{0}\\{1}", localFilePath, armRequest.SerialNumber));
            }   
            // Produces <WorkingDirectory>\<serial>\<serial>_yyyyMMdd_HHmmss.rmc, with one file per
            // second per serial number.
            localFilePath += String.Format("\\{0}\\{0}_{1}.rmc", armRequest.SerialNumber, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            // The path is stored before writing, so it remains set even if the write below fails.
            armRequest.absoluteRmcFilePath = localFilePath;

            try
            {
                // Opened in append mode, so an existing file with the same name is extended, not
                // replaced.
                using System.IO.StreamWriter armArchive = new System.IO.StreamWriter(localFilePath, true);
                string softVer = armRequest.norleNorSoftwareVersion;
                string buildDate = armRequest.norleNorBuildDate;

                armArchive.WriteLine("[Device]");
                armArchive.WriteLine("DeviceType=RALVIBEX");
                armArchive.WriteLine("");

                armArchive.WriteLine("[Basic]");
                armArchive.WriteLine("PC=" + armRequest.pcTime);
                armArchive.WriteLine("App_Version=" + softVer);
                armArchive.WriteLine("App_Build_Date=" + buildDate);
                armArchive.WriteLine("Unit=" + armRequest.unitTime);
                armArchive.WriteLine("Battery_SN=" + armRequest.batterySerialNumber);
                armArchive.WriteLine("Battery_Charge=" + armRequest.batteryCharge);
                armArchive.WriteLine("Current_compressions=" + armRequest.motorTally);
                armArchive.WriteLine("Next_maintenance=" + armRequest.nextMaintenance);
                armArchive.WriteLine("Boot_Version=" + armRequest.ArmBootVersion);
                armArchive.WriteLine("Code_version=" +  armRequest.ArmSoftwareVersion);
                armArchive.WriteLine("");

                armArchive.WriteLine("[Config]");
                foreach (string configItem in this.armConfigurationData)
                {
                    armArchive.WriteLine(configItem);
                }
                armArchive.Close();

                // Update the state machine
                StateResolution(false);
            }
            catch (Exception)
            {
                // Update the state machine
                StateResolution(true);
            }
        }
    }
}
