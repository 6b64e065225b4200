using UltData.Enum;
using UltData.ViewModels;

namespace UltData.Model.iCloud
{
    /// <summary>
    /// The Apple ID entered on the iCloud sign-in page.
    /// </summary>
    public class CloudUser
    {
        public string UserName { get; set; }
        public string Pwd { get; set; }
        public bool IsRemember { get; set; }
    }

    /// <summary>
    /// A data group offered for an iCloud scan; Number is null until the service has counted it.
    /// </summary>
    public class ICloudType : ViewModelBaseOld
    {
        private bool _isSelected;
        /// <summary>
        /// Null means not counted yet, which is distinct from a count of 0.
        /// </summary>
        private int? _number;

        public ICloudTypeNumber Type { get; set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public int? Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
                RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        /// Maps a scan group to its data page. DISK, ICLOUD_DISK and any other value go to the
        /// general iCloud page. The NUMBER_ aliases map like their groups because they are the same
        /// values.
        /// </summary>
        public static DataManageType GetDataManageType(ICloudTypeNumber type)
        {
            switch (type)
            {
                case ICloudTypeNumber.PHOTO: return DataManageType.Photos;
                case ICloudTypeNumber.CONTACT: return DataManageType.Contacts;
                case ICloudTypeNumber.BACKUP: return DataManageType.Notes;
                case ICloudTypeNumber.REMINDER: return DataManageType.Reminders;
                case ICloudTypeNumber.CALENDAR: return DataManageType.Calendars;
                default: return DataManageType.iCloud;
            }
        }

        /// <summary>
        /// Videos get their own PhotoVideo page, while note and calendar attachments share the page
        /// of their parent. None, ICloudDisk and WECHAT fall through to the iCloud page.
        /// </summary>
        public static DataManageType GetDataManageType(ICloudCategoryType type)
        {
            switch (type)
            {
                case ICloudCategoryType.ICloudPhoto: return DataManageType.Photos;
                case ICloudCategoryType.ICloudVideo: return DataManageType.PhotoVideo;
                case ICloudCategoryType.ICloudContact: return DataManageType.Contacts;
                case ICloudCategoryType.ICloudNote:
                case ICloudCategoryType.ICloudNoteAttach: return DataManageType.Notes;
                case ICloudCategoryType.ICloudReminder: return DataManageType.Reminders;
                case ICloudCategoryType.ICloudCalendar:
                case ICloudCategoryType.ICloudCalendarAttach: return DataManageType.Calendars;
                default: return DataManageType.iCloud;
            }
        }
    }

    /// <summary>
    /// A verification code being typed in.
    /// </summary>
    public class ICloudCodeInfo : ViewModelBaseOld
    {
        private string _code;

        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }

        /// <summary>
        /// Null becomes empty and the outer spaces are removed, so " 1234 " gives "1234".
        /// </summary>
        public string GetCode() => (Code ?? "").Trim();

        /// <summary>
        /// Goes through the setter, so the change event fires and bound views clear as well.
        /// </summary>
        public void Reset() => Code = "";
    }

    /// <summary>
    /// A trusted phone number that can receive the code.
    /// </summary>
    public class PhoneInfo : ViewModelBaseOld
    {
        private bool _isSelected;

        public int Id { get; set; }

        public string Number { get; set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
