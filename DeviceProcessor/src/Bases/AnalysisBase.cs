using System;
using System.Collections.Generic;
using System.Linq;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.EventArgs;
using DeviceProcessor.Models.Infos.Interlayers;

namespace DeviceProcessor.Bases
{
    /// <summary>
    /// An analysis: it reads one source's data into its folder and hands each kind on through its
    /// events as it is read, then reports progress and how it ended.
    /// </summary>
    public abstract class AnalysisBase
    {
        protected AnalysisBase(AnalysisInitInfo initInfo)
        {
            InitInfo = initInfo;
        }

        public AnalysisInitInfo InitInfo { get; }

        public event EventHandler<ContactDataEventArgs> ContactEvent;
        public event EventHandler<CalendarDataEventArgs> CalendarEvent;
        public event EventHandler<ReminderDataEventArgs> ReminderEvent;
        public event EventHandler<ChatDataEventArgs> ChatEvent;
        public event EventHandler<AnalysisMediaEventArgs> MediaEvent;
        public event EventHandler<AnalysisProgressChangedEventArgs> ProgressEvent;
        public event EventHandler<AnalysisFinishEventArgsBase> FinishEvent;

        /// <summary>
        /// Set by <see cref="StopAnalysis"/>: the analysis reads no further kind of data until
        /// <see cref="ResetStopFlag"/> clears it.
        /// </summary>
        protected bool IsStopped { get; private set; }

        public void StopAnalysis() => IsStopped = true;

        public void ResetStopFlag() => IsStopped = false;

        protected void OnContact(List<AnalysisContactInfo> data) => ContactEvent?.Invoke(this, new ContactDataEventArgs(AppType.Contact, data));

        protected void OnCalendar(List<AnalysisCalendarInfo> data) => CalendarEvent?.Invoke(this, new CalendarDataEventArgs(AppType.Calendar, data));

        protected void OnReminder(List<AnalysisReminderInfo> data) => ReminderEvent?.Invoke(this, new ReminderDataEventArgs(AppType.Reminder, data));

        protected void OnChat(AppType appType, AnalysisChatInfo data) => ChatEvent?.Invoke(this, new ChatDataEventArgs(appType, data));

        /// <summary>
        /// Hands on media of one app: photos, or the attachments of notes, calendars or reminders,
        /// each marked with that app.
        /// </summary>
        protected void OnMedia(AppType appType, IEnumerable<AnalysisMediaInfo> medias)
        {
            var data = medias.ToList();
            data.ForEach(x => x.AppType = appType);
            MediaEvent?.Invoke(this, new AnalysisMediaEventArgs(data));
        }

        protected void OnProgress(double progressValue) => ProgressEvent?.Invoke(this, new AnalysisProgressChangedEventArgs(progressValue));

        protected void OnFinish(AnalysisFinishEventArgsBase e) => FinishEvent?.Invoke(this, e);
    }
}
