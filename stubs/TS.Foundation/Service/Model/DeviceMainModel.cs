// Stand-in for the maker's TS.Service library (outside code): which description of a device to give.
namespace TS.Service.Model
{
    public static class DeviceMainModel
    {
        /// <summary>The model name alone, e.g. "iPhone X".</summary>
        public const int Model = 2;
    }
}
