/*
 * Holds the bindable state of one data entry: its name, image path, selection and switch flags,
 * backup, manage, category and iCloud types, and counts. Each setter stores its value and raises a
 * property-change notification under the property's name so bound views refresh. TypeDataCount is
 * the exception: its setter merges rapid updates into one delayed notification plus a messenger
 * broadcast, so listeners react once per burst instead of once per change.
 */
namespace UltData.ViewModels.RecoverFromDevice
{
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using TS.Foundation.Data.Backup;
    using TS.MvvmLight.Messaging;
    using UltData.Enum;
    using DeviceProcessor.iCloud.Enums.Interlayers;

    public class DataModel : ViewModelBaseOld
    {
        private Stopwatch sw = Stopwatch.StartNew();
        private bool _isSelected;
        private bool _isSwitched;
        private string _typeName;
        private string _imgPath;
        /// <summary>
        /// True while a delayed TypeDataCount notification is pending; sets made during that window
        /// only store the new value.
        /// </summary>
        private bool _isChanged;
        private int _typeDataCount;
        private DataSelectedType _selectedType = DataSelectedType.UnSelect;
        private BackupOptionType _dataType;
        private DataManageType _switchType;
        /// <summary>
        /// Entries count as ThirdApp until a caller assigns another category.
        /// </summary>
        private DataCategory _dataCategory = DataCategory.ThirdApp;
        private bool _isNewApp;
        private bool _isLoading;
        private int _count;
        private iCloudDataType _icloudType;
        /// <summary>
        /// Kept apart from SelectedType; neither setter updates the other, so callers keep the two
        /// in step.
        /// </summary>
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
        public bool IsSwitched
        {
            get
            {
                return _isSwitched;
            }
            set
            {
                _isSwitched = value;
                RaisePropertyChanged("IsSwitched");
            }
        }
        public string TypeName
        {
            get
            {
                return _typeName;
            }
            set
            {
                _typeName = value;
                RaisePropertyChanged("TypeName");
            }
        }
        public string ImgPath
        {
            get
            {
                return _imgPath;
            }
            set
            {
                _imgPath = value;
                RaisePropertyChanged("ImgPath");
            }
        }
        /// <summary>
        /// The value is stored at once, but the notification is delayed and shared: setting 3, then
        /// 7, then 12 within 500 ms schedules one task, and when it fires, bindings read 12.
        /// </summary>
        public int TypeDataCount
        {
            get
            {
                return _typeDataCount;
            }
            set
            {
                _typeDataCount = value;
                // A notification is already scheduled and will report the latest stored value, so
                // scheduling another would duplicate it.
                if (_isChanged)
                {
                    return;
                }
                _isChanged = true;
                Task.Run(() =>
                {
                    // This 500 ms wait is the merging window; the notification and the message
                    // below run on a thread-pool thread, not on the caller's thread.
                    Thread.Sleep(500);
                    // Cleared before raising, so a set arriving from here on schedules a new
                    // notification instead of being absorbed into this one.
                    _isChanged = false;
                    RaisePropertyChanged("TypeDataCount");
                    // The payload is only true, not the count, so a receiver on this token learns
                    // that a count changed but not which entry changed or its new value.
                    Messenger.Default.Send(true, MessengerToken.DataManageFindFileCount);
                });
            }
        }
        public DataSelectedType SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }
        public BackupOptionType DataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                _dataType = value;
                RaisePropertyChanged("DataType");
            }
        }
        public DataManageType SwitchType
        {
            get
            {
                return _switchType;
            }
            set
            {
                _switchType = value;
                RaisePropertyChanged("SwitchType");
            }
        }
        public DataCategory DataCategoryType
        {
            get
            {
                return _dataCategory;
            }
            set
            {
                _dataCategory = value;
                RaisePropertyChanged("DataCategoryType");
            }
        }
        public bool IsNewAppFlag
        {
            get
            {
                return _isNewApp;
            }
            set
            {
                _isNewApp = value;
                RaisePropertyChanged("IsNewAppFlag");
            }
        }
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
                RaisePropertyChanged("Count");
            }
        }
        public iCloudDataType iCloudType
        {
            get
            {
                return _icloudType;
            }
            set
            {
                _icloudType = value;
                RaisePropertyChanged("iCloudType");
            }
        }
    }
}
