namespace UltData.Enum
{
    /// <summary>
    /// Pages that MainViewModel.Switch shows.
    /// </summary>
    public enum DevicePageToken
    {
        None,
        HomeView,
        NewDisCounectView,
        NewDataSelectView,
        SystemTypeModeView,
        SystemRepairView,
        BackupHomeView,
        BackupRestoreView,
        BackupHistoryView,
        iTunesBackupListView,
        iCloudLoginView,
        iCloudCommon,
        ConvertHomeView,
        ConvertAddView,
        ConvertListView
    }
}
