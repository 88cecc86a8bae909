/*
 * Exposes a DataRmc's sections to the view as lists of name and value pairs, copying each
 * dictionary in its enumeration order. GetRmcData joins device, basic, history session and log
 * session in that order and keeps repeated names. The parameterless constructor leaves rmc unset,
 * so the other methods need the DataRmc constructor.
 */
using System;
using System.Collections.Generic;
using NorleNor.CalnoTor.Models;

namespace NorleNor.CalnoTor.ViewModels
{
    class ViewModelRmc
    {
        private DataRmc rmc { get; set; }       

        public ViewModelRmc()
        {

        }

        public ViewModelRmc(DataRmc _rmc)
        {
            this.rmc = _rmc;
        }

        public Dictionary<string, Tuple<string, long>> GetRmcConfig()
        {
            return this.rmc.GetConfigData();
        }

        public List<Tuple<string, string>> GetRmcData()
        {
            var DataList = new List<Tuple<string, string>>();

            DataList.AddRange(Dict2List(this.rmc.GetDevice()));
            DataList.AddRange(Dict2List(this.rmc.GetBasic()));
            DataList.AddRange(Dict2List(this.rmc.GetHistorySession()));
            DataList.AddRange(Dict2List(this.rmc.GetLogSession()));

            return DataList;
        }

        public List<Tuple<string, string>> GetHistorySession()
        {
            return Dict2List(this.rmc.GetHistorySession());            
        }

        public List<Tuple<string, string>> GetLogSession()
        {
            return Dict2List(this.rmc.GetLogSession());
        }

        /// <summary>
        /// Builds a new list on each call, so changes to the list do not reach the dictionary.
        /// </summary>
        private List<Tuple<string, string>> Dict2List(Dictionary<string, string> dictionary)
        {
            var DataList = new List<Tuple<string, string>>();

            foreach (var pair in dictionary)
            {
                DataList.Add(Tuple.Create(pair.Key, pair.Value));
            }

            return DataList;
        }
    }
}
