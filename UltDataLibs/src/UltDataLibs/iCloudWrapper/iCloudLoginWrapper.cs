// Stand-in for the native iCloud sign-in wrapper, which is not rebuilt; it signs nobody in and only
// answers the Windows version it is asked for.
using System;

namespace UltDataLibs.iCloudWrapper
{
    public class iCloudLoginWrapper
    {
        public iCloudLoginWrapper(bool init)
        {
        }

        public string getSysVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
