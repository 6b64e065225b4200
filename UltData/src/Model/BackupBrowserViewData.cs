using System.Collections.ObjectModel;
using UltData.ViewModels;

namespace UltData.Model
{
    /// <summary>
    /// What the iTunes backup list shows: the backups found, the chosen one, and whether there
    /// are none.
    /// </summary>
    public class BackupBrowserViewData : ViewModelBaseOld
    {
        private BackupFileInfoWrapper _selectedInfo;
        /// <summary>
        /// Starts true so the empty state shows before any backups are listed. Nothing here updates
        /// it when BackedupFiles changes, so set it whenever the list is filled or cleared.
        /// </summary>
        private bool _isEmptyData = true;

        /// <summary>
        /// Getter-only: the collection instance never changes, so fill or clear it in place to keep
        /// bindings attached.
        /// </summary>
        public ObservableCollection<BackupFileInfoWrapper> BackedupFiles { get; } = new ObservableCollection<BackupFileInfoWrapper>();

        public BackupFileInfoWrapper SelectedInfo
        {
            get
            {
                return _selectedInfo;
            }
            set
            {
                _selectedInfo = value;
                RaisePropertyChanged("SelectedInfo");
            }
        }

        public bool IsEmptyData
        {
            get
            {
                return _isEmptyData;
            }
            set
            {
                _isEmptyData = value;
                RaisePropertyChanged("IsEmptyData");
            }
        }
    }
}
