using System;
using UltData.ViewModels;

namespace UltData.Model
{
    /// <summary>
    /// A chat-app backup (or an iTunes backup usable for a restore) in the restore list.
    /// </summary>
    public class BackupModel : ViewModelBaseOld
    {
        private bool _isSelected;
        private long _backupSize;
        private bool _hasCaculatedSize;

        /// <summary>
        /// Plain properties like these raise no change notice. Set them before the item is shown,
        /// or the view keeps the old values.
        /// </summary>
        public bool IsiTunesBackup { get; set; }

        public string BackupPath { get; set; }

        public string BackupDeviceName { get; set; }

        public string SysVersion { get; set; }

        public string AppVersion { get; set; }

        public DateTime BackupDate { get; set; }

        public bool IsEncrypted { get; set; }

        public string UUID { get; set; }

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

        /// <summary>
        /// Assigning a size does not set HasCaculatedSize. Set both when measuring.
        /// </summary>
        public long BackupSize
        {
            get
            {
                return _backupSize;
            }
            set
            {
                _backupSize = value;
                RaisePropertyChanged("BackupSize");
            }
        }

        /// <summary>
        /// A size of zero cannot tell an unmeasured backup from an empty one, so this flag records
        /// whether the size has been measured.
        /// </summary>
        public bool HasCaculatedSize
        {
            get
            {
                return _hasCaculatedSize;
            }
            set
            {
                _hasCaculatedSize = value;
                RaisePropertyChanged("HasCaculatedSize");
            }
        }
    }
}
