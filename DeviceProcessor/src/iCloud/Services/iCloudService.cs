// Stand-in for Apple's iCloud service (outside code): sign-in, two-factor codes, item counts and downloads go to
// Apple's servers, which this build does not call. The service cannot be reached: sign-in fails with a network
// error, no code is sent or checked, nothing is counted, listed or downloaded.
using System.Collections.Generic;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.iCloud.Enums.Interlayers;
using DeviceProcessor.iCloud.EventArgs;

namespace DeviceProcessor.iCloud.Services
{
    internal class iCloudService
    {
        /// <summary>What the calls that answer a number return when the service cannot be reached.</summary>
        private const int Unreachable = -1;

        public iCloudLoginStepEventArgs Login(string account, string password)
        {
            return new iCloudLoginStepEventArgs(iCloudLoginStepType.Error, iCloudLoginErrorType.NetworkError);
        }

        /// <summary>Sends a two-factor code; 0 when it was sent.</summary>
        public int SendCode(iCloudLoginCodeType codeType, int phoneId) => Unreachable;

        /// <summary>Checks a two-factor code; 0 when it was right.</summary>
        public int Verify(string code, iCloudLoginCodeType codeType, int phoneId) => Unreachable;

        public void LoginOut()
        {
        }

        /// <summary>The number of items of one kind; negative when it cannot be had.</summary>
        public int GetItemSize(iCloudDataType dataType) => Unreachable;

        /// <summary>The records of one kind, their files downloaded into <paramref name="folder"/>; null when they could not be downloaded.</summary>
        public List<T> Download<T>(iCloudDataType dataType, string folder) => null;

        /// <summary>The address an iCloud Drive file is downloaded from; empty when there is none.</summary>
        public string GetDiskFileUrl(string downloadId, string name) => string.Empty;
    }
}
