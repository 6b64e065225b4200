namespace UltData.Manager
{
    /// <summary>
    /// GA event categories; only the member names are sent.
    /// </summary>
    public enum GACategory
    {
        /// <summary>
        /// Each name goes out exactly as written through ToString, so renaming a member changes the
        /// reported category. Members such as Preview and PREVIEW, or RecoverFormDevice and
        /// RecoverFromDevice, are separate categories with separate strings.
        /// </summary>
        AboutPage, AllClick, AllPurchase, AppSituation, BackupHome, BackupPassword, Buy, BuyFrom,
        ConnectDevice, ConnectRepair, ConnectSuccess, CrashRate, DataNumber, DataRecover, DataType, Device,
        Device_Connect, DeviceConnectSuccess, DeviceInformation, DFU, DiscountPopup, Exit, FormatConversion,
        FormatConversion_Right, FormatConversionHome, FromItunes, FunctionClickFromHome, FunctionRecoverType,
        HistoricalBackup, Home, iCloud, iCloudDataNumber, iCloudHistory, InstagramAttachment, iPhoneBackup,
        iTunes, iTunesDriverInstallation, iTunesFix, iTunesServiceStatus, iTunesSituation, iTunesUninstall,
        Left, Locked, LockedUntrusted, MonitorStatus, MultiPC, OCR, PhotoOCR, Popup, Popup_Exit, Popup_FCBack,
        Popup_Recover, Preview, PREVIEW, Print, RecoverConnectSuccess, RecoverData, RecoverFormDevice,
        RecoverFromDevice, RecoverFromiCloud, RecoverFromiTunes, RecoverHome, RecoveriTunes,
        RecoverProportion, Recovery, RecoveryRate, RecoveryRateiCloud, RegisteredCode,
        RegistrationSuccessSituation, RepairHome, RestoreSocialApp, SelectAppCategory, SelectData, Setting,
        SocialApp, SocialAppBackup, SocialAppRestore, SocialAppScan, SystemRepair, Titlebar, Unconnected,
        Untrusted, UserOperate, UsersChurn, ViewData
    }
}
