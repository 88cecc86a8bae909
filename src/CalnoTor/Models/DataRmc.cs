using NorleNor.CalnoTor.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleNor.CalnoTor.Models
{
    /// <summary>
    /// Holds the RMC Data for the following objects:
    ///     Device
    ///     Basic Settings
    ///     Last Log Session Data
    ///     Last History Session Data
    /// 
    /// These objects represent the information in an readable CSV format.
    /// This information is used for the rtf report.
    /// </summary>
    public class DataRmc
    {
        private Dictionary<string, string> device = new Dictionary<string, string>();
        private Dictionary<string, string> basic = new Dictionary<string, string>();
        private Dictionary<string, string> logSession = new Dictionary<string, string>();
        private Dictionary<string, string> historySession = new Dictionary<string, string>();
        private Dictionary<string, byte[]> rawConfig = new Dictionary<string, byte[]>();
        private Dictionary<string, Tuple<String, Int64>> configData= new Dictionary<String, Tuple<string, long>>();

        public DataRmc() { }
        /// <summary>
        /// Any section that repeats a key makes Dictionary.Add throw ArgumentException, and
        /// construction stops at that section.
        /// </summary>
        public DataRmc(String[] _device, String[] _basic, String[] _config, String[] _logSession, String[] _historySession, String _configFileName)
        {
            SetDevice(_device);
            SetBasic(_basic, _configFileName);
            SetConfig(_config);
            SetLogSession(_logSession);
            SetHistorySession(_historySession);
        }

        /// <summary>
        /// Processes raw config messages from device into key / byte array pairs
        /// </summary>
        /// <param Name="_rawConfig"></param> the raw data
        public void SetConfig(String[] _rawConfig)
        {
            foreach (String s in _rawConfig)
            {
                if (s.Contains("="))
                {
                    // The value is only the text between the first and second '='. For example,
                    // "A=1=2" stores key "A" with value "1".
                    var parts = s.Split('=');
                    // The value is a space-separated list of hex bytes. For example, "K=0A FF"
                    // becomes {0x0A, 0xFF}. A token that is not hex throws FormatException, and
                    // one above FF throws OverflowException.
                    var hexTokens = parts[1].Split(' ');
                    var bytes = new List<Byte>();
                    foreach (String token in hexTokens)
                    {
                        // Repeated or trailing spaces leave empty tokens, which are skipped here.
                        if (!string.IsNullOrWhiteSpace(token.Trim()))
                            bytes.Add(Convert.ToByte(token, 16));
                    }
                    rawConfig.Add(parts[0], bytes.ToArray());
                }
            }
        }

        /// <summary>
        /// Gets the raw config
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, byte[]> GetConfig()
        {
            // Returns the live dictionary, not a copy, so changes by the caller show up here.
            return rawConfig;
        }

        /// <summary>
        /// Processes raw messages from device
        /// </summary>
        /// <param Name="_rawBasic"></param> the raw data
        public void SetBasic(String[] _rawBasic, String fileName)
        {
            // "File_name" is added before the parsed lines, so a basic-settings line using the
            // same key throws on Add.
            basic.Add("File_name", fileName);
            foreach (String s in _rawBasic)
            {
                if (s.Contains("="))
                {
                    var parts = s.Split('=');
                    basic.Add(parts[0], parts[1]);
                }
            }
        }
        /// <summary>
        /// Gets the basic settings
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBasic()
        {
            return basic;
        }

        /// <summary>
        /// Processes raw messages from device
        /// </summary>
        /// <param Name="_logSession"></param> the raw data
        public void SetLogSession(String[] _logSession)
        {
            foreach (String s in _logSession)
            {
                if (s.Contains("="))
                {
                    var parts = s.Split('=');
                    logSession.Add(parts[0], parts[1]);
                }
            }

        }
        /// <summary>
        /// Gets the Last Log Session
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetLogSession()
        {
            return logSession;
        }

        /// <summary>
        /// Processes raw messages from device
        /// </summary>
        /// <param Name="_historySession"></param> the raw data
        public void SetHistorySession(String[] _historySession)
        {
            foreach (String s in _historySession)
            {
                if (s.Contains("="))
                {
                    var parts = s.Split('=');
                    historySession.Add(parts[0], parts[1]);
                }
            }
        }
        /// <summary>
        /// Gets the Last History Session
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetHistorySession()
        {
            return historySession;
        }

        /// <summary>
        /// Processes raw messages from device
        /// </summary>
        /// <param Name="_device"></param> the raw data
        public void SetDevice(String[] _device)
        {
            foreach (String s in _device)
            {
                if (s.Contains("="))
                {
                    var parts = s.Split('=');
                    device.Add(parts[0], parts[1]);
                }
            }
        }
        /// <summary>
        /// Gets device object
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetDevice()
        {
            return device;
        }


        /// <summary>
        /// Sets the config data
        /// </summary>
        /// <param Name="_rawConfigData"></param> the config data
        public void SetConfigData(Dictionary<string, Tuple<String, Int64>> _rawConfigData)
        {
            // Keeps the caller's dictionary reference, so later changes by the caller are visible
            // through GetConfigData.
            configData = _rawConfigData;
        }
        /// <summary>
        /// Gets the config data
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Tuple<String, Int64>> GetConfigData()
        {
            return configData;
        }
    }
}
