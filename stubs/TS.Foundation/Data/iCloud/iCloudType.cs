// Stand-in for the maker's TS.Foundation library (outside code): the iCloud services a device can have on.
namespace TS.Foundation.Data.iCloud
{
    public enum iCloudType
    {
        /// <summary>Find My iPhone; the program spells it three ways.</summary>
        FindmyiPhone,
        FindiPhone = FindmyiPhone,
        findMyIphone = FindmyiPhone
    }
}
