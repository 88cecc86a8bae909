namespace NorleNor.CalnoTor.Models
{
    /// <summary>
    /// Represents the dataType and data of a tag in a string_list object
    /// </summary>
    public class TagHeaders
    {
        /// <summary>
        /// Filled with the tag name, or with "WARN - " plus the error text.
        /// </summary>
        public string dataType { set; get; }
        public string data { set; get; }
    }
}
