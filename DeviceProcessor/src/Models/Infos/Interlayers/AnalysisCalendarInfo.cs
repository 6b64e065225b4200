using System;
using System.Collections.Generic;
using DeviceProcessor.Enums.Interlayers;

namespace DeviceProcessor.Models.Infos.Interlayers
{
    /// <summary>
    /// A calendar event as an analysis reads it.
    /// </summary>
    public class AnalysisCalendarInfo
    {
        public string Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// The name of the calendar the event is in.
        /// </summary>
        public string Calendar { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Address { get; set; }
        public string Remark { get; set; }
        public string Url { get; set; }
        public List<string> Invitees { get; set; }
        public List<CalendarFile> Files { get; set; }
    }

    /// <summary>
    /// A file attached to a calendar event.
    /// </summary>
    public class CalendarFile
    {
        public MediaType MediaType { get; set; }
        public string FilePath { get; set; }
    }
}
