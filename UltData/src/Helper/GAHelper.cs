/*
 * Holds static, process-wide state and turns the current recovery mode of the main view model into
 * a CoreFunc value. For some modes the mode alone is not enough: device scans also look at the app
 * type being scanned, IM backup/restore looks at the selected item's IM type, and format
 * conversion looks at the chosen function. GetDataFromSource handles only the device, iTunes and
 * iCloud modes, while GetAllCoreFuncSource handles all of them. GetBackupType and
 * GetCurrentPreview store their results in static properties instead of returning them. Any caller
 * can overwrite these properties, and nothing here locks them.
 */
using System;
using UltData.Manager;

namespace UltData.Helper
{
    public class GAHelper
    {
        /// <summary>
        /// Starts as None. The methods below never assign it, so it changes only when a caller sets
        /// it.
        /// </summary>
        public static CoreFunc CoreFuncType { get; set; } = CoreFunc.None;

        /// <summary>
        /// Starts as None until GetBackupType is called. After that it always holds one of the four
        /// *_Restore values.
        /// </summary>
        public static UltData.Enum.ShowUpgradeBackupSource ShowUpgradeBackupType { get; set; } = Enum.ShowUpgradeBackupSource.None;

        public static bool isLastList { get; set; } = false;

        public static System.String Click_Buy_Label1 { get; set; } = string.Empty;

        public static System.String Click_Buy_Label2 { get; set; } = string.Empty;

        public static System.String LanguageRegPath { get; set; } = string.Empty;

        /// <summary>
        /// Maps only the three data-source modes. Any other mode falls through and keeps the
        /// initial value. For example, SystemRepair returns Device_iPhone here but Repair from
        /// GetAllCoreFuncSource.
        /// </summary>
        public static CoreFunc GetDataFromSource()
        {
            // This initial value is the result for None and for every unlisted mode, because those
            // branches break without assigning.
            CoreFunc currentSource = CoreFunc.Device_iPhone;

            switch (ViewModels.MainViewModel.Instance.DataRecoveryMode)
            {
                case Enum.DataRecoveryMode.None:
                    break;
                case Enum.DataRecoveryMode.FromDevice:
                    currentSource = CoreFunc.Device_iPhone;
                    break;
                case Enum.DataRecoveryMode.FromiTunes:
                    currentSource = CoreFunc.Device_iTunes;
                    break;
                case Enum.DataRecoveryMode.FromiCloud:
                    currentSource = CoreFunc.Device_iCloud;
                    break;
                default:
                    break;
            }

            return currentSource;
        }

        /// <summary>
        /// Starts at Others. DataRecoveryMode.None breaks without assigning, so it returns Others,
        /// unlike GetDataFromSource, which returns Device_iPhone for None.
        /// </summary>
        public static CoreFunc GetAllCoreFuncSource()
        {
            CoreFunc currentSource = CoreFunc.Others;
            switch (ViewModels.MainViewModel.Instance.DataRecoveryMode)
            {
                case Enum.DataRecoveryMode.None:
                    break;
                case Enum.DataRecoveryMode.FromDevice:
                    // ScanAppType None and any option not listed both give Device_iPhone. An
                    // unlisted app scan therefore cannot be told apart from a whole-device scan.
                    switch (ViewModels.MainViewModel.Instance.ScanAppType)
                    {
                        case TS.Foundation.Data.Backup.BackupOptionType.None:
                            currentSource = CoreFunc.Device_iPhone;
                            break;
                        case TS.Foundation.Data.Backup.BackupOptionType.WhatsAppMessages:
                            currentSource = CoreFunc.Device_APP_WhatsApp;
                            break;
                        case TS.Foundation.Data.Backup.BackupOptionType.LineMessages:
                            currentSource = CoreFunc.Device_APP_Line;
                            break;
                        case TS.Foundation.Data.Backup.BackupOptionType.InstagramMessages:
                            currentSource = CoreFunc.Device_APP_Instagram;
                            break;
                        case TS.Foundation.Data.Backup.BackupOptionType.KakaoMessages:
                            currentSource = CoreFunc.Device_APP_KakaoTalk;
                            break;
                        case TS.Foundation.Data.Backup.BackupOptionType.WeChatMessages:
                            currentSource = CoreFunc.Device_APP_WeChat;
                            break;
                        default:
                            currentSource = CoreFunc.Device_iPhone;
                            break;
                    }
                    break;
                case Enum.DataRecoveryMode.FromiTunes:
                    currentSource = CoreFunc.Device_iTunes;
                    break;
                case Enum.DataRecoveryMode.FromiCloud:
                    currentSource = CoreFunc.Device_iCloud;
                    break;
                case Enum.DataRecoveryMode.SystemRepair:
                    currentSource = CoreFunc.Repair;
                    break;
                case Enum.DataRecoveryMode.IMBackupRestore:
                    // Because of the ?. operator the switch value is a nullable IMType. With no
                    // selected item it is null, matches no case and ends in default, which gives
                    // Others. Only four IM types get a Backup_APP_* value.
                    switch (ViewModels.Manager.IMBackRestore.IMBackRestoreVM.Instance.SelectedItem?.IMType)
                    {
                        case Enum.IMType.WhatsApp:
                            currentSource = CoreFunc.Backup_APP_WhatsApp;
                            break;
                        case Enum.IMType.Line:
                            currentSource = CoreFunc.Backup_APP_Line;
                            break;
                        case Enum.IMType.Viber:
                            currentSource = CoreFunc.Backup_APP_Viber;
                            break;
                        case Enum.IMType.WeChat:
                            currentSource = CoreFunc.Backup_APP_WeChat;
                            break;
                        case Enum.IMType.Instagram:
                            currentSource = CoreFunc.Others;
                            break;
                        case Enum.IMType.KakaoTalk:
                            currentSource = CoreFunc.Others;
                            break;
                        case Enum.IMType.Kik:
                            currentSource = CoreFunc.Others;
                            break;
                        default:
                            currentSource = CoreFunc.Others;
                            break;
                    }
                    break;
                case Enum.DataRecoveryMode.Backup:
                    currentSource = CoreFunc.Backup_iPhone;
                    break;
                // History is reported the same way as Backup.
                case Enum.DataRecoveryMode.History:
                    currentSource = CoreFunc.Backup_iPhone;
                    break;
                case Enum.DataRecoveryMode.FormatConvert:
                    // Reads the convert view model's current functionType. Only HEIC-to-JPG and
                    // EPUB-to-PDF get their own values.
                    switch (ViewModels.FormatConvert.ConvertAddVM.Instance.functionType)
                    {
                        case Enum.ConvertFunctionType.HeicToJpg:
                            currentSource = CoreFunc.Tools_Convert_Heic;
                            break;
                        case Enum.ConvertFunctionType.EpubToPdf:
                            currentSource = CoreFunc.Tools_Convert_Epub;
                            break;
                        default:
                            currentSource = CoreFunc.Others;
                            break;
                    }
                    break;
                default:
                    currentSource = CoreFunc.Others;
                    break;
            }
            return currentSource;
        }

        /// <summary>
        /// Assigns ShowUpgradeBackupType instead of returning it. Any IM type other than the four
        /// listed, for example Instagram, also results in WhatsApp_Restore.
        /// </summary>
        public static void GetBackupType(Enum.IMType IMType)
        {
            switch (IMType)
            {
                case Enum.IMType.WhatsApp:
                    ShowUpgradeBackupType = Enum.ShowUpgradeBackupSource.WhatsApp_Restore;
                    break;
                case Enum.IMType.Line:
                    ShowUpgradeBackupType = Enum.ShowUpgradeBackupSource.Line_Restore;
                    break;
                case Enum.IMType.Viber:
                    ShowUpgradeBackupType = Enum.ShowUpgradeBackupSource.Viber_Restore;
                    break;
                case Enum.IMType.WeChat:
                    ShowUpgradeBackupType = Enum.ShowUpgradeBackupSource.WeChat_Restore;
                    break;
                default:
                    ShowUpgradeBackupType = Enum.ShowUpgradeBackupSource.WhatsApp_Restore;
                    break;
            }
        }

        public static string PreFileName { get; set; }

        public static string PreFileType { get; set; }

        public static string PreFileExten { get; set; }

        /// <summary>
        /// Overwrites all three Pre* properties together. Null arguments are stored as they are.
        /// </summary>
        public static void GetCurrentPreview(string fileName, string fileType, string fileExten)
        {
            PreFileName = fileName;
            PreFileType = fileType;
            PreFileExten = fileExten;
        }

        /// <summary>
        /// Returns true for exactly the four Backup_APP_* values that GetAllCoreFuncSource can
        /// produce in IMBackupRestore mode. The Instagram, KakaoTalk and Kik selections map to
        /// Others, so they give false.
        /// </summary>
        public static bool IsBackRestoreModule(CoreFunc coreFunc)
        {
            if (coreFunc == CoreFunc.Backup_APP_WhatsApp ||
                coreFunc == CoreFunc.Backup_APP_Line ||
                coreFunc == CoreFunc.Backup_APP_Viber ||
                coreFunc == CoreFunc.Backup_APP_WeChat)
            {
                return true;
            }

            return false;
        }
    }
}
