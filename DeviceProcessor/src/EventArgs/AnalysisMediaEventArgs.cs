using System;
using System.Collections.Generic;
using System.Linq;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.iCloud.Models.Underlyings;
using DeviceProcessor.Models.Infos.Interlayers;

namespace DeviceProcessor.EventArgs
{
    /// <summary>
    /// Media files an analysis read, all of them and by kind.
    /// </summary>
    public abstract class MediaEventArgsBase<T> : System.EventArgs
    {
        private readonly Func<T, MediaType> _mediaType;

        /// <summary>
        /// The selector gives each item's MediaType; Data is kept by reference, not copied.
        /// </summary>
        protected MediaEventArgsBase(List<T> data, Func<T, MediaType> mediaType)
        {
            Data = data;
            _mediaType = mediaType;
        }

        public List<T> Data { get; }

        /// <summary>
        /// Each kind list is a new filtered copy, built on every read, in Data's order.
        /// </summary>
        public List<T> Images => Of(MediaType.Image);

        public List<T> Videos => Of(MediaType.Video);

        public List<T> Audios => Of(MediaType.Audio);

        public List<T> Documents => Of(MediaType.Document);

        /// <summary>
        /// None and Others items appear only in Data, never in a kind list.
        /// </summary>
        private List<T> Of(MediaType mediaType) => Data.Where(x => _mediaType(x) == mediaType).ToList();
    }

    public class AnalysisMediaEventArgs : MediaEventArgsBase<AnalysisMediaInfo>
    {
        public AnalysisMediaEventArgs(List<AnalysisMediaInfo> data) : base(data, x => x.MediaType) { }
    }

    /// <summary>
    /// Files listed on iCloud Drive.
    /// </summary>
    public class iCloudDiskMediaEventArgs : MediaEventArgsBase<iCloudDiskInfo>
    {
        public iCloudDiskMediaEventArgs(List<iCloudDiskInfo> data) : base(data, x => x.MediaType) { }
    }
}
