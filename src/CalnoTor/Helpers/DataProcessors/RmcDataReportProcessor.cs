/*
 * Pulls the report fields out of a DataRmc object once, at construction, and caches them as
 * ready-to-print values. The constructor stores the source and runs a fixed sequence of
 * extractors. Each extractor reads one key from the device, basic, history, log or config data and
 * writes one private field. Most extractors swallow every exception, so a missing key or an
 * unparsable value leaves that field at its initial default: empty string, zero or
 * DateTime.MinValue. Assigning a new source through RMC later does not refresh any cached field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorleNor.CalnoTor.Models;

namespace NorleNor.CalnoTor.Helpers.DataProcessors
{
    /// <summary>
    /// RMC SDK has the feature to retrieve all of its containing data. This data processor is used to 
    /// cascade the data in a more sensible fashion and filter out only the data that we need for the
    /// particular reports that we are about to generate.
    /// 
    /// For general purpose and usage, below is a sample code that you can fetch all
    /// containing data from Rmc:
    /// 
    /// Dictionary<String, String> device = rmc.GetDevice();
    /// Dictionary<String, String> basic = rmc.GetBasic();
    /// Dictionary<String, String> history = rmc.GetHistorySession();
    /// Dictionary<String, String> log = rmc.GetLogSession();
    /// Dictionary<String, Tuple<String, long>> config = rmc.GetConfigData();
    /// </summary>
    public class RmcDataReportProcessor
    {
        private DataRmc rmc;
        private double compressionRate = 0;
        private double compressionDepth = 0;
        private double protocolBreaths = 0;
        private double continuousBreathing = 0;

        /// <summary>
        /// When parsing fails these stay at DateTime.MinValue, so the download time properties
        /// print "0001-01-01 00:00:00".
        /// </summary>
        private DateTime pcDownloadTime = DateTime.MinValue;
        private DateTime armDownloadTime = DateTime.MinValue;
        private string norleNorVersion = "";
        private string rmcFileName = "";
        private string rmlFileName = "";
        private string rmhFileName = "";
        private string deviceName = "";
        private string deviceSerialNumber = "";
        private string deviceManufactureDate = "";
        private string deviceSoftwareVersion = "";
        private string deviceLifetimeCompressions = "";
        private string protocolMode = "";

        public DataRmc RMC
        {
            get { return rmc; }
            set { rmc = value; }
        }

        public string PcDownloadTime
        {
            get { return pcDownloadTime.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        public string ArmDownloadTime
        {
            get { return armDownloadTime.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        /// <summary>
        /// Unit time minus PC time, formatted by TimeSpan.ToString; unit 10:00:05 and PC 10:00:00
        /// give "00:00:05", and the reverse gives "-00:00:05".
        /// </summary>
        public string TimeDifference
        {
            get { return armDownloadTime.Subtract(pcDownloadTime).ToString(); }
        }

        public string NorleNorVersion
        {
            // The field can become null when the matched entry's value is null, so the getter maps
            // that back to "".
            get { return norleNorVersion ?? ""; }
        }

        public string RmcFileName
        {
            get { return rmcFileName ?? ""; }
        }

        public string RmhFileName
        {
            get { return rmhFileName; }
        }

        public string RmlFileName
        {
            get { return rmlFileName; }
        }

        public string DeviceName
        {
            get { return deviceName; }
        }

        public string DeviceSerialNumber
        {
            get { return deviceSerialNumber; }
        }

        public string DeviceManufactureDate
        {
            get { return deviceManufactureDate; }
        }

        public string DeviceSoftwareVersion
        {
            get { return deviceSoftwareVersion; }
        }

        public string DeviceLifetimeCompressions
        {
            get { return deviceLifetimeCompressions; }
        }

        public double CompressionRate
        {
            get { return compressionRate; }
        }

        public double CompressionDepth
        {
            get { return compressionDepth; }
        }

        public string ProtocolMode
        {
            get { return protocolMode; }
        }

        public double ProtocolBreaths
        {
            get { return protocolBreaths; }
        }

        /// <summary>
        /// Unlike the other numeric properties this one is returned as text, formatted with the
        /// current culture.
        /// </summary>
        public string ContinuousBreathing
        {
            get { return continuousBreathing.ToString(); }
        }

        public RmcDataReportProcessor(DataRmc _rmc)
        {
            rmc = _rmc;

            ProcessRmcData();
        }

        /// <summary>
        /// The extractors write separate fields and none reads another's result, so their order
        /// does not change the outcome; each GetRmcData call rebuilds the combined list from
        /// scratch.
        /// </summary>
        private void ProcessRmcData()
        {
            GetPcExtractTime();
            GetArmExtractTime();
            GetNorleNorVersion();
            GetRmcFileName();
            GetRmlFileName();
            GetRmhFileName();
            GetDeviceName();
            GetDeviceSerialNumber();
            GetDeviceManufactureDate();
            GetSoftwareVersion();
            GetDeviceLifetimeCompressions();
            GetCompressionRate();
            GetCompressionDepth();
            GetProtocolMode();
            GetProtocolBreaths();
            GetContinuousBreathing();
        }

        private void GetNorleNorVersion()
        {
            try
            {
                // Substring, case-sensitive match on the key, taking the first hit in GetRmcData's
                // order (device, basic, history, log); with no hit Find returns null, .Item2
                // throws, and the catch leaves the version empty.
                norleNorVersion = GetRmcData().Find(entry => entry.Item1.Contains("App_Version")).Item2;
            }
            catch (Exception)
            {
                
            }
        }

        private void GetPcExtractTime()
        {
            try
            {
                // Any key containing "PC" anywhere matches, not just an exact key; DateTime.Parse
                // uses the current culture's date format.
                String data = GetRmcData().Find(time => time.Item1.Contains("PC")).Item2;
                pcDownloadTime = DateTime.Parse(data);
            }
            catch (Exception)
            {
                
            }
        }

        private void GetArmExtractTime()
        {
            try
            {
                // Same first-substring lookup as the PC time, on keys containing "Unit".
                String data = GetRmcData().Find(time => time.Item1.Contains("Unit")).Item2;
                armDownloadTime = DateTime.Parse(data);
            }
            catch (Exception)
            {
                
            }
        }

        private void GetRmlFileName()
        {
            List<Tuple<String, String>> log = GetLogSession();

            // log[0] is whichever entry the dictionary enumerates first, and only its value, not
            // its key, is taken as the path.
            if (log.Count > 0)
            {
                string fullPath = log[0].Item2;
                // "C:\data\case1.rml" (or Mono's "/data/case1.rml") becomes "case1.rml". With no
                // separator, LastIndexOfAny gives -1, so the whole string is kept.
                rmlFileName = fullPath.Substring(fullPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
                return;
            }

            // With an empty log session, any previous name is cleared rather than kept.
            rmlFileName = "";
        }

        private void GetRmhFileName()
        {
            List<Tuple<String, String>> history = GetHistorySession();

            if (history.Count > 0)
            {
                string fullPath = history[0].Item2;
                rmhFileName = fullPath.Substring(fullPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
                return;
            }

            rmhFileName = "";
        }

        private void GetRmcFileName()
        {
            try
            {
                // A missing "File_name" key makes the indexer throw KeyNotFoundException, which
                // the catch absorbs, leaving the name empty.
                string fullPath = rmc.GetBasic()["File_name"];
                rmcFileName = fullPath.Substring(fullPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            }
            catch (Exception)
            {

            }
        }

        private void GetDeviceName()
        {
            try
            {
                byte[] output = rmc.GetConfig()["Config_30"];
                // The raw bytes are decoded as they are, so any padding zero bytes remain in the
                // name as '\0' characters.
                deviceName = System.Text.Encoding.UTF8.GetString(output);
            }
            catch (Exception)
            {
                
            }
        }

        private void GetDeviceSerialNumber()
        {
            try
            {
                byte[] output = rmc.GetConfig()["Config_01"];
                // Reads the first four bytes in the machine's byte order; on a little-endian
                // machine bytes 0x39,0x30,0,0 give 12345. Fewer than four bytes throws, and the
                // serial stays empty.
                int serial = BitConverter.ToInt32(output, 0);
                deviceSerialNumber = serial.ToString();
            }
            catch (Exception)
            {

            }
        }

        private void GetDeviceManufactureDate()
        {
            try
            {
                long rawData = rmc.GetConfigData()["Config_02"].Item2;
                // FromBinary treats the top two bits as the DateTimeKind and the rest as ticks; a
                // value outside the valid range throws and the date stays empty.
                DateTime binaryDate = DateTime.FromBinary(rawData);
                deviceManufactureDate = binaryDate.ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {

            }
        }

        private void GetSoftwareVersion()
        {
            try
            {
                deviceSoftwareVersion = rmc.GetBasic()["Code_version"];
            }
            catch (Exception)
            {
                
            }
        }

        private void GetDeviceLifetimeCompressions()
        {
            try
            {
                // Exact key equality, unlike the substring lookups used for the version and times.
                deviceLifetimeCompressions = GetRmcData().Find(d => d.Item1 == "Current_compressions").Item2;
            }
            catch (Exception)
            {

            }
        }

        private void GetCompressionRate()
        {
            try
            {
                Tuple<String, long> data = GetRmcConfig()["ArmProtocolConfig-0"];
                // The long setting widens to double without scaling.
                compressionRate = data.Item2;
            }
            catch (Exception)
            {

            }
        }

        private void GetCompressionDepth()
        {
            try
            {
                Tuple<String, long> data = GetRmcConfig()["ArmProtocolConfig-2"];
                compressionDepth = data.Item2;
            }
            catch (Exception)
            {

            }
        }

        private void GetProtocolMode()
        {
            try
            {
                Tuple<String, long> compressionsPerCycle = GetRmcConfig()["ArmProtocolConfig-1"];
                Tuple<String, long> breathsPerCycle = GetRmcConfig()["ArmProtocolConfig-5"];

                // Settings 30 and 2 give "30:2"; if either key is missing the indexer throws
                // before the format, so the mode stays empty.
                protocolMode = string.Format("{0}:{1}", compressionsPerCycle.Item2, breathsPerCycle.Item2);
            }
            catch (Exception)
            {

            }
        }

        private void GetProtocolBreaths()
        {
            try
            {
                Tuple<String, long> data = GetRmcConfig()["ArmProtocolConfig-8"];
                // Dividing by 1000.0 forces floating-point division: a stored 1500 becomes 1.5,
                // not 1.
                protocolBreaths = (data.Item2 / 1000.0);
            }
            catch (Exception)
            {

            }
        }

        private void GetContinuousBreathing()
        {
            try
            {
                Tuple<String, long> data = GetRmcConfig()["ArmProtocolConfig-6"];
                continuousBreathing = data.Item2;
            }
            catch (Exception)
            {

            }
        }

        public Dictionary<String, Tuple<String, long>> GetRmcConfig()
        {
            // Each call goes back to the source, so GetProtocolMode fetches the config twice.
            return rmc.GetConfigData();
        }

        /// <summary>
        /// Because the result is a list, the same key from two sources appears twice, and Find
        /// returns the earlier source's entry.
        /// </summary>
        public List<Tuple<String, String>> GetRmcData()
        {
            List<Tuple<String, String>> list = new List<Tuple<String, String>>();
            list.AddRange(DictionaryToList(rmc.GetDevice()));
            list.AddRange(DictionaryToList(rmc.GetBasic()));
            list.AddRange(DictionaryToList(rmc.GetHistorySession()));
            list.AddRange(DictionaryToList(rmc.GetLogSession()));
            return list;
        }

        public List<Tuple<String, String>> GetHistorySession()
        {
            return DictionaryToList(rmc.GetHistorySession());
        }

        public List<Tuple<String, String>> GetLogSession()
        {
            return DictionaryToList(rmc.GetLogSession());
        }

        /// <summary>
        /// A null dictionary makes the foreach throw, which the callers inside try blocks absorb.
        /// </summary>
        private List<Tuple<String, String>> DictionaryToList(Dictionary<String, String> dictionary)
        {
            List<Tuple<String, String>> list = new List<Tuple<String, String>>();          
            foreach (KeyValuePair<String, String> pair in dictionary)
            {
                list.Add(Tuple.Create(pair.Key, pair.Value));
            }
            return list;
        }
    }
}
