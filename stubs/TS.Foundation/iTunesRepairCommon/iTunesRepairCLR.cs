// Stand-in for the maker's iTunesRepairCLR library (outside code): the native repair of Apple's device
// components. No native repair is here: it fails (-1).
namespace iTunesRepairCLR
{
    public class iTunesRepairManager
    {
        /// <summary>0 when the components were reinstalled.</summary>
        public int ReinstallKis() => -1;
    }
}
