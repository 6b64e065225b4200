// Stand-in for the maker's TS.Service library (outside code): the device services. They stand for the
// iPhone and the native device layer, which are not here: no device is ever found, listed or changed, and
// every call on a device answers that it failed.
using System;
using System.Collections.Generic;
using TS.Foundation.Data.Device;
using TS.Foundation.Data.File;

namespace TS.Service.Device
{
    public interface IDeviceService
    {
        /// <summary>Raised with a <see cref="TS.Service.Device.Message.DeviceMessageBase"/> when a device has left recovery mode.</summary>
        event EventHandler ExitRecoveryModeCompleteEvent;
        IDeviceContext ActiveDevice { get; }
        void StartListeningDevice();
        void EnterRecoveryMode(IDeviceContext context, Action<bool, Exception> callback);
        void ExitRecoveryMode(IDeviceContext context, int iTimeOut, Action<bool> succeedAction);
    }

    public interface IFileManager
    {
        int GetFile(string deviceID, string remotePath, string localPath);
        List<FileInfo> ListFile(string deviceID, string remoteDir);
        void CancelOperation();
    }

    public interface IDeviceManager
    {
        /// <summary>The error code that the last restore of the device <paramref name="ecid"/> logged.</summary>
        int ReadRestoreLogCode(string ecid);
    }

    public interface IDeviceMediaManager
    {
        int GetVideoImage(string videoPath, int frame, int width, int height, ref byte[] image);
    }

    public interface IHeicConverter
    {
        int Heic2Jpg(string heic, string jpg, int quality);
    }

    public class DeviceService : IDeviceService
    {
        public event EventHandler ExitRecoveryModeCompleteEvent;

        public IDeviceContext ActiveDevice => null;

        public void StartListeningDevice()
        {
        }

        public void EnterRecoveryMode(IDeviceContext context, Action<bool, Exception> callback)
        {
            callback?.Invoke(false, new NotSupportedException("No device layer is present."));
        }

        public void ExitRecoveryMode(IDeviceContext context, int iTimeOut, Action<bool> succeedAction)
        {
            succeedAction?.Invoke(false);
        }
    }

    public class DeviceFileManager : IFileManager
    {
        public int GetFile(string deviceID, string remotePath, string localPath) => -1;

        public List<FileInfo> ListFile(string deviceID, string remoteDir) => new List<FileInfo>();

        public void CancelOperation()
        {
        }
    }

    public class NativeDeviceManager : IDeviceManager, IDeviceMediaManager
    {
        public int ReadRestoreLogCode(string ecid) => -1;

        public int GetVideoImage(string videoPath, int frame, int width, int height, ref byte[] image) => -1;
    }
}
