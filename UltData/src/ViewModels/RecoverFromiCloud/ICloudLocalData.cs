/*
 * Holds eight string lists, each named for a category of iCloud data such as contacts, drive
 * files, calendars, reminders, photos and notes; no logic here.
 */
using System.Collections.Generic;

namespace UltData.ViewModels.RecoverFromiCloud
{
    public class iCloudLocalData
    {
        public List<string> Contact { get; set; }
        public List<string> iCloudDisk { get; set; }
        public List<string> CalendarAttach { get; set; }
        public List<string> Calendar { get; set; }
        public List<string> Reminder { get; set; }
        public List<string> Photos { get; set; }
        public List<string> Note { get; set; }
        public List<string> NoteAttach { get; set; }
    }
}
