using System.Collections.Generic;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Models.Infos.Interlayers;

namespace DeviceProcessor.EventArgs
{
    /// <summary>
    /// Data of one kind that an analysis read, with the app it belongs to.
    /// </summary>
    public class AnalysisDataEventArgs<T> : System.EventArgs
    {
        public AnalysisDataEventArgs(AppType appType, T data)
        {
            AppType = appType;
            Data = data;
        }

        public AppType AppType { get; }

        public T Data { get; }
    }

    public class ContactDataEventArgs : AnalysisDataEventArgs<List<AnalysisContactInfo>>
    {
        public ContactDataEventArgs(AppType appType, List<AnalysisContactInfo> data) : base(appType, data) { }
    }

    public class CalendarDataEventArgs : AnalysisDataEventArgs<List<AnalysisCalendarInfo>>
    {
        public CalendarDataEventArgs(AppType appType, List<AnalysisCalendarInfo> data) : base(appType, data) { }
    }

    public class ReminderDataEventArgs : AnalysisDataEventArgs<List<AnalysisReminderInfo>>
    {
        public ReminderDataEventArgs(AppType appType, List<AnalysisReminderInfo> data) : base(appType, data) { }
    }

    /// <summary>
    /// Chats, or notes, each a session of messages.
    /// </summary>
    public class ChatDataEventArgs : AnalysisDataEventArgs<AnalysisChatInfo>
    {
        public ChatDataEventArgs(AppType appType, AnalysisChatInfo data) : base(appType, data) { }
    }

    public class AnalysisProgressChangedEventArgs : System.EventArgs
    {
        public AnalysisProgressChangedEventArgs(double progressValue)
        {
            ProgressValue = progressValue;
        }

        /// <summary>
        /// How far the analysis has got, from 0 to 100.
        /// </summary>
        public double ProgressValue { get; }
    }
}
