namespace UltData.Model.iCloud
{
    /// <summary>
    /// An iCloud calendar event as the service sends it in DiskFile.Key.
    /// </summary>
    public class CalendarContent
    {
        public string Location { get; set; }
        public string Organizer { get; set; }
        public string Attachs { get; set; }
        public string Description { get; set; }
    }
}
