// Stand-in for the ARM unit, written for this project: the record tag codes, read from the
// program's RecordedDataDefinition.xml at run time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ArmUnit
{
    /// <summary>
    /// One tag as the program's decoder will read it: 6-bit code, name (the HistoryTagName after
    /// its first underscore) and type ("timestamp", "decimal" or other).
    /// </summary>
    public class TagCode
    {
        public int Code;
        public string Name;
        public string Type;
    }

    /// <summary>
    /// One ErrorCodes entry.
    /// </summary>
    public class ErrorCode
    {
        public string ModuleName;
        public int ModuleCode;
        public string Error;
        public int ErrorValue;
    }

    /// <summary>
    /// Reads the ArmDataFormat and ErrorCodes sections. A code is resolved the way the decoder does
    /// before any HISTORY_REVISION record: version 0 first, else the lowest version defining it.
    /// </summary>
    public class TagCodes
    {
        private readonly Dictionary<string, TagCode> byName = new Dictionary<string, TagCode>();
        public readonly List<ErrorCode> Errors = new List<ErrorCode>();

        public TagCodes(string xmlPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlPath);

            // version -> code -> tag
            var versions = new Dictionary<int, Dictionary<int, TagCode>>();
            XmlNode dataFormat = doc.SelectSingleNode("VelralorData/ArmDataFormat");
            foreach (XmlNode node in dataFormat.ChildNodes.OfType<XmlElement>())
            {
                int code = -1;
                int version = 0;
                string name = "";
                string type = "";
                foreach (XmlNode sub in node.ChildNodes.OfType<XmlElement>())
                {
                    if (sub.Name == "Value")
                    {
                        code = Convert.ToInt32(sub.InnerText.Trim(), 16);
                    }
                    if (sub.Name == "Version")
                    {
                        XmlAttribute number = sub.Attributes["Number"];
                        version = number != null ? short.Parse(number.Value) : 0;
                        foreach (XmlNode field in sub.ChildNodes.OfType<XmlElement>())
                        {
                            if (field.Name == "HistoryTagName") { name = field.InnerText.Trim(); }
                            if (field.Name == "Type") { type = field.InnerText.Trim(); }
                        }
                    }
                }
                if (code < 0 || code > 63 || name == "")
                {
                    continue;
                }
                if (!versions.ContainsKey(version))
                {
                    versions[version] = new Dictionary<int, TagCode>();
                }
                string shortName = name.Substring(name.IndexOf('_') + 1);
                versions[version][code] = new TagCode { Code = code, Name = shortName, Type = type };
            }

            for (int code = 0; code < 64; code++)
            {
                TagCode tag = null;
                if (versions.ContainsKey(0) && versions[0].ContainsKey(code))
                {
                    tag = versions[0][code];
                }
                else
                {
                    int lowest = versions.Keys.Where(v => v != 0 && versions[v].ContainsKey(code)).DefaultIfEmpty(-1).Min();
                    if (lowest >= 0)
                    {
                        tag = versions[lowest][code];
                    }
                }
                if (tag != null && !byName.ContainsKey(tag.Name))
                {
                    byName[tag.Name] = tag;
                }
            }

            XmlNode errorCodes = doc.SelectSingleNode("VelralorData/ErrorCodes");
            if (errorCodes != null)
            {
                foreach (XmlNode node in errorCodes.ChildNodes.OfType<XmlElement>())
                {
                    ErrorCode entry = new ErrorCode();
                    foreach (XmlNode sub in node.ChildNodes.OfType<XmlElement>())
                    {
                        if (sub.Name == "ModuleName") { entry.ModuleName = sub.InnerText.Trim(); }
                        if (sub.Name == "ModuleCode") { entry.ModuleCode = Convert.ToInt16(sub.InnerText.Trim()); }
                        if (sub.Name == "Error") { entry.Error = sub.InnerText.Trim(); }
                        if (sub.Name == "ErrorValue") { entry.ErrorValue = Convert.ToInt16(sub.InnerText.Trim()); }
                    }
                    Errors.Add(entry);
                }
            }
        }

        public int Count
        {
            get { return byName.Count; }
        }

        /// <summary>
        /// The tag the decoder will show under this name, or null when the definitions lack it.
        /// </summary>
        public TagCode Find(string name)
        {
            TagCode tag;
            return byName.TryGetValue(name, out tag) ? tag : null;
        }
    }
}
