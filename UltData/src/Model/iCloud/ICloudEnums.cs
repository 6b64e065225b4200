namespace UltData.Model.iCloud
{
    /// <summary>
    /// Data groups the iCloud service scans. The NUMBER_ names count the same groups, so each
    /// equals its group; BACKUP holds the notes. ICLOUD_DISK is the local iCloud Drive folder.
    /// </summary>
    public enum ICloudTypeNumber
    {
        DISK = 1,
        PHOTO = 2,
        CONTACT = 3,
        BACKUP = 4,
        REMINDER = 5,
        CALENDAR = 6,
        ICLOUD_DISK = 7,
        NUMBER_DISK = DISK,
        NUMBER_PHOTO = PHOTO,
        NUMBER_CONTACT = CONTACT,
        NUMBER_NOTE = BACKUP,
        NUMBER_REMINDER = REMINDER,
        NUMBER_CALENDAR = CALENDAR
    }

    /// <summary>
    /// Display groups of scanned iCloud data; the upper-case names are the service's names of
    /// the same groups.
    /// </summary>
    public enum ICloudCategoryType
    {
        None,
        ICloudDisk,
        ICloudPhoto,
        ICloudVideo,
        ICloudContact,
        ICloudNote,
        ICloudNoteAttach,
        ICloudReminder,
        ICloudCalendar,
        ICloudCalendarAttach,
        WECHAT,
        DISK = ICloudDisk,
        PHOTO = ICloudPhoto,
        PHOTO_VIDEO = ICloudVideo,
        CONTACT = ICloudContact,
        NOTES = ICloudNote,
        REMIND_NOTES = ICloudNoteAttach,
        REMIND = ICloudReminder,
        CALENDAR = ICloudCalendar
    }

    /// <summary>
    /// Kind of a block the service writes to shared memory (its first 4 bytes).
    /// </summary>
    public enum ICloudDataType
    {
        PhoneInfo = 1,
        DiskNumber,
        PhotoNumber,
        ContactNumber,
        NoteNumber,
        ReminderNumber,
        CalendarNumber,
        ScanData,
        ScanProgress,
        ScanResult
    }

    /// <summary>
    /// Which scan produced a file; recovery handles the groups from the highest value down.
    /// </summary>
    public enum FileScanType
    {
        ICLOUD_DISK_SCAN,
        ICLOUD_PHOTO_SCAN,
        ICLOUD_VIDEO_SCAN,
        ICLOUD_CONTACT_SCAN,
        ICLOUD_NOTE_SCAN,
        ICLOUD_NOTE_ATTACH_SCAN,
        ICLOUD_REMINDER_SCAN,
        ICLOUD_CALENDAR_SCAN,
        ICLOUD_CALENDAR_ATTACH_SCAN
    }

    /// <summary>
    /// File kind of an iCloud Drive item, in its folder sort order.
    /// </summary>
    public enum FolderType
    {
        AllType,
        BPhoto,
        CVideo,
        DDocument,
        EAudio,
        SAudio,
        FArchive,
        D7APPData,
        D9Undefined,
        Document,
        IOther
    }

    /// <summary>
    /// Whether a file's thumbnail could be made; Normal (0) until a decode fails.
    /// </summary>
    public enum FileDecode
    {
        Normal,
        Fail
    }

    public enum ThumbMode
    {
        Normal,
        Scan,
        Note
    }

    public enum ContactTitleType
    {
        Phone,
        Email,
        Url,
        Relate,
        Date,
        Address,
        IM,
        Profile
    }

    public enum CloudCodeType
    {
        Device,
        SMS,
        Phone
    }

    public enum CodeErrorType
    {
        None,
        CodeError,
        TimesError,
        NetError,
        OtherError
    }

    /// <summary>
    /// Scan results the service reports, plus those the client raises itself.
    /// </summary>
    public enum ScanResult
    {
        Success,
        UserInterruputed,
        ICloud_NotLogined
    }

    public enum ICloudLoginResult
    {
        Success,
        Failure = -1
    }

    public enum IOStatus
    {
        ERROR_SERVER_UNAVAILABLE = -2
    }
}
