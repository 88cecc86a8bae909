using System;

namespace NorleNor.CalnoTor.Helpers
{
    /// <summary>
    /// One decoded ERROR tag: the fields Definitions.GetDataSetErrors splits out of the raw value,
    /// the module and error text looked up for them, and the tag's time.
    /// </summary>
    public class Error
    {
        public long severity;
        public long persistent;
        public long moduleCode;
        public long errorCode;
        public string moduleName;
        public string error;
        public DateTime timestamp;
        public long rawErrorValue;
    }
}
