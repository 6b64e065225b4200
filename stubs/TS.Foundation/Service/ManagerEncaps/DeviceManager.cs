// Stand-in for the maker's TS.Service library (outside code): the native device manager, which finds
// iPhones over USB and backs them up, restores them and reads their state. The native layer is not here:
// no device is ever found, so none of the Action events is raised, every question about a device answers
// "no" and every operation on one fails (-1).
using System;
using System.Collections.Generic;
using TS.Foundation.Data.Device;
using TS.Foundation.Data.iCloud;

namespace TS.Service.ManagerEncaps
{
    public class DeviceManager
    {
        // Each is raised with the matching TS.Foundation.Message.Device message.
        public event Action<object> ActionNormalConnectSuccess;
        public event Action<object> ActionNormalDisconnectSuccess;
        public event Action<object> ActionDFUConnectSuccess;
        public event Action<object> ActionDFUDisconnectSuccess;
        public event Action<object> ActionRecoveryConnectSuccess;
        public event Action<object> ActionRecoveryDisconnectSuccess;
        public event Action<object> ActionTrustConnectBegin;
        public event Action<object> ActionTrustConnectFinish;
        public event Action<object> ActionDetectAppleDeviceDriveSuccess;
        public event Action<object> ActionBackupBegin;
        public event Action<object> ActionBackupFinishOneFile;
        public event Action<object> ActionBackupProgressChanged;
        public event Action<object> ActionBackupMoveFilesProgress;
        public event Action<object> ActionBackupRemoveFilesProgress;
        public event Action<object> ActionRestoreProgressChanged;
        public event Action<object> ActionBackupPasscodeShowed;

        public void SetActiveDevice(string deviceID)
        {
        }

        public DeviceProperty GetDeviceProperties(string deviceID) => null;

        public DeviceDiskInfo GetDiskInfo(string deviceID, bool bNeedDetail) => null;

        /// <summary>The apps installed on the device.</summary>
        public List<AppInfo> GetInstalledApps(string deviceID) => new List<AppInfo>();

        public bool IsDeviceActived(string deviceID) => false;

        public bool IsDeviceEncrypted(string deviceID) => false;

        public bool IsDeviceTrusted(string deviceID) => false;

        public bool IsDeviceUnlocked(string deviceID) => false;

        public bool IsDeviceOpeniCloud(string deviceID, iCloudType type) => false;

        public int DevicePasswordOperation(string deviceID, string oriPassword, string newPassword, BackupPasswordOperation operation) => -1;

        public int DeviceResetTime(string deviceID) => -1;

        public int DeviceBackup(string deviceID, string backPath, int filterFlag, int increment) => -1;

        public int DeviceBackupAll(string deviceID, string localPath, int filterFlag) => -1;

        public void StopBackup(string deviceID)
        {
        }

        public void StopBackupAll(string deviceID)
        {
        }

        public int DeviceRestore(string deviceID, string backPath, string password, DeviceRestoreTypeOptions restoreOption) => -1;

        public int DeviceAppdataBackup(string deviceID, string backPath, RestoreAppType appType) => -1;

        public int DeviceAppdataRestore(string deviceID, string backPath, RestoreAppType appType) => -1;

        public int DeviceRestoerApp(string deviceID, RestoreAppType appType, string backPath) => -1;

        /// <summary>Decrypts KakaoTalk's message (1) or collection (2) database in a backup folder.</summary>
        public int KakaotalkDBMessageDectypt(string backupPath, int iDectyptType) => -1;

        public void KakaotalkDBDectyptStop()
        {
        }

        /// <summary>Rewrites the file that lists the devices seen.</summary>
        public void UpdateJsonDevInfo()
        {
        }
    }
}
