/*
 * Builds three lookup tables from an XML definition document, first from an embedded resource and,
 * if that fails, from a file the user picks, ending the process when neither loads. The
 * constructor fills the tables once: config fields by tag, arm data definitions grouped by version
 * and then by hex key, and error texts keyed by module and error code. GetErrorKey packs a
 * module/error pair into the integer key used both while loading and by GetDataSetErrors.
 * GetDataSetErrors splits each ERROR tag's raw value into severity, persistence, module and error
 * code, then resolves the text, falling back to a module-level entry or a generic label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.Windows.Forms;


namespace NorleNor.CalnoTor.Helpers
{
    /// <summary>
    /// All tables are public fields filled once by the constructor; callers read them directly and
    /// nothing here clears or reloads them.
    /// </summary>
    public class Definitions
    {
        private const string strFileName = "RecordedDataDefinition.xml";

        /// <summary>
        /// Arm data definitions: the outer key is the Version Number attribute (0 when absent), and
        /// the inner key is the Value element parsed as hexadecimal.
        /// </summary>
        public Dictionary<int, Dictionary<int, ArmDataDefinition>> velralorDataTypeDef;
        /// <summary>
        /// Error definitions keyed by GetErrorKey(module, error); the tuple holds module name,
        /// module code, error text and error value in that order, and GetDataSetErrors reads Item1
        /// and Item3.
        /// </summary>
        public Dictionary <int, Tuple<String, int, string, int>> velralorErrorTypeDef;
        /// <summary>
        /// Config field definitions keyed by TagName for ArmConfigData elements, plus second-pass
        /// entries keyed as element name, dash, offset.
        /// </summary>
        public Dictionary<string, RmcDataDefinition> velralorConfigDataTypeDef;

        public Definitions()
        {
            this.velralorDataTypeDef = new Dictionary<int, Dictionary<int, ArmDataDefinition>>();
            this.velralorErrorTypeDef = new Dictionary<int, Tuple<String, int, String, int>>();
            this.velralorConfigDataTypeDef = new Dictionary<string, RmcDataDefinition>();
            // Loading runs inside the constructor, so constructing a Definitions may show a file
            // dialog or end the process with exit code 1.
            loadDataTypeInfo();
        }
        
        /// <summary>
        /// Open up the file path and read in the config file
        /// </summary>
        private void loadDataTypeInfo()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external references such as DTDs are not fetched while the
            // document loads.
            doc.XmlResolver = null;

            // GetManifestResourceStream gives null when no resource has this name; any failure of
            // the load below leads to the file dialog.
            System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("NorleNor.CalnoTor.Helpers.RecordedDataDefinition.xml");

            try
            {   
                // Load system stream
                doc.Load(stream);
            }
            catch {
                // File wasn't found in the system
                OpenFileDialog dialog = new OpenFileDialog();
                // ShowDialog blocks until the user picks a file or cancels; a cancel, or a chosen
                // file that fails to load, ends the process, so code after this catch only runs
                // with a loaded document.
                DialogResult result = dialog.ShowDialog();

                // If the OK is hit on the interaction
                if (result == DialogResult.OK)
                {
                    // Try to open up a file
                    try
                    {
                        doc.Load(dialog.FileName);
                    }
                    catch {
                        // Definitions aren't loaded; therefore we quit the application.
                        Environment.Exit(1);
                    }

                }
                else
                {
                    // Definitions aren't loaded; therefore we quit the application.
                    Environment.Exit(1);
                }
                // Reached only when the chosen file loaded, since both other paths exit first.
                dialog.Dispose();
            }
            // The stream is null when the resource was missing, hence the check.
            if (stream != null)
            {
                stream.Dispose();
            }
            // Without a VelralorData root all three tables stay empty and no error is raised.
            XmlNode root = doc.SelectSingleNode("VelralorData");

            if (root != null)
            {
                XmlNode configRoot = root.SelectSingleNode("ArmConfigFormat");

                // Only ArmConfigData children are read in this pass; other children of
                // ArmConfigFormat are reached only through the second pass, by element name.
                foreach (XmlNode node in configRoot.ChildNodes)
                {
                    if (node.Name == "ArmConfigData")
                    {
                        string tag = "";
                        string type = "";
                        int offset = 0;
                        int size = 0;

                        // Each missing child leaves its default: empty tag and type, offset and
                        // size 0. A blank Offset or Size also gives 0, while non-numeric text
                        // makes Convert.ToInt32 throw.
                        foreach (XmlNode sub_node in node)
                        {
                            if (sub_node.Name == "TagName")
                            {
                                tag = sub_node.InnerText;
                            }
                            if (sub_node.Name == "Offset")
                            {
                                if (!String.IsNullOrWhiteSpace(sub_node.InnerText.Trim()))
                                {
                                    offset = Convert.ToInt32(sub_node.InnerText);
                                }
                                else
                                {
                                    offset = 0;
                                }

                            }
                            if (sub_node.Name == "Size")
                            {
                                if (!String.IsNullOrWhiteSpace(sub_node.InnerText.Trim()))
                                {
                                    size = Convert.ToInt32(sub_node.InnerText);
                                }
                                else
                                {
                                    size = 0;
                                }

                            }
                            if (sub_node.Name == "Type")
                            {
                                type = sub_node.InnerText;
                            }
                        }
                        // The constructor takes size before offset. A TagName seen twice makes Add
                        // throw, and nothing in this method catches it.
                        velralorConfigDataTypeDef.Add(tag, new RmcDataDefinition(tag, type, size, offset));
                    }
                }

                // Second-pass entries go into a separate dictionary, because adding to
                // velralorConfigDataTypeDef while enumerating it would throw.
                Dictionary<string, RmcDataDefinition> dupConfigDataTypeDef = new Dictionary<string, RmcDataDefinition>();

                // For each first-pass entry, every ArmConfigFormat child whose element name equals
                // that entry's Type is parsed the same way, e.g. an entry of Type Motor pulls in
                // each Motor element.
                foreach (KeyValuePair<string, RmcDataDefinition> entry in velralorConfigDataTypeDef)
                {
                    foreach (XmlNode node in configRoot.ChildNodes)
                    {
                        // Only an element whose name is the entry's Type matches.
                        if (entry.Value.DataType == node.Name)
                        {

                            string tag = "";
                            string type = "";
                            int offset = 0;
                            int size = 0;

                            foreach (XmlNode sub_node in node)
                            {
                                if (sub_node.Name == "TagName")
                                {
                                    tag = sub_node.InnerText;
                                }
                                if (sub_node.Name == "Offset")
                                {
                                    if (!String.IsNullOrWhiteSpace(sub_node.InnerText.Trim()))
                                    {
                                        offset = Convert.ToInt32(sub_node.InnerText);
                                    }
                                    else
                                    {
                                        offset = 0;
                                    }

                                }
                                if (sub_node.Name == "Size")
                                {
                                    if (!String.IsNullOrWhiteSpace(sub_node.InnerText.Trim()))
                                    {
                                        size = Convert.ToInt32(sub_node.InnerText);
                                    }
                                    else
                                    {
                                        size = 0;
                                    }

                                }
                                if (sub_node.Name == "Type")
                                {
                                    type = sub_node.InnerText;
                                }
                            }
                            // The key is element name plus offset, e.g. offset 12 gives "Name-12".
                            // The same element matched by two entries, or two same-named elements
                            // with one offset, keeps one entry.
                            dupConfigDataTypeDef[node.Name + string.Format("-{0}",offset)] = new RmcDataDefinition(tag, type, size, offset);
                        }
                    }
                }

                // Merged only after both loops end; a Name-offset key equal to an existing tag
                // makes Add throw.
                foreach (KeyValuePair<string, RmcDataDefinition> entry in dupConfigDataTypeDef)
                {
                    velralorConfigDataTypeDef.Add(entry.Key, entry.Value);
                }


                XmlNode armDataFormat = root.SelectSingleNode("ArmDataFormat");
                // Each child of ArmDataFormat becomes one ArmDataDefinition; children are not
                // filtered by element name.
                foreach (XmlNode node in armDataFormat.ChildNodes)
                {


                    int version = 0;
                    String tag = "";
                    int key = 0;
                    string type = "";
                    string unit = "";
                    foreach (XmlNode sub_node in node)
                    {
                        if (sub_node.Name == "Value")
                        {
                            // Value is read as hexadecimal, e.g. 1A gives key 26; without a Value
                            // child the key stays 0.
                            key = Convert.ToInt32(sub_node.InnerText, 16);
                        }
                        if (sub_node.Name == "Version")
                        {
                            // Tag, type and unit come only from inside Version elements; with
                            // several Version children, the last one that carries a field wins for
                            // that field and for the version number.
                            if (sub_node.Attributes != null)
                            {
                                XmlAttribute numberAttribute = sub_node.Attributes["Number"];
                                if (numberAttribute != null)
                                {
                                    // The Number attribute is parsed as Int16, so it must fit in
                                    // -32768..32767; a missing attribute leaves version 0.
                                    version = Int16.Parse(numberAttribute.Value);
                                }
                                foreach (XmlNode sub_sub_node in sub_node)
                                {
                                    if (sub_sub_node.Name == "HistoryTagName")
                                    {
                                        tag = sub_sub_node.InnerText;
                                    }
                                    if (sub_sub_node.Name == "Type")
                                    {
                                        type = sub_sub_node.InnerText;
                                    }
                                    if (sub_sub_node.Name == "unit")
                                    {
                                        unit = sub_sub_node.InnerText;
                                    }

                                }
                            }
                        }

                    }
                    ArmDataDefinition definition = new ArmDataDefinition(key, tag, type, unit);

                    // Definitions are grouped per version, creating the inner table on first use;
                    // a key repeated within one version makes Add throw, and it is not caught
                    // here.
                    if (velralorDataTypeDef.ContainsKey(version))
                    {
                        velralorDataTypeDef[version].Add(key, definition);
                    }
                    else
                    {
                        velralorDataTypeDef.Add(version, new Dictionary<int, ArmDataDefinition>());
                        velralorDataTypeDef[version].Add(key, definition);

                    }

                }

                XmlNode errorCodes = root.SelectSingleNode("ErrorCodes");
                // Each ErrorCodes child yields one tuple; missing names or texts stay null and
                // missing codes stay 0.
                foreach (XmlNode node in errorCodes.ChildNodes)
                {
                    string moduleName = null;
                    string errorText = null;
                    int ModuleCode = 0;
                    int ErrorValue = 0;

                    foreach (XmlNode sub_node in node)
                    {
                        if (sub_node.Name == "ModuleName")
                        {
                            moduleName = sub_node.InnerText;
                        }
                        if (sub_node.Name == "ModuleCode")
                        {
                            // Both codes are parsed through Convert.ToInt16, so text outside the
                            // Int16 range throws.
                            ModuleCode = Convert.ToInt16(sub_node.InnerText);
                        }
                        if (sub_node.Name == "Error")
                        {
                            errorText = sub_node.InnerText;
                        }
                        if (sub_node.Name == "ErrorValue")
                        {
                            ErrorValue = Convert.ToInt16(sub_node.InnerText);
                        }
                    }
                    int mapKey = GetErrorKey(ModuleCode, ErrorValue);



                    var errorTag = Tuple.Create(moduleName, ModuleCode, errorText, ErrorValue);
                    // On a repeated module/error pair the first definition read is kept and later
                    // ones are dropped.
                    try
                    {
                        velralorErrorTypeDef.Add(mapKey, errorTag);
                    }
                    catch (Exception)
                    {
                        // trows an error when the error value is not unique. problem with the error code set.
                    }
                }
            }
        }

        /// <summary>
        /// Gets unique key (integer) based on the supplied error code and module code.
        /// </summary>
        public int GetErrorKey(int moduleCode, int errorCode)
        {
            // The module code goes above the 16 bits of the error code, e.g. module 3 and error 5
            // give 0x30005, so (1, 23) and (12, 3) keep apart.
            return (moduleCode << 16) + errorCode;
        }
        
        /// <summary>
        /// Decodes all the error tags of the supplied events into a list of errors.
        /// </summary>
        public List<Error> GetDataSetErrors(Models.DataEvent _dataEvent)
        { 
            List<Error> errorList = new List<Error>();
            // One Error is appended per ERROR tag among the first eventCt tags, unless building it
            // throws; other tags are ignored.
            for (int i = 0; i < _dataEvent.eventCt; i++)
            {
                if (_dataEvent.TagList[i].dataName == "ERROR")
                {
                    long severity = 0;
                    long persistence = 0;
                    long moduleCode = 0;
                    long errorCode = 0;
                    long rawErrorValue = 0;                
                    
                    Models.DataTag data = _dataEvent.TagList[i];
                    rawErrorValue = data.GetDataValue();


                    // Bit layout, e.g. raw 0xA305: severity is everything from bit 15 up (1),
                    // persistence is bits 13-14 (1), module is bits 8-12 (0xA3 & 0x1F = 3) and
                    // error is bits 0-7 (5), giving key 0x30005.
                    severity = rawErrorValue >> 15;

                    persistence = (rawErrorValue >> 13) & 0x3;

                    moduleCode = (rawErrorValue >> 8) & 0x1f;

                    errorCode = (rawErrorValue & 0xff);

                    int expectedKey = GetErrorKey((int)moduleCode, (int)errorCode);
                    // Any exception while building an entry is swallowed, so that tag adds nothing
                    // and the loop continues with the next one.
                    try
                    {
                        if (velralorErrorTypeDef.ContainsKey(expectedKey))
                        {
                            // Exact match: module name and error text come straight from the
                            // definition.
                            var result = velralorErrorTypeDef[expectedKey];
                            Error newError = new Error();
                            newError.severity = severity;
                            newError.persistent = persistence;
                            newError.moduleCode = moduleCode;
                            newError.errorCode = errorCode;
                            newError.moduleName = result.Item1;
                            newError.error = result.Item3;
                            newError.timestamp = data.GetDateTimeValue();
                            newError.rawErrorValue = rawErrorValue;
                            errorList.Add(newError);
                        }
                        else
                        {

                            // Falls back to the module's entry with error value 0, e.g. module 3
                            // looks up key 0x30000, and shows the raw value in hex.
                            expectedKey = GetErrorKey((int)moduleCode, 0);

                            if (velralorErrorTypeDef.ContainsKey(expectedKey))
                            {
                                // The text becomes e.g. MODULE (name)  RAW CODE (A305), with the
                                // raw value in uppercase hex; only Item1 and Item3 of this tuple
                                // are used.
                                var overrideTag = Tuple.Create(velralorErrorTypeDef[expectedKey].Item1, velralorErrorTypeDef[expectedKey].Item2, String.Format("MODULE ({0})  RAW CODE ({1}) ", velralorErrorTypeDef[expectedKey].Item1, rawErrorValue.ToString("X")), (int)errorCode);

                                Error newError = new Error();
                                newError.severity = severity;
                                newError.persistent = persistence;
                                newError.moduleCode = moduleCode;
                                newError.errorCode = errorCode;
                                newError.moduleName = overrideTag.Item1;
                                newError.error = overrideTag.Item3;
                                newError.timestamp = data.GetDateTimeValue();
                                newError.rawErrorValue = rawErrorValue;
                                errorList.Add(newError);
                            }
                            else
                            {

                                // With no module entry either, the module name reads e.g. MODULE
                                // NOT FOUND (3) and the text RAW CODE (A305), so every decoded
                                // ERROR tag still yields an Error.
                                var overrideTag = Tuple.Create(String.Format("MODULE NOT FOUND ({0})", moduleCode), (int)moduleCode, String.Format("RAW CODE ({0}) ", rawErrorValue.ToString("X")), (int)errorCode);
                                Error newError = new Error();
                                newError.severity = severity;
                                newError.persistent = persistence;
                                newError.moduleCode = moduleCode;
                                newError.errorCode = errorCode;
                                newError.moduleName = overrideTag.Item1;
                                newError.error = overrideTag.Item3;
                                newError.timestamp = data.GetDateTimeValue();
                                newError.rawErrorValue = rawErrorValue;
                                errorList.Add(newError);
                            }
                        }
                    }
                    catch
                    {
                        
                    }
                }
            }
            // Errors keep the order of their tags; an event with no ERROR tags gives an empty
            // list, never null.
            return errorList;
        }
    }
}
