using TS.Foundation.Data.Backup;
using UltData.ViewModels;

namespace UltData.Model
{
    /// <summary>
    /// An iTunes backup in a backup list. Folder is what gets analysed: the backup itself, or its
    /// decrypted copy once an encrypted backup has been decrypted.
    /// </summary>
    public class BackupFileInfoWrapper : ViewModelBaseOld
    {
        private bool _isSelected;
        private bool _calculated;

        public BackupFileInfoWrapper(BackupFileInfo info)
        {
            Info = info;
            Folder = info.Path;
        }

        public BackupFileInfo Info { get; }

        public string Folder { get; set; }

        public string UUID => Info.Uuid;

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
        /// Set once the backup size in Info is measured; Info is announced too, so the list shows the size.
        /// </summary>
        public bool Calculated
        {
            get
            {
                return _calculated;
            }
            set
            {
                _calculated = value;
                RaisePropertyChanged("Calculated");
                RaisePropertyChanged("Info");
            }
        }
    }
}
