// Stand-in for the maker's TS.Foundation library (outside code): the iOS firmware that Apple's server offers for a
// device model. The server is not asked, so no firmware is found.
namespace TS.Foundation.Data.Device
{
    public class FirmwareInfo
    {
        /// <summary>Download address of the .ipsw.</summary>
        public string Url { get; set; }

        /// <summary>Length of the .ipsw in bytes, as text.</summary>
        public string Size { get; set; }

        public string Sha1Sum { get; set; }
    }

    public interface IFirmwareService
    {
        /// <summary>The firmware for the product type (e.g. "iPhone12,1"), or null when none is found.</summary>
        FirmwareInfo GetFirmwareInfo(string productType);
    }

    public class FirmwareService : IFirmwareService
    {
        public FirmwareInfo GetFirmwareInfo(string productType) => null;
    }
}
