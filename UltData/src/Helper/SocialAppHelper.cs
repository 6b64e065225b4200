using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core;
using TS.Common.PList;
using TS.Common.PList.Nodes;
using TS.Foundation.Data.Backup;
using TS.Foundation.Data.Device;
using UltData.Enum;

namespace UltData.Helper
{
    /// <summary>
    /// The chat app chosen for backup or restore, looked up by its bundle id on the device and in
    /// backups.
    /// </summary>
    public static class SocialAppHelper
    {
        private static readonly Dictionary<IMType, string> BundleIds = new Dictionary<IMType, string>
        {
            { IMType.WhatsApp, "net.whatsapp.WhatsApp" },
            { IMType.WeChat, "com.tencent.xin" },
            { IMType.Line, "jp.naver.line" },
            { IMType.Viber, "com.viber" },
            { IMType.KakaoTalk, "com.iwilab.KakaoTalk" },
            { IMType.Kik, "com.kik.chat" },
            { IMType.Instagram, "com.burbn.instagram" },
        };

        private static IMType _appType;

        public static void SetCurrentSocialAppType(IMType type)
        {
            _appType = type;
        }

        /// <summary>The chosen app as installed on the device; null when it is not there.</summary>
        public static AppInfo GetCurrentAppInfo(string deviceId)
        {
            return Singleton<Manager.DeviceManager>.GetInstance().GetDeviceMgr()?.GetInstalledApps(deviceId)
                .FirstOrDefault(x => x.CFBundleIdentifier == BundleIds[_appType]);
        }

        public static bool CheckIsIOSAppInstall(string deviceId)
        {
            return GetCurrentAppInfo(deviceId) != null;
        }

        /// <summary>
        /// The device, date and encryption of a backup folder with the chosen app's version in it;
        /// null when the folder holds no readable Manifest.plist.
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
                Model = string.Format("{0} ({1})", Singleton<Manager.DeviceManager>.GetInstance().ProductTypeToModel(helper.GetProductType()), helper.GetProductVersion()),
                Date = helper.GetDate().ToStr(),
                IsEncrypted = helper.IsEncrypted(),
                Uuid = helper.GetUuid(),
                SocialAppVersion = appVersion,
            };
        }

        /// <summary>The iOS version of the device a backup folder was made from; empty when unknown.</summary>
        public static string GetSysVersionFromBackupData(string backupPath)
        {
            var helper = new BackupInfoHelper();
            helper.Parse(backupPath);
            return helper.GetProductVersion();
        }

        /// <summary>
        /// Whether the backup's Manifest.plist lists the chosen app among its Applications;
        /// appVersion is then its CFBundleVersion.
        /// </summary>
        public static bool IsHasBackupAppDataFromPlist(string backupPath, out string appVersion)
        {
            appVersion = string.Empty;
            try
            {
                DictionaryNode manifest;
                using (var fs = new FileStream(Path.Combine(backupPath, "Manifest.plist"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    manifest = PList.Load(fs) as DictionaryNode;
                }
                if (manifest == null || !manifest.TryGetValue("Applications", out PNode apps)
                    || !((DictionaryNode)apps).TryGetValue(BundleIds[_appType], out PNode app))
                {
                    return false;
                }
                if (((DictionaryNode)app).TryGetValue("CFBundleVersion", out PNode version))
                {
                    appVersion = (version as StringNode)?.Value ?? string.Empty;
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
