using System;
using System.Collections.Generic;
using DeviceProcessor.Enums.Interlayers;

namespace DeviceProcessor.Models.Infos.Interlayers
{
    /// <summary>
    /// A reminder as an analysis reads it.
    /// </summary>
    public class AnalysisReminderInfo
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public DateTime ReminderTime { get; set; }
        public bool IsDeleted { get; set; }
        public AnalysisReminderDetailInfo Details { get; set; }
    }

    /// <summary>
    /// The rest of a reminder: its list, state, priority, notes and attachments.
    /// </summary>
    public class AnalysisReminderDetailInfo
    {
        /// <summary>
        /// The name of the list the reminder is in.
        /// </summary>
        public string List { get; set; }
        public ReminderStatus Status { get; set; }
        public ReminderPriority Priority { get; set; }
        public string Remark { get; set; }
        public string Url { get; set; }
        public string Address { get; set; }
        public List<AnalysisMediaInfo> Medias { get; set; }
    }
}
