using System.Collections.Generic;
using ProtoBuf;
using UltData.ViewModels;

namespace UltData.Model.iCloud
{
    /// <summary>
    /// Common part of a scanned iCloud file and folder; IsChecked is the tick in the lists.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(DiskFile))]
    [ProtoInclude(101, typeof(DiskFolder))]
    public class DiskBase : ViewModelBaseOld
    {
        private bool? _isChecked = false;

        [ProtoMember(1)]
        public string FileName { get; set; }

        [ProtoMember(2)]
        public string Extension { get; set; }

        [ProtoMember(3)]
        public ICloudCategoryType CategoryType { get; set; }

        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
    }

    /// <summary>
    /// One scanned item. Key holds the item's JSON (a contact, a note's fields, a calendar
    /// entry); SourcePath is the downloaded or local file, ThumbnailUrl the service's file id.
    /// </summary>
    [ProtoContract]
    public class DiskFile : DiskBase
    {
        [ProtoMember(1)]
        public ulong Id { get; set; }

        [ProtoMember(2)]
        public FileScanType ScanType { get; set; }

        [ProtoMember(3)]
        public FolderType FolderType { get; set; }

        [ProtoMember(4)]
        public ulong Size { get; set; }

        [ProtoMember(5)]
        public long Create_time { get; set; }

        [ProtoMember(6)]
        public long Modify_time { get; set; }

        [ProtoMember(7)]
        public string Key { get; set; }

        [ProtoMember(8)]
        public string TagName { get; set; }

        [ProtoMember(9)]
        public string ThumbnailUrl { get; set; }

        [ProtoMember(10)]
        public string SourcePath { get; set; }

        [ProtoMember(11)]
        public string TempFullPath { get; set; }

        [ProtoMember(12)]
        public bool IsExist { get; set; }

        public FileDecode FileDecode { get; set; }

        /// <summary>
        /// Recovery state shown in the list: 0 not yet, 1 recovered, 2 failed.
        /// </summary>
        public int DownloadStatus
        {
            get
            {
                return _downloadStatus;
            }
            set
            {
                _downloadStatus = value;
                RaisePropertyChanged("DownloadStatus");
            }
        }

        private int _downloadStatus;
    }

    /// <summary>
    /// A group of scanned files of one category.
    /// </summary>
    [ProtoContract]
    public class DiskFolder : DiskBase
    {
        [ProtoMember(1)]
        public int Count { get; set; }
    }

    /// <summary>
    /// One batch of scanned files; Uuid is the number of the scan group that sent it.
    /// </summary>
    [ProtoContract]
    public class DiskDataWrapper
    {
        [ProtoMember(1)]
        public string Uuid { get; set; }

        [ProtoMember(2)]
        public List<DiskFile> File_list { get; set; }
    }

    /// <summary>
    /// List entry that shows a file or folder.
    /// </summary>
    public class DiskBaseWrapper
    {
        public DiskBase DiskData { get; set; }
    }
}
