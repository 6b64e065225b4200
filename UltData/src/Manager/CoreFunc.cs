namespace UltData.Manager
{
    /// <summary>
    /// Core-function names for the usage report; only the member names are sent.
    /// </summary>
    public enum CoreFunc
    {
        None, Backup_APP_Line, Backup_APP_Viber, Backup_APP_WeChat, Backup_APP_WhatsApp, Backup_iPhone,
        BackupRecovery, Device_APP_Instagram, Device_APP_KakaoTalk, Device_APP_Line, Device_APP_WeChat,
        Device_APP_WhatsApp, Device_iCloud, Device_iPhone, Device_iTunes, Exit, FormatConvertEpub,
        FormatConvertHeic, iCloud, Menu, Others, RecoverFromDevice, Repair, Titlebar, Tool_Demo_epub_to_pdf,
        Tool_Demo_HEIC_to_jpeg, Tools_Convert_Epub, Tools_Convert_Heic
    }
}
