namespace UltData.ViewModels.RecoverFromiTunes
{
    /// <summary>
    /// Stage of the iTunes download and install that iTunes backup recovery needs.
    /// </summary>
    public enum iTunesSetUpState
    {
        IsDownLoading,
        NetworkError,
        SetUp,
        SetUpFailed
    }

    /// <summary>
    /// Progress of the iTunes download and install, shown in the iTunesDownSetUp view. Sizes are
    /// in MB, the speed in MB/s, RemainReStartTime in seconds until the program restarts.
    /// </summary>
    public class iTunesSetUpVM : ViewModelBaseOld
    {
        private iTunesSetUpState _setupState;
        private double _currentDownloadSize;
        private double _allSize;
        private double _currentDownloadPercent;
        private double _currentSpeed;
        private string _currentSetUpFile;
        private int _remainReStartTime;

        /// <summary>
        /// Built once by the static initializer when the class is first used, so unlike
        /// RecoverSettingVM.Instance it needs no lock.
        /// </summary>
        public static iTunesSetUpVM Instance { get; } = new iTunesSetUpVM();

        public iTunesSetUpState SetupState
        {
            get
            {
                return _setupState;
            }
            set
            {
                // Each setter raises the change notification on every assignment, even when the
                // value is unchanged, so setting the same state again still refreshes the
                // bindings.
                _setupState = value;
                RaisePropertyChanged("SetupState");
            }
        }

        public double CurrentDownloadSize
        {
            get
            {
                return _currentDownloadSize;
            }
            set
            {
                _currentDownloadSize = value;
                RaisePropertyChanged("CurrentDownloadSize");
            }
        }

        public double AllSize
        {
            get
            {
                return _allSize;
            }
            set
            {
                _allSize = value;
                RaisePropertyChanged("AllSize");
            }
        }

        /// <summary>
        /// Stored as given. Nothing here derives it from CurrentDownloadSize and AllSize, so
        /// whoever sets these values keeps the three consistent.
        /// </summary>
        public double CurrentDownloadPercent
        {
            get
            {
                return _currentDownloadPercent;
            }
            set
            {
                _currentDownloadPercent = value;
                RaisePropertyChanged("CurrentDownloadPercent");
            }
        }

        public double CurrentSpeed
        {
            get
            {
                return _currentSpeed;
            }
            set
            {
                _currentSpeed = value;
                RaisePropertyChanged("CurrentSpeed");
            }
        }

        public string CurrentSetUpFile
        {
            get
            {
                return _currentSetUpFile;
            }
            set
            {
                _currentSetUpFile = value;
                RaisePropertyChanged("CurrentSetUpFile");
            }
        }

        public int RemainReStartTime
        {
            get
            {
                return _remainReStartTime;
            }
            set
            {
                _remainReStartTime = value;
                RaisePropertyChanged("RemainReStartTime");
            }
        }
    }
}
