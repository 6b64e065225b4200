using System;
using UltData.ViewModels;

namespace UltData.Model
{
    /// <summary>
    /// A downloaded iCloud backup kept on this computer, in the iCloud history list.
    /// </summary>
    public class iCloudBackModel : ViewModelBaseOld
    {
        /// <summary>
        /// BackupSize is 0 until measured. HasCaculatedSize tells a measured 0 apart from one not
        /// yet measured.
        /// </summary>
        private long _backupSize;
        private bool _hasCaculatedSize;

        public string BackupPath { get; set; }

        public string BackupAccount { get; set; }

        public DateTime BackupDate { get; set; }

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
