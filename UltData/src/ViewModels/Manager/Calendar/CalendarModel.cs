/*
 * Wraps one calendar record from the analysis library as a bindable row. The constructor keeps the
 * raw record and sets the deleted flag and sort key at once. It queues the rest of the conversion
 * onto the UI dispatcher. That queued step fills the display strings, retries dates that fail
 * invariant parsing with the current year prefixed or falls back to year 1 (DateTime.MinValue),
 * decodes the URL and joins participants and attachment paths. Only IsSelected notifies bindings
 * of changes; the other properties are plain values that CalendarVM reads when filtering and
 * searching.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UltData.Enum;
using UltData.ViewModels.RecoverFromDevice;
using AppService.VVM;
using AppService.Component;

namespace UltData.ViewModels.Manager.Calendar
{
    public class CalendarModel : ViewModelBase
    {

        public CalendarModel()
        {
        }

        public CalendarModel(UltDataLibs.DataAnalysis.StructCalendarData data)
        {
            // Data is stored synchronously, but everything inside BeginInvoke runs later on the UI
            // thread. Right after construction, Title, the times and the text fields still hold
            // defaults, while IsDeleted and SortStr are already set.
            Data = data;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
, new Action(
() =>
            {
                // A null or empty title is shown as the localized unknown label.
                Title = string.IsNullOrEmpty(data.utf_Title) ? Components.LanSer.GetString("ListView_CallHistory_Unknown") : data.utf_Title;
                try
                {
                    // Invariant parsing is tried first; any failure drops into the recovery steps
                    // below.
                    StartTime = DateTime.Parse(data.start_date, DateTimeFormatInfo.InvariantInfo);
                }
                catch (Exception ex)
                {
                    if (!string.IsNullOrEmpty(data.start_date))
                    {
                        try
                        {
                            // Splitting on dash, colon and space shows whether any part is four
                            // digits long, and the current year is prepended only when none is.
                            // Example: "03-15 10:30" has no four-digit part and becomes "<current
                            // year>-03-15 10:30". A string that has a four-digit part but failed
                            // the first parse leaves StartTime unchanged.
                            var strArr = data.start_date.Split(new string[] { "-", ":", " " }, StringSplitOptions.RemoveEmptyEntries);
                            var year = 0;
                            var isYear = strArr.Any(x => x.Length == 4 && int.TryParse(x, out year));
                            if (isYear == false)
                            {
                                var str = DateTime.Now.Year.ToString() + "-" + data.start_date;
                                StartTime = DateTime.Parse(str, DateTimeFormatInfo.InvariantInfo);
                            }
                        }
                        catch (Exception ex2)
                        {
                            // If the year-prefixed string also fails to parse, the start falls
                            // back to year 1.
                            StartTime = new DateTime(1, 1, 1, 0, 0, 0);
                        }
                    }
                    else
                    {
                        // A null or empty start_date goes straight to year 1.
                        StartTime = new DateTime(1, 1, 1, 0, 0, 0);
                    }
                }

                // A parsed year of 1604 is likewise replaced with the current year, keeping month,
                // day and time. A Feb 29 date that does not exist this year keeps its 1604 value.
                try
                {
                    if (StartTime.Year == 1604)
                    {
                        StartTime = new DateTime(DateTime.Now.Year, StartTime.Month, StartTime.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                    }
                }
                catch (Exception ex)
                {
                }
                // The end date goes through the same parse, year-prefix and fallback steps as the
                // start date.
                try
                {
                    EndTime = DateTime.Parse(data.end_date, DateTimeFormatInfo.InvariantInfo);
                }
                catch (Exception ex)
                {
                    if (!string.IsNullOrEmpty(data.end_date))
                    {
                        try
                        {
                            var strArr = data.end_date.Split(new string[] { "-", ":", " " }, StringSplitOptions.RemoveEmptyEntries);
                            var year = 0;
                            var isYear = strArr.Any(x => x.Length == 4 && int.TryParse(x, out year));
                            if (isYear == false)
                            {
                                var str = DateTime.Now.Year.ToString() + "-" + data.end_date;
                                EndTime = DateTime.Parse(str, DateTimeFormatInfo.InvariantInfo);
                            }
                        }
                        catch (Exception ex2)
                        {
                            EndTime = new DateTime(1, 1, 1, 0, 0, 0);
                        }
                    }
                    else
                    {
                        EndTime = new DateTime(1, 1, 1, 0, 0, 0);
                    }
                }
                try
                {
                    if (EndTime.Year == 1604)
                    {
                        EndTime = new DateTime(DateTime.Now.Year, EndTime.Month, EndTime.Day, EndTime.Hour, EndTime.Minute, EndTime.Second);
                    }
                }
                catch (Exception ex)
                {
                }

                // The library's default calendar name is replaced by a localized label; any other
                // name is shown as is.
                Calendar = data.calendar == "DEFAULT_CALENDAR_NAME" ? Components.LanSer.GetString("ListView_Calendar_Calendar") : data.calendar;
                Location = data.address;
                // Line feeds are removed from the note; carriage returns are kept.
                Note = data.description.Replace("\n", "");
                // URL decoding turns percent escapes and plus signs back into characters.
                URL = System.Net.WebUtility.UrlDecode(data.url);
                IsReminder = data.is_reminder;
                // Participants are joined as "A, B, " and the last comma and space are cut, giving
                // "A, B". With no participants, Invited stays null until the else branch sets it
                // to an empty string.
                foreach (var test in data.participants)
                {
                    Invited += test + ", ";
                }
                if (Invited != null)
                {
                    Invited = Invited.Substring(0, Invited.Length - 2);
                }
                else
                {
                    Invited = string.Empty;
                }

                // Paths are joined with line feeds and the final one is removed, so ["a","b"]
                // gives "a\nb". With no attachments, Attachment stays null.
                foreach (var item in data.attachs)
                {
                    Attachment += item.relative_path + "\n";
                }
                if (Attachment != null)
                {
                    Attachment = Attachment.Substring(0, Attachment.Length - 1);
                }
            }));
            // Deleted records get sort key "a" and all others "b", so an ascending ordinal sort
            // puts deleted records first.
            SortStr = data.tag == "deleted" ? "a" : "b";
            IsDeleted = data.tag == "deleted" ? true : false;
        }
        public UltDataLibs.DataAnalysis.StructCalendarData Data { get; set; }
        public bool IsDeleted { get; set; }
        public string SortStr { get; set; }

        private bool _isSelected = false;
        /// <summary>
        /// This is the only property here that raises PropertyChanged, so check boxes follow
        /// changes made by the select-all and toggle commands.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        public string Title { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Location { get; set; }
        public string URL { get; set; }
        public string Calendar { get; set; }
        public string Invited { get; set; }
        public string Attachment { get; set; }
        public string Note { get; set; }
        public int IsReminder { get; set; }

    }
}
