using System.ComponentModel;
using DeviceProcessor.Enums.Interlayers;
using UltData.Enum;

namespace UltData.Model
{
    /// <summary>
    /// A remote file in the download cache, keyed by Url. Path is the local file, VideoImage the
    /// still frame taken from a downloaded video. Status and VideoImage raise PropertyChanged, so
    /// views can follow the download.
    /// </summary>
    public class InsFileInfo : INotifyPropertyChanged
    {
        private DownloadFileStatus _status;
        private string _videoImage;

        public InsFileInfo(MediaType type)
        {
            Type = type;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MediaType Type { get; }

        public string Url { get; set; }

        public string Path { get; set; }

        public string FileName { get; set; }

        public string VideoImage
        {
            get
            {
                return _videoImage;
            }
            set
            {
                _videoImage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VideoImage"));
            }
        }

        public DownloadFileStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Status"));
            }
        }

        /// <summary>
        /// The image to show: a video's still frame, any other file itself.
        /// </summary>
        public string GetImage => Type == MediaType.Video ? VideoImage : Path;
    }
}
