/*
 * Appends text to the file whose path is held in filepath, with helpers to create, delete and test
 * for a file. It also defines two plain records that describe data fields: one by history tag
 * name, type and unit, and one by tag name, type, byte size and offset with an optional key.
 */
using System;
using System.IO;

using NorleNor.CalnoTor.Models;
using NorleNor.CalnoTor.Helpers;

namespace NorleNor.CalnoTor.Helpers
{
    public class Datalogger
    {
        /// <summary>
        /// Empty until set by the one-argument constructor or directly; every member except
        /// CreateFile acts on this path.
        /// </summary>
        public String filepath = "";

        public Datalogger(){
        }
        public Datalogger(String _path){
            filepath = _path;
        }

        /// <summary>
        /// Creates or truncates the given path and disposes the returned stream at once, so no
        /// handle stays open; filepath is not changed.
        /// </summary>
        public void CreateFile(String _path){
            File.Create(_path).Dispose();
        }

        public void DeleteFile(){
            File.Delete(filepath);
        }

        public void Write2File(String _line){
            // AppendAllText adds no line break, so callers must supply their own, and it creates
            // the file if it does not exist yet.
            File.AppendAllText(filepath, _line);
        }

        public void Write2FileHeader(String _header){
            File.AppendAllText(filepath, _header);
        }
        // Check if file exists!
        public bool Exists(){
            return File.Exists(filepath);
        }
    }
    // Data definition object class
    public class ArmDataDefinition{
        public int value = 0;
        public String historyTagName = "";
        public String dataType = "";
        public String dataUnit = "";
        public ArmDataDefinition(int _value, String _historyTagName, String _dataType, String _dataUnit = ""){
            value = _value;
            historyTagName = _historyTagName;
            dataType = _dataType;
            dataUnit = _dataUnit;
        }
    }

    public class RmcDataDefinition{

        /// <summary>
        /// Chains to the full constructor with an empty Key.
        /// </summary>
        public RmcDataDefinition(string _tagName, string _dataType, int _size, int _offset)
            : this("", _tagName, _dataType, _size, _offset)
        {
        }

        public RmcDataDefinition(string _key, string _tagName, string _dataType, int _size, int _offset)
        {
            Key = _key;
            TagName = _tagName;
            DataType = _dataType;
            Size = _size;
            Offset = _offset;
        }

        public string Key { get; set; }

        public string TagName { get; set; }
        
        public string DataType { get; set; }

        public int Size { get; set; }

        public int Offset { get; set; }
    }
}
