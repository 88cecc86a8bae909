using System;
using System.Collections.Generic;
using System.Linq;
using NorleNor.CalnoTor.Models;

namespace NorleNor.CalnoTor.ViewModels
{
    /// <summary>
    /// Gives the Report tab the event lists of one decoded .rml/.rmh collection.
    /// </summary>
    class ViewModelRmx
    {
        public DataCollection rmx { get; set; }

        public ViewModelRmx(DataCollection _rmx)
        {
            this.rmx = _rmx;
        }

        public void SetSourceType(string sourceType)
        {
            foreach (DataEvent dataEvent in this.rmx.dataCollection)
            {
                dataEvent.SourceType = sourceType;
            }
        }

        /// <summary>
        /// One entry per event: its start, whether it holds compressions and whether it has a
        /// severity 1 error (a warning).
        /// </summary>
        public List<Tuple<DateTime, bool, bool>> GetEventHeaders()
        {
            return this.rmx.dataCollection.Select(e => Tuple.Create(e.startEventDate, e.compressionsCt > 0, HasWarning(e))).ToList();
        }

        /// <summary>
        /// The events that start on the given days: start, holds compressions, source type,
        /// duration and whether it has a warning.
        /// </summary>
        public List<Tuple<DateTime, bool, string, string, bool>> GetEvents2Header(List<DateTime> days)
        {
            return this.rmx.dataCollection.Where(e => days.Exists(d => d.Date == e.startEventDate.Date))
                .Select(e => Tuple.Create(e.startEventDate, e.compressionsCt > 0, e.SourceType, e.eventTimeSpan.ToString(@"hh\:mm\:ss"), HasWarning(e))).ToList();
        }

        private static bool HasWarning(DataEvent dataEvent)
        {
            return dataEvent.errors.Exists(er => er.severity == 1);
        }
    }
}
