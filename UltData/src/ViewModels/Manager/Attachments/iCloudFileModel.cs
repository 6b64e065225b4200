/*
 * Represents one iCloud file entry that can sit in a selectable group, carrying its path, a
 * three-state selection flag, a download status and the underlying iCloudNode. The size text is
 * computed from the node on first request and then kept.
 */
using System;
using AppService.Component.Data;
using TS.ControlLibV2.Enums;
using TS.ControlLibV2.Interfaces;
using UltData.Enum;
using UltData.Helper;
using UltDataLibs.iCloudWrapper;

namespace UltData.ViewModels.Manager.Attachments
{
    public class iCloudFileModel : NotifyPropertyChangedBase, IGroupSubItem
    {
        /// <summary>
        /// all path val
        /// </summary>
        private string _path = default(string);
        public string Path
        {
            get { return _path; }
            // Assigning the same path again is ignored without a notification, whereas IsSelected
            // and Status below notify on every assignment.
            set { if (_path == value) return; _path = value; OnPropertyChanged(nameof(Path)); }
        }

        /// <summary>
        /// whether is selected
        /// </summary>
        private bool? _isSelected = false;
        /// <summary>
        /// Nullable so that a selection can be true, false or unset; it starts as false.
        /// </summary>
        public bool? IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        /// <summary>
        /// file current status
        /// </summary>
        private DownloadFileStatus _status = DownloadFileStatus.UnSelected;
        public DownloadFileStatus Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged(nameof(Status)); }
        }

        /// <summary>
        /// data obj
        /// </summary>
        public iCloudNode Node { get; set; }

        /// <summary>
        /// Gets or sets the member value.
        /// </summary>
        /// <value>The member value.</value>
        public string GroupName { get; set; }

        public GroupSubItemType Type { get; set; }

        /// <summary>
        /// file size
        /// </summary>
        public string Size
        {
            get
            {
                return GetSize();
            }
        }

        private string _size = default(string);
        /// <summary>
        /// The first call formats Node.Size and stores it, and a null Node gives 0B. Later calls
        /// return the stored text even if Node has been replaced, and Size raises no change event.
        /// If the formatted text is empty, it is recomputed on the next call.
        /// </summary>
        private string GetSize()
        {
            if (!string.IsNullOrEmpty(this._size))
            {
                return _size;
            }
            if (this.Node == null)
            {
                this._size = "0B";
            }
            else
            {
                this._size = FileSizeHelper.GetFileSize(this.Node.Size);
            }
            return _size;
        }
    }
}
