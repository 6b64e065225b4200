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

        public static iTunesSetUpVM Instance { get; } = new iTunesSetUpVM();

        public iTunesSetUpState SetupState
        {
            get => _setupState;
            set { _setupState = value; RaisePropertyChanged(nameof(SetupState)); }
        }

        public double CurrentDownloadSize
        {
            get => _currentDownloadSize;
            set { _currentDownloadSize = value; RaisePropertyChanged(nameof(CurrentDownloadSize)); }
        }

        public double AllSize
        {
            get => _allSize;
            set { _allSize = value; RaisePropertyChanged(nameof(AllSize)); }
        }

        public double CurrentDownloadPercent
        {
            get => _currentDownloadPercent;
            set { _currentDownloadPercent = value; RaisePropertyChanged(nameof(CurrentDownloadPercent)); }
        }

        public double CurrentSpeed
        {
            get => _currentSpeed;
            set { _currentSpeed = value; RaisePropertyChanged(nameof(CurrentSpeed)); }
        }

        public string CurrentSetUpFile
        {
            get => _currentSetUpFile;
            set { _currentSetUpFile = value; RaisePropertyChanged(nameof(CurrentSetUpFile)); }
        }

        public int RemainReStartTime
        {
            get => _remainReStartTime;
            set { _remainReStartTime = value; RaisePropertyChanged(nameof(RemainReStartTime)); }
        }
    }
}
