// Stand-in for the maker's TS.Service library (outside code): downloading iTunes from Apple and installing
// its device drivers. Neither Apple's servers nor the installer are here: a download fails as a network
// failure would, and an install fails.
namespace TS.Service.iTunes
{
    /// <summary>Receives what the iTunes download and install report.</summary>
    public interface IiTunesInstallProcessor
    {
        void OnDownloadFailed(int code);
        void OnInstallFailed(uint iErrorCode);
    }

    public interface IiTunesService
    {
        /// <summary>Downloads the iTunes installer to <paramref name="savePath"/>.</summary>
        void Start(string savePath);
        void DownloadPause();
        void DownloadResume();
        /// <summary>Installs the driver packages from the downloaded installer.</summary>
        void TaskInstallBegin(string installerPath);
        bool StopAppleMobileDeviceService();
    }

    public class iTunesService : IiTunesService
    {
        /// <summary>The error code of an install that could not run.</summary>
        private const uint NoInstaller = uint.MaxValue;
        private readonly IiTunesInstallProcessor _processor;

        public iTunesService(IiTunesInstallProcessor processor)
        {
            _processor = processor;
        }

        public void Start(string savePath)
        {
            _processor.OnDownloadFailed(-1);
        }

        public void DownloadPause()
        {
        }

        public void DownloadResume()
        {
        }

        public void TaskInstallBegin(string installerPath)
        {
            _processor.OnInstallFailed(NoInstaller);
        }

        public bool StopAppleMobileDeviceService() => false;
    }
}
