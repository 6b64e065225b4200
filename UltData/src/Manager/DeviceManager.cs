/*
 * Keeps a process-wide table of connected Apple devices, chooses one of them as the current
 * device, and forwards backup, restore, file, passcode, disk and app-data calls to the native
 * device layer for that device. The constructor only resolves the application context. Init must
 * run before the device operations: it fetches the services, creates the native manager and
 * subscribes the connect, disconnect and trust handlers. Those handlers build or look up a
 * DeviceContext through OnCreated and set its mode. OnConnected makes a device current only when
 * none is, and OnDisconnected clears the current device and may promote another. Connect and
 * disconnect notices are raised asynchronously through ActionDeviceConnected and
 * ActionDeviceDisconnected; by default these record new devices to a JSON file and raise the
 * public events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AppService.Core;
using log4net;
using TS.Common.Helper;
using TS.Foundation;
using TS.Foundation.Data.Device;
using TS.Foundation.Data.File;
using TS.Foundation.Data.iCloud;
using TS.Service;
using TS.Service.Backup;
using TS.Service.Core;
using TS.Service.Device;
using TS.Service.ManagerEncaps;
using TS.Service.Processor.Restore;
using TS.Service.Restore;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels;

namespace UltData.Manager
{
    public partial class DeviceManager : Singleton<DeviceManager>
    {
        /// <summary>
        /// Raised by DeviceConnected. That method runs through ActionDeviceConnected.BeginInvoke,
        /// so subscribers are called on a thread-pool thread, not on the thread that handled the
        /// device message.
        /// </summary>
        public delegate void DeviceConnectEventHandler(IDeviceContext obj);
        public event DeviceConnectEventHandler eventDeviceConnect;

        /// <summary>
        /// Raised by DeviceDisconnected, which runs through BeginInvoke in the same way, so
        /// handlers must not assume they are on the UI thread.
        /// </summary>
        public delegate void DeviceDisconnectEventHandler(IDeviceContext obj);
        public event DeviceDisconnectEventHandler eventDeviceDisconnect;

        private ILog _logger = LogManager.GetLogger("DeviceManager");

        /// <summary>
        /// The lock object and the table are static, so every instance shares them. OnCreated,
        /// OnDisconnected, TrustConnectFinish and NormalConnectSuccess take the lock before
        /// touching the table.
        /// </summary>
        private static object _lockobj = new object();
        /// <summary>
        /// Keyed by DeviceID and holding every device in any mode that has been created and not yet
        /// disconnected; only one of them is CurrentActiveDevice.
        /// </summary>
        private static Dictionary<string, IDeviceContext> _dicDevices = new Dictionary<string, IDeviceContext>();

        /// <summary>
        /// When false, connect and disconnect still update the table and CurrentActiveDevice, but
        /// no connect or disconnect action is invoked.
        /// </summary>
        private bool IsEnableDeviceEvent = true;
        /// <summary>
        /// When true, the disconnect of the current device promotes the first remaining device in
        /// the table to current.
        /// </summary>
        private bool AllowAutoChangeDevice = true;
        /// <summary>
        /// Only the application context, _deviceManager and _deviceMediaManager are set in the
        /// constructor. The other service fields stay null until Init runs, and deviceMgr is
        /// created there, so the methods that check them return their failure value before Init.
        /// </summary>
        private ApplicationContext _AppContext;
        private IBackupService _BackupSevice;
        private IDeviceService _DeviceService;
        private IDeviceRestoreService _RestoreService;
        private IFileManager _fileManager;
        private IHeicConverter _heicConverter;
        private IDeviceManager _deviceManager;
        private IDeviceMediaManager _deviceMediaManager;
        private TS.Service.ManagerEncaps.DeviceManager deviceMgr;

        /// <summary>
        /// Set only by OnConnected, and only while it is null; cleared by OnDisconnected when that
        /// device leaves.
        /// </summary>
        public IDeviceContext CurrentActiveDevice { get; private set; }
        /// <summary>
        /// The constructor points these at DeviceDisconnected and DeviceConnected. They are public
        /// fields, so a caller can replace the handling, and they are always invoked with
        /// BeginInvoke.
        /// </summary>
        public System.Action<IDeviceContext> ActionDeviceDisconnected;
        public System.Action<IDeviceContext> ActionDeviceConnected;
        /// <summary>
        /// Makes GetCurDeviceMode send its discover-device report once per instance. It is set only
        /// after the send call returns without throwing, so a failed send is retried on the next
        /// call.
        /// </summary>
        private bool IsHasDiscoverDevice = false;
        /// <summary>
        /// Does not fetch the backup, restore, device, file or HEIC services and does not subscribe
        /// to device messages; Init does both.
        /// </summary>
        public DeviceManager()
        {
            _AppContext = IoC.Get<ApplicationContext>();
            _deviceManager = _AppContext.GetDeviceManager();
            _logger.Info("_deviceManagerkkk");
            _deviceMediaManager = _AppContext.GetDeviceMediaManager();

            ActionDeviceDisconnected = DeviceDisconnected;
            ActionDeviceConnected = DeviceConnected;
        }
        private void DeviceConnected(IDeviceContext obj)
        {
            // The record is written before the event is raised, so subscribers run after the
            // device has been listed in AllDevices.dat, or after that attempt has failed.
            RecordDeviceToFile(obj);
            eventDeviceConnect?.Invoke(obj);
        }
        private void DeviceDisconnected(IDeviceContext obj)
        {
            eventDeviceDisconnect?.Invoke(obj);
        }

        /// <summary>
        /// Reads AllDevices.dat next to the executable as JSON. It returns early if the DeviceID is
        /// already listed, compared case-insensitively. Otherwise it appends the ID with a 1-based
        /// index and writes the whole list back. For example, a file listing 2 devices gives the
        /// new device index 3, and "3" is sent as Label1 of the report. Any exception, such as a
        /// malformed file, ends the method with a log line and nothing written.
        /// </summary>
        private void RecordDeviceToFile(IDeviceContext obj)
        {
            try
            {
                AllDevicesList devicelist = null;
                string filepath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AllDevices.dat");
                if (System.IO.File.Exists(filepath))
                {
                    devicelist = Newtonsoft.Json.JsonConvert.DeserializeObject<AllDevicesList>(System.IO.File.ReadAllText(filepath));
                }
                else
                {
                    devicelist = new AllDevicesList();
                    devicelist.devices = new List<DeviceRecord>();
                }
                if (devicelist.devices.Count > 0)
                {
                    var record = devicelist.devices.FirstOrDefault(x => { return x.device.Equals(obj.DeviceID, StringComparison.CurrentCultureIgnoreCase); });
                    if (record != null)
                    {
                        return;
                    }
                }
                // The index is only ever appended as count plus one, so indexes stay 1..n in file
                // order as long as the file is changed only here.
                Int32 newDeviceIndex = devicelist.devices.Count + 1;

                CoreFunc alllabel = UltData.Helper.GAHelper.GetAllCoreFuncSource();
                //发送检测到新设备的GA
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(alllabel, null, 0, GACategory.Device_Connect, GAction.Result_ConnectSuccess, new Dictionary<string, string>
                {
                  { "Label1", newDeviceIndex.ToString()}
                });

                devicelist.devices.Add(new DeviceRecord() { device = obj.DeviceID, index = newDeviceIndex });
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(devicelist);
                System.IO.File.WriteAllText(filepath, json);
            }
            catch (Exception)
            {
                _logger.Info("!!!DeviceManager construct, _DeviceService is null");
            }
        }
        public IDeviceContext GetCurDeviceObj()
        {
            return CurrentActiveDevice;
        }

        /// <summary>
        /// Returns "" rather than null when there is no current device, which is why callers test
        /// Length or IsNullOrEmpty instead of null.
        /// </summary>
        public string GetCurDeviceId()
        {
            var curDevice = GetCurDeviceObj();
            if (curDevice != default)
            {
                return curDevice.DeviceID;
            }

            return "";
        }
        /// <summary>
        /// The UniqueDeviceID from the device properties, or "" when there is no current device or
        /// its properties were never loaded.
        /// </summary>
        public string GetCurDeviceUuid()
        {
            var curDevice = GetCurDeviceObj();
            if (curDevice != default && curDevice.Property != default)
            {
                return curDevice.Property.UniqueDeviceID;
            }

            return "";
        }

        /// <summary>
        /// Returns DeviceMode.Invalid when there is no current device. It has a side effect: the
        /// first call that finds a device sends a discover-device analytics report.
        /// </summary>
        public DeviceMode GetCurDeviceMode()
        {
            var curDevice = GetCurDeviceObj();
            if (curDevice != default)
            {
                if(!IsHasDiscoverDevice)
                {
                    try
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.MonitorStatus, GAction.DiscoverDevice, "");
                        IsHasDiscoverDevice = true;
                    }
                    catch (Exception)
                    { _logger.Error("Send Discover Device GA Failed!"); }
                }
                return curDevice.Mode;
            }

            return DeviceMode.Invalid;
        }

        /// <summary>
        /// Counts Normal, Dfu and Recovery as having a device, so a device in recovery still makes
        /// this true. Invalid and any other mode make it false. The recognize report is gated by
        /// GALabel.SendGAOnlyOnce.
        /// </summary>
        public bool HasDevice()
        {
            DeviceMode selectedDeviceMode = GetCurDeviceMode();
            if (selectedDeviceMode == DeviceMode.Normal ||
                selectedDeviceMode == DeviceMode.Dfu ||
                selectedDeviceMode == DeviceMode.Recovery)
            {
                if (GALabel.GetInstance().SendGAOnlyOnce(GALabel.AllCoreFunCount.SendConnectSuccess))
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectSuccess, GAction.DeviceRecognize, "");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null in three cases: Init has not created deviceMgr, no device is current, or
        /// the native call throws. Callers such as StartBackupDevice treat null as no device.
        /// </summary>
        public DeviceDiskInfo GetCurDeviceDiskInfo(bool bNeedDetail = false)
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if(deviceID.Length > 0)
                {
                    try
                    {
                        return deviceMgr.GetDiskInfo(deviceID, bNeedDetail);
                    }
                    catch(Exception)
                    {
                        return null;
                    }
                }
            }
            return default;
        }
    
        /// <summary>
        /// Does nothing when the device service or the current device is missing, and the callback
        /// is then never invoked, so callers must not wait on it unconditionally.
        /// </summary>
        public void ExitRecovery(int iTimeOut, Action<bool> objSucceedAction = null)
        {
            if (_DeviceService != default)
            {
                var curDevice = GetCurDeviceObj();
                if (curDevice != default)
                {
                    _DeviceService.ExitRecoveryMode(curDevice, iTimeOut, objSucceedAction);
                }
            }
        }

        /// <summary>
        /// Same guard as ExitRecovery: with no service or no current device, the callback is never
        /// called.
        /// </summary>
        public void EnterRecovery(Action<bool, Exception> callback)
        {
            if (_DeviceService != default)
            {
                var curDevice = GetCurDeviceObj();
                if (curDevice != default)
                {
                    _DeviceService.EnterRecoveryMode(curDevice, callback);
                }
            }
        }

        /// <summary>
        /// Needs disk info, which in turn needs deviceMgr and a current device, and needs the
        /// backup service; otherwise it returns -1. In Backup recovery mode, the target is the save
        /// path joined with the DeviceID and passed through PathUtil.GetNotExistFolderPath. In
        /// other modes the save path itself is used.
        /// </summary>
        public int StartBackupDevice(IProgressor objProgressor, uint options)
        {
            var path = DiskSpaceHelper.GetUltdataSavePath();

            var deviceSpace = GetCurDeviceDiskInfo(false);
            if (_BackupSevice != null && deviceSpace != null)
            {

                var curDevice = GetCurDeviceObj();
                // The backup service is told the device before Backup runs, because Backup itself
                // takes only the progressor, options, path and disk info.
                _BackupSevice.SetCurrentDevice(curDevice);
                path = Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode) ? DeviceProcessor.Utils.PathUtil.GetNotExistFolderPath(System.IO.Path.Combine(path, curDevice.DeviceID)) : path;
                var _nRet = _BackupSevice.Backup(objProgressor, options, path, deviceSpace);
                //结束备份，判断是否产生错误
                return _nRet;
            }
            else
            {
                _logger.Info("StartBackupDevice: _BackupSevice is null or BackDevice is null");
                return -1;
            }
        }

        public void StopBackupDevice()
        {
            if (_BackupSevice != null)
            {
                _BackupSevice.Stop();
            }
        }

        /// <summary>
        /// The items are stored before any check, so the retry overload below reuses this list even
        /// when this attempt returned -1. A null current device is passed to the processor as is.
        /// </summary>
        public int RestoreMessageToDevice(IProgressor objProgressor, List<TS.Foundation.Data.Message.MessageInfoWrapper> items)
        {
            _restoreItems = items;
            if (_AppContext == null)
            {
                _logger.Info("RestoreMessageToDevice: _AppContext is null");
                return -1;
            }
            if (_RestoreService == null)
            {
                _logger.Info("RestoreMessageToDevice: _RestoreService is null");
                return -1;
            }
            var backupPath = DiskSpaceHelper.GetUltdataSavePath();
            var processor = new MessageRestoreProcessor(_AppContext, _AppContext.GetBackupEditer(), items, backupPath);
            processor.SetCurrentDevice(GetCurDeviceObj());
            var retValue = _RestoreService.Restore(processor, objProgressor);
            return retValue;
        }

        /// <summary>
        /// The last message list given to RestoreMessageToDevice; it is null until the first call.
        /// </summary>
        private List<TS.Foundation.Data.Message.MessageInfoWrapper> _restoreItems;

        /// <summary>
        /// Runs the last message restore again with the same messages, as after the user closed
        /// the device's passcode prompt. bSameUuid false asks for a new backup UUID, which the
        /// restore service here does not take.
        /// </summary>
        public int RestoreMessageToDevice(bool bSameUuid, IProgressor objProgressor)
        {
            // Ignores bSameUuid and replays the stored list. Before any first call, the list
            // passed on is null.
            return RestoreMessageToDevice(objProgressor, _restoreItems);
        }

        /// <summary>
        /// Only logs when Init has not yet obtained the restore service.
        /// </summary>
        public void StopRestoreMessageToDevice()
        {
            if (_RestoreService == null)
            {
                _logger.Info("StopRestoreMessageToDevice: _RestoreService is null");
                return;
            }
            _RestoreService.Stop();
        }

        /// <summary>
        /// Like the checks that follow, this needs both deviceMgr and a non-empty current device
        /// ID, and returns false otherwise.
        /// </summary>
        public Boolean DeviceHaveBackupPassword()
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (deviceID.Length > 0)
                {
                    return deviceMgr.IsDeviceEncrypted(deviceID);
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike its sibling checks, any exception from the native call is caught and reported as
        /// false, which is the same answer as "no device".
        /// </summary>
        public Boolean IsDeviceRestartUnlock()
        {
            try
            {
                if (deviceMgr != default)
                {
                    var deviceID = GetCurDeviceId();
                    if (deviceID.Length > 0)
                    {
                        return deviceMgr.IsDeviceUnlocked(deviceID);
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Boolean IsDeviceTrusted()
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (deviceID.Length > 0)
                {
                    return deviceMgr.IsDeviceTrusted(deviceID);
                }
            }
            return false;
        }
        public Boolean IsDeviceActived()
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (deviceID.Length > 0)
                {
                    return deviceMgr.IsDeviceActived(deviceID);
                }
            }
            return false;
        }

        /// <summary>
        /// Passes both passwords and the operation to the native layer for the current device. It
        /// returns -1 when there is no manager or no device, and otherwise whatever code the native
        /// call returns.
        /// </summary>
        public Int32 DeviceBackupPasswordOperate(String oriPassword, String newPassword, BackupPasswordOperation operation)
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (deviceID.Length > 0)
                {
                    return deviceMgr.DevicePasswordOperation(deviceID, oriPassword, newPassword, operation);
                }
            }
            return -1;
        }

        public bool iCloudOpenStatus(iCloudType type)
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (deviceID.Length > 0)
                {
                    return deviceMgr.IsDeviceOpeniCloud(deviceID, type);
                }
            }
            return false;
        }

        /// <summary>
        /// Calls DeviceResetTime for the current device and returns its code; returns -1 without a
        /// manager or device.
        /// </summary>
        public Int32 RemoveBackupPassword()
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (deviceID.Length > 0)
                {
                    return deviceMgr.DeviceResetTime(deviceID);
                }
            }
            return -1;
        }

        /// <summary>
        /// iKind 1 gives the device name, 2 the model from ProductTypeToModel, and 3 the form "Name
        /// (Model)" with a space before the parenthesis. Any other value, or a missing device or
        /// property set, gives an empty string. For example, name N and model M with iKind 3 give
        /// "N (M)".
        /// </summary>
        public String GetCurDeviceModel(int iKind = 1)
        {
            var curDevice = GetCurDeviceObj();
            if (curDevice != default && curDevice.Property != default)
            {
                string strDeviceName = curDevice.Property.DeviceName;
                string strModel = ProductTypeToModel(curDevice.Property.ProductType);

                if (iKind == 1) return strDeviceName;
                if (iKind == 2) return strModel;
                if (iKind == 3) return strDeviceName + " (" + strModel + ")";
            }

            return string.Empty;
        }

        /// <summary>
        /// Always returns the same fixed string, whichever device is connected.
        /// </summary>
        public string GetPresetPassword()
        {
            return "1";

        }
        /// <summary>
        /// The return codes tell the cases apart: -1 means no file manager (before Init), -2 means
        /// no current device, and anything else is the result of GetFile.
        /// </summary>
        public Int32 ExportFileFromDevice(string strRemote, string strLocal)
        {
            if (_fileManager == default)
            {
                return -1;
            }
            var deviceID = GetCurDeviceId();
            if (string.IsNullOrEmpty(deviceID))
            {
                return -2;
            }
            return _fileManager.GetFile(deviceID, strRemote, strLocal);
        }

        public void StopExport()
        {
            if (_fileManager != default)
            {
                _fileManager.CancelOperation();
            }
        }

        /// <summary>
        /// Returns an empty list, never null, when the file manager or the current device is
        /// missing. Otherwise it returns exactly what ListFile returns.
        /// </summary>
        public List<FileInfo> ListFileByDir(string remoteName)
        {
            List<FileInfo> lstFile = new List<FileInfo>();
            if (_fileManager == default)
            {
                return lstFile;
            }
            var deviceID = GetCurDeviceId();
            if (string.IsNullOrEmpty(deviceID))
            {
                return lstFile;
            }
            lstFile = _fileManager.ListFile(deviceID, remoteName);
            return lstFile;
        }

        /// <summary>
        /// Tries the in-process HEIC converter first. It falls back to the command-line helper when
        /// that converter is absent or returns anything other than 0. The helper's output and error
        /// text are discarded, and only its return code is passed back.
        /// </summary>
        public Int32 ConverterHeicPhoto(string heic, string jpg, Int32 quality)
        {
            Int32 iResult = -1;
            if (_heicConverter != default)
            {
                iResult = _heicConverter.Heic2Jpg(heic, jpg, quality);
            }
            if (iResult != 0)
            {
                string szOut, szErr;
                iResult = CallCmdHelper.CallHeic2Jpg(heic, jpg, out szOut, out szErr);
            }
            return iResult;
        }

        /// <summary>
        /// Returns -1 when there is no media manager. Otherwise the image bytes are written into
        /// imgGet through the ref parameter, and the native return code is returned.
        /// </summary>
        public Int32 GetVideoThumb(string videoPath, Int32 width, Int32 height, ref byte[] imgGet)
        {
            Int32 iResult = -1;
            if (_deviceMediaManager != default)
            {
                iResult = _deviceMediaManager.GetVideoImage(videoPath, 1, width, height, ref imgGet);
            }
            return iResult;
        }

        /// <summary>
        /// Uses _deviceManager from the application context, not deviceMgr, so it works before
        /// Init. It takes an ECID string rather than the current device.
        /// </summary>
        public Int32 ReadRestoreLog(string ecid)
        {
            Int32 iResult = -1;
            _logger.Info("ReadRestoreLogecid = " + ecid);
            if (_deviceManager != default)
            {
                iResult = _deviceManager.ReadRestoreLogCode(ecid);
                _logger.Info(string.Format("ReadRestoreLogiCode = {0}", iResult));
            }
            return iResult;
        }
        /// <summary>
        /// This and the backup and restore wrappers below all need deviceMgr and a current device
        /// ID. Without them they log and return -1; otherwise they return the native result
        /// unchanged.
        /// </summary>
        public Int32 DeviceAppdataBackup(string backPath, RestoreAppType appType)
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (!string.IsNullOrEmpty(deviceID))
                {
                    return deviceMgr.DeviceAppdataBackup(deviceID, backPath, appType);
                }
            }
            _logger.Info("设备App数据备份错误，设备为空");
            return -1;
        }

        /// <summary>
        /// increment defaults to 0 and is passed through unchanged with the filter flag.
        /// </summary>
        public Int32 DeviceBackup(string backPath, Int32 filterFlag, Int32 increment = 0)
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (!string.IsNullOrEmpty(deviceID))
                {
                    return deviceMgr.DeviceBackup(deviceID, backPath, filterFlag, increment);
                }
            }
            _logger.Info("设备备份错误，设备为空");
            return -1;
        }

        public Int32 DeviceAppdataRestore(string backPath, RestoreAppType appType)
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (!string.IsNullOrEmpty(deviceID))
                {
                    return deviceMgr.DeviceAppdataRestore(deviceID, backPath, appType);
                }
            }
            _logger.Info("设备App数据还原错误，设备为空");
            return -1;
        }

        /// <summary>
        /// The native call takes appType before backPath, the reverse of this method's own
        /// parameter order.
        /// </summary>
        public Int32 DeviceRestoerApp(string backPath, RestoreAppType appType)
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (!string.IsNullOrEmpty(deviceID))
                {
                    return deviceMgr.DeviceRestoerApp(deviceID, appType, backPath);
                }
            }
            _logger.Info("设备App还原错误，设备为空");
            return -1;
        }

        public Int32 DeviceRestore(string backPath, string password, DeviceRestoreTypeOptions restoreOption)
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (!string.IsNullOrEmpty(deviceID))
                {
                    return deviceMgr.DeviceRestore(deviceID, backPath, password, restoreOption);
                }
            }
            _logger.Info("设备还原错误，设备为空");
            return -1;
        }

        /// <summary>
        /// Stops only the backup of the current device; with no manager or device, nothing is
        /// stopped.
        /// </summary>
        public void StopBackUp()
        {
            if (deviceMgr != default)
            {
                var deviceID = GetCurDeviceId();
                if (!string.IsNullOrEmpty(deviceID))
                {
                    deviceMgr.StopBackup(deviceID);
                }
            }
            _logger.Info("设备还原错误，设备为空");
        }

        #region 设备连接状态改变处理

        private void NormalConnectSuccess(Object obj)
        {
            // Each handler casts its message with "as", so it expects the matching message type
            // from the subscription made in Init.
            TS.Foundation.Message.Device.DeviceNormalConnectSuccessMessage _objMessage = (obj as TS.Foundation.Message.Device.DeviceNormalConnectSuccessMessage);

            var bConnected = false;
            lock (_lockobj)
            {
                // Checked before OnCreated, because OnCreated adds the device to the table. It is
                // true only when this message is the first sighting. A device already added by
                // TrustConnectStart has its mode and lock state refreshed, but OnConnected is not
                // called again.
                bConnected = !_dicDevices.ContainsKey(_objMessage.DeviceID);
            }
            DeviceContext objContext = OnCreated(_objMessage.DeviceID);
            if (objContext != default)
            {
                objContext.Mode = DeviceMode.Normal;
                objContext.IsTrust = true;
                objContext.IsLocked = _objMessage.IsLocked;
                if (bConnected)
                {
                    OnConnected(objContext);
                }
            }
            // Sent even when no context could be built, in which case both labels read "null".
            SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.Device, GAction.Trigger_DeviceIden, new Dictionary<string, string>
            {
                {"Label1", "Success"},
                {"Label3", string.IsNullOrEmpty(objContext?.DeviceType)?"null":objContext?.DeviceType},
                {"Label4", string.IsNullOrEmpty(objContext?.Property?.ProductVersion)?"null":objContext?.Property?.ProductVersion}
            });
        }

        private void DfuConnectSuccess(Object obj)
        {
            TS.Foundation.Message.Device.DeviceDfuConnectSuccessMessage _objMessage = (obj as TS.Foundation.Message.Device.DeviceDfuConnectSuccessMessage);

            // There is no first-sighting check here. OnConnected ignores the device anyway
            // whenever another device is already current.
            DeviceContext objContext = OnCreated(_objMessage.DeviceID);
            if (objContext != default)
            {
                objContext.Mode = DeviceMode.Dfu;
                objContext.IsTrust = true;
                OnConnected(objContext);
            }
            SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.Device, GAction.Trigger_DeviceIden, new Dictionary<string, string>
            {
                {"Label1", "Success"},
                {"Label3", string.IsNullOrEmpty(objContext?.DeviceType)?"null":objContext?.DeviceType},
                {"Label4", string.IsNullOrEmpty(objContext?.Property?.ProductVersion)?"null":objContext?.Property?.ProductVersion}
            });
        }

        private void RecoveryConnectSuccess(Object obj)
        {
            TS.Foundation.Message.Device.DeviceRecoveryConnectSuccessMessage _objMessage = (obj as TS.Foundation.Message.Device.DeviceRecoveryConnectSuccessMessage);

            DeviceContext objContext = OnCreated(_objMessage.DeviceID);
            if (objContext != default)
            {
                objContext.Mode = DeviceMode.Recovery;
                objContext.IsTrust = true;
                OnConnected(objContext);
            }
            SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.Device, GAction.Trigger_DeviceIden, new Dictionary<string, string>
            {
                {"Label1", "Success"},
                {"Label3", string.IsNullOrEmpty(objContext?.DeviceType)?"null":objContext?.DeviceType},
                {"Label4", string.IsNullOrEmpty(objContext?.Property?.ProductVersion)?"null":objContext?.Property?.ProductVersion}
            });
        }

        /// <summary>
        /// Every disconnect handler, whatever the mode, reduces to OnDisconnected with the device
        /// ID.
        /// </summary>
        private void RecoveryDisconnectSuccess(Object obj)
        {
            TS.Foundation.Message.Device.DeviceRecoveryDisconnectSuccessMessage _objMessage = (obj as TS.Foundation.Message.Device.DeviceRecoveryDisconnectSuccessMessage);

            OnDisconnected(_objMessage.DeviceID);
        }

        private void NormalDisconnectSuccess(Object obj)
        {
            TS.Foundation.Message.Device.DeviceNormalDisconnectSuccessMessage _objMessage = (obj as TS.Foundation.Message.Device.DeviceNormalDisconnectSuccessMessage);

            OnDisconnected(_objMessage.DeviceID);
        }

        private void DfuDisconnectSuccess(Object obj)
        {
            TS.Foundation.Message.Device.DeviceDfuDisconnectSuccessMessage _objMessage = (obj as TS.Foundation.Message.Device.DeviceDfuDisconnectSuccessMessage);

            OnDisconnected(_objMessage.DeviceID);
        }

        private void TrustConnectStart(Object obj)
        {
            TS.Foundation.Message.Device.DeviceTrustConnectStartMessage _objMessage = (obj as TS.Foundation.Message.Device.DeviceTrustConnectStartMessage);

            // Adds the device as Normal but untrusted and offers it to OnConnected, so an
            // untrusted device can become current. TrustConnectFinish then updates it.
            DeviceContext objContext = OnCreated(_objMessage.DeviceID);
            if (objContext != default)
            {
                objContext.Mode = DeviceMode.Normal;
                objContext.IsTrust = false;
                OnConnected(objContext);
            }
        }

        private void TrustConnectFinish(Object obj)
        {
            TS.Foundation.Message.Device.DeviceTrustConnectFinishMessage _objMessage = (obj as TS.Foundation.Message.Device.DeviceTrustConnectFinishMessage);

            // Only looks the device up and never creates it, so a trust-finish message for a
            // device not in the table does nothing.
            DeviceContext objContext = null;
            lock (_lockobj)
            {
                objContext = DictionaryUtil.GetValue(_dicDevices, _objMessage.DeviceID) as DeviceContext;
            }
            if (objContext != default)
            {
                objContext.Mode = DeviceMode.Normal;
                objContext.IsTrust = _objMessage.IsTrusted;
                objContext.IsLocked = _objMessage.IsLocked;
                // When trust succeeds and events are enabled, the connect action is invoked again
                // for the same device. RecordDeviceToFile then finds the ID already listed and
                // raises only the event.
                if (objContext.IsTrust && IsEnableDeviceEvent)
                {
                    Common.IsTrustSuccess = true;
                    ActionDeviceConnected?.BeginInvoke(objContext, null, null);
                }
            }
        }

        /// <summary>
        /// The native layer has seen an Apple device through its driver, before the device
        /// connects; the connect messages follow, so it is only logged.
        /// </summary>
        private void DetectAppleDeviceDriveSuccess(Object obj)
        {
            _logger.Info("DetectAppleDeviceDriveSuccess");
        }

        //设备连接
        private void OnConnected(IDeviceContext objContext)
        {
            // OnConnected has no locking. When it does act, it tells the native manager which
            // device is active before setting CurrentActiveDevice, and only then invokes the
            // connect action. A second device that arrives while one is current stays in the table
            // and can become current later through OnDisconnected.
            if (CurrentActiveDevice == default)//只有在没有已连接的设备时 才去连接新设备  否则就不用连接
            {
                if (objContext != default)
                {
                    if (objContext != CurrentActiveDevice)
                    {
                        var deviceID = objContext.DeviceID;
                        if (!string.IsNullOrEmpty(deviceID))
                        {
                            deviceMgr.SetActiveDevice(deviceID);
                            CurrentActiveDevice = objContext;
                            if (IsEnableDeviceEvent)
                            {
                                ActionDeviceConnected?.BeginInvoke(objContext, null, null);
                            }
                        }
                    }
                }
            }
        }

        //设备断开连接
        private void OnDisconnected(string deviceID)
        {
            // Ignores empty IDs and IDs not in the table. Removing a device that is not current
            // raises nothing. Removing the current one clears CurrentActiveDevice, marks it
            // Invalid and invokes the disconnect action. It then, if allowed, promotes another
            // device. For example, with A current and B connected, unplugging A makes B current,
            // sets B active in the native manager and raises a connect action for B.
            if (string.IsNullOrEmpty(deviceID))
            {
                return;
            }
            IDeviceContext removedDevice = null;
            lock (_lockobj)
            {
                if (!_dicDevices.ContainsKey(deviceID))
                {
                    return;
                }
                removedDevice = DictionaryUtil.GetValue(_dicDevices, deviceID);
                _dicDevices.Remove(deviceID);

                if (CurrentActiveDevice == removedDevice)
                {
                    CurrentActiveDevice = null;
                    ((removedDevice) as DeviceContext).Mode = DeviceMode.Invalid;
                    if (IsEnableDeviceEvent)
                    {
                        ActionDeviceDisconnected?.BeginInvoke(removedDevice, null, null);
                    }

                    if (AllowAutoChangeDevice)
                    {
                        // Takes whichever entry the dictionary enumerates first. The OnConnected
                        // call runs inside the lock and now sees no current device.
                        var tempDevice = _dicDevices.FirstOrDefault().Value;
                        if (tempDevice != default)
                        {

                            OnConnected(tempDevice);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Returns the existing context when the ID is known. Otherwise it builds one from the
        /// native device properties and adds it to the table. It returns null for an empty ID, or
        /// for a new ID before Init has created deviceMgr.
        /// </summary>
        private DeviceContext OnCreated(string deviceID)
        {
            DeviceContext objContext = null;
            if (!string.IsNullOrEmpty(deviceID))
            {
                lock (_lockobj)
                {
                    if (_dicDevices.ContainsKey(deviceID))
                    {
                        objContext = (_dicDevices[deviceID] as DeviceContext);
                    }
                    else if (deviceMgr != default)
                    {
                        var deviceProperty = deviceMgr.GetDeviceProperties(deviceID);
                        objContext = new DeviceContext();
                        objContext.DeviceID = deviceID;
                        objContext.Property = deviceProperty;
                        objContext.DeviceType = GetDeviceType(objContext);
                        objContext.DeviceName = string.Empty;
                        // NameWithType has no space before the parenthesis, for example name N and
                        // type T give "N(T)". Without a device name it is just the type, and
                        // DeviceName stays empty.
                        if (string.IsNullOrEmpty(deviceProperty.DeviceName))
                        {
                            objContext.NameWithType = objContext.DeviceType;
                        }
                        else
                        {
                            objContext.DeviceName = deviceProperty.DeviceName;
                            objContext.NameWithType = deviceProperty.DeviceName + "(" + objContext.DeviceType + ")";
                        }
                        DictionaryUtil.AddOrReplace(_dicDevices, deviceID, objContext);
                    }
                }
            }
            return objContext;
        }

        /// <summary>
        /// Returns an empty string when the context or its properties are missing; otherwise it
        /// returns the model name mapped from ProductType.
        /// </summary>
        public string GetDeviceType(IDeviceContext objContext)
        {
            var type = String.Empty;
            if (objContext != default && objContext.Property != default)
            {
                type = ProductTypeToModel(objContext.Property.ProductType);
            }

            return type;
        }

        public String ProductTypeToModel(String productType)
        {
            return TS.Common.iOSUtil.iOSDeviceNameHelper.GetDeviceName(productType);
        }
        /// <summary>
        /// Exceptions from the native update are swallowed, so a failed update is silent to the
        /// caller.
        /// </summary>
        public void UpdateDeviceInfoJsonFile()
        {
            try
            {
                if (deviceMgr != default)
                {
                    deviceMgr.UpdateJsonDevInfo();
                }
            }
            catch (Exception)
            {

            }
        }

        public Int32 Init()
        {
            // Each missing service is only logged. Init goes on and returns 0, and the methods
            // using that service return their failure values.
            _BackupSevice = _AppContext.GetBackupService();
            if (_BackupSevice == null)
            {
                _logger.Info("!!!DeviceManager construct, _BackupSevice is null");
            }

            _DeviceService = _AppContext.GetDeviceService();
            if (_DeviceService == null)
            {
                _logger.Info("!!!DeviceManager construct, _DeviceService is null");
            }

            _RestoreService = _AppContext.GetDeviceRestoreService();
            if (_RestoreService == null)
            {
                _logger.Info("!!!DeviceManager construct, _RestoreService is null");
            }
            _fileManager = _AppContext.GetFileManager();
            if (_fileManager == null)
            {
                _logger.Info("!!!DeviceManager construct, _fileManager is null");
            }
            _heicConverter = _AppContext.GetHeicConverter();
            if (_heicConverter == null)
            {
                _logger.Info("!!!DeviceManager construct, _heicConverter is null");
            }

            if (deviceMgr == default)
            {
                deviceMgr = new TS.Service.ManagerEncaps.DeviceManager();
            }

            if (deviceMgr != default)
            {
                // Removing the handlers before adding them means a second Init call leaves each
                // handler subscribed once, not twice.
                deviceMgr.ActionNormalConnectSuccess -= NormalConnectSuccess;
                deviceMgr.ActionNormalDisconnectSuccess -= NormalDisconnectSuccess;
                deviceMgr.ActionDFUConnectSuccess -= DfuConnectSuccess;
                deviceMgr.ActionDFUDisconnectSuccess -= DfuDisconnectSuccess;
                deviceMgr.ActionRecoveryConnectSuccess -= RecoveryConnectSuccess;
                deviceMgr.ActionRecoveryDisconnectSuccess -= RecoveryDisconnectSuccess;
                deviceMgr.ActionTrustConnectBegin -= TrustConnectStart;
                deviceMgr.ActionTrustConnectFinish -= TrustConnectFinish;
                deviceMgr.ActionDetectAppleDeviceDriveSuccess -= DetectAppleDeviceDriveSuccess;

                deviceMgr.ActionNormalConnectSuccess += NormalConnectSuccess;
                deviceMgr.ActionNormalDisconnectSuccess += NormalDisconnectSuccess;
                deviceMgr.ActionDFUConnectSuccess += DfuConnectSuccess;
                deviceMgr.ActionDFUDisconnectSuccess += DfuDisconnectSuccess;
                deviceMgr.ActionRecoveryConnectSuccess += RecoveryConnectSuccess;
                deviceMgr.ActionRecoveryDisconnectSuccess += RecoveryDisconnectSuccess;
                deviceMgr.ActionTrustConnectBegin += TrustConnectStart;
                deviceMgr.ActionTrustConnectFinish += TrustConnectFinish;
                deviceMgr.ActionDetectAppleDeviceDriveSuccess += DetectAppleDeviceDriveSuccess;

            }

            return 0;
        }

        #endregion

        /// <summary>
        /// Returns the shared table itself, not a copy, so later connects and disconnects show
        /// through the returned reference.
        /// </summary>
        public static Dictionary<string, IDeviceContext> Devices
        {
            get
            {
                lock (_lockobj)
                {
                    return _dicDevices;
                }
            }
        }

        /// <summary>
        /// Also suppresses the repeated connect action in TrustConnectFinish; the table and the
        /// current device are still kept up to date.
        /// </summary>
        public void EnableDeviceEvent(bool enable)
        {
            this.IsEnableDeviceEvent = enable;
        }

        public void EnableChangeDevice(bool enable)
        {
            this.AllowAutoChangeDevice = enable;
        }

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public TS.Service.ManagerEncaps.DeviceManager GetDeviceMgr()
        {
            return deviceMgr;
        }

        #region KakaoTalk 专用功能
        /// <summary>
        /// KakaoTalk消息解密
        /// </summary>
        public Int32 KakaotalkDBMessageDectypt(string backupPath, Int32 iDectyptType = 1)
        {
            // Returns -1 when there is no manager or when the native call throws; the exception is
            // dropped.
            Int32 iResult = -1;
            try
            {
                if (deviceMgr != default)
                {
                    iResult = deviceMgr.KakaotalkDBMessageDectypt(backupPath, iDectyptType);
                }
            }
            catch
            {
                // ignored
            }
            return iResult;
        }

        public void KakaotalkDBDectyptStop()
        {
            // Any exception from the native stop is swallowed.
            try
            {
                if (deviceMgr != default)
                {
                    deviceMgr.KakaotalkDBDectyptStop();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Takes the device ID explicitly instead of using the current device, so it can back up a
        /// device in the table that is not current. It returns -1 when there is no manager or the
        /// call throws.
        /// </summary>
        public Int32 DeviceBackupAll(string deviceID, string localPath, int filterFlag)
        {
            Int32 iResult = -1;
            try
            {
                if (deviceMgr != default)
                {
                    iResult = deviceMgr.DeviceBackupAll(deviceID, localPath, filterFlag);
                }
            }
            catch
            {
                // ignored
            }
            return iResult;
        }
        public void StopBackupAll(string deviceID)
        {
            // There is no null check here, so this must only be called after Init has created
            // deviceMgr.
            deviceMgr.StopBackupAll(deviceID);
        }

    }
}
