using System;
using System.IO;
using TS.Common.PList;
using TS.Common.PList.Nodes;
using TS.Foundation.Data.Backup;
using TS.Foundation.Data.Device;
using UltData.Enum;
using UltData.Manager;

namespace UltData.Helper
{
    /// <summary>
    /// The chat app chosen for backup and restore: whether the device has it and at which version,
    /// and what an app backup or an iTunes backup holds of it.
    /// </summary>
    public static class SocialAppHelper
    {
        private static IMType _currentType;

        public static void SetCurrentSocialAppType(IMType type)
        {
            _currentType = type;
        }

        /// <summary>
        /// The bundle id of the chosen app, the key the device and a backup's manifest list it by.
        /// </summary>
        private static string BundleId
        {
            get
            {
                switch (_currentType)
                {
                    case IMType.WhatsApp: return "net.whatsapp.WhatsApp";
                    case IMType.WeChat: return "com.tencent.xin";
                    case IMType.Line: return "jp.naver.line";
                    case IMType.Viber: return "com.viber";
                    case IMType.KakaoTalk: return "com.iwilab.KakaoTalk";
                    case IMType.Kik: return "com.kik.chat";
                    default: return "com.burbn.instagram";
                }
            }
        }

        /// <summary>
        /// The chosen app as installed on the device; null when it is not installed.
        /// </summary>
        public static DeviceAppInfo GetCurrentAppInfo(string deviceId)
        {
            return DeviceManager.GetInstance().GetDeviceMgr()?.GetAppInfo(deviceId, BundleId);
        }

        public static bool CheckIsIOSAppInstall(string deviceId)
        {
            return GetCurrentAppInfo(deviceId) != null;
        }

        /// <summary>
        /// The device, date and chosen app's version of a backup folder; null when its manifest
        /// cannot be read.
        /// </summary>
        public static BackupFileInfo AnalysisAppBackupInfo(string backupPath)
        {
            var helper = new BackupInfoHelper();
            if (!helper.Parse(backupPath))
            {
                return null;
            }
            IsHasBackupAppDataFromPlist(backupPath, out string appVersion);
            return new BackupFileInfo
            {
                Path = backupPath,
                Name = helper.GetName(),
                Model = $"{DeviceManager.GetInstance().ProductTypeToModel(helper.GetProductType())} (iOS {helper.GetProductVersion()})",
                Date = TimeHelper.ToStr(helper.GetDate()),
                IsEncrypted = helper.IsEncrypted(),
                Uuid = helper.GetUuid(),
                SocialAppVersion = appVersion,
            };
        }

        /// <summary>
        /// The iOS version of the device a backup folder was made from; empty when unknown.
        /// </summary>
        public static string GetSysVersionFromBackupData(string backupPath)
        {
            var helper = new BackupInfoHelper();
            helper.Parse(backupPath);
            return helper.GetProductVersion();
        }

        /// <summary>
        /// Whether the Applications list of a backup's Manifest.plist holds the chosen app, and
        /// with it the app's version (null when the list gives none).
        /// </summary>
        public static bool IsHasBackupAppDataFromPlist(string backupPath, out string appVersion)
        {
            appVersion = null;
            try
            {
                using (var fs = new FileStream(Path.Combine(backupPath, "Manifest.plist"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (PList.Load(fs) is DictionaryNode manifest
                        && manifest.TryGetValue("Applications", out PNode apps) && apps is DictionaryNode appList
                        && appList.TryGetValue(BundleId, out PNode app) && app is DictionaryNode appInfo)
                    {
                        appVersion = appInfo.TryGetValue("CFBundleVersion", out PNode version) ? (version as StringNode)?.Value : null;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // A missing or unreadable manifest holds no app.
            }
            return false;
        }
    }
}
