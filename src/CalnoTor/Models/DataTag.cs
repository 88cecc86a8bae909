/*
 * Holds one named value taken from raw bytes: the bytes, name, key, type and unit as settable
 * properties, plus a number and a date kept behind get and set methods.
 */
using System;

namespace NorleNor.CalnoTor.Models
{
    /// <summary>
    /// DataTag is used to store variable metadata
    /// </summary>
    public class DataTag
    {
        public byte[] rawData { get; set; }
        public String dataName { get; set; }
        public String key { get; set; }
        public String dataType { get; set; }
        public String dataUnit { get; set; }

        /// <summary>
        /// Int64.MinValue and DateTime.MinValue are what the getters return before a setter is
        /// called, so an unset value can be told apart only when a real value never equals them.
        /// </summary>
        private Int64 dataNumber = Int64.MinValue;
        private DateTime dataTime = DateTime.MinValue;

        public DataTag()
        {
        }

        public DataTag(string _dataName)
        {
            this.dataName = _dataName;
        }

        public DataTag(string _dataName, byte[] _rawData)
        {
            dataName = _dataName;
            rawData = _rawData;
        }

        public void SetDataValue(Int64 _value)
        {
            this.dataNumber = _value;
        }

        public Int64 GetDataValue()
        {
            return this.dataNumber;
        }

        public void SetDateTimeValue(DateTime _value)
        {
            this.dataTime = _value;
        }

        public DateTime GetDateTimeValue()
        {
            return this.dataTime;
        }
    }
}
